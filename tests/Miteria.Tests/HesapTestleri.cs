using System;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using Miteria.Ortak;
using Miteria.Oynatici;
using Miteria.Oyun;
using UnityEngine;
using Xunit;

namespace Miteria.Tests;

/// <summary>The account jobs: log in, register, remembered session, reconnect, log out, social sign-in, Settings → HESAP.</summary>
[Collection("Oyun")]
public class HesapTestleri(SunucuOrtami ortam)
{
    static string K(string komut) => OyunOrtami.Konsol.Calistir(komut);

    /// <summary>Quits and starts the game again with the same command line and PlayerPrefs file.</summary>
    static OyunYoneticisi YenidenAc()
    {
        K("cik");
        EngineHost.Reset();
        EngineHost.RunStartup(typeof(OyunYoneticisi).Assembly);
        OyunOrtami.Konsol.Ilerlet(0.3f);
        return OyunYoneticisi.O;
    }

    static void Kaydol(string ad, string parola = "gizli123")
    {
        K("tikla YENİ PİLOT");
        K("yaz \"PİLOT ADI\" " + ad);
        K("yaz PAROLA " + parola);
        K("yaz \"PAROLA (TEKRAR)\" " + parola);
    }

    /// <summary>The sign-in stand-in answers the browser as the given account while the action runs.</summary>
    static void GoogleHesabiyla(string hesap, Action eylem)
    {
        Action<string> tarayici = a => Konsol.AdresAcildi(a, _ => { });
        string onceki = Environment.GetEnvironmentVariable("MITERIA_GIRIS_HESABI");
        EngineHost.UrlOpened += tarayici;
        Environment.SetEnvironmentVariable("MITERIA_GIRIS_HESABI", hesap);
        try { eylem(); }
        finally
        {
            EngineHost.UrlOpened -= tarayici;
            Environment.SetEnvironmentVariable("MITERIA_GIRIS_HESABI", onceki);
        }
    }

    T Sunucuda<T>(Func<Miteria.Sunucu.Oyun, T> f) => OyunOrtami.Sunucuda(ortam.S, f);

    [Fact]
    public void PilotKaydiGirisHatirlananOturumYenidenBaglanmaVeCikis()
    {
        OyunOrtami.Baslat("-sunucu", ortam.S.Adres);
        Kaydol("Demirci");
        K("tikla DEMİRKAPI");
        K("tikla PİLOTU OLUŞTUR VE UÇ");
        OyunOrtami.Gor("SEVİYE 1");
        Assert.Equal(2, Sunucuda(s => s.PilotBul("Demirci").Taraf));
        Assert.NotEqual("", PlayerPrefs.GetString("zg.belirtec"));

        // The server drops the link: the client reconnects with its session token.
        Sunucuda(s => { s.PilotBul("Demirci").Baglanti.Kapat(); return 0; });
        OyunOrtami.Gor("Bağlantı koptu. Yeniden bağlanılıyor… (1/6)", 3);
        OyunOrtami.Gor("Yeniden bağlandın", 5);

        // Log out, then log in with name and password.
        K("tikla AYARLAR");
        K("tikla PİLOT DEĞİŞTİR");
        OyunOrtami.Gor("PİLOTU OLUŞTUR VE UÇ");
        Assert.False(Sunucuda(s => s.PilotBul("Demirci").Cevrimici));
        K("tikla GİRİŞ");
        K("yaz PAROLA gizli123");
        K("tikla GİRİŞ YAP");
        OyunOrtami.Gor("SEVİYE 1");

        // Quit; the next start remembers the session.
        K("tikla AYARLAR");
        K("tikla OYUNDAN ÇIK");
        Assert.True(EngineHost.QuitRequested);
        YenidenAc();
        OyunOrtami.Gor("TEKRAR HOŞ GELDİN");
        Assert.Contains("Demirci", K("ekran"));
        K("tikla UÇUŞA BAŞLA");
        OyunOrtami.Gor("SEVİYE 1");
        Assert.True(Sunucuda(s => s.PilotBul("Demirci").Cevrimici));

        // "Başka pilotla gir" forgets the remembered session.
        YenidenAc();
        K("tikla Başka pilotla gir");
        OyunOrtami.Gor("GİRİŞ YAP");
        Assert.Equal("", PlayerPrefs.GetString("zg.belirtec"));
        YenidenAc();
        Assert.DoesNotContain("TEKRAR HOŞ GELDİN", K("ekran"));
    }

