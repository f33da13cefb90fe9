/*
 * Builds a query-string fragment naming the store the app was installed from and, on Android, the
 * referrer's source and campaign. Magaza picks a store label from the runtime platform once and
 * caches it. YonlendireniOku reads the referrer, Coz splits it into source and campaign, and Temiz
 * trims each one. Sorgu reads the referrer itself before building its result, so calling Hazirla
 * first is not required.
 */
using System;
using System.Text;
using UnityEngine;

namespace Miteria.Oyun
{
    public static class EdinmeKanali
    {
        private static string _magaza;
        private static string _kaynak;
        private static string _kampanya;
        private static bool _yonlendirenVar;

        public static string Magaza
        {
            get
            {
                // A null field means the label is not worked out yet; an empty label is cached
                // like any other.
                if (_magaza != null) return _magaza;
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        string kaynak = Java("yukleyen");
                        // An empty installer name also counts as "play"; any other installer gives
                        // "diger".
                        _magaza = kaynak == "com.android.vending" ||
                                   kaynak == "com.google.android.feedback"
                            ? "play"
                            : kaynak.Length == 0
                                ? "play"
                                : "diger";
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        _magaza = "app-store";
                        break;
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.LinuxPlayer:
                        _magaza = "site";
                        break;
                    default:
                        _magaza = Application.isEditor ? "editor" : "";
                        break;
                }
                return _magaza;
            }
        }

        private static string Java(string yontem)
        {
            return "";
        }

        public static void Hazirla()
        {
            YonlendireniOku();
        }

        private static void YonlendireniOku()
        {
            // The flag is set only after a non-empty referrer is read, so an empty read is retried
            // on the next call.
            if (_yonlendirenVar) return;
            if (Application.platform != RuntimePlatform.Android) return;
            string r = Java("oku");
            if (string.IsNullOrEmpty(r)) return;
            _yonlendirenVar = true;
            Coz(r, out _kaynak, out _kampanya);
        }

        // Yönlendiren dizgesinden ("utm_source=...&utm_campaign=...") kaynak ve kampanya okunur.
        public static void Coz(string r, out string kaynak, out string kampanya)
        {
            kaynak = ""; kampanya = "";
            foreach (string parca in (r ?? "").Split('&'))
            {
                int e = parca.IndexOf('=');
                // Skips pieces with no '=' and pieces whose key is empty.
                if (e <= 0) continue;
                string anahtar = parca.Substring(0, e);
                // '+' becomes a space before unescaping, so "a+b%2B" becomes "a b+".
                string deger = Uri.UnescapeDataString(parca.Substring(e + 1).Replace('+', ' '));
                if (deger == "(not set)" || deger == "(not%20set)") deger = "";
                // If a key repeats, the last value wins.
                if (anahtar == "utm_source") kaynak = Temiz(deger, 48);
                else if (anahtar == "utm_campaign") kampanya = Temiz(deger, 64);
            }
        }

        private static string Temiz(string s, int n)
        {
            StringBuilder b = new StringBuilder();
            foreach (char c in s)
            {
                if (b.Length >= n) break;
                // && binds before ||, so only ASCII letters and digits pass, plus '-', '_' and
                // '.'; with n=64, "Yaz Kampanyası!" becomes "Yaz-Kampanyas".
                if (char.IsLetterOrDigit(c) && c < 128 || c == '-' || c == '_' || c == '.')
                    b.Append(c);
                else if (c == ' ') b.Append('-');
            }
            return b.ToString();
        }

        public static string Sorgu()
        {
            YonlendireniOku();
            // The store part is always added, even when empty; source and campaign are added only
            // when set.
            string s = "&m=" + Uri.EscapeDataString(Magaza);
            if (!string.IsNullOrEmpty(_kaynak))
                s += "&k=" + Uri.EscapeDataString(_kaynak);
            if (!string.IsNullOrEmpty(_kampanya))
                s += "&km=" + Uri.EscapeDataString(_kampanya);
            return s;
        }
    }
}
