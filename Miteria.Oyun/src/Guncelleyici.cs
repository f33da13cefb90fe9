/*
 * Downloads, verifies, unpacks and installs an update package for the running Windows or Linux
 * build. Baslat starts the Calis coroutine on a host MonoBehaviour, which steps through the Durum
 * states and publishes D, Ilerleme and HataMetni as static properties that other code can poll.
 * Hashing and extraction run as thread-pool tasks while the coroutine yields each frame, and any
 * failure ends in Hata. The last step writes a platform script that waits for this process to
 * exit, copies the unpacked files over the install folder and relaunches the game; the game then
 * quits.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Miteria.Ortak;

namespace Miteria.Oyun;

/// Öz güncelleme. Paket sunucudan indirilir, SHA-256 ile doğrulanır ve geçici klasöre açılır; oyun
/// kapanınca bir betik yeni dosyaları kurulum klasörüne kopyalar ve oyunu yeniden başlatır.
public sealed class Guncelleyici
{
    /// <summary>
    /// Hata can be reached from any step, and Yeniden is set just before quitting.
    /// </summary>
    public enum Durum { Bos, Indiriliyor, Dogrulaniyor, Aciliyor, Yeniden, Hata }
    public static Durum D { get; private set; }
    public static float Ilerleme { get; private set; }
    public static string HataMetni { get; private set; }
    /// <summary>
    /// The value comes from Komut.Deger for -surumadresi, with a default. Trailing slashes are
    /// trimmed so that appending "/" and the file name gives exactly one separator.
    /// </summary>
    public static string Adres => Komut.Deger("-surumadresi", "https://miteria.example").TrimEnd('/');

    static bool Windows => Application.platform == RuntimePlatform.WindowsPlayer;
    static bool Linux => Application.platform == RuntimePlatform.LinuxPlayer;
    /// Exe'nin yanı; Unity'de proje kökü.
    public static string KurulumDizini
        => Path.GetDirectoryName(Application.dataPath);
    /// Yalnız Windows/Linux oyununda ve kurulum klasörü yazılabilirse.
    public static bool Destekli
    {
        get
        {
            if (Application.isEditor || !Windows && !Linux) return false;
            try
            {
                // Writability is tested by writing and deleting a small file; any exception means
                // updating is not supported.
                string deneme = Path.Combine(KurulumDizini, ".zg-yazma-denemesi");
                File.WriteAllText(deneme, "1");
                File.Delete(deneme);
                return true;
            }
            catch { return false; }
        }
    }

    public static void Baslat(MonoBehaviour sahip, Bilgi b)
    {
        // A new run may start only from Bos or Hata, so calls made during a run or after Yeniden
        // are ignored.
        if (D is not Durum.Bos and not Durum.Hata) return;
        sahip.StartCoroutine(Calis(b));
    }
    static void Hata(string m, string ayrinti = null)
    { HataMetni = m; D = Durum.Hata;
      UnityEngine.Debug.LogWarning("[Miteria] güncelleme: " + m + (ayrinti != null ? " ← " + ayrinti : "")); }

    static IEnumerator Calis(Bilgi b)
    {
        HataMetni = null;
        // Any platform other than Windows uses the linux fields; Calis does not check the platform
        // again.
        string ad = Windows ? b.windows : b.linux;
        string ozet = Windows ? b.windowsSha256 : b.linuxSha256;
        if (string.IsNullOrEmpty(ad) || string.IsNullOrEmpty(ozet)) { Hata("Bu sistem için paket bilgisi yok."); yield break; }
        string gecici = Path.Combine(Application.temporaryCachePath, "guncelleme-" + b.surum);
        string paket = Path.Combine(Application.temporaryCachePath, ad);
        // A per-version temp folder and any earlier package file are removed first, so files from
        // a previous attempt cannot mix in.
        try { if (Directory.Exists(gecici)) Directory.Delete(gecici, true); Directory.CreateDirectory(gecici);
              if (File.Exists(paket)) File.Delete(paket); }
        catch (Exception e) { Hata("Geçici klasör hazırlanamadı.", e.Message); yield break; }
        // İndirme
        D = Durum.Indiriliyor; Ilerleme = 0;
        using (var istek = new UnityWebRequest(Adres + "/" + Uri.EscapeDataString(ad), "GET"))
        {
            istek.downloadHandler = new DownloadHandlerFile(paket) { removeFileOnAbort = true };
            var islem = istek.SendWebRequest();
            // Progress is copied into Ilerleme once per frame until the request finishes.
            while (!islem.isDone) { Ilerleme = istek.downloadProgress; yield return null; }
            if (istek.result != UnityWebRequest.Result.Success)
            { Hata("Güncelleme indirilemedi. İnternet bağlantını denetle.", istek.error); yield break; }
        }
        // Doğrulama
        D = Durum.Dogrulaniyor; Ilerleme = 1;
        var dogrula = Task.Run(() => Sha256(paket));
        while (!dogrula.IsCompleted) yield return null;
        // IsFaulted is checked first, so Result is read only from a task that succeeded. The
        // comparison ignores case because Sha256 returns lowercase hex.
        if (dogrula.IsFaulted || !String.Equals(dogrula.Result, ozet, StringComparison.OrdinalIgnoreCase))
        { Hata("İndirilen paket doğrulanamadı (SHA-256 uyuşmuyor)."); yield break; }
        // Açma
        D = Durum.Aciliyor;
        var ac = Task.Run(() => Ac(paket, gecici));
        while (!ac.IsCompleted) yield return null;
        string yeni = Path.Combine(gecici, "Miteria");
        // The package must hold a top-level Miteria folder with the platform executable; anything
        // else counts as a failed unpack.
        if (ac.IsFaulted || !Directory.Exists(yeni) || !File.Exists(Path.Combine(yeni, Windows ? "Miteria.exe" : "Miteria.x86_64")))
        { Hata("Paket açılamadı.", ac.Exception?.InnerException?.Message); yield break; }
        // Kurulum: oyun kapandıktan sonra betik dosyaları kopyalar ve oyunu yeniden açar.
        try { BetikBaslat(yeni); }
        catch (Exception e) { Hata("Kurulum başlatılamadı.", e.Message); yield break; }
        D = Durum.Yeniden;
        // Waits 0.8 s of real time, unaffected by Time.timeScale, before quitting; the script
        // proceeds only once this process is gone.
        yield return new WaitForSecondsRealtime(0.8f);
        Application.Quit();
    }

    /// <summary>
    /// Returns the digest as 64 lowercase hex characters, two per byte.
    /// </summary>
    static string Sha256(string yol)
    {
        using var akis = File.OpenRead(yol);
        using var sha = SHA256.Create();
        var h = sha.ComputeHash(akis);
        var sb = new StringBuilder(64);
        foreach (var x in h) sb.Append(x.ToString("x2"));
        return sb.ToString();
    }

    /// Windows'ta zip, Linux'ta tar.gz paketi hedef klasöre açılır.
    static void Ac(string paket, string hedef)
    {
        if (Windows) { ZipFile.ExtractToDirectory(paket, hedef); return; }
        // Paths are placed inside double-quoted tar arguments, so a path that contains a double
        // quote is refused.
        if (paket.IndexOf('"') >= 0 || hedef.IndexOf('"') >= 0) throw new Exception("geçersiz paket yolu");
        var tar = Process.Start(new ProcessStartInfo("tar", "-xzf \"" + paket + "\" -C \"" + hedef + "\"") { UseShellExecute = false, CreateNoWindow = true });
        // This blocks the task's thread until tar exits; a nonzero exit code throws, which faults
        // the task and leads Calis to Hata.
        tar.WaitForExit();
        if (tar.ExitCode != 0) throw new Exception("tar çıkış kodu " + tar.ExitCode);
    }

    /// Oyunun kapanmasını bekleyip yeni dosyaları kurulum klasörüne kopyalayan ve oyunu yeniden açan betiği başlatır.
    static void BetikBaslat(string yeni)
    {
        // The scripts poll this process id to know when the game has exited.
        int pid = Process.GetCurrentProcess().Id;
        string kurulum = KurulumDizini;
        if (Windows)
        {
            string betik = Path.Combine(Application.temporaryCachePath, "miteria-guncelle.cmd");
            string exe = Path.Combine(kurulum, "Miteria.exe");
            // The cmd script checks tasklist once a second until the pid is gone. robocopy /E then
            // copies all subfolders, retrying 10 times at 1 s intervals, before the exe starts.
            // The file is written without a BOM and chcp 65001 switches the console to UTF-8.
            File.WriteAllText(betik,
                "@echo off\r\nchcp 65001 >nul\r\n:bekle\r\n" +
                "tasklist /FI \"PID eq " + pid + "\" 2>nul | find \"" + pid + "\" >nul && (timeout /t 1 /nobreak >nul & goto bekle)\r\n" +
                "robocopy \"" + yeni + "\" \"" + kurulum + "\" /E /R:10 /W:1 /NFL /NDL /NJH /NJS >nul\r\n" +
                "start \"\" \"" + exe + "\"\r\n", new UTF8Encoding(false));
            Process.Start(new ProcessStartInfo("cmd.exe", "/c \"" + betik + "\"") { UseShellExecute = false, CreateNoWindow = true });
            return;
        }
        string kabukBetik = Path.Combine(Application.temporaryCachePath, "miteria-guncelle.sh");
        string calistir = Path.Combine(kurulum, "Miteria.x86_64");
        // The sh script polls kill -0 every 0.5 s. It then copies the contents of yeni, where "/."
        // includes hidden files, stops if the copy fails, marks the binary executable, deletes the
        // whole temp update folder and replaces itself with the game.
        File.WriteAllText(kabukBetik,
            "#!/bin/sh\nwhile kill -0 " + pid + " 2>/dev/null; do sleep 0.5; done\n" +
            "cp -a " + Tirnak(yeni + "/.") + " " + Tirnak(kurulum + "/") + " || exit 1\n" +
            "chmod +x " + Tirnak(calistir) + "\n" +
            "rm -rf " + Tirnak(Path.GetDirectoryName(yeni)) + "\n" +
            "cd " + Tirnak(kurulum) + " && exec " + Tirnak(calistir) + " >/dev/null 2>&1\n", new UTF8Encoding(false));
        // setsid -f runs the script in a new session, detached from the game's process; without
        // setsid it runs under plain /bin/sh.
        string kabuk = File.Exists("/usr/bin/setsid") ? "/usr/bin/setsid" : "/bin/sh";
        string arg = kabuk.EndsWith("setsid") ? "-f /bin/sh \"" + kabukBetik + "\"" : "\"" + kabukBetik + "\"";
        Process.Start(new ProcessStartInfo(kabuk, arg) { UseShellExecute = false, CreateNoWindow = true });
    }

    /// Kabuk betiği için tek tırnaklı, kaçışlı yol.
    static string Tirnak(string s) => "'" + s.Replace("'", "'\\''") + "'";

    /// <summary>
    /// [Serializable] with public fields lets Unity's serializer fill this class.
    /// </summary>
    [Serializable]
    public sealed class Bilgi
    {
        /// <summary>
        /// surum is used only to name the temp unpack folder.
        /// </summary>
        public string surum;
        public string windows;
        public string linux;
        /// <summary>
        /// The expected hex digests, compared without regard to case.
        /// </summary>
        public string windowsSha256;
        public string linuxSha256;
    }
}