    [Fact]
    public void GoogleIleYeniPilotKayitliPilotGirisiVeBaglama()
    {
        // The browser first opens a spare connection to the return address and sends nothing on it.
        System.Net.Sockets.TcpClient bos = null;
        Action<string> onBaglanti = a => bos ??= new System.Net.Sockets.TcpClient("127.0.0.1", new Uri(Uri.UnescapeDataString(a.Split("redirect_uri=")[1].Split('&')[0])).Port);
        EngineHost.UrlOpened += onBaglanti;
        GoogleHesabiyla("gokhan.kartal@ornek.com", () =>
        {
            var o = OyunOrtami.Baslat("-sunucu", ortam.S.Adres);
            K("tikla Google ile devam et");
            OyunOrtami.Gor("Google hesabın doğrulandı", 10);
            EngineHost.UrlOpened -= onBaglanti;
            bos.Dispose();
            K("yaz 3 GokKartal");          // the window's name field, after the login form's two
            K("tikla AYÇINAR");
            K("tikla PİLOTU OLUŞTUR VE UÇ");
            OyunOrtami.Gor("SEVİYE 1");
            Assert.Equal(("gokhan.kartal@ornek.com", (byte)3), Sunucuda(s => (s.PilotBul("GokKartal").GoogleKimlik, s.PilotBul("GokKartal").Taraf)));

            // The same Google account again: straight in as its pilot.
            K("tikla AYARLAR");
            K("tikla PİLOT DEĞİŞTİR");
            K("tikla Google ile devam et");
            OyunOrtami.Gor("SEVİYE 1");
            Assert.Equal("GokKartal", o.PilotAdi);
        });

        // A pilot with a password links a Google account in Settings → HESAP, then unlinks it.
        GoogleHesabiyla("bagli.hesap@ornek.com", () =>
        {
            OyunOrtami.Gir(ortam.S, "Baglayan");
            K("tikla AYARLAR");
            K("tikla HESAP");
            K("tikla GOOGLE'A BAĞLA");
            OyunOrtami.Gor("Google · bagli.hesap@ornek.com");
            Assert.Equal("bagli.hesap@ornek.com", Sunucuda(s => s.PilotBul("Baglayan").GoogleKimlik));
            K("tikla BAĞI KALDIR");
            OyunOrtami.Gor("Google · bağlı değil");
            Assert.Null(Sunucuda(s => s.PilotBul("Baglayan").GoogleKimlik));
        });
    }

    [Fact]
    public void HesapSekmesindeEpostaParolaVeHesapSilme()
    {
        var o = OyunOrtami.Gir(ortam.S, "Hesapci");
        K("tikla AYARLAR");
        K("tikla HESAP");
        K("yaz eklenmemiş hesapci@ornek.com");
        K("tikla E-POSTA EKLE");
        OyunOrtami.Gor("hesapci@ornek.com  ·  doğrulanmadı");
        Assert.Equal("hesapci@ornek.com", Sunucuda(s => s.PilotBul("Hesapci").Eposta));

        K("yaz \"Şu anki parola\" gizli123");
        K("yaz \"Yeni parola\" yenisi456");
        K("tikla PAROLAYI DEĞİŞTİR");
        OyunOrtami.Gor("Parolan değişti.");
        Assert.True(Sunucuda(s => Miteria.Sunucu.Hesaplar.ParolaDogru(s.PilotBul("Hesapci"), "yenisi456")));

        K("yaz 5 yenisi456");            // HESABI SİL's password field
        K("sec \"Hesabımın kalıcı\" açık");
        K("tikla HESABIMI KALICI OLARAK SİL");
        OyunOrtami.Gor("Hesabın ve Hesapci pilotu silindi.");
        Assert.Null(Sunucuda(s => s.PilotBul("Hesapci")));
        K("tikla KAPAT");
        OyunOrtami.Gor("Bu adla bir pilot yok.");
        Assert.False(o.YenidenBaglaniyor);
    }

