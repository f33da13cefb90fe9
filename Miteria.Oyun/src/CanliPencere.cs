/*
 * Draws animated UI Toolkit decorations and builds two screens from them. YildizTozu paints a
 * seeded field of drifting, twinkling particles with painter2D, and asks for a repaint every 40 ms
 * only while Etkin is true. Kutlama is a one-shot burst, an expanding ring plus flying shards,
 * that removes itself after Sure seconds. CanliPencere builds a window tree inside a given layer,
 * and its Goster switches the window's display and the dust animation together.
 * YenidenBaglanmaKaplamasi builds a full overlay whose visibility, text, pulse and per-attempt
 * dots change only when Guncelle is called again with the OyunYoneticisi.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria;

namespace Miteria.Oyun
{
    public sealed class YildizTozu : VisualElement
    {
        /// <summary>
        /// Filled once in the constructor; positions are kept as 0..1 fractions and scaled to
        /// contentRect at draw time, so particles keep their relative place when the element is
        /// resized.
        /// </summary>
        readonly Toz[] _toz;
        /// <summary>
        /// Gates only the scheduled repaint; a repaint caused elsewhere still draws the particles
        /// at the current time.
        /// </summary>
        public bool Etkin;
        public Color Renk1 = Gorsel.Camgobegi, Renk2 = Gorsel.Altin;

        /// <summary>
        /// The same tohum always gives the same layout. Hiz is 0.004–0.018 of the width per second,
        /// Boy is a half-size of 0.8–2.6 px, Faz is 0..6.28 and Ton 0, 1 or 2 picks Renk2, Renk1 or
        /// white.
        /// </summary>
        public YildizTozu(int adet = 46, int tohum = 7)
        {
            // Ignored for picking, so pointer events go through to the elements beneath.
            pickingMode = PickingMode.Ignore;
            AddToClassList("tam");
            var r = new System.Random(tohum);
            _toz = new Toz[adet];
            for (int i = 0; i < adet; i++)
                _toz[i] = new Toz
                {
                    X = (float)r.NextDouble(), Y = (float)r.NextDouble(),
                    Hiz = 0.004f + (float)r.NextDouble() * 0.014f,
                    Boy = 0.8f + (float)r.NextDouble() * 1.8f,
                    Faz = (float)r.NextDouble() * 6.28f,
                    Ton = (byte)r.Next(0, 3),
                };
            generateVisualContent += Ciz;
            // About 25 repaints a second; motion comes from Time.unscaledTime, not from counting
            // ticks, so a skipped tick does not slow the drift.
            schedule.Execute(() => { if (Etkin) MarkDirtyRepaint(); }).Every(40);
        }

        void Ciz(MeshGenerationContext mgc)
        {
            var r = contentRect;
            // Skips drawing before layout has given the element a usable width.
            if (r.width < 2) return;
            var p = mgc.painter2D;
            float t = Time.unscaledTime;
            for (int i = 0; i < _toz.Length; i++)
            {
                var z = _toz[i];
                // Wraps around the edges: X 0.9, Hiz 0.01, t 20 gives 1.1, and Repeat gives 0.1 of
                // the width. The y line moves upward at 0.35 of the horizontal speed.
                float x = Mathf.Repeat(z.X + t * z.Hiz, 1f) * r.width;
                float y = Mathf.Repeat(z.Y - t * z.Hiz * 0.35f, 1f) * r.height;
                // Pulse in 0..1 whose rate grows with speed: Hiz 0.01 gives 0.6 + 0.4 = 1.0 rad/s,
                // and Faz keeps the particles out of step.
                float nabiz = 0.5f + 0.5f * Mathf.Sin(t * (0.6f + z.Hiz * 40f) + z.Faz);
                var renk = z.Ton == 0 ? Renk2 : z.Ton == 1 ? Renk1 : Color.white;
                // Alpha runs 0.10..0.52; squaring the pulse keeps particles dim for most of the
                // cycle.
                p.fillColor = new Color(renk.r, renk.g, renk.b, 0.10f + 0.42f * nabiz * nabiz);
                var m = new Vector2(x, y);

                // Bazıları mini artı-yıldız
                if (i % 7 == 0)
                {
                    // Eight-point star with tips at a and inner corners at e = 0.22a. Boy 1 and
                    // pulse 0.5 give a = 3.5 and e = 0.77. It is drawn for indices 0, 7, 14…,
                    // which is 7 of the default 46.
                    float a = z.Boy * (2.2f + 2.6f * nabiz), e = a * 0.22f;
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(0, -a)); p.LineTo(m + new Vector2(e, -e));
                    p.LineTo(m + new Vector2(a, 0)); p.LineTo(m + new Vector2(e, e));
                    p.LineTo(m + new Vector2(0, a)); p.LineTo(m + new Vector2(-e, e));
                    p.LineTo(m + new Vector2(-a, 0)); p.LineTo(m + new Vector2(-e, -e));
                    p.ClosePath(); p.Fill();
                }
                else
                {
                    // Plain diamond whose half-diagonal is Boy, so it does not pulse in size.
                    float b = z.Boy;
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(0, -b)); p.LineTo(m + new Vector2(b, 0));
                    p.LineTo(m + new Vector2(0, b)); p.LineTo(m + new Vector2(-b, 0));
                    p.ClosePath(); p.Fill();
                }
            }
        }
        struct Toz { public float X, Y, Hiz, Boy, Faz; public byte Ton; }
    }

    /// <summary>Kısa süren kutlama patlaması: kendi kendine silinir.</summary>
    public sealed class Kutlama : VisualElement
    {
        /// <summary>
        /// Kept in the parent's local space, the result of WorldToLocal in Patlat.
        /// </summary>
        readonly Vector2 _merkez;
        readonly Color _renk, _renk2;
        readonly float _bas;
        readonly Vector2[] _yon;
        readonly float[] _hiz;
        /// <summary>
        /// Lifetime in seconds; drawing progress t reaches 1 at this point.
        /// </summary>
        const float Sure = 0.95f;

        /// <summary>Büyüyen halka + uçan elmas kırıkları.</summary>
        public static void Patlat(VisualElement ust, Vector2 panelNoktasi, Color renk, Color? ikinci = null)
        {
            // Does nothing while the parent is missing or not attached to a panel.
            if (ust == null || ust.panel == null) return;
            var yerel = ust.WorldToLocal(panelNoktasi);
            // When no second colour is given, every third shard is white.
            ust.Add(new Kutlama(yerel, renk, ikinci ?? Color.white));
        }

        Kutlama(Vector2 merkez, Color renk, Color renk2)
        {
            _merkez = merkez; _renk = renk; _renk2 = renk2; _bas = Time.unscaledTime;
            pickingMode = PickingMode.Ignore;
            AddToClassList("tam");

            // Unseeded, so each burst scatters differently.
            var r = new System.Random();
            int adet = 30;
            _yon = new Vector2[adet]; _hiz = new float[adet];
            for (int i = 0; i < adet; i++)
            {
                float a = (float)(r.NextDouble() * Math.PI * 2);
                _yon[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
                // Total outward travel per shard at the end of the burst, 150–480 px.
                _hiz[i] = 150f + (float)r.NextDouble() * 330f;
            }
            generateVisualContent += Ciz;
            schedule.Execute(() =>
            {
                // Checked every 16 ms, so removal can come up to one tick after Sure.
                if (Time.unscaledTime - _bas > Sure) { RemoveFromHierarchy(); return; }
                MarkDirtyRepaint();
            }).Every(16);
        }

        void Ciz(MeshGenerationContext mgc)
        {
            // Normalised age clamped to 0..1, so a late frame draws the final state rather than
            // overshooting.
            float t = Mathf.Clamp01((Time.unscaledTime - _bas) / Sure);
            var p = mgc.painter2D;
            // Quadratic ease-out: t 0.5 gives 0.75, so the shards move fast at first and then slow
            // down.
            float ease = 1f - (1f - t) * (1f - t);

            // Halka
            p.strokeColor = new Color(_renk.r, _renk.g, _renk.b, (1f - t) * 0.8f);
            // Ring thins from 4 px to 1 px while its radius grows from 20 to 210 and it fades out.
            p.lineWidth = 3f * (1f - t) + 1f;
            p.BeginPath();
            p.Arc(_merkez, 20f + ease * 190f, Angle.Degrees(0), Angle.Degrees(360), ArcDirection.Clockwise);
            p.Stroke();

            // Kırıklar: merkezden dışa uçar, zamanla aşağı çekilir
            for (int i = 0; i < _yon.Length; i++)
            {
                // Adds a fall of 150·t² px, so at t 1 a shard sits its speed away along its
                // direction plus 150 px lower.
                var p0 = _merkez + _yon[i] * (_hiz[i] * ease) + new Vector2(0, 150f * t * t);
                var rk = i % 3 == 0 ? _renk2 : _renk;
                p.fillColor = new Color(rk.r, rk.g, rk.b, 1f - t * t);
                // Every fourth shard is larger (9 against 5) and all shrink to 40 % by the end;
                // alpha follows 1 − t².
                float u = (i % 4 == 0 ? 9f : 5f) * (1f - t * 0.6f);
                float e = u * 0.25f;
                p.BeginPath();
                p.MoveTo(p0 + new Vector2(0, -u)); p.LineTo(p0 + new Vector2(e, -e));
                p.LineTo(p0 + new Vector2(u, 0)); p.LineTo(p0 + new Vector2(e, e));
                p.LineTo(p0 + new Vector2(0, u)); p.LineTo(p0 + new Vector2(-e, e));
                p.LineTo(p0 + new Vector2(-u, 0)); p.LineTo(p0 + new Vector2(-e, -e));
                p.ClosePath(); p.Fill();
            }
        }
    }

    /// <summary>
    /// Başlıklı, canlı arka planlı açık kalan pencere.
    /// </summary>
    public sealed class CanliPencere
    {
        public readonly VisualElement Kok;
        public readonly VisualElement Panel;
        public readonly VisualElement Ust;
        public readonly VisualElement Govde;
        public readonly YildizTozu Toz;
        public readonly Label Baslik;
        public readonly Simge BaslikSimgesi;

        readonly VisualElement _isik, _zeminIsik;
        readonly Label _mesaj;
        public readonly Button KapatDugmesi;
        /// <summary>
        /// Starts far in the past, so no message counts as recent.
        /// </summary>
        float _mesajZamani = -99;

        /// <summary>
        /// kapat is wired to the close button, but the button is put into the header only by
        /// KapatiEkle.
        /// </summary>
        public CanliPencere(VisualElement katman, string baslik, SimgeTuru simge, Color renk, Action kapat)
        {
            Kok = Arayuz.Kutu("tam", "zpencere-kok");
            Kok.pickingMode = PickingMode.Position;
            Canlandirma.PencereYap(Kok);
            katman.Add(Kok);

            Panel = Arayuz.Kutu("zpencere");
            Panel.pickingMode = PickingMode.Position;
            if (DokunmatikPanel.Acik) Panel.AddToClassList("zpencere-dokunmatik");
            Motif.KoseSusle(Panel, Gorsel.Saydam(Motif.Altin, 0.8f));
            Kok.Add(Panel);

            _zeminIsik = Arayuz.Kutu("zpencere-zemin-isik");
            Panel.Add(_zeminIsik);

            Toz = new YildizTozu();
            Panel.Add(Toz);

            _isik = Arayuz.Kutu("zpencere-isik");
            _isik.style.backgroundImage = new StyleBackground(Gorsel.IsikSeridi);
            Panel.Add(_isik);
            bool sagda = false;
            // Every 7 s, while the dust is active, toggles the side class of the light strip;
            // sagda is captured and remembers the last side.
            _isik.schedule.Execute(() =>
            {
                if (!Toz.Etkin) return;
                sagda = !sagda;
                _isik.EnableInClassList("zpencere-isik-sag", sagda);
            }).Every(7000);

            Ust = Arayuz.Kutu("satir", "zpencere-ust");
            BaslikSimgesi = new Simge(simge, renk, 40f);
            Ust.Add(BaslikSimgesi);
            Baslik = Arayuz.Yazi(baslik, "yazi-buyuk");
            Baslik.style.fontSize = 36; Baslik.style.letterSpacing = 6;
            Baslik.style.marginLeft = 12;
            Arayuz.Baslik(Baslik);
            Ust.Add(Baslik);
            Ust.Add(Arayuz.Kutu("bosluk"));
            Panel.Add(Ust);

            Govde = Arayuz.Kutu("zpencere-govde");
            Panel.Add(Govde);

            _mesaj = Arayuz.Yazi("", "zpencere-mesaj");
            _mesaj.style.display = DisplayStyle.None;
            Panel.Add(_mesaj);

            // On a touch panel the button has no label and a smaller minimum width.
            KapatDugmesi = Gorsel.SimgeliDugme(SimgeTuru.Carpi,
                DokunmatikPanel.Acik ? "" : "KAPAT", kapat, Gorsel.Soluk, false, 48, 18);
            KapatDugmesi.style.minWidth = DokunmatikPanel.Acik ? 64 : 150;
            KapatDugmesi.style.marginLeft = 12;

            // Initial theme: the given colour with gold as the second colour.
            Tema(renk, Gorsel.Altin);
        }

        /// <summary>
        /// Appends the close button after the spacer, so it sits at the right end of the header.
        /// </summary>
        public void KapatiEkle() { Ust.Add(KapatDugmesi); }

        public void Tema(Color ana, Color ikinci)
        {
            // The top border is set again after Gorsel.Kenar, so it ends at full ana while the
            // other borders use the translucent tint.
            Panel.style.borderTopColor = ana;
            Gorsel.Kenar(Panel, Gorsel.Saydam(ana, 0.38f));
            Panel.style.borderTopColor = ana;
            Gorsel.Gecis(_zeminIsik, Gorsel.Saydam(ana, 0.2f), false);
            _isik.style.unityBackgroundImageTintColor = Gorsel.Saydam(ikinci, 0.10f);
            Toz.Renk1 = ana; Toz.Renk2 = ikinci;
            BaslikSimgesi.Renk = ana;
            // Title is 75 % of the way from ana to white.
            Baslik.style.color = Color.Lerp(ana, Color.white, 0.75f);
        }

        public void Goster(bool acik)
        {
            var d = acik ? DisplayStyle.Flex : DisplayStyle.None;
            // Writes the style only when it changes.
            if (Kok.style.display != d) Kok.style.display = d;
            // Dust repaints and the light sweep run only while the window is shown.
            Toz.Etkin = acik;
            // A message older than 5 s is hidden only when Goster(true) is called, not on a timer.
            if (acik && _mesaj.style.display == DisplayStyle.Flex && Time.unscaledTime - _mesajZamani > 5f)
                _mesaj.style.display = DisplayStyle.None;
        }

        public void Mesaj(string metin, bool basarili)
        {
            // Null or empty text hides the message line.
            if (string.IsNullOrEmpty(metin)) { _mesaj.style.display = DisplayStyle.None; return; }
            _mesaj.text = metin;
            var rn = basarili ? Gorsel.Olumlu : Gorsel.Tehlike;
            _mesaj.style.color = Color.Lerp(rn, Color.white, 0.25f);
            Gorsel.Kenar(_mesaj, rn);
            _mesaj.style.display = DisplayStyle.Flex;
            // Timestamp read by Goster's 5-second rule.
            _mesajZamani = Time.unscaledTime;
        }
    }

    public sealed class YenidenBaglanmaKaplamasi
    {
        readonly VisualElement _kok, _hale;
        readonly Label _durum;
        readonly VisualElement[] _adimlar;
        readonly Simge _simge;
        /// <summary>
        /// Static switch that shows the overlay with sample text even when no reconnect is under
        /// way.
        /// </summary>
        public static bool Deneme;

        public YenidenBaglanmaKaplamasi(VisualElement katman)
        {
            _kok = Arayuz.Kutu("tam");
            _kok.name = "yeniden";
            _kok.pickingMode = PickingMode.Position;
            katman.Add(_kok);

            var kart = Arayuz.Kutu();
            kart.name = "yeniden-kart";
            Gorsel.Kenar(kart, Gorsel.Saydam(Gorsel.Altin, 0.5f));
            kart.style.borderTopColor = Gorsel.Altin;
            _kok.Add(kart);

            var sahne = Arayuz.Kutu("zsahne");
            sahne.style.width = 130; sahne.style.height = 110;
            _hale = Gorsel.Hale(Gorsel.Altin, 230, 0.5f);
            sahne.Add(_hale);
            _simge = new Simge(SimgeTuru.Baglanti, Gorsel.Altin, 84);
            sahne.Add(_simge);
            kart.Add(sahne);

            var baslik = Arayuz.Yazi("YENİDEN BAĞLANILIYOR", "yazi-buyuk", "ortala");
            baslik.style.fontSize = 34; baslik.style.letterSpacing = 5;
            baslik.style.color = Gorsel.AltinAcik; baslik.style.marginTop = 6;
            Arayuz.Baslik(baslik);
            kart.Add(baslik);

            _durum = Arayuz.Yazi("", "yazi-orta", "ortala");
            _durum.style.fontSize = 23; _durum.style.whiteSpace = WhiteSpace.Normal;
            _durum.style.marginTop = 8; _durum.style.color = Gorsel.Yazi;
            kart.Add(_durum);

            var adimSatiri = Arayuz.Kutu("satir");
            adimSatiri.style.marginTop = 16;
            adimSatiri.style.justifyContent = Justify.Center;
            // One dot for each allowed attempt.
            _adimlar = new VisualElement[OyunYoneticisi.YenidenEnCok];
            for (int i = 0; i < _adimlar.Length; i++)
            {
                var noktalar = Arayuz.Kutu("zadim");
                _adimlar[i] = noktalar;
                adimSatiri.Add(noktalar);
            }
            kart.Add(adimSatiri);

            var not = Arayuz.Yazi("Bağlantı gelince kaldığın yerden sürersin.", "yazi-kucuk", "ortala");
            not.style.fontSize = 19; not.style.marginTop = 14; not.style.whiteSpace = WhiteSpace.Normal;
            kart.Add(not);

            // Vazgeçince giriş ekranına dönülür.
            var vaz = Gorsel.Dugme("VAZGEÇ", () => OyunYoneticisi.O.GirisEkraninaDon(), Gorsel.Soluk, false, 52, 20);
            vaz.style.marginTop = 18; vaz.style.minWidth = 240;
            kart.Add(vaz);

        }

        public void Guncelle(OyunYoneticisi o)
        {
            bool gorun = o.YenidenBaglaniyor || Deneme;
            var d = gorun ? DisplayStyle.Flex : DisplayStyle.None;
            if (_kok.style.display != d) _kok.style.display = d;
            if (!gorun) return;

            // The sample text is used only when Deneme is set and no real reconnect is running;
            // otherwise the game's error text is shown, or nothing.
            string metin = Deneme && !o.YenidenBaglaniyor
                ? "Bağlantı koptu. Yeniden bağlanılıyor… (2/6)"
                : o.Hata ?? "";
            if (_durum.text != metin) _durum.text = metin;

            // Nefes alan hale ve simge
            float nabiz = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 3.2f);
            // Pulse period is about 1.96 s (2π/3.2). Halo alpha runs 0.25..0.65 and the icon scale
            // 1..1.06.
            _hale.style.unityBackgroundImageTintColor = Gorsel.Saydam(Gorsel.Altin, 0.25f + 0.4f * nabiz);
            float olcek = 1f + 0.06f * nabiz;
            _simge.style.scale = new Scale(new Vector3(olcek, olcek, 1));

            for (int i = 0; i < _adimlar.Length; i++)
            {
                // YenidenDeneme counts from 1. With 3, dots 0 and 1 are red as failed, dot 2
                // pulses gold and the rest stay dim white; 0 leaves every dot dim.
                bool tamam = i < o.YenidenDeneme - 1, su = i == o.YenidenDeneme - 1;
                _adimlar[i].style.backgroundColor = su
                    ? Gorsel.Saydam(Gorsel.Altin, 0.45f + 0.55f * nabiz)
                    : tamam ? Gorsel.Saydam(Gorsel.Tehlike, 0.7f) : new Color(1, 1, 1, 0.12f);
            }
        }
    }
}
