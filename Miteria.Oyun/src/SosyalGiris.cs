using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    // Google ve Apple girişini tek noktadan yönetir. Sonuç: Miteria.Ortak.SosyalGirisMesaji.
    public sealed class SosyalGiris : MonoBehaviour
    {
        public const string GoogleWebIstemci = "GOOGLE_WEB_CLIENT_ID";
        public const string GoogleIosIstemci = "GOOGLE_IOS_CLIENT_ID";
        public const string GoogleMasaustuIstemci = "GOOGLE_DESKTOP_CLIENT_ID";
        public const string GoogleIosSema = "com.googleusercontent.apps.GOOGLE_IOS_CLIENT_ID";
        private const string GoogleYetkiAdresi = "https://accounts.google.com/o/oauth2/v2/auth";

        public const string AppleWebIstemci = "APPLE_SERVICES_ID";
        private const string AppleYetkiAdresi = "https://appleid.apple.com/auth/authorize";
        private const string AppleDonusAdresi = "https://giris.example/apple/donus";
        private const string AppleSonucAdresi = "https://giris.example/apple/sonuc?durum=";

        private Action<SosyalGirisMesaji> _tamam;
        private Action<string> _hata;
        private SosyalSaglayici _saglayici;
        private SosyalAmac _amac;
        private string _nonce, _dogrulayici, _durum, _yonlendirme;
        private volatile int _surec;
        private TcpListener _dinleyici;
        private readonly ConcurrentQueue<Action> _anaIs = new ConcurrentQueue<Action>();

        public static SosyalGiris O { get; private set; }
        public bool Mesgul { get; private set; }
        public string DurumMetni { get; private set; }

        void Awake() { O = this; }

        void Update()
        {
            // Arka plan iş parçacıkları buraya kuyruk atar; Unity API'si
            // yalnız ana iş parçacığında çalışır.
            Action a;
            // Bir kerede en çok 16 — bir kare bile uzamasın.
            int sinir = 16;
            while (sinir-- > 0 && _anaIs.TryDequeue(out a)) { a(); }
        }

        void OnDestroy() { DinleyiciKapat(); }

        static bool Masaustu
        {
            get
            {
                var p = Application.platform;
                return p == RuntimePlatform.WindowsPlayer || p == RuntimePlatform.LinuxPlayer
                    || p == RuntimePlatform.OSXPlayer;
            }
        }

        // Platformda yerine getirilebilir mi.
        public static bool Destekli(SosyalSaglayici s)
        {
            var p = Application.platform;
            if (p == RuntimePlatform.Android || p == RuntimePlatform.IPhonePlayer || Masaustu) return true;
            return false;
        }

        public static bool AppleGoster { get { return Destekli(SosyalSaglayici.Apple); } }

        public static string DesteklenmiyorMetni(SosyalSaglayici s)
        {
            if (s == SosyalSaglayici.Apple) return "Apple ile giriş yalnız iPhone ve iPad'de var.";
            return "Google ile giriş bu platformda yok.";
        }

        // tamam(mesaj) — giriş başarılı; hata(ileti) — kullanıcının
        // anlayacağı Türkçe ileti (iptalde null).
        public void Baslat(SosyalSaglayici s, SosyalAmac amac, Action<SosyalGirisMesaji> tamam, Action<string> hata)
        {
            if (!Destekli(s))
            {
                hata(DesteklenmiyorMetni(s));
                return;
            }
            DinleyiciKapat();
            _surec++;
            _saglayici = s; _amac = amac;
            _tamam = tamam; _hata = hata;
            _nonce = Rastgele(32);
            _dogrulayici = null; _durum = null; _yonlendirme = null;
            Mesgul = true;
            DurumMetni = s == SosyalSaglayici.Apple ? "Apple girişi bekleniyor…" : "Google girişi bekleniyor…";
            try
            {
                if (s == SosyalSaglayici.Apple) AppleBaslat();
                else if (Application.platform == RuntimePlatform.Android) AndroidBaslat();
                else if (Application.platform == RuntimePlatform.IPhonePlayer) IosGoogleBaslat();
                else MasaustuBaslat();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[Miteria] sosyal giriş başlatılamadı: " + ex.Message);
                Bitir(null, "Giriş başlatılamadı. Yeniden dene.");
            }
        }

        // Kullanıcı beklerken kapattı — geç gelebilecek cevabı da yut.
        public void Vazgec()
        {
            if (!Mesgul) return;
            _surec++;
            DinleyiciKapat();
            Mesgul = false;
            DurumMetni = null;
        }

        private void Bitir(SosyalGirisMesaji m, string hata)
        {
            Mesgul = false;
            DurumMetni = null;
            DinleyiciKapat();
            var tamam = _tamam; var hat = _hata;
            _tamam = null; _hata = null;
            if (m != null) { if (tamam != null) tamam(m); }
            else { if (hat != null) hat(hata); }
        }

        private SosyalGirisMesaji Mesaj()
        {
            return new SosyalGirisMesaji { Surum = Protokol.Surum, Amac = _amac, Saglayici = _saglayici, Nonce = _nonce };
        }

        // --- Android -------------------------------------------------------
        private void AndroidBaslat()
        {
            using (var oyuncuSinifi = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = oyuncuSinifi.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var sinif = new AndroidJavaClass("com.evvozo.miteria.auth.MiteriaGoogleGiris"))
            {
                sinif.CallStatic("iste", activity, GoogleWebIstemci, _nonce, "g" + _surec, new GoogleDinleyici(this, _surec));
            }
        }

        private void AndroidSonuc(int surec, string jeton, string kod)
        {
            if (surec != _surec || !Mesgul) return;
            if (!string.IsNullOrEmpty(jeton))
            {
                var m = Mesaj();
                m.Istemci = SosyalIstemci.Android;
                m.IdJetonu = jeton;
                Bitir(m, null);
                return;
            }
            Debug.Log("[Miteria] Google girişi olmadı: " + kod);
            if (kod == "iptal") Bitir(null, null);
            else if (kod == "hesap_yok") Bitir(null, "Bu cihazda Google hesabı bulunamadı. Telefonun ayarlarından bir Google hesabı ekleyip yeniden dene.");
            else if (kod == "saglayici_yok") Bitir(null, "Bu cihazda Google ile giriş için Google Play hizmetleri gerekli.");
            else Bitir(null, "Google girişi tamamlanamadı. Yeniden dene.");
        }

        // --- iOS Google: native web oturumu, callbackURLScheme olarak ters
        //     istemci kimliği kullanılır ------------------------------------
#if UNITY_IOS && !UNITY_EDITOR
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void MiteriaAppleGirisBaslat(string nesne, string nonceOzeti);
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void MiteriaWebGirisBaslat(string nesne, string adres, string sema);
#else
        private static void MiteriaAppleGirisBaslat(string nesne, string nonceOzeti) { throw new PlatformNotSupportedException(); }
        private static void MiteriaWebGirisBaslat(string nesne, string adres, string sema) { throw new PlatformNotSupportedException(); }
#endif

        // Apple: iOS'ta native giriş, diğer platformlarda web akışı.
        private void AppleBaslat()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                MiteriaAppleGirisBaslat(gameObject.name, Onaltilik(Sha256(_nonce)));
                return;
            }
            AppleWebBaslat();
        }

        private void AppleWebBaslat()
        {
            var durumBaytlari = new byte[32];
            using (var r = RandomNumberGenerator.Create()) r.GetBytes(durumBaytlari);
            _durum = Onaltilik(durumBaytlari);
            var adres = AppleYetkiAdresi
                + "?client_id=" + Uri.EscapeDataString(AppleWebIstemci)
                + "&redirect_uri=" + Uri.EscapeDataString(AppleDonusAdresi)
                + "&response_type=" + Uri.EscapeDataString("code id_token")
                + "&response_mode=form_post"
                + "&scope=name%20email"
                + "&state=" + _durum
                + "&nonce=" + Onaltilik(Sha256(_nonce));
            DurumMetni = "Tarayıcıda Apple girişi bekleniyor…";
            Application.OpenURL(adres);
            StartCoroutine(AppleYokla(_surec, _durum));
        }

        [Serializable] private sealed class AppleSonucJson { public string jeton; }

        private IEnumerator AppleYokla(int surec, string durum)
        {
            float son = Time.realtimeSinceStartup + 600f;
            while (Time.realtimeSinceStartup < son)
            {
                yield return new WaitForSecondsRealtime(2f);
                // Bu arada giriş bittiyse ya da yenisi başladıysa dur.
                if (surec != _surec || !Mesgul) yield break;
                using (var istek = UnityWebRequest.Get(AppleSonucAdresi + durum))
                {
                    istek.timeout = 10;
                    yield return istek.SendWebRequest();
                    if (surec != _surec || !Mesgul) yield break;
                    if (istek.responseCode == 200)
                    {
                        AppleSonucJson d = null;
                        try { d = JsonUtility.FromJson<AppleSonucJson>(istek.downloadHandler.text); } catch (Exception) { }
                        if (d == null || string.IsNullOrEmpty(d.jeton))
                        {
                            // Kapı yanıtı geldi ama token yok — hata; döngü zaten bitiyor.
                            Bitir(null, "Apple girişi tamamlanamadı. Yeniden dene.");
                        }
                        else
                        {
                            var m = Mesaj();
                            m.Istemci = Application.platform == RuntimePlatform.Android ? SosyalIstemci.Android : SosyalIstemci.Masaustu;
                            m.IdJetonu = d.jeton;
                            Bitir(m, null);
                        }
                        yield break;
                    }
                }
            }
            if (surec == _surec && Mesgul) Bitir(null, "Apple girişi zaman aşımına uğradı. Yeniden dene.");
        }

        // iOS: native taraf callback ile iletir.
        public void AppleSonucu(string ileti)
        {
            if (!Mesgul || _saglayici != SosyalSaglayici.Apple) return;
            string d, v; Ayir(ileti, out d, out v);
            if (d == "tamam" && v.Length > 0)
            {
                var m = Mesaj();
                m.Istemci = SosyalIstemci.Ios;
                m.IdJetonu = v;
                Bitir(m, null);
                return;
            }
            if (v == "iptal" || v == "1001") Bitir(null, null);
            else Bitir(null, "Apple girişi tamamlanamadı. Yeniden dene.");
        }

        private void IosGoogleBaslat()
        {
            _yonlendirme = GoogleIosSema + ":/oauth2redirect";
            MiteriaWebGirisBaslat(gameObject.name, YetkiAdresi(GoogleIosIstemci, _yonlendirme), GoogleIosSema);
        }

        // iOS: web oturumu dönüşü — tam oauth2redirect adresi.
        public void WebGirisSonucu(string ileti)
        {
            if (!Mesgul || _saglayici != SosyalSaglayici.Google) return;
            string d, adres; Ayir(ileti, out d, out adres);
            if (d != "tamam") { Bitir(null, adres == "iptal" ? null : "Google girişi tamamlanamadı. Yeniden dene."); return; }
            DonusIsle(adres, SosyalIstemci.Ios);
        }

        // --- Masaüstü: yerel dönüş adresi (127.0.0.1) + Kod Alma --------
        private void MasaustuBaslat()
        {
            _dinleyici = new TcpListener(IPAddress.Loopback, 0);
            _dinleyici.Start();
            var port = ((IPEndPoint)_dinleyici.LocalEndpoint).Port;
            _yonlendirme = "http://127.0.0.1:" + port + "/";
            var d = _dinleyici;
            var surec = _surec;
            Task.Run(() => Bekle(d, surec));
            DurumMetni = "Tarayıcıda Google girişi bekleniyor…";
            Application.OpenURL(YetkiAdresi(GoogleMasaustuIstemci, _yonlendirme));
        }

        private async Task Bekle(TcpListener dinleyici, int surec)
        {
            string donus = null;
            var son = DateTime.UtcNow.AddMinutes(4);
            try
            {
                Task<TcpClient> kabul = null;
                while (donus == null && DateTime.UtcNow < son)
                {
                    if (surec != _surec) return;
                    if (kabul == null) kabul = dinleyici.AcceptTcpClientAsync();
                    var bitti = await Task.WhenAny(kabul, Task.Delay(TimeSpan.FromSeconds(2)));
                    if (bitti != kabul) continue;
                    var istemci = kabul.Result;
                    kabul = null;
                    using (var c = istemci)
                    {
                        c.ReceiveTimeout = 5000; c.SendTimeout = 5000;
                        var ag = c.GetStream();
                        var tampon = new byte[8192];
                        var n = 0;
                        while (n < tampon.Length)
                        {
                            int r;
                            try { r = ag.Read(tampon, n, tampon.Length - n); }
                            catch (IOException) { n = -1; break; }
                            if (r <= 0) break;
                            n += r;
                            if (Encoding.ASCII.GetString(tampon, 0, n).Contains("\r\n\r\n")) break;
                        }
                        if (n < 0) continue;
                        var istek = Encoding.ASCII.GetString(tampon, 0, n);
                        var bosluk1 = istek.IndexOf(' ');
                        var bosluk2 = bosluk1 < 0 ? -1 : istek.IndexOf(' ', bosluk1 + 1);
                        var yol = bosluk2 > bosluk1 && bosluk1 >= 0 ? istek.Substring(bosluk1 + 1, bosluk2 - bosluk1 - 1) : "";
                        var kod = yol.StartsWith("/?") && (yol.Contains("code=") || yol.Contains("error="));
                        var gövde = kod
                            ? "<!doctype html><html lang=\"tr\"><head><meta charset=\"utf-8\"><title>Miteria</title></head>"
                              + "<body style=\"background:#04070f;color:#d9e6f5;font:18px system-ui,Arial;text-align:center;padding-top:80px\">"
                              + "<h1 style=\"letter-spacing:6px\">MITERIA</h1><p>Giriş tamamlandı. Bu sekmeyi kapatıp oyuna dönebilirsin.</p></body></html>"
                            : "";
                        var cevap = Encoding.UTF8.GetBytes(gövde);
                        var durum = kod ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found";
                        var baslik = Encoding.ASCII.GetBytes(durum + "\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + cevap.Length + "\r\nConnection: close\r\nCache-Control: no-store\r\n\r\n");
                        ag.Write(baslik, 0, baslik.Length);
                        if (cevap.Length > 0) ag.Write(cevap, 0, cevap.Length);
                        ag.Flush();
                        if (kod) donus = "http://127.0.0.1" + yol;
                    }
                }
            }
            catch (ObjectDisposedException) { return; }
            catch (SocketException) { if (donus == null) return; }
            catch (Exception ex)
            {
                if (surec != _surec) return;
                Debug.LogWarning("[Miteria] tarayıcı dönüşü okunamadı: " + ex.Message);
            }
            _anaIs.Enqueue(() =>
            {
                if (surec != _surec || !Mesgul) return;
                if (donus == null) { Bitir(null, "Tarayıcıdan yanıt gelmedi; yeniden dene."); return; }
                DonusIsle(donus, SosyalIstemci.Masaustu);
            });
        }

        private void DinleyiciKapat()
        {
            if (_dinleyici == null) return;
            try { _dinleyici.Stop(); } catch (Exception) { }
            _dinleyici = null;
        }

        private string YetkiAdresi(string istemci, string yonlendirme)
        {
            _dogrulayici = Rastgele(48);
            _durum = Rastgele(16);
            var dayanak = B64(Sha256(_dogrulayici));
            return GoogleYetkiAdresi
                + "?client_id=" + Uri.EscapeDataString(istemci)
                + "&redirect_uri=" + Uri.EscapeDataString(yonlendirme)
                + "&response_type=code"
                + "&scope=" + Uri.EscapeDataString("openid email profile")
                + "&code_challenge=" + dayanak + "&code_challenge_method=S256"
                + "&state=" + _durum + "&nonce=" + _nonce + "&prompt=select_account";
        }

        private void DonusIsle(string adres, SosyalIstemci istemci)
        {
            var kod = Parametre(adres, "code");
            var durum = Parametre(adres, "state");
            var hata = Parametre(adres, "error");
            if (!string.IsNullOrEmpty(hata))
            {
                Bitir(null, hata == "access_denied" ? null : "Google girişi tamamlanamadı. Yeniden dene.");
                return;
            }
            if (string.IsNullOrEmpty(kod) || durum != _durum)
            {
                Bitir(null, "Google girişi tamamlanamadı. Yeniden dene.");
                return;
            }
            var m = Mesaj();
            m.Istemci = istemci;
            m.Kod = kod;
            m.KodDogrulayici = _dogrulayici;
            m.Yonlendirme = _yonlendirme;
            Bitir(m, null);
        }

        private static string Parametre(string adres, string ad)
        {
            var i = adres.IndexOf('?');
            if (i < 0) return null;
            var q = adres.Substring(i + 1);
            var diyez = q.IndexOf('#');
            if (diyez >= 0) q = q.Substring(0, diyez);
            foreach (var parca in q.Split('&'))
            {
                var e = parca.IndexOf('=');
                if (e > 0 && parca.Substring(0, e) == ad)
                    return Uri.UnescapeDataString(parca.Substring(e + 1).Replace('+', ' '));
            }
            return null;
        }

        private static void Ayir(string ileti, out string durum, out string veri)
        {
            ileti = ileti ?? "";
            var n = ileti.IndexOf('\n');
            durum = n < 0 ? ileti.Trim() : ileti.Substring(0, n).Trim();
            veri = n < 0 ? "" : ileti.Substring(n + 1).Trim();
        }

        private static string Rastgele(int bayt)
        {
            var b = new byte[bayt];
            using (var r = RandomNumberGenerator.Create()) r.GetBytes(b);
            return B64(b);
        }

        private static byte[] Sha256(string s)
        {
            using (var h = SHA256.Create()) return h.ComputeHash(Encoding.ASCII.GetBytes(s));
        }

        private static string B64(byte[] b)
        {
            return Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string Onaltilik(byte[] b)
        {
            var sb = new StringBuilder(b.Length * 2);
            foreach (var x in b) sb.Append(x.ToString("x2"));
            return sb.ToString();
        }

        private sealed class GoogleDinleyici : AndroidJavaProxy
        {
            private readonly SosyalGiris _s;
            private readonly int _surec;

            public GoogleDinleyici(SosyalGiris s, int surec) : base("com.evvozo.miteria.auth.MiteriaGoogleGiris$Dinleyici")
            {
                _s = s; _surec = surec;
            }

            public void basarili(string idToken)
            {
                _s._anaIs.Enqueue(() => _s.AndroidSonuc(_surec, idToken, null));
            }

            public void basarisiz(string kod, string ayrinti)
            {
                _s._anaIs.Enqueue(() => _s.AndroidSonuc(_surec, null, kod));
            }
        }
    }
}
