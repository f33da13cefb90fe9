/*
 * Forwards error-level log messages and a single frame-rate summary to the game server as JSON
 * POST requests. Gunluk may run on any thread. It filters, deduplicates and trims each message,
 * then queues it under _kilit. Update runs on the main thread: it adds the measurement report
 * once, then takes at most one report per frame and starts Gonder as a coroutine. The queue, the
 * seen-hash set and the sent counter are shared between the log callback and Update, so each
 * access to them is made under the lock.
 */
namespace Miteria.Oyun
{
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using UnityEngine.Networking;

    /// <summary>
    /// İstemcide çıkan beklenmedik hataları ve bir kerelik performans ölçümünü sunucuya iletir.
    /// Bağlantı hatası ve ekran görüntüsü iletileri atlanır, yinelemeler elenir; en çok yirmi rapor gönderilir.
    /// </summary>
    public sealed class HataRaporu : MonoBehaviour
    {
        /// <summary>
        /// Pending reports, filled by Gunluk and by the measurement step, and drained one per frame
        /// by Update.
        /// </summary>
        private readonly Queue<Rapor> _kuyruk = new Queue<Rapor>();
        /// <summary>
        /// Combined message and trace hashes already accepted; entries are never removed, so a
        /// repeated error is queued at most once for the component's lifetime.
        /// </summary>
        private readonly HashSet<int> _gorulen = new HashSet<int>();
        /// <summary>
        /// logMessageReceivedThreaded can call Gunluk off the main thread while Update touches the
        /// same collections.
        /// </summary>
        private readonly object _kilit = new object();
        /// <summary>
        /// Counts reports handed to Gonder at dequeue time, whether or not the request later
        /// succeeds.
        /// </summary>
        private int _gonderilen;
        private const int EnCok = 20;
        /// <summary>
        /// Negative means the measurement has not started; it is set on the first frame spent on
        /// the Oyunda screen.
        /// </summary>
        private float _olcumBaslangic = -1f;
        private float _toplamSure;
        private int _kareSayisi;
        private float _enKotu;
        /// <summary>
        /// Once true, measurement stops for good, so the summary is sent at most once.
        /// </summary>
        private bool _olcumGonderildi;

        private void Awake() { Application.logMessageReceivedThreaded += Gunluk; }
        private void OnDestroy() { Application.logMessageReceivedThreaded -= Gunluk; }

        private struct Rapor { public string Tur; public string Mesaj; public string Iz; }

        private void Gunluk(string mesaj, string iz, LogType tur)
        {
            // Only Exception, Error and Assert entries pass; warnings and plain logs are ignored.
            if (tur != LogType.Exception && tur != LogType.Error && tur != LogType.Assert) return;
            if (mesaj != null && (mesaj.StartsWith("[Miteria] bağlantı hatası") || mesaj.Contains("ekran görüntüsü"))) return;
            lock (_kilit)
            {
                // Null message or trace counts as empty, so a null and an empty trace give the
                // same key.
                int c = (mesaj ?? "").GetHashCode() ^ (iz ?? "").GetHashCode();
                // Add runs before the cap check, so an error refused by the cap is still marked as
                // seen. For example, with 18 sent and 2 queued, 18 + 2 >= 20 and the new error is
                // dropped.
                if (!_gorulen.Add(c) || _gonderilen + _kuyruk.Count >= EnCok) return;
                // Message is cut to 600 characters and trace to 2000 to bound the request size.
                _kuyruk.Enqueue(new Rapor { Tur = tur.ToString(), Mesaj = Kirp(mesaj, 600), Iz = Kirp(iz, 2000) });
            }
        }

        private static string Kirp(string s, int n)
        {
            if (string.IsNullOrEmpty(s)) return "";
            return s.Length <= n ? s : s.Substring(0, n);
        }

