/*
 * Draws a clickable galaxy map of sectors inside a window, with the selected sector's details and
 * a route panel beside it. The constructor builds the layers once: a star backdrop, a `Cizim`
 * canvas for the ring, links and route, one round button per sector, a `Rozetler` overlay for PvP
 * and lock badges, level labels, name tags, the KUT counter and a legend. `Guncelle` is meant to
 * be called repeatedly. It builds a signature string from everything shown and returns early when
 * the signature is unchanged. Otherwise it recolours the buttons, repaints both canvases and, when
 * more than the half-second breathing bit changed, rebuilds the info panel through `BilgiCiz`.
 * Every position, whether button, label, badge or line, comes from the same `Yer` mapping, so they
 * stay aligned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    // Galaksi haritası: sektör düzeni pencere içinde. Sektör renkleri motiften gelir;
    // seviye kilidi ve savaş bölgesi seçilince açıklanır. Rota varsa üstüne işlenir.
    public sealed class GalaksiHaritasi
    {
        /// <summary>
        /// Canvas size in pixels. `Yer` scales both axes by `Yuk`, so `Gen` only sets the area
        /// width and the right-anchored name tags.
        /// </summary>
        private const float Gen = 760f, Yuk = 640f;
        /// <summary>
        /// `_alan` is the map canvas that all absolutely positioned layers are added to; `_bilgi`
        /// is the right-hand info panel that `BilgiCiz` clears and refills.
        /// </summary>
        private readonly VisualElement _kok, _alan, _bilgi;
        private readonly Cizim _cizim;
        private readonly Rozetler _rozetler;
        /// <summary>
        /// Button and level-label lookups keyed by sector number, filled once in the constructor;
        /// `Guncelle` indexes them for every sector in `HaritaTanimi.Hepsi`.
        /// </summary>
        private readonly Dictionary<int, Button> _dugum = new Dictionary<int, Button>();
        private readonly Dictionary<int, Label> _seviye = new Dictionary<int, Label>();
        private readonly Label _secimAd, _benAd, _kut;
        /// <summary>
        /// Scroll content and fixed bottom box of the info panel; they are recreated on every
        /// `BilgiCiz` and must exist before `Satir` is called.
        /// </summary>
        private VisualElement _satirKutu, _altKutu;
        /// <summary>
        /// Last signature without the breathing bit; when it changes, the info panel is rebuilt.
        /// </summary>
        private string _bilgiImza;
        /// <summary>
        /// Selected sector number; 0 means none, and `Guncelle` then falls back to the route target
        /// or the own sector.
        /// </summary>
        private int _secili;
        /// <summary>
        /// Full signature of the last drawn state. Setting it to null forces the next `Guncelle` to
        /// redraw everything, including the info panel.
        /// </summary>
        private string _imza;
        /// <summary>
        /// Static one-shot selection override: `Guncelle` copies a nonzero value into `_secili`,
        /// then resets it to 0.
        /// </summary>
        public static int DenemeSecim;

        // Sektör koordinatları 0..1 aralığında; yataya bir tık fazla dağıtılır (1.14×0.93).
        // Düğüm, etiket ve daire aynı noktadan hesaplanır.
        private static Vector2 Yer(HaritaTanimi h)
        {
            // Example: GX = 0.5, GY = 0.5 gives (380, 326). GX = 1 gives x = 380 + 0.5·640·1.14 =
            // 744.8, and GX = 0 gives 15.2. GY ranges from 28.4 to 623.6, so the whole 0..1 square
            // fits inside 760×640.
            return new Vector2(380 + (h.GX - 0.5f) * Yuk * 1.14f,
                326 + (h.GY - 0.5f) * Yuk * 0.93f);
        }
        private static Vector2 Yer(int no)
        {
            var h = HaritaTanimi.Bul(no);
            // An unknown sector number falls back to a fixed point near the canvas centre instead
            // of failing.
            return h == null ? new Vector2(380, 320) : Yer(h);
        }
        // Savaş bölgesi büyük, diğerleri bölgesine göre küçülür.
        private static float Boy(HaritaTanimi h)
        {
            // Button diameters in pixels: the Kizilelma region gets 62, ErMeydani and
            // KaranlikSiniri 46, Umutlu 44 and every other region 40.
            return h.Bolge == Bolge.Kizilelma ? 62f
                : h.Bolge == Bolge.ErMeydani || h.Bolge == Bolge.KaranlikSiniri ? 46f
                : h.Bolge == Bolge.Umutlu ? 44f : 40f;
        }
        /// <summary>
        /// The centre of the ring and of the far-gate arcs is the Kizilelma sector's own position,
        /// not the canvas centre.
        /// </summary>
        private static Vector2 Merkez { get { return Yer(HaritaTanimi.Kizilelma); } } // Galaksinin kalbi
        private static bool Halka(int no) { return no == HaritaTanimi.KaranlikSiniri; }

        // Uzak geçitle bağlı iki sektör: düz çizgi merkezden geçerdi, oraya yay çiziliyor.
        private static bool UzakBagli(int a, int b)
        {
            // Only the gates listed on sector `a` are searched, so the result depends on argument
            // order.
            var h = HaritaTanimi.Bul(a);
            if (h == null) return false;
            foreach (var k in h.Kapilar)
                if (k.HedefHarita == b && k.UzakGecit) return true;
            return false;
        }
        // Uzak geçit yayı: harita bağlarında kesik, rotada düz çizilir.
        private static void UzakYay(Painter2D p, int a, int b, bool kesik)
        {
            // The arc is built in "circle space", where offsets from the centre are divided by the
            // 1.14 and 0.93 stretch factors. That lets angle and radius be interpolated as on a
            // circle before mapping back to the ellipse.
            var merkez = Merkez;
            // Açı ve yarıçap elipsin ham koordinatında ölçülür.
            var va = Yer(a) - merkez; var vb = Yer(b) - merkez;
            var aci1 = Mathf.Atan2(va.y / 0.93f, va.x / 1.14f);
            var aci2 = Mathf.Atan2(vb.y / 0.93f, vb.x / 1.14f);
            var r1 = new Vector2(va.x / 1.14f, va.y / 0.93f).magnitude;
            var r2 = new Vector2(vb.x / 1.14f, vb.y / 0.93f).magnitude;
            // Whether the start lies beyond radius 185.6 in circle space decides which side of the
            // centre the arc's midpoint must fall on (see the check below).
            var karanlik = r1 > 185.6f;
            // `DeltaAngle` returns the shortest signed turn, within ±180°, from the start angle to
            // the end angle, converted back to radians.
            float dAci = Mathf.DeltaAngle(aci1 * Mathf.Rad2Deg, aci2 * Mathf.Rad2Deg) * Mathf.Deg2Rad;
            // Yayın ortası yanlış yana düşerse öbür yönden dolanılır.
            if ((Mathf.Cos(aci1 + dAci * 0.5f) < 0f) != karanlik)
                dAci = dAci > 0 ? dAci - 2f * Mathf.PI : dAci + 2f * Mathf.PI;
            // Yay, uzak ucun biraz dışından geçer.
            var yariCap = Mathf.Max(r1, r2) + 27.52f;
            // Each segment starts where the previous one ended, beginning at the exact button
            // centre of `a`.
            var onceki = Yer(a);
            const int Adim = 48;
            for (var i = 1; i <= Adim; i++)
            {
                var t = i / (float)Adim;
                // uçlarda yumuşak geçiş; yoksa sektör üstünden doğrudan geçen tek düz çizgiye benziyordu
                var ek = Mathf.Clamp01(Mathf.Min(t, 1f - t) * 7f);
                // Smoothstep curve (3e² − 2e³), which removes the kink where the bulge starts.
                ek = ek * ek * (3f - 2f * ek);
                // The radius blends between the straight r1→r2 interpolation and the outer arc
                // radius, weighted by `ek`.
                var r = Mathf.Lerp(Mathf.Lerp(r1, r2, t), yariCap, ek);
                var aci = aci1 + dAci * t;
                // The last point snaps to the exact button centre of `b`, so rounding in the
                // ellipse mapping leaves no gap.
                var nokta = i == Adim ? Yer(b)
                    : merkez + new Vector2(Mathf.Cos(aci) * r * 1.14f, Mathf.Sin(aci) * r * 0.93f);
                // In dashed mode only odd-numbered segments are stroked: 24 of the 48 are drawn
                // and the gaps alternate with them.
                if (!kesik || i % 2 == 1)
                {
                    p.BeginPath(); p.MoveTo(onceki); p.LineTo(nokta); p.Stroke();
                }
                onceki = nokta;
            }
        }
        /// <summary>
        /// Draws one link: far gates as arcs, links touching the ring sector ending on the ring
        /// ellipse, everything else as a straight line. `yayli` is false for map links and true for
        /// route legs.
        /// </summary>
        private static void Bagla(Painter2D p, int a, int b, bool yayli)
        {
            // Far-gate links are dashed on the map and solid on the route, because `kesik` is
            // passed as `!yayli`.
            if (UzakBagli(a, b)) { UzakYay(p, a, b, !yayli); return; }
            // Halkaya (sektör 13) giden bağ önce halka elipsine iner; rotada halka boyunca 13'e kayar.
            if (Halka(a) || Halka(b))
            {
                var digerUc = Halka(a) ? b : a;
                var hedef = Yer(digerUc);
                var halka = Yer(HaritaTanimi.KaranlikSiniri);
                var merkez = Merkez;
                var fark = hedef - merkez;
                // If the other end sits on the centre, within 1 px (for example the Kizilelma
                // sector itself), no angle can be formed and nothing is drawn.
                if (fark.magnitude < 1f) return;
                // Circle-space angle of the other end, used to find where its line meets the ring
                // at radius 112. The same radius is used for the dashed ring in `Cizim.Ciz`, so
                // the line ends exactly on it.
                var aciBir = Mathf.Atan2(fark.y / 0.93f, fark.x / 1.14f);
                const float TasarR = 112f;
                var halkaNoktasi = merkez + new Vector2(Mathf.Cos(aciBir) * TasarR * 1.14f, Mathf.Sin(aciBir) * TasarR * 0.93f);
                p.BeginPath(); p.MoveTo(hedef); p.LineTo(halkaNoktasi);
                // For route legs the path continues along the ring to the angle of the ring
                // sector's own position, taking the shorter way round.
                if (yayli)
                {
                    var uf = halka - merkez;
                    var aciIki = Mathf.Atan2(uf.y / 0.93f, uf.x / 1.14f);
                    var dA = Mathf.DeltaAngle(aciBir * Mathf.Rad2Deg, aciIki * Mathf.Rad2Deg) * Mathf.Deg2Rad;
                    const float AdimAci = 0.12f;
                    // Steps of at most 0.12 rad, and never fewer than 2. Example: a turn of 1.0
                    // rad gives ceil(8.33) = 9 steps.
                    var adim = Mathf.Max(2, Mathf.CeilToInt(Mathf.Abs(dA) / AdimAci));
                    for (var s = 1; s <= adim; s++)
                    {
                        var aci = aciBir + dA * s / adim;
                        p.LineTo(merkez + new Vector2(Mathf.Cos(aci) * TasarR * 1.14f, Mathf.Sin(aci) * TasarR * 0.93f));
                    }
                }
                p.Stroke();
                return;
            }
            // Plain links are a single straight line between the two button centres.
            p.BeginPath(); p.MoveTo(Yer(a)); p.LineTo(Yer(b)); p.Stroke();
        }

        public GalaksiHaritasi(VisualElement ust)
        {
            // The close callback only clears `HaritaAcik`; `Guncelle` then hides the window on its
            // next call.
            _kok = Pencere.Kur(ust, "GALAKSİ HARİTASI", 1240, delegate { OyunYoneticisi.O.HaritaAcik = false; }, out var govde);

            var satir = Arayuz.Kutu("satir");
            satir.style.alignItems = Align.FlexStart;

            // Children of `_alan` are stacked in the order they are added, later ones on top. The
            // order below is: stars, link canvas, buttons, badges, level labels, name tags, KUT
            // text, legend.
            _alan = Arayuz.Kutu();
            _alan.style.width = Gen; _alan.style.height = Yuk; _alan.style.flexShrink = 0;
            _alan.style.backgroundColor = new Color(0.01f, 0.02f, 0.05f, 0.9f);
            _alan.style.borderTopLeftRadius = _alan.style.borderTopRightRadius =
                _alan.style.borderBottomLeftRadius = _alan.style.borderBottomRightRadius = 6;
            _alan.Add(new YildizTozu(70, 29));

            // Bağlar ayrı bir tuvalde çizilir, düğmeler üstünde durur.
            _cizim = new Cizim();
            _alan.Add(_cizim);

            foreach (var h in HaritaTanimi.Hepsi)
            {
                var no = h.No;
                var v = Yer(h);
                // A click only records the selection and clears `_imza`; the redraw happens in the
                // next `Guncelle`. `no` is copied into a local so each delegate captures its own
                // sector number.
                var d = new Button(delegate { _secili = no; _imza = null; })
                {
                    text = h.Kod
                };
                d.AddToClassList("dugme-ikincil");
                d.AddToClassList("ceviri-yok");
                d.AddToClassList("sigdirma-yok");
                var boy = Boy(h);
                d.style.position = Position.Absolute;
                d.style.width = d.style.height = boy;
                // The button is centred on `Yer` by offsetting by half its size; the corner radius
                // of half the size turns it into a circle.
                d.style.left = v.x - boy / 2f;
                d.style.top = v.y - boy / 2f;
                d.style.borderTopLeftRadius = d.style.borderTopRightRadius =
                    d.style.borderBottomLeftRadius = d.style.borderBottomRightRadius = boy / 2f;
                d.style.fontSize = h.Bolge == Bolge.Kizilelma ? 15 : 11.5f;
                d.style.paddingLeft = d.style.paddingRight = d.style.paddingTop = d.style.paddingBottom = 0;
                d.style.marginLeft = d.style.marginRight = d.style.marginTop = d.style.marginBottom = 0;
                d.style.letterSpacing = 0; // kod uçta: artı aralık kodu tuvalin dışına taşırıyordu
                d.style.minWidth = 0; d.style.minHeight = 0; // düğme varsayılanı daireyi kırpıyordu
                d.style.borderLeftWidth = d.style.borderRightWidth =
                    d.style.borderTopWidth = d.style.borderBottomWidth = 2;
                d.tooltip = h.Ad;
                _alan.Add(d);
                _dugum[no] = d;
                // Gereken seviye sektörün dışında etiket; Guncelle içerikteki seviyeyi yazar, yalnız
                // 20 ve üstü görünür.
                var sv = Arayuz.Yazi(h.MinSeviye + "+", "yazi-mini");
                sv.AddToClassList("ceviri-yok");
                sv.AddToClassList("sigdirma-yok");
                sv.pickingMode = PickingMode.Ignore;
                sv.style.position = Position.Absolute; sv.style.width = 40;
                sv.style.unityTextAlign = TextAnchor.MiddleCenter;
                sv.style.fontSize = 12;
                // Etiket merkezden dışarı doğru: "kesik halka"nın dış yayını örtüyordu.
                var dir = v - Merkez;
                // The sector at the centre has no outward direction, so it uses a fixed direction
                // pointing up and to the right.
                dir = dir.sqrMagnitude < 1f ? new Vector2(0.75f, -0.66f) : dir.normalized;
                // The label sits 11 px outside the button rim. Subtracting 20 from x and 9 from y
                // centres the 40 px wide label on that point.
                var t = v + dir * (boy / 2f + 11f);
                sv.style.left = t.x - 20; sv.style.top = t.y - 9;
                sv.style.color = new Color(1f, 0.74f, 0.4f);
                sv.style.unityFontStyleAndWeight = FontStyle.Bold;
                _seviye[no] = sv;
            }

            // PvP ve kilit rozetleri düğümlerin üstünde çizilir.
            _rozetler = new Rozetler();
            // The badge canvas is added after the buttons, so diamonds and locks cover the button
            // edges.
            _alan.Add(_rozetler);

            // Seviye kilidi yazıları rozetlerin üstünde: rozetin arka dairesi yazıyı ısırıyordu.
            foreach (var pair in _seviye) _alan.Add(pair.Value);

            // Kendi ve seçili sektörün adları düğmenin yanında etiket olarak gösterilir.
            _secimAd = AdEtiketi(new Color(1f, 0.86f, 0.5f));
            _benAd = AdEtiketi(new Color(0.75f, 1f, 0.8f));

            // KUT sayacı sol üst köşede.
            _kut = Arayuz.Yazi("", "yazi-mini");
            _kut.pickingMode = PickingMode.Ignore;
            _kut.style.position = Position.Absolute; _kut.style.left = 10; _kut.style.top = 8;
            _kut.style.width = 250;
            _kut.style.whiteSpace = WhiteSpace.Normal;
            _alan.Add(_kut);

            var lejant = Arayuz.Yazi("◆ savaş bölgesi  ·  kilit: seviye yetmiyor  ·  kesik halka: Karanlık Sınırı", "yazi-mini");
            lejant.pickingMode = PickingMode.Ignore;
            lejant.style.position = Position.Absolute;
            lejant.style.left = 10; lejant.style.bottom = 6;
            lejant.style.width = 300;
            lejant.style.whiteSpace = WhiteSpace.Normal;
            lejant.style.color = new Color(0.55f, 0.65f, 0.78f);
            lejant.style.fontSize = 13;
            _alan.Add(lejant);

            satir.Add(_alan);

            // Bilgi paneli haritanın sağında, haritayla aynı yükseklikte.
            _bilgi = Arayuz.Kutu("panel");
            _bilgi.style.flexGrow = 1;
            _bilgi.style.flexBasis = 0;
            _bilgi.style.marginLeft = 16;
            _bilgi.style.minHeight = Yuk; _bilgi.style.maxHeight = Yuk;
            _bilgi.style.overflow = Overflow.Hidden;
            satir.Add(_bilgi);

            govde.Add(satir);

            // An optional `-haritasec` command value preselects a sector. A missing or unparsable
            // value leaves `_secili` at 0, which `Guncelle` replaces with a fallback.
            int.TryParse(Komut.Deger("-haritasec", "0"), out _secili);
        }

        /// <summary>
        /// Creates a hidden, click-through name tag with a dark background and adds it straight to
        /// the map canvas.
        /// </summary>
        private Label AdEtiketi(Color renk)
        {
            var et = Arayuz.Yazi("", "yazi-mini");
            et.pickingMode = PickingMode.Ignore;
            et.AddToClassList("sigdirma-yok");
            et.style.position = Position.Absolute;
            et.style.color = renk;
            et.style.fontSize = 14;
            et.style.unityFontStyleAndWeight = FontStyle.Bold;
            et.style.backgroundColor = new Color(0.01f, 0.02f, 0.05f, 0.82f);
            et.style.paddingLeft = et.style.paddingRight = 5;
            et.style.borderTopLeftRadius = et.style.borderTopRightRadius =
                et.style.borderBottomLeftRadius = et.style.borderBottomRightRadius = 4;
            et.style.display = DisplayStyle.None;
            _alan.Add(et);
            return et;
        }

        // Ad, sektör tuvalin sağ tarafındaysa soluna, değilse sağına konur.
        private static void AdKoy(Label l, HaritaTanimi h, string on, float kaydir)
        {
            // A null sector hides the tag.
            if (h == null) { l.style.display = DisplayStyle.None; return; }
            var v = Yer(h);
            var yari = Boy(h) / 2f;
            l.text = on + h.Ad;
            l.style.display = DisplayStyle.Flex;
            l.style.top = v.y + kaydir - 10;
            // Tags for sectors right of x = 418 are anchored by their right edge, 5 px left of the
            // button. Example: v.x = 600 and half size 20 give right = 760 − 575 = 185.
            if (v.x > 418f)
            { l.style.left = StyleKeyword.Auto; l.style.right = Gen - (v.x - yari - 5); }
            else
            { l.style.right = StyleKeyword.Auto; l.style.left = v.x + yari + 5; }
        }

        /// <summary>
        /// Unrestricted route; it passes the same 0, 0 arguments that `Guncelle` uses for its
        /// fallback route.
        /// </summary>
        public static List<int> Rota(int bas, int son)
        {
            return HaritaTanimi.Rota(bas, son, 0, 0);
        }

        private static string Carpan(double v)
        {
            // Formats a multiplier as "×" followed by the number in the game's decimal format.
            return "×" + Kultur.Ondalik(v);
        }

        public void Guncelle(OyunYoneticisi o)
        {
            // The window shows only while the map is open, the game screen is active and a current
            // sector exists; otherwise the method returns before doing any work.
            var goster = o.HaritaAcik && o.Ekran == Ekran.Oyunda && o.Harita != null;
            _kok.style.display = goster ? DisplayStyle.Flex : DisplayStyle.None;
            if (!goster) return;

            var ben = o.Harita.No;
            // Consuming `DenemeSecim` also clears `_imza`, so the new selection is drawn on this
            // call.
            if (DenemeSecim != 0) { _secili = DenemeSecim; DenemeSecim = 0; _imza = null; }
            // A missing or unknown selection falls back to the route target, or to the own sector
            // when no route is set.
            if (_secili == 0 || HaritaTanimi.Bul(_secili) == null)
                _secili = o.RotaHedef != 0 ? o.RotaHedef : ben;
            var etkinlik = o.Etkinlik != null && o.Etkinlik.Aktif;
            var dolu = new Dictionary<int, int>();
            // Counts online friends per sector number; duplicates are summed, so two friends in
            // sector 5 give 5 → 2.
            if (o.Arkadaslar != null)
                foreach (var s in o.Arkadaslar.Satirlar)
                    if (s.Durum == ArkadasDurum.Arkadas && s.Cevrimici) dolu[s.HaritaNo] = (dolu.TryGetValue(s.HaritaNo, out var a) ? a : 0) + 1;
            var grupDolu = new Dictionary<int, int>();
            // Counts group members per sector, skipping the entry whose name matches the own pilot
            // name.
            if (o.Grup != null)
                foreach (var u in o.Grup.Uyeler)
                    if (u.Ad != o.PilotAdi) grupDolu[u.HaritaNo] = (grupDolu.TryGetValue(u.HaritaNo, out var b) ? b : 0) + 1;

            // İmza, panelde gösterilen her şeyi içerir; değişmediyse hiçbir şey yenilenmez.
            var g = o.Galaksi;
            var simdi = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var gimza = "";
            if (g != null)
            {
                // The remaining KUT time enters the key divided by 30000 ms and the Otağ progress
                // divided by 5, so small changes do not alter it on every call.
                gimza = g.KutTaraf + ":" + (g.KutBitisUnixMs - simdi) / 30000 + ":"
                      + g.OtagTaraf + ":" + g.OtagIlerleme / 5 + ":" + g.OtagCekismeli + ":" + g.Sektorler.Count;
                foreach (var d in g.Sektorler) gimza += "," + d.Oyuncu + "/" + d.Sira;
            }
            // The base key covers the own sector, selection, route target, event flag, side,
            // level, friend and group counts, galaxy state and the content version. Any change in
            // these rebuilds the info panel.
            var imzaYapici = new System.Text.StringBuilder(o.Harita.No + "|" + _secili + "|" + o.RotaHedef + "|" + etkinlik + "|" + o.BenimTaraf + "|" + (o.Bilgi != null ? o.Bilgi.Seviye : 0) + "|" + string.Join(",", dolu) + "|" + string.Join(",", grupDolu) + "|", 40 + gimza.Length);
            imzaYapici.Append(gimza);
            imzaYapici.Append('|');
            imzaYapici.Append(Icerik.Simdi.Surum);
            var temel = imzaYapici.ToString();
            // The half-second breathing bit is appended only to the full key. It changes roughly
            // twice a second, so the buttons are restyled then even when nothing else changed.
            var tamImza = temel + '|' + (int)(Time.unscaledTime * 2f) % 2;   // nefes ışığının yarım saniyelik adımı
            if (tamImza == _imza) return;
            // Bilgi paneli yalnız nefes adımı dışında bir şey değişince yeniden kurulur.
            var bilgiDegisti = _imza == null || temel != _bilgiImza;
            _imza = tamImza;
            _bilgiImza = temel;

            var seviye = o.Bilgi != null ? o.Bilgi.Seviye : 1;
            // The route first respects the player's level and side. If that finds nothing, an
            // unrestricted route is used, so a line can still be shown (`BilgiCiz` then warns at
            // the first stop whose level is too high).
            var rota = HaritaTanimi.Rota(ben, _secili, seviye, o.BenimTaraf);
            if (rota.Count == 0) rota = HaritaTanimi.Rota(ben, _secili, 0, 0); // kısıtsız yedek rota
            // The canvases only store state here; the drawing happens in their
            // `generateVisualContent` callbacks after `MarkDirtyRepaint`.
            _cizim.Rota = rota;
            _cizim.MarkDirtyRepaint();
            if (_rozetler.Seviye != seviye) { _rozetler.Seviye = seviye; } // kilit rozeti seviye atlayınca silinsin
            _rozetler.MarkDirtyRepaint();

            // Sektör ışığı: kendi sektörünün düğmesi nefes alır, seçili sektör altın çerçeveli.
            bool nefes = ((int)(Time.unscaledTime * 2f)) % 2 == 0;
            foreach (var h in HaritaTanimi.Hepsi)
            {
                var b = _dugum[h.No];
                var taban = Motif.SektorRengi(h);
                // A sector is locked when the player's level is below its minimum; locked and
                // foreign sectors are dimmed below.
                var kilitli = seviye < h.MinSeviye;
                _seviye[h.No].text = h.MinSeviye + "+";
                // Level labels are shown only for sectors that require level 20 or more.
                _seviye[h.No].style.display = h.MinSeviye >= 20 ? DisplayStyle.Flex : DisplayStyle.None;
                var yaban = h.Taraf != 0 && h.Taraf != o.BenimTaraf && !h.PvP; // yabancı iç bölge
                // The own sector uses its full motif colour with alpha alternating 0.85/0.6 (the
                // breathing effect). Other sectors use the colour darkened to 25%.
                b.style.backgroundColor = h.No == ben
                    ? new Color(taban.r, taban.g, taban.b, nefes ? 0.85f : 0.6f)
                    : new Color(taban.r * 0.25f, taban.g * 0.25f, taban.b * 0.25f, kilitli || yaban ? 0.5f : 0.92f);
                // Border colour priority: gold for the selected sector, then the Karanlık colour
                // for sectors listed in `Akin.Haritalar` while the event is active, else the
                // sector's own colour.
                var cerceve = h.No == _secili
                    ? new Color(1f, 0.82f, 0.4f)
                    : etkinlik && Array.IndexOf(Akin.Haritalar, h.No) >= 0 ? Renkler.Karanlik : taban;
                b.style.borderLeftColor = b.style.borderRightColor =
                    b.style.borderTopColor = b.style.borderBottomColor = cerceve;
                b.style.borderLeftWidth = b.style.borderRightWidth =
                    b.style.borderTopWidth = b.style.borderBottomWidth = h.No == _secili ? 3 : 2;
                b.style.color = h.No == ben ? new Color(0.02f, 0.04f, 0.08f) : kilitli || yaban ? new Color(0.62f, 0.62f, 0.68f) : Color.white;
                b.style.opacity = kilitli || yaban ? 0.72f : 1f;
                var ipucu = new List<string> { h.Ad };
                if (dolu.ContainsKey(h.No)) ipucu.Add(dolu[h.No] + " arkadaş");
                if (grupDolu.ContainsKey(h.No)) ipucu.Add(grupDolu[h.No] + " grup");
                // The tooltip joins the name with any friend and group counts, for example "Name ·
                // 2 arkadaş · 1 grup".
                b.tooltip = string.Join(" · ", ipucu);
            }
            var secili = HaritaTanimi.Bul(_secili);
            AdKoy(_benAd, o.Harita, "● ", 0);
            // The selection tag is hidden when the selection is the own sector, so the same name
            // is not shown twice.
            if (_secili == ben) _secimAd.style.display = DisplayStyle.None; else AdKoy(_secimAd, secili, "", 0f);

            // KUT: sahibi ve kalan dakika.
            if (g != null && g.KutTaraf != 0 && g.KutBitisUnixMs > simdi)
            {
                // Minutes are rounded up. Example: 61 000 ms left gives (61 000 + 59 999) / 60 000
                // = 2, and exactly 60 000 ms gives 1.
                var dk = (g.KutBitisUnixMs - simdi + 59999) / 60000;
                _kut.text = "KUT · " + Taraflar.KisaAd(g.KutTaraf) + " · " + dk + " dk";
                _kut.style.color = Renkler.Taraf(g.KutTaraf);
            }
            else { _kut.text = g != null ? "KUT · kimsede değil" : ""; _kut.style.color = new Color(0.6f, 0.68f, 0.8f); }

            // The info panel is rebuilt only when the base key changed, not on breathing flips
            // alone.
            if (bilgiDegisti) BilgiCiz(o, ben, seviye, rota);
        }

        // Bilgi paneli: kaydırılan satırlar üstte, rota düğmeleri altta sabit.
        private void BilgiCiz(OyunYoneticisi o, int ben, int seviye, List<int> rota)
        {
            // Clearing the panel drops the previous scroll view and bottom box; both are recreated
            // below before any `Satir` call.
            _bilgi.Clear();

            var sk = Gorsel.Kaydir();
            sk.style.flexGrow = 1;
            sk.style.flexShrink = 1;
            sk.style.flexBasis = 0;
            _satirKutu = sk.contentContainer;
            _altKutu = Arayuz.Kutu();
            _altKutu.style.flexShrink = 0;
            _bilgi.Add(sk);
            _bilgi.Add(_altKutu);

            var h = HaritaTanimi.Bul(_secili);
            // For an unknown selection the panel stays as the two empty containers.
            if (h == null) return;

            var renk = Motif.SektorRengi(h);
            var ad = Arayuz.Yazi(h.Ad, "yazi-buyuk");
            Arayuz.Baslik(ad);
            ad.style.whiteSpace = WhiteSpace.Normal;
            ad.style.color = Color.Lerp(renk, Color.white, 0.35f);
            _satirKutu.Add(ad);
            // The sector type comes from its side when it has one, otherwise from its region.
            var tur = h.Taraf != 0 ? Taraflar.Ad(h.Taraf)
                : h.Bolge == Bolge.Kizilelma ? "Galaksinin kalbi"
                : h.Bolge == Bolge.ErMeydani ? "Er meydanı"
                : h.Bolge == Bolge.KaranlikSiniri ? "Karanlık bölgesi" : "Tarafsız bölge";
            Satir(tur + " · " + h.Kod, new Color(0.75f, 0.85f, 0.95f));
            _satirKutu.Add(Motif.Ayrac(Gorsel.Saydam(renk, 0.8f), 14));

            var kilit = seviye < h.MinSeviye;
            Satir(kilit ? "Bu sektöre girmek için seviye " + h.MinSeviye + " gerekir" : "Seviye şartı: " + h.MinSeviye,
                kilit ? Renkler.Uyari : new Color(0.75f, 0.85f, 0.95f));
            // Same "foreign inner sector" rule that dims the button in `Guncelle`.
            if (h.Taraf != 0 && h.Taraf != o.BenimTaraf && !h.PvP)
                Satir("Yabancı gücün iç bölgesi: giremezsin", Renkler.Uyari);
            Satir(h.PvP ? "Savaş bölgesi: güvenli bölge dışında pilotlar birbirini vurabilir"
                        : "Güvenli sektör: oyuncular savaşamaz",
                h.PvP ? new Color(1f, 0.6f, 0.45f) : new Color(0.55f, 0.9f, 0.6f));
            if (!string.IsNullOrEmpty(h.Ozellik)) Satir(h.Ozellik, new Color(1f, 0.86f, 0.55f));
            // Sektörde geçerli çarpanlar.
            var yuzde = new List<string>();
            // Only multipliers different from 1 are listed, joined on one line.
            if (h.OdulCarpani != 1) yuzde.Add("Ödül " + Carpan(h.OdulCarpani));
            if (h.MadenCarpani != 1) yuzde.Add("Maden " + Carpan(h.MadenCarpani));
            if (h.KutuCarpani != 1) yuzde.Add("Ganimet " + Carpan(h.KutuCarpani));
            if (h.OnurCarpani != 1) yuzde.Add("Onur " + Carpan(h.OnurCarpani));
            if (yuzde.Count > 0) Satir(string.Join(" · ", yuzde), new Color(1f, 0.78f, 0.35f));
            // The `UlcaToplanir` note takes precedence; the `UlcaTasinir` note shows only when the
            // first flag is false.
            if (h.UlcaToplanir) Satir("Kazanç Ulca'dır: güvenli sektöre taşınınca kesinleşir, düşersen bir bölümü yiter", Motif.Kor);
            else if (h.UlcaTasinir) Satir("Ulca burada da kesinleşmez: taşıyan pilot avdır", Motif.Kor);
            var g = o.Galaksi;
            if (g != null)
            {
                // Shows the pilot count for this sector, with limit and queue when they are
                // positive. The line turns to the warning colour once the count reaches a positive
                // limit.
                foreach (var d in g.Sektorler)
                    if (d.No == h.No) Satir("Pilot " + d.Oyuncu + (d.Sinir > 0 ? " / " + d.Sinir : "") + (d.Sira > 0 ? " · sırada " + d.Sira : ""), d.Sinir > 0 && d.Oyuncu >= d.Sinir ? Renkler.Uyari : new Color(0.75f, 0.85f, 0.95f));
                if (h.OtagVar)
                {
                    var simdi = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    // Otağ state priority: sealed while its opening time is in the future and some
                    // side holds KUT, then the current holder with progress, else empty.
                    if (g.OtagAcilisUnixMs > simdi && g.KutTaraf != 0) Satir("Otağ mühürlü: Kut " + Taraflar.KisaAd(g.KutTaraf) + " gücünde", Renkler.Taraf(g.KutTaraf));
                    else if (g.OtagTaraf != 0) Satir("Otağ: " + Taraflar.KisaAd(g.OtagTaraf) + " %" + g.OtagIlerleme + (g.OtagCekismeli ? " · çekişme" : ""), Renkler.Taraf(g.OtagTaraf));
                    else Satir("Otağ boş: rakipsiz tutan güç Kut'u alır", new Color(1f, 0.78f, 0.35f));
                }
            }
            // Sektördeki uzak geçitler.
            foreach (var k in h.Kapilar)
                if (k.UzakGecit)
                {
                    var hedef = HaritaTanimi.Bul(k.HedefHarita);
                    if (hedef != null) Satir("Bengü Yol: " + hedef.Ad + " sektörüne uzak geçit", Renkler.Taraf(4));
                }
            // Sektördeki düşman türleri ve madenler.
            var dusmanAdlari = new List<string>();
            // Enemy type names are listed once each, skipping unknown types and entries with zero
            // count.
            foreach (var nd in h.Npcler)
            {
                var nt = NpcTuru.Bul((int)nd.Tur);
                if (nt != null && nd.Adet > 0 && !dusmanAdlari.Contains(nt.Ad)) dusmanAdlari.Add(nt.Ad);
            }
            if (dusmanAdlari.Count > 0) Satir("Karanlık: " + string.Join(", ", dusmanAdlari), new Color(1f, 0.55f, 0.7f));
            var mad = new List<string>();
            // Ore names are deduplicated the same way, skipping entries with zero count.
            foreach (var km in h.Kayalar)
                if (km.Adet > 0 && !mad.Contains(Atolye.MadenAdi(km.Maden))) mad.Add(Atolye.MadenAdi(km.Maden));
            if (mad.Count > 0) Satir("Maden: " + string.Join(", ", mad), new Color(0.85f, 0.8f, 0.6f));

            var bosluk = Arayuz.Kutu(); bosluk.style.height = 10; _satirKutu.Add(bosluk);
            // In the own sector, the buttons are still built; the fly button needs a route of two
            // or more stops, while the remove-route button needs only a set target.
            if (_secili == ben)
            {
                Satir("Şu an buradasın.", new Color(1f, 0.9f, 0.6f));
                RotaDugmeleri(o, ben, rota);
            }
            else if (rota.Count < 2)
                Satir("Bu sektöre geçit yolu yok.", Renkler.Uyari);
            else
            {
                // The jump count is stops minus one, because the route includes the start sector.
                var rb = Arayuz.Yazi("ROTA · " + (rota.Count - 1) + " atlama", "alan-baslik");
                rb.style.color = new Color(1f, 0.8f, 0.4f);
                _satirKutu.Add(rb);
                var yol = new List<string>();
                for (var i = 0; i < rota.Count; i++)
                {
                    // Uzun yolda aradakiler kısaltılır; baştan ve sondan ikişer durak kalır.
                    if (rota.Count > 5 && i > 1 && i < rota.Count - 2) { if (i == 2) yol.Add("…"); continue; }
                    yol.Add(HaritaTanimi.Bul(rota[i]).Ad);
                }
                Satir(string.Join("  →  ", yol), Color.white);
                // Only the first stop whose level requirement exceeds the player's level is
                // reported, then the loop stops.
                foreach (var no in rota)
                {
                    var b = HaritaTanimi.Bul(no);
                    if (b.MinSeviye > seviye)
                    { Satir(b.Ad + ": seviye " + b.MinSeviye + " gerekir; o geçitten geçemezsin.", Renkler.Uyari); break; }
                }
                RotaDugmeleri(o, ben, rota);
            }
        }

        /// <summary>
        /// Builds the fixed bottom row. "GEÇİDE UÇ" appears for routes of two or more stops;
        /// "ROTAYI KALDIR" appears whenever a route target is set.
        /// </summary>
        private void RotaDugmeleri(OyunYoneticisi o, int ben, List<int> rota)
        {
            var satir = Arayuz.Kutu("satir");
            satir.style.marginTop = 14;
            if (rota.Count >= 2)
            {
                // Stores the selection as the route target, starts flying toward the next gate,
                // then closes the map.
                var yolla = new Button(delegate { o.RotaHedef = _secili; o.SonrakiKapiyaUc(); o.HaritaAcik = false; })
                { text = "GEÇİDE UÇ" };
                yolla.AddToClassList("dugme-ana");
                yolla.style.flexGrow = 1.4f; yolla.style.flexBasis = 0; yolla.style.height = 48;
                yolla.style.fontSize = 22;
                yolla.style.letterSpacing = 1; yolla.style.whiteSpace = WhiteSpace.Normal;
                satir.Add(yolla);
            }
            if (o.RotaHedef != 0)
            {
                // Clearing the route target and `_imza` makes the next `Guncelle` rebuild the
                // route and the panel.
                var rk = new Button(delegate { o.RotaHedef = 0; _imza = null; })
                { text = "ROTAYI KALDIR" };
                rk.AddToClassList("dugme-ikincil");
                rk.style.flexGrow = 1; rk.style.flexBasis = 0; rk.style.height = 48; rk.style.marginLeft = 8;
                rk.style.fontSize = 16; rk.style.whiteSpace = WhiteSpace.Normal;
                satir.Add(rk);
            }
            _altKutu.Add(satir);
            if (rota.Count >= 2)
            {
                var ipucu = Arayuz.Yazi("Geçide varınca J ile atla; rota açık kaldıkça her sektörde sonraki geçit sağ üstte gösterilir.", "yazi-mini");
                ipucu.style.whiteSpace = WhiteSpace.Normal; ipucu.style.marginTop = 6;
                ipucu.style.color = new Color(0.6f, 0.7f, 0.8f);
                _altKutu.Add(ipucu);
            }
        }

        /// <summary>
        /// Appends one wrapped, coloured text row to the current scroll content; it depends on
        /// `BilgiCiz` having set `_satirKutu`.
        /// </summary>
        private void Satir(string metin, Color renk)
        {
            var l = Arayuz.Yazi(metin, "yazi-kucuk");
            l.style.whiteSpace = WhiteSpace.Normal;
            l.style.color = renk;
            l.style.marginTop = 4;
            _satirKutu.Add(l);
        }

        // Karanlık halka, geçit bağları ve rota çizgisi.
        private sealed class Cizim : VisualElement
        {
            /// <summary>
            /// Sector numbers along the current route, set by `Guncelle`; consecutive pairs are
            /// drawn as route legs.
            /// </summary>
            public List<int> Rota = new List<int>();

            public Cizim()
            {
                generateVisualContent += Ciz;
                // Covers the whole canvas but ignores pointer input, so clicks reach the sector
                // buttons above.
                pickingMode = PickingMode.Ignore;
                style.position = Position.Absolute;
                style.left = 0; style.top = 0; style.width = Gen; style.height = Yuk;
            }

            private void Ciz(MeshGenerationContext mgc)
            {
                var p = mgc.painter2D;
                p.lineCap = LineCap.Round;
                var m = Merkez;
                var yari = 112f;
                p.lineWidth = 2f;
                p.strokeColor = Gorsel.Saydam(Renkler.Karanlik, 0.55f);
                const int Adim = 44;
                // The dashed ring: 44 dashes, each covering 58% of its 2π/44 slice, at radius 112
                // stretched by the same 1.14/0.93 factors as `Yer`.
                for (var i = 0; i < Adim; i++)
                {
                    var a = i * Mathf.PI * 2 / Adim; var b = a + Mathf.PI * 2 / Adim * 0.58f;
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(Mathf.Cos(a) * yari * 1.14f, Mathf.Sin(a) * yari * 0.93f));
                    p.LineTo(m + new Vector2(Mathf.Cos(b) * yari * 1.14f, Mathf.Sin(b) * yari * 0.93f));
                    p.Stroke();
                }

                foreach (var h in HaritaTanimi.Hepsi)
                    foreach (var k in h.Kapilar)
                    {
                        // Links whose target number is lower than the source are skipped, so a
                        // gate listed on both sides is drawn once, from the lower-numbered sector.
                        if (k.HedefHarita < h.No) continue;              // her bağlantı bir kez
                        var h2 = HaritaTanimi.Bul(k.HedefHarita);
                        if (h2 == null) continue;
                        // "Dangerous" relies on the enum order: any region at or after `ErMeydani`
                        // on either end counts.
                        var tehlikeli = h.Bolge >= Bolge.ErMeydani || h2.Bolge >= Bolge.ErMeydani;
                        var kesik = Halka(h.No) || Halka(h2.No);
                        p.lineWidth = tehlikeli ? 2.5f : 2f;
                        p.strokeColor = tehlikeli ? Gorsel.Saydam(Motif.Kor, 0.5f)
                            : kesik ? Gorsel.Saydam(Renkler.Karanlik, 0.45f)
                            : new Color(0.45f, 0.65f, 0.85f, 0.35f);
                        // Far-gate colour and width override the danger and ring styles set just
                        // above.
                        if (k.UzakGecit) { p.lineWidth = 2f; p.strokeColor = Gorsel.Saydam(Renkler.Taraf(4), 0.55f); }
                        Bagla(p, h.No, k.HedefHarita, false);
                    }

                p.lineWidth = 4f;
                p.strokeColor = new Color(1f, 0.78f, 0.35f, 0.95f);
                // Route legs are drawn last, wider and gold, so they lie over the map links;
                // `yayli` = true also makes ring legs follow the ring.
                for (var i = 0; i + 1 < Rota.Count; i++) Bagla(p, Rota[i], Rota[i + 1], true);
            }
        }

        // PvP elması ve seviye kilidi simgesi.
        private sealed class Rozetler : VisualElement
        {
            /// <summary>
            /// The player's level; locks are drawn for sectors whose minimum exceeds it. `Guncelle`
            /// keeps it in sync before repainting.
            /// </summary>
            public int Seviye = 1;

            public Rozetler()
            {
                generateVisualContent += Ciz;
                pickingMode = PickingMode.Ignore;
                style.position = Position.Absolute;
                style.left = 0; style.top = 0; style.width = Gen; style.height = Yuk;
            }

            private void Ciz(MeshGenerationContext mgc)
            {
                var p = mgc.painter2D;
                foreach (var h in HaritaTanimi.Hepsi)
                {
                    var v = Yer(h);
                    var yari = Boy(h) / 2f;
                    if (h.PvP)
                    {
                        // The diamond sits toward the button's upper-left, at 0.74 of its radius
                        // on each axis, and is 11 px tall and wide.
                        var m = v + new Vector2(-yari * 0.74f, -yari * 0.74f);
                        const float P = 5.5f;   // küçük kırmızı elmas
                        p.fillColor = new Color(1f, 0.32f, 0.26f);
                        p.strokeColor = new Color(0.02f, 0.03f, 0.07f);
                        p.lineWidth = 1.5f;
                        p.BeginPath();
                        p.MoveTo(m + new Vector2(0, -P)); p.LineTo(m + new Vector2(P, 0));
                        p.LineTo(m + new Vector2(0, P)); p.LineTo(m + new Vector2(-P, 0));
                        p.ClosePath();
                        p.Fill(); p.Stroke();
                    }
                    if (Seviye < h.MinSeviye)
                    {
                        // Kilit simgesi sağ alt köşede: koyu daire üstünde altın renkli asma kilit.
                        var on = v + new Vector2(yari * 0.74f, yari * 0.7f);
                        p.fillColor = new Color(0.02f, 0.03f, 0.07f, 0.95f);
                        p.BeginPath();
                        p.Arc(on, 9.5f, Angle.Degrees(0), Angle.Degrees(360));
                        p.Fill();
                        p.strokeColor = new Color(1f, 0.74f, 0.4f);
                        p.lineWidth = 1.8f;
                        p.BeginPath();
                        p.Arc(on + new Vector2(0, -1.5f), 3.4f,
                            Angle.Degrees(180), Angle.Degrees(360));
                        p.Stroke();
                        p.fillColor = new Color(1f, 0.74f, 0.4f);
                        p.BeginPath();
                        p.MoveTo(on + new Vector2(-4.6f, -1.5f)); p.LineTo(on + new Vector2(4.6f, -1.5f));
                        p.LineTo(on + new Vector2(4.6f, 5f)); p.LineTo(on + new Vector2(-4.6f, 5f));
                        p.ClosePath(); p.Fill();
                    }
                }
            }
        }
    }
}