    [Fact]
    public void GirisVeKayitHatalariGorunurVeBanaSenSecEnAzKalabalikTarafi()
    {
        OyunOrtami.Gir(ortam.S, "Sahipli");
        var o = OyunOrtami.Baslat("-sunucu", ortam.S.Adres);

        // Checked by the client: nothing is sent.
        K("tikla GİRİŞ YAP");
        OyunOrtami.Gor("Pilot adı 3-16 karakter olmalı");
        K("yaz \"PİLOT ADI\" Kimsesiz");
        K("yaz PAROLA kisa");
        K("tikla GİRİŞ YAP");
        OyunOrtami.Gor("Parola en az 6 karakter olmalı.");
        Assert.Null(o.Ag);

        // Answered by the server.
        K("yaz PAROLA gizli123");
        K("tikla GİRİŞ YAP");
        OyunOrtami.Gor("Bu adla bir pilot yok.");
        K("yaz \"PİLOT ADI\" Sahipli");
        K("yaz PAROLA yanlis123");
        for (int i = 0; i < Miteria.Sunucu.Hesaplar.DenemeSiniri; i++)
        {
            K("tikla GİRİŞ YAP");
            OyunOrtami.Gor("Parola yanlış.");
        }
        K("tikla GİRİŞ YAP");
        OyunOrtami.Gor("Çok fazla hatalı deneme.");

        K("tikla YENİ PİLOT");            // name and password are still typed in
        K("yaz \"PAROLA (TEKRAR)\" baska123");
        K("tikla PİLOTU OLUŞTUR VE UÇ");
        OyunOrtami.Gor("Parolalar aynı değil.");
        K("yaz \"PAROLA (TEKRAR)\" yanlis123");
        K("tikla PİLOTU OLUŞTUR VE UÇ");
        OyunOrtami.Gor("Bu pilot adı alınmış.");
        K("yaz \"PİLOT ADI\" Secilen");
        K("yaz E-POSTA yanlis@");
        K("tikla PİLOTU OLUŞTUR VE UÇ");
        OyunOrtami.Gor("E-posta adresi geçersiz.");

        // "Bana sen seç": the server puts the pilot on the side with the fewest pilots.
        K("yaz E-POSTA secilen@ornek.com");
        K("tikla GÖKBÖRÜ");
        K("tikla Bana sen seç");
        byte enAz = Sunucuda(s => Enumerable.Range(1, Taraflar.Sayi).OrderBy(t => s.Pilotlar.Values.Count(p => p.Taraf == t)).Select(t => (byte)t).First());
        K("tikla PİLOTU OLUŞTUR VE UÇ");
        OyunOrtami.Gor("SEVİYE 1");
        Assert.Equal((enAz, "secilen@ornek.com"), Sunucuda(s => (s.PilotBul("Secilen").Taraf, s.PilotBul("Secilen").Eposta)));
    }

    [Fact]
    public void BaskaYerdenGirisSuresiBitenOturumVeReddedilenYenidenBaglanma()
    {
        var o = OyunOrtami.Baslat("-sunucu", ortam.S.Adres);
        Kaydol("Oturumcu");
        K("tikla PİLOTU OLUŞTUR VE UÇ");
        OyunOrtami.Gor("SEVİYE 1");

        // The same pilot signs in elsewhere: this client is told why and does not reconnect.
        using (var baska = new ClientWebSocket())
        {
            baska.ConnectAsync(new Uri(ortam.S.Adres), CancellationToken.None).Wait(5000);
            var giris = new GirisMesaji { Surum = Protokol.Surum, Ad = "Oturumcu", Parola = "gizli123" }.Paketle();
            baska.SendAsync(giris, WebSocketMessageType.Binary, true, CancellationToken.None).Wait(5000);
            OyunOrtami.Gor("Hesabına başka bir yerden giriş yapıldı.");
            Assert.False(o.YenidenBaglaniyor);
        }

        // The remembered session has expired on the server: the token is forgotten.
        Sunucuda(s => { s.PilotBul("Oturumcu").Belirtecler.Clear(); return 0; });
        OyunOrtami.Gor("TEKRAR HOŞ GELDİN");
        K("tikla UÇUŞA BAŞLA");
        OyunOrtami.Gor("Oturumun süresi doldu. Parolanla giriş yap.");
        Assert.DoesNotContain("TEKRAR HOŞ GELDİN", K("ekran"));
        Assert.Equal("", PlayerPrefs.GetString("zg.belirtec"));

        // Not remembered on this computer: no token is saved, but the session still reconnects
        // with it; one the server no longer knows ends at the login screen.
        K("tikla GİRİŞ");
        K("yaz PAROLA gizli123");
        K("sec \"Beni bu bilgisayarda hatırla\" kapalı");
        K("tikla GİRİŞ YAP");
        OyunOrtami.Gor("SEVİYE 1");
        Assert.Equal("", PlayerPrefs.GetString("zg.belirtec"));
        Sunucuda(s => { var p = s.PilotBul("Oturumcu"); p.Belirtecler.Clear(); p.Baglanti.Kapat(); return 0; });
        OyunOrtami.Gor("Yeniden bağlanılıyor", 3);
        OyunOrtami.Gor("Oturumun süresi doldu. Parolanla giriş yap.", 5);
        Assert.Equal(Ekran.Koptu, o.Ekran);
        Assert.False(o.YenidenBaglaniyor);
    }

