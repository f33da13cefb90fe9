/*
 * Static properties that read and write game settings straight through PlayerPrefs, with no cached
 * copy, so each get reads the stored value and each set stores a new one. Each getter supplies a
 * default when its key is absent, and some defaults depend on Application.isMobilePlatform.
 * Booleans are kept as the integers 1 and 0. Two properties, the interface scale and the effect
 * quality, give a value passed through Komut priority over the stored one.
 */
using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>Oyun ayarları — kalıcı (PlayerPrefs), her cihaz kendi ayarını hatırlar.</summary>
    public static class Ayarlar
    {
        /// <summary>Ana ses düzeyi.</summary>
        public static float AnaSes { get => PlayerPrefs.GetFloat("zg.ses_ana", 0.8f); set => PlayerPrefs.SetFloat("zg.ses_ana", value); }
        /// <summary>
        /// Defaults to 0.55, and Ses scales it by a further 0.6 when it sets music volume, which
        /// gives 0.33 by default.
        /// </summary>
        public static float MuzikSes { get => PlayerPrefs.GetFloat("zg.ses_muzik", 0.55f); set => PlayerPrefs.SetFloat("zg.ses_muzik", value); }
        public static float EfektSes { get => PlayerPrefs.GetFloat("zg.ses_efekt", 0.8f); set => PlayerPrefs.SetFloat("zg.ses_efekt", value); }
        /// <summary>
        /// Defaults to 1 on mobile and 2 elsewhere; the setter stores the value as given, with no
        /// range clamp.
        /// </summary>
        public static int Kalite { get => PlayerPrefs.GetInt("zg.kalite", Application.isMobilePlatform ? 1 : 2); set => PlayerPrefs.SetInt("zg.kalite", value); }
        /// <summary>
        /// Only a stored 1 reads as true; 0 or any other integer reads as false, and a missing key
        /// counts as on.
        /// </summary>
        public static bool HasarSayilari { get => PlayerPrefs.GetInt("zg.hasar_sayilari", 1) == 1; set => PlayerPrefs.SetInt("zg.hasar_sayilari", value ? 1 : 0); }
        public static bool GemiAdlari { get => PlayerPrefs.GetInt("zg.gemi_adlari", 1) == 1; set => PlayerPrefs.SetInt("zg.gemi_adlari", value ? 1 : 0); }

        /// <summary>Arayüz ölçeği — <c>-olcek</c> komut satırında verilirse o geçerlidir;
        /// mobilde varsayılan 1,25, diğerlerinde 1.</summary>
        public static float ArayuzOlcegi
        {
            get
            {
                // Parsing with InvariantCulture accepts "1.5" on any device locale, so -olcek 1.5
                // returns 1.5; an empty or unparsable value falls through to the stored scale.
                if (float.TryParse(Komut.Deger("-olcek", ""),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out float d)) return d;
                return PlayerPrefs.GetFloat("zg.arayuz_olcek", Application.isMobilePlatform ? 1.25f : 1.0f);
            }
            // The setter writes PlayerPrefs, but while -olcek is given and parses, the getter
            // still returns the command-line value.
            set => PlayerPrefs.SetFloat("zg.arayuz_olcek", value);
        }

        /// <summary>Oto nişan.</summary>
        public static bool Oto { get => PlayerPrefs.GetInt("zg.oto", 1) == 1; set => PlayerPrefs.SetInt("zg.oto", value ? 1 : 0); }

        /// <summary>Otomatik pilot — varsayılan kapalı.</summary>
        public static bool OtoPilot { get => PlayerPrefs.GetInt("zg.oto_pilot", 0) == 1; set => PlayerPrefs.SetInt("zg.oto_pilot", value ? 1 : 0); }

        /// <summary>Dikey eşitleme.</summary>
        public static bool DikeyEsitleme { get => PlayerPrefs.GetInt("zg.vsync", 1) == 1; set => PlayerPrefs.SetInt("zg.vsync", value ? 1 : 0); }

        /// <summary>Arayüz hareketlerini azaltan erişilebilirlik ayarı.</summary>
        public static bool HareketAzalt { get => PlayerPrefs.GetInt("zg.hareket_azalt", 0) == 1; set => PlayerPrefs.SetInt("zg.hareket_azalt", value ? 1 : 0); }

        /// <summary>Efekt kalitesi — 0 düşük, 1 normal, 2 yüksek. <c>-efektkalite</c>
        /// komut satırında verilirse o geçerlidir.</summary>
        public static int EfektKalitesi
        {
            get
            {
                // A command-line value is clamped to 0..2, so -efektkalite 5 yields 2 and -1
                // yields 0.
                if (int.TryParse(Komut.Deger("-efektkalite", ""), out int d)) return Mathf.Clamp(d, 0, 2);
                // The stored value is clamped as well, so a key holding 7 still reads as 2.
                return Mathf.Clamp(PlayerPrefs.GetInt("zg.efekt_kalite", Application.isMobilePlatform ? 1 : 2), 0, 2);
            }
            set => PlayerPrefs.SetInt("zg.efekt_kalite", Mathf.Clamp(value, 0, 2));
        }

        /// <summary>Uygulamanın kare sınırı — varsayılan 144.</summary>
        public static int KareSiniri { get => PlayerPrefs.GetInt("zg.kare_siniri", 144); set => PlayerPrefs.SetInt("zg.kare_siniri", value); }
    }
}
