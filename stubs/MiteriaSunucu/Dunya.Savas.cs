// Stand-in for the Miteria game server: firing (laser volleys with GemiDegerleri, TempoAyari and the
// selected ammunition through Cephane), rockets, mines, damage and death.
using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed partial class Dunya
{
    // ---------- firing ----------
    private static bool ArkaAci(Nesne saldiran, Nesne hedef, long t)
    {
        if (hedef.Hareket.Bitti(t)) return false;
        hedef.Konum(t, out double hx, out double hy);
        saldiran.Konum(t, out double sx, out double sy);
        double yx = hedef.Hareket.HedefX - hx, yy = hedef.Hareket.HedefY - hy, ax = sx - hx, ay = sy - hy;
        double l = Math.Sqrt((yx * yx + yy * yy) * (ax * ax + ay * ay));
        return l > 0 && (yx * ax + yy * ay) / l < -0.5;      // the attacker sits behind the heading
    }

    /// <summary>Damage: the shield takes Savas.KalkanEmme of what the ammunition does not pierce, the hull the rest.</summary>
    private int HasarVer(Nesne hedef, double hasar, double delme, Nesne saldiran, long t)
    {
        int toplam = Math.Max(0, (int)Math.Round(hasar));
        int kalkana = Math.Min(hedef.Kalkan, (int)Math.Round(toplam * (1 - delme) * Savas.KalkanEmme));
        hedef.Kalkan -= kalkana;
        hedef.Govde = Math.Max(0, hedef.Govde - (toplam - kalkana));
        hedef.SonHasarMs = t;
        hedef.Kirli = true;
        if (hedef.Pilot != null) hedef.Pilot.OnarimBitisMs = 0;
        if (hedef.Npc != null && saldiran != null && saldiran.Pilot != null && hedef.Hedef == 0)
        {
            hedef.Hedef = saldiran.Id;                 // NPCs fire back at whoever hits them
            hedef.Konum(t, out double x, out double y);
            hedef.BagX = (int)x; hedef.BagY = (int)y;
        }
        return toplam;
    }

    /// <summary>One laser volley at the selected ammunition (stock down through Cephane; Çakmak, then the backup beam).</summary>
    private void LazerAt(HaritaOrnegi h, Pilot p, Nesne n, Nesne hedef, long t)
    {
        var hg = p.Hangar;
        var tempo = Icerik.Simdi.Tempo;
        bool uye = p.Uye(t);
        var d = p.Degerler;
        int tuketim = Math.Max(1, (int)Math.Ceiling(Math.Max(1, d.LazerSayisi) * (uye ? tempo.UyeMuhimmatCarpani : 1)));
        var mm = MuhimmatTanimi.Bul(hg.SeciliLazer);
        if (mm != null && mm.No != 1 && Cephane.Adet(hg, mm.No) <= 0)
        {
            // The selected ammunition ran out: Çakmak is selected; with none left, the backup beam fires.
            hg.SeciliLazer = 1;
            _o.Bildir(p, BildirimTuru.Uyari, mm.Ad + " bitti; Çakmak seçildi.");
            mm = MuhimmatTanimi.Bul(1);
        }
        if (mm != null && Cephane.Adet(hg, mm.No) <= 0) mm = null;
        double hasar = d.LazerHasari * tempo.HasarOlcegi(uye);
        if (mm == null) hasar *= tempo.YedekIsinCarpani;
        else
        {
            int kalan = Math.Max(0, Cephane.Adet(hg, mm.No) - tuketim);
            Cephane.Ayarla(hg, mm.No, kalan);
            if (kalan == 0 && mm.No == 1) _o.Bildir(p, BildirimTuru.Uyari, "Çakmak bitti; yedek ışınla ateş ediyorsun. Mağazadan mühimmat al.");
            hasar *= mm.HasarCarpani;
            if (hedef.Kalkan > 0) hasar *= mm.KalkanCarpani;
            if (hedef.Npc != null) hasar *= mm.NpcCarpani;
        }
        byte bayrak = 0;
        if (ArkaAci(n, hedef, t) && !(hedef.Pilot != null && GemiSinifi.Bul(hedef.Sinif).ArkaAciKorumasi))
        { hasar *= Savas.ArkaAciCarpani; bayrak |= AtisBayragi.ArkaAci; }
        int verilen = HasarVer(hedef, hasar, mm?.KalkanDelme ?? 0, n, t);
        _o.HaritayaGonder(h, new AtisMesaji
        {
            Saldiran = n.Id, Hedef = hedef.Id, AtisTuru = AtisTuru.Lazer, Hasar = verilen, Bayrak = AtisBayragi.Gorselli(bayrak, mm?.Gorsel ?? 0),
        });
        if (mm != null && mm.KalkanEmme > 0 && n.Kalkan < n.MaxKalkan)
        {
            n.Kalkan = Math.Min(n.MaxKalkan, n.Kalkan + (int)Math.Round(verilen * mm.KalkanEmme));
            n.Kirli = true;
            _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.KalkanEmildi, Kaynak = n.Id });
        }
        if (mm != null && mm.YanmaMs > 0)
        {
            hedef.YanmaBitisMs = t + mm.YanmaMs;
            hedef.YanmaSaniyede = Math.Max(1, (int)Math.Round(hedef.MaxGovde * mm.YanmaOrani));
            hedef.SonYanmaMs = t; hedef.Yakan = p;
        }
        if (mm != null) _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
        if (hedef.Govde <= 0) Oldur(h, hedef, n, p, t);
    }

    /// <summary>Rocket(s) of the selected kind at the locked target: Atis Fuze with Hasar -1 now, the hit after UcusMs.</summary>
    public bool RoketAt(Pilot p, long t, bool otomatik, int adet = 1)
    {
        if (!Hazir(p, out var h, out var n)) return false;
        var hg = p.Hangar;
        var mm = MuhimmatTanimi.Bul(hg.SeciliRoket);
        var hedef = h.Bul(n.Hedef);
        string neden = null;
        if (mm == null || Cephane.Adet(hg, mm.No) <= 0) neden = "Roketin kalmadı. Mağazadan al.";
        else if (hedef == null || hedef.Tur == NesneTuru.Kaya || !Saldirilabilir(h, p, hedef, t, out neden)) neden ??= "Roket için saldırılabilir bir hedefe kilitlen.";
        else if (n.Uzaklik(hedef, t) > Savas.FuzeMenzili) neden = "Hedef roket menzilinin dışında.";
        else if (adet == 1 && t < p.RoketHazirMs) neden = "Roket henüz hazır değil.";
        if (neden != null) { if (!otomatik) _o.Bildir(p, BildirimTuru.Uyari, neden); return false; }
        int atilan = Math.Min(adet, Cephane.Adet(hg, mm.No));
        Cephane.Ayarla(hg, mm.No, Cephane.Adet(hg, mm.No) - atilan);
        p.RoketHazirMs = t + (int)(mm.BeklemeMs * GemiSinifi.Bul(p.AktifGemi).RoketBeklemeCarpani);
        for (int i = 0; i < atilan; i++)
        {
            byte bayrak = AtisBayragi.Gorselli(adet > 1 ? AtisBayragi.Salvolu(0, i + 1) : (byte)0, mm.Gorsel);
            _o.HaritayaGonder(h, new AtisMesaji { Saldiran = n.Id, Hedef = hedef.Id, AtisTuru = AtisTuru.Fuze, Hasar = -1, Bayrak = bayrak });
            int hedefId = hedef.Id;
            h.Zamanla(t + mm.UcusMs + i * 150, () => RoketVur(h, p, n, hedefId, mm, bayrak));
        }
        _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
        return true;
    }

    private void RoketVur(HaritaOrnegi h, Pilot p, Nesne n, int hedefId, MuhimmatTanimi mm, byte bayrak)
    {
        long t = _o.Simdi;
        var hedef = h.Bul(hedefId);
        if (hedef == null || !hedef.Gemi) return;
        if (!mm.Kacinilmaz && hedef.KacinmaBitisMs > t)
        {
            _o.HaritayaGonder(h, new AtisMesaji { Saldiran = n.Id, Hedef = hedef.Id, AtisTuru = AtisTuru.Fuze, Hasar = 0, Bayrak = (byte)(bayrak | AtisBayragi.Kacindi) });
            return;
        }
        var vurulanlar = new List<Nesne> { hedef };
        hedef.Konum(t, out double hx, out double hy);
        if (mm.Yaricap > 0)
        {
            foreach (var o in h.Nesneler.Values)
                if (o != hedef && o.Gemi && o.Id != n.Id && o.Uzaklik(hx, hy, t) <= mm.Yaricap && (o.Npc != null || Saldirilabilir(h, p, o, t, out _)))
                    vurulanlar.Add(o);
            _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.RoketAlani, Kaynak = mm.No, X = (int)hx, Y = (int)hy });
        }
        foreach (var v in vurulanlar)
        {
            if (mm.KalkanSilme > 0 && v.Kalkan > 0)
            {
                v.Kalkan -= (int)Math.Round(v.Kalkan * mm.KalkanSilme);
                _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.KalkanSilindi, Kaynak = v.Id });
            }
            int verilen = HasarVer(v, mm.Hasar * (v.Npc != null ? mm.NpcCarpani : 1), mm.KalkanDelme, n, t);
            _o.HaritayaGonder(h, new AtisMesaji { Saldiran = n.Id, Hedef = v.Id, AtisTuru = v == hedef ? AtisTuru.Fuze : AtisTuru.Alan, Hasar = verilen, Bayrak = bayrak });
            if (mm.YavaslatmaYuzde > 0) Yavaslat(h, v, mm.YavaslatmaYuzde, mm.YavaslatmaMs, t);
            if (mm.KilitEngeliMs > 0) { v.KilitEngeliMs = t + mm.KilitEngeliMs; KilitleriBirak(h, v.Id); }
            if (v.Govde <= 0) Oldur(h, v, n, p, t);
        }
    }

    private void Yavaslat(HaritaOrnegi h, Nesne v, int yuzde, int ms, long t)
    {
        v.YavasBitisMs = t + ms; v.YavasYuzde = yuzde;
        if (!v.Hareket.Bitti(t))
        {
            v.Hareket = v.Hareket.YeniHedef(v.Hareket.HedefX, v.Hareket.HedefY, v.EtkinHiz(t), t);
            _o.HaritayaGonder(h, new NesneHareketMesaji { Id = v.Id, Hareket = v.Hareket });
        }
        _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.Yavasladi, Kaynak = v.Id });
        if (v.Pilot != null) _o.Gonder(v.Pilot, new EfektMesaji { EfektTuru = EfektTuru.YavaslamaBilgisi, Kaynak = v.Id, X = yuzde, Y = ms });
    }

    public void MayinBirak(Pilot p, long t)
    {
        if (!Hazir(p, out var h, out var n)) return;
        var hg = p.Hangar;
        var mm = MuhimmatTanimi.Bul(hg.SeciliMayin);
        if (mm == null || Cephane.Adet(hg, mm.No) <= 0) { _o.Bildir(p, BildirimTuru.Uyari, "Mayının kalmadı. Mağazadan al."); return; }
        if (t < p.MayinHazirMs) { _o.Bildir(p, BildirimTuru.Uyari, "Mayın henüz hazır değil."); return; }
        n.Konum(t, out double x, out double y);
        if (h.GuvenliBolge(x, y)) { _o.Bildir(p, BildirimTuru.Uyari, "Güvenli bölgeye mayın bırakılmaz."); return; }
        Cephane.Ayarla(hg, mm.No, Cephane.Adet(hg, mm.No) - 1);
        p.MayinHazirMs = t + mm.BeklemeMs;
        var mayin = new Nesne
        {
            Id = _o.YeniNesneId(), Tur = NesneTuru.Mayin, Sinif = mm.No, Taraf = p.Taraf, Ad = mm.Ad, Govde = 1, MaxGovde = 1,
            Hareket = HareketDurumu.Duran((int)x, (int)y, t), Sahip = p, Muhimmat = mm, KurulmaMs = t + MayinKurulmaMs, BitisMs = t + MayinOmruMs,
        };
        Ekle(h, mayin);
        _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.MayinBirakildi, Kaynak = mayin.Id, X = (int)x, Y = (int)y });
        _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
    }

    // ---------- death ----------
    /// <summary>Oldu and NesneSilindi to the map; the reward to the killer; the NPC back after the map's delay.</summary>
    public void Oldur(HaritaOrnegi h, Nesne hedef, Nesne olduren, Pilot katil, long t)
    {
        if (!h.Nesneler.ContainsKey(hedef.Id)) return;
        hedef.Konum(t, out double x, out double y);
        _o.HaritayaGonder(h, new OlduMesaji { Id = hedef.Id, Olduren = olduren?.Id ?? 0 });
        Kaldir(h, hedef);
        if (hedef.Npc != null)
        {
            var tur = hedef.Npc;
            if (katil != null && katil.Harita == h) _o.Ilerleme.NpcDusuruldu(katil, tur, h);
            var ay = Icerik.Simdi.Maden;
            if (Rnd.NextDouble() < tur.KutuSansi * h.Tanim.KutuCarpani * Icerik.Simdi.Carpan.Ganimet)
                KutuDogur(h, (int)x, (int)y, (long)(tur.Kredi * ay.KutuKrediOrani), tur.MadenDususu.Select(m => m * ay.KutuMadenCarpani).ToArray(), 0, t + KutuOmruMs);
            if (hedef.YarikNpc) { if (h.Yarik != null) _o.HaritayaGonder(h, YarikDurumu(h)); }
            else
            {
                int gecikme = tur.YenidenDogmaMs > 0 ? tur.YenidenDogmaMs : h.Tanim.NpcYenidenDogmaMs;
                h.Zamanla(t + gecikme, () => Ekle(h, NpcOlustur(h, tur, hedef.DogumX, hedef.DogumY, hedef.DogumR, false)));
            }
        }
        else if (hedef.Pilot != null)
        {
            var p = hedef.Pilot;
            p.DogusMs = t + Savas.YenidenDogmaMs;
            p.OnarimBitisMs = 0;
            if (p.KazilanKaya != 0) KazmaKes(p);
            _o.Gonder(p, new YenidenDogusMesaji { DogusMs = p.DogusMs });
            _o.Bildir(p, BildirimTuru.Olum, (olduren?.Ad is { Length: > 0 } ad ? ad + " seni düşürdü." : "Gemin düştü.")
                + " " + Savas.YenidenDogmaMs / 1000 + " saniye sonra istasyonda doğacaksın.");
            if (katil != null && katil != p) _o.Ilerleme.PilotDusuruldu(katil, p, h);
            if (h.Yarik != null && h.Yarik.Sonuc == YarikSonucu.Suruyor)
            {
                h.Yarik.Can--;
                if (h.Yarik.Can <= 0) YarikBitti(h, YarikSonucu.Kaybedildi, t);
                else _o.HaritayaGonder(h, YarikDurumu(h));
            }
        }
    }
}
