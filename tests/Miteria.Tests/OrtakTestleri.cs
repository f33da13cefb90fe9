/*
 * Checks the shared code that client and server both use, without starting a server.
 * ProtokolTestleri packs each message type, decodes it and packs it again to prove the wire format
 * loses nothing, then feeds bad frames to Mesaj.Coz. KuralTestleri pins game rules to worked
 * numbers: ship stats from fittings and formation, the level curve, content validation, routes
 * between maps, daily tasks, season card rewards and the shop catalogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;
using Xunit;

namespace Miteria.Tests;

public class ProtokolTestleri
{
    /// <summary>
    /// Packs the message and decodes the full buffer, so each assertion covers both directions.
    /// </summary>
    static Mesaj Gidip(Mesaj m) { byte[] b = m.Paketle(); return Mesaj.Coz(b, b.Length); }

    [Fact]
    public void MesajlarPaketlenipAyniBaytlaraCozulur()
    {
        // Fills nested lists and non-default fields so that a field the codec skips would change
        // the repacked bytes.
        var galaksi = new GalaksiDurumuMesaji { KutTaraf = 2, KutBitisUnixMs = 1_700_000_000_000, KutYuzde = 10, OtagTaraf = 3, OtagIlerleme = 64, OtagCekismeli = true };
        galaksi.Sektorler.Add(new SektorDolulugu { No = 29, Oyuncu = 80, Sinir = 80, Sira = 3 });
        var mm = new MuhimmatDurumuMesaji { OtoRoket = true, SeciliLazer = 5, SeciliRoket = 23, SeciliMayin = 41 };
        mm.Stok.Add(new MuhimmatStogu { No = 5, Adet = 4_000_000 });
        var ic = new IcerikMesaji { Surum = 7, Parca = 1, ToplamParca = 3 };
        ic.Anahtarlar.Add("gemi.1.govde"); ic.Degerler.Add(0.155);
        var et = new EtkinlikListesiMesaji();
        et.Etkinlikler.Add(new ZamanliEtkinlik { Aktif = true, Ad = "Çifte Kazanç", BaslangicUnixMs = 5, BitisUnixMs = 9, Deneyim = 200, Kredi = 100 });
        var eng = new EngelDurumuMesaji(); eng.Adlar.Add("Şahin");
        var mesajlar = new Mesaj[]
        {
            new HareketEtMesaji { X = 100, Y = 200 }, new GirisMesaji { Surum = Protokol.Surum, Ad = "Pilot_1", Parola = "gizli123" },
            new KapiAtlaMesaji(), galaksi, mm, ic, et, eng,
            new MuhimmatKullanMesaji { Islem = MuhimmatIslemTuru.Sec, No = 5 },
            new SunucuKapaniyorMesaji { YenidenDeneMs = 5000 },
            new UlcaDurumuMesaji { Olay = UlcaOlayi.Eklendi, Kredi = 12_480_000, Zegronit = 1840, Kuvarsit = 960, Plazmit = 420 },
            new SiraDurumuMesaji { HaritaNo = 29, Sira = 3, Toplam = 12 },
        };
        foreach (var m in mesajlar)
        {
            var c = Gidip(m);
            Assert.IsType(m.GetType(), c);
            // Comparing the bytes from a second pack checks every field at once, not only the ones
            // read back below.
            Assert.Equal(m.Paketle(), c.Paketle());
        }
        // Fixes the layout: a 2-byte little-endian type number (2), then X and Y as 4-byte
        // little-endian integers.
        Assert.Equal(new byte[] { 2, 0, 100, 0, 0, 0, 200, 0, 0, 0 }, new HareketEtMesaji { X = 100, Y = 200 }.Paketle());
        Assert.Equal(0.155, ((IcerikMesaji)Gidip(ic)).Degerler[0]);
        Assert.Equal(4_000_000, ((MuhimmatDurumuMesaji)Gidip(mm)).Adet(5));
        // A null name is written and read back as an empty string.
        Assert.Equal("", ((GirisMesaji)Gidip(new GirisMesaji { Ad = null })).Ad);
    }

    [Fact]
    public void BozukCerceveYalnizPaketHatasiAtar()
    {
        var hareket = new HareketEtMesaji { X = 1, Y = 2 }.Paketle();
        var fazla = hareket.Append((byte)0).ToArray();
        // One trailing byte makes the frame invalid, and the error says so.
        Assert.Contains("fazla bayt", Assert.Throws<PaketHatasi>(() => Mesaj.Coz(fazla, fazla.Length)).Message);
        Assert.Throws<PaketHatasi>(() => Mesaj.Coz(hareket, hareket.Length - 1));
        // These two bytes read as type 999, and the error names the number.
        Assert.Contains("999", Assert.Throws<PaketHatasi>(() => Mesaj.Coz(new byte[] { 0xE7, 0x03 }, 2)).Message);
        // Packing accepts a 65-character name but decoding refuses it, so the limit is enforced
        // only when reading.
        var uzun = new GirisMesaji { Surum = Protokol.Surum, Ad = new string('a', 65), Parola = "x" }.Paketle();
        Assert.Throws<PaketHatasi>(() => Mesaj.Coz(uzun, uzun.Length));
        // One byte cannot hold a type header; the next line declares a length past the end of the
        // buffer. Both must raise PaketHatasi and no other exception.
        Assert.Throws<PaketHatasi>(() => Mesaj.Coz(new byte[] { 1 }, 1));
        Assert.Throws<PaketHatasi>(() => Mesaj.Coz(hareket, hareket.Length + 1));
    }
}

public class KuralTestleri
{
    [Fact]
    public void GemiDegerleriDonanimdanHesaplanir()
    {
        var d = GemiDegerleri.Hesapla(Hangar.Baslangic(), 1, 0);
        // Starting hangar on ship 1: hull 4000, shield 3000, one laser doing 120 damage.
        Assert.Equal((4000, 3000, 120, 480, 1), (d.Govde, d.Kalkan, d.LazerHasari, d.Hiz, d.LazerSayisi));
        Assert.Equal(4200, GemiDegerleri.Hesapla(Hangar.Baslangic(), 1, 2).Govde);
        var kama = Hangar.Baslangic(); kama.Dizilim = (byte)Dizilim.Kama;
        // The Kama formation moves stats from defence to attack: laser damage 120 → 130, shield
        // 3000 → 2850.
        Assert.Equal((130, 2850), (GemiDegerleri.Hesapla(kama, 1, 0).LazerHasari, GemiDegerleri.Hesapla(kama, 1, 0).Kalkan));
    }

    [Fact]
    public void BilinmeyenGemininYuvalariKirpilmaz()
    {
        var h = Hangar.Baslangic();
        var d = h.Donanim(99);
        d.Lazerler.AddRange(new long[] { 1, 2, 3 });
        h.Donanim(1).Lazerler.AddRange(new long[] { 7, 8 });
        // Ship 99 has no definition, so its three lasers are left alone; the returned 2 comes from
        // ship 1's extra lasers only.
        Assert.Equal(2, h.YuvalariUyar());
        Assert.Equal(3, d.Lazerler.Count);
    }

    [Fact]
    public void SeviyeDeneyimdenCozulur()
    {
        Assert.Equal(new long[] { 400, 3300, 11800 }, new[] { 1, 2, 3 }.Select(SeviyeEgrisi.Gerekli));
        // Gerekli gives the experience for each step, not a running total: 400 + 3300 = 3700
        // reaches level 3, so 5000 is 1300 into it, and 11800 more is needed.
        Assert.Equal(3, SeviyeEgrisi.Seviye(5000, out long ici, out long sonraki));
        Assert.Equal((1300L, 11800L), (ici, sonraki));
        // Any amount caps at level 30, and the next-level requirement is then 0.
        Assert.Equal(30, SeviyeEgrisi.Seviye(long.MaxValue, out _, out sonraki));
        Assert.Equal(0, sonraki);
    }

    [Fact]
    public void IcerikDogrulanirVeKurulur()
    {
        Assert.Null(Icerik.Dogrula("gemi.1.govde", 5000));
        Assert.Contains("arasında", Icerik.Dogrula("gemi.1.govde", 50));
        Assert.Contains("tam sayı", Icerik.Dogrula("gemi.1.hiz", 2.5));
        Assert.Contains("sayı olmalı", Icerik.Dogrula("gemi.1.govde", double.NaN));
        Assert.Contains("böyle bir alan yok", Icerik.Dogrula("yok.boyle", 1));
        var hatalar = new List<string>();
        // Of five entries, two are rejected; gemi.1.hiz = 5 is one of them, so speed stays at its
        // default of 480 while the valid values are applied.
        var a = Icerik.Kur(new Dictionary<string, double> { ["gemi.1.govde"] = 5000, ["carpan.kredi"] = 2, ["maden.zegronit.en_cok"] = 1, ["gemi.1.hiz"] = 5, ["muhimmat.5.carpan"] = 3 }, 7, hatalar);
        Assert.Equal((7, 5000, 2.0, 480, 3.0), (a.Surum, a.Gemi(1).Govde, a.Carpan.Kredi, a.Gemi(1).Hiz, a.Muhimmat(5).HasarCarpani));
        Assert.Equal(2, hatalar.Count);
        // Kur leaves Icerik.Varsayilan unchanged.
        Assert.Equal(4000, Icerik.Varsayilan.Gemi(1).Govde);
        Assert.Equal(2.0, Icerik.Varsayilan.Muhimmat(5).HasarCarpani);
    }

    [Fact]
    public void RotaKapilardanBulunur()
    {
        Assert.Equal(new[] { 1, 2, 3, 10, 13 }, HaritaTanimi.Rota(1, 13));
        // With the extra arguments 5 and 1, no route exists.
        Assert.Empty(HaritaTanimi.Rota(1, 13, 5, 1));
    }

    [Fact]
    public void GunlukGorevlerSeviyeyeGoreSecilir()
    {
        var g = Gorevler.Sec(12, 100, 42);
        // The same level, day and seed always yield the same tasks.
        Assert.Equal(Gorevler.Sec(12, 100, 42).Select(x => (x.Tur, x.Hedef)), g.Select(x => (x.Tur, x.Hedef)));
        Assert.Equal((byte)GorevTuru.NpcDusur, g[0].Tur);
        Assert.Equal(103, g[0].Hedef);
        Assert.Equal(3, g.Count);
        // At levels 5, 12 and 20, every mining task over 20 days targets Zegronit, Kuvarsit and
        // Plazmit respectively.
        foreach (var (seviye, maden) in new[] { (5, Maden.Zegronit), (12, Maden.Kuvarsit), (20, Maden.Plazmit) })
            foreach (int gun in Enumerable.Range(1, 20))
                foreach (var kaz in Gorevler.Sec(seviye, gun, 1).Where(x => x.Tur == (byte)GorevTuru.KayaKaz))
                    Assert.Equal((ushort)maden, kaz.Hedef);
    }

    [Fact]
    public void SezonKartiOdulleri()
    {
        Assert.Equal(20, SezonKarti.UlasilanKademe(250_000));
        Assert.Equal("4.500 kredi", SezonKarti.Metin(SezonKarti.Odul(1, false)));
        Assert.Equal("10 Kristal + 1 sa deneyim ×1,5", SezonKarti.Metin(SezonKarti.Odul(20, false)));
        Assert.Equal("2 sa kredi ×1,5", SezonKarti.Metin(SezonKarti.Odul(5, true)));
        // A tier past the card (41) has no reward and renders as an empty string.
        Assert.Equal("", SezonKarti.Metin(SezonKarti.Odul(41, true)));
        Assert.Equal(Sezon.Baslangic.AddDays(56), Sezon.Bitis(1));
        // A season lasts 56 days; its end moment already belongs to the next season.
        Assert.Equal(2, Sezon.No(Sezon.Bitis(1)));
    }

    [Fact]
    public void VitrinMuhimmatSatirlariylaListelenir()
    {
        var h = Hangar.Baslangic();
        // A level 1 pilot with 5000 credits and the starting hangar.
        var liste = MagazaKatalogu.Olustur(h, 1, 1, 5000);
        var gemi1 = liste.First(u => u.Kimlik == "gemi:1");
        Assert.Equal("Zaten sende", gemi1.Engel);
        Assert.Equal("Seviye 5 gerekir", liste.First(u => u.Kimlik == "gemi:2").Engel);
        var cakmak = liste.First(u => u.Kimlik == "muhimmat:1");
        Assert.Equal((VitrinBolumu.LazerMuhimmati, HangarIslemTuru.MuhimmatAl, 2000), (cakmak.Bolum, cakmak.Islem, cakmak.Stok));
        Assert.Null(cakmak.Engel);
        var yildirim = liste.First(u => u.Kimlik == "muhimmat:5");
        Assert.True(yildirim.Premium);
        // Premium ammunition shows a credit price of 0.
        Assert.Equal(0L, yildirim.Kredi);
        Assert.Equal(VitrinBolumu.Mayin, liste.First(u => u.Kimlik == "muhimmat:41").Bolum);
        Assert.Equal("Seviye 3 gerekir", liste.First(u => u.Kimlik == "muhimmat:41").Engel);
        Assert.Equal(MuhimmatTanimi.Bul(4), MuhimmatTanimi.Gorselden(MuhimmatTuru.Lazer, 4));
        // Visual 4 maps to ammunition definition 4; visual 0 maps to none.
        Assert.Null(MuhimmatTanimi.Gorselden(MuhimmatTuru.Lazer, 0));
    }
}
