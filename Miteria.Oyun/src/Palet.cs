/*
 * Builds a set of scene colours and a nebula density factor for a map. Al(HaritaTanimi) starts
 * from the fixed preset that Al(HaritaPaleti) selects by the map's palette value. It then rotates
 * the hue of the nebula, planet and atmosphere colours by the map's TonKaydir and scales
 * BulutsuYogun by its Yogunluk. Palet is a struct, so each preset comes back as an independent
 * value that callers can change without affecting later calls. Ton changes only hue and keeps
 * saturation, brightness and alpha.
 */
using UnityEngine;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    public struct Palet
    {
        /// <summary>
        /// Every preset uses the three-argument Color constructor, so alpha is 1 throughout.
        /// Yildiz, Isik, Ortam and Sinir are never hue-shifted by Al(HaritaTanimi); only the other
        /// five colours follow the map's TonKaydir.
        /// </summary>
        public Color Bulutsu1, Bulutsu2, Yildiz, Gezegen1, Gezegen2, Atmosfer, Isik, Ortam, Sinir;
        /// <summary>
        /// This is a multiplier, not a colour. The presets range from 0.85 to 1.70, and
        /// Al(HaritaTanimi) then multiplies it by the map's Yogunluk.
        /// </summary>
        public float BulutsuYogun;
        /// <summary>
        /// Applies the map's own adjustments on top of the preset. The order does not matter,
        /// because hue and density touch different fields.
        /// </summary>
        public static Palet Al(HaritaTanimi h)
        {
            var p = Al(h.Palet);
            // A shift of magnitude 0.001 or less skips the HSV round trip entirely, so unshifted
            // maps keep the preset colours exactly rather than values passed through RGB→HSV→RGB.
            if (Mathf.Abs(h.TonKaydir) > 0.001f)
            {
                // The second nebula colour moves 1.4 times as far and the atmosphere 0.6 times as
                // far. With TonKaydir 0.1, Bulutsu1 and both planet colours shift hue by 0.1,
                // Bulutsu2 by 0.14 and Atmosfer by 0.06. This pulls the two nebula tones apart as
                // the shift grows.
                p.Bulutsu1 = Ton(p.Bulutsu1, h.TonKaydir); p.Bulutsu2 = Ton(p.Bulutsu2, h.TonKaydir * 1.4f);
                p.Gezegen1 = Ton(p.Gezegen1, h.TonKaydir); p.Gezegen2 = Ton(p.Gezegen2, h.TonKaydir);
                p.Atmosfer = Ton(p.Atmosfer, h.TonKaydir * 0.6f);
            }
            // Scaling happens whether or not a hue shift was applied. For example, a Yogunluk of 0
            // gives a density of 0, and 2 doubles the preset value.
            p.BulutsuYogun *= h.Yogunluk;
            return p;
        }
        /// <summary>
        /// Hue is in the 0–1 range and wraps through Mathf.Repeat. For example, 0.95 + 0.1 gives
        /// 0.05, and a negative shift such as 0.02 − 0.1 gives 0.92. A grey colour has saturation
        /// 0, so shifting its hue leaves its RGB unchanged.
        /// </summary>
        static Color Ton(Color c, float kay)
        {
            Color.RGBToHSV(c, out var h, out var s, out var v);
            var r = Color.HSVToRGB(Mathf.Repeat(h + kay, 1), s, v);
            // HSVToRGB produces an opaque colour, so the input alpha is copied back. This keeps
            // the shift from altering transparency.
            r.a = c.a;
            return r;
        }
        /// <summary>
        /// Each case builds a new literal, so no palette state is shared between calls or maps.
        /// </summary>
        public static Palet Al(HaritaPaleti p)
        {
            switch (p)
            {
                case HaritaPaleti.Ormanlik: return new Palet
                {
                    Bulutsu1 = new Color(0.03f, 0.20f, 0.11f),
                    Bulutsu2 = new Color(0.02f, 0.07f, 0.20f),
                    Yildiz = new Color(0.82f, 1.00f, 0.86f),
                    Gezegen1 = new Color(0.08f, 0.26f, 0.18f),
                    Gezegen2 = new Color(0.72f, 1.00f, 0.72f),
                    Atmosfer = new Color(0.55f, 1.00f, 0.60f),
                    Isik = new Color(0.93f, 1.00f, 0.92f), Ortam = new Color(0.08f, 0.14f, 0.11f),
                    Sinir = new Color(0.66f, 1.00f, 0.56f),
                    BulutsuYogun = 0.95f
                };
                case HaritaPaleti.Cehennem: return new Palet
                {
                    Bulutsu1 = new Color(0.34f, 0.16f, 0.02f),
                    Bulutsu2 = new Color(0.22f, 0.05f, 0.02f),
                    Yildiz = new Color(1.00f, 0.88f, 0.60f),
                    Gezegen1 = new Color(0.30f, 0.14f, 0.04f), Gezegen2 = new Color(1.00f, 0.72f, 0.25f),
                    Atmosfer = new Color(1.00f, 0.62f, 0.20f),
                    Isik = new Color(1.00f, 0.90f, 0.74f), Ortam = new Color(0.16f, 0.10f, 0.06f),
                    Sinir = new Color(1.00f, 0.50f, 0.20f),
                    BulutsuYogun = 1.35f
                };
                case HaritaPaleti.Mutasyon: return new Palet
                {
                    Bulutsu1 = new Color(0.05f, 0.22f, 0.06f),
                    Bulutsu2 = new Color(0.18f, 0.03f, 0.10f),
                    Yildiz = new Color(0.80f, 1.00f, 0.70f),
                    Gezegen1 = new Color(0.05f, 0.10f, 0.04f), Gezegen2 = new Color(0.45f, 0.90f, 0.30f),
                    Atmosfer = new Color(0.50f, 1.00f, 0.30f),
                    Isik = new Color(0.90f, 1.00f, 0.82f), Ortam = new Color(0.08f, 0.13f, 0.07f),
                    Sinir = new Color(1.00f, 0.40f, 0.25f),
                    BulutsuYogun = 1.45f
                };
                case HaritaPaleti.Gezgin: return new Palet
                {
                    Bulutsu1 = new Color(0.07f, 0.10f, 0.20f),
                    Bulutsu2 = new Color(0.26f, 0.02f, 0.03f),
                    Yildiz = new Color(0.85f, 0.90f, 1.00f),
                    Gezegen1 = new Color(0.10f, 0.12f, 0.18f),
                    Gezegen2 = new Color(0.70f, 0.78f, 0.90f),
                    Atmosfer = new Color(1.00f, 0.30f, 0.25f),
                    Isik = new Color(0.90f, 0.93f, 1.00f), Ortam = new Color(0.10f, 0.10f, 0.14f),
                    Sinir = new Color(1.00f, 0.35f, 0.30f),
                    BulutsuYogun = 1.25f
                };
                case HaritaPaleti.ArseneliSerbest: return new Palet
                {
                    Bulutsu1 = new Color(0.46f, 0.06f, 0.01f),
                    Bulutsu2 = new Color(0.36f, 0.20f, 0.01f),
                    Yildiz = new Color(1.00f, 0.80f, 0.55f),
                    Gezegen1 = new Color(0.25f, 0.03f, 0.01f), Gezegen2 = new Color(1.00f, 0.55f, 0.12f),
                    Atmosfer = new Color(1.00f, 0.45f, 0.10f),
                    Isik = new Color(1.00f, 0.84f, 0.68f), Ortam = new Color(0.19f, 0.08f, 0.05f),
                    Sinir = new Color(1.00f, 0.60f, 0.15f),
                    BulutsuYogun = 1.70f
                };
                case HaritaPaleti.Tunel: return new Palet
                {
                    Bulutsu1 = new Color(0.30f, 0.05f, 0.03f),
                    Bulutsu2 = new Color(0.28f, 0.12f, 0.02f),
                    Yildiz = new Color(1.00f, 0.85f, 0.70f),
                    Gezegen1 = new Color(0.35f, 0.10f, 0.05f), Gezegen2 = new Color(0.95f, 0.45f, 0.15f),
                    Atmosfer = new Color(1.00f, 0.45f, 0.20f),
                    Isik = new Color(1.00f, 0.85f, 0.72f), Ortam = new Color(0.16f, 0.09f, 0.08f),
                    Sinir = new Color(1.00f, 0.45f, 0.25f),
                    BulutsuYogun = 1.00f
                };
                case HaritaPaleti.Sarkacli: return new Palet
                {
                    Bulutsu1 = new Color(0.16f, 0.10f, 0.025f),
                    Bulutsu2 = new Color(0.015f, 0.09f, 0.11f),
                    Yildiz = new Color(1.00f, 0.95f, 0.75f),
                    Gezegen1 = new Color(0.30f, 0.20f, 0.08f), Gezegen2 = new Color(0.95f, 0.82f, 0.45f),
                    Atmosfer = new Color(1.00f, 0.82f, 0.45f),
                    Isik = new Color(1.00f, 0.96f, 0.80f), Ortam = new Color(0.12f, 0.13f, 0.08f),
                    Sinir = new Color(1.00f, 0.85f, 0.30f),
                    BulutsuYogun = 0.85f
                };
                case HaritaPaleti.Camlik: return new Palet
                {
                    Bulutsu1 = new Color(0.16f, 0.04f, 0.28f),
                    Bulutsu2 = new Color(0.03f, 0.08f, 0.26f),
                    Yildiz = new Color(0.85f, 0.85f, 1.00f),
                    Gezegen1 = new Color(0.20f, 0.10f, 0.35f), Gezegen2 = new Color(0.75f, 0.55f, 0.95f),
                    Atmosfer = new Color(0.70f, 0.50f, 1.00f),
                    Isik = new Color(0.92f, 0.90f, 1.00f), Ortam = new Color(0.11f, 0.09f, 0.16f),
                    Sinir = new Color(0.70f, 0.50f, 1.00f),
                    BulutsuYogun = 1.10f
                };
                case HaritaPaleti.Kai:
                    return new Palet
                    {
                        Bulutsu1 = new Color(0.25f, 0, 0.06f),
                        Bulutsu2 = new Color(0.06f, 0, 0.08f),
                        Yildiz = new Color(1f, 0.7f, 0.75f),
                        Gezegen1 = new Color(0.05f, 0.02f, 0.03f), Gezegen2 = new Color(0.6f, 0.05f, 0.12f),
                        Atmosfer = new Color(1, 0.1f, 0.3f),
                        Isik = new Color(1f, 0.75f, 0.75f), Ortam = new Color(0.12f, 0.05f, 0.07f),
                        Sinir = new Color(1f, 0.2f, 0.35f),
                        BulutsuYogun = 1.2f
                    };
                // Any HaritaPaleti value without its own case lands here. Such a value still gets
                // a complete palette, with density 1, instead of a default struct with black
                // colours.
                default:
                    return new Palet
                    {
                        Bulutsu1 = new Color(0.03f, 0.1f, 0.28f),
                        Bulutsu2 = new Color(0.02f, 0.2f, 0.24f),
                        Yildiz = new Color(0.75f, 0.88f, 1f),
                        Gezegen1 = new Color(0.1f, 0.22f, 0.45f), Gezegen2 = new Color(0.75f, 0.9f, 1f),
                        Atmosfer = new Color(0.45f, 0.8f, 1f),
                        Isik = new Color(0.95f, 0.97f, 1f), Ortam = new Color(0.09f, 0.12f, 0.17f),
                        Sinir = new Color(0.3f, 0.65f, 1f),
                        BulutsuYogun = 1f
                    };
            }//switch
        }//Al
    }//Palet
}//Miteria.Oyun
