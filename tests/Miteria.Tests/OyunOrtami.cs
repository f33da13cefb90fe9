using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Miteria.Oynatici;
using Miteria.Oyun;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Miteria.Tests;

/// <summary>Starts the game as the host does: fresh engine state, the given command line, its own PlayerPrefs file.</summary>
public static class OyunOrtami
{
    public static readonly Konsol Konsol = new Konsol();

    public static OyunYoneticisi Baslat(params string[] arg)
    {
        EngineHost.Reset();
        typeof(Komut).GetField("_arg", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, new[] { "oyun", "-dil", "tr" }.Concat(arg).ToArray());
        Environment.SetEnvironmentVariable("MITERIA_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "miteria-test-" + Guid.NewGuid().ToString("N") + ".json"));
        EngineHost.RunStartup(typeof(OyunYoneticisi).Assembly);
        Konsol.Ilerlet(0.3f);
        return OyunYoneticisi.O;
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
}
