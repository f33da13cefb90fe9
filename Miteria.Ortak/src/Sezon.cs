using System;

namespace Miteria.Ortak
{
    /// <summary>Sezon takvimi. Sezon 1, Baslangic anında başlar; her 56 günde bir yenilenir.</summary>
    public static class Sezon
    {
        public static readonly DateTime Baslangic = new DateTime(2026, 11, 9, 21, 0, 0, DateTimeKind.Utc);
        public const int GunSayisi = 56;

        /// <summary>Verilen UTC an için sezon no (en az 1).</summary>
        public static int No(DateTime utc)
            => Math.Max(1, (int)((utc - Baslangic).TotalDays / GunSayisi) + 1);

        /// <summary>Verilen sezonun bittiği UTC an (bir sonrakinin başladığı an).</summary>
        public static DateTime Bitis(int sezonNo) => Baslangic.AddDays(sezonNo * (double)GunSayisi);
    }
}
