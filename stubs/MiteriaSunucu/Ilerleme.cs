// Stand-in for the Miteria game server: earnings and progress. Rewards for kills, rocks, boxes and
// rifts (with the map's, the content's, membership's and boosters' multipliers), the level from
// SeviyeEgrisi, daily quests (Gorevler.Sec), the campaign (Sefer), counters and achievements
// (Hangar.Sayaclar, Basarimlar).
using System;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class Ilerleme
{
    private readonly Oyun _o;
    public Ilerleme(Oyun o) { _o = o; }

    private DateTime Utc => DateTimeOffset.FromUnixTimeMilliseconds(_o.Simdi).UtcDateTime;

    private static bool Meydan(HaritaOrnegi h) => h != null && (h.Tanim.Bolge == Bolge.ErMeydani || h.Tanim.Bolge == Bolge.Kizilelma);

    private bool AkinSuruyor(HaritaOrnegi h) =>
        h != null && Array.IndexOf(Akin.Haritalar, h.No) >= 0 && _o.Durum.AkinAcik(_o.Simdi, out _, out _);

    /// <summary>Earning multiplier: content × membership × booster × the raid's ×1,5 on its sectors.</summary>
    public double Carpan(Pilot p, HizlandiriciTuru tur, HaritaOrnegi h)
    {
        long t = _o.Simdi;
        var c = Icerik.Simdi.Carpan;
        double k = tur == HizlandiriciTuru.Deneyim ? c.Deneyim : tur == HizlandiriciTuru.Kredi ? c.Kredi : c.Onur;
        if (p.Uye(t) && tur == HizlandiriciTuru.Deneyim) k *= Magaza.UyelikDeneyim;
        if (p.Uye(t) && tur == HizlandiriciTuru.Kredi) k *= Magaza.UyelikKredi;
        if (p.Hangar.Hizli(tur, t)) k *= Magaza.HizlandiriciCarpani;
        if (AkinSuruyor(h)) k *= 1.5;
        return k;
    }

    /// <summary>Adds the earnings, raises the level (and its crystals) and tells the pilot.</summary>
    public void Kazan(Pilot p, long deneyim, long kredi, long onur, long puan)
    {
        int once = p.Seviye;
        p.Deneyim += Math.Max(0, deneyim);
        p.Kredi += kredi;
        p.Onur += Math.Max(0, onur);
        p.SezonPuani += Math.Max(0, puan);
        int sonra = p.Seviye;
        if (sonra > once)
        {
            int kristal = 0;
            for (int s = once + 1; s <= sonra; s++) kristal += Magaza.SeviyeKristali(s);
            p.Hangar.Kristal += kristal;
            _o.Bildir(p, BildirimTuru.SeviyeAtladi, "Seviye " + sonra + "! +" + kristal + " Kristal");
            Ayarla(p, Sayac.Seviye, sonra);
            SeferGuncelle(p);
            if (p.Gemi != null && p.Harita != null && p.Harita.Nesneler.ContainsKey(p.Gemi.Id))
            {
                p.Gemi.Seviye = (byte)sonra;
                _o.HaritayaGonder(p.Harita, p.Gemi.Dogdu(_o.Simdi));
            }
        }
        _o.Gonder(p, _o.Durum.OyuncuBilgisi(p));
    }

    // ---------- events ----------
    public void NpcDusuruldu(Pilot p, NpcTuru tur, HaritaOrnegi h)
    {
        var hg = p.Hangar;
        double odul = h.Tanim.OdulCarpani;
        long dy = (long)Math.Round(tur.Deneyim * odul * Carpan(p, HizlandiriciTuru.Deneyim, h) * TarafPasifi.Carpan(p.Taraf, PasifTuru.Deneyim));
        long kr = (long)Math.Round(tur.Kredi * odul * Carpan(p, HizlandiriciTuru.Kredi, h));
        long puan = Gorevler.NpcPuani(tur) * (AkinSuruyor(h) ? 2 : 1);
        var madenler = new int[3];
        for (int i = 0; i < 3; i++)
        {
            madenler[i] = (int)Math.Round(tur.MadenDususu[i] * h.Tanim.MadenCarpani * Icerik.Simdi.Carpan.Maden);
            hg.Madenler[i] += madenler[i];
        }
        var ma = Icerik.Simdi.MuhimmatAyar;
        Cephane.Ayarla(hg, 1, Cephane.Adet(hg, 1) + ma.NpcCakmakTaban + ma.NpcCakmakSeviye * tur.Seviye);
        if (_o.Rnd.NextDouble() < ma.NpcRoketSansi) Cephane.Ayarla(hg, 23, Cephane.Adet(hg, 23) + ma.NpcRoketAdet);
        Kazan(p, dy, kr, 0, puan);
        Say(p, Sayac.NpcDusur);
        if (Meydan(h)) Say(p, Sayac.MeydanNpc);
        if (tur.Davranis == NpcDavranisi.Patron) Say(p, Sayac.PatronDusur);
        if (AkinSuruyor(h)) Say(p, Sayac.AkinNpc);
        Gorev(p, GorevTuru.NpcDusur, tur.No);
        SeferIlerle(p, SeferTuru.NpcDusur, tur.No);
        _o.Bildir(p, BildirimTuru.Odul, tur.Ad + " düştü: +" + Kultur.Sayi(dy) + " deneyim, +" + Kultur.Sayi(kr) + " kredi"
            + string.Concat(Enumerable.Range(0, 3).Where(i => madenler[i] > 0).Select(i => ", +" + madenler[i] + " " + Atolye.MadenAdi((Maden)i))));
        _o.Gonder(p, _o.Durum.HangarDurumu(p));
        _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
    }

    public void PilotDusuruldu(Pilot katil, Pilot olen, HaritaOrnegi h)
    {
        long onur = (long)Math.Round(10.0 * olen.Seviye * h.Tanim.OnurCarpani * Carpan(katil, HizlandiriciTuru.Onur, h));
        Kazan(katil, 0, 0, onur, Gorevler.PilotPuani);
        Say(katil, Sayac.PilotDusur);
        if (Meydan(h)) { Say(katil, Sayac.MeydanPilot); Gorev(katil, GorevTuru.MeydanPilot, 0); }
        Gorev(katil, GorevTuru.PilotDusur, 0);
        SeferIlerle(katil, SeferTuru.PilotDusur, 0);
        _o.Bildir(katil, BildirimTuru.Odul, olen.Ad + " düştü: +" + Kultur.Sayi(onur) + " onur");
        _o.Gonder(katil, _o.Durum.HangarDurumu(katil));
    }

    public void KayaKazildi(Pilot p, Maden m, HaritaOrnegi h)
    {
        Say(p, Sayac.KayaKaz);
        Gorev(p, GorevTuru.KayaKaz, (ushort)m);
        if (Meydan(h)) Gorev(p, GorevTuru.MeydanKaz, 0);
        SeferIlerle(p, SeferTuru.KayaKaz, (ushort)m);
    }

    public void KutuToplandi(Pilot p, long kredi, int[] maden, int cakmak, HaritaOrnegi h)
    {
        var hg = p.Hangar;
        for (int i = 0; i < 3 && maden != null && i < maden.Length; i++) hg.Madenler[i] += maden[i];
        if (cakmak > 0) Cephane.Ayarla(hg, 1, Cephane.Adet(hg, 1) + cakmak);
        Kazan(p, 0, kredi, 0, 0);
        Say(p, Sayac.KutuTopla);
        Gorev(p, GorevTuru.KutuTopla, 0);
        SeferIlerle(p, SeferTuru.KutuTopla, 0);
        _o.Bildir(p, BildirimTuru.Odul, "Kargo kutusu: +" + Kultur.Sayi(kredi) + " kredi"
            + string.Concat(Enumerable.Range(0, 3).Where(i => maden != null && maden[i] > 0).Select(i => ", +" + maden[i] + " " + Atolye.MadenAdi((Maden)i)))
            + (cakmak > 0 ? ", +" + cakmak + " Çakmak" : ""));
        _o.Gonder(p, _o.Durum.HangarDurumu(p));
        _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
    }

    public void YarikKazanildi(Pilot p, YarikTanimi y)
    {
        for (int i = 0; i < 3; i++) p.Hangar.Madenler[i] += y.OdulMaden[i];
        Kazan(p, (long)Math.Round(y.OdulDeneyim * Carpan(p, HizlandiriciTuru.Deneyim, null)),
            (long)Math.Round(y.OdulKredi * Carpan(p, HizlandiriciTuru.Kredi, null)), 0, y.OdulPuan);
        Say(p, Sayac.YarikBitir);
        SeferIlerle(p, SeferTuru.Yarik, 0);
        _o.Bildir(p, BildirimTuru.Odul, y.Ad + " kapandı! +" + Kultur.Sayi(y.OdulKredi) + " kredi, +" + Kultur.Sayi(y.OdulDeneyim) + " deneyim");
        _o.Gonder(p, _o.Durum.HangarDurumu(p));
    }

    public void SektoreGirdi(Pilot p, int no)
    {
        if (p.GorulenSektorler.Add(no)) Ayarla(p, Sayac.SektorSayisi, p.GorulenSektorler.Count);
        var a = Sefer.Adim(p.Hangar.SeferAdim);
        if (a == null || a.Tur != SeferTuru.Sektor || !Sefer.SektorUyar(no, p.Taraf, a.Hedef)) return;
        SeferIlerle(p, SeferTuru.Sektor, a.Hedef);
        _o.Gonder(p, _o.Durum.HangarDurumu(p));
    }

    // ---------- counters, quests, campaign ----------
    public void Say(Pilot p, Sayac s, long artis = 1) => Ayarla(p, s, p.Hangar.Sayaclar[(int)s] + artis);

    public void Ayarla(Pilot p, Sayac s, long deger)
    {
        var hg = p.Hangar;
        if (hg.Sayaclar == null || hg.Sayaclar.Length < Basarimlar.SayacAdedi)
        {
            var yeni = new long[Basarimlar.SayacAdedi];
            hg.Sayaclar?.CopyTo(yeni, 0);
            hg.Sayaclar = yeni;
        }
        hg.Sayaclar[(int)s] = deger;
        foreach (var b in Basarimlar.Hepsi)
        {
            if (b.Sayac != s || hg.Sayaclar[(int)s] < b.Hedef || hg.AcilanBasarimlar.Contains(b.No)) continue;
            hg.AcilanBasarimlar.Add(b.No);
            hg.Kristal += b.Kristal;
            p.Kredi += b.Kredi;
            _o.Bildir(p, BildirimTuru.Odul, "Başarım: " + b.Ad + " (+" + b.Kristal + " Kristal" + (b.Kredi > 0 ? ", +" + Kultur.Sayi(b.Kredi) + " kredi" : "") + ")");
            _o.Gonder(p, _o.Durum.OyuncuBilgisi(p));
        }
    }

    private void Gorev(Pilot p, GorevTuru tur, ushort hedef)
    {
        bool hedefli = tur == GorevTuru.NpcDusur || tur == GorevTuru.KayaKaz;
        foreach (var g in p.Hangar.Gorevler)
        {
            if (g.Tur != (byte)tur || g.Alindi || g.Bitti || (hedefli && g.Hedef != hedef)) continue;
            g.Ilerleme++;
            if (g.Bitti) _o.Bildir(p, BildirimTuru.Odul, "Görev tamam: " + Gorevler.Metin(g) + " · ödülünü al.");
        }
    }

    public void SeferIlerle(Pilot p, SeferTuru tur, ushort hedef, int miktar = 1)
    {
        var hg = p.Hangar;
        var a = Sefer.Adim(hg.SeferAdim);
        if (a == null || a.Tur != tur || hg.SeferIlerleme >= a.Gereken) return;
        bool hedefli = tur == SeferTuru.NpcDusur || tur == SeferTuru.KayaKaz || tur == SeferTuru.Sektor;
        if (hedefli && a.Hedef != hedef) return;
        hg.SeferIlerleme = Math.Min(a.Gereken, hg.SeferIlerleme + miktar);
        if (hg.SeferIlerleme >= a.Gereken) _o.Bildir(p, BildirimTuru.Odul, "Sefer adımı tamam: " + a.Baslik + " · ödülünü al.");
    }

    /// <summary>Steps measured by state rather than events (level, ship count, the sector one is in).</summary>
    public void SeferGuncelle(Pilot p)
    {
        var hg = p.Hangar;
        var a = Sefer.Adim(hg.SeferAdim);
        if (a == null) return;
        int onceki = hg.SeferIlerleme;
        if (a.Tur == SeferTuru.Seviye) hg.SeferIlerleme = Math.Min(a.Gereken, p.Seviye);
        else if (a.Tur == SeferTuru.GemiSayisi) hg.SeferIlerleme = Math.Min(a.Gereken, hg.Gemiler.Count);
        else if (a.Tur == SeferTuru.Sektor && p.Harita != null && Sefer.SektorUyar(p.Harita.No, p.Taraf, a.Hedef)) hg.SeferIlerleme = a.Gereken;
        if (hg.SeferIlerleme >= a.Gereken && onceki < a.Gereken) _o.Bildir(p, BildirimTuru.Odul, "Sefer adımı tamam: " + a.Baslik + " · ödülünü al.");
    }

    /// <summary>Today's three quests from Gorevler.Sec; true when they were renewed.</summary>
    public bool GunlukYenile(Pilot p)
    {
        var hg = p.Hangar;
        int gun = Gorevler.Gun(Utc);
        if (hg.GorevGunu == gun && hg.Gorevler.Count > 0) return false;
        hg.Gorevler = Gorevler.Sec(p.Seviye, gun, p.Id);
        hg.GorevGunu = gun;
        return true;
    }

    public void SezonYenile(Pilot p)
    {
        int no = Sezon.No(Utc);
        if (p.SezonNo == no) return;
        p.SezonNo = no;
        p.SezonPuani = 0;
        p.Hangar.SezonOdulSezon = no;
        p.Hangar.SezonUcretsizAlinan = 0;
        p.Hangar.SezonUcretliAlinan = 0;
    }
}
