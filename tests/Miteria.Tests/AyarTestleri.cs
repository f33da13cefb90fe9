/*
 * Drives the game client through its text console against a shared test server, checking the login
 * screen, the settings window, key and shortcut binding, self-update, crash reports, the
 * command-line tools and the translation table. Most tests start the client with OyunOrtami.Baslat
 * or Gir, send console commands through K or a Konsol, and then read back the screen text,
 * PlayerPrefs, the static Tuslar and Kisayollar bindings or the server state through
 * OyunOrtami.Sunucuda. Tests that rebind keys or shortcuts reset both binding classes in finally
 * blocks, because those bindings are read through static members that later tests also use. The
 * update tests share two helpers: GuncellemeyleBaslat builds a package and its version file in a
 * temp folder and points the server and environment at them, and GuncellemeyiKaldir undoes all of
 * it.
 */
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Miteria.Ortak;
using Miteria.Oynatici;
using Miteria.Oyun;
using Miteria.Sunucu;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.UIElements;
using Xunit;

namespace Miteria.Tests;

/// <summary>
/// Tests in the "Oyun" collection run one after another, which these need because the client,
/// PlayerPrefs and environment variables are shared by the whole process; ortam.S is the server
/// every test talks to.
/// </summary>
[Collection("Oyun")]
public class AyarTestleri(SunucuOrtami ortam)
{
    /// <summary>
    /// Runs one command on the console of the client OyunOrtami started most recently and returns
    /// the text the command gives back, which the tests search.
    /// </summary>
    static string K(string komut) => OyunOrtami.Konsol.Calistir(komut);

    /// <summary>The host's commands on the login screen: what it shows, English from the language dropdown, and quitting.</summary>
    [Fact]
    public void KonsolGirisEkraniniGosterirDiliDegistirirVeCikar()
    {
        // Passing the test server's address makes the login screen list Miteria-1.
        OyunOrtami.Baslat("-sunucu", ortam.S.Adres);
        // A separate Konsol is used so that the test can check its Bitti flag before and after
        // cik.
        var k = new Konsol();
        string e = k.Calistir("ekran");
        foreach (var s in new[] { "PİLOT ADI", "PAROLA", "[GİRİŞ]", "[YENİ PİLOT]", "SUNUCU SEÇ", "Miteria-1", "[AYARLAR]", "[GİRİŞ YAP]" })
            Assert.Contains(s, e);
        Assert.Contains("[Kartal_]", k.Calistir("yaz 1 Kartal"));
        // Switching to the new-pilot form adds the repeated password field, which the English
        // check below also expects.
        Assert.Contains("PAROLA (TEKRAR)", k.Calistir("tikla YENİ PİLOT"));

        // Choosing English redraws the whole screen, including the still-open new-pilot form and
        // its faction, Google and remember-me texts.
        e = k.Calistir("sec 2 English");
        foreach (var s in new[] { "PILOT NAME", "PASSWORD (AGAIN)", "[SIGN IN]", "[NEW PILOT]", "CHOOSE A SERVER", "[SETTINGS]", "[CREATE PILOT AND FLY]",
            "CHOOSE YOUR FACTION", "[Continue with Google]", "[x] Remember me on this computer" })
            Assert.Contains(s, e);
        Assert.DoesNotContain("PİLOT ADI", e);
        // The choice is stored under zg.dil, so it persists after the client restarts.
        Assert.Equal("en", PlayerPrefs.GetString("zg.dil"));

        // Escape on the login screen opens the settings window, which is now also in English.
        e = k.Calistir("tus Escape");
        foreach (var s in new[] { "[GENERAL]", "[KEYS]", "Graphics quality: ( ) Low ( ) Medium (•) High", "Window mode: <Full screen (windowed) ▾>", "[ ] Show the new-pilot guide again" })
            Assert.Contains(s, e);
        k.Calistir("bekle 0.2");
        // After the short wait, a second Escape is expected to go back to the login screen.
        Assert.Contains("PILOT NAME", k.Calistir("tus Escape"));
        // Past 5000 cached texts the language layer starts over from the originals: Turkish still comes back.
        var dolgu = Enumerable.Range(0, 5001).Select(_ => new Label("dolgu")).ToList();
        // Adding 5001 labels, waiting, removing them and waiting again pushes the language layer
        // past its cache limit before the test switches back to Turkish.
        dolgu.ForEach(OyunYoneticisi.O.Arayuz.EkranKatmani.Add);
        k.Calistir("bekle 0.1");
        dolgu.ForEach(l => l.RemoveFromHierarchy());
        k.Calistir("bekle 0.1");
        Assert.Contains("PİLOT ADI", k.Calistir("sec 2 Türkçe"));
        // Bitti stays false until cik, so the flag is set by that command and not by the earlier
        // steps.
        Assert.False(k.Bitti);
        k.Calistir("cik");
        Assert.True(k.Bitti);
    }

