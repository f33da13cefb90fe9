// Stand-in for the Miteria game server: accounts. Registration and sign-in with Kurallar's name,
// password and e-mail rules, session tokens, social sign-in (the code or id token is taken as the
// identity the provider vouched for), and the account operations of HesapIslemi.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class Hesaplar
{
    public const int DenemeSiniri = 5;          // wrong passwords in DenemeSuresiMs → CokDeneme
    public const int DenemeSuresiMs = 60_000;
    public const int BekleyenSuresiMs = 30 * 60_000;

    private readonly Oyun _o;
    private readonly Dictionary<string, (int Sayi, long Ilk)> _hatalar = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, (SosyalSaglayici S, string Kimlik, string Eposta, long Zaman)> _bekleyen = new();

    public Hesaplar(Oyun o) { _o = o; }

    public static string Rastgele(int bayt) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bayt)).ToLowerInvariant();

    private static string Ozet(string tuz, string parola) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(tuz + "|" + parola)));

    public static void ParolaKoy(Pilot p, string parola)
    {
        p.ParolaTuzu = Rastgele(16);
        p.ParolaOzeti = Ozet(p.ParolaTuzu, parola);
    }

    public static bool ParolaDogru(Pilot p, string parola) =>
        p.ParolaOzeti != null && CryptographicOperations.FixedTimeEquals(
            Encoding.ASCII.GetBytes(p.ParolaOzeti), Encoding.ASCII.GetBytes(Ozet(p.ParolaTuzu, parola ?? "")));

    private static void Reddet(Baglanti b, GirisHatasi h)
    {
        b.Gonder(new GirisYanitiMesaji { Hata = h });
        b.Kapat();
    }

    private string YeniBelirtec(Pilot p)
    {
        string t = Rastgele(24);
        p.Belirtecler.Add(t);
        return t;
    }

    /// <summary>Side 0 means "choose for me": the player side with the fewest pilots.</summary>
    private byte TarafSec(byte istenen)
    {
        if (istenen != 0) return istenen;
        byte en = 1; int enAz = int.MaxValue;
        for (byte t = 1; t <= Taraflar.Sayi; t++)
        {
            int n = _o.Pilotlar.Values.Count(p => p.Taraf == t);
            if (n < enAz) { enAz = n; en = t; }
        }
        return en;
    }

    private Pilot PilotOlustur(string ad, byte taraf)
    {
        var p = new Pilot { Id = _o.YeniPilotId(), Ad = ad, Taraf = taraf, SezonNo = Sezon.No(DateTimeOffset.FromUnixTimeMilliseconds(_o.Simdi).UtcDateTime) };
        var ev = HaritaTanimi.Bul(HaritaTanimi.EvHaritasi(taraf));
        p.HaritaNo = ev.No;
        p.X = ev.IstasyonX + 300; p.Y = ev.IstasyonY;
        p.Hangar.Sayaclar[(int)Sayac.Seviye] = 1;
        p.Hangar.Sayaclar[(int)Sayac.GemiSayisi] = 1;
        _o.Pilotlar[ad] = p;
        _o.Yaz("yeni pilot: " + ad + " (" + Taraflar.KisaAd(taraf) + ")");
        return p;
    }

    // ---------- Kayit / Giris ----------
    public void Kayit(Baglanti b, KayitMesaji k)
    {
        string ad = (k.Ad ?? "").Trim();
        string eposta = (k.Eposta ?? "").Trim();
        if (k.Surum != Protokol.Surum) { Reddet(b, GirisHatasi.SurumUyumsuz); return; }
        if (!Kurallar.AdGecerli(ad)) { Reddet(b, GirisHatasi.GecersizAd); return; }
        if (!Kurallar.ParolaGecerli(k.Parola)) { Reddet(b, GirisHatasi.ZayifParola); return; }
        if (k.Taraf != 0 && !Taraflar.OyuncuTarafi(k.Taraf)) { Reddet(b, GirisHatasi.GecersizTaraf); return; }
        if (eposta.Length > 0 && !Kurallar.EpostaGecerli(eposta)) { Reddet(b, GirisHatasi.GecersizEposta); return; }
        if (_o.PilotBul(ad) != null) { Reddet(b, GirisHatasi.AdAlinmis); return; }
        var p = PilotOlustur(ad, TarafSec(k.Taraf));
        ParolaKoy(p, k.Parola);
        p.Eposta = eposta;
        _o.OturumAc(b, p, YeniBelirtec(p));
    }

    public void Giris(Baglanti b, GirisMesaji g)
    {
        if (g.Surum != Protokol.Surum) { Reddet(b, GirisHatasi.SurumUyumsuz); return; }
        string ad = (g.Ad ?? "").Trim();
        var p = _o.PilotBul(ad);
        if (!string.IsNullOrEmpty(g.Belirtec))
        {
            if (p == null || !p.Belirtecler.Contains(g.Belirtec)) { Reddet(b, GirisHatasi.BelirtecGecersiz); return; }
            _o.OturumAc(b, p, g.Belirtec);
            return;
        }
        if (!Kurallar.AdGecerli(ad)) { Reddet(b, GirisHatasi.GecersizAd); return; }
        if (p == null) { Reddet(b, GirisHatasi.HesapYok); return; }
        long simdi = _o.Simdi;
        if (_hatalar.TryGetValue(ad, out var h) && simdi - h.Ilk < DenemeSuresiMs && h.Sayi >= DenemeSiniri)
        { Reddet(b, GirisHatasi.CokDeneme); return; }
        if (!ParolaDogru(p, g.Parola))
        {
            _hatalar[ad] = _hatalar.TryGetValue(ad, out h) && simdi - h.Ilk < DenemeSuresiMs ? (h.Sayi + 1, h.Ilk) : (1, simdi);
            Reddet(b, GirisHatasi.YanlisParola);
            return;
        }
        _hatalar.Remove(ad);
        _o.OturumAc(b, p, YeniBelirtec(p));
    }

    // ---------- social sign-in ----------
    private static string KimlikAl(Pilot p, SosyalSaglayici s) => s == SosyalSaglayici.Google ? p.GoogleKimlik : p.AppleKimlik;

    private static void Bagla(Pilot p, SosyalSaglayici s, string kimlik, string eposta)
    {
        if (s == SosyalSaglayici.Google) { p.GoogleKimlik = kimlik; p.GoogleEposta = eposta ?? ""; }
        else { p.AppleKimlik = kimlik; p.AppleEposta = eposta ?? ""; }
    }

    private static string SaglayiciAdi(SosyalSaglayici s) => s == SosyalSaglayici.Apple ? "Apple" : "Google";

    /// <summary>A free, valid pilot name made from the identity (the part before @ of an e-mail).</summary>
    private string AdOner(string kimlik)
    {
        string kok = kimlik.Contains('@') ? kimlik.Substring(0, kimlik.IndexOf('@')) : "Pilot";
        var sb = new StringBuilder();
        foreach (char c in kok) if (char.IsLetterOrDigit(c) || c == '_') sb.Append(c);
        kok = sb.Length >= Kurallar.AdEnAz ? sb.ToString() : "Pilot";
        if (kok.Length > 11) kok = kok.Substring(0, 11);
        if (_o.PilotBul(kok) == null && Kurallar.AdGecerli(kok)) return kok;
        uint tohum = BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(kimlik)), 0);
        for (uint i = 0; ; i++)
        {
            string a = kok + ((tohum + i) % 10000).ToString("0000");
            if (_o.PilotBul(a) == null) return a;
        }
    }

    public void SosyalGiris(Baglanti b, SosyalGirisMesaji s)
    {
        var simdiki = b.Pilot;
        bool bagla = s.Amac == SosyalAmac.Bagla;
        void Hata(string metin)
        {
            if (bagla && simdiki != null) _o.Sonuc(simdiki, false, metin);
            else { b.Gonder(new SosyalYanitMesaji { Durum = SosyalYanitDurumu.Hata, Saglayici = s.Saglayici, Metin = metin }); b.Kapat(); }
        }
        if (s.Surum != Protokol.Surum)
        {
            if (bagla && simdiki != null) _o.Sonuc(simdiki, false, "Oyun sürümün eski.");
            else Reddet(b, GirisHatasi.SurumUyumsuz);
            return;
        }
        if (s.Saglayici != SosyalSaglayici.Google && s.Saglayici != SosyalSaglayici.Apple) { Hata("Bilinmeyen giriş sağlayıcısı."); return; }
        string kimlik = (!string.IsNullOrWhiteSpace(s.IdJetonu) ? s.IdJetonu : s.Kod ?? "").Trim();
        if (kimlik.Length == 0) { Hata(SaglayiciAdi(s.Saglayici) + " girişinden kimlik gelmedi. Yeniden dene."); return; }
        if (kimlik.Length > 200) kimlik = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(kimlik)));
        string eposta = Kurallar.EpostaGecerli(kimlik) ? kimlik : "";
        var sahip = _o.Pilotlar.Values.FirstOrDefault(p => KimlikAl(p, s.Saglayici) == kimlik);
        if (bagla)
        {
            if (simdiki == null) { Hata("Bağlamak için önce pilotunla giriş yap."); return; }
            if (sahip != null && sahip != simdiki) { Hata("Bu " + SaglayiciAdi(s.Saglayici) + " hesabı başka bir pilota bağlı."); return; }
            Bagla(simdiki, s.Saglayici, kimlik, eposta);
            _o.Gonder(simdiki, _o.Durum.SosyalDurumu(simdiki));
            _o.Sonuc(simdiki, true, SaglayiciAdi(s.Saglayici) + " hesabın pilotuna bağlandı.");
            return;
        }
        if (sahip != null) { _o.OturumAc(b, sahip, YeniBelirtec(sahip)); return; }
        string bekleyen = Rastgele(16);
        _bekleyen[bekleyen] = (s.Saglayici, kimlik, eposta, _o.Simdi);
        b.Gonder(new SosyalYanitMesaji
        {
            Durum = SosyalYanitDurumu.YeniPilotGerekli, Saglayici = s.Saglayici, BekleyenKimlik = bekleyen,
            OnerilenAd = AdOner(kimlik), Eposta = eposta,
        });
    }

    public void SosyalKayit(Baglanti b, SosyalKayitMesaji k)
    {
        if (k.Surum != Protokol.Surum) { Reddet(b, GirisHatasi.SurumUyumsuz); return; }
        long simdi = _o.Simdi;
        if (!_bekleyen.TryGetValue(k.BekleyenKimlik ?? "", out var bk) || simdi - bk.Zaman > BekleyenSuresiMs)
        {
            _bekleyen.Remove(k.BekleyenKimlik ?? "");
            b.Gonder(new SosyalYanitMesaji { Durum = SosyalYanitDurumu.Hata, Metin = "Giriş isteğinin süresi doldu. Google ya da Apple ile yeniden dene." });
            b.Kapat();
            return;
        }
        var sahip = _o.Pilotlar.Values.FirstOrDefault(p => KimlikAl(p, bk.S) == bk.Kimlik);
        if (sahip != null) { _bekleyen.Remove(k.BekleyenKimlik); _o.OturumAc(b, sahip, YeniBelirtec(sahip)); return; }
        string ad = (k.Ad ?? "").Trim();
        if (!Kurallar.AdGecerli(ad)) { Reddet(b, GirisHatasi.GecersizAd); return; }
        if (k.Taraf != 0 && !Taraflar.OyuncuTarafi(k.Taraf)) { Reddet(b, GirisHatasi.GecersizTaraf); return; }
        if (_o.PilotBul(ad) != null) { Reddet(b, GirisHatasi.AdAlinmis); return; }
        _bekleyen.Remove(k.BekleyenKimlik);
        var p = PilotOlustur(ad, TarafSec(k.Taraf));
        Bagla(p, bk.S, bk.Kimlik, bk.Eposta);
        p.Eposta = bk.Eposta;
        p.EpostaDogru = bk.Eposta.Length > 0;        // the provider vouched for it
        _o.OturumAc(b, p, YeniBelirtec(p));
    }

    // ---------- HesapIslemi ----------
    public void HesapIslemi(Pilot p, HesapIslemiMesaji m)
    {
        var d = _o.Durum;
        string a = (m.A ?? "").Trim();
        switch (m.Islem)
        {
            case HesapIslemTuru.EpostaAyarla:
                if (!Kurallar.EpostaGecerli(a)) { _o.Sonuc(p, false, "E-posta adresi geçersiz."); return; }
                if (!string.Equals(p.Eposta, a, StringComparison.OrdinalIgnoreCase)) { p.Eposta = a; p.EpostaDogru = false; }
                _o.Gonder(p, d.HesapDurumu(p));
                _o.Sonuc(p, true, "E-posta kaydedildi: " + a + (p.EpostaDogru ? " (doğrulandı)." : " (doğrulanmadı)."));
                return;
            case HesapIslemTuru.DogrulamaGonder:
                if (p.Eposta.Length == 0) _o.Sonuc(p, false, "Önce bir e-posta ekle.");
                else if (p.EpostaDogru) _o.Sonuc(p, true, "E-postan zaten doğrulandı.");
                else _o.Sonuc(p, false, "Bu sunucu e-posta göndermiyor; " + p.Eposta + " doğrulanmadı.");
                return;
            case HesapIslemTuru.ParolaDegistir:
            {
                bool vardi = p.ParolaOzeti != null;
                if (vardi && !ParolaDogru(p, m.A)) { _o.Sonuc(p, false, "Şu anki parola yanlış."); return; }
                if (!Kurallar.ParolaGecerli(m.B)) { _o.Sonuc(p, false, "Yeni parola " + Kurallar.ParolaEnAz + "-" + Kurallar.ParolaEnCok + " karakter olmalı."); return; }
                ParolaKoy(p, m.B);
                _o.Gonder(p, d.SosyalDurumu(p));
                _o.Sonuc(p, true, vardi ? "Parolan değişti." : "Parolan belirlendi; artık pilot adın ve parolanla da girebilirsin.");
                return;
            }
            case HesapIslemTuru.HesapSil:
                if ((m.B ?? "").Trim() != "SİL") { _o.Sonuc(p, false, "Hesabı silmek için SİL yaz."); return; }
                if (p.ParolaOzeti != null && !ParolaDogru(p, m.A)) { _o.Sonuc(p, false, "Parola yanlış."); return; }
                _o.Sonuc(p, true, "Hesabın ve " + p.Ad + " pilotu silindi.");
                _o.Yaz("hesap silindi: " + p.Ad);
                _o.PilotuSil(p);
                return;
            case HesapIslemTuru.SosyalKaldir:
            {
                if (!byte.TryParse(a, out byte sb) || (sb != (byte)SosyalSaglayici.Google && sb != (byte)SosyalSaglayici.Apple))
                { _o.Sonuc(p, false, "Bilinmeyen giriş sağlayıcısı."); return; }
                var s = (SosyalSaglayici)sb;
                if (KimlikAl(p, s) == null) { _o.Sonuc(p, false, SaglayiciAdi(s) + " zaten bağlı değil."); return; }
                bool baskaYol = p.ParolaOzeti != null || KimlikAl(p, s == SosyalSaglayici.Google ? SosyalSaglayici.Apple : SosyalSaglayici.Google) != null;
                if (!baskaYol) { _o.Sonuc(p, false, "Son giriş yolunu kaldıramazsın; önce bir parola belirle."); return; }
                Bagla(p, s, null, "");
                _o.Gonder(p, d.SosyalDurumu(p));
                _o.Sonuc(p, true, SaglayiciAdi(s) + " bağı kaldırıldı.");
                return;
            }
            case HesapIslemTuru.SosyalDurumIste: _o.Gonder(p, d.SosyalDurumu(p)); return;
            case HesapIslemTuru.EngelDurumIste: _o.Gonder(p, d.EngelDurumu(p)); return;
            case HesapIslemTuru.IcerikDurumIste: foreach (var c in d.IcerikParcalari()) _o.Gonder(p, c); return;
            case HesapIslemTuru.MuhimmatDurumIste: _o.Gonder(p, d.MuhimmatDurumu(p)); return;
            case HesapIslemTuru.GalaksiDurumIste: _o.Gonder(p, d.GalaksiDurumu()); return;
            case HesapIslemTuru.Ek071Iste: return;
            case HesapIslemTuru.DurumIste: _o.Gonder(p, d.HesapDurumu(p)); _o.Gonder(p, d.SosyalDurumu(p)); return;
            case HesapIslemTuru.ModDurumuIste:
                _o.Gonder(p, d.EngelDurumu(p)); _o.Gonder(p, d.EtkinlikDurumu()); _o.Gonder(p, d.EtkinlikListesi()); return;
            case HesapIslemTuru.KaziSonuIste: _o.Gonder(p, d.UlcaDurumu(p)); return;
            case HesapIslemTuru.HangarIste: _o.Gonder(p, d.HangarDurumu(p)); _o.Gonder(p, d.MuhimmatDurumu(p)); return;
            case HesapIslemTuru.OzellikIste:
                foreach (var c in d.IcerikParcalari()) _o.Gonder(p, c);
                _o.Gonder(p, d.GalaksiDurumu());
                return;
            case HesapIslemTuru.AyarlarIste: _o.Gonder(p, d.SosyalDurumu(p)); return;
        }
    }
}
