// Stand-in for the Miteria game server (the real one is not part of this project).
// Settings: each one from a command-line option, else from an environment variable, else its default.
using System;
using System.Collections.Generic;
using System.IO;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class SunucuAyarlari
{
    /// <summary>--port / MITERIA_PORT. 0 = any free port (the real one is reported after start).</summary>
    public int Port = Protokol.VarsayilanPort;
    /// <summary>--kapanis-bildir / MITERIA_KAPANIS_BILDIR=1: send SunucuKapaniyor to everyone before stopping.</summary>
    public bool KapanisBildir;
    /// <summary>--yeniden-dene-ms / MITERIA_YENIDEN_DENE_MS: the wait the shutdown notice tells clients.</summary>
    public int YenidenDeneMs = 5000;
    /// <summary>--guncelleme / MITERIA_GUNCELLEME: folder with surum.json and the packages it names; none = 404.</summary>
    public string GuncellemeKlasoru;
    /// <summary>--kuponlar / MITERIA_KUPONLAR: "KOD=kredi:10000,kristal:50;KOD2=..." or a file holding such lines.</summary>
    public string Kuponlar = "";
    /// <summary>--odeme-adresi / MITERIA_ODEME_ADRESI: the https address orders point to.</summary>
    public string OdemeAdresi = "https://odeme.miteria.example/siparis";
    /// <summary>--tik-ms / MITERIA_TIK_MS: the world tick; 0 = no timer (a test calls Oyun.Tik itself).</summary>
    public int TikMs = 100;
    /// <summary>--tohum / MITERIA_TOHUM: seed of the world's random numbers.</summary>
    public int Tohum = 1;
    /// <summary>--sessiz / MITERIA_SESSIZ=1: print nothing.</summary>
    public bool Sessiz;

    /// <summary>The clock (Unix ms). A test may replace it.</summary>
    public Func<long> Saat = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    /// <summary>Where log lines go; null prints to the console unless Sessiz.</summary>
    public Action<string> Gunluk;

    public static SunucuAyarlari Oku(string[] args)
    {
        var a = new SunucuAyarlari();
        string Deger(string secenek, string ortam)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == secenek) return i + 1 < args.Length ? args[i + 1] : "1";
                if (args[i].StartsWith(secenek + "=")) return args[i].Substring(secenek.Length + 1);
            }
            return Environment.GetEnvironmentVariable(ortam);
        }
        bool Evet(string v) => v != null && (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase) || v.Equals("evet", StringComparison.OrdinalIgnoreCase));
        if (int.TryParse(Deger("--port", "MITERIA_PORT"), out int p)) a.Port = p;
        a.KapanisBildir = Evet(Deger("--kapanis-bildir", "MITERIA_KAPANIS_BILDIR"));
        if (int.TryParse(Deger("--yeniden-dene-ms", "MITERIA_YENIDEN_DENE_MS"), out int y)) a.YenidenDeneMs = y;
        a.GuncellemeKlasoru = Deger("--guncelleme", "MITERIA_GUNCELLEME");
        a.Kuponlar = Deger("--kuponlar", "MITERIA_KUPONLAR") ?? "";
        a.OdemeAdresi = Deger("--odeme-adresi", "MITERIA_ODEME_ADRESI") ?? a.OdemeAdresi;
        if (int.TryParse(Deger("--tik-ms", "MITERIA_TIK_MS"), out int t)) a.TikMs = t;
        if (int.TryParse(Deger("--tohum", "MITERIA_TOHUM"), out int s)) a.Tohum = s;
        a.Sessiz = Evet(Deger("--sessiz", "MITERIA_SESSIZ"));
        return a;
    }

    /// <summary>Coupon table: code (upper case) → list of (kind, amount). A file path is read as lines.</summary>
    public Dictionary<string, List<(string Tur, long Miktar)>> KuponTablosu()
    {
        var r = new Dictionary<string, List<(string, long)>>(StringComparer.OrdinalIgnoreCase);
        string metin = Kuponlar ?? "";
        if (metin.Length > 0 && metin.IndexOf('=') < 0 && File.Exists(metin)) metin = File.ReadAllText(metin);
        foreach (var satir in metin.Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int e = satir.IndexOf('=');
            if (e <= 0) continue;
            var l = new List<(string, long)>();
            foreach (var parca in satir.Substring(e + 1).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = parca.Split(':');
                if (kv.Length == 2 && long.TryParse(kv[1].Trim(), out long m)) l.Add((kv[0].Trim().ToLowerInvariant(), m));
            }
            r[satir.Substring(0, e).Trim()] = l;
        }
        return r;
    }
}
