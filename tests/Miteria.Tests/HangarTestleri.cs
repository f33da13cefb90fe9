using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;
using Miteria.Oyun;
using Miteria.Sunucu;
using UnityEngine;
using Xunit;

namespace Miteria.Tests;

/// <summary>The hangar (H) and the shop (P), driven like a player against the in-process server.</summary>
[Collection("Oyun")]
public class HangarTestleri(SunucuOrtami ortam)
{
    static string Ekran => OyunOrtami.Konsol.Ekran();

    /// <summary>Runs a host command, then waits until the screen shows what the player should see.</summary>
    static void Yap(string komut, string gorulen)
    {
        string sonuc = OyunOrtami.Konsol.Calistir(komut);
        Assert.DoesNotContain("yok: ", sonuc);
        Assert.True(OyunOrtami.Bekle(() => Ekran.Contains(gorulen), 5), komut + " → \"" + gorulen + "\" görülmedi:\n" + Ekran);
    }

    T Pilotta<T>(string ad, Func<Pilot, T> f) => OyunOrtami.Sunucuda(ortam.S, s => f(s.PilotBul(ad)));

    bool Sunucuda(string ad, Func<Pilot, bool> kosul) => OyunOrtami.Bekle(() => Pilotta(ad, kosul), 5);

    /// <summary>Changes the pilot on the server and sends the client its new state, as the server does after a change.</summary>
    void Ver(string ad, Action<Pilot> f) => OyunOrtami.Sunucuda(ortam.S, s =>
    {
        var p = s.PilotBul(ad);
        f(p);
        s.Gonder(p, s.Durum.OyuncuBilgisi(p));
        s.Gonder(p, s.Durum.HangarDurumu(p));
        return 0;
    });

    [Fact]
    public void HangarinHerSekmesiSunucudaIslenir()
    {
        const string ad = "HangarPilotu";
        OyunOrtami.Gir(ortam.S, ad);
        Ver(ad, p =>
        {
            p.Deneyim = OyunOrtami.SeviyeDeneyimi(5);
            p.Hangar.Madenler[0] = 100;
            p.Hangar.Anahtarlar[0] = 1;
            p.Hangar.Eslikciler.Add(new EslikciYuvasi());
            p.Hangar.Gemiler.Add(2);
            for (int i = 0; i < 2; i++) p.Hangar.Esyalar.Add(new EsyaOrnegi { Id = ++p.Hangar.SonId, No = 11 });
        });
        Yap("tus H", "KIRLANGIÇ");

        // Ship and fittings: take the laser off, sell a spare with two presses, fit one back.
        Yap("tikla L-1", "LAZER YUVASI");
        Yap("tikla ÇIKAR", "L-1 çıkarıldı.");
        Assert.True(Sunucuda(ad, p => p.Hangar.Donanim(1).Lazerler.Count == 0));
        Yap("tikla SAT", "EMİN MİSİN?");
        Yap("tikla EMİN MİSİN?", "satıldı: +200 kredi.");
        Assert.True(Sunucuda(ad, p => p.Hangar.Esyalar.Count(e => e.No == 11) == 2 && p.Kredi == 5_200));
        Yap("tikla TAK", "L-1 Kırlangıç gemisine takıldı.");
        long takili = Pilotta(ad, p => p.Hangar.Donanim(1).Lazerler.Single());

        // Workshop: +1 costs 500 credits and 5 Zegronit.
        Yap("tikla ATÖLYE", "YÜKSELTME NASIL İŞLER");
        Yap("tikla YÜKSELT +1", "L-1 +1 oldu.");
        Assert.True(Sunucuda(ad, p => p.Hangar.Esya(takili).Yukseltme == 1 && p.Kredi == 4_700 && p.Hangar.Madenler[0] == 95));

        // Escorts and formation.
        Yap("tikla EŞLİKÇİLER", "DİZİLİM");
        Yap("tikla Kama", "Dizilim: Kama");
        Yap("tikla TAK L-1", "L-1 1. eşlikçiye takıldı.");
        Assert.True(Sunucuda(ad, p => p.Hangar.Dizilim == (byte)Dizilim.Kama && p.Hangar.Eslikciler[0].Esya != 0));

        // Fleet: switch ship at the home station.
        Yap("tikla FİLO", "Ev istasyonundasın");
        Yap("tikla BU GEMİYE GEÇ", "Doğan gemisine geçtin.");
        Assert.True(Sunucuda(ad, p => p.AktifGemi == 2));

        // The HUD's formation list (shown on a ship that carries escorts) sends the same choice.
        Yap("tus H", "DİZİLİM");
        Yap("tikla DİZİLİM", "KUYRUK");
        OyunOrtami.Konsol.Calistir("tikla KUYRUK");
        Assert.True(Sunucuda(ad, p => p.Hangar.Dizilim == (byte)Dizilim.Kuyruk));
        Assert.True(OyunOrtami.Bekle(() => !AcilirMenu.Acik && Ekran.Contains("KUYRUK")));
        Yap("tus H", "YARIKLAR");

        // Ammunition: pick another laser ammunition.
        Yap("tikla MÜHİMMAT", "LAZER MÜHİMMATI YUVASI");
        Yap("tikla Yıldırım", "SEÇİLİ");
        Assert.True(Sunucuda(ad, p => p.Hangar.SeciliLazer == 5));

        // Rifts: the key opens the Alfa rift from the station.
        Yap("tikla YARIKLAR", "ALFA YARIĞI");
        Yap("tikla YARIĞI AÇ", "Alfa Yarığı açıldı.");
        Assert.True(Sunucuda(ad, p => p.Harita?.Yarik != null && p.Hangar.Anahtarlar[0] == 0));
    }

