/*
 * Shows a small action menu for a named pilot near a given screen point. Ac rebuilds the action
 * list from friend, block and server-support state. It clamps the box inside the parent layer,
 * then shows a full-screen curtain and sets the manager's MenuAcik flag. Kapat hides the curtain
 * and clears that flag. Guncelle closes the menu when the flag was cleared elsewhere or the game
 * screen was left. Every action button closes the menu before running its action.
 */
using System;
using Miteria.Ortak;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>Pilotun üstüne tıklanınca açılan küçük eylem menüsü.
    /// Tıklanan yere yakın durur; tam ekran saydam perde dokununca kapanır.</summary>
    public sealed class OyuncuMenusu
    {
        private const float Genislik = 290;
        private readonly VisualElement _perde;
        private readonly VisualElement _kutu;
        private readonly VisualElement _liste;
        private readonly Label _baslik;
        /// <summary>
        /// Mirrors whether the curtain is shown; Ac and Kapat keep OyunYoneticisi.MenuAcik in step
        /// with it.
        /// </summary>
        private bool _acik;

        public OyuncuMenusu(VisualElement ust)
        {
            // Perde: dışına dokununca kapan.
            _perde = Arayuz.Kutu("tam");
            _perde.pickingMode = PickingMode.Position;
            _perde.style.display = DisplayStyle.None;
            _perde.RegisterCallback<PointerDownEvent>(e =>
            {
                if (e.target == _perde) Kapat();              // kutunun içine basınca değil, dışına basınca
            });
            ust.Add(_perde);

            _kutu = Arayuz.Kutu("panel", "panel-ust-cizgi");
            _kutu.name = "oyuncu-menusu";
            _kutu.pickingMode = PickingMode.Position;
            _kutu.style.position = Position.Absolute;
            _kutu.style.width = Genislik;
            _kutu.style.paddingTop = 8;
            _kutu.style.paddingBottom = 10;
            _kutu.style.backgroundColor = new Color(0.02f, 0.045f, 0.085f, 0.98f);

            _baslik = Arayuz.Yazi("", "yazi-orta");
            _baslik.AddToClassList("ceviri-yok");
            Arayuz.Baslik(_baslik);
            _baslik.style.marginBottom = 4;
            _kutu.Add(_baslik);

            _liste = Arayuz.Kutu();
            _kutu.Add(_liste);

            _perde.Add(_kutu);
        }

        public bool Acik { get { return _acik; } }

        private void Ekle(string metin, Action eylem, bool tehlike = false, bool etkin = true)
        {
            // The menu is closed before the action runs, so the action starts with the curtain
            // hidden and MenuAcik already false.
            var d = new Button(() => { Kapat(); eylem(); }) { text = metin };
            d.AddToClassList("dugme-ikincil");
            // Touch layouts get taller buttons, 50 instead of 40 pixels.
            d.style.height = DokunmatikPanel.Acik ? 50 : 40;
            d.style.fontSize = 16;
            d.style.marginTop = 4;
            if (tehlike) d.style.color = new Color(1f, 0.62f, 0.50f);
            d.SetEnabled(etkin);
            _liste.Add(d);
        }

        public void Ac(string ad, Vector2 konum, SohbetMesaji ileti = null)
        {
            var o = OyunYoneticisi.O;
            // Nothing opens when the manager is null, outside the game screen, for an empty name,
            // or for the player's own pilot name compared ignoring case.
            if (o == null || o.Ekran != Ekran.Oyunda || string.IsNullOrEmpty(ad) || string.Equals(ad, o.PilotAdi, StringComparison.OrdinalIgnoreCase)) return;
            var kim = ad;

            _baslik.text = kim;
            // The list is rebuilt on each open so it reflects the current friend and block state.
            _liste.Clear();

            // Sohbet kutusunu özel mesaj kısayoluyla ön-doldur.
            Ekle("ÖZEL MESAJ", () => o.Arayuz.SohbeteOdaklan("/f " + kim + " "));
            bool arkadas = false;
            if (o.Arkadaslar != null)
                foreach (var s in o.Arkadaslar.Satirlar)
                    if (string.Equals(s.Ad, kim, StringComparison.OrdinalIgnoreCase)) { arkadas = true; break; }
            bool engelli = o.Engelli(kim);
            // Add-friend is offered only to pilots who are neither already friends, matched
            // ignoring case, nor blocked.
            if (!arkadas && !engelli)
                Ekle("ARKADAŞ EKLE", () => o.ArkadasIslemi(ArkadasIslemTuru.Ekle, kim));

            bool destekli = o.EngelDestekli;
            // When the server lacks block support, the block and report buttons stay visible but
            // disabled, and a note is appended below them.
            if (engelli) Ekle("ENGELİ KALDIR", () => o.EngelIslemi(EngelIslemTuru.Kaldir, kim), false, destekli);
            else Ekle("ENGELLE", () => o.EngelIslemi(EngelIslemTuru.Ekle, kim), true, destekli);

            if (ileti != null) Ekle("BU İLETİYİ ŞİKÂYET ET", () => o.SikayetPenceresiAc(kim, ileti), true, destekli);
            Ekle("ŞİKÂYET ET", () => o.SikayetPenceresiAc(kim, null), true, destekli);
            if (!destekli)
            {
                var not = Arayuz.Yazi("Bu sunucu engelleme ve şikâyeti henüz desteklemiyor.", "yazi-mini");
                not.style.whiteSpace = WhiteSpace.Normal; not.style.marginTop = 6;
                _liste.Add(not);
            }

            // Taşmadan sığdır. The curtain is still hidden here and has no laid-out size, so what it
            // fills, its parent layer, is measured.
            float sw = _perde.parent.layout.width, sh = _perde.parent.layout.height;
            // Height is estimated, not measured: 56 pixels plus 44 per child, the note included,
            // so five children give 276.
            float tahmin = 56 + _liste.childCount * 44;
            // With a 1920-wide layer, x is clamped to 8..1622 so the 290-wide box stays 8 pixels
            // inside; a NaN or too narrow layer leaves x as clicked, and y is handled the same way
            // with the estimate.
            if (!float.IsNaN(sw) && sw > Genislik + 16) konum.x = Mathf.Clamp(konum.x, 8, sw - Genislik - 8);
            if (!float.IsNaN(sh) && sh > tahmin + 16) konum.y = Mathf.Clamp(konum.y, 8, sh - tahmin - 8);
            _kutu.style.left = konum.x; _kutu.style.top = konum.y;
            _perde.style.display = DisplayStyle.Flex;
            _acik = true;
            o.MenuAcik = true;
        }

        public void Kapat()
        {
            _acik = false;
            _perde.style.display = DisplayStyle.None;
            var o = OyunYoneticisi.O; if (o != null) o.MenuAcik = false;
        }

        public void Guncelle(OyunYoneticisi o)
        {
            // Closes the menu when something else has cleared MenuAcik or the game screen has been
            // left.
            if (_acik && (!o.MenuAcik || o.Ekran != Ekran.Oyunda)) Kapat();
        }
    }
}
