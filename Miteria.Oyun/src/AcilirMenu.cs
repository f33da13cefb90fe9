/*
 * Builds a pop-up list of rows over a button inside a HUD layer, places it above that button
 * within the layer's bounds, and runs the action of the row picked by click, number key or
 * drag-and-release. The last constructed instance is kept in the static O, which the static
 * helpers and Bagla go through. Ac rebuilds the rows from Oge items, Yerlestir positions the box,
 * and Sec closes the menu before running the row's Eylem. Bagla wires a button so a short press
 * runs its own action or toggles the menu, and a long press opens the menu, with Uzerinde and
 * Birak tracking the drag. MuhimmatOgeleri and DizilimOgeleri build Oge lists from game state for
 * Ac.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Düğmelerin üstünde açılan seçim listesi.
    /// Liste HUD katmanının çocuğu olduğundan o katmanın ölçüsünde kalır.
    /// Sürükleyip bırakma üzerindeki satırı seçer; kısa basış listeyi açık bırakır.</summary>
    public sealed class AcilirMenu
    {
        /// <summary>
        /// Data for one row: Ac turns it into row elements, and Sec reads Kilitli, Magaza and Eylem
        /// when the row is chosen.
        /// </summary>
        public sealed class Oge
        {
            /// <summary>
            /// Called once for each Ac, so every opening gets a fresh element.
            /// </summary>
            public System.Func<VisualElement> Simge; // null → simgesiz
            public string Ad;
            public string Rozet;
            public string Sag;
            public bool Secili;
            public bool Soluk;
            /// <summary>
            /// A row with Kilitli set and Magaza unset only plays a sound in Sec and leaves the
            /// menu open.
            /// </summary>
            public bool Kilitli;
            public bool Magaza;          // kilitli ama her zaman tıklanır (mağazaya götürür)
            public Color Renk = Color.white;
            public Action Eylem;
        }

        /// <summary>
        /// Minimum row height, also used for the height estimate before layout: 3 rows give 3 * 58
        /// + 44 = 218.
        /// </summary>
        public const float SatirYuksekligi = 58f;
        /// <summary>
        /// Used both as the box width and in Yerlestir's horizontal clamp, so the two stay
        /// consistent.
        /// </summary>
        public const float Genislik = 392f;

        /// <summary>
        /// Assigned in the constructor, so a later instance replaces an earlier one here.
        /// </summary>
        public static AcilirMenu O { get; private set; }

        public static bool Acik { get { return O != null && O._acik; } }

        /// <summary>Menünün son kapandığı an.</summary>
        public static float KapanisZamani = -10f;

        /// <summary>
        /// The button the menu is anchored to. Kapat clears it, and Bagla compares it with its own
        /// button to decide whether to close or open.
        /// </summary>
        public VisualElement Capa { get; private set; }

        private readonly VisualElement _perde;
        private readonly VisualElement _kutu;
        private readonly VisualElement _liste;
        private readonly Label _baslik;
        private readonly List<VisualElement> _satirlar = new List<VisualElement>();
        private readonly List<Oge> _ogeler = new List<Oge>();
        private bool _acik;
        /// <summary>
        /// Index of the highlighted row, where -1 means none.
        /// </summary>
        private int _vurgulu = -1;

        /// <summary>
        /// The backdrop covers the HUD layer and stays hidden until Ac, and the box with its title
        /// and row list sits inside it.
        /// </summary>
        public AcilirMenu(VisualElement hudKatmani)
        {
            O = this;
            _perde = new VisualElement { name = "acilir-menu-perde" };
            _perde.AddToClassList("tam");
            _perde.style.display = DisplayStyle.None;
            _perde.RegisterCallback<PointerDownEvent>(e =>
            {
                // Presses on the box or its rows bubble up to the backdrop, so only a press whose
                // target is the backdrop itself closes the menu.
                if (e.target == _perde) { Kapat(); e.StopPropagation(); }
            }, TrickleDown.NoTrickleDown);
            hudKatmani.Add(_perde);

            _kutu = new VisualElement { name = "acilir-menu" };
            _kutu.AddToClassList("zmenu");
            _kutu.style.position = Position.Absolute;
            _kutu.style.width = Genislik;
            _perde.Add(_kutu);

            _baslik = Arayuz.Yazi("", "zmenu-baslik");
            Arayuz.Baslik(_baslik);
            _kutu.Add(_baslik);

            _liste = Arayuz.Kutu();
            _kutu.Add(_liste);

            // The real box height is known only after layout, so the box is repositioned on every
            // size change.
            _kutu.RegisterCallback<GeometryChangedEvent>(_ => Yerlestir());
        }

        /// <summary>Listeyi düğmenin üstünde açar.</summary>
        public void Ac(VisualElement capa, string baslik, Color renk, List<Oge> ogeler)
        {
            Capa = capa;
            _baslik.text = baslik;
            _baslik.style.color = Color.Lerp(renk, Color.white, 0.45f);
            Gorsel.Kenar(_kutu, Gorsel.Saydam(renk, 0.55f), -1f);
            _kutu.style.borderTopColor = renk;

            // All three lists are cleared together so an index means the same row in _satirlar and
            // _ogeler, which the per-row callbacks and Rakam rely on.
            _liste.Clear();
            _satirlar.Clear();
            _ogeler.Clear();
            _vurgulu = -1;
            // Number labels appear only while the touch panel is not open, and a label of n
            // matches Rakam(n).
            bool tusluydu = !DokunmatikPanel.Acik;
            for (int i = 0; i < ogeler.Count; i++)
            {
                Oge o = ogeler[i];
                // Each row's callbacks capture their own copy of the index rather than the loop
                // variable.
                int sira = i;

                VisualElement satir = new VisualElement();
                satir.AddToClassList("zmenu-satir");
                satir.style.minHeight = SatirYuksekligi;
                if (o.Secili)
                {
                    satir.style.backgroundColor = Gorsel.Saydam(o.Renk, 0.16f);
                    Gorsel.Kenar(satir, Gorsel.Saydam(o.Renk, 0.75f), 1f);
                }
                if (tusluydu) satir.Add(Arayuz.Yazi((i + 1).ToString(), "zmenu-tus"));
                if (o.Simge != null)
                {
                    VisualElement s = o.Simge();
                    s.pickingMode = PickingMode.Ignore;
                    s.style.flexShrink = 0f;
                    if (o.Soluk) s.style.opacity = 0.45f;
                    satir.Add(s);
                }
                VisualElement gorev = Arayuz.Kutu();
                gorev.style.flexGrow = 1f;
                gorev.style.flexShrink = 1f;
                gorev.style.minWidth = 0f;
                gorev.style.marginLeft = 9f;
                gorev.style.justifyContent = Justify.Center;
                Label ad = Arayuz.Yazi(o.Ad, "zmenu-ad");
                // Dimmed rows get a fixed grey, and other rows blend Renk 55% toward white.
                ad.style.color = o.Soluk ? new Color(0.62f, 0.68f, 0.76f)
                                         : Color.Lerp(o.Renk, Color.white, 0.55f);
                Arayuz.Baslik(ad);
                gorev.Add(ad);
                if (!string.IsNullOrEmpty(o.Rozet))
                {
                    Label rozet = Arayuz.Yazi(o.Rozet, "zmenu-rozet");
                    rozet.style.color = o.Soluk ? new Color(0.50f, 0.56f, 0.64f)
                                                : Color.Lerp(o.Renk, new Color(0.8f, 0.86f, 0.94f), 0.55f);
                    gorev.Add(rozet);
                }
                satir.Add(gorev);
                if (o.Kilitli)
                {
                    Simge kilit = new Simge(SimgeTuru.Kilit, new Color(0.75f, 0.78f, 0.84f), 22f);
                    kilit.style.marginLeft = 6f;
                    satir.Add(kilit);
                }
                if (!string.IsNullOrEmpty(o.Sag))
                {
                    // Shop rows use a different class and keep that class's colour instead of the
                    // one set below.
                    Label sag = Arayuz.Yazi(o.Sag, o.Magaza ? "zmenu-magaza" : "zmenu-adet");
                    if (!o.Magaza)
                        sag.style.color = o.Soluk ? new Color(0.6f, 0.66f, 0.74f) : Color.white;
                    satir.Add(sag);
                }
                if (o.Secili)
                {
                    Simge s = new Simge(SimgeTuru.Tik, Gorsel.Olumlu, 24f);
                    s.style.marginLeft = 6f;
                    satir.Add(s);
                }

                satir.RegisterCallback<ClickEvent>(_ => Sec(sira));
                satir.RegisterCallback<PointerEnterEvent>(_ => Vurgula(sira));
                // The highlight is cleared only if this row still holds it, so entering the next
                // row before this one's leave event is not undone.
                satir.RegisterCallback<PointerLeaveEvent>(_ => { if (_vurgulu == sira) Vurgula(-1); });

                _liste.Add(satir);
                _satirlar.Add(satir);
                _ogeler.Add(o);
            }

            _acik = true;
            _perde.style.display = DisplayStyle.Flex;
            // Raises the backdrop above its siblings in the HUD layer.
            _perde.BringToFront();
            // Açılış geçişi için sınıf bir kare sonra eklenir.
            _kutu.RemoveFromClassList("zmenu-acik");
            // The delayed call also repositions the box, because by then the layout height may
            // replace the estimate.
            _kutu.schedule.Execute(() => { Yerlestir(); _kutu.AddToClassList("zmenu-acik"); }).StartingIn(16);
            // On the first opening the layout height is 0, so this placement uses the row-count
            // estimate.
            Yerlestir();
            if (Ses.O != null) Ses.O.Cal("tik", 0.4f, 0.9f);
        }

        private void Yerlestir()
        {
            // Skipped while closed, unanchored or detached from a panel, when the bounds would be
            // meaningless.
            if (!_acik || Capa == null || _perde.panel == null) return;
            Rect dugme = Capa.worldBound;
            Rect hud = _perde.worldBound;
            float ys = _kutu.layout.height > 0
                ? _kutu.layout.height
                : SatirYuksekligi * _satirlar.Count + 44f;
            // The box is centred on the button and clamped 8 px inside the layer. With a layer
            // spanning 0..1920 and a button centre at x 100, 100 - 196 = -96 becomes 8, and at the
            // right edge the limit is 1920 - 392 - 8 = 1520.
            float x = Mathf.Clamp(dugme.center.x - Genislik / 2f, hud.xMin + 8f, hud.xMax - Genislik - 8f);
            // The box bottom sits 10 px above the button top. A button top at 900 with height 218
            // gives y 672, and if that would pass the layer top the box is pinned 8 px below it
            // and may cover the button.
            float y = Mathf.Max(hud.yMin + 8f, dugme.yMin - 10f - ys);
            // left and top are relative to the backdrop, so the world point is converted into its
            // local space.
            Vector2 l = _perde.WorldToLocal(new Vector2(x, y));
            _kutu.style.left = l.x;
            _kutu.style.top = l.y;
        }

        public void Kapat()
        {
            // Repeated calls do nothing, so KapanisZamani keeps the first close time.
            if (!_acik) return;
            _acik = false;
            Capa = null;
            _perde.style.display = DisplayStyle.None;
            KapanisZamani = Time.unscaledTime;
        }

        /// <summary>
        /// Returns the first row whose world rectangle contains the point, or -1 when the point is
        /// off every row.
        /// </summary>
        private int Bul(Vector2 panel)
        {
            for (int i = 0; i < _satirlar.Count; i++)
                if (_satirlar[i].worldBound.Contains(panel)) return i;
            return -1;
        }

        private void Vurgula(int sira)
        {
            if (sira == _vurgulu) return;
            // Range-checks the old index before removing its highlight class.
            if (_vurgulu >= 0 && _vurgulu < _satirlar.Count) _satirlar[_vurgulu].RemoveFromClassList("zmenu-vurgu");
            _vurgulu = sira;
            if (sira >= 0) _satirlar[sira].AddToClassList("zmenu-vurgu");
        }

        /// <summary>Basılı tutarak sürüklenen işaretçinin üzerindeki satırı vurgular.</summary>
        public void Uzerinde(Vector2 panel)
        {
            if (!_acik) return;
            // A point off every row gives -1, which clears the highlight.
            Vurgula(Bul(panel));
        }

        /// <summary>Sürükleyip bırakıldı: üzerinde satır varsa onu uygular.</summary>
        public bool Birak(Vector2 panel)
        {
            if (!_acik) return false;
            int sira = Bul(panel);
            // Returns false off the rows, and Bagla then decides whether the menu closes.
            if (sira < 0) return false;
            Sec(sira);
            return true;
        }

        /// <summary>Satırın ekrandaki ortası.</summary>
        public Vector2 SatirOrtasi(int i)
        {
            // Out-of-range indices give Vector2.zero instead of throwing.
            if (i < 0 || i >= _satirlar.Count) return Vector2.zero;
            return _satirlar[i].worldBound.center;
        }

        public int SatirSayisi { get { return _satirlar.Count; } }

        /// <summary>Perdeye yapay bir dokunma gönderir; menü dışına dokunulmuş gibi işlenir.</summary>
        public void DenemeDisinaDokun()
        {
            // Builds a pooled pointer-down event aimed at the backdrop, so the constructor's
            // handler sees the backdrop as target and closes the menu. The event is disposed in
            // finally even if sending throws.
            PointerDownEvent e = PointerDownEvent.GetPooled(new Touch
            {
                fingerId = 0, position = new Vector2(4f, 4f), phase = UnityEngine.TouchPhase.Began
            }, EventModifiers.None);
            try { e.target = _perde; _perde.SendEvent(e); }
            finally { e.Dispose(); }
        }

        /// <summary>Rakam tuşu: kaçıncı satır.</summary>
        public void Rakam(int n)
        {
            if (!_acik) return;
            // n is 1-based like the row labels, so n 1 selects index 0, and numbers beyond the row
            // count are ignored.
            if (n >= 1 && n <= _ogeler.Count) Sec(n - 1);
        }

        private void Sec(int sira)
        {
            if (!_acik || sira < 0 || sira >= _ogeler.Count) return;
            Oge o = _ogeler[sira];
            // Locked rows without the shop flag give feedback and leave the menu open.
            if (o.Kilitli && !o.Magaza)
            {
                if (Ses.O != null) Ses.O.Cal("bildirim", 0.25f, 0.7f);
                return;
            }
            // Closing runs before Eylem, so a menu that Eylem opens through Ac is not closed
            // straight afterwards.
            Kapat();
            if (o.Eylem != null) o.Eylem();
        }

        /// <summary>Kısa basış kisa'yı çalıştırır (yoksa menüyü açar/kapatır); uzun basış menüyü açar,
        /// sürükleyip bırakılan satır uygulanır.</summary>
        public static void Bagla(VisualElement dugme, Action kisa, Action menuAc)
        {
            // This per-button state lives in the closures. basili is true from a left press until
            // its release, and buBasistaAcildi marks that a long press opened the menu during this
            // press.
            bool basili = false, buBasistaAcildi = false;
            int isaretci = -1;
            IVisualElementScheduledItem bekleyen = null;
            dugme.pickingMode = PickingMode.Position;

            Action<bool> gorunum = b => dugme.EnableInClassList("zmuh-basili", b);

            Action ac = () =>
            {
                // A click on the button the menu is already anchored to closes the menu instead of
                // reopening it.
                if (Acik && O.Capa == dugme) { O.Kapat(); return; }
                menuAc();
            };

            // Sağ tık menüyü doğrudan açar ya da kapatır.
            dugme.RegisterCallback<PointerDownEvent>(e =>
            {
                // The right button toggles the menu at once, without the long-press timer.
                if (e.button == 1)
                {
                    ac();
                    e.StopPropagation();
                    return;
                }
                if (e.button != 0) return;
                basili = true; buBasistaAcildi = false; isaretci = e.pointerId;
                // Capturing the pointer keeps move and up events coming to the button after the
                // pointer leaves it, which the drag onto rows needs.
                dugme.CapturePointer(isaretci);
                gorunum(true);
                // Stops any timer left from an earlier press so it cannot fire during this one.
                bekleyen?.Pause();
                // Uzun basış eşiği dolunca menü açılır.
                bekleyen = dugme.schedule.Execute(() =>
                {
                    // Fires after 250 ms when the button has no short action, or 400 ms when it
                    // has one, and does nothing if the press has ended or already opened the menu.
                    if (!basili || buBasistaAcildi) return;
                    buBasistaAcildi = true;
                    // A menu already open on this button is not rebuilt.
                    if (O == null || !O._acik || O.Capa != dugme) menuAc();
                }).StartingIn(kisa == null ? 250 : 400);
                e.StopPropagation();
            }, TrickleDown.NoTrickleDown);

            dugme.RegisterCallback<PointerMoveEvent>(e =>
            {
                // Moves count only after a long press has opened the menu, and they drive the row
                // highlight.
                if (basili && buBasistaAcildi && O != null) O.Uzerinde(e.position);
            }, TrickleDown.NoTrickleDown);

            dugme.RegisterCallback<PointerUpEvent>(e =>
            {
                // A release with no tracked left press, such as after a right click or a lost
                // capture, is ignored.
                if (!basili || e.button != 0) return;
                basili = false;
                gorunum(false);
                bekleyen?.Pause();
                if (dugme.HasPointerCapture(isaretci)) dugme.ReleasePointer(isaretci);
                bool birakistaIcinde = dugme.worldBound.Contains(e.position);
                // After a long press, a release on the button itself leaves the menu open so rows
                // can still be tapped.
                if (buBasistaAcildi)
                {
                    // Sürükleyip bıraktı: satır üzerinde değilse ve düğmeden çıktıysa menü kapanır.
                    if (O != null && !O.Birak(e.position) && !birakistaIcinde) O.Kapat();
                }
                else if (birakistaIcinde)
                {
                    // A short press with its own action closes any open menu and runs that action,
                    // and without one the press toggles the menu.
                    if (kisa != null)
                    {
                        if (Acik) O.Kapat();
                        kisa();
                        if (Ses.O != null) Ses.O.Cal("tik", 0.5f, 1f);
                    }
                    else ac();
                }
                e.StopPropagation();
            }, TrickleDown.NoTrickleDown);

            // Losing capture or cancelling resets the press and stops the timer. buBasistaAcildi
            // is reset on the next press instead.
            dugme.RegisterCallback<PointerCaptureOutEvent>(_ =>
            {
                basili = false;
                gorunum(false);
                bekleyen?.Pause();
            }, TrickleDown.NoTrickleDown);

            dugme.RegisterCallback<PointerCancelEvent>(_ =>
            {
                basili = false;
                gorunum(false);
                bekleyen?.Pause();
            }, TrickleDown.NoTrickleDown);
        }

        /// <summary>Verilen türdeki mühimmatların satırları: eldeki seçilir, seviyesi yetmeyen kilitlidir,
        /// eldeki kalmayan mağazaya götürür.</summary>
        public static List<Oge> MuhimmatOgeleri(OyunYoneticisi o, MuhimmatTuru tur)
        {
            // Gives one row per entry of the requested type, in the order of MuhimmatTanimi.Hepsi.
            List<Oge> ogeler = new List<Oge>();
            ushort secili = o.SeciliMuhimmat(tur);
            // The level defaults to 1 when no player info is loaded.
            int seviye = o.Bilgi != null ? o.Bilgi.Seviye : 1;
            foreach (MuhimmatTanimi m in MuhimmatTanimi.Hepsi)
            {
                if (m.Tur != tur) continue;
                // The lambdas capture this copy rather than the foreach variable.
                MuhimmatTanimi mt = m;
                int adet = o.MuhimmatAdet(m.No);
                // A row is locked only when none is owned and the level is too low, so owned items
                // are never locked.
                bool kilitli = adet <= 0 && seviye < m.Seviye;
                // An explicit m.Renk wins. Otherwise lasers use the player's laser colour, or the
                // side colour when there is no player object, and other types use MuhimmatRengi.
                Color renk = m.Renk != 0 ? GemiGorunumu.RgbRenk(m.Renk)
                    : tur == MuhimmatTuru.Lazer ? (o.Benim != null ? o.Benim.LazerRenk : Renkler.Taraf(o.BenimTaraf))
                    : Gorsel.MuhimmatRengi(m);
                Oge oge = new Oge
                {
                    Ad = Metin.Buyuk(m.Ad),
                    Rozet = Gorsel.MuhimmatGorevi(m),
                    Renk = renk,
                    Secili = adet > 0 && m.No == secili,
                    Soluk = adet <= 0,
                    Kilitli = kilitli,
                    Simge = () => new Simge(Gorsel.MuhimmatSimgesi(tur), renk, 40f)
                        { Varyant = tur == MuhimmatTuru.Lazer ? mt.Gorsel : mt.No }
                };
                // Owned rows show the count and select the item, locked rows show the required
                // level and have no action, and the rest open the shop on a tab chosen by Premium.
                if (adet > 0)
                {
                    oge.Sag = Arayuz.Sayi(adet);
                    oge.Eylem = () => o.MuhimmatSec(mt.No);
                }
                else if (kilitli)
                {
                    oge.Sag = "Sv " + m.Seviye;
                }
                else
                {
                    oge.Sag = "MAĞAZADA AL";
                    oge.Magaza = true;
                    oge.Eylem = () => MagazayiAc(o, mt.Premium ? KristalMagazasi.Sekme.Imha : KristalMagazasi.Sekme.Bomba);
                }
                ogeler.Add(oge);
            }
            return ogeler;
        }

        /// <summary>
        /// The tab is stored before the other windows close and the hangar is requested, so the
        /// shop opens on that tab.
        /// </summary>
        public static void MagazayiAc(OyunYoneticisi o, KristalMagazasi.Sekme sekme)
        {
            KristalMagazasi.AcilacakSekme = sekme;
            o.PencereleriKapat();
            o.MagazaAcik = true;
            o.HangarIste();
        }

        /// <summary>Dört dizilimin satırları; seçili olan altın renkte gösterilir.</summary>
        public static List<Oge> DizilimOgeleri(OyunYoneticisi o)
        {
            List<Oge> ogeler = new List<Oge>();
            Color renk = new Color(0.45f, 0.85f, 1f);
            // Falls back to index 0 when no hangar data exists.
            int mevcut = o.Hangar != null ? o.Hangar.Dizilim : 0;
            // Values 0 to 3 are cast to Dizilim, and the value equal to the current index is
            // marked as selected.
            for (int d = 0; d < 4; d++)
            {
                Dizilim dz = (Dizilim)d;
                // Captured by Eylem and sent as the selected index in the hangar request.
                int sira = d;
                bool secili = mevcut == d;
                ogeler.Add(new Oge
                {
                    Ad = Metin.Buyuk(Atolye.DizilimAdi(dz)),
                    Rozet = Atolye.DizilimAciklama(dz),
                    Renk = secili ? Gorsel.Altin : renk,
                    Secili = secili,
                    Simge = () => new DizilimSimgesi(dz, secili ? Gorsel.Altin : renk, 42f),
                    Eylem = () => o.HangarIslemi(HangarIslemTuru.DizilimSec, sira, 0, 0)
                });
            }
            return ogeler;
        }
    }
}
