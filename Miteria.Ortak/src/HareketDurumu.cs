/*
 * Describes a straight move from a start point to a target at constant speed from a start time, so
 * any server time maps to a position without storing points along the way. SureMs, Bitti and Konum
 * are all computed from these fields, and YeniHedef begins a new segment from the current
 * position.
 */
using System;

namespace Miteria.Ortak
{
    /// <summary>Sunucu otoriter hareket bilgisi.</summary>
    public struct HareketDurumu
    {
        public int BaslX, BaslY;        // hareketin başladığı nokta
        public int HedefX, HedefY;      // varılacak nokta (duruyorsa = konum)
        public int Hiz;                 // birim/saniye (0 = duruyor)
        public long BaslangicMs;        // sunucu zamanı (ms)

        public static HareketDurumu Duran(int x, int y, long simdiMs)
            => new HareketDurumu { BaslX = x, BaslY = y, HedefX = x, HedefY = y, Hiz = 0, BaslangicMs = simdiMs };

        public long SureMs
        {
            get
            {
                if (Hiz <= 0) return 0;
                double dx = HedefX - BaslX, dy = HedefY - BaslY;
                // Distance over speed, rounded up to whole ms; e.g. a 300 by 400 move at speed 250
                // covers 500 units in 2000 ms.
                return (long)Math.Ceiling(Math.Sqrt(dx * dx + dy * dy) * 1000.0 / Hiz);
            }
        }

        public bool Bitti(long simdiMs) => simdiMs - BaslangicMs >= SureMs;

        /// <summary>simdiMs anında konum.</summary>
        public void Konum(long simdiMs, out double x, out double y)
        {
            long T = SureMs;
            // A stopped or finished move sits at the target; a time before the start gives the
            // start point because oran is 0.
            if (T <= 0 || simdiMs - BaslangicMs >= T) { x = HedefX; y = HedefY; return; }
            double oran = simdiMs <= BaslangicMs ? 0 : (double)(simdiMs - BaslangicMs) / T;
            x = BaslX + (HedefX - BaslX) * oran;
            y = BaslY + (HedefY - BaslY) * oran;
        }

        /// <summary>Şu andaki konumdan yeni hedefe yeni hız.</summary>
        public HareketDurumu YeniHedef(int hedefX, int hedefY, int hiz, long simdiMs)
        {
            double x, y;
            Konum(simdiMs, out x, out y);
            // The new start is the current position rounded to whole units, so a redirect mid-move
            // continues from where the object is.
            return new HareketDurumu
            {
                BaslX = (int)Math.Round(x), BaslY = (int)Math.Round(y),
                HedefX = hedefX, HedefY = hedefY,
                Hiz = hiz, BaslangicMs = simdiMs
            };
        }
    }
}
