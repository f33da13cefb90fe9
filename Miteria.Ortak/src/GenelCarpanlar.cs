/*
 * Two sets of tunable values used by content snapshots: earnings multipliers with two on/off
 * switches, and galaxy-wide timing, reward and percentage settings.
 */
namespace Miteria.Ortak
{
    /// <summary>
    /// Genel çarpanlar.
    /// </summary>
    public sealed class GenelCarpanlar
    {
        /// <summary>
        /// MemberwiseClone gives a full, independent copy here, and in GalaksiAyari.Kopya, because
        /// every field of both classes is a value type.
        /// </summary>
        public GenelCarpanlar Kopya()
        {
            return (GenelCarpanlar)MemberwiseClone();
        }

        public double Deneyim = 1.0;
        public double Kredi = 1.0;
        public double Onur = 1.0;
        public double Ganimet = 1.0;
        public double Maden = 1.0;
        public bool OdullereUygula;

        public bool AkinOtomatik = true;
    }

    public sealed class GalaksiAyari
    {
        public GalaksiAyari Kopya()
        {
            return (GalaksiAyari)MemberwiseClone();
        }

        public int KutSureDk = 30;

        public double KutYuzde = 10;

        public int OtagYaricapi = 1100;

        public int OtagSaniye = 90;

        public long OtagKredi = 250000;
        public long OtagOnur = 2500;

        public double UlcaKayipYuzde = 60;

        public double UlcaKapmaYuzde = 50;

        public int SiraHakSaniye = 20;
    }
}
