namespace Miteria.Oyun
{
    using System;
    using Miteria.Ortak;
    using UnityEngine;

    /// <summary>
    /// Kristal paketi satışı. Bu sürümde mağaza kapalıdır: alım isteği, paketlerin mobil uygulamadan
    /// alınacağını bildirir; sunucudan gelen makbuz yanıtı olduğu gibi iletilir.
    /// </summary>
    public static class KristalSatis
    {
        public const bool Mobil = false;

        public static event Action<string, bool> Sonuc;   // (mesaj, başarılı)
        public static event Action Degisti;               // fiyat bilgisi güncellendiğinde

        private static void Bildir(string m, bool ok) { Sonuc?.Invoke(m, ok); }

        public static bool Hazir
        {
            get
            {
                // The store always reports not ready, so callers should not offer a purchase.
                return false;
            }
        }

        public static void Baslat() { }

        /// <summary>
        /// No price is ever known; callers must handle null.
        /// </summary>
        public static string Fiyat(KristalPaketi p) => null;

        public static void Satin(KristalPaketi p)
        {
            // Every purchase attempt ends as a failure carrying this notice.
            Bildir("Kristal paketleri Android ve iOS uygulamasından alınır. Aldığın Kristal hesabına bağlıdır, PC'de de kullanırsın.", false);
        }

        public static void BekleyenleriGonder() { }

        public static void Yanit(MakbuzYanitiMesaji m)
        {
            // Only the Tamam status counts as success; every other status is reported as a
            // failure.
            Bildir(m.Metin, m.Durum == MakbuzDurumu.Tamam);
        }
    }
}
