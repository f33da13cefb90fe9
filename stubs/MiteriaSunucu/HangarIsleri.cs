// Stand-in for the Miteria game server: HangarIslemi applied to the pilot's Hangar. Prices and
// costs come from Ortak (MagazaKatalogu's items, GemiSinifi, EsyaTanimi, MuhimmatTanimi, Atolye,
// YarikTanimi, Magaza, SezonKarti, Gorevler, Sefer); every reply is IslemSonucu + HangarDurumu.
using System;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class HangarIsleri
{
    /// <summary>Selling pays a tenth of the item's price (Ortak has no resale rule).</summary>
    public const int SatisBoleni = 10;
    public const long EnCokMuhimmat = 5_000_000;   // MagazaKatalogu's "Depo dolu" limit
    /// <summary>Keeps the hangar JSON well inside the client's 16 KB frame.</summary>
    public const int EnCokEsya = 200;

    private readonly Oyun _o;
    public HangarIsleri(Oyun o) { _o = o; }

    private int Gun => Gorevler.Gun(DateTimeOffset.FromUnixTimeMilliseconds(_o.Simdi).UtcDateTime);

    public void Isle(Pilot p, HangarIslemiMesaji m)
    {
        string hata = Uygula(p, m, out string tamam);
        _o.Sonuc(p, hata == null, hata ?? tamam);
        _o.Gonder(p, _o.Durum.HangarDurumu(p));
        if (hata == null)
        {
            _o.Gonder(p, _o.Durum.OyuncuBilgisi(p));
            _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
        }
    }

    private static string MadenEksigi(Hangar h, int[] maden)
    {
        if (maden == null) return null;
        for (int i = 0; i < 3 && i < maden.Length; i++)
            if (h.Madenler[i] < maden[i]) return "Yetersiz " + Atolye.MadenAdi((Maden)i) + " (" + maden[i] + " gerekir).";
        return null;
    }

    private static void MadenOde(Hangar h, int[] maden)
    {
        for (int i = 0; maden != null && i < 3 && i < maden.Length; i++) h.Madenler[i] -= maden[i];
    }

    /// <summary>Credits plus ores, checked and then paid; null when paid.</summary>
    private static string KrediOde(Pilot p, long kredi, int[] maden)
    {
        if (p.Kredi < kredi) return "Yetersiz kredi (" + Kultur.Sayi(kredi) + " kredi gerekir).";
        string m = MadenEksigi(p.Hangar, maden);
        if (m != null) return m;
        p.Kredi -= kredi;
        MadenOde(p.Hangar, maden);
        return null;
    }

    private static string KristalOde(Pilot p, long kristal)
    {
        if (p.Hangar.Kristal < kristal) return MagazaKatalogu.YetersizKristal + " (" + Kultur.Sayi(kristal) + " Kristal gerekir).";
        p.Hangar.Kristal -= kristal;
        return null;
    }

    private void Uzat(long[] bitisler, int i, long ms)
    {
        long t = _o.Simdi;
        bitisler[i] = Math.Max(bitisler[i], t) + ms;
    }

    private static void Sok(Hangar h, long id)
    {
        foreach (var d in h.Donanimlar) { d.Lazerler.Remove(id); d.Jeneratorler.Remove(id); d.Ekler.Remove(id); }
        foreach (var e in h.Eslikciler) if (e.Esya == id) e.Esya = 0;
    }

    private string Uygula(Pilot p, HangarIslemiMesaji m, out string tamam)
    {
        var h = p.Hangar;
        tamam = null;
        string hata;
        switch (m.Islem)
        {
            case HangarIslemTuru.SatinAl:
            {
                var e = EsyaTanimi.Bul((int)m.A);
                if (e == null || !e.Satilik) return "Bu eşya satılmıyor.";
                if (p.Seviye < e.Seviye) return e.Ad + " için " + e.Seviye + ". seviye gerekir.";
                if (h.Esyalar.Count >= EnCokEsya) return "Depo dolu (" + EnCokEsya + " eşya); önce sat.";
                if ((hata = KrediOde(p, e.Fiyat, e.MadenFiyati)) != null) return hata;
                h.Esyalar.Add(new EsyaOrnegi { Id = ++h.SonId, No = e.No });
                tamam = e.Ad + " alındı; hangardan tak.";
                return null;
            }
            case HangarIslemTuru.Sat:
            {
                var o = h.Esya(m.A);
                if (o == null) return "Böyle bir eşyan yok.";
                var e = EsyaTanimi.Bul(o.No);
                bool takiliydi = h.Takili(o.Id);
                Sok(h, o.Id);
                h.Esyalar.Remove(o);
                long fiyat = (e?.Fiyat ?? 0) / SatisBoleni;
                p.Kredi += fiyat;
                if (takiliydi) _o.Dunya.GemiGuncelle(p);
                tamam = (e?.Ad ?? "Eşya") + " satıldı: +" + Kultur.Sayi(fiyat) + " kredi.";
                return null;
            }
            case HangarIslemTuru.Tak: return Tak(p, m, out tamam);
            case HangarIslemTuru.Cikar:
            {
                var o = h.Esya(m.A);
                if (o == null) return "Böyle bir eşyan yok.";
                if (!h.Takili(o.Id)) return "Bu eşya takılı değil.";
                Sok(h, o.Id);
                _o.Dunya.GemiGuncelle(p);
                tamam = EsyaTanimi.Bul(o.No)?.Kod + " çıkarıldı.";
                return null;
            }
            case HangarIslemTuru.Yukselt:
            {
                var o = h.Esya(m.A);
                var e = o == null ? null : EsyaTanimi.Bul(o.No);
                if (e == null) return "Böyle bir eşyan yok.";
                if (o.Yukseltme >= Atolye.EnYuksekYukseltme) return e.Kod + " en yüksek seviyede.";
                int hedef = o.Yukseltme + 1;
                if ((hata = KrediOde(p, Atolye.YukseltmeKredisi(e, hedef), Atolye.YukseltmeMadeni(hedef))) != null) return hata;
                o.Yukseltme = (byte)hedef;
                if (h.Takili(o.Id)) _o.Dunya.GemiGuncelle(p);
                tamam = e.Kod + " +" + hedef + " oldu.";
                return null;
            }
            case HangarIslemTuru.GemiAl:
            {
                var s = Icerik.Simdi.Gemi((int)m.A);
                if (s == null) return "Böyle bir gemi yok.";
                if (h.Gemiler.Contains(s.No)) return s.Ad + " zaten sende.";
                if (p.Seviye < s.Seviye) return s.Ad + " için " + s.Seviye + ". seviye gerekir.";
                if ((hata = s.Premium ? KristalOde(p, s.Kristal) : KrediOde(p, s.Fiyat, null)) != null) return hata;
                h.Gemiler.Add(s.No);
                h.Donanim(s.No);
                _o.Ilerleme.Ayarla(p, Sayac.GemiSayisi, h.Gemiler.Count);
                _o.Ilerleme.SeferGuncelle(p);
                tamam = s.Ad + " alındı; istasyonda ona geçebilirsin.";
                return null;
            }
            case HangarIslemTuru.GemiSec:
            {
                var s = Icerik.Simdi.Gemi((int)m.A);
                if (s == null || !h.Gemiler.Contains(s.No)) return "Bu gemi sende yok.";
                if (p.AktifGemi == s.No) return s.Ad + " zaten etkin.";
                if (!_o.Dunya.Istasyonda(p)) return "Gemi değiştirmek için istasyona dön.";
                p.AktifGemi = s.No;
                _o.Dunya.GemiyiKur(p, true);
                _o.Dunya.GemiGuncelle(p);
                tamam = s.Ad + " gemisine geçtin.";
                return null;
            }
            case HangarIslemTuru.EslikciAl:
            {
                int n = h.Eslikciler.Count;
                if (n >= 5) return "Beş eşlikçin de var.";
                if ((hata = KrediOde(p, Atolye.EslikciFiyati(n), null)) != null) return hata;
                h.Eslikciler.Add(new EslikciYuvasi());
                _o.Dunya.GemiGuncelle(p);
                tamam = (n + 1) + ". eşlikçi alındı; bir lazer ya da kalkan tak.";
                return null;
            }
            case HangarIslemTuru.DizilimSec:
                if (m.A < 0 || m.A > (long)Dizilim.Kuyruk) return "Böyle bir dizilim yok.";
                h.Dizilim = (byte)m.A;
                _o.Dunya.GemiGuncelle(p);
                tamam = "Dizilim: " + Atolye.DizilimAdi((Dizilim)h.Dizilim) + " (" + Atolye.DizilimAciklama((Dizilim)h.Dizilim) + ").";
                return null;
            case HangarIslemTuru.SarjUret:
            {
                if (m.A != (long)Sarj.Delici && m.A != (long)Sarj.Kor) return "Bu şarj üretilmez.";
                var s = (Sarj)m.A;
                int adet = (int)Math.Clamp(m.B, 1, 1000);
                var maden = Atolye.SarjMadeni(s).Select(x => x * adet).ToArray();
                if ((hata = KrediOde(p, Atolye.SarjKredisi(s) * adet, maden)) != null) return hata;
                h.Sarjlar[(int)s] += adet;
                tamam = adet + " " + Atolye.SarjAdi(s) + " şarjı üretildi.";
                return null;
            }
            case HangarIslemTuru.SarjSec:
                if (m.A < 0 || m.A > (long)Sarj.Kor) return "Böyle bir şarj yok.";
                if (m.A != 0 && h.Sarjlar[m.A] <= 0) return Atolye.SarjAdi((Sarj)m.A) + " şarjın yok.";
                h.SeciliSarj = (byte)m.A;
                tamam = Atolye.SarjAdi((Sarj)m.A) + " şarjı seçildi.";
                return null;
            case HangarIslemTuru.GorevOdulu: return GorevOdulu(p, (int)m.A, out tamam);
            case HangarIslemTuru.GorevBonusu:
            {
                if (h.Gorevler.Count == 0 || h.Gorevler.Any(g => !g.Alindi)) return "Önce bugünün bütün görevlerinin ödülünü al.";
                if (h.GorevBonusGunu == Gun) return "Bugünün görev ödülünü aldın.";
                h.GorevBonusGunu = Gun;
                h.Kristal += Magaza.GorevlerTamamKristal;
                tamam = "Bütün görevler tamam: +" + Magaza.GorevlerTamamKristal + " Kristal.";
                return null;
            }
            case HangarIslemTuru.SeferOdulu:
            {
                var a = Sefer.Adim(h.SeferAdim);
                if (a == null) return "Sefer tamamlandı.";
                if (h.SeferIlerleme < a.Gereken) return "Bu adım sürüyor: " + Sefer.Hedef(a, p.Taraf) + ".";
                h.Kristal += a.Kristal;
                h.SeferAdim++;
                h.SeferIlerleme = 0;
                _o.Ilerleme.Kazan(p, a.Deneyim, a.Kredi, 0, 0);
                _o.Ilerleme.SeferGuncelle(p);
                tamam = a.Baslik + " tamam: +" + Kultur.Sayi(a.Kredi) + " kredi" + (a.Deneyim > 0 ? ", +" + Kultur.Sayi(a.Deneyim) + " deneyim" : "")
                    + (a.Kristal > 0 ? ", +" + a.Kristal + " Kristal" : "") + ".";
                return null;
            }
            case HangarIslemTuru.AnahtarUret:
            {
                var y = YarikTanimi.Bul((int)m.A);
                if (y == null) return "Böyle bir yarık yok.";
                if (p.Seviye < y.Seviye) return y.Ad + " için " + y.Seviye + ". seviye gerekir.";
                if ((hata = KrediOde(p, y.AnahtarKredisi, y.AnahtarMadeni)) != null) return hata;
                h.Anahtarlar[y.Kademe - 1]++;
                tamam = y.Ad + " anahtarı alındı.";
                return null;
            }
            case HangarIslemTuru.YarikAc:
                if ((hata = _o.Dunya.YarikAc(p, (int)m.A)) != null) return hata;
                tamam = YarikTanimi.Bul((int)m.A).Ad + " açıldı. Dalgalara dayan!";
                return null;
            case HangarIslemTuru.YarikAyril:
                if (!_o.Dunya.YariktanCik(p)) return "Bir yarıkta değilsin.";
                tamam = "Yarıktan ayrıldın.";
                return null;
            case HangarIslemTuru.MagazaAl: return MagazaAl(p, (int)m.A, out tamam);
            case HangarIslemTuru.KozmetikSec: return KozmetikSec(p, (int)m.A, (int)m.B, out tamam);
            case HangarIslemTuru.GirisOdulu:
            {
                int gun = Gun;
                if (h.GirisGunu == gun) return "Bugünün giriş ödülünü aldın.";
                int seri = h.GirisGunu == gun - 1 ? h.GirisSerisi + 1 : 0;
                Magaza.GirisOdulu(seri, out long kredi, out int kristal, out int zegronit, out int hizSaat);
                h.GirisGunu = gun; h.GirisSerisi = seri;
                p.Kredi += kredi; h.Kristal += kristal; h.Madenler[0] += zegronit;
                if (hizSaat > 0) Uzat(h.HizlandiriciBitisMs, (int)HizlandiriciTuru.Deneyim, hizSaat * 3_600_000L);
                tamam = "Giriş ödülü (" + (seri + 1) + ". gün): " + Magaza.GirisOdulMetni[seri % 7] + ".";
                return null;
            }
            case HangarIslemTuru.UyelikKristali:
                if (!h.Uye(_o.Simdi)) return "Günlük Kristal Öncü Üyelik ister.";
                if (h.UyelikKristalGunu == Gun) return "Bugünün Kristal'ini aldın.";
                h.UyelikKristalGunu = Gun;
                h.Kristal += Magaza.UyelikGunlukKristal;
                tamam = "+" + Magaza.UyelikGunlukKristal + " Kristal.";
                return null;
            case HangarIslemTuru.SezonOdulu: return SezonOdulu(p, (int)m.A, m.B != 0, out tamam);
            case HangarIslemTuru.MuhimmatAl:
            {
                var mm = MuhimmatTanimi.Bul((int)m.A);
                if (mm == null || !mm.Satilik) return "Bu mühimmat satılmıyor.";
                if (p.Seviye < mm.Seviye) return mm.Ad + " için " + mm.Seviye + ". seviye gerekir.";
                int paket = Math.Clamp(m.C, 1, 1000);
                long adet = (long)paket * mm.Paket;
                if (Cephane.Adet(h, mm.No) + adet > EnCokMuhimmat) return "Depo dolu.";
                if ((hata = mm.Premium ? KristalOde(p, (long)mm.Kristal * paket) : KrediOde(p, mm.Fiyat * paket, null)) != null) return hata;
                Cephane.Ayarla(h, mm.No, (int)(Cephane.Adet(h, mm.No) + adet));
                tamam = Kultur.Sayi(adet) + " " + mm.Ad + " alındı.";
                return null;
            }
        }
        return "Bu işlem bilinmiyor.";
    }

    /// <summary>A = item id; B = ship class, or the escort's index for YuvaTuru.Eslikci; C = (int)YuvaTuru.</summary>
    private string Tak(Pilot p, HangarIslemiMesaji m, out string tamam)
    {
        tamam = null;
        var h = p.Hangar;
        var o = h.Esya(m.A);
        var e = o == null ? null : EsyaTanimi.Bul(o.No);
        if (e == null) return "Böyle bir eşyan yok.";
        if (h.Takili(o.Id)) return e.Kod + " zaten takılı; önce çıkar.";
        var yuva = (YuvaTuru)m.C;
        if (yuva == YuvaTuru.Eslikci)
        {
            int i = (int)m.B;
            if (i < 0 || i >= h.Eslikciler.Count) return "Böyle bir eşlikçin yok.";
            if (e.Tur != EsyaTuru.Lazer && e.Tur != EsyaTuru.Kalkan) return "Eşlikçi yalnız lazer ya da kalkan taşır.";
            if (h.Eslikciler[i].Esya != 0) return (i + 1) + ". eşlikçi dolu; önce çıkar.";
            h.Eslikciler[i].Esya = o.Id;
            _o.Dunya.GemiGuncelle(p);
            tamam = e.Kod + " " + (i + 1) + ". eşlikçiye takıldı.";
            return null;
        }
        var s = Icerik.Simdi.Gemi((int)m.B);
        if (s == null || !h.Gemiler.Contains(s.No)) return "Bu gemi sende yok.";
        var d = h.Donanim(s.No);
        switch (yuva)
        {
            case YuvaTuru.Lazer:
                if (e.Tur != EsyaTuru.Lazer) return e.Kod + " lazer yuvasına takılmaz.";
                if (d.Lazerler.Count >= s.LazerYuvasi) return s.Ad + " lazer yuvaları dolu.";
                d.Lazerler.Add(o.Id);
                break;
            case YuvaTuru.Jenerator:
                if (e.Tur != EsyaTuru.Kalkan && e.Tur != EsyaTuru.Itici) return e.Kod + " jeneratör yuvasına takılmaz.";
                if (d.Jeneratorler.Count >= s.KalkanYuvasi) return s.Ad + " jeneratör yuvaları dolu.";
                d.Jeneratorler.Add(o.Id);
                break;
            case YuvaTuru.Ek:
                if (e.Tur != EsyaTuru.Ek) return e.Kod + " ek yuvaya takılmaz.";
                if (d.Ekler.Count >= s.EkYuva) return s.Ad + " ek yuvaları dolu.";
                if (d.Ekler.Any(id => h.Esya(id)?.No == e.No)) return "Her modülden bir tane takılır.";
                d.Ekler.Add(o.Id);
                break;
            default: return "Böyle bir yuva yok.";
        }
        if (s.No == p.AktifGemi) _o.Dunya.GemiGuncelle(p);
        tamam = e.Kod + " " + s.Ad + " gemisine takıldı.";
        return null;
    }

    private string GorevOdulu(Pilot p, int sira, out string tamam)
    {
        tamam = null;
        var h = p.Hangar;
        if (sira < 0 || sira >= h.Gorevler.Count) return "Böyle bir görev yok.";
        var g = h.Gorevler[sira];
        if (g.Alindi) return "Bu görevin ödülünü aldın.";
        if (!g.Bitti) return "Görev sürüyor: " + g.Ilerleme + " / " + g.Gereken + ".";
        g.Alindi = true;
        for (int i = 0; i < 3; i++) h.Madenler[i] += g.OdulMaden[i];
        var ma = Icerik.Simdi.MuhimmatAyar;
        Cephane.Ayarla(h, 1, Cephane.Adet(h, 1) + ma.GorevCakmakTaban + ma.GorevCakmakSeviye * p.Seviye);
        Cephane.Ayarla(h, 23, Cephane.Adet(h, 23) + ma.GorevRoket);
        _o.Ilerleme.Kazan(p, g.OdulDeneyim, g.OdulKredi, 0, Gorevler.GorevPuani);
        _o.Ilerleme.Say(p, Sayac.GorevBitir);
        tamam = Gorevler.Metin(g) + ": +" + Kultur.Sayi(g.OdulKredi) + " kredi, +" + Kultur.Sayi(g.OdulDeneyim) + " deneyim.";
        return null;
    }

    private string MagazaAl(Pilot p, int no, out string tamam)
    {
        tamam = null;
        var h = p.Hangar;
        var u = Magaza.Urun(no);
        if (u == null || u.Kristal <= 0) return "Bu ürün satılmıyor.";
        if (Magaza.Kozmetik(u.Tur) && h.Kozmetikler.Contains(u.No)) return u.Ad + " zaten sende.";
        if (u.Tur == MagazaTuru.SezonKarti && h.SezonKartiNo == p.SezonNo) return "Bu sezonun kartı zaten sende.";
        string hata = KristalOde(p, u.Kristal);
        if (hata != null) return hata;
        switch (u.Tur)
        {
            case MagazaTuru.Uyelik: h.UyelikBitisMs = Math.Max(h.UyelikBitisMs, _o.Simdi) + u.SureSaat * 3_600_000L; break;
            case MagazaTuru.Hizlandirici: Uzat(h.HizlandiriciBitisMs, u.Alt, u.SureSaat * 3_600_000L); break;
            case MagazaTuru.Kredi: p.Kredi += u.Miktar; break;
            case MagazaTuru.Anahtar: h.Anahtarlar[u.Alt]++; break;
            case MagazaTuru.SezonKarti: h.SezonKartiNo = p.SezonNo; break;
            default: h.Kozmetikler.Add(u.No); KozmetikUygula(p, u); break;
        }
        if (u.Tur == MagazaTuru.Uyelik || Magaza.Kozmetik(u.Tur)) _o.Dunya.GemiGuncelle(p);
        tamam = u.Ad + " alındı (" + u.Kristal + " Kristal).";
        return null;
    }

    private static void KozmetikUygula(Pilot p, MagazaUrunu u)
    {
        var h = p.Hangar;
        if (u.Tur == MagazaTuru.Boya) h.Boya = u.No;
        else if (u.Tur == MagazaTuru.LazerRengi) h.LazerRengi = u.No;
        else if (u.Tur == MagazaTuru.IzRengi) h.IzRengi = u.No;
    }

    /// <summary>A = cosmetic no, or 0 to go back to the default of kind B ((int)MagazaTuru).</summary>
    private string KozmetikSec(Pilot p, int no, int tur, out string tamam)
    {
        tamam = null;
        var h = p.Hangar;
        if (no == 0)
        {
            if (tur == (int)MagazaTuru.Boya) h.Boya = 0;
            else if (tur == (int)MagazaTuru.LazerRengi) h.LazerRengi = 0;
            else if (tur == (int)MagazaTuru.IzRengi) h.IzRengi = 0;
            else return "Böyle bir görünüm türü yok.";
            tamam = "Varsayılan görünüme dönüldü.";
        }
        else
        {
            var u = Magaza.Urun(no);
            if (u == null || !Magaza.Kozmetik(u.Tur) || !h.Kozmetikler.Contains(u.No)) return "Bu görünüm sende yok.";
            KozmetikUygula(p, u);
            tamam = u.Ad + " seçildi.";
        }
        _o.Dunya.GemiGuncelle(p);
        return null;
    }

    /// <summary>A = tier (1-40), B = 1 for the paid track.</summary>
    private string SezonOdulu(Pilot p, int kademe, bool ucretli, out string tamam)
    {
        tamam = null;
        var h = p.Hangar;
        _o.Ilerleme.SezonYenile(p);
        if (kademe < 1 || kademe > SezonKarti.Kademe) return "Böyle bir kademe yok.";
        if (SezonKarti.UlasilanKademe(p.SezonPuani) < kademe) return kademe + ". kademeye ulaşmadın.";
        if (ucretli && h.SezonKartiNo != p.SezonNo) return "Ücretli yol Sezon Kartı ister.";
        long bit = 1L << (kademe - 1);
        if (((ucretli ? h.SezonUcretliAlinan : h.SezonUcretsizAlinan) & bit) != 0) return "Bu kademenin ödülünü aldın.";
        var o = SezonKarti.Odul(kademe, ucretli);
        if (ucretli) h.SezonUcretliAlinan |= bit; else h.SezonUcretsizAlinan |= bit;
        p.Kredi += o.Kredi;
        h.Kristal += o.Kristal;
        if (o.HizTuru >= 0 && o.HizSaat > 0) Uzat(h.HizlandiriciBitisMs, o.HizTuru, o.HizSaat * 3_600_000L);
        if (o.Kozmetik != 0 && !h.Kozmetikler.Contains(o.Kozmetik)) h.Kozmetikler.Add(o.Kozmetik);
        h.Anahtarlar[0] += o.Anahtar;
        string metin = SezonKarti.Metin(o);
        tamam = kademe + ". kademe: " + (metin.Length > 0 ? metin : "ödül yok") + ".";
        return null;
    }
}
