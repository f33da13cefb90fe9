/*
 * Keeps a focused text field above the on-screen keyboard on mobile platforms. `Guncelle` finds
 * the focused `TextField` and climbs to the child of the root that contains it. It then moves that
 * layer up with a `translate` style only, so the layout is left untouched. The layer and the
 * applied shift are remembered between calls. `Birak` clears them once focus leaves a text field,
 * the keyboard hides or another layer takes over.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    // Mobilde sanal klavye açılınca odaklanan metin alanını görünür tutar.
    // Kök'ün doğrudan çocuğu olan katman, layout değiştirilmeden yalnızca
    // çeviri (`translate`) ile yukarı kaydırılır.
    public sealed class KlavyeKaydirma
    {
        private const float Pay = 16f;
        private const float VarsayilanOran = 0.55f;

        private readonly VisualElement _kok;
        private VisualElement _kayan;
        private float _kayma;

        public KlavyeKaydirma(VisualElement kok) => _kok = kok;

        public void Guncelle(IPanel panel)
        {
            if (!Application.isMobilePlatform || panel == null) return;

            var f = panel.focusController.focusedElement as VisualElement;
            // Focus can sit on an inner element of the field, so an ancestor `TextField` also
            // counts.
            var metin = f as TextField ?? f?.GetFirstAncestorOfType<TextField>();
            if (metin == null || !TouchScreenKeyboard.visible) { Birak(); return; }

            float olcek = _kok.layout.height;
            if (olcek <= 0 || Screen.height <= 0) return;

            float klavYuk = TouchScreenKeyboard.area.height;
            // Converts the keyboard height from screen pixels to root units. For example, 800 of
            // 2000 pixels with a root 1000 high gives 400. When the reported height is 1 or less,
            // 55% of the root is assumed instead.
            float klavyeYuksekligi = klavYuk > 1f ? (klavYuk / Screen.height) * olcek : olcek * VarsayilanOran;

            // Hedef, görünen bölge (0..olcek - klavyeYuksekligi) içinde hesaplanır.
            var katman = Katman(metin);
            if (katman == null) return;
            if (_kayan != katman) { Birak(); _kayan = katman; }

            float gorunen = olcek - klavyeYuksekligi;
            // Adding the current shift back cancels the translation already baked into
            // `worldBound`. This yields the field's untranslated bottom, so repeated calls do not
            // compound the shift.
            float hedef = metin.worldBound.yMax - _kok.worldBound.yMin + _kayma;
            // With 600 visible and a field bottom at 700, the shift is 700 - 584 = 116. Fields
            // already above the margin get 0.
            float yeni = Mathf.Max(0f, hedef - (gorunen - Pay));
            yeni = Mathf.Min(yeni, gorunen); // en fazla görünen bölge kadar
            // Changes under half a unit are ignored, so the style is not rewritten every call.
            if (Mathf.Abs(yeni - _kayma) < .5f) return;

            _kayma = yeni;
            _kayan.style.translate = new Translate(0, -_kayma);
        }

        private void Birak()
        {
            if (_kayan != null) _kayan.style.translate = new Translate(0, 0);
            _kayan = null; _kayma = 0f;
        }

        // Odak elemanından, kök'ün doğrudan çocuğuna ulaşılana kadar yukarı çıkar.
        private UnityEngine.UIElements.VisualElement Katman(UnityEngine.UIElements.VisualElement e)
        {
            // Yields null if the element is not below `_kok`, and `Guncelle` then does nothing.
            for (; e != null && e.parent != _kok; e = e.parent)
            {
            }
            return e;
        }
    }
}
