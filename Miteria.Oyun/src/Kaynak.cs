/*
 * Hands out shared materials by loading each one lazily from the Resources folder under Malzemeler
 * on first access. Each loaded material is kept in a static field, so every caller gets the same
 * Material instance afterwards.
 */
using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>
    /// Malzemeler (Resources/Malzemeler) Editörde Miteria/Kurulum ile üretilir.
    /// </summary>
    public static class Kaynak
    {
        /// <summary>
        /// There is one cache field per property below, and each stays null until its property is
        /// first read.
        /// </summary>
        private static Material _govde, _vurgu, _parilti, _cizgi, _yildiz, _bulutsu, _bulutsuTul, _bulutsuUret, _karaGovde, _kalkan, _kapi, _gezegen, _isik, _istasyon, _gemi, _gezegenHalka;

        private static Material Yukle(string ad)
        {
            // The path is relative to a Resources folder, so the name must match the asset file
            // name without its extension.
            var m = Resources.Load<Material>("Malzemeler/" + ad);
            // A missing asset is only logged, not thrown, and the null still goes back to the
            // caller.
            if (m == null) Debug.LogError("[Miteria] malzeme yok: " + ad + " (Editör: Miteria/Kurulum çalıştırılmalı)");
            return m;
        }

        /// <summary>
        /// Unity's bool conversion of a Material is false both for null and for a destroyed object.
        /// A failed load therefore calls Yukle again, and logs again, on every read, and a
        /// destroyed material is reloaded.
        /// </summary>
        public static Material Govde    => _govde    ? _govde    : (_govde    = Yukle("Govde"));
        public static Material Vurgu    => _vurgu    ? _vurgu    : (_vurgu    = Yukle("Vurgu"));
        public static Material Parilti  => _parilti  ? _parilti  : (_parilti  = Yukle("Parilti"));
        public static Material Cizgi    => _cizgi    ? _cizgi    : (_cizgi    = Yukle("Cizgi"));
        public static Material Yildiz   => _yildiz   ? _yildiz   : (_yildiz   = Yukle("Yildiz"));
        public static Material Bulutsu     => _bulutsu     ? _bulutsu     : (_bulutsu     = Yukle("Bulutsu"));
        public static Material GezegenHalka  => _gezegenHalka ? _gezegenHalka : (_gezegenHalka = Yukle("GezegenHalka"));
        public static Material BulutsuTul => _bulutsuTul ? _bulutsuTul : (_bulutsuTul = Yukle("BulutsuTul")); // bulutsu tüller
        public static Material BulutsuUret => _bulutsuUret ? _bulutsuUret : (_bulutsuUret = Yukle("BulutsuUret"));
        public static Material KaraGovde => _karaGovde ? _karaGovde : (_karaGovde = Yukle("KaraGovde"));
        public static Material Kalkan => _kalkan ? _kalkan : (_kalkan = Yukle("Kalkan"));
        public static Material Kapi => _kapi ? _kapi : (_kapi = Yukle("Kapi"));
        public static Material Gezegen => _gezegen ? _gezegen : (_gezegen = Yukle("Gezegen"));
        public static Material Isik => _isik ? _isik : (_isik = Yukle("Isik"));
        public static Material Istasyon => _istasyon ? _istasyon : (_istasyon = Yukle("Istasyon"));
        public static Material Gemi => _gemi ? _gemi : (_gemi = Yukle("Gemi"));
    }
}
