/*
 * Builds a HUD panel listing the hangar's tasks and current voyage step, and redraws it only when
 * their progress changes. Guncelle runs repeatedly: it sets visibility, has Kirp measure the last
 * layout for SatirKirpici, and rebuilds the rows when the signature string changes. Clicking the
 * panel toggles the task window through OyunYoneticisi.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// HUD’da hangara ait görevleri (<i>G</i>) ve sefer adımını canlı olarak gösteren şerit;
    /// tamamlananlar da listede kalır.
    /// </summary>
    public sealed class GorevIzleyici
    {
        private readonly VisualElement _kok;
        private readonly VisualElement _liste;
        private readonly VisualElement _ust;
        private readonly SatirKirpici _kirpici;
        /// <summary>
        /// Signature of the last rows drawn; it starts null, so the first Guncelle with a hangar
        /// always builds them.
        /// </summary>
        private string _imza;

        public GorevIzleyici(VisualElement ust)
        {
            _ust = ust;
            _kok = Arayuz.Kutu("panel");
            _kok.pickingMode = PickingMode.Position;
            _kok.style.alignSelf = Align.Stretch;
            _kok.style.marginTop = 8;
            // Shrinking with a zero minimum height and hidden overflow lets the panel fit inside
            // its parent and clip rows past its bottom.
            _kok.style.flexShrink = 1;
            _kok.style.minHeight = 0;
            _kok.style.overflow = Overflow.Hidden;
            _kok.style.paddingTop = 6;
            _kok.style.paddingBottom = 8;
            _kok.style.backgroundColor = new Color(0.02f, 0.04f, 0.08f, 0.6f);
            _kok.RegisterCallback<ClickEvent>(_ =>
            {
                OyunYoneticisi o = OyunYoneticisi.O;
                // The toggled value is read before PencereleriKapat and assigned after it, so the
                // window ends opposite to its state at click time, whatever closing the windows
                // does to it.
                bool acik = !o.GorevAcik;
                o.PencereleriKapat();
                o.GorevAcik = acik;
            });
            _kok.tooltip = "Günlük görevler (G)";
            // Checked once at construction only.
            if (!DokunmatikPanel.Acik)
                _kok.Add(Arayuz.Yazi("GÖREVLER" + Tuslar.Ipucu(Eylem.Gorevler), "alan-baslik"));
            _liste = Arayuz.Kutu();
            // The list keeps its natural height so its overflow can be measured against the panel
            // rather than squashing rows.
            _liste.style.flexShrink = 0;
            _kok.Add(_liste);
            _kirpici = new SatirKirpici(_liste, _kok);
            ust.Add(_kok);
        }

        public void Guncelle(OyunYoneticisi o)
        {
            Hangar h = o.Hangar;
            _kok.style.display = (h != null && (h.Gorevler.Count > 0
                || Sefer.Adim(h.SeferAdim) != null))
                ? DisplayStyle.Flex : DisplayStyle.None;
            if (h == null) return;
            // Runs before the signature check so clipping follows layout changes even when the
            // data has not changed.
            Kirp();
            // For voyage step 2 at progress 3 and one task at 1 of 5, not taken, this gives
            // "2:3|1/5False".
            string imza = h.SeferAdim + ":" + h.SeferIlerleme + "|"
                + string.Join("|", h.Gorevler.ConvertAll(g => g.Ilerleme + "/" + g.Gereken + g.Alindi));
            if (imza == _imza) return;
            _imza = imza;
            _liste.Clear();
            // Öne dikilmiş sefer: günlük kotalarla karışmasın diye ilk satır
            SeferAdimi s = Sefer.Adim(h.SeferAdim);
            if (s != null)
            {
                // Progress can pass the requirement, so the displayed count is capped: 7 of 5
                // shows "5/5".
                bool bitti = h.SeferIlerleme >= s.Gereken;
                VisualElement seferSatiri = Arayuz.Kutu("satir");
                seferSatiri.style.marginTop = 3;
                seferSatiri.style.marginBottom = 4;
                Label st = Arayuz.Yazi((bitti ? "★ " : "◆ ") + "SEFER · " + Sefer.Hedef(s, o.BenimTaraf), "yazi-mini");
                st.style.color = bitti ? new Color(1f, 0.85f, 0.4f) : new Color(1f, 0.75f, 0.45f);
                st.style.flexShrink = 1;
                st.style.flexGrow = 1;
                st.style.flexBasis = 0;
                st.style.whiteSpace = WhiteSpace.Normal;
                seferSatiri.style.alignItems = Align.FlexStart;
                seferSatiri.Add(st);
                Label si = Arayuz.Yazi(Mathf.Min(h.SeferIlerleme, s.Gereken) + "/" + s.Gereken, "yazi-mini");
                si.style.flexShrink = 0;
                si.style.marginLeft = 8;
                seferSatiri.Add(si);
                _liste.Add(seferSatiri);
            }
            foreach (Gorev g in h.Gorevler)
            {
                VisualElement satir = Arayuz.Kutu("satir");
                // Alınanlar listede kalsın ama sönükçe
                satir.style.marginTop = 3;
                // Taken wins over finished, so a taken task shows ✓ even when it is also finished.
                Label l = Arayuz.Yazi((g.Alindi ? "✓ " : g.Bitti ? "★ " : "") + Gorevler.Metin(g), "yazi-mini");
                l.style.color = g.Alindi ? new Color(0.5f, 0.6f, 0.65f) : g.Bitti ? new Color(1f, 0.85f, 0.4f) : new Color(0.75f, 0.85f, 0.95f);
                l.style.flexShrink = 1;
                l.style.flexGrow = 1;
                l.style.flexBasis = 0;
                l.style.whiteSpace = WhiteSpace.Normal;
                satir.style.alignItems = Align.FlexStart;
                satir.Add(l);
                Label k = Arayuz.Yazi(g.Ilerleme + "/" + g.Gereken, "yazi-mini");
                k.style.flexShrink = 0;
                k.style.marginLeft = 8;
                satir.Add(k);
                _liste.Add(satir);
            }
            // The new rows have no layout yet, so zeros are passed; a later Kirp supplies real
            // measurements.
            _kirpici.Uygula(0f, 0f);
        }
        private void Kirp()
        {
            // Before the first layout, height is zero or NaN, and any measurement would be
            // meaningless.
            if (_kok.resolvedStyle.display == DisplayStyle.None
                || _kok.layout.height <= 0f || float.IsNaN(_kok.layout.height)) return;
            float ust = _kok.LocalToWorld(_kok.contentRect).yMax;
            VisualElement fazla = _kirpici.Fazla;
            // Takes the bottom of the Fazla element when it is shown and laid out, otherwise the
            // bottom of the list.
            float son = fazla.resolvedStyle.display == DisplayStyle.None || !(fazla.layout.height > 0f)
                ? _liste.worldBound.yMax : fazla.worldBound.yMax;
            float alt = _ust.LocalToWorld(_ust.contentRect).yMax;
            // First argument: how far the content reaches below the panel's content area. Second:
            // the parent's free space below the panel, minus its bottom margin.
            _kirpici.Uygula(son - ust, alt - _kok.worldBound.yMax - _kok.resolvedStyle.marginBottom);
        }
    }
}
