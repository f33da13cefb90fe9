/*
 * Defines the item catalog entry and its built-in default list, plus the shared upgrade
 * multiplier. Bul searches the active content table, and Kopya makes an independent copy that can
 * be edited without touching the source entry.
 */
namespace Miteria.Ortak
{
    public sealed class EsyaTanimi
    {
        public ushort No;
        public string Kod;
        public string Ad;
        public EsyaTuru Tur;
        public byte Kademe;
        public int Deger;
        public long Fiyat;
        public byte Seviye;
        public string Aciklama;
        /// <summary>
        /// Three mineral costs; all zero unless an entry sets them.
        /// </summary>
        public int[] MadenFiyati = new int[3];
        public bool Satilik = true;

        public static EsyaTanimi[] Hepsi => Icerik.Simdi.Esyalar;

        public static EsyaTanimi Bul(int no)
        {
            // Linear search; returns the first match, or null when the number is not in the active
            // table.
            foreach (var e in Hepsi)
                if (e.No == no)
                    return e;
            return null;
        }

        public EsyaTanimi Kopya()
        {
            var k = (EsyaTanimi)MemberwiseClone();
            // Gives the copy its own array, so editing it leaves the source entry unchanged; a
            // null source becomes three zeros.
            k.MadenFiyati = (int[])(MadenFiyati ?? new int[3]).Clone();
            return k;
        }

        /// <summary>
        /// Adds 3% per upgrade level: level 0 gives 1.0, and level 10 (Atolye.EnYuksekYukseltme)
        /// gives 1.3.
        /// </summary>
        public static double YukseltmeCarpani(int yukseltme) => 1.0 + 0.03 * yukseltme;

        /// <summary>
        /// Numbers group by type through the tens digit: 1x lasers, 2x shields, 3x thrusters, 4x
        /// extras. Hangar.Baslangic relies on 11 and 21, and GemiDegerleri.Hesapla relies on 41, 42
        /// and 43.
        /// </summary>
        public static readonly EsyaTanimi[] Varsayilanlar =
        {
            new EsyaTanimi { No = 11, Kod = "L-1", Ad = "Işın Topu L-1", Tur = EsyaTuru.Lazer, Kademe = 1, Deger = 120,
                Fiyat = 2_000, Seviye = 1, Aciklama = "Saniyede bir atan temel lazer." },
            new EsyaTanimi { No = 12, Kod = "L-2", Ad = "Işın Topu L-2", Tur = EsyaTuru.Lazer, Kademe = 2, Deger = 170,
                Fiyat = 40_000, Seviye = 6, Aciklama = "Odaklanmış ışın, daha yüksek hasar." },
            new EsyaTanimi { No = 13, Kod = "L-3", Ad = "Işın Topu L-3", Tur = EsyaTuru.Lazer, Kademe = 3, Deger = 230,
                Fiyat = 400_000, MadenFiyati = new[] { 0, 40, 0 }, Seviye = 14, Aciklama = "Kuvarsit çekirdekli ağır lazer." },
            new EsyaTanimi { No = 21, Kod = "K-1", Ad = "Kalkan Üreteci K-1", Tur = EsyaTuru.Kalkan, Kademe = 1, Deger = 3000,
                Fiyat = 2_000, Seviye = 1, Aciklama = "Temel enerji kalkanı." },
            new EsyaTanimi { No = 22, Kod = "K-2", Ad = "Kalkan Üreteci K-2", Tur = EsyaTuru.Kalkan, Kademe = 2, Deger = 5500,
                Fiyat = 45_000, Seviye = 6, Aciklama = "Katmanlı kalkan, daha çok emer." },
            new EsyaTanimi { No = 23, Kod = "K-3", Ad = "Kalkan Üreteci K-3", Tur = EsyaTuru.Kalkan, Kademe = 3, Deger = 8000,
                Fiyat = 420_000, MadenFiyati = new[] { 0, 40, 0 }, Seviye = 14, Aciklama = "Ayçınar tasarımı yoğun kalkan." },
            new EsyaTanimi { No = 31, Kod = "İ-1", Ad = "İtici İ-1", Tur = EsyaTuru.Itici, Kademe = 1, Deger = 14,
                Fiyat = 3_000, Seviye = 1, Aciklama = "Jeneratör yuvasına takılır, hız verir." },
            new EsyaTanimi { No = 32, Kod = "İ-2", Ad = "İtici İ-2", Tur = EsyaTuru.Itici, Kademe = 2, Deger = 24,
                Fiyat = 50_000, Seviye = 6, Aciklama = "Daha güçlü itiş." },
            new EsyaTanimi { No = 33, Kod = "İ-3", Ad = "İtici İ-3", Tur = EsyaTuru.Itici, Kademe = 3, Deger = 34,
                Fiyat = 400_000, MadenFiyati = new[] { 0, 30, 0 }, Seviye = 14, Aciklama = "Plazma itici." },
            new EsyaTanimi { No = 41, Kod = "ONR", Ad = "Onarım Robotu", Tur = EsyaTuru.Ek, Kademe = 1, Deger = 1,
                Fiyat = 30_000, Seviye = 3, Aciklama = "Savaş dışında gövdeyi saniyede %1,5 onarır." },
            new EsyaTanimi { No = 42, Kod = "HBL", Ad = "Hedef Bilgisayarı", Tur = EsyaTuru.Ek, Kademe = 2, Deger = 5,
                Fiyat = 150_000, MadenFiyati = new[] { 30, 0, 0 }, Seviye = 8, Aciklama = "Lazer hasarına %5 ekler." },
            new EsyaTanimi { No = 43, Kod = "MDN", Ad = "Madencilik Işını", Tur = EsyaTuru.Ek, Kademe = 1, Deger = 2,
                Fiyat = 20_000, Seviye = 2, Aciklama = "Maden kayalarını iki kat hızlı toplar." },
        };
    }
}