    [Fact]
    public void SosyalGiristeVazgecAlinmisAdSonGirisYoluVeBaskasininHesabi()
    {
        OyunOrtami.Gir(ortam.S, "SosyalSahip");
        OyunOrtami.Baslat("-sunucu", ortam.S.Adres);

        // No answer from the browser: the player gives up waiting.
        K("tikla Google ile devam et");
        OyunOrtami.Gor("Tarayıcıda Google girişi bekleniyor…");
        K("tikla Vazgeç");
        Assert.DoesNotContain("bekleniyor", K("ekran"));
        Assert.DoesNotContain("[Google ile devam et] (kapalı)", K("ekran"));

        GoogleHesabiyla("tek.yol@ornek.com", () =>
        {
            K("tikla YENİ PİLOT");
            K("tikla BENGÜTAŞ");              // the side picked on the form carries over to the window
            K("tikla GİRİŞ");
            K("tikla Google ile devam et");
            OyunOrtami.Gor("Google hesabın doğrulandı");
            K("yaz 3 SosyalSahip");
            K("tikla PİLOTU OLUŞTUR VE UÇ");
            OyunOrtami.Gor("Bu pilot adı alınmış.");
            Assert.Contains("Google hesabın doğrulandı", K("ekran"));
            K("yaz 3 TekYollu");
            K("tikla PİLOTU OLUŞTUR VE UÇ");
            OyunOrtami.Gor("SEVİYE 1");
            Assert.Equal(4, Sunucuda(s => s.PilotBul("TekYollu").Taraf));

            // Without a password the only sign-in path cannot be removed.
            K("tikla AYARLAR");
            K("tikla HESAP");
            OyunOrtami.Gor("PAROLA BELİRLE");
            K("tikla BAĞI KALDIR");
            OyunOrtami.Gor("Son giriş yolunu kaldıramazsın; önce bir parola belirle.");
            Assert.Equal("tek.yol@ornek.com", Sunucuda(s => s.PilotBul("TekYollu").GoogleKimlik));

            // Another pilot cannot link a Google account that is already someone's.
            OyunOrtami.Baslat("-sunucu", ortam.S.Adres, "-ad", "SosyalSahip", "-parola", "gizli123");
            OyunOrtami.Gor("SEVİYE 1");
            K("tikla AYARLAR");
            K("tikla HESAP");
            K("tikla GOOGLE'A BAĞLA");
            OyunOrtami.Gor("Bu Google hesabı başka bir pilota bağlı.");
            Assert.Null(Sunucuda(s => s.PilotBul("SosyalSahip").GoogleKimlik));
        });
    }

    [Fact]
    public void HesapIslemiHatalariGorunurVeHesapKalir()
    {
        OyunOrtami.Gir(ortam.S, "Hatalici");
        K("tikla AYARLAR");
        K("tikla HESAP");
        K("yaz eklenmemiş yanlis-adres");
        K("tikla E-POSTA EKLE");
        OyunOrtami.Gor("E-posta adresi geçersiz.");

        K("yaz \"Şu anki parola\" yanlis123");
        K("yaz \"Yeni parola\" yenisi456");
        K("tikla PAROLAYI DEĞİŞTİR");
        OyunOrtami.Gor("Şu anki parola yanlış.");
        K("yaz \"Şu anki parola\" gizli123");
        K("yaz \"Yeni parola\" kisa");
        K("tikla PAROLAYI DEĞİŞTİR");
        OyunOrtami.Gor("Yeni parola 6-64 karakter olmalı.");

        K("yaz 5 gizli123");
        K("tikla HESABIMI KALICI OLARAK SİL");
        OyunOrtami.Gor("Önce onay kutusunu işaretle.");
        K("yaz 5 yanlis123");
        K("sec \"Hesabımın kalıcı\" açık");
        K("tikla HESABIMI KALICI OLARAK SİL");
        OyunOrtami.Gor("Parola yanlış.");
        Assert.True(Sunucuda(s => Miteria.Sunucu.Hesaplar.ParolaDogru(s.PilotBul("Hatalici"), "gizli123") && s.PilotBul("Hatalici").Eposta == ""));
    }
}