    /// <summary>Settings in game: the guide, general settings, a rebound key and a shortcut slot, each used afterwards.</summary>
    [Fact]
    public void AyarlarGenelTuslarKisayollarVeRehber()
    {
        // A newly entered pilot sees the guide, so the test first waits for its close button.
        var o = OyunOrtami.Gir(ortam.S, "AyarPilotu");
        try
        {
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Konsol.Ekran().Contains("[REHBERİ KAPAT]")));
            Assert.DoesNotContain("[REHBERİ KAPAT]", K("tikla REHBERİ KAPAT"));
            // Closing the guide stores zg.rehber_bitti as 1.
            Assert.Equal(1, PlayerPrefs.GetInt("zg.rehber_bitti"));

            Assert.Contains("[GENEL]", K("tus Escape"));
            K("sec \"Ana ses\" 0.25");
            // The slider value goes straight to AudioListener.volume; the comparison uses 3
            // decimal places.
            Assert.Equal(0.25f, AudioListener.volume, 3);
            Assert.Contains("(•) Düşük", K("sec \"Grafik kalitesi\" Düşük"));
            // Low graphics quality turns off post-processing on the game camera.
            Assert.False(o.Kamera.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing);
            K("sec \"OTO: düşmana\" kapalı");
            // This toggle is stored on the server, so the test polls until the pilot's hangar
            // reports OtoRoketKapali.
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s => s.PilotBul("AyarPilotu").Hangar.OtoRoketKapali)));
            // Turning the guide back on resets zg.rehber_bitti to 0, which is why "1 / 5" shows
            // again after Escape.
            K("sec rehberini açık");
            Assert.Equal(0, PlayerPrefs.GetInt("zg.rehber_bitti"));

            K("tikla TUŞLAR");
            // Clicking the hangar binding puts the window into capture mode, and the next key
            // press becomes the new hangar key.
            Assert.Contains("BİR TUŞA BAS…", K("tikla H"));
            K("tus Y");
            Assert.Equal(Key.Y, Tuslar.Al(Eylem.Hangar));

            K("tikla KISAYOLLAR");
            K("tikla ›");
            // One "›" step is expected to leave slot 0 as Kalkan while slot 1 keeps Itki.
            Assert.Equal((KisayolEylemi.Kalkan, KisayolEylemi.Itki), (Kisayollar.Al(0), Kisayollar.Al(1)));

            // The window buttons' tooltips are built from their own text: one rebuilt in English turns Turkish again.
            K("tikla GENEL");
            // Steps: switch to English, rebind the shop from P to O in the English window, close
            // and reopen it, then switch back to Turkish; the tooltip must be Turkish and show the
            // new key.
            K("sec \"DİL · LANGUAGE\" English");
            K("tikla KEYS");
            K("tikla P");
            K("tus O");
            K("tus Escape");
            K("bekle 0.2");
            K("tikla SETTINGS");
            K("tikla GENERAL");
            K("sec \"DİL · LANGUAGE\" Türkçe");
            Assert.Equal("MAĞAZA (O)", o.Arayuz.HudKatmani.Q<Button>("hud-magaza").tooltip);

            K("tus Escape");
            Assert.False(o.AyarlarAcik);
            OyunOrtami.Gor("1 / 5");   // the guide is back from its first step
            // H no longer opens the hangar after the rebinding, and Y does.
            K("tus H");
            Assert.False(o.HangarAcik);
            K("tus Y");
            Assert.True(o.HangarAcik);
            K("tus Escape");
            // Digit1 fires shortcut slot 0, now Kalkan, and the server then puts KalkanDalgasi on
            // cooldown.
            K("tus Digit1");
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s => s.PilotBul("AyarPilotu").YetenekHazirMs[(int)Yetenek.KalkanDalgasi] > 0)));
        }
        finally { Tuslar.Sifirla(); Kisayollar.Sifirla(); }
    }

    /// <summary>Start-up services: the built-in server entry, the version check and self-update from the stand-in, the crash report.</summary>
    [Fact]
    public void BaslangicSunucuListesiGuncellemeVeHataRaporu()
    {
        // With no arguments the client uses its built-in server entry, which shows as closed.
        var o = OyunOrtami.Baslat();
        Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Konsol.Ekran().Contains("[● Miteria-1  ·  Avrupa Kapalı]")));
        Assert.Equal("wss://oyun-sunucu.example/oyun", o.SunucuAdresi);
        K("tikla Miteria-1");
        // Clicking the entry stores its id under zg.sunucuKimlik.
        Assert.Equal("miteria-1", PlayerPrefs.GetString("zg.sunucuKimlik"));

        string kok = GeciciKlasor();
        try
        {
            // The true flag writes the package's real digest, so verification passes; -hatadene is
            // expected to log the "deneme hatası" error that the crash-report check looks for.
            o = GuncellemeyleBaslat(kok, "1.0.1", true, "-hatadene");
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Konsol.Ekran().Contains("Yeni sürüm hazır: 1.0.1  (sende 1.0.0)")));
            // The report carries the installed version, 1.0.0, not the one on offer.
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s => s.HataRaporlari.Any(r => r.Contains("deneme hatası") && r.Contains("\"surum\":\"1.0.0\"")))));
            K("tikla GÜNCELLE");
            // After the download is verified and unpacked into the cache and the script is
            // written, the updater asks the engine to quit so the script can copy the files.
            Assert.True(OyunOrtami.Bekle(() => EngineHost.QuitRequested));
            Assert.Equal(Guncelleyici.Durum.Yeniden, Guncelleyici.D);
            string onbellek = Path.Combine(kok, "onbellek");
            Assert.True(File.Exists(Path.Combine(onbellek, "guncelleme-1.0.1", "Miteria", "Miteria.x86_64")));
            // The install folder is the parent of MITERIA_DATA (kok/kurulum/Miteria_Data gives
            // kok/kurulum), and the "/." form copies the contents of the unpacked Miteria folder
            // rather than the folder itself.
            Assert.Contains("cp -a '" + Path.Combine(onbellek, "guncelleme-1.0.1", "Miteria") + "/.' '" + Path.Combine(kok, "kurulum") + "/'",
                File.ReadAllText(Path.Combine(onbellek, "miteria-guncelle.sh")));
        }
        finally { GuncellemeyiKaldir(kok); }
    }

    /// <summary>The command-line tools: scripted play, the screen tour with the overflow audit, the showcase video.</summary>
    [Fact]
    public void KomutSatiriBetikliOyunEkranTuruVeVitrin()
    {
        // "merhaba_filo" is expected to show as "merhaba filo", SatinAl:11 to cost 2000 credits,
        // -otomatik to start an attack on a non-pilot target, and -davetkabul to accept the group
        // invite.
        var o = OyunOrtami.Gir(ortam.S, "BetikPilotu", "-komut", "merhaba_filo", "-islem", "SatinAl:11", "-otomatik", "-davetkabul");
        // A second pilot is registered inside the server process through this connection, so the
        // invite comes from a real member of the same faction.
        var davetci = new Baglanti(null, "deneme");
        try
        {
            OyunOrtami.Sunucuda(ortam.S, s =>
            {
                s.Isle(davetci, new KayitMesaji { Surum = Protokol.Surum, Ad = "Davetci", Parola = "gizli123", Taraf = o.BenimTaraf });
                s.Isle(davetci, new GrupIslemiMesaji { Islem = GrupIslemTuru.Davet, Ad = "BetikPilotu" });
                return 0;
            });
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Konsol.Ekran().Contains("merhaba filo")));
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s => s.PilotBul("BetikPilotu").Kredi == Savas.BaslangicKredisi - 2000)));
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s =>
                s.PilotBul("BetikPilotu").Gemi is { Saldiriyor: true } g && s.PilotBul(g.Hedef) == null && g.Hedef != 0)));
            // The group reaches two members only if the scripted client accepted the invite.
            Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s => s.PilotBul("BetikPilotu").Grup?.Uyeler.Count == 2)));
        }
        finally { OyunOrtami.Sunucuda(ortam.S, s => { s.Koptu(davetci); return 0; }); }

        string kok = GeciciKlasor();
        try
        {
            string tasma = Path.Combine(kok, "tasma.tsv");
            // The tour shoots both screens in both languages, writes the overflow audit to
            // tasma.tsv and quits on its own.
            OyunOrtami.Baslat("-sunucu", ortam.S.Adres, "-shotdir", kok, "-tur", "giris,ayarlar-tuslar", "-tasmadil", "tr,en",
                "-turbas", "0", "-turara", "0.2", "-tasma", tasma, "-autoquit");
            Assert.True(OyunOrtami.Bekle(() => EngineHost.QuitRequested));
            // Screenshot files are named language-screen.png.
            foreach (var ad in new[] { "tr-giris", "tr-ayarlar-tuslar", "en-giris", "en-ayarlar-tuslar" })
                Assert.True(File.Exists(Path.Combine(kok, ad + ".png")), ad);
            // The audit is expected to hold a tab-separated row that starts with "#" for the
            // English keys screen.
            Assert.Contains("#\ten\tayarlar-tuslar\t", File.ReadAllText(tasma));

            string video = Path.Combine(kok, "video");
            OyunOrtami.Baslat("-vitrin", "-bak", "kapak", "-video", video, "-videosure", "0.1", "-shotdir", kok, "-shotsure", "1");
            // The last piece after the split is dropped (it is empty when the text ends in a
            // newline); every other line must be a ship line beginning with "~ ".
            Assert.All(OyunOrtami.Konsol.Ekran().Split('\n')[..^1], l => Assert.StartsWith("~ ", l));   // no UI, only the ships on show
            Assert.True(OyunOrtami.Bekle(() => EngineHost.QuitRequested));
            Assert.Equal(3, Directory.GetFiles(video, "v*.png").Length);
            // -shotsure produces numbered frame shots, starting with kare-01.png.
            Assert.True(File.Exists(Path.Combine(kok, "kare-01.png")));
        }
        finally { Directory.Delete(kok, true); }
    }

    /// <summary>The updater's error paths: a package whose SHA-256 differs, no package for this system; the dotted version order.</summary>
    [Fact]
    public void GuncellemeHataYollariVeSurumSirasi()
    {
        // Versions compare part by part as numbers, so 10 beats 9 here where plain string order
        // would not.
        Assert.True(OyunYoneticisi.SurumKarsilastir("1.10", "1.9") > 0);
        Assert.True(OyunYoneticisi.SurumKarsilastir("1.0.0", "1.0.1") < 0);
        Assert.True(OyunYoneticisi.SurumKarsilastir("2", "1.9.9") > 0);
        // Missing parts count as zero, so 1.0 equals 1.0.0.
        Assert.Equal(0, OyunYoneticisi.SurumKarsilastir("1.0", "1.0.0"));
        // A null version gives 0 against "0.x".
        Assert.Equal(0, OyunYoneticisi.SurumKarsilastir(null, "0.x"));

        string kok = GeciciKlasor();
        var acilan = new List<string>();
        // The delegate is held in a variable so that the same instance is removed in finally.
        Action<string> dinle = acilan.Add;
        EngineHost.UrlOpened += dinle;
        try
        {
            // False writes a digest that is not the package's hash, so verification must fail
            // after the download.
            var o = GuncellemeyleBaslat(kok, "1.0.1", false);
            Assert.True(OyunOrtami.Bekle(() => o.YeniSurum == "1.0.1"));
            K("tikla GÜNCELLE");
            Assert.True(OyunOrtami.Bekle(() => Guncelleyici.D == Guncelleyici.Durum.Hata));
            string e = OyunOrtami.Konsol.Ekran();
            Assert.Contains("İndirilen paket doğrulanamadı (SHA-256 uyuşmuyor). Siteden indirebilirsin.", e);
            // On a mismatch no script is written and the client does not quit.
            Assert.False(File.Exists(Path.Combine(kok, "onbellek", "miteria-guncelle.sh")));
            Assert.False(EngineHost.QuitRequested);
            K("tikla İNDİR");
            // The İNDİR button opens the download page through EngineHost.UrlOpened.
            Assert.Equal(OyunYoneticisi.IndirmeSayfasi, acilan.Last());

            // This information has only Windows fields, and the test expects the updater to find
            // no package for the system it runs on.
            Guncelleyici.Baslat(o, new Guncelleyici.Bilgi { surum = "1.0.2", windows = "m.zip", windowsSha256 = "00" });
            Assert.Equal("Bu sistem için paket bilgisi yok.", Guncelleyici.HataMetni);
        }
        finally { EngineHost.UrlOpened -= dinle; GuncellemeyiKaldir(kok); }
    }

    /// <summary>Rebinding in the settings window: Esc and Enter leave a key as it was, a taken key is swapped, the defaults come back; a slot steps round to empty.</summary>
    [Fact]
    public void TusAtamaCakismaVazgecmeVeVarsayilanlar()
    {
        // The test never expects to reach this address; the settings window only needs the login
        // screen.
        var o = OyunOrtami.Baslat("-sunucu", "ws://127.0.0.1:1/oyun");
        try
        {
            (Key, Key, bool) Ata(string dugme, string tus)
            {
                K("tikla " + dugme);
                K("tus " + tus);
                // Returns the attack key, the gate-jump key and whether the window is still
                // waiting for a key.
                return (Tuslar.Al(Eylem.Saldiri), Tuslar.Al(Eylem.KapiAtla), Tuslar.Yakalaniyor);
            }
            K("tikla AYARLAR");
            K("tikla TUŞLAR");
            // Enter ends capture and leaves the attack key as Space.
            Assert.Equal((Key.Space, Key.J, false), Ata("BOŞLUK", "Enter"));
            // J is already bound to KapiAtla, so the two keys swap: attack becomes J and the jump
            // becomes Space.
            Assert.Equal((Key.J, Key.Space, false), Ata("BOŞLUK", "J"));
            // The button now reads J; Escape cancels capture and, as the next line checks, leaves
            // the settings window open.
            Assert.Equal((Key.J, Key.Space, false), Ata("J", "Escape"));
            Assert.True(o.AyarlarAcik);
            K("tikla VARSAYILANLARA DÖN");
            Assert.Equal((Key.Space, Key.J), (Tuslar.Al(Eylem.Saldiri), Tuslar.Al(Eylem.KapiAtla)));

            K("tikla KISAYOLLAR");
            // Stepping slot 0 backwards reaches the empty slot.
            Assert.Contains("Boş yuva", K("tikla ‹"));
            Assert.Equal(KisayolEylemi.Bos, Kisayollar.Al(0));
            Kisayollar.Ata(1, KisayolEylemi.Bos);
            Assert.Equal((KisayolEylemi.Bos, KisayolEylemi.Bos), (Kisayollar.Al(0), Kisayollar.Al(1)));
            K("tikla VARSAYILANA DÖN");
            // Every one of the Sayi slots is back to its Varsayilan entry.
            Assert.Equal(Kisayollar.Varsayilan, Enumerable.Range(0, Kisayollar.Sayi).Select(Kisayollar.Al));
        }
        finally { Tuslar.Sifirla(); Kisayollar.Sifirla(); }
    }

    /// <summary>The crash report keeps out link errors and screenshot lines, sends each error once, and at most twenty.</summary>
    [Fact]
    public void HataRaporuEleYinelemeVeSinir()
    {
        OyunOrtami.Baslat("-sunucu", ortam.S.Adres);
        // A unique marker keeps reports from earlier tests out of the counts.
        string im = Guid.NewGuid().ToString("N");
        Debug.LogError("[Miteria] bağlantı hatası " + im);
        Debug.LogError("ekran görüntüsü " + im);
        // 25 distinct errors are logged twice each, 50 lines in all; duplicates are dropped and
        // the cap stops the reports at 20, and the two earlier lines are filtered out.
        for (int i = 0; i < 25; i++) { Debug.LogError("sınama " + im + " " + i); Debug.LogError("sınama " + im + " " + i); }
        int Gelen() => OyunOrtami.Sunucuda(ortam.S, s => s.HataRaporlari.Count(r => r.Contains(im)));
        Assert.True(OyunOrtami.Bekle(() => Gelen() >= 20));
        // Running the client another half second gives any extra reports time to arrive before the
        // exact count.
        OyunOrtami.Konsol.Ilerlet(0.5f);
        var gelen = OyunOrtami.Sunucuda(ortam.S, s => s.HataRaporlari.Where(r => r.Contains(im)).ToList());
        Assert.Equal(20, gelen.Count);
        Assert.Equal(20, gelen.Distinct().Count());
        Assert.All(gelen, r => Assert.Contains("sınama", r));
    }

    /// <summary>The translation table's rules: exact lines and their upper case, patterns, " · " parts, fragments, numbers.</summary>
    [Fact]
    public void CevirmenTabloKurallari()
    {
        // Entries are tab-separated; the "#" line and the line without a tab translate to nothing,
        // {n} marks a pattern slot, and "+ kredi" is a fragment replaced inside longer text.
        var c = new Cevirmen("# yorum\tcomment\nAna ses\tMaster volume\nsatır yok\nYeni sürüm hazır: {0}  (sende {1})\tNew version: {0}  (you have {1})\n"
            + "Bekleme {0} sn\tCooldown {0} s\n+ kredi\tcredits\nKapalı\tOffline\n1.000 kredi\tone thousand credits\n");
        Assert.Equal("Master volume", c.Cevir("Ana ses"));
        // Upper-case input is matched and gets an upper-case translation.
        Assert.Equal("MASTER VOLUME", c.Cevir("ANA SES"));
        Assert.Equal("satır yok", c.Cevir("satır yok"));
        Assert.Equal("# yorum", c.Cevir("# yorum"));
        Assert.Equal("New version: 1.0.1  (you have 1.0.0)", c.Cevir("Yeni sürüm hazır: 1.0.1  (sende 1.0.0)"));
        // Each part between " · " separators is translated on its own.
        Assert.Equal("Offline · Cooldown 8 s", c.Cevir("Kapalı · Bekleme 8 sn"));
        Assert.Equal("• Offline", c.Cevir("• Kapalı"));
        Assert.Equal("5 credits kazandın", c.Cevir("5 kredi kazandın"));
        Assert.Equal("5 CREDITS", c.Cevir("5 KREDİ"));
        // The exact line wins over the "+ kredi" fragment.
        Assert.Equal("one thousand credits", c.Cevir("1.000 kredi"));
        // Each line of a multi-line text is translated separately.
        Assert.Equal("Master volume\nOffline", c.Cevir("Ana ses\nKapalı"));

        Dil.Ayarla("xx", false);
        // An unknown code falls back to English.
        Assert.Equal("en", Dil.Kod);
        Assert.Equal("SETTINGS", Dil.Cevir("AYARLAR"));
        Dil.Ayarla("de", false);
        // With "de" the text stays as it is.
        Assert.Equal("AYARLAR", Dil.Cevir("AYARLAR"));
        // Turkish is restored so that later tests see the default language.
        Dil.Ayarla("tr", false);
    }

    static string GeciciKlasor()
    {
        // A fresh GUID name gives each call its own folder; the caller deletes it.
        string k = Path.Combine(Path.GetTempPath(), "miteria-ayar-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(k);
        return k;
    }

    /// <summary>
    /// Puts an update package (Miteria/Miteria.x86_64 in a tar.gz) and surum.json in a folder the
    /// stand-in serves, points the game's data and cache folders into the temp folder, and starts it.
    /// </summary>
    OyunYoneticisi GuncellemeyleBaslat(string kok, string surum, bool ozetDogru, params string[] ek)
    {
        // kaynak holds the package contents, klasor is the folder the server serves, and kurulum
        // is the install folder the update script copies into.
        string kaynak = Path.Combine(kok, "kaynak"), klasor = Path.Combine(kok, "guncelleme");
        Directory.CreateDirectory(Path.Combine(kaynak, "Miteria"));
        Directory.CreateDirectory(klasor);
        Directory.CreateDirectory(Path.Combine(kok, "kurulum"));
        File.WriteAllText(Path.Combine(kaynak, "Miteria", "Miteria.x86_64"), "#!/bin/sh\n");
        string paket = "miteria-" + surum + ".tar.gz";
        // Entries are made relative to kaynak without its own name, so the archive root is
        // Miteria/.
        using (var f = File.Create(Path.Combine(klasor, paket)))
        using (var gz = new GZipStream(f, CompressionLevel.Fastest))
            TarFile.CreateFromDirectory(kaynak, gz, false);
        // The digest is written as upper-case hex, taken from the compressed file that was just
        // closed.
        string ozet = ozetDogru ? Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(Path.Combine(klasor, paket)))) : new string('0', 64);
        // The version file lists one package and digest per system; the Windows entry names a file
        // that is never written.
        File.WriteAllText(Path.Combine(klasor, "surum.json"),
            "{\"surum\":\"" + surum + "\",\"linux\":\"" + paket + "\",\"linuxSha256\":\"" + ozet + "\",\"windows\":\"yok.zip\",\"windowsSha256\":\"" + ozet + "\"}");
        // The server then serves surum.json and the package from this folder.
        ortam.S.Ayarlar.GuncellemeKlasoru = klasor;
        Environment.SetEnvironmentVariable("MITERIA_DATA", Path.Combine(kok, "kurulum", "Miteria_Data"));
        Environment.SetEnvironmentVariable("MITERIA_CACHE", Path.Combine(kok, "onbellek"));
        // Resets the updater state left by an earlier test to Bos through reflection before the
        // client starts.
        typeof(Guncelleyici).GetProperty(nameof(Guncelleyici.D)).SetValue(null, Guncelleyici.Durum.Bos);
        // -surumadresi points the version check at the server's HTTP address; ek adds extra flags
        // such as -hatadene.
        return OyunOrtami.Baslat(new[] { "-sunucu", ortam.S.Adres, "-surumadresi", ortam.S.HttpAdresi }.Concat(ek).ToArray());
    }

    void GuncellemeyiKaldir(string kok)
    {
        // The server folder and environment variables are cleared before the files are deleted, so
        // the next test starts without an update on offer.
        ortam.S.Ayarlar.GuncellemeKlasoru = null;
        Environment.SetEnvironmentVariable("MITERIA_DATA", null);
        Environment.SetEnvironmentVariable("MITERIA_CACHE", null);
        // The update script waits for this process to end; with its folders gone it copies nothing.
        Directory.Delete(kok, true);
    }
}
