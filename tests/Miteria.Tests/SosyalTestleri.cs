/*
 * Tests the social and progression features end to end. Client tests sign in a real game pilot
 * with OyunOrtami.Gir and drive its UI with console commands (tikla, tus, yaz), while an
 * IkinciPilot feeds messages straight into the server's Oyun.Isle and reads what was queued for
 * it. Rule tests use only IkinciPilot instances and assert right after each send. Every read or
 * change of server state goes through Oyun.Kilit, and names get a counter suffix so tests sharing
 * one server never collide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Miteria.Oynatici;
using Miteria.Ortak;
using Miteria.Oyun;
using Miteria.Sunucu;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Miteria.Tests;

/// <summary>A second pilot signed in straight through the server stand-in (no client of its own).</summary>
sealed class IkinciPilot
{
    readonly SunucuUygulamasi _s;
    /// <summary>
    /// Messages the server addresses to this pilot queue on this connection; Gelen collects
    /// whatever Al returns into _gelen.
    /// </summary>
    public readonly Baglanti B = new Baglanti(null, "test");
    public readonly string Ad;
    /// <summary>
    /// Gelen returns this same list, so a caller's Clear drops the history and later assertions see
    /// only newer messages.
    /// </summary>
    readonly List<Mesaj> _gelen = new();

    public IkinciPilot(SunucuUygulamasi s, string ad, byte taraf)
    {
        // Registration is sent at once, so P can find the pilot as soon as the constructor has
        // returned.
        _s = s; Ad = ad;
        Gonder(new KayitMesaji { Surum = Protokol.Surum, Ad = ad, Parola = "gizli123", Taraf = taraf });
    }

    /// <summary>
    /// Looked up by name on every access and without the lock; the tests call it either inside
    /// Sunucuda or between sends.
    /// </summary>
    public Pilot P => _s.Oyun.PilotBul(Ad);
    /// <summary>
    /// Rule tests check Gelen, SonSonuc and P straight after a send with no waiting, so they rely
    /// on Isle finishing its work inside this call.
    /// </summary>
    public void Gonder(Mesaj m) { lock (_s.Oyun.Kilit) _s.Oyun.Isle(B, m); }
    /// <summary>Everything the server sent this pilot so far.</summary>
    public List<Mesaj> Gelen { get { lock (_s.Oyun.Kilit) _gelen.AddRange(B.Al()); return _gelen; } }
    /// <summary>
    /// Rebuilt from Gelen on each read, so it includes system lines queued since the last read.
    /// </summary>
    public IEnumerable<string> Sistem => Gelen.OfType<SohbetMesaji>().Where(m => m.Kanal == Kanal.Sistem).Select(m => m.Metin);
    /// <summary>
    /// Null until at least one operation result has arrived.
    /// </summary>
    public string SonSonuc => Gelen.OfType<IslemSonucuMesaji>().LastOrDefault()?.Metin;
}

[Collection("Oyun")]
public class SosyalTestleri(SunucuOrtami ortam)
{
    static Konsol K => OyunOrtami.Konsol;
    /// <summary>
    /// Shared by every test in the class; several tests also reuse its latest value right after Ad
    /// to build clan tags that no earlier run has taken.
    /// </summary>
    static int _sayac;
    /// <summary>
    /// Pre-increments, so Ad("Sohbetci") with the counter at 6 gives "Sohbetci7".
    /// </summary>
    static string Ad(string on) => on + ++_sayac;

    /// <summary>
    /// Runs one console command and returns the screen text it reports, which the assertions
    /// search.
    /// </summary>
    static string Ekran(string komut) => K.Calistir(komut);
    /// <summary>Types a chat line the way a player does: Enter focuses the box, type, Enter sends.</summary>
    static void Sohbet(string satir) { K.Calistir("tus Enter"); K.Calistir("yaz 1 " + satir); K.Calistir("tus Enter"); }

    /// <summary>The shown element whose text contains this.</summary>
    static VisualElement Oge(string metin)
    {
        // Depth-first walk that skips hidden elements with their whole subtree and returns the
        // first text element whose text contains the string.
        VisualElement Ara(VisualElement e)
        {
            if (!UIHost.IsShown(e)) return null;
            if (e is TextElement t && t.text != null && t.text.Contains(metin)) return e;
            for (int i = 0; i < e.hierarchy.childCount; i++) if (Ara(e.hierarchy[i]) is VisualElement v) return v;
            return null;
        }
        // Roots are searched in UIHost.Roots order; null when no shown element matches.
        return UIHost.Roots.Select(Ara).FirstOrDefault(v => v != null);
    }

    /// <summary>Holds a finger on a chat line (the player menu opens after 550 ms).</summary>
    static string UzunBas(string metin)
    {
        var l = Oge(metin);
        Assert.NotNull(l);
        // A touch that has only begun, aimed at the centre of the element; no release event is
        // sent, so the press stays held.
        using (var e = PointerDownEvent.GetPooled(new Touch { phase = UnityEngine.TouchPhase.Began, position = l.worldBound.center }))
        {
            e.target = l;
            l.SendEvent(e);
        }
        // 0.8 s of frames is longer than the 550 ms hold, so the menu has opened when the screen
        // is read.
        K.Ilerlet(0.8f);
        return K.Ekran();
    }

    /// <summary>This game's pilot signed in, and a second pilot on its side.</summary>
    OyunYoneticisi IkiPilot(string on, string ikinciOn, out string ad, out IkinciPilot iki)
    {
        // Ad is called twice, so the two names take consecutive counter values.
        ad = Ad(on);
        var o = OyunOrtami.Gir(ortam.S, ad);
        // The second pilot joins the game pilot's side, which groups and side chat need.
        iki = new IkinciPilot(ortam.S, Ad(ikinciOn), o.BenimTaraf);
        return o;
    }

    /// <summary>The second pilot says this on the general channel, and it shows here.</summary>
    static void Soyle(IkinciPilot iki, string metin)
    {
        iki.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Genel, Metin = metin });
        // The send runs on the server at once; Gorunur then runs frames until the client has
        // received and drawn the line.
        Assert.True(OyunOrtami.Gorunur(metin), K.Ekran());
    }

    T Sunucuda<T>(Func<Miteria.Sunucu.Oyun, T> f) => OyunOrtami.Sunucuda(ortam.S, f);
    /// <summary>
    /// Wraps the action in a function returning 0 so it goes through the same locked call.
    /// </summary>
    void Sunucuda(Action<Miteria.Sunucu.Oyun> f) => OyunOrtami.Sunucuda(ortam.S, s => { f(s); return 0; });

    [Fact]
    public void GorevlerSeferGunlukGorevBasarimVeIzleyici()
    {
        string ad = Ad("Gorevci");
        var o = OyunOrtami.Gir(ortam.S, ad);
        var adim1 = Sefer.Adimlar[0];
        // Before the step is done the tracker shows ◆ and the step's target as worded for this
        // pilot's side.
        Assert.True(OyunOrtami.Gorunur("◆ SEFER · " + Sefer.Hedef(adim1, o.BenimTaraf)), K.Ekran());
        // Five kills of the step's target and the first daily quest done; the kill event sends the hangar.
        Sunucuda(s =>
        {
            var p = s.PilotBul(ad);
            // Marks the first daily quest done by setting its progress to what it needs.
            p.Hangar.Gorevler[0].Ilerleme = p.Hangar.Gorevler[0].Gereken;
            // Exactly the step's required count of kills of its own target type, recorded through
            // the server's progress code.
            for (int i = 0; i < adim1.Gereken; i++) s.Ilerleme.NpcDusuruldu(p, NpcTuru.Bul(adim1.Hedef), p.Harita);
        });
        // ★ replaces ◆ once the step's count is reached.
        Assert.True(OyunOrtami.Gorunur("★ SEFER · "), K.Ekran());
        long kredi = Sunucuda(s => s.PilotBul(ad).Kredi);
        // Credit and crystal are read before claiming so the reward can be measured.
        long kristal = Sunucuda(s => s.PilotBul(ad).Hangar.Kristal);

        // The tracker opens the window; the campaign tab shows the finished step.
        string e = Ekran("tikla ★ SEFER");
        Assert.Contains("ADIM 1 / " + Sefer.Adimlar.Length, e);
        Assert.Contains(adim1.Gereken + " / " + adim1.Gereken, e);
        Ekran("tikla ÖDÜLÜ AL");
        Assert.True(OyunOrtami.Gorunur("ADIM 2 / " + Sefer.Adimlar.Length), K.Ekran());
        Sunucuda(s =>
        {
            var p = s.PilotBul(ad);
            // SeferAdim is zero-based, so 1 means the first step has been paid and the second has
            // begun.
            Assert.Equal(1, p.Hangar.SeferAdim);
            Assert.Equal(kristal + adim1.Kristal, p.Hangar.Kristal);
            Assert.True(p.Kredi >= kredi + adim1.Kredi);
        });

        // Daily quests: the finished one's reward is claimed once.
        long puan = Sunucuda(s => s.PilotBul(ad).SezonPuani);
        // The daily tab has its own ÖDÜLÜ AL button, clicked next.
        e = Ekran("tikla GÜNLÜK GÖREVLER");
        Assert.Contains("Yeni görevlere kalan:", e);
        Ekran("tikla ÖDÜLÜ AL");
        Assert.True(OyunOrtami.Gorunur("[ALINDI] (kapalı)"), K.Ekran());
        Sunucuda(s =>
        {
            var p = s.PilotBul(ad);
            Assert.True(p.Hangar.Gorevler[0].Alindi);
            // Claiming also adds exactly GorevPuani season points.
            Assert.Equal(puan + Gorevler.GorevPuani, p.SezonPuani);
        });

        // Achievements follow the counters.
        e = Ekran("tikla BAŞARIMLAR");
        // The kill counter shows the step's kills out of 10; the tier count is matched as any
        // number.
        Assert.Matches(@"Karanlık Avcısı I\s+0/\d+ basamak\s+" + adim1.Gereken + " / 10", e);
        // The quest counter shows 1 of 3 after the single claimed quest.
        Assert.Matches(@"Görev Adamı I\s+0/\d+ basamak\s+1 / 3", e);

        // Closing the window leaves the tracker with the next step and the claimed quest.
        Ekran("tus Escape");
        Assert.True(OyunOrtami.Gorunur("◆ SEFER · " + Sefer.Hedef(Sefer.Adimlar[1], o.BenimTaraf)), K.Ekran());
        // The claimed quest stays on the tracker with a check mark before its text from
        // Gorevler.Metin.
        Assert.Contains("✓ " + Sunucuda(s => Gorevler.Metin(s.PilotBul(ad).Hangar.Gorevler[0])), K.Ekran());
        // Pressing G brings back a window whose screen again lists the achievement.
        Assert.Contains("Görev Adamı I", Ekran("tus G"));
    }

    [Fact]
    public void SiralamaPilotKlanTarafSekmeleriSiraVeSezonGunu()
    {
        var o = IkiPilot("Sirali", "Klanci", out string ad, out var iki);
        // The counter still holds the value IkiPilot's second Ad used, so the tag is unique to
        // this run.
        string etiket = "S" + _sayac;
        Sunucuda(s =>
        {
            // One thousand above the current highest score puts this pilot first in the pilot
            // ranking.
            long enCok = s.Pilotlar.Values.Max(x => x.SezonPuani);
            s.PilotBul(ad).SezonPuani = enCok + 1000;
            iki.P.SezonPuani = 700;
            // Exactly the clan price, enough for the founding sent next.
            iki.P.Kredi = Sosyal.KlanBedeli;
        });
        // The second pilot founds its clan directly on the server, so the clan tab has an entry to
        // show.
        iki.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kur, A = etiket, B = "Sira Klani" });

        // The clan window's KLANLARA BAK opens the ranking on the clan tab.
        Ekran("tus K");
        Assert.True(OyunOrtami.Gorunur("[KLANLARA BAK]"), K.Ekran());
        Ekran("tikla KLANLARA BAK");
        Assert.True(OyunOrtami.Gorunur("[" + etiket + "]"), K.Ekran());
        // Whole days left, with the fraction dropped: 12.9 days left reads as 12.
        int gun = (int)(Sezon.Bitis(Sezon.No(DateTime.UtcNow)) - DateTime.UtcNow).TotalDays;
        Assert.Contains("Sezon " + Sezon.No(DateTime.UtcNow) + " · bitişe " + gun + " gün", K.Ekran());
        // This pilot has no clan, so the clan tab shows no own rank.
        Assert.DoesNotContain("SENİN SIRAN", K.Ekran());

        Ekran("tikla PİLOTLAR");
        Assert.True(OyunOrtami.Gorunur("SENİN SIRAN: 1"), K.Ekran());
        // Rank 1, the name and "Sv 1" on consecutive lines form this pilot's row.
        Assert.Matches(@"\n\s*1\s*\n\s*" + ad + @"\s*\n\s*Sv 1", K.Ekran());

        Ekran("tikla TARAFLAR");
        Assert.True(OyunOrtami.Gorunur(Taraflar.Ad(o.BenimTaraf)), K.Ekran());
        Assert.DoesNotContain(ad, K.Ekran().Split("\n~ ")[0]);   // the UI, not the ship in the scene below it

        // L closes it and opens it again.
        Ekran("tus L");
        // The first L closes the window the clicks above left open.
        Assert.False(o.SiralamaAcik);
        Ekran("tus L");
        Assert.True(OyunOrtami.Gorunur("SEZON SIRALAMASI"), K.Ekran());
    }

    [Fact]
    public void SohbetKanallariVeKomutlari()
    {
        var o = IkiPilot("Sohbetci", "Dinleyen", out string ad, out var iki);
        // Registration-time messages are dropped so the checks below see only chat from this test.
        iki.Gelen.Clear();

        Sohbet("herkese merhaba");
        Assert.True(OyunOrtami.Gorunur("[Genel] " + ad + ": herkese merhaba"), K.Ekran());
        // The second pilot receives the same general line with the sender and text unchanged.
        Assert.Contains(iki.Gelen.OfType<SohbetMesaji>(), m => m.Kanal == Kanal.Genel && m.Gonderen == ad && m.Metin == "herkese merhaba");
        iki.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Genel, Metin = "selam " + ad });
        Assert.True(OyunOrtami.Gorunur("[Genel] " + iki.Ad + ": selam " + ad), K.Ekran());

        // Each tab sends on its own channel and shows only it (plus private and system lines).
        Ekran("tikla TARAF");
        // The side tab hides the earlier general-channel line.
        Assert.DoesNotContain("herkese merhaba", K.Ekran());
        Sohbet("taraf icin");
        Assert.True(OyunOrtami.Gorunur("[Taraf] " + ad + ": taraf icin"), K.Ekran());
        Ekran("tikla SEKTÖR");
        Sohbet("sektor icin");
        Assert.True(OyunOrtami.Gorunur("[Sektör] " + ad + ": sektor icin"), K.Ekran());
        Assert.Contains(iki.Gelen.OfType<SohbetMesaji>(), m => m.Kanal == Kanal.Taraf && m.Metin == "taraf icin");
        // The sector tab sends on Kanal.Harita.
        Assert.Contains(iki.Gelen.OfType<SohbetMesaji>(), m => m.Kanal == Kanal.Harita && m.Metin == "sektor icin");
        Ekran("tikla GRUP");
        Sohbet("grup icin");
        // With no group the line is not sent; a system line answers it instead.
        Assert.True(OyunOrtami.Gorunur("• Bir grupta değilsin."), K.Ekran());

        // Slash commands: a whisper, /gm handed to the server, an unknown one answered locally.
        Ekran("tikla GENEL");
        // "/f name text" whispers to that pilot on the private channel.
        Sohbet("/f " + iki.Ad + " yalniz sana");
        Assert.True(OyunOrtami.Gorunur("[Özel] " + ad + " → " + iki.Ad + ": yalniz sana"), K.Ekran());
        Assert.Contains(iki.Gelen.OfType<SohbetMesaji>(), m => m.Kanal == Kanal.Ozel && m.Alici == iki.Ad && m.Metin == "yalniz sana");
        Sohbet("/gm yardim");
        Assert.True(OyunOrtami.Gorunur("• Bu sunucuda GM komutu yok."), K.Ekran());
        Sohbet("/bilinmeyen");
        Assert.True(OyunOrtami.Gorunur("• Komutlar: /f ad mesaj"), K.Ekran());

        // Clicking a name starts a whisper to it.
        Ekran("tikla selam " + ad);
        // The chat box holds the whisper prefix to that pilot, followed by _.
        Assert.Contains("[/f " + iki.Ad + "_]", K.Ekran());

        // The client keeps the last 200 lines; a line that comes after them still shows.
        for (int i = 0; i < 200; i++) iki.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Genel, Metin = "dolgu " + i });
        // After 200 more lines the client holds exactly 200, with the newest last.
        Assert.True(OyunOrtami.Bekle(() => o.Sohbetler.Count == 200 && o.Sohbetler[^1].Metin == "dolgu 199"));
        // One more line after the cap must still appear.
        Soyle(iki, "iki yuzden sonra");
    }

    [Fact]
    public void OyuncuMenusuSohbettenAcilir()
    {
        var o = IkiPilot("Menulu", "Yazan", out string ad, out var iki);
        Soyle(iki, "menu icin bir satir");

        string e = UzunBas("menu icin bir satir");
        // The menu lists the sender's name, then its five entries in this order.
        Assert.Matches(iki.Ad + @"\s+\[ÖZEL MESAJ\]\s+\[ARKADAŞ EKLE\]\s+\[ENGELLE\]\s+\[BU İLETİYİ ŞİKÂYET ET\]\s+\[ŞİKÂYET ET\]", e);
        Ekran("tikla ÖZEL MESAJ");
        Assert.Contains("[/f " + iki.Ad + "_]", K.Ekran());
        Ekran("tus Escape");

        UzunBas("menu icin bir satir");
        Ekran("tikla ARKADAŞ EKLE");
        // Giden marks an outgoing request still waiting for an answer.
        Assert.True(OyunOrtami.Bekle(() => Sunucuda(s => s.PilotBul(ad).Arkadaslar.GetValueOrDefault(iki.P.Id)) == ArkadasDurum.Giden));
        // Now a request is pending, the menu offers no second one.
        Assert.True(OyunOrtami.Bekle(() => o.Arkadaslar != null && o.Arkadaslar.Satirlar.Count == 1));
        Assert.DoesNotContain("[ARKADAŞ EKLE]", UzunBas("menu icin bir satir"));

        Ekran("tikla ENGELLE");
        Assert.True(OyunOrtami.Bekle(() => Sunucuda(s => s.PilotBul(ad).Engellenenler.Contains(iki.Ad))));
        Assert.True(OyunOrtami.Gorunur("• " + iki.Ad + " engellendi"), K.Ekran());
        // Blocking removes the blocked pilot's line from the chat shown.
        Assert.DoesNotContain("menu icin bir satir", K.Ekran());
    }

    [Fact]
    public void HudHedeftekiPilotuArkadasEklerVeGelenIstegiSayar()
    {
        var o = IkiPilot("Gozcu", "Secilen", out string ad, out var iki);
        int ikiId = iki.P.Id;
        // The client must know the second pilot's entity before it can be targeted.
        Assert.True(OyunOrtami.Bekle(() => o.Bul(ikiId) != null));
        o.HedefSec(ikiId);
        Assert.True(OyunOrtami.Gorunur("[+ ARKADAŞ]"), K.Ekran());
        Ekran("tikla + ARKADAŞ");
        Assert.True(OyunOrtami.Bekle(() => Sunucuda(s => s.PilotBul(ad).Arkadaslar.TryGetValue(ikiId, out var d) && d == ArkadasDurum.Giden)));
        // Once a request is pending, the HUD drops the add-friend button.
        Assert.True(OyunOrtami.Bekle(() => !K.Ekran().Contains("[+ ARKADAŞ]")), K.Ekran());
        // A third pilot asks this pilot for friendship; the HUD's friends button counts the
        // incoming request.
        new IkinciPilot(ortam.S, Ad("Isteyen"), o.BenimTaraf).Gonder(new ArkadasIslemiMesaji { Islem = ArkadasIslemTuru.Ekle, Ad = ad });
        Assert.True(OyunOrtami.Gorunur("[ARKADAŞLAR (1)]"), K.Ekran());
    }

    [Fact]
    public void ArkadaslarIstekKabulFisildaCikar()
    {
        var o = IkiPilot("Dost", "Eski", out string ad, out var iki);
        int ikiId = iki.P.Id;
        // Null when the server holds no relation between the two pilots.
        ArkadasDurum? Durum() => Sunucuda(s => s.PilotBul(ad).Arkadaslar.TryGetValue(ikiId, out var d) ? d : (ArkadasDurum?)null);

        Ekran("tus F");
        Assert.True(OyunOrtami.Gorunur("HENÜZ ARKADAŞIN YOK"), K.Ekran());
        Ekran("yaz 2 " + iki.Ad);
        Ekran("tikla İSTEK GÖNDER");
        Assert.True(OyunOrtami.Gorunur("GÖNDERİLEN İSTEKLER"), K.Ekran());
        Assert.Contains("yanıt bekleniyor", K.Ekran());
        Assert.Equal(ArkadasDurum.Giden, Durum());

        iki.Gonder(new ArkadasIslemiMesaji { Islem = ArkadasIslemTuru.Kabul, Ad = ad });
        string harita = Sunucuda(s => HaritaTanimi.Bul(iki.P.Harita.No).Ad);
        // An accepted friend's row shows level, side name and the sector name read from the
        // server.
        Assert.True(OyunOrtami.Gorunur("Sv 1 · " + Taraflar.Ad(o.BenimTaraf) + " · " + harita), K.Ekran());
        // Friends are capped at 100; the second pilot counts as online.
        Assert.Contains("Arkadaş: 1 / 100   ·   çevrimiçi: 1", K.Ekran());
        Assert.Equal(ArkadasDurum.Arkadas, Durum());

        Ekran("tikla FISILDA");
        // FISILDA closes the friend window and prefills a whisper to the friend.
        Assert.False(o.ArkadasAcik);
        Assert.Contains("[/f " + iki.Ad + "_]", K.Ekran());

        // Removing takes a second press.
        Ekran("tus Escape");
        Ekran("tus F");
        Ekran("tikla ÇIKAR");
        // The first press only arms the removal; the button then reads EMİN MİSİN? and nothing has
        // changed on the server.
        Assert.Equal(ArkadasDurum.Arkadas, Durum());
        Ekran("tikla EMİN MİSİN?");
        Assert.True(OyunOrtami.Gorunur("HENÜZ ARKADAŞIN YOK"), K.Ekran());
        Assert.Null(Durum());

        // A request from the other side is accepted in the window.
        iki.Gonder(new ArkadasIslemiMesaji { Islem = ArkadasIslemTuru.Ekle, Ad = ad });
        Assert.True(OyunOrtami.Gorunur("GELEN İSTEKLER"), K.Ekran());
        Ekran("tikla KABUL ET");
        Assert.True(OyunOrtami.Gorunur("çevrimiçi: 1"), K.Ekran());
        Assert.Equal(ArkadasDurum.Arkadas, Durum());
        Ekran("tikla GRUBA DAVET");
        // GRUBA DAVET in the friend row sends a group invitation that reaches the second pilot.
        Assert.True(OyunOrtami.Bekle(() => iki.Gelen.OfType<DavetMesaji>().Any(d => d.DavetTuru == DavetTuru.Grup && d.Gonderen == ad)));
    }

    [Fact]
    public void GrupDavetKabulSohbetVeAyril()
    {
        var o = IkiPilot("Grupcu", "Lider", out string ad, out var iki);
        bool Grupta() => Sunucuda(s => s.PilotBul(ad).Grup != null);

        // Inviting makes the second pilot the group's leader.
        iki.Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Davet, Ad = ad });
        Assert.True(OyunOrtami.Gorunur(iki.Ad + " seni grubuna davet ediyor."), K.Ekran());
        Ekran("tikla KABUL ET");
        Assert.True(OyunOrtami.Gorunur("★ " + iki.Ad), K.Ekran());
        // The panel lists AYRIL, the starred leader, one more token and "Sv 1", then this pilot.
        Assert.Matches(@"GRUP\s+\[AYRIL\]\s+★ " + iki.Ad + @"\s+\S+  Sv 1\s+" + ad, K.Ekran());
        // Sets the leader's experience to the total at the start of level 5, the sum of what
        // levels 1 to 4 need.
        Sunucuda(s => { iki.P.Deneyim = OyunOrtami.SeviyeDeneyimi(5); });
        OyunOrtami.Gor("  Sv 5");   // the leader levels up: the row follows
        Assert.DoesNotContain("seni grubuna davet ediyor", K.Ekran());
        // Both pilots point at the same group object on the server.
        Assert.True(Sunucuda(s => s.PilotBul(ad).Grup == iki.P.Grup));

        Ekran("tikla GRUP");
        Sohbet("grupca");
        Assert.True(OyunOrtami.Bekle(() => iki.Gelen.OfType<SohbetMesaji>().Any(m => m.Kanal == Kanal.Grup && m.Metin == "grupca")));

        Ekran("tikla AYRIL");
        Assert.True(OyunOrtami.Bekle(() => !Grupta() && o.Grup == null));
        // With only two members, one leaving ends the group and the other is told.
        Assert.Contains("Grup dağıldı.", iki.Sistem);

        // Inviting from chat makes this pilot the leader once the other accepts.
        Sohbet("/davet " + iki.Ad);
        Assert.True(OyunOrtami.Bekle(() => iki.Gelen.OfType<DavetMesaji>().Any(d => d.Gonderen == ad)));
        // The second pilot accepts without naming anyone; the pending invitation decides which
        // group.
        iki.Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Kabul });
        // Now this pilot is starred as leader.
        Assert.True(OyunOrtami.Gorunur("★ " + ad), K.Ekran());
        Sohbet("/ayril");
        Assert.True(OyunOrtami.Bekle(() => !Grupta() && o.Grup == null));
    }

    [Fact]
    public void KlanKurDavetTerfiCikarDagitVeKatil()
    {
        var o = IkiPilot("Kurucu", "Uye", out string ad, out var iki);
        string etiket = "K" + _sayac, etiket2 = "L" + _sayac;
        // Five hundred over the price, so exactly 500 must remain after founding; the second pilot
        // gets just the price.
        Sunucuda(s => { s.PilotBul(ad).Kredi = Sosyal.KlanBedeli + 500; iki.P.Kredi = Sosyal.KlanBedeli; });
        Klan Klani(Pilot p) => Sunucuda(s => p.Klan);

        Ekran("tus K");
        Assert.True(OyunOrtami.Gorunur("BİR KLANDA DEĞİLSİN"), K.Ekran());
        Ekran("tikla KLAN KUR");
        // Typed in lower case; the window shows the tag upper-cased.
        Ekran("yaz \"KLAN ETİKETİ\" " + etiket.ToLowerInvariant());
        Ekran("yaz \"KLAN ADI\" Deneme Filosu");
        Ekran("tikla KLANI KUR");
        Assert.True(OyunOrtami.Gorunur("[" + etiket + "]  Deneme Filosu"), K.Ekran());
        Assert.Contains("Rolün: Lider   ·   Üye: 1 / 50", K.Ekran());
        var ben = Sunucuda(s => s.PilotBul(ad));
        // Founding charged exactly KlanBedeli.
        Assert.Equal(500, Sunucuda(s => ben.Kredi));

        Ekran("yaz 2 " + iki.Ad);
        Ekran("tikla DAVET ET");
        // The invitation carries the clan tag in Ek.
        Assert.True(OyunOrtami.Bekle(() => iki.Gelen.OfType<DavetMesaji>().Any(d => d.DavetTuru == DavetTuru.Klan && d.Ek == etiket)));
        iki.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kabul });
        Assert.True(OyunOrtami.Gorunur("Üye: 2 / 50"), K.Ekran());
        // With another member the leader can leave instead of only dissolving.
        Assert.Contains("[KLANDAN AYRIL]", K.Ekran());

        Ekran("tikla SUBAY YAP");
        // The row's button flips to ÜYE YAP once the member is an officer.
        Assert.True(OyunOrtami.Gorunur("[ÜYE YAP]"), K.Ekran());
        Assert.Equal(KlanRolu.Subay, Sunucuda(s => iki.P.KlanRolu));
        Ekran("tikla ÇIKAR");
        // With the only other member removed, the leader is offered KLANI DAĞIT.
        Assert.True(OyunOrtami.Gorunur("[KLANI DAĞIT]"), K.Ekran());
        Assert.Null(Klani(iki.P));

        Ekran("tikla KLANI DAĞIT");
        Assert.True(OyunOrtami.Gorunur("BİR KLANDA DEĞİLSİN"), K.Ekran());
        Assert.Null(Klani(ben));
        // Dissolving removes the clan from the server's list.
        Assert.DoesNotContain(Sunucuda(s => s.Klanlar.ToList()), k => k.Etiket == etiket);

        // Another pilot's clan invitation, accepted at the prompt.
        iki.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kur, A = etiket2, B = "Oteki Filo" });
        iki.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Davet, A = ad });
        Assert.True(OyunOrtami.Gorunur(iki.Ad + " seni " + etiket2 + " klanına davet ediyor."), K.Ekran());
        Ekran("tikla KABUL ET");
        Assert.True(OyunOrtami.Gorunur("[" + etiket2 + "]  Oteki Filo"), K.Ekran());
        Assert.Contains("Rolün: Üye", K.Ekran());
        // A plain member is not offered invitations.
        Assert.DoesNotContain("[DAVET ET]", K.Ekran());
        Ekran("tikla KLANDAN AYRIL");
        Assert.True(OyunOrtami.Gorunur("BİR KLANDA DEĞİLSİN"), K.Ekran());
        Assert.Null(Klani(ben));
    }

    [Fact]
    public void EngelListesiAyarlardanVeKomutla()
    {
        var o = IkiPilot("Engelleyen", "Rahatsiz", out string ad, out var iki);
        bool Engelli() => Sunucuda(s => s.PilotBul(ad).Engellenenler.Contains(iki.Ad));
        Soyle(iki, "ilk satir");

        Ekran("tus Escape");
        Ekran("tikla ENGELLENENLER");
        Assert.True(OyunOrtami.Gorunur("Engellediğin pilot yok."), K.Ekran());
        Ekran("yaz 2 " + iki.Ad);
        Ekran("tikla ENGELLE");
        Assert.True(OyunOrtami.Gorunur("ENGELLENEN PİLOTLAR  ·  1 / 200"), K.Ekran());
        Assert.Matches(iki.Ad + @"\s+\[ENGELİ KALDIR\]", K.Ekran());
        Assert.Contains(iki.Ad + " engellendi; iletilerini ve davetlerini görmeyeceksin.", K.Ekran());
        Assert.True(Engelli());
        iki.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Genel, Metin = "ikinci satir" });
        Ekran("tus Escape");
        Assert.DoesNotContain("ilk satir", K.Ekran());
        Assert.DoesNotContain("ikinci satir", K.Ekran());

        Ekran("tus Escape");
        Ekran("tikla ENGELİ KALDIR");
        Assert.True(OyunOrtami.Gorunur("Engellediğin pilot yok."), K.Ekran());
        Assert.False(Engelli());
        Ekran("tus Escape");
        Assert.True(OyunOrtami.Gorunur("ilk satir"), K.Ekran());

        Sohbet("/engelle " + iki.Ad);
        Assert.True(OyunOrtami.Gorunur("• " + iki.Ad + " engellendi"), K.Ekran());
        Assert.True(Engelli());
        Sohbet("/engelkaldir " + iki.Ad);
        Assert.True(OyunOrtami.Gorunur("• " + iki.Ad + " engeli kaldırıldı."), K.Ekran());
        Assert.False(Engelli());
    }

    [Fact]
    public void SikayetIletidenVeKomutla()
    {
        var o = IkiPilot("Sikayetci", "Spamci", out string ad, out var iki);
        Soyle(iki, "ucuz kredi burada");

        UzunBas("ucuz kredi burada");
        string e = Ekran("tikla BU İLETİYİ ŞİKÂYET ET");
        Assert.Contains("Pilot:", e);
        Assert.Contains("[Genel] " + iki.Ad + ": ucuz kredi burada", e);
        Assert.Contains("Bir neden seç.", Ekran("tikla ŞİKÂYETİ GÖNDER"));
        Ekran("tikla SPAM");
        Ekran("yaz 2 surekli ayni ileti");
        Assert.Contains("18 / 300", K.Ekran());
        Ekran("tikla ŞİKÂYETİ GÖNDER");
        Assert.False(o.SikayetAcik);
        Assert.True(OyunOrtami.Gorunur("• " + iki.Ad + " hakkındaki şikâyetin alındı. Teşekkürler."), K.Ekran());
        string satir = Sunucuda(s => s.Sikayetler.Last());
        Assert.StartsWith("[şikâyet] " + ad + " → " + iki.Ad + " · Spam · surekli ayni ileti · ileti (", satir);
        Assert.EndsWith("): ucuz kredi burada", satir);

        // From chat: the same window without a quoted line; VAZGEÇ sends nothing.
        int sayi = Sunucuda(s => s.Sikayetler.Count);
        Sohbet("/sikayet " + iki.Ad);
        Assert.True(o.SikayetAcik);
        Assert.DoesNotContain("[Genel] " + iki.Ad + ": ucuz", K.Ekran().Split("ŞİKÂYET ET")[1]);
        Ekran("tikla VAZGEÇ");
        Assert.False(o.SikayetAcik);
        Assert.Equal(sayi, Sunucuda(s => s.Sikayetler.Count));
    }

    // ---------- the rules these jobs rest on ----------

    [Fact]
    public void KlanKurallari()
    {
        // Tags are 2 to 4 letters or digits, Turkish letters included, with no punctuation and no
        // null.
        Assert.False(Sosyal.KlanEtiketiGecerli("A"));
        Assert.True(Sosyal.KlanEtiketiGecerli("AB"));
        Assert.True(Sosyal.KlanEtiketiGecerli("ık9"));
        Assert.False(Sosyal.KlanEtiketiGecerli("ABCDE"));
        Assert.False(Sosyal.KlanEtiketiGecerli("A-B"));
        Assert.False(Sosyal.KlanEtiketiGecerli(null));
        // Names are 3 to 24 characters of letters, digits, spaces, - and _; the padded two-letter
        // name fails and 25 characters is one too many.
        Assert.False(Sosyal.KlanAdiGecerli("  ab  "));
        Assert.True(Sosyal.KlanAdiGecerli("a b"));
        Assert.True(Sosyal.KlanAdiGecerli("Kuzey-Yildizi_24 Filosu"));
        Assert.False(Sosyal.KlanAdiGecerli(new string('a', 25)));
        Assert.False(Sosyal.KlanAdiGecerli("a!b"));

        var a = new IkinciPilot(ortam.S, Ad("KlanA"), 1);
        var b = new IkinciPilot(ortam.S, Ad("KlanB"), 1);
        var c = new IkinciPilot(ortam.S, Ad("KlanC"), 1);
        string etiket = "i" + _sayac;
        void Kur(IkinciPilot p, string e, string ad) => p.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kur, A = e, B = ad });

        Kur(a, etiket, "Ilk Klan");
        // A new pilot's credit is below the price.
        Assert.Contains("Klan kurmak 250.000 kredi ister.", a.Sistem);
        Sunucuda(s => { a.P.Kredi = b.P.Kredi = Sosyal.KlanBedeli; });
        Kur(a, "x", "Ilk Klan");
        Assert.Contains("Klan etiketi 2-4 harf ya da rakam olmalı.", a.Sistem);
        Kur(a, etiket, "?");
        Assert.Contains("Klan adı 3-24 karakter olmalı: harf, rakam, boşluk, - ya da _.", a.Sistem);
        // Failed attempts leave no clan and charge nothing.
        Assert.Null(a.P.Klan);
        Assert.Equal(Sosyal.KlanBedeli, a.P.Kredi);
        Kur(a, etiket, "Ilk Klan");
        // Buyuk upper-cases the Turkish way, as the stored tag is.
        Assert.Equal(etiket.Buyuk(), a.P.Klan.Etiket);
        Assert.Equal(0, a.P.Kredi);
        // The tag is kept upper-cased the Turkish way; the same tag in any case is taken.
        Kur(b, etiket, "Baska Klan");
        Kur(b, etiket.Buyuk(), "Baska Klan");
        Assert.Null(b.P.Klan);
        // The lower-case and the upper-case attempt are each refused with the same message, so it
        // appears twice.
        Assert.Equal(2, b.Sistem.Count(m => m == "[" + etiket.Buyuk() + "] etiketi alınmış."));
        // "YY" plus the counter mod 100 stays within four characters: counter 153 gives "YY53".
        Kur(a, "YY" + _sayac % 100, "Ikinci Klan");
        Assert.Contains("Zaten bir klandasın.", a.Sistem);

        // Invitations: members cannot invite; the leader can, and can promote; only higher ranks remove.
        a.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Davet, A = b.Ad });
        b.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kabul });
        // b is still a plain member here, so its invitation is refused.
        b.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Davet, A = c.Ad });
        Assert.Contains("Yalnız lider ve subaylar davet eder.", b.Sistem);
        b.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Terfi, A = a.Ad });
        Assert.Contains("Yalnız lider rol verir.", b.Sistem);
        a.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Terfi, A = b.Ad });
        Assert.Equal(KlanRolu.Subay, b.P.KlanRolu);
        b.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Davet, A = c.Ad });
        c.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kabul });
        // After the officer's invitation is accepted the clan holds a, b and c.
        Assert.Equal(3, a.P.Klan.Uyeler.Count);
        c.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.At, A = b.Ad });
        // c, a plain member, may not remove b, an officer.
        Assert.Contains(b.Ad + " pilotunu çıkaramazsın.", c.Sistem);
        // A leaving leader hands the clan to the officer.
        a.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Ayril });
        Assert.Equal(KlanRolu.Lider, b.P.KlanRolu);
        Assert.Equal(2, b.P.Klan.Uyeler.Count);
        // b's latest clan state names it leader and lists b then c.
        var durum = b.Gelen.OfType<KlanDurumuMesaji>().Last();
        Assert.Equal(KlanRolu.Lider, durum.Rolum);
        Assert.Equal(new[] { b.Ad, c.Ad }, durum.Uyeler.Select(u => u.Ad));
    }

    [Fact]
    public void EngelVeSikayetKurallari()
    {
        var a = new IkinciPilot(ortam.S, Ad("EngelA"), 1);
        var b = new IkinciPilot(ortam.S, Ad("EngelB"), 1);
        var c = new IkinciPilot(ortam.S, Ad("EngelC"), 1);
        a.Gonder(new ArkadasIslemiMesaji { Islem = ArkadasIslemTuru.Ekle, Ad = b.Ad });
        b.Gonder(new ArkadasIslemiMesaji { Islem = ArkadasIslemTuru.Kabul, Ad = a.Ad });
        // The two pilots start as friends so the block can be shown to end that.
        Assert.True(a.P.Arkadaslar.ContainsKey(b.P.Id));

        a.Gonder(new EngelIslemiMesaji { Islem = EngelIslemTuru.Ekle, Ad = a.Ad });
        Assert.Equal("Kendini engelleyemezsin.", a.SonSonuc);
        a.Gonder(new EngelIslemiMesaji { Islem = EngelIslemTuru.Ekle, Ad = "Yok" + _sayac });
        Assert.Equal("Yok" + _sayac + " adında bir pilot yok.", a.SonSonuc);
        // A lower-cased name still finds the pilot, and the block list keeps the name as
        // registered.
        a.Gonder(new EngelIslemiMesaji { Islem = EngelIslemTuru.Ekle, Ad = b.Ad.ToLowerInvariant() });
        Assert.Equal(new[] { b.Ad }, a.Gelen.OfType<EngelDurumuMesaji>().Last().Adlar);
        a.Gonder(new EngelIslemiMesaji { Islem = EngelIslemTuru.Ekle, Ad = b.Ad });
        Assert.Equal(b.Ad + " zaten engelli.", a.SonSonuc);
        // Blocking ends the friendship on both sides.
        Assert.False(a.P.Arkadaslar.ContainsKey(b.P.Id));
        Assert.False(b.P.Arkadaslar.ContainsKey(a.P.Id));
        // b's latest friend list arrives empty.
        Assert.Empty(b.Gelen.OfType<ArkadasDurumuMesaji>().Last().Satirlar);

        // The blocked pilot's chat, whispers and invitations no longer reach; the other way still does.
        a.Gelen.Clear(); c.Gelen.Clear(); b.Gelen.Clear();
        b.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Genel, Metin = "genel" });
        b.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Ozel, Hedef = a.Ad, Metin = "ozel" });
        Assert.DoesNotContain(a.Gelen.OfType<SohbetMesaji>(), m => m.Gonderen == b.Ad);
        Assert.Contains(c.Gelen.OfType<SohbetMesaji>(), m => m.Gonderen == b.Ad && m.Metin == "genel");
        // b gets its own whisper back even though a never receives it.
        Assert.Contains(b.Gelen.OfType<SohbetMesaji>(), m => m.Gonderen == b.Ad && m.Metin == "ozel");
        a.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Genel, Metin = "duyuyor musun" });
        // The block is one-way: a's general line still reaches b.
        Assert.Contains(b.Gelen.OfType<SohbetMesaji>(), m => m.Gonderen == a.Ad);
        b.Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Davet, Ad = a.Ad });
        b.Gonder(new ArkadasIslemiMesaji { Islem = ArkadasIslemTuru.Ekle, Ad = a.Ad });
        Assert.Empty(a.Gelen.OfType<DavetMesaji>());
        Assert.Contains(a.Ad + " davetini almıyor.", b.Sistem);
        // Group invitations and friend requests from b are refused with a line to b and never
        // reach a.
        Assert.Contains(a.Ad + " istek almıyor.", b.Sistem);
        a.Gonder(new EngelIslemiMesaji { Islem = EngelIslemTuru.Kaldir, Ad = c.Ad });
        Assert.Equal(c.Ad + " engelli değil.", a.SonSonuc);

        // Reports: a reason from the list, a pilot other than oneself, the description cut to 300.
        Assert.False(Sosyal.SikayetNedeniGecerli(SikayetNedeni.Yok));
        Assert.True(Sosyal.SikayetNedeniGecerli(SikayetNedeni.Kufur));
        Assert.True(Sosyal.SikayetNedeniGecerli(SikayetNedeni.Diger));
        // A value past the defined reasons is refused.
        Assert.False(Sosyal.SikayetNedeniGecerli((SikayetNedeni)6));
        int sayi = Sunucuda(s => s.Sikayetler.Count);
        a.Gonder(new SikayetMesaji { Ad = a.Ad, Neden = SikayetNedeni.Spam });
        Assert.Equal("Şikâyet edilecek pilot bulunamadı.", a.SonSonuc);
        a.Gonder(new SikayetMesaji { Ad = b.Ad, Neden = SikayetNedeni.Yok });
        Assert.Equal("Bir şikâyet nedeni seç.", a.SonSonuc);
        // Neither refused report was recorded.
        Assert.Equal(sayi, Sunucuda(s => s.Sikayetler.Count));
        a.Gonder(new SikayetMesaji { Ad = b.Ad, Neden = SikayetNedeni.Hile, Aciklama = new string('x', 400) });
        // 400 characters are cut to 300, and with no quoted message the line ends after the
        // description.
        Assert.Equal("[şikâyet] " + a.Ad + " → " + b.Ad + " · Hile / bot · " + new string('x', 300), Sunucuda(s => s.Sikayetler.Last()));
    }

    [Fact]
    public void GrupVeArkadasKurallari()
    {
        // Seven pilots on side 2 and one on side 3.
        var p = Enumerable.Range(0, 7).Select(i => new IkinciPilot(ortam.S, Ad("Grup"), 2)).ToArray();
        var yabanci = new IkinciPilot(ortam.S, Ad("Yabanci"), 3);
        void Davet(int kim, string ad) => p[kim].Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Davet, Ad = ad });
        void Kabul(int kim) => p[kim].Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Kabul });

        Davet(0, yabanci.Ad);
        Assert.Contains("Grup yalnız aynı taraftan pilotlarla kurulur.", p[0].Sistem);
        Assert.Empty(yabanci.Gelen.OfType<DavetMesaji>());
        Davet(0, p[0].Ad);
        Assert.Contains("Kendini davet edemezsin.", p[0].Sistem);
        // Five acceptances bring the group to its limit of 6.
        for (int i = 1; i < 6; i++) { Davet(0, p[i].Ad); Kabul(i); }
        Assert.Equal(6, p[0].P.Grup.Uyeler.Count);
        Davet(0, p[6].Ad);
        Assert.Contains("Grup dolu (6).", p[0].Sistem);
        Davet(1, p[6].Ad);
        Assert.Contains("Yalnız grup lideri davet eder.", p[1].Sistem);
        p[1].Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.At, Ad = p[2].Ad });
        Assert.Contains("Yalnız grup lideri çıkarır.", p[1].Sistem);
        // Everyone sees the members, the leader first.
        var durum = p[5].Gelen.OfType<GrupDurumuMesaji>().Last();
        // Every member gets the same list: leader first, then members in joining order.
        Assert.Equal(p.Take(6).Select(x => x.Ad), durum.Uyeler.Select(u => u.Ad));
        Assert.True(durum.Uyeler[0].Lider);
        // The leader leaving hands the group on; the last two leaving ends it.
        p[0].Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Ayril });
        Assert.Null(p[0].P.Grup);
        // The next member in order, p[1], becomes leader.
        Assert.True(p[5].Gelen.OfType<GrupDurumuMesaji>().Last().Uyeler[0].Lider);
        Assert.Equal(p[1].Ad, p[5].Gelen.OfType<GrupDurumuMesaji>().Last().Uyeler[0].Ad);
        // Once p[1] to p[4] have left, p[5] is alone and the group ends.
        for (int i = 1; i < 5; i++) p[i].Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Ayril });
        Assert.Null(p[5].P.Grup);
        Assert.Contains("Grup dağıldı.", p[5].Sistem);
        Assert.Empty(p[5].Gelen.OfType<GrupDurumuMesaji>().Last().Uyeler);
        // An invitation from a group that broke up meanwhile.
        Davet(5, p[6].Ad);
        // p[5] leaves the group its invitation created, before p[6] accepts.
        p[5].Gonder(new GrupIslemiMesaji { Islem = GrupIslemTuru.Ayril });
        Kabul(6);
        Assert.Contains("O grup dağılmış.", p[6].Sistem);
        Assert.Null(p[6].P.Grup);

        // Friends: two requests to each other make a friendship; lists put incoming first.
        void Arkadas(int kim, ArkadasIslemTuru i, string ad) => p[kim].Gonder(new ArkadasIslemiMesaji { Islem = i, Ad = ad });
        Arkadas(0, ArkadasIslemTuru.Ekle, p[0].Ad);
        Assert.Contains("Kendini ekleyemezsin.", p[0].Sistem);
        Arkadas(0, ArkadasIslemTuru.Ekle, p[1].Ad);
        Arkadas(0, ArkadasIslemTuru.Ekle, p[1].Ad);
        // A second request to the same pilot is refused.
        Assert.Contains(p[1].Ad + " pilotuna istek gönderilmiş.", p[0].Sistem);
        // A request back to someone who already asked makes both sides friends.
        Arkadas(1, ArkadasIslemTuru.Ekle, p[0].Ad);
        Assert.Equal(ArkadasDurum.Arkadas, p[0].P.Arkadaslar[p[1].P.Id]);
        Assert.Equal(ArkadasDurum.Arkadas, p[1].P.Arkadaslar[p[0].P.Id]);
        Arkadas(2, ArkadasIslemTuru.Kabul, p[0].Ad);
        // Accepting needs a pending request from that pilot.
        Assert.Contains(p[0].Ad + " pilotundan bekleyen istek yok.", p[2].Sistem);
        Arkadas(2, ArkadasIslemTuru.Ekle, p[0].Ad);
        Arkadas(0, ArkadasIslemTuru.Ekle, p[3].Ad);
        var liste = p[0].Gelen.OfType<ArkadasDurumuMesaji>().Last().Satirlar;
        // Incoming first, then friends, then outgoing, whatever order they were made in.
        Assert.Equal(new[] { ArkadasDurum.Gelen, ArkadasDurum.Arkadas, ArkadasDurum.Giden }, liste.Select(x => x.Durum));
        Assert.Equal(new[] { p[2].Ad, p[1].Ad, p[3].Ad }, liste.Select(x => x.Ad));
        Arkadas(0, ArkadasIslemTuru.Reddet, p[2].Ad);
        // Declining removes the request from the asker's side too.
        Assert.False(p[2].P.Arkadaslar.ContainsKey(p[0].P.Id));
    }

    [Fact]
    public void GorevSeferBasarimVeTakvimKurallari()
    {
        var a = new IkinciPilot(ortam.S, Ad("Kural"), 1);
        void Islem(HangarIslemTuru t, long x = 0) => a.Gonder(new HangarIslemiMesaji { Islem = t, A = x });
        var h = a.P.Hangar;

        // An index equal to the count is one past the last quest.
        Islem(HangarIslemTuru.GorevOdulu, h.Gorevler.Count);
        Assert.Equal("Böyle bir görev yok.", a.SonSonuc);
        Islem(HangarIslemTuru.GorevOdulu, 0);
        Assert.Equal("Görev sürüyor: 0 / " + h.Gorevler[0].Gereken + ".", a.SonSonuc);
        Sunucuda(s => { h.Gorevler[0].Ilerleme = h.Gorevler[0].Gereken; });
        Islem(HangarIslemTuru.GorevOdulu, 0);
        // The first claim has gone through; credit and points are read so the repeat can be shown
        // to pay nothing.
        long kredi = a.P.Kredi, puan = a.P.SezonPuani;
        Islem(HangarIslemTuru.GorevOdulu, 0);
        Assert.Equal("Bu görevin ödülünü aldın.", a.SonSonuc);
        Assert.Equal((kredi, puan), (a.P.Kredi, a.P.SezonPuani));
        // The quest-finished counter counts the single paid claim.
        Assert.Equal(1, h.Sayaclar[(int)Sayac.GorevBitir]);

        // The campaign: only the step's own target counts, up to what it needs; the reward once per step.
        var adim = Sefer.Adimlar[0];
        // An NPC type other than the step's target.
        var baska = NpcTuru.Bul(adim.Hedef + 1);
        Sunucuda(s => s.Ilerleme.NpcDusuruldu(a.P, baska, a.P.Harita));
        Assert.Equal(0, h.SeferIlerleme);
        Islem(HangarIslemTuru.SeferOdulu);
        Assert.Equal("Bu adım sürüyor: " + Sefer.Hedef(adim, 1) + ".", a.SonSonuc);
        // Three kills beyond what is needed still leave progress at the required count.
        Sunucuda(s => { for (int i = 0; i < adim.Gereken + 3; i++) s.Ilerleme.NpcDusuruldu(a.P, NpcTuru.Bul(adim.Hedef), a.P.Harita); });
        Assert.Equal(adim.Gereken, h.SeferIlerleme);
        Islem(HangarIslemTuru.SeferOdulu);
        Assert.Equal(1, h.SeferAdim);
        Assert.Equal(0, h.SeferIlerleme);
        // A sector step is done on entering the sector, and the pilot is told.
        int sektorAdimi = Array.FindIndex(Sefer.Adimlar, x => x.Tur == SeferTuru.Sektor);
        Sunucuda(s =>
        {
            h.SeferAdim = sektorAdimi;
            // The first map number from 1 to 200 that fits the sector step for side 1; the pilot
            // enters it at 1000, 1000.
            var hedef = s.Dunya.HaritaAl(Enumerable.Range(1, 200).First(n => Sefer.SektorUyar(n, 1, Sefer.Adimlar[sektorAdimi].Hedef)));
            s.Dunya.HaritayaGir(a.P, hedef, 1000, 1000);
        });
        // The hangar arrives as JSON inside the state message and is parsed back with JsonUtility.
        var son = JsonUtility.FromJson<Hangar>(a.Gelen.OfType<HangarDurumuMesaji>().Last().Json);
        Assert.Equal((sektorAdimi, 1), (son.SeferAdim, son.SeferIlerleme));
        // A step index past the last step means the campaign is over.
        Sunucuda(s => { h.SeferAdim = Sefer.Adimlar.Length; });
        Islem(HangarIslemTuru.SeferOdulu);
        Assert.Equal("Sefer tamamlandı.", a.SonSonuc);

        // An achievement pays once, when its counter first reaches the goal.
        var ilk = Basarimlar.Hepsi.First(b => b.Sayac == Sayac.NpcDusur);
        long kristal = h.Kristal;
        // The counter is set to the goal and counted once more.
        Sunucuda(s => { s.Ilerleme.Ayarla(a.P, Sayac.NpcDusur, ilk.Hedef); s.Ilerleme.Say(a.P, Sayac.NpcDusur); });
        // The achievement opens and pays its crystals once, not again for the extra count.
        Assert.Contains(ilk.No, h.AcilanBasarimlar);
        Assert.Equal(kristal + ilk.Kristal, h.Kristal);

        // New quests at midnight Turkish time (21:00 UTC); seasons of 56 days from Sezon.Baslangic.
        var once = new DateTime(2026, 12, 1, 20, 59, 59, DateTimeKind.Utc);
        // One second before the daily rollover, one second remains and the day number goes up by
        // one.
        Assert.Equal(TimeSpan.FromSeconds(1), Gorevler.YenilenmeyeKalan(once));
        Assert.Equal(Gorevler.Gun(once) + 1, Gorevler.Gun(once.AddSeconds(1)));
        // A time before the first season's start still belongs to season 1.
        Assert.Equal(1, Sezon.No(Sezon.Baslangic.AddDays(-3)));
        Assert.Equal(1, Sezon.No(Sezon.Bitis(1).AddSeconds(-1)));
        Assert.Equal(2, Sezon.No(Sezon.Bitis(1)));
        // Each season lasts GunSayisi days, so season 2 ends two seasons after the start.
        Assert.Equal(Sezon.Baslangic.AddDays(2 * Sezon.GunSayisi), Sezon.Bitis(2));
    }

    [Fact]
    public void SiralamaKurallari()
    {
        var a = new IkinciPilot(ortam.S, Ad("SiraA"), 4);
        var b = new IkinciPilot(ortam.S, Ad("SiraB"), 4);
        var c = new IkinciPilot(ortam.S, Ad("SiraC"), 4);
        int sezon = Sezon.No(DateTime.UtcNow);
        SiralamaMesaji Iste(IkinciPilot p, SiralamaTuru t)
        {
            p.Gonder(new SiralamaIstegiMesaji { SiralamaTuru = t });
            return p.Gelen.OfType<SiralamaMesaji>().Last();
        }
        Sunucuda(s =>
        {
            // Adding 10 and 20 to the sum of all current points lifts a and b above the rest, with
            // b first.
            long toplam = s.Pilotlar.Values.Sum(x => x.SezonPuani);
            a.P.SezonPuani = toplam + 10; b.P.SezonPuani = toplam + 20;
            // Points of an earlier season count for nothing.
            c.P.SezonPuani = toplam + 30; c.P.SezonNo = sezon - 1;
            a.P.Kredi = Sosyal.KlanBedeli;
        });
        var m = Iste(a, SiralamaTuru.Pilot);
        Assert.Equal(sezon, m.SezonNo);
        Assert.Equal(2, m.BenimSiram);
        Assert.Equal(new[] { b.Ad, a.Ad }, m.Satirlar.Take(2).Select(x => x.Ad));
        // c's row counts its old-season points as 0.
        Assert.Equal(0, Iste(c, SiralamaTuru.Pilot).Satirlar.Single(x => x.Ad == c.Ad).Puan);

        // A pilot with no clan has rank 0 in the clan ranking.
        Assert.Equal(0, Iste(a, SiralamaTuru.Klan).BenimSiram);
        a.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kur, A = "R" + _sayac, B = "Sira Filo" });
        a.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Davet, A = b.Ad });
        b.Gonder(new KlanIslemiMesaji { Islem = KlanIslemTuru.Kabul });
        m = Iste(b, SiralamaTuru.Klan);
        Assert.Equal(1, m.BenimSiram);
        // A clan scores the sum of its members' season points.
        Assert.Equal(("R" + _sayac, a.P.SezonPuani + b.P.SezonPuani), (m.Satirlar[0].Ad, m.Satirlar[0].Puan));

        m = Iste(a, SiralamaTuru.Taraf);
        // One row per side; side 4 leads on a and b's points.
        Assert.Equal(Taraflar.Sayi, m.Satirlar.Count);
        Assert.Equal(1, m.BenimSiram);
        Assert.Equal(Taraflar.Ad(4), m.Satirlar[0].Ad);
    }
}