        private void Update()
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            if (o != null && o.Ekran == Ekran.Oyunda && !_olcumGonderildi)
            {
                // Oyuna girişten sonraki ilk dakika ölçülmez.
                if (_olcumBaslangic < 0f) _olcumBaslangic = Time.unscaledTime;
                // The first 60 seconds after entering the game are skipped before frames are
                // counted.
                if (Time.unscaledTime - _olcumBaslangic > 60f)
                {
                    // Unscaled delta, so pausing or slowing game time does not distort the
                    // measurement.
                    float dt = Time.unscaledDeltaTime;
                    _toplamSure += dt;
                    _kareSayisi++;
                    _enKotu = Mathf.Max(_enKotu, dt);
                    if (_toplamSure >= 30f)
                    {
                        _olcumGonderildi = true;
                        // Average FPS is frames over seconds: 1800 frames in 30.01 s rounds to 60.
                        int ort = Mathf.RoundToInt(_kareSayisi / _toplamSure);
                        // Worst-frame FPS is the inverse of the longest frame: 0.05 s gives 20.
                        // The 0.001 floor limits the result to 1000.
                        int kotu = Mathf.RoundToInt(1f / Mathf.Max(0.001f, _enKotu));
                        // This report skips the dedup set and the EnCok check that error reports
                        // go through.
                        lock (_kilit)
                            _kuyruk.Enqueue(new Rapor
                            {
                                Tur = "Olcum",
                                Mesaj = "ortalama " + ort + " FPS, en kötü kare " + kotu + " FPS, "
                                      + Screen.width + "x" + Screen.height + ", kalite " + Ayarlar.Kalite + ", vsync " + QualitySettings.vSyncCount,
                                Iz = ""
                            });
                    }
                }
            }

            Rapor r;
            lock (_kilit)
            {
                // At most one report starts per frame, and dequeuing stops once 21 have been
                // started.
                if (_kuyruk.Count == 0 || _gonderilen >= EnCok + 1) return;
                r = _kuyruk.Dequeue();
                _gonderilen++;
            }
            StartCoroutine(Gonder(r));
        }

        /// <summary>
        /// Derives the HTTP endpoint from the game server address: wss becomes https, any other
        /// scheme becomes http. Host and port are kept and the path is replaced. A non-absolute
        /// address gives null, and Gonder then gives up silently.
        /// </summary>
        private static string Adres()
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            System.Uri u;
            if (!System.Uri.TryCreate(o != null ? o.SunucuAdresi : "wss://oyunsunucu.example/oyun", System.UriKind.Absolute, out u)) return null;
            return (u.Scheme == "wss" ? "https://" : "http://") + u.Authority + "/istemci/hata";
        }

        /// <summary>
        /// Wraps a string in quotes for JSON: carriage returns are dropped, quote and backslash are
        /// escaped, newline and tab become escapes, and any other control character becomes a
        /// space; null gives an empty string.
        /// </summary>
        private static string Json(string s)
        {
            var b = new StringBuilder("\"");
            foreach (char c in s ?? "")
                switch (c)
                {
                    case '\r': break;
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\t': b.Append("\\t"); break;
                    default: if (c < ' ') b.Append(' '); else b.Append(c); break;
                }
            return b.Append('"').ToString();
        }

        private System.Collections.IEnumerator Gonder(Rapor r)
        {
            string adres = Adres();
            if (adres == null) yield break;
            OyunYoneticisi o = OyunYoneticisi.O;
            // Report fields plus device details; bellek is written as a bare number, and every
            // other value goes through Json.
            string govde = "{\"tur\":" + Json(r.Tur) + ",\"mesaj\":" + Json(r.Mesaj) + ",\"iz\":" + Json(r.Iz)
                + ",\"surum\":" + Json(Application.version) + ",\"pilot\":" + Json(o != null ? o.PilotAdi : "")
                + ",\"isletim\":" + Json(SystemInfo.operatingSystem) + ",\"ekranKarti\":" + Json(SystemInfo.graphicsDeviceName + " · " + SystemInfo.graphicsDeviceType + " · " + SystemInfo.graphicsMemorySize + " MB")
                + ",\"islemci\":" + Json(SystemInfo.processorType + " · " + SystemInfo.processorCount + " çekirdek") + ",\"bellek\":" + SystemInfo.systemMemorySize
                + ",\"ekran\":" + Json(Screen.width + "x" + Screen.height) + "}";
            // The response is not inspected, so a failed or timed-out send is simply lost, and the
            // request is disposed after it finishes.
            using (var w = new UnityWebRequest(adres, UnityWebRequest.kHttpVerbPOST))
            {
                w.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(govde));
                w.downloadHandler = new DownloadHandlerBuffer();
                w.SetRequestHeader("Content-Type", "application/json");
                w.timeout = 10;
                yield return w.SendWebRequest();
            }
        }
    }
}