    [Fact]
    public void MagazaPIleAcilirSatinAlirKuponVeSiparisGonderirKristalSatmaz()
    {
        const string ad = "MagazaPilotu";
        var acilan = new List<string>();
        Action<string> dinle = acilan.Add;
        EngineHost.UrlOpened += dinle;
        try
        {
            var o = OyunOrtami.Gir(ortam.S, ad);
            Yap("tus P", "KRİSTAL PAKETLERİ");
            Assert.True(o.MagazaAcik);
            var gemiler = MagazaKatalogu.Olustur(o.Hangar, o.AktifGemi, 1, 5_000).Where(u => u.Bolum == VitrinBolumu.Gemi).ToList();
            Assert.NotEmpty(gemiler);
            foreach (var g in gemiler) Assert.Contains(g.Ad, Ekran);

            // A purchase sends the item's HangarIslemi (SatinAl, the item's number).
            Yap("tikla DONANIM", "Ek modüller");
            Yap("tikla İtici İ-1", "İTİCİ İ-1");
            Yap("tikla SATIN AL", "satın alınsın mı?");
            Yap("tikla ONAYLA", "İtici İ-1 alındı");
            Assert.True(Sunucuda(ad, p => p.Hangar.Esyalar.Any(e => e.No == 31) && p.Kredi == 2_000));

            // A coupon sends KuponKullan; the fixture's HOSGELDIN gives 10.000 credits.
            Yap("yaz kupon HOSGELDIN", "HOSGELDIN");
            Yap("tikla KUPONU KULLAN", "Kupon kullanıldı: 10.000 kredi.");
            Assert.True(Sunucuda(ad, p => p.KullanilanKuponlar.Contains("HOSGELDIN") && p.Kredi == 12_000));

            // Crystal packages: refused on this platform; a web order gets an https address; no crystals either way.
            Yap("tikla 29,99 TL", "Kristal paketleri Android ve iOS uygulamasından alınır.");
            Yap("tikla WEB SİPARİŞİ", "Web siparişi: 200 Kristal · 29,99 TL · sipariş S");
            Assert.True(OyunOrtami.Bekle(() => acilan.Any(a => a.StartsWith("https://") && a.Contains("pilot=" + ad))));
            Assert.Contains(OyunOrtami.Sunucuda(ortam.S, s => s.Siparisler.ToList()), s => s.Contains(ad + " paket 1"));
            OyunOrtami.Konsol.Ilerlet(0.3f);
            Assert.Equal(0, Pilotta(ad, p => p.Hangar.Kristal));
            Assert.Equal(0, o.Hangar.Kristal);
        }
        finally { EngineHost.UrlOpened -= dinle; }
    }

