/*
 * Builds the game's UI Toolkit visuals in code: a colour palette, four procedural textures (a
 * radial glow, a vertical fade, a horizontal fade and a centred strip), and factory methods that
 * assemble cards, badges, value bars, buttons, tabs and section headers. Each texture is generated
 * on its first access, cached in a static field and then shared by every element that shows it;
 * Hale and Gecis place those white textures behind elements and tint them, which stands in for
 * gradients. Kenar, Kose and Dolgu set border, radius and padding on all four sides and are reused
 * by the factories. Sekme creates named children that SekmeBoya later finds by name to repaint the
 * tab. A final group maps item and ammo definitions, and detail-label prefixes, to colours, icons
 * and short role strings.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// Oyunun görsel dili. Kod tarafından çizilen hale dokuları, geçişler, gösterge kartları ve
    /// düğmeler bu sınıfta. Tüm ekranlar ortak parçaları buradan alır.
    ///
    /// USS'te gradyan yok; bunların yerini kodla çizilen haleler ve
    /// unityBackgroundImageTintColor ile elde edilen geçişler alıyor.
    /// </summary>
    public static class Gorsel
    {
        // Renk paleti.
        public static readonly Color Altin = new Color(1f, 0.80f, 0.36f);
        public static readonly Color AltinAcik = new Color(1f, 0.92f, 0.66f);
        public static readonly Color Kristal = new Color(0.56f, 0.64f, 1f);
        public static readonly Color KristalAcik = new Color(0.80f, 0.86f, 1f);
        public static readonly Color Mor = new Color(0.72f, 0.48f, 1f);
        public static readonly Color Camgobegi = new Color(0.40f, 0.88f, 1f);
        public static readonly Color Tehlike = new Color(1f, 0.45f, 0.40f);
        public static readonly Color Olumlu = new Color(0.45f, 1f, 0.62f);
        public static readonly Color Soluk = new Color(0.62f, 0.70f, 0.80f);
        public static readonly Color Yazi = new Color(0.90f, 0.94f, 1f);
        /// <summary>
        /// The alpha of 0.96 leaves the panel base slightly see-through; unselected cards use it as
        /// is, and selected cards blend from it.
        /// </summary>
        public static readonly Color Zemin = new Color(0.035f, 0.06f, 0.115f, 0.96f);

        /// <summary>
        /// Keeps the RGB and replaces only alpha, e.g. Saydam(Altin, 0.5f) gives (1, 0.80, 0.36,
        /// 0.5).
        /// </summary>
        public static Color Saydam(Color c, float a) => new Color(c.r, c.g, c.b, a);

        /// <summary>
        /// Scales RGB by k and sets alpha separately, so the input alpha is dropped; e.g.
        /// Koyu(Tehlike, 0.5f) gives (0.5, 0.225, 0.2, 1).
        /// </summary>
        public static Color Koyu(Color c, float k, float a = 1f) => new Color(c.r * k, c.g * k, c.b * k, a);

        // ================================================================ araçlar

        static Texture2D _hale, _dikey, _yatay, _isik;

        /// <summary>Beyaz ve saydam olan ışık yumağı.</summary>
        public static Texture2D HaleDokusu
        {
            get
            {
                // Built only once and then reused; HideAndDontSave keeps the generated texture out
                // of the hierarchy and out of saved scenes.
                if (_hale != null) return _hale;
                const int r = 96;
                _hale = new Texture2D(r, r, TextureFormat.RGBA32, false)
                {
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = FilterMode.Bilinear,
                    hideFlags = HideFlags.HideAndDontSave,
                };
                Color32[] px = new Color32[r * r];
                for (int y = 0; y < r; y++)
                    for (int x = 0; x < r; x++)
                    {
                        // Maps each pixel centre into [-1, 1] on both axes, so d is 1 at the
                        // centre and falls to 0 at radius 1; the corners lie beyond radius 1 and
                        // clamp to 0.
                        float dx = ((x + 0.5f) / r) * 2f - 1f, dy = ((y + 0.5f) / r) * 2f - 1f;
                        float d = Mathf.Clamp01(1f - Mathf.Sqrt(dx * dx + dy * dy));
                        // Smoothstep of d multiplied by d again gives a steeper falloff than
                        // smoothstep alone: at d = 0.5 the alpha is 0.5 × 0.5 = 0.25, while the
                        // centre stays at 1.
                        float a = d * d * (3f - 2f * d) * d;
                        px[y * r + x] = new Color(1f, 1f, 1f, a);
                    }
                _hale.SetPixels32(px);
                // No mipmaps are built, and the CPU copy is released, so the texture cannot be
                // written again afterwards; this is why it is built once and cached.
                _hale.Apply(false, true);
                return _hale;
            }
        }

        /// <summary>Dikey olarak şeffaflaşır: yukarısı boya, aşağısı saydam.</summary>
        public static Texture2D DikeyGecis
        {
            get
            {
                if (_dikey != null) return _dikey;
                _dikey = new Texture2D(1, 64, TextureFormat.RGBA32, false)
                {
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = FilterMode.Bilinear,
                    hideFlags = HideFlags.HideAndDontSave,
                };
                for (int y = 0; y < 64; y++)
                {
                    // Row 0 is the bottom row of a Unity texture, so alpha rises from 0 at the
                    // bottom to 1 at the top; squaring puts the midpoint (t ≈ 0.5) at about 0.25.
                    float t = y / 63f;
                    _dikey.SetPixel(0, y, new Color(1f, 1f, 1f, t * t));
                }
                _dikey.Apply(false, true);
                return _dikey;
            }
        }

        /// <summary>Yatay olarak şeffaflaşır: soldaki boya, sağdaki saydam.</summary>
        public static Texture2D YatayGecis
        {
            get
            {
                if (_yatay != null) return _yatay;
                _yatay = new Texture2D(64, 1, TextureFormat.RGBA32, false)
                {
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = FilterMode.Bilinear,
                    hideFlags = HideFlags.HideAndDontSave,
                };
                for (int x = 0; x < 64; x++)
                {
                    // Reversed ramp: x = 0 is fully opaque and x = 63 fully transparent, squared
                    // like the vertical fade.
                    float t = 1f - x / 63f;
                    _yatay.SetPixel(x, 0, new Color(1f, 1f, 1f, t * t));
                }
                _yatay.Apply(false, true);
                return _yatay;
            }
        }

        /// <summary>
        /// Ortası dolu, uçlara doğru şeffaflaşan bir şerit.
        /// </summary>
        public static Texture2D IsikSeridi
        {
            get
            {
                if (_isik != null) return _isik;
                _isik = new Texture2D(64, 1, TextureFormat.RGBA32, false)
                {
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = FilterMode.Bilinear,
                    hideFlags = HideFlags.HideAndDontSave,
                };
                for (int x = 0; x < 64; x++)
                {
                    // u is 0 at both ends (x = 0 and x = 63 give |0 − 1| = |2 − 1| = 1) and nearly
                    // 1 at the middle; cubing makes the edges fall off fast, e.g. x = 16 gives u ≈
                    // 0.51 and an alpha of about 0.13.
                    float u = 1f - Mathf.Abs(x / 31.5f - 1f);
                    _isik.SetPixel(x, 0, new Color(1f, 1f, 1f, u * u * u));
                }
                _isik.Apply(false, true);
                return _isik;
            }
        }

        /// <summary>
        /// Bir öğenin arkasına, ortalanmış olarak konan ışık parçası.
        /// </summary>
        public static VisualElement Hale(Color renk, float boy, float guc = 0.55f)
        {
            // Returned without a parent; the caller adds it. Absolute position means it takes no
            // space in the parent's layout.
            var e = Arayuz.Kutu();
            e.style.position = Position.Absolute;
            e.style.width = boy;
            e.style.height = boy;
            // Centring: left and top at 50% move the corner to the parent's centre, and negative
            // margins of half the size pull it back, e.g. boy = 100 gives margins of −50.
            e.style.left = new Length(50f, LengthUnit.Percent);
            e.style.top = new Length(50f, LengthUnit.Percent);
            e.style.marginLeft = -boy * 0.5f;
            e.style.marginTop = -boy * 0.5f;
            e.style.backgroundImage = new StyleBackground(HaleDokusu);
            // The texture is white, so the tint sets the hue, and the tint alpha (guc) scales the
            // glow's own alpha.
            e.style.unityBackgroundImageTintColor = Saydam(renk, guc);
            return e;
        }

        /// <summary>Bir öğeyi doygun bir renkten şeffaflığa yumuşatır.</summary>
        public static void Gecis(VisualElement e, Color renk, bool yatay = false)
        {
            // Replaces any background image already on the element; the horizontal strip is used
            // when yatay is true, otherwise the vertical one.
            e.style.backgroundImage = new StyleBackground(yatay ? YatayGecis : DikeyGecis);
            e.style.unityBackgroundImageTintColor = renk;
            // Stretches the 1×64 or 64×1 strip over the whole element, so the fade always spans
            // its full height or width.
            e.style.backgroundSize = new StyleBackgroundSize(
                new BackgroundSize(Length.Percent(100f), Length.Percent(100f)));
        }

        // Dikey kaydırma; yatay kaydırma çubuğu gizli.
        public static ScrollView Kaydir()
            => new ScrollView(ScrollViewMode.Vertical)
            {
                horizontalScrollerVisibility = ScrollerVisibility.Hidden,
            };

        /// <summary>
        /// A negative thickness (the default) changes only the colours and leaves widths to the
        /// stylesheet; 0 is a real width and removes the border.
        /// </summary>
        public static void Kenar(VisualElement e, Color c, float kalinlik = -1f)
        {
            e.style.borderLeftColor = e.style.borderRightColor =
                e.style.borderBottomColor = e.style.borderTopColor = c;
            if (kalinlik >= 0f)
            {
                e.style.borderLeftWidth = e.style.borderRightWidth =
                    e.style.borderBottomWidth = e.style.borderTopWidth = kalinlik;
            }
        }

        /// <summary>
        /// Gives all four corners the same radius.
        /// </summary>
        public static void Kose(VisualElement e, float r)
        {
            e.style.borderTopLeftRadius = e.style.borderTopRightRadius =
                e.style.borderBottomLeftRadius = e.style.borderBottomRightRadius = r;
        }

        /// <summary>
        /// The horizontal value goes to left and right padding, the vertical value to top and
        /// bottom.
        /// </summary>
        public static void Dolgu(VisualElement e, float yatay, float dikey)
        {
            e.style.paddingLeft = yatay;
            e.style.paddingRight = yatay;
            e.style.paddingTop = dikey;
            e.style.paddingBottom = dikey;
        }

        // ================================================================ parçalar

        /// <summary>
        /// Büyük panel. Renkli kenar + içeride yayılan ışık geçişi.
        /// <paramref name="tikla"/> verilirse seçilebilir kart olur.
        /// </summary>
        public static VisualElement Kart(Color renk, Action tikla = null, bool secili = false)
        {
            // Resting border: every side at 0.30 alpha (0.95 when selected), after which the top
            // side alone is raised to 0.75 (1 when selected).
            var k = Arayuz.Kutu("zk");
            var sakin = Saydam(renk, secili ? 0.95f : 0.30f);
            Kenar(k, sakin);
            k.style.borderTopColor = Saydam(renk, secili ? 1f : 0.75f);
            // A selected card's background moves 55% of the way from Zemin toward the card colour
            // darkened to 32%.
            k.style.backgroundColor = secili ? Color.Lerp(Zemin, Koyu(renk, 0.32f), 0.55f) : Zemin;

            // Inner glow child: the vertical fade makes the colour strongest at the top, at 0.16
            // alpha or 0.34 when selected.
            var isik = Arayuz.Kutu("zk-isik");
            Gecis(isik, Saydam(renk, secili ? 0.34f : 0.16f));
            k.Add(isik);

            // Only clickable cards get pointer handling; picking by position lets the card itself
            // receive the pointer events.
            if (tikla != null)
            {
                k.pickingMode = PickingMode.Position;
                k.AddManipulator(new Clickable(tikla));
                k.RegisterCallback<PointerEnterEvent>(_ =>
                {
                    // Hover puts all four borders at the colour lightened 25% toward white, fully
                    // opaque, and enlarges the card by 2%.
                    Kenar(k, Saydam(Color.Lerp(renk, Color.white, 0.25f), 1f));
                    k.style.scale = new Scale(new Vector3(1.02f, 1.02f, 1f));
                });
                k.RegisterCallback<PointerLeaveEvent>(_ =>
                {
                    // Kenar must run before the top-border line, since it would otherwise
                    // overwrite the brighter top edge of the resting state.
                    Kenar(k, sakin);
                    k.style.borderTopColor = Saydam(renk, secili ? 1f : 0.75f);
                    k.style.scale = new Scale(Vector3.one);
                });
                // Registered in the trickle-down phase, so the press shrink still runs when a
                // child such as the glow is the event target.
                k.RegisterCallback<PointerDownEvent>(_ => k.style.scale = new Scale(new Vector3(0.975f, 0.975f, 1f)), TrickleDown.TrickleDown);
                k.RegisterCallback<PointerUpEvent>(_ => k.style.scale = new Scale(Vector3.one), TrickleDown.TrickleDown);
            }
            return k;
        }

        /// <summary>
        /// Yatay küçük rozet: isteğe bağlı simge ve metin.
        /// </summary>
        public static VisualElement Rozet(string metin, Color renk, bool dolu = false, SimgeTuru simge = SimgeTuru.Yok,
            float yazi = 17f, bool yildizli = false)
        {
            // Aligning to flex-start stops the badge from stretching along the parent's cross
            // axis.
            var r = Arayuz.Kutu("satir", "zrozet");
            r.style.alignSelf = Align.FlexStart;
            // A filled badge uses the colour darkened to 55% with white text and a full border; an
            // outline badge uses a 13% tint, text lightened 35% and a 0.45-alpha border.
            r.style.backgroundColor = dolu ? Koyu(renk, 0.55f, 0.95f) : Saydam(renk, 0.13f);
            Kenar(r, Saydam(renk, dolu ? 1f : 0.45f));
            if (simge != SimgeTuru.Yok)
            {
                // The icon is 3 units larger than the text size.
                var s = new Simge(simge, dolu ? Color.white : renk, yazi + 3f);
                s.style.marginRight = 5f;
                r.Add(s);
            }
            var l = Arayuz.Yazi(metin, "zrozet-yazi");
            l.style.fontSize = yazi;
            l.style.color = dolu ? Color.white : Color.Lerp(renk, Color.white, 0.35f);
            r.Add(l);
            if (yildizli)
            {
                // A starred badge (premium, best, selected) carries a small star pinned to its
                // top-right corner, over its own icon.
                r.AddToClassList("zrozet-yildizli");
                // Star size and offset follow the text size: with yazi = 17 the star is 10.2 and
                // sits 5.1 beyond the top and right edges.
                var y = new Simge(SimgeTuru.Yildiz8, Color.Lerp(renk, Color.white, 0.5f), yazi * 0.6f);
                y.style.position = Position.Absolute;
                y.style.top = -yazi * 0.3f;
                y.style.right = -yazi * 0.3f;
                r.Add(y);
            }
            return r;
        }

        /// <summary>
        /// Üstün / eşit / geride bildiren küçük bir gösterge.
        /// </summary>
        public static VisualElement FarkRozeti(string fark, int yon, float yazi = 18f)
        {
            // Only the sign of yon matters: positive is green with an up arrow, negative is red
            // with a down arrow, and zero is grey with no arrow.
            Color renk = yon > 0 ? Olumlu : yon < 0 ? Tehlike : Soluk;
            var r = Arayuz.Kutu("satir");
            r.style.marginLeft = 8f;
            // Not shrinking keeps the difference readable when the row runs short of space.
            r.style.flexShrink = 0f;
            if (yon != 0)
            {
                var s = new Simge(yon > 0 ? SimgeTuru.OkYukari : SimgeTuru.OkAsagi, renk, yazi * 0.8f);
                s.style.marginRight = 3f;
                r.Add(s);
            }
            var l = Arayuz.Yazi(fark, "yazi-deger");
            l.style.fontSize = yazi;
            l.style.color = renk;
            r.Add(l);
            return r;
        }

        /// <summary>
        /// İki satırlı gösterge: üstte simge, etiket, değer ve isteğe bağlı fark; altında renkli bir çubuk.
        /// </summary>
        public static VisualElement DegerCubugu(string etiket, string deger, float oran, Color renk,
            SimgeTuru simge = SimgeTuru.Yok, string fark = null, int yon = 0, float onceki = -1f, float yazi = 19f)
        {
            // Top row: optional icon, label, spacer, value and optional difference badge; a
            // coloured bar goes beneath it.
            var kutu = Arayuz.Kutu("zdeger");
            var ust = Arayuz.Kutu("satir");
            if (simge != SimgeTuru.Yok)
            {
                var s = new Simge(simge, renk, yazi + 5f);
                s.style.marginRight = 7f;
                ust.Add(s);
            }
            var e = Arayuz.Yazi(etiket, "yazi-kucuk");
            e.style.fontSize = yazi;
            e.style.color = new Color(0.72f, 0.80f, 0.90f);
            // The label may shrink and clip while the value may not, so a long label is cut rather
            // than the number.
            e.style.flexShrink = 1f;
            e.style.overflow = Overflow.Hidden;
            ust.Add(e);
            ust.Add(Arayuz.Kutu("bosluk"));
            var d = Arayuz.Yazi(deger, "yazi-deger");
            d.style.fontSize = yazi + 3f;
            d.style.color = Color.white;
            d.style.flexShrink = 0f;
            ust.Add(d);
            // The difference badge is added only for non-empty text and uses the same text size as
            // the label.
            if (!string.IsNullOrEmpty(fark))
                ust.Add(FarkRozeti(fark, yon, yazi));
            kutu.Add(ust);

            var cubuk = Arayuz.Kutu("zcubuk");
            var dolgu = Arayuz.Kutu("zcubuk-dolgu");
            dolgu.style.backgroundColor = renk;
            // oran is clamped to [0, 1] and turned into a percentage, e.g. 0.42 gives 42% and 1.3
            // gives 100%.
            float hedef = Mathf.Clamp01(oran) * 100f;
            // A negative onceki starts the bar at 0; otherwise it starts at the earlier value,
            // e.g. 30%, and the target width is set 30 ms later, so the start width is applied
            // first and the change reaches the target in a later frame.
            dolgu.style.width = Length.Percent(onceki >= 0f ? Mathf.Clamp01(onceki) * 100f : 0f);
            // Çubuk başlangıç genişliğinden hedefe yürüyor.
            dolgu.schedule.Execute(() => dolgu.style.width = Length.Percent(hedef)).StartingIn(30);
            // Dolgunun açık renkli ucu.
            var uc = Arayuz.Kutu("zcubuk-uc");
            // The tip is the bar colour lightened 60% toward white and is a child of the fill, so
            // it stays inside the fill.
            uc.style.backgroundColor = Color.Lerp(renk, Color.white, 0.6f);
            dolgu.Add(uc);
            cubuk.Add(dolgu);
            kutu.Add(cubuk);
            return kutu;
        }

        /// <summary>Doygun taban ve renkli kenarlı düğme.</summary>
        public static Button Dugme(string metin, Action eylem, Color renk, bool dolu = true,
            float yukseklik = 52f, float yazi = 21f)
        {
            // The action is passed to the Button constructor, which runs it on click.
            var b = new Button(eylem) { text = metin };
            b.AddToClassList("zdugme");
            b.style.height = yukseklik;
            b.style.fontSize = yazi;
            Arayuz.Baslik(b);
            // Colours are applied last through Boya, which can also be called later to recolour
            // the same button.
            Boya(b, renk, dolu);
            return b;
        }

        public static void Boya(Button b, Color renk, bool dolu = true)
        {
            // Filled: colour darkened to 50% at 0.97 alpha, white text and an opaque border.
            // Outline: a 10% tint, text lightened 30% and a 0.6-alpha border.
            b.style.backgroundColor = dolu ? Koyu(renk, 0.50f, 0.97f) : Saydam(renk, 0.10f);
            b.style.color = dolu ? Color.white : Color.Lerp(renk, Color.white, 0.3f);
            Kenar(b, Saydam(renk, dolu ? 1f : 0.6f));
        }

        /// <summary>
        /// Düğmenin içinde kendi satırında duran desen + etiket. <paramref name="simgeRengi"/> verilirse
        /// desen rengi ayrı okunuyor: düğmenin kendi rengi çoğu zaman simgeyle aynı şey değil.
        /// </summary>
        public static Button SimgeliDugme(SimgeTuru simge, string metin, Action eylem, Color renk,
            bool dolu = true, float yukseklik = 52f, float yazi = 22f, Color? simgeRengi = null)
        {
            // Built as a text-less Dugme so it keeps the same size, classes and colours; the icon
            // and label go in a centred row added inside it.
            var b = Dugme("", eylem, renk, dolu, yukseklik, yazi);
            var s = Arayuz.Kutu("satir");
            s.style.justifyContent = Justify.Center;
            s.style.flexGrow = 1f;
            // An explicit simgeRengi wins; otherwise a filled button gets the colour lightened 55%
            // and an outline button the plain colour. The icon is 6 larger than the text.
            s.Add(new Simge(simge, simgeRengi ?? (dolu ? Color.Lerp(renk, Color.white, 0.55f) : renk), yazi + 6f));
            // With empty text only the icon is shown, which gives an icon-only button.
            if (!string.IsNullOrEmpty(metin))
            {
                var l = Arayuz.Yazi(metin, "yazi-deger");
                l.style.fontSize = yazi;
                l.style.marginLeft = 8f;
                l.style.color = dolu ? Color.white : Color.Lerp(renk, Color.white, 0.3f);
                Arayuz.Baslik(l);
                s.Add(l);
            }
            b.Add(s);
            return b;
        }

        /// <summary>
        /// Sekme düğmesi. Desen + etiket, seçiliyken alttaki çizgiyle belli olur.
        /// </summary>
        public static Button Sekme(SimgeTuru simge, string metin, Action eylem, float yukseklik = 58f,
            float yazi = 20f)
        {
            // The names "simge", "yazi" and "cizgi" are what SekmeBoya searches for. It skips any
            // part it cannot find, so a renamed part stops being repainted without any error.
            // Sekme sets no background or border colour itself.
            var b = new Button(eylem) { text = "" };
            b.AddToClassList("zsekme");
            b.style.height = yukseklik;

            var s = Arayuz.Kutu("satir");
            s.style.justifyContent = Justify.Center;
            s.style.flexGrow = 1f;
            var i = new Simge(simge, Soluk, yazi + 8f) { name = "simge" };
            s.Add(i);
            var l = Arayuz.Yazi(metin, "yazi-deger");
            l.name = "yazi";
            l.style.fontSize = yazi;
            l.style.marginLeft = 9f;
            l.style.flexShrink = 1f;
            l.style.overflow = Overflow.Hidden;
            Arayuz.Baslik(l);
            s.Add(l);
            b.Add(s);

            var ic = Arayuz.Kutu("zsekme-cizgi");
            ic.name = "cizgi";
            b.Add(ic);
            return b;
        }

        /// <summary>Sekmeyi seçili/sönük olarak boyar.</summary>
        public static void SekmeBoya(Button b, bool secili, Color renk)
        {
            // Selected: colour darkened to 30% and a 0.9-alpha border. Unselected: a faint white
            // background at 4.5% and a border at 10%.
            b.style.backgroundColor = secili ? Koyu(renk, 0.30f, 0.95f) : new Color(1f, 1f, 1f, 0.045f);
            Kenar(b, secili ? Saydam(renk, 0.9f) : new Color(1f, 1f, 1f, 0.10f));
            var l = b.Q<Label>("yazi");
            if (l != null) l.style.color = secili ? Color.white : new Color(0.70f, 0.77f, 0.86f);
            var s = b.Q<Simge>("simge");
            if (s != null) s.Renk = secili ? Color.Lerp(renk, Color.white, 0.35f) : Soluk;
            var c = b.Q<VisualElement>("cizgi");
            // The underline is made transparent rather than removed, so the tab's layout does not
            // change between states.
            if (c != null) c.style.backgroundColor = secili ? renk : new Color(0f, 0f, 0f, 0f);
        }

        /// <summary>Simge, metin, isteğe bağlı yan yazı ve sağa sönen bir çizgiden oluşan bölüm başlığı.</summary>
        public static VisualElement BolumBasligi(string metin, Color renk, string yan = null)
        {
            // Row: star icon, spaced-out title, optional side text, then a line that fills the
            // remaining width.
            var r = Arayuz.Kutu("satir", "zbolum");
            r.Add(new Simge(SimgeTuru.Yildiz8, renk, 20f));
            var l = Arayuz.Yazi(metin, "yazi-deger");
            l.style.fontSize = 21f;
            l.style.letterSpacing = 3f;
            l.style.marginLeft = 9f;
            l.style.color = Color.Lerp(renk, Color.white, 0.4f);
            Arayuz.Baslik(l);
            r.Add(l);
            if (!string.IsNullOrEmpty(yan))
            {
                var y = Arayuz.Yazi(yan, "yazi-kucuk");
                y.style.marginLeft = 12f;
                y.style.fontSize = 18f;
                r.Add(y);
            }
            // Sağa doğru uzayan ve sönen bir çizgi.
            var cizgi = Arayuz.Kutu();
            // flexGrow lets the 2-unit-high line take whatever width is left, and the horizontal
            // fade makes it fade out toward the right at 0.55 alpha.
            cizgi.style.flexGrow = 1f;
            cizgi.style.height = 2f;
            cizgi.style.marginLeft = 14f;
            Gecis(cizgi, Saydam(renk, 0.55f), true);
            r.Add(cizgi);
            return r;
        }

        /// <summary>
        /// Bir eşyanın simgesini, arkasında hale olan renkli bir kare içinde gösterir.
        /// <paramref name="varyant"/> ve <paramref name="kademe"/> simgeye aktarılır.
        /// </summary>
        public static VisualElement SimgeKaresi(SimgeTuru tur, Color renk, float boy, int varyant = 0, int kademe = 0)
        {
            // The halo is 1.25 times the square, so it reaches past the square's edges; e.g. boy =
            // 80 gives a 100 halo and a 59.2 icon.
            var kare = Arayuz.Kutu("zsimge-kare");
            kare.style.width = boy;
            kare.style.height = boy;
            Kenar(kare, Saydam(renk, 0.55f));
            kare.style.backgroundColor = Koyu(renk, 0.10f, 0.95f);
            // The halo is added before the icon, so the icon is drawn on top of it.
            kare.Add(Hale(renk, boy * 1.25f, 0.42f));
            kare.Add(new Simge(tur, renk, boy * 0.74f) { Varyant = varyant, Kademe = kademe });
            return kare;
        }

        /// <summary>
        /// Any type other than laser, shield or thruster falls to the gold default.
        /// </summary>
        public static Color TurRengi(EsyaTuru t) => t switch
        {
            EsyaTuru.Lazer => new Color(1f, 0.46f, 0.40f),
            EsyaTuru.Kalkan => new Color(0.36f, 0.72f, 1f),
            EsyaTuru.Itici => new Color(0.48f, 1f, 0.62f),
            _ => new Color(1f, 0.78f, 0.38f),
        };

        /// <summary>
        /// Mühimmatın kendi rengi (<c>Renk</c>) varsa o; yoksa türüne göre: lazer kırmızımsı,
        /// roket turuncu, diğerleri macenta.
        /// </summary>
        public static Color MuhimmatRengi(MuhimmatTanimi m)
        {
            // A Renk of 0 means the ammo has no colour of its own, and the type colour is used
            // instead; any other value is converted through GemiGorunumu.RgbRenk.
            if (m.Renk != 0) return GemiGorunumu.RgbRenk(m.Renk);
            return m.Tur switch
            {
                MuhimmatTuru.Lazer => new Color(1f, 0.62f, 0.55f),
                MuhimmatTuru.Roket => new Color(1f, 0.72f, 0.38f),
                _ => new Color(0.92f, 0.58f, 1f),
            };
        }

        /// <summary>
        /// Items outside the three main types are told apart by number: 41 and 42 get their own
        /// icons, and every other number gets the mining-beam icon.
        /// </summary>
        public static SimgeTuru EsyaSimgesi(EsyaTanimi t) => t.Tur switch
        {
            EsyaTuru.Lazer => SimgeTuru.LazerTopu,
            EsyaTuru.Kalkan => SimgeTuru.Kalkan,
            EsyaTuru.Itici => SimgeTuru.Itici,
            _ => t.No == 41 ? SimgeTuru.Onarim : t.No == 42 ? SimgeTuru.Hedefleme : SimgeTuru.MadenIsini,
        };

        /// <summary>
        /// Any ammo type other than laser or rocket gets the mine icon.
        /// </summary>
        public static SimgeTuru MuhimmatSimgesi(MuhimmatTuru t) => t switch
        {
            MuhimmatTuru.Lazer => SimgeTuru.LazerMuhimmati,
            MuhimmatTuru.Roket => SimgeTuru.Roket,
            _ => SimgeTuru.Mayin,
        };

        /// <summary>
        /// Bir eşyanın tek satırlık görev etiketi, türlere göre yazı sabiti olarak ekranlara girmesin.
        /// </summary>
        public static string EsyaGorevi(EsyaTanimi t) => t.Tur switch
        {
            EsyaTuru.Lazer => "SALDIRI",
            EsyaTuru.Kalkan => "SAVUNMA",
            EsyaTuru.Itici => "HIZ",
            _ => "DESTEK",
        };

        public static string MuhimmatGorevi(MuhimmatTanimi m)
        {
            // Checked in a fixed priority and the first match wins, so ammo that both wipes
            // shields and slows shows only "KALKAN SİLER"; reordering these lines changes the
            // labels shown.
            if (m.KalkanSilme > 0.0) return "KALKAN SİLER";
            if (m.KilitEngeliMs > 0) return "KİLİT KIRAR";
            if (m.KalkanDelme > 0.0) return "KALKAN DELER";
            if (m.KalkanEmme > 0.0) return "KALKAN DOLDURUR";
            if (m.Kacinilmaz) return "KAÇILAMAZ";
            if (m.YavaslatmaYuzde > 0) return "YAVAŞLATIR";
            if (m.YanmaMs > 0) return "YAKAR";
            if (m.NpcCarpani > 1.0) return "KARANLIK AVI";
            if (m.KalkanCarpani > 1.0) return "KALKANA KARŞI";
            // Area damage is reported only for rockets with a radius, and the top-damage label
            // only for lasers with a multiplier of at least 1.5; anything that matches nothing is
            // "TEMEL".
            if (m.Tur == MuhimmatTuru.Roket && m.Yaricap > 0) return "ALAN HASARI";
            if (m.Tur == MuhimmatTuru.Lazer && m.HasarCarpani >= 1.5) return "EN YÜKSEK HASAR";
            return "TEMEL";
        }

        /// <summary>Ayrıntı etiketinin türüne göre renk: savunma mavi, hız/itki yeşil, saldırı kızıl.</summary>
        public static Color EtkiRengi(string etiket)
        {
            // Prefix matching, where the first group to match wins and "Emilen hasar" must match
            // exactly; a null label throws. Unmatched labels get the red attack colour.
            if (etiket.StartsWith("Kalkan") || etiket == "Emilen hasar" || etiket.StartsWith("Jeneratör"))
                return new Color(0.36f, 0.72f, 1f);
            if (etiket.StartsWith("Hız") || etiket.StartsWith("İtki") || etiket.StartsWith("Kazma"))
                return new Color(0.48f, 1f, 0.62f);
            if (etiket.StartsWith("Gövde") || etiket.StartsWith("Onarım"))
                return new Color(0.55f, 0.95f, 0.55f);
            if (etiket.StartsWith("Menzil") || etiket.StartsWith("Patlama") || etiket.StartsWith("Alan"))
                return new Color(0.8f, 0.7f, 1f);
            if (etiket.StartsWith("Ek ") || etiket.StartsWith("Eşlikçi"))
                return new Color(1f, 0.78f, 0.38f);
            // "Roket bek" is reached only if none of the earlier prefixes matched.
            if (etiket.StartsWith("Atış") || etiket.StartsWith("Bekleme") || etiket.StartsWith("Roket bek"))
                return new Color(1f, 0.72f, 0.4f);
            return new Color(1f, 0.52f, 0.44f);
        }

        /// <summary>
        /// Ayrıntı etiketine uyan simge. Böylece "Kalkan" satırına saldırı simgesi, "Hız"a kalkan
        /// simgesi takılmıyor; eşleşmeyen etiketler hasar simgesi alır.
        /// </summary>
        public static SimgeTuru EtkiSimgesi(string etiket)
        {
            // Follows the same grouping as EtkiRengi but adds "Dolum" to shields and "Uçuş",
            // "Kurulma" and "Ömür" to timings. It also gives "Ek " and "Eşlikçi" separate icons
            // after the timing group, and "Lazer yuva" an icon, so a new label prefix has to be
            // added to both methods.
            if (etiket.StartsWith("Kalkan") || etiket == "Emilen hasar" || etiket.StartsWith("Jeneratör") || etiket.StartsWith("Dolum"))
                return SimgeTuru.Kalkan;
            if (etiket.StartsWith("Hız") || etiket.StartsWith("İtki") || etiket.StartsWith("Kazma"))
                return SimgeTuru.Hiz;
            if (etiket.StartsWith("Gövde") || etiket.StartsWith("Onarım"))
                return SimgeTuru.Govde;
            if (etiket.StartsWith("Menzil") || etiket.StartsWith("Patlama") || etiket.StartsWith("Alan"))
                return SimgeTuru.Menzil;
            if (etiket.StartsWith("Atış") || etiket.StartsWith("Bekleme") || etiket.StartsWith("Uçuş") ||
                etiket.StartsWith("Kurulma") || etiket.StartsWith("Ömür") || etiket.StartsWith("Roket bek"))
                return SimgeTuru.Sure;
            if (etiket.StartsWith("Ek ")) return SimgeTuru.Onarim;
            if (etiket.StartsWith("Eşlikçi")) return SimgeTuru.Eslikci;
            if (etiket.StartsWith("Lazer yuva")) return SimgeTuru.LazerTopu;
            return SimgeTuru.Hasar;
        }
    }
}
