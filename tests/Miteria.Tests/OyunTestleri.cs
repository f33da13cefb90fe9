/*
 * Checks the game client from outside through the shared console that OyunOrtami drives. One test
 * starts it against a loopback address on port 1 and reads the login screen; one signs a pilot
 * into the shared server and follows the HUD text and an ability press to both server and client;
 * one puts overlong labels on the screen layer and checks how the text fitter shrinks, marks and
 * later restores them.
 */
using System.Linq;
using Miteria.Ortak;
using Miteria.Oyun;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Miteria.Tests;

[Collection("Oyun")]
public class BaslangicTestleri
{
    [Fact]
    public void OyunKendiniBaslatirVeGirisEkraniniKurar()
    {
        var o = OyunOrtami.Baslat("-sunucu", "ws://127.0.0.1:1/oyun");
        Assert.NotNull(o);
        Assert.Equal(Ekran.Giris, o.Ekran);
        string ekran = OyunOrtami.Konsol.Ekran();
        Assert.Contains("PİLOT ADI", ekran);
        Assert.Contains("[GİRİŞ YAP]", ekran);
    }
}

[Collection("Oyun")]
public class HudTestleri(SunucuOrtami ortam)
{
    [Fact]
    public void HudPilotunDurumunuGosterirVeYetenekDugmesiGonderir()
    {
        // The extra "-taraf 1" goes after "-kayit" in the command line, so this pilot registers on
        // side 1.
        var o = OyunOrtami.Gir(ortam.S, "HudPilotu", "-taraf", "1");
        Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Konsol.Ekran().Contains("GÖVDE 4.000 / 4.000")));
        Assert.Contains("SEVİYE 1", OyunOrtami.Konsol.Ekran());
        Assert.Contains("[İTKİ]", OyunOrtami.Konsol.Calistir("tikla İTKİ"));
        // The press must reach the server first: the pilot's ready time for İtki turns positive
        // there, read under the game lock, and only then is the client's own copy checked.
        Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s => s.PilotBul("HudPilotu").YetenekHazirMs[(int)Yetenek.Itki] > 0)));
        Assert.True(OyunOrtami.Bekle(() => o.YetenekHazirMs[(int)Yetenek.Itki] > 0));
    }
}

/// <summary>The text fitter that the interface runs over its layers.</summary>
[Collection("Oyun")]
public class MetinSigdiriciTestleri
{
    static Label Uzun(VisualElement katman, params string[] siniflar)
    {
        var l = new Label("ÇOK UZUN BİR SEKTÖR ADI");
        foreach (var s in siniflar) l.AddToClassList(s);
        l.style.position = Position.Absolute;
        // Width 40 with no wrapping cannot hold this text at 12 px, so the fitter is forced to act
        // on every label built here.
        l.style.width = 40; l.style.height = 20; l.style.fontSize = 12; l.style.whiteSpace = WhiteSpace.NoWrap;
        katman.Add(l);
        return l;
    }

    [Fact]
    public void HaricTutulaniKucultmezKaydiBirakilaniGeriAlir()
    {
        var katman = OyunOrtami.Baslat("-sunucu", "ws://127.0.0.1:1/oyun").Arayuz.EkranKatmani;
        var haric = Uzun(katman, MetinAlani.Haric);
        var sade = Uzun(katman);
        OyunOrtami.Konsol.Ilerlet(0.5f);
        Assert.Equal((12f, false), (haric.style.fontSize.value.value, haric.ClassListContains(MetinSigdirici.Kesik)));
        // The plain label is fitted down to 11 px and tagged Kesik, while the one with
        // MetinAlani.Haric stays at 12 px untagged.
        Assert.Equal((11f, true), (sade.style.fontSize.value.value, sade.ClassListContains(MetinSigdirici.Kesik)));

        // Detached, its record is dropped within 300 frames and what the fitter applied is undone.
        sade.RemoveFromHierarchy();
        // 300 frames of 1/30 s advance the engine by ten seconds of game time.
        for (int i = 0; i < 300; i++) EngineHost.Frame(1f / 30f);
        Assert.Equal((12f, false), (sade.style.fontSize.value.value, sade.ClassListContains(MetinSigdirici.Kesik)));
    }
}