    [Fact]
    public void MagazaKataloguAlinamayaniNedeniyleVeYukseltmeBedeliyleVerir()
    {
        static string Engel(Hangar h, int seviye, long kredi, string kimlik) =>
            MagazaKatalogu.Olustur(h, 1, seviye, kredi).Single(u => u.Kimlik == kimlik).Engel;
        var h = Hangar.Baslangic();
        Assert.Equal("Yetersiz kredi", Engel(h, 5, 34_999, "gemi:2"));
        Assert.Null(Engel(h, 5, 35_000, "gemi:2"));
        Assert.Equal(MagazaKatalogu.YetersizKristal, Engel(h, 5, 1_000_000, "gemi:7"));
        Assert.Equal("Yetersiz Kuvarsit", Engel(h, 14, 1_000_000, "esya:13"));
        Assert.Equal("Yetersiz kredi", Engel(h, 1, 5_000, "eslikci"));
        Assert.Equal(MagazaKatalogu.YetersizKristal, Engel(h, 1, 0, "urun:31"));
        Cephane.Ayarla(h, 1, 4_999_500);
        Assert.Equal("Depo dolu", Engel(h, 1, 1_000_000, "muhimmat:1"));
        h.Kristal = 1_000;
        h.Madenler[1] = 40;
        Assert.Null(Engel(h, 5, 0, "gemi:7"));
        Assert.Null(Engel(h, 14, 400_000, "esya:13"));
        for (int i = 0; i < 5; i++) h.Eslikciler.Add(new EslikciYuvasi());
        var eslikci = MagazaKatalogu.Olustur(h, 1, 1, 0).Single(u => u.Kimlik == "eslikci");
        Assert.Equal("Beş eşlikçin de var", eslikci.Engel);
        Assert.Equal(0, eslikci.Kredi);

        // Upgrade cost: a tenth of the price (at least 500) per target level; ores from +1, +5 and +8.
        Assert.Equal(1_500, Atolye.YukseltmeKredisi(EsyaTanimi.Bul(11), 3));
        Assert.Equal(120_000, Atolye.YukseltmeKredisi(EsyaTanimi.Bul(13), 3));
        Assert.Equal(new[] { 20, 0, 0 }, Atolye.YukseltmeMadeni(4));
        Assert.Equal(new[] { 40, 12, 2 }, Atolye.YukseltmeMadeni(8));
    }

    [Fact]
    public void SunucuEksikBedeliKullanilmisKuponuVeEnUstYukseltmeyiReddeder()
    {
        const string ad = "RetPilotu";
        var o = OyunOrtami.Gir(ortam.S, ad);

        // Upgrading without ore: refused with what is missing, nothing paid.
        Yap("tus H", "KIRLANGIÇ");
        Yap("tikla ATÖLYE", "YÜKSELTME NASIL İŞLER");
        Yap("tikla YÜKSELT +1", "Yetersiz Zegronit (5 gerekir).");
        long lazer = Pilotta(ad, p => p.Hangar.Donanim(1).Lazerler.Single());
        Assert.Equal((0, 5_000L), Pilotta(ad, p => ((int)p.Hangar.Esya(lazer).Yukseltme, p.Kredi)));
        Ver(ad, p => p.Hangar.Esya(lazer).Yukseltme = Atolye.EnYuksekYukseltme);
        Assert.True(OyunOrtami.Bekle(() => Ekran.Contains("EN ÜST")));
        o.HangarIslemi(HangarIslemTuru.Yukselt, lazer);
        Assert.True(OyunOrtami.Bekle(() => Ekran.Contains("L-1 en yüksek seviyede.")));

        // The shop shows the catalogue's reason on a closed button; the server refuses the same request.
        Yap("tus P", "KRİSTAL PAKETLERİ");
        Yap("tikla Atmaca", "[Seviye 10 gerekir] (kapalı)");
        o.HangarIslemi(HangarIslemTuru.GemiAl, 3);
        Assert.True(OyunOrtami.Bekle(() => Ekran.Contains("Atmaca için 10. seviye gerekir.")));
        Yap("tikla DONANIM", "Ek modüller");
        Yap("tikla 1. eşlikçi", "[Yetersiz kredi] (kapalı)");
        o.HangarIslemi(HangarIslemTuru.EslikciAl);
        Assert.True(OyunOrtami.Bekle(() => Ekran.Contains("Yetersiz kredi (40.000 kredi gerekir).")));
        Assert.Equal((1, 0, 5_000L), Pilotta(ad, p => (p.Hangar.Gemiler.Count, p.Hangar.Eslikciler.Count, p.Kredi)));

        // Coupons: an unknown code and a second use are refused; the reward comes once.
        Yap("yaz kupon YOKBOYLE", "YOKBOYLE");
        Yap("tikla KUPONU KULLAN", "Geçersiz kupon kodu.");
        Yap("yaz kupon hosgeldin", "hosgeldin");
        Yap("tikla KUPONU KULLAN", "Kupon kullanıldı: 10.000 kredi.");
        Yap("yaz kupon HOSGELDIN", "HOSGELDIN");
        Yap("tikla KUPONU KULLAN", "Bu kuponu kullandın.");
        Assert.Equal(15_000, Pilotta(ad, p => p.Kredi));
    }
}
