/*
 * Draws two icons as vector paths in UI Toolkit: a four-colour "G" mark and a one-colour apple
 * silhouette. Also builds a full-screen modal where a player whose social sign-in is pending picks
 * a pilot name and a side. The window is built once and starts hidden, and `Guncelle` is then
 * called with the `OyunYoneticisi` to show or hide it. The form fields are refilled only when the
 * pending sign-in value changes. Submitting sends the typed name and the selected side byte to
 * `OyunYoneticisi.O.SosyalKayitGonder`, and cancelling calls `SosyalKayitVazgec`.
 */
using Miteria.Ortak;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    // Google'ın resmî "G" işareti: 4 renkli daire yayı + mavi yatay çubuk.
    // Piksel (görsel) değil çizimle — hiçbir logo görseli kullanmıyoruz.
    public sealed class GoogleSimgesi : VisualElement
    {
        static readonly Color Kirmizi = new Color32(234, 67, 53, 255);
        static readonly Color Sari    = new Color32(251, 188, 5, 255);
        static readonly Color Yesil   = new Color32(52, 168, 83, 255);
        static readonly Color Mavi    = new Color32(66, 133, 244, 255);

        public GoogleSimgesi()
        {
            // Ignoring picking lets pointer events pass through the icon to whatever element
            // contains it, such as a button.
            pickingMode = PickingMode.Ignore;
            // Drawing happens in the repaint callback from `contentRect`, so the icon always
            // scales with its laid-out size.
            generateVisualContent += Ciz;
        }

        void Ciz(MeshGenerationContext mgc)
        {
            Rect r = contentRect;
            float d = Mathf.Min(r.width, r.height);
            // If the shorter side is under 4 px, nothing is drawn, which also covers the zero-size
            // rect before the first layout.
            if (d < 4f) return;
            Painter2D p = mgc.painter2D;
            Vector2 m = new Vector2(r.width / 2f, r.height / 2f);

            // The stroke is 20% of the diameter, and the radius puts the stroke's outer edge
            // exactly at d/2. For example, d=40 gives kal=8 and yar=16, so the ring spans radius
            // 12 to 20.
            float kal = d * 0.20f;
            float yar = d / 2f - kal / 2f;
            p.lineWidth = kal;
            // Butt caps end each arc flush at its angle, so neighbouring colours meet without
            // overlapping rounded caps.
            p.lineCap = LineCap.Butt;

            // Dört yay: kırmızı, sarı, yeşil, mavi.
            Yay(p, m, yar, Kirmizi, 214f, 318f);
            // The four ranges are contiguous from 0° to 318°; 318°–360° is left unstroked and
            // forms the opening of the G.
            Yay(p, m, yar, Sari,   146f, 214f);
            Yay(p, m, yar, Yesil,   38f, 146f);
            Yay(p, m, yar, Mavi,     0f,  38f);

            // Mavi yatay çubuk: merkezden sağa.
            p.fillColor = Mavi;
            p.BeginPath();
            // The bar is as tall as the ring stroke and centred on the middle line. It starts 2%
            // of d left of centre and ends at the ring's outer edge. For d=40 it runs from m.x-0.8
            // to m.x+20, 8 px tall.
            float y1 = m.y - kal / 2f;
            float y2 = m.y + kal / 2f;
            float x1 = m.x - d * 0.02f;
            float x2 = m.x + d / 2f;
            p.MoveTo(new Vector2(x1, y1));
            p.LineTo(new Vector2(x2, y1));
            p.LineTo(new Vector2(x2, y2));
            p.LineTo(new Vector2(x1, y2));
            p.ClosePath();
            p.Fill();
        }

        /// <summary>
        /// Each arc is its own path so it can take its own stroke colour; sharing one path would
        /// stroke every arc in the last colour set.
        /// </summary>
        static void Yay(Painter2D p, Vector2 m, float r, Color c, float bas, float son)
        {
            p.strokeColor = c;
            p.BeginPath();
            p.Arc(m, r, Angle.Degrees(bas), Angle.Degrees(son), ArcDirection.Clockwise);
            p.Stroke();
        }
    }

    // Apple'ın tek renk elma siluetinin çizimle yapılmış hali; piksel görsel kullanılmaz.
    public sealed class AppleSimgesi : VisualElement
    {
        readonly Color _renk;

        public AppleSimgesi(Color renk)
        {
            _renk = renk;
            pickingMode = PickingMode.Ignore;
            generateVisualContent += Ciz;
        }

        void Ciz(MeshGenerationContext mgc)
        {
            Rect r = contentRect;
            float d = Mathf.Min(r.width, r.height);
            if (d < 4f) return;
            Painter2D p = mgc.painter2D;
            // Shapes are designed in a unit box up to 1.02 tall, so en = d/1.02 makes that height
            // exactly d. `kok` centres the box in the content rect.
            float en = d / 1.02f;
            Vector2 kok = new Vector2((r.width - en) / 2f, (r.height - d) / 2f);
            // Maps unit coordinates to pixels; with d=51, en=50 and o(0.5, 0.3) = kok + (25, 15).
            System.Func<float, float, Vector2> o = (x, y) => kok + new Vector2(x * en, y * en);

            // Gövde: yuvarlak taban, sağ yanda ısırık.
            p.fillColor = _renk;
            p.BeginPath();
            p.MoveTo(o(0.50f, 0.30f));
            // The body outline runs from the top notch down the left side, across two bottom lobes
            // around the dip at y 0.97, and up the right side. The curve ending at (0.90, 0.39)
            // bends inward to cut the bite before closing back at the notch.
            p.BezierCurveTo(o(0.40f, 0.24f), o(0.12f, 0.23f), o(0.08f, 0.52f));
            p.BezierCurveTo(o(0.05f, 0.76f), o(0.22f, 1.02f), o(0.34f, 1.02f));
            p.BezierCurveTo(o(0.42f, 1.02f), o(0.44f, 0.97f), o(0.50f, 0.97f));
            p.BezierCurveTo(o(0.56f, 0.97f), o(0.58f, 1.02f), o(0.66f, 1.02f));
            p.BezierCurveTo(o(0.77f, 1.02f), o(0.89f, 0.86f), o(0.94f, 0.73f));
            p.BezierCurveTo(o(0.80f, 0.67f), o(0.76f, 0.48f), o(0.90f, 0.39f));
            p.BezierCurveTo(o(0.82f, 0.27f), o(0.64f, 0.23f), o(0.50f, 0.30f));
            p.ClosePath();
            p.Fill();

            // Yaprak: aynı renkle, gövdenin üstünde.
            p.BeginPath();
            // The leaf is a separate closed path above the body; its tip reaches y 0.01, the top
            // of the unit box.
            p.MoveTo(o(0.50f, 0.24f));
            p.BezierCurveTo(o(0.49f, 0.12f), o(0.58f, 0.03f), o(0.69f, 0.01f));
            p.BezierCurveTo(o(0.70f, 0.13f), o(0.61f, 0.22f), o(0.50f, 0.24f));
            p.ClosePath();
            p.Fill();
        }
    }

    // Google/Apple ile doğrulanmış ama bu sunucuda pilotu olmayan hesap için
    // pilot oluşturma penceresi (<see cref="OyunYoneticisi.SosyalKayitGonder"/>).
    public sealed class SosyalKayitPenceresi
    {
        readonly VisualElement _kok;
        readonly Label _baslik, _bilgi, _hata;
        readonly TextField _ad;
        readonly Button _olustur;
        /// <summary>
        /// Holds the `SosyalBekleyen` value the form was last filled for; it is null while hidden,
        /// so reopening with the same value refills the form.
        /// </summary>
        string _gosterilenBekleyen;
        /// <summary>
        /// 0 means the "pick for me" option; 1–4 are the side buttons.
        /// </summary>
        byte _taraf;
        /// <summary>
        /// The index equals the side number: slot 0 is the "pick for me" button and 1–4 are sides,
        /// which lets `Sec` loop over 0..4 directly.
        /// </summary>
        readonly Button[] _taraflar = new Button[5];

        public SosyalKayitPenceresi(VisualElement ust)
        {
            _kok = Arayuz.Kutu();
            // Position picking on the full-screen dimmed backdrop stops clicks from reaching UI
            // underneath while the window is open.
            _kok.pickingMode = PickingMode.Position;
            _kok.style.position = Position.Absolute;
            _kok.style.left = _kok.style.right = _kok.style.top = _kok.style.bottom = 0;
            _kok.style.backgroundColor = new Color(0f, 0f, 0f, 0.72f);
            _kok.style.alignItems = Align.Center;
            _kok.style.justifyContent = Justify.Center;
            // The window starts hidden; only `Guncelle` makes it visible.
            _kok.style.display = DisplayStyle.None;
            ust.Add(_kok);

            VisualElement kart = Arayuz.Kutu("panel", "panel-ust-cizgi");
            kart.pickingMode = PickingMode.Position;
            kart.style.width = 620;
            kart.style.maxWidth = Length.Percent(94);
            kart.style.paddingLeft = kart.style.paddingRight = 26;
            kart.style.paddingTop = kart.style.paddingBottom = 22;
            _kok.Add(kart);

            _baslik = Arayuz.Yazi("YENİ PİLOT", "alan-baslik");
            _baslik.style.fontSize = 24;
            Arayuz.Baslik(_baslik);
            kart.Add(_baslik);
            _bilgi = Arayuz.Yazi("", "yazi-kucuk");
            _bilgi.style.whiteSpace = WhiteSpace.Normal;
            _bilgi.style.marginBottom = 10;
            kart.Add(_bilgi);

            kart.Add(Arayuz.Yazi("PİLOT ADI", "alan-baslik"));
            _ad = new TextField { maxLength = Kurallar.AdEnCok };
            _ad.AddToClassList("alan");
            _ad.RegisterCallback<KeyDownEvent>(e =>
            {
                // Enter or keypad Enter submits the same way as the create button.
                if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter) Gonder();
            });
            kart.Add(_ad);

            // Taraf seçimi: dört taraf ve "bana sen seç".
            kart.Add(Arayuz.Yazi("TARAFINI SEÇ (sonradan değişmez)", "alan-baslik"));
            VisualElement satir = Arayuz.Kutu("satir");
            satir.style.flexWrap = Wrap.Wrap;
            // Starts at 1 because slot 0 is filled by the "pick for me" button below.
            for (byte t = 1; t <= 4; t++)
            {
                // A C# `for` variable is shared across iterations, so the lambda needs this
                // per-iteration copy; capturing t directly would give every button the value 5.
                byte tanimli = t;
                Button dugme = new Button(() => Sec(tanimli)) { text = Metin.Buyuk(Taraflar.KisaAd(t)) };
                dugme.AddToClassList("dugme-ikincil");
                dugme.style.flexGrow = 1f;
                dugme.style.flexBasis = Length.Percent(40);
                dugme.style.height = 44;
                dugme.style.color = Renkler.Taraf(t);
                Arayuz.Baslik(dugme);
                satir.Add(dugme);
                _taraflar[t] = dugme;
            }
            kart.Add(satir);
            Button rastgele = new Button(() => Sec(0)) { text = "Bana sen seç (en az kalabalık taraf)" };
            rastgele.AddToClassList("dugme-ikincil");
            rastgele.style.marginTop = 6;
            kart.Add(rastgele);
            _taraflar[0] = rastgele;

            VisualElement yasal = Arayuz.Kutu("satir");
            yasal.style.flexWrap = Wrap.Wrap;
            yasal.style.marginTop = 10;
            yasal.style.alignItems = Align.Center;
            yasal.Add(Arayuz.Yazi("Pilot oluşturarak", "yazi-mini"));
            foreach ((string yazi, string yol) in new[]
            {
                ("Kullanım Şartları", "/yasal/kullanim-sartlari/"),
                ("Gizlilik Bildirimi", "/yasal/gizlilik/")
            })
            {
                string adres = yol;
                // `WebAdresi` is read when the link is clicked, not when the window is built, and
                // the path is appended to it.
                Button bag = new Button(() => Application.OpenURL(OyunYoneticisi.O.WebAdresi + adres)) { text = yazi };
                bag.style.backgroundColor = new Color(0f, 0f, 0f, 0f);
                bag.style.borderTopWidth = bag.style.borderBottomWidth =
                    bag.style.borderLeftWidth = bag.style.borderRightWidth = 0f;
                bag.style.color = new Color(0.45f, 0.75f, 1f);
                bag.style.fontSize = 15;
                bag.style.paddingLeft = bag.style.paddingRight = 3;
                bag.style.marginLeft = bag.style.marginRight = 0;
                yasal.Add(bag);
            }
            yasal.Add(Arayuz.Yazi("metinlerini kabul edersin.", "yazi-mini"));
            kart.Add(yasal);

            _hata = Arayuz.Yazi("", "yazi-kucuk");
            _hata.style.color = new Color(1f, 0.6f, 0.45f);
            _hata.style.whiteSpace = WhiteSpace.Normal;
            _hata.style.marginTop = 8;
            kart.Add(_hata);

            _olustur = new Button(Gonder) { text = "PİLOTU OLUŞTUR VE UÇ" };
            _olustur.AddToClassList("dugme-ana");
            _olustur.style.marginTop = 10;
            Arayuz.Baslik(_olustur);
            kart.Add(_olustur);

            Button vazgec = new Button(() => OyunYoneticisi.O.SosyalKayitVazgec()) { text = "Vazgeç" };
            vazgec.AddToClassList("dugme-ikincil");
            vazgec.style.marginTop = 6;
            vazgec.style.height = 36;
            kart.Add(vazgec);
            // Runs once after all five buttons exist, so every button gets its initial border
            // style and side 0 starts selected.
            Sec(0);
        }

        void Sec(byte t)
        {
            _taraf = t;
            // Seçili düğme kalın, kendi renginde çerçeveyle vurgulanır.
            for (byte q = 0; q <= 4; q++)
            {
                // The selected button gets a 2 px border in its side colour, or light blue for
                // option 0. Every other button gets a faint 1 px white border.
                Color renk = q == t ? (q == 0 ? new Color(0.6f, 0.8f, 1f) : Renkler.Taraf(q))
                                    : new Color(1f, 1f, 1f, 0.15f);
                Button dugme = _taraflar[q];
                dugme.style.borderTopColor = dugme.style.borderBottomColor =
                    dugme.style.borderLeftColor = dugme.style.borderRightColor = renk;
                dugme.style.borderLeftWidth = dugme.style.borderRightWidth =
                    dugme.style.borderBottomWidth = dugme.style.borderTopWidth = q == t ? 2 : 1;
            }
        }

        void Gonder()
        {
            // Passes the raw field text and the current side byte as they are.
            OyunYoneticisi.O.SosyalKayitGonder(_ad.value, _taraf);
        }

        public void Guncelle(OyunYoneticisi o)
        {
            // The window is shown exactly when `SosyalBekleyen` is non-empty, and hidden for null
            // or empty.
            bool acik = !string.IsNullOrEmpty(o.SosyalBekleyen);
            _kok.style.display = acik ? DisplayStyle.Flex : DisplayStyle.None;
            if (!acik)
            {
                // Clearing this makes a later reopening refill the name and side even if the
                // pending value is the same as before.
                _gosterilenBekleyen = null;
                return;
            }
            // Fields are reset only when the pending value changes, so repeated `Guncelle` calls
            // don't overwrite what the player is typing.
            if (_gosterilenBekleyen != o.SosyalBekleyen)
            {
                _gosterilenBekleyen = o.SosyalBekleyen;
                // A null suggested name becomes an empty field.
                _ad.SetValueWithoutNotify(o.SosyalOnerilenAd ?? "");
                // SeciliTaraf above 4 falls back to 0, the "pick for me" option, so a leftover
                // value never highlights an index that has no button.
                Sec(o.SeciliTaraf <= 4 ? o.SeciliTaraf : (byte)0);
                // Only `SosyalSaglayici.Apple` gets the Apple text; any other provider value shows
                // the Google text.
                _bilgi.text = o.SosyalBekleyenSaglayici == SosyalSaglayici.Apple
                    ? "Apple hesabın doğrulandı. Bu sunucuda henüz pilotun yok: pilot adını ve tarafını seç."
                    : "Google hesabın doğrulandı. Bu sunucuda henüz pilotun yok: pilot adını ve tarafını seç.";
            }
            // While the screen is `Baglaniyor`, the create button is disabled and relabelled. The
            // label is only written when it differs, avoiding needless UI updates.
            bool mesgul = o.Ekran == Ekran.Baglaniyor;
            _olustur.SetEnabled(!mesgul);
            string yaz = mesgul ? "BAĞLANILIYOR…" : "PİLOTU OLUŞTUR VE UÇ";
            if (_olustur.text != yaz) _olustur.text = yaz;
            // A null error clears the label; like the button text, it is assigned only on change.
            string hata = o.SosyalKayitHata ?? "";
            if (_hata.text != hata) _hata.text = hata;
        }
    }
}
