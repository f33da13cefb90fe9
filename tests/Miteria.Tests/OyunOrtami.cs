using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Miteria.Oynatici;
using Miteria.Oyun;
using Miteria.Sunucu;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Miteria.Tests;

/// <summary>Starts the game as the host does: fresh engine state, the given command line, its own PlayerPrefs file.</summary>
public static class OyunOrtami
{
    public static readonly Konsol Konsol = new Konsol();
    static int _sayac;

    public static OyunYoneticisi Baslat(params string[] arg)
    {
        EngineHost.Reset();
        typeof(Komut).GetField("_arg", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, new[] { "oyun", "-dil", "tr" }.Concat(arg).ToArray());
        Environment.SetEnvironmentVariable("MITERIA_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "miteria-test-" + Guid.NewGuid().ToString("N") + ".json"));
        // The game keeps these in statics that outlive the engine's reset: another test's key or
        // shortcut rebinding, or a menu closing time on the previous clock, must not leak in.
        Tuslar.Sifirla();
        Kisayollar.Sifirla();
        AcilirMenu.KapanisZamani = -10f;
        EngineHost.RunStartup(typeof(OyunYoneticisi).Assembly);
        Konsol.Ilerlet(0.3f);
        return OyunYoneticisi.O;
    }

    /// <summary>Registers a new pilot through the command line (-ad -parola -kayit) and waits until it is in game.</summary>
    public static OyunYoneticisi Gir(SunucuUygulamasi s, string ad = null, params string[] ek)
    {
        ad ??= "Pilot" + ++_sayac;
        var o = Baslat(new[] { "-sunucu", s.Adres, "-ad", ad, "-parola", "gizli123", "-kayit" }.Concat(ek).ToArray());
        Assert.True(Bekle(() => o.Ekran == Ekran.Oyunda && o.Bilgi != null), "oyuna girilemedi: " + o.Hata);
        return o;
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    public static bool Bekle(Func<bool> kosul, float saniye = 10f)
    {
        for (float t = 0; t < saniye; t += 0.1f)
        {
            if (kosul()) return true;
            Konsol.Ilerlet(0.1f);
        }
        return kosul();
    }

    /// <summary>Runs frames until the screen shows the text.</summary>
    public static bool Gorunur(string metin, float saniye = 5f) => Bekle(() => Konsol.Ekran().Contains(metin), saniye);

    /// <summary>Runs frames until the screen shows the text; fails with the screen.</summary>
    public static void Gor(string metin, float saniye = 5f) => Assert.True(Gorunur(metin, saniye), "ekranda yok: " + metin + "\n" + Konsol.Ekran());

    /// <summary>Total experience at the start of a level.</summary>
    public static long SeviyeDeneyimi(int seviye) => Enumerable.Range(1, seviye - 1).Sum(Miteria.Ortak.SeviyeEgrisi.Gerekli);

    public static T Sunucuda<T>(SunucuUygulamasi s, Func<Miteria.Sunucu.Oyun, T> f) { lock (s.Oyun.Kilit) return f(s.Oyun); }
}

/// <summary>One server stand-in in this process for every test of the game.</summary>
public sealed class SunucuOrtami : IAsyncLifetime
{
    public SunucuUygulamasi S { get; private set; }

    public async Task InitializeAsync()
    {
        S = new SunucuUygulamasi(new SunucuAyarlari { Port = 0, Sessiz = true, Kuponlar = "HOSGELDIN=kredi:10000" });
        await S.BaslatAsync();
    }

    public async Task DisposeAsync()
    {
        EngineHost.Reset();
        await S.DurdurAsync();
    }
}

[CollectionDefinition("Oyun")]
public class OyunKoleksiyonu : ICollectionFixture<SunucuOrtami> { }
