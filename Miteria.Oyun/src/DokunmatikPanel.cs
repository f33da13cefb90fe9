/*
 * Builds two absolutely positioned groups of on-screen buttons that call into the OyunYoneticisi.O
 * singleton. The right column holds zoom, gate jump and targeting. The left row toggles the menu,
 * map and quest windows. The constructor adds both groups to the given parent once. Guncelle must
 * then run regularly to show or hide them together and to enable the gate button only near a gate.
 */
using System;
using Miteria.Ortak;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>Dokunmatik cihazlar için ekran düğmeleri.
    /// Yalnız oyundayken ve pencere açık değilken görünür.</summary>
    public sealed class DokunmatikPanel
    {
        private readonly VisualElement _sag;
        private readonly VisualElement _sol;
        private readonly Button _kapi;

        /// <summary>
        /// True on mobile platforms or when the "-dokunmatik" switch is given, so touch controls
        /// can be forced on elsewhere; OyuncuMenusu also reads it to size its buttons.
        /// </summary>
        public static bool Acik
        {
            get { return Application.isMobilePlatform || Komut.Var("-dokunmatik"); }
        }

        /// <summary>
        /// Creates a secondary-styled button of gen by yuk pixels, 132 by 64 unless given, with a
        /// dark translucent fill and rounded corners, that runs e on click.
        /// </summary>
        private static Button Dugme(string metin, Action e, float gen = 132, float yuk = 64)
        {
            var d = new Button(e) { text = metin };
            d.AddToClassList("dugme-ikincil");
            d.style.width = gen; d.style.height = yuk;
            d.style.fontSize = 20; d.style.marginTop = 8;
            d.style.backgroundColor = new Color(0.04f, 0.08f, 0.14f, 0.82f);
            d.style.borderTopLeftRadius = d.style.borderTopRightRadius =
            d.style.borderBottomLeftRadius = d.style.borderBottomRightRadius = 10;
            Arayuz.Baslik(d);
            return d;
        }

        public DokunmatikPanel(VisualElement ust)
        {
            // Sağ alt: yakınlaştırma + geçit + nişan
            _sag = Arayuz.Kutu();
            _sag.style.position = Position.Absolute;
            _sag.style.right = 400;
            _sag.style.bottom = 24;
            _sag.style.alignItems = Align.FlexEnd;

            var satir = Arayuz.Kutu("satir");
            satir.Add(Dugme("−", () => OyunYoneticisi.O.Takip.Yakinlas(1), 62, 56));
            var artir = Dugme("+", () => OyunYoneticisi.O.Takip.Yakinlas(-1), 62, 56);
            artir.style.marginLeft = 8;
            satir.Add(artir);
            _sag.Add(satir);

            _kapi = Dugme("GEÇİT", () => OyunYoneticisi.O.KapiAtla());
            _kapi.style.backgroundColor = new Color(0.10f, 0.35f, 0.60f, 0.9f);
            _sag.Add(_kapi);
            _sag.Add(Dugme("NİŞAN", () => OyunYoneticisi.O.EnYakinDusman()));
            ust.Add(_sag);

            // Sol: çekmece çubuğu — MENÜ / HARİTA / GÖREVLER
            _sol = Arayuz.Kutu("satir");
            _sol.style.position = Position.Absolute;
            _sol.style.left = 20;
            _sol.style.top = 258;                            // tekne göstergesinin altı
            // Each toggle reads its window flag before PencereleriKapat runs, so whatever that
            // call changes, the pressed window ends up in the opposite state from before the
            // press.
            var menu = Dugme("MENÜ", () => { var o = OyunYoneticisi.O; var a = !o.AyarlarAcik; o.PencereleriKapat(); o.AyarlarAcik = a; }, 124, 50);
            var harita = Dugme("HARİTA", () => { var o = OyunYoneticisi.O; var a = !o.HaritaAcik; o.PencereleriKapat(); o.HaritaAcik = a; }, 124, 50);
            var gorevler = Dugme("GÖREVLER", () => { var o = OyunYoneticisi.O; var a = !o.GorevAcik; o.PencereleriKapat(); o.GorevAcik = a; }, 136, 50);
            harita.style.marginLeft = 8; gorevler.style.marginLeft = 8;
            _sol.Add(menu); _sol.Add(harita); _sol.Add(gorevler);
            ust.Add(_sol);
        }

        public void Guncelle(OyunYoneticisi o)
        {
            bool acik = Acik && o.Ekran == Ekran.Oyunda && !o.PencereAcik;
            var d = acik ? DisplayStyle.Flex : DisplayStyle.None;
            // Both groups are always set to the same display value, so checking only _sag is
            // enough and avoids rewriting the styles every frame.
            if (_sag.style.display != d) { _sag.style.display = d; _sol.style.display = d; }
            // While hidden, the gate-distance scan is skipped and the gate button keeps its last
            // state.
            if (!acik) return;

            bool kapidaYakin = false;
            if (o.Harita != null && o.Benim != null)
            {
                Donusum.Haritaya(o.Benim.transform.position, out int mc, out int mb);
                // Compares squared map distances against 450 squared, using long so squaring large
                // differences cannot overflow int; a gate 300 units off on both axes gives 180000
                // < 202500, so it counts as near.
                foreach (var k in o.Harita.Kapilar)
                    if ((long)(k.X - mc) * (k.X - mc) + (long)(k.Y - mb) * (k.Y - mb) < 450L * 450L)
                    { kapidaYakin = true; break; }
            }
            // With no gate in range, or no map or own ship, the gate button is disabled and dimmed
            // to 45% opacity.
            _kapi.SetEnabled(kapidaYakin);
            _kapi.style.opacity = kapidaYakin ? 1f : 0.45f;
        }
    }
}
