using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>
    /// Taraf ve duygu renkleri tek dosyada. Bayrak uzakla da okunabilsin diye
    /// her taraf kendi rengiyle doyurulur; karanlık (9) kırmızımsı pembedir.
    /// </summary>
    public static class Renkler
    {
        /// <summary>Kendi gemin.</summary>
        public static readonly Color Ben = new Color(0.95f, 0.98f, 1f);
        /// <summary>Aynı taraftan oyuncu.</summary>
        public static readonly Color Diger = new Color(1f, 0.68f, 0.22f);

        /// <summary>Arayüz: yetenek, mağaza ve seçim vurgusu.</summary>
        public static readonly Color Arayuz = new Color(0.62f, 0.86f, 1f);
        /// <summary>Uyarı, yetersizlik ve tehlike.</summary>
        public static readonly Color Uyari = new Color(1f, 0.45f, 0.35f);
        /// <summary>Uzay; neredeyse siyah.</summary>
        public static readonly Color ArkaPlan = new Color(0.012f, 0.016f, 0.035f);

        /// <summary>
        /// Zorluk = seviye farkı. Yeşil: gelişigüzel vurabileceğin rakip; kırmızı:
        /// senden çok güçlü rakip.
        /// </summary>
        public static Color Zorluk(int hedefSeviye, int benimSeviye)
        {
            // The bands are: 5 or more levels below is soft green; from 4 below to 1 above is
            // white; 2 to 5 above is orange; 6 or more above is red. For example, target 12
            // against me at 10 gives +2, which is orange.
            int fark = hedefSeviye - benimSeviye;
            if (fark <= -5) return new Color(0.6f, 0.75f, 0.6f);     // kolay: soluk yeşil
            if (fark <= 1)  return new Color(0.92f, 0.92f, 0.92f);   // eşit: nötr beyaz
            if (fark <= 5)  return new Color(1f, 0.65f, 0.25f);      // hedef yukarıda: turuncu
            return new Color(1f, 0.3f, 0.3f);                        // zor: kırmızı
        }
        public static Color Taraf(byte t)
        {
            switch (t)
            {
                case 1: return new Color(0.22f, 0.86f, 1f);      // cyan
                case 2: return new Color(1f, 0.40f, 0.18f);      // kızıl
                case 3: return new Color(1f, 0.8f, 0.22f);       // altın
                case 4: return new Color(0.66f, 1f, 0.56f);      // yeşil
                // Karanlik is declared below this method, but as a static readonly field it is set
                // before any static method can run.
                case 9: return Karanlik;                         // kırmızımsı pembe
                // Any team code without a case here, including 0, falls through to the neutral
                // grey.
                default: return new Color(0.7f, 0.75f, 0.8f);    // tarafsız: griye yakın
            }
        }

        public static readonly Color Karanlik = new Color(1f, 0.16f, 0.42f);
    }
}
