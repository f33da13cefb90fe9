/*
 * Sorts hangar operation types into two disjoint groups: store actions that buy or produce
 * something, and inventory actions that sell, fit, remove, upgrade or select. Each check is a
 * plain switch that keeps no state.
 */
namespace Miteria.Ortak
{
    /// <summary>Hangar işlemlerinin kaba türü — sunucu bir öğeye hangisiyle dokunulabileceğini buradan sınar.</summary>
    public static class HangarIslemleri
    {
        /// <summary>Mağaza sayfasından gelen işlemler.</summary>
        public static bool MagazaIslemi(HangarIslemTuru t)
        {
            // Only the listed members return true. Every other value returns false, including the
            // inventory types and any unnamed number, and the two lists share no member.
            switch (t)
            {
                case HangarIslemTuru.SatinAl:
                case HangarIslemTuru.GemiAl:
                case HangarIslemTuru.EslikciAl:
                case HangarIslemTuru.SarjUret:
                case HangarIslemTuru.AnahtarUret:
                case HangarIslemTuru.MagazaAl:
                case HangarIslemTuru.MuhimmatAl: return true;
                default: return false;
            }
        }

        /// <summary>Envanter sayfasından gelen işlemler.</summary>
        public static bool HangarIslemi(HangarIslemTuru t)
        {
            // Mirrors MagazaIslemi. A new HangarIslemTuru member stays rejected by both checks
            // until it is added to one of these lists.
            switch (t)
            {
                case HangarIslemTuru.Sat:
                case HangarIslemTuru.Tak:
                case HangarIslemTuru.Cikar:
                case HangarIslemTuru.Yukselt:
                case HangarIslemTuru.GemiSec:
                case HangarIslemTuru.DizilimSec:
                case HangarIslemTuru.SarjSec:
                case HangarIslemTuru.KozmetikSec: return true;
                default: return false;
            }
        }
    }
}
