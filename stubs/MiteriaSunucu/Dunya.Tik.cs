// Stand-in for the Miteria game server: the world tick. Shield regen and repair, burning, pilots'
// firing and mining, boxes, mines, NPC behaviour (aggression, chase, fire, wander).
using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed partial class Dunya
{
    // ---------- the tick ----------
    public void Tik(long t)
    {
        foreach (var h in _o.Haritalar.Values.ToList()) HaritaTik(h, t);
        foreach (var h in _o.Yariklar.ToList()) HaritaTik(h, t);
        foreach (var p in _o.Cevrimiciler.ToList())
            if (p.DogusMs > 0 && t >= p.DogusMs) Dirilt(p);
    }

    private void HaritaTik(HaritaOrnegi h, long t)
    {
        long dt = h.SonTikMs == 0 ? 0 : Math.Clamp(t - h.SonTikMs, 0, 1000);
        h.SonTikMs = t;
        h.ZamaniGelenleri(t);
        if (h.Pilotlar.Count == 0) return;
        foreach (var n in h.Nesneler.Values.ToList())
        {
            if (!h.Nesneler.ContainsKey(n.Id)) continue;
            switch (n.Tur)
            {
                case NesneTuru.Oyuncu: if (n.Pilot != null) PilotTik(h, n.Pilot, n, t); break;
                case NesneTuru.Npc: NpcTik(h, n, t); break;
                case NesneTuru.Kutu: KutuTik(h, n, t); break;
                case NesneTuru.Mayin: MayinTik(h, n, t); break;
            }
            if (n.Gemi && h.Nesneler.ContainsKey(n.Id)) { Dolum(n, t, dt); Yanma(h, n, t); }
        }
        if (h.Yarik != null) YarikTik(h, t);
        var toplu = new DurumTopluMesaji();
        foreach (var n in h.Nesneler.Values)
            if (n.Kirli) { n.Kirli = false; toplu.Kayitlar.Add(new DurumKaydi(n.Id, n.Govde, n.Kalkan)); }
        if (toplu.Kayitlar.Count > 0) _o.HaritayaGonder(h, toplu);
    }

    private static void Artir(ref int deger, int enCok, ref double artik, double miktar)
    {
        if (deger >= enCok) { artik = 0; return; }
        artik += miktar;
        int tam = (int)artik;
        if (tam <= 0) return;
        artik -= tam;
        deger = Math.Min(enCok, deger + tam);
    }

    /// <summary>Shield regen after the class's delay; hull repair from the repair robot and the repair skill.</summary>
    private void Dolum(Nesne n, long t, long dt)
    {
        if (dt <= 0 || n.Govde <= 0) return;
        int eskiG = n.Govde, eskiK = n.Kalkan;
        double carpan = 1; int gecikme = Savas.KalkanDolmaGecikmesiMs;
        if (n.Pilot != null) { var s = GemiSinifi.Bul(n.Sinif); carpan = s.KalkanDolumCarpani; gecikme = s.KalkanDolumGecikmeMs; }
        if (t - n.SonHasarMs >= gecikme)
            Artir(ref n.Kalkan, n.MaxKalkan, ref n.KalkanArtik, n.MaxKalkan * Savas.KalkanDolmaSaniyede * carpan * dt / 1000.0);
        if (n.Pilot != null)
        {
            double onarim = 0;
            if (n.Pilot.OnarimBitisMs > t) onarim += OnarimSurusuSaniyede;
            if (n.Pilot.Degerler.OnarimSaniyede > 0 && t - n.SonHasarMs >= Savas.KalkanDolmaGecikmesiMs && !n.Saldiriyor) onarim += n.Pilot.Degerler.OnarimSaniyede;
            if (onarim > 0) Artir(ref n.Govde, n.MaxGovde, ref n.GovdeArtik, n.MaxGovde * onarim * dt / 1000.0);
        }
        if (n.Govde != eskiG || n.Kalkan != eskiK) n.Kirli = true;
    }

    private void Yanma(HaritaOrnegi h, Nesne n, long t)
    {
        if (n.YanmaBitisMs == 0) return;
        if (t > n.YanmaBitisMs) { n.YanmaBitisMs = 0; return; }
        if (t - n.SonYanmaMs < 1000) return;
        n.SonYanmaMs = t;
        n.Govde = Math.Max(0, n.Govde - n.YanmaSaniyede);
        n.SonHasarMs = t; n.Kirli = true;
        if (n.Govde <= 0) Oldur(h, n, n.Yakan?.Gemi, n.Yakan, t);
    }

    private void PilotTik(HaritaOrnegi h, Pilot p, Nesne n, long t)
    {
        if (p.DogusMs > 0) return;
        if (!n.Saldiriyor || n.Hedef == 0) { if (p.KazilanKaya != 0) KazmaKes(p); return; }
        var hedef = h.Bul(n.Hedef);
        if (hedef == null) { n.Saldiriyor = false; n.Hedef = 0; _o.Gonder(p, new KilitDurumuMesaji()); return; }
        if (hedef.Tur == NesneTuru.Kaya) { KazmaTik(h, p, n, hedef, t); return; }
        if (!Saldirilabilir(h, p, hedef, t, out string neden))
        {
            n.Saldiriyor = false;
            _o.Gonder(p, new KilitDurumuMesaji { HedefId = n.Hedef, Saldiriyor = false });
            _o.Bildir(p, BildirimTuru.Uyari, neden);
            return;
        }
        double mesafe = n.Uzaklik(hedef, t);
        if (mesafe > Savas.LazerMenzili) return;
        int aralik = Icerik.Simdi.Tempo.AralikMs(p.Uye(t), p.Degerler.AtisAralikCarpani);
        if (t - n.SonAtisMs >= aralik) { n.SonAtisMs = t; LazerAt(h, p, n, hedef, t); }
        if (h.Bul(hedef.Id) != null && p.Uye(t) && !p.Hangar.OtoRoketKapali && t >= p.RoketHazirMs
            && mesafe <= Savas.FuzeMenzili && Cephane.Adet(p.Hangar, p.Hangar.SeciliRoket) > 0)
            RoketAt(p, t, true, 1);
    }

    // ---------- mining ----------
    private void KazmaTik(HaritaOrnegi h, Pilot p, Nesne n, Nesne kaya, long t)
    {
        double d = n.Uzaklik(kaya, t);
        if (p.KazilanKaya != kaya.Id)
        {
            if (d > KazmaMenzili) return;
            int sure = Icerik.Simdi.Maden.KazmaMs;
            if (p.Degerler.MadenIsini) sure /= 2;
            p.KazilanKaya = kaya.Id;
            p.KazmaBitisMs = t + sure;
            _o.Gonder(p, new MadenKazmaMesaji { KayaId = kaya.Id, BaslangicMs = t, BitisMs = p.KazmaBitisMs });
            return;
        }
        if (d > KazmaMenzili + 200) { KazmaKes(p); return; }
        if (t >= p.KazmaBitisMs) KayaKir(h, p, n, kaya, t);
    }

    private void KazmaKes(Pilot p)
    {
        p.KazilanKaya = 0; p.KazmaBitisMs = 0;
        _o.Gonder(p, new MadenKazmaMesaji());
    }

    private void KayaKir(HaritaOrnegi h, Pilot p, Nesne n, Nesne kaya, long t)
    {
        var ay = Icerik.Simdi.Maden;
        int m = (int)kaya.Maden;
        int adet = Math.Max(1, (int)Math.Round(Rnd.Next(ay.EnAz[m], ay.EnCok[m] + 1) * h.Tanim.MadenCarpani * Icerik.Simdi.Carpan.Maden));
        kaya.Konum(t, out double x, out double y);
        _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.KayaKirildi, Kaynak = kaya.Id, X = (int)x, Y = (int)y });
        KazmaKes(p);
        n.Saldiriyor = false;
        Kaldir(h, kaya);
        p.Hangar.Madenler[m] += adet;
        _o.Bildir(p, BildirimTuru.Odul, "+" + adet + " " + Atolye.MadenAdi(kaya.Maden));
        _o.Ilerleme.KayaKazildi(p, kaya.Maden, h);
        h.Zamanla(t + ay.KayaYenilenmeMs, () => KayaDogur(h, kaya.Maden, kaya.DogumX, kaya.DogumY, kaya.DogumR));
        _o.Gonder(p, _o.Durum.HangarDurumu(p));
    }

    // ---------- boxes and mines ----------
    private void KutuTik(HaritaOrnegi h, Nesne kutu, long t)
    {
        if (kutu.BitisMs > 0 && t >= kutu.BitisMs) { Kaldir(h, kutu); return; }
        foreach (var p in h.Pilotlar)
        {
            var g = p.Gemi;
            if (p.DogusMs > 0 || g == null || !h.Nesneler.ContainsKey(g.Id) || g.Uzaklik(kutu, t) > KutuAlmaMenzili) continue;
            kutu.Konum(t, out double x, out double y);
            _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.KutuAlindi, Kaynak = kutu.Id, X = (int)x, Y = (int)y });
            Kaldir(h, kutu);
            _o.Ilerleme.KutuToplandi(p, kutu.KutuKredi, kutu.KutuMaden, kutu.KutuCakmak, h);
            if (kutu.Serbest) h.Zamanla(t + SerbestKutuAraMs, () => SerbestKutu(h, kutu.DogumX, kutu.DogumY, kutu.DogumR));
            return;
        }
    }

    private void MayinTik(HaritaOrnegi h, Nesne mayin, long t)
    {
        if (t >= mayin.BitisMs || mayin.Sahip == null) { Kaldir(h, mayin); return; }
        if (t < mayin.KurulmaMs) return;
        var mm = mayin.Muhimmat;
        var sahip = mayin.Sahip;
        mayin.Konum(t, out double x, out double y);
        bool Dusman(Nesne o) => o.Gemi && o.Id != sahip.Id
            && (o.Npc != null || (sahip.Gemi != null && o.Pilot != null && Saldirilabilir(h, sahip, o, t, out _)));
        var vurulanlar = h.Nesneler.Values.Where(o => Dusman(o) && o.Uzaklik(x, y, t) <= mm.Yaricap).ToList();
        if (vurulanlar.Count == 0) return;
        _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.MayinPatladi, Kaynak = mayin.Id, X = (int)x, Y = (int)y });
        Kaldir(h, mayin);
        foreach (var v in vurulanlar)
        {
            if (mm.KalkanSilme > 0 && v.Kalkan > 0)
            {
                v.Kalkan -= (int)Math.Round(v.Kalkan * mm.KalkanSilme);
                _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.KalkanSilindi, Kaynak = v.Id });
            }
            int verilen = HasarVer(v, mm.Hasar * (v.Npc != null ? mm.NpcCarpani : 1), mm.KalkanDelme, sahip.Gemi, t);
            _o.HaritayaGonder(h, new AtisMesaji { Saldiran = mayin.Id, Hedef = v.Id, AtisTuru = AtisTuru.Alan, Hasar = verilen });
            if (mm.KilitEngeliMs > 0) { v.KilitEngeliMs = t + mm.KilitEngeliMs; KilitleriBirak(h, v.Id); }
            if (v.Govde <= 0) Oldur(h, v, sahip.Gemi, sahip.Harita == h ? sahip : null, t);
        }
    }

    // ---------- NPCs ----------
    private bool NpcHedefGecerli(HaritaOrnegi h, Nesne n, Nesne hedef, long t)
    {
        if (hedef.Pilot == null || hedef.Pilot.DogusMs > 0 || !h.Nesneler.ContainsKey(hedef.Id) || hedef.KilitEngeliMs > t) return false;
        hedef.Konum(t, out double x, out double y);
        if (h.GuvenliBolge(x, y)) return false;
        if (n.YarikNpc) return true;
        if (n.Uzaklik(n.BagX, n.BagY, t) > Savas.NpcBagMesafesi) return false;
        return n.Uzaklik(hedef, t) <= Math.Max(n.Npc.SaldirganlikYaricapi, n.Npc.Menzil) * 2;
    }

    private void NpcTik(HaritaOrnegi h, Nesne n, long t)
    {
        var tur = n.Npc;
        var hedef = h.Bul(n.Hedef);
        if (hedef != null && !NpcHedefGecerli(h, n, hedef, t)) hedef = null;
        if (hedef == null && n.Hedef != 0) { n.Hedef = 0; n.Saldiriyor = false; }
        bool saldirgan = n.YarikNpc || (tur.Davranis != NpcDavranisi.Pasif && tur.SaldirganlikYaricapi > 0);
        if (hedef == null && saldirgan && t - n.SonDusunceMs >= 500)
        {
            n.SonDusunceMs = t;
            double enD = n.YarikNpc ? double.MaxValue : tur.SaldirganlikYaricapi;
            foreach (var p in h.Pilotlar)
            {
                var g = p.Gemi;
                if (g == null || p.DogusMs > 0 || !h.Nesneler.ContainsKey(g.Id) || g.KilitEngeliMs > t) continue;
                g.Konum(t, out double gx, out double gy);
                if (h.GuvenliBolge(gx, gy)) continue;
                double d = n.Uzaklik(g, t);
                if (d <= enD) { enD = d; hedef = g; }
            }
            if (hedef != null)
            {
                n.Hedef = hedef.Id;
                n.Konum(t, out double bx, out double by);
                n.BagX = (int)bx; n.BagY = (int)by;
            }
        }
        if (hedef != null)
        {
            double d = n.Uzaklik(hedef, t);
            if (d > tur.Menzil * 0.9 && t - n.SonHareketMs >= 500)
            {
                double dur = tur.Menzil * (tur.Davranis == NpcDavranisi.Menzilli ? 0.85 : 0.6);
                n.Konum(t, out double x, out double y);
                hedef.Konum(t, out double hx, out double hy);
                double k = (d - dur) / d;
                HareketBaslat(h, n, (int)(x + (hx - x) * k), (int)(y + (hy - y) * k), t);
            }
            if (d <= tur.Menzil && t - n.SonAtisMs >= Icerik.Simdi.Tempo.NpcAtisMs) { n.SonAtisMs = t; NpcAtesEt(h, n, hedef, t); }
            return;
        }
        // idle: wander inside the spawn circle now and then
        if (t >= n.GezintiMs && n.Hareket.Bitti(t))
        {
            n.GezintiMs = t + 4000 + Rnd.Next(8000);
            RastgeleNokta(h, n.DogumX, n.DogumY, n.DogumR, out int x, out int y);
            n.Konum(t, out double nx, out double ny);
            double dx = x - nx, dy = y - ny, d = Math.Sqrt(dx * dx + dy * dy);
            if (d > 1500) { x = (int)(nx + dx / d * 1500); y = (int)(ny + dy / d * 1500); }
            HareketBaslat(h, n, x, y, t);
        }
    }

    private void NpcAtesEt(HaritaOrnegi h, Nesne n, Nesne hedef, long t)
    {
        var tur = n.Npc;
        n.Konum(t, out double x, out double y);
        var vurulanlar = new List<Nesne>();
        if (tur.Davranis == NpcDavranisi.Alan || tur.Davranis == NpcDavranisi.Patron)
        {
            int r = tur.Davranis == NpcDavranisi.Patron ? Savas.PatronAlanYaricapi : Savas.AlanYaricapi;
            foreach (var p in h.Pilotlar)
            {
                var g = p.Gemi;
                if (g == null || p.DogusMs > 0 || !h.Nesneler.ContainsKey(g.Id) || g.Uzaklik(x, y, t) > r) continue;
                g.Konum(t, out double gx, out double gy);
                if (!h.GuvenliBolge(gx, gy)) vurulanlar.Add(g);
            }
            if (vurulanlar.Count > 0) _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.AlanHasari, Kaynak = n.Id, X = (int)x, Y = (int)y });
        }
        if (!vurulanlar.Contains(hedef)) vurulanlar.Insert(0, hedef);
        foreach (var v in vurulanlar)
        {
            int verilen = HasarVer(v, tur.Hasar, 0, n, t);
            _o.HaritayaGonder(h, new AtisMesaji { Saldiran = n.Id, Hedef = v.Id, AtisTuru = v == hedef ? AtisTuru.Lazer : AtisTuru.Alan, Hasar = verilen });
            if (v.Govde <= 0) Oldur(h, v, n, null, t);
        }
        if (tur.Davranis == NpcDavranisi.Iyilestirici)
        {
            bool iyilesti = false;
            foreach (var o in h.Nesneler.Values)
                if (o.Npc != null && o.Govde < o.MaxGovde && o.Uzaklik(x, y, t) <= Savas.IyilestirmeYaricapi)
                { o.Govde = Math.Min(o.MaxGovde, o.Govde + o.MaxGovde / 20); o.Kirli = true; iyilesti = true; }
            if (iyilesti) _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.Iyilestirme, Kaynak = n.Id, X = (int)x, Y = (int)y });
        }
    }
}
