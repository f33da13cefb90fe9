/*
 * Plain map data: gates that lead to a point on another map, and groups of NPCs or ore rocks given
 * as type, count, centre and radius.
 */
namespace Miteria.Ortak
{
    public struct KapiTanimi
    {
        public int X, Y;
        public int HedefHarita;
        public int HedefX, HedefY;
        public byte Surum;

        /// <summary>Sürüm 0 ile.</summary>
        public KapiTanimi(int x, int y, int hedef, int hx, int hy)
        {
            // Surum 0 means UzakGecit is false for gates built with this constructor.
            X = x; Y = y; HedefHarita = hedef; HedefX = hx; HedefY = hy; Surum = 0;
        }

        public KapiTanimi(int x, int y, int hedef, int hx, int hy, byte surum)
        {
            X = x; Y = y; HedefHarita = hedef; HedefX = hx; HedefY = hy; Surum = surum;
        }

        /// <summary>
        /// Any version of 1 or above counts as a far gate.
        /// </summary>
        public bool UzakGecit { get { return Surum >= 1; } }
    }

    public struct NpcDogumu
    {
        public ushort Tur;
        public int Adet, X, Y, Yaricap;

        public NpcDogumu(ushort tur, int adet, int x, int y, int r)
        {
            Tur = tur; Adet = adet; X = x; Y = y; Yaricap = r;
        }
    }

    public struct KayaDogumu
    {
        public Maden Maden;
        public int Adet, X, Y, Yaricap;

        public KayaDogumu(Maden m, int adet, int x, int y, int r)
        {
            Maden = m; Adet = adet; X = x; Y = y; Yaricap = r;
        }
    }
}
