/*
 * Builds a UI Toolkit friends window and two small helpers. ArkadasPenceresi puts a name field
 * with a send button, a hint line and a summary label around a content area. Each Guncelle call
 * hides the window unless it is open and the screen is Oyunda. It then rebuilds the list only when
 * a signature string of the rows and the pending delete confirmation changes. Row buttons pass the
 * typed or listed name to ArkadasIslemi, GrupIslemi or the chat and menu calls on the passed
 * manager. SatirKirpici hides list children that do not fit, one row per call, and SosyalDugmeler
 * builds the Google or Apple sign-in button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>Arkadaşlar penceresi: liste + ad ile yeni istek + durum satırı.</summary>
    public sealed class ArkadasPenceresi
    {
        /// <summary>
        /// _icerik is emptied on every rebuild. Anything that must survive a rebuild is placed in
        /// its parent instead, and _kok is only shown or hidden.
        /// </summary>
        private readonly VisualElement _kok, _icerik;
        private readonly Label _ozet;
        private readonly TextField _ad;
        /// <summary>
        /// Signature of the last rendered state. Setting it to null forces the next Guncelle to
        /// rebuild.
        /// </summary>
        private string _imza;
        /// <summary>
        /// _silOnay holds the name whose ÇIKAR was pressed once, and _silOnayZamani holds the
        /// unscaled time of that press. Guncelle drops the confirmation after 4 seconds.
        /// </summary>
        private string _silOnay; private float _silOnayZamani;

        public ArkadasPenceresi(VisualElement ust)
        {
            // The close callback only clears ArkadasAcik. The next Guncelle then hides the root.
            _kok = Pencere.Kur(ust, "ARKADAŞLAR", 900f, () => OyunYoneticisi.O.ArkadasAcik = false, out _icerik);

            // Üstte: pilot adı + istek gönder
            var satir = Arayuz.Kutu("satir");
            satir.style.marginBottom = 6f;
            _ad = new TextField { maxLength = Miteria.Ortak.Kurallar.AdEnCok };
            _ad.AddToClassList("alan");
            _ad.style.flexGrow = 1f;
            // Return or keypad Enter in the field sends the same request as the button.
            _ad.RegisterCallback<KeyDownEvent>(e => { if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter) IstekGonder(); });
            satir.Add(_ad);
            var gonder = new Button(IstekGonder) { text = "İSTEK GÖNDER" };
            gonder.AddToClassList("dugme-ana");
            gonder.style.width = 220f; gonder.style.height = 50f; gonder.style.marginLeft = 8f;
            satir.Add(gonder);
            // The row goes into _icerik's parent rather than _icerik, so _icerik.Clear() in
            // Guncelle never removes it. The hint below uses the index plus one so it lands under
            // the row.
            _icerik.parent.Insert(Pencere.BaslikSonrasi(_icerik.parent), satir);
            var ipucu = Arayuz.Yazi("Pilot adını yaz ya da uzayda bir pilotu seçip \"+ ARKADAŞ\" de. Sohbette: /arkadas ad", "yazi-mini");
            ipucu.style.marginBottom = 6f;
            _icerik.parent.Insert(Pencere.BaslikSonrasi(_icerik.parent) + 1, ipucu);
            _ozet = Arayuz.Yazi("", "yazi-kucuk");
            _ozet.style.marginTop = 10f;
            // The summary is appended last in the parent, so it sits below the list area.
            _icerik.parent.Add(_ozet);
        }

        private void IstekGonder()
        {
            // Null or whitespace-only input sends nothing and keeps the field. For example, "  Ali
            // " is sent as "Ali".
            var ad = (_ad.value ?? "").Trim(); if (ad.Length == 0) return;
            OyunYoneticisi.O.ArkadasIslemi(Miteria.Ortak.ArkadasIslemTuru.Ekle, ad);
            // The field is cleared as soon as the call returns, without waiting for any reply.
            _ad.value = "";
        }

        /// <summary>
        /// Secondary-style button 32 px high. A width of 0 or less leaves the width to layout.
        /// </summary>
        private static Button Dugme(string metin, System.Action e, float genislik = 0f)
        {
            var b = new Button(e) { text = metin };
            b.AddToClassList("dugme-ikincil");
            b.style.height = 32f; b.style.fontSize = 15f; b.style.marginLeft = 6f;
            if (genislik > 0) b.style.width = genislik;
            return b;
        }

        public void Guncelle(OyunYoneticisi o)
        {
            // A closed window, or any screen other than Oyunda, hides the root and returns before
            // any list work.
            bool acik = o.ArkadasAcik && o.Ekran == Ekran.Oyunda;
            _kok.style.display = acik ? DisplayStyle.Flex : DisplayStyle.None;
            if (!acik) return;
            // Unscaled time is used, so a changed timescale does not stretch the 4 seconds.
            // Clearing _imza forces a rebuild, so the button label returns to ÇIKAR.
            if (_silOnay != null && Time.unscaledTime - _silOnayZamani > 4f) { _silOnay = null; _imza = null; }

            var m = o.Arkadaslar;
            var imzaParca = new List<string>();
            // Each row adds its fields concatenated as text, with Durum cast to a number. For
            // example, Ad "Ali", Durum 1, online, Seviye 12, HaritaNo 3 and Klan "K" give
            // "Ali1True123K".
            if (m != null) foreach (var s in m.Satirlar) imzaParca.Add(s.Ad + (byte)s.Durum + s.Cevrimici + s.Seviye + s.HaritaNo + s.Klan);
            // A null message gives "yok". The confirmed name follows '#', so arming or clearing a
            // confirmation changes the signature, for example "Ali1True123K#Ali".
            var imza = (m == null ? "yok" : string.Join("|", imzaParca)) + "#" + _silOnay;
            // An unchanged signature keeps the existing elements and their callbacks untouched.
            if (imza == _imza) return;
            _imza = imza;

            _icerik.Clear();
            if (m == null)
            {
                // Until a message arrives, only a loading state is shown and the summary is blank.
                _ozet.text = ""; _icerik.Add(Durumlar.Yukleniyor("Liste yükleniyor…")); return;
            }
            int arkadas = 0, cevrimici = 0;
            // Only rows in the Arkadas state are counted, and the online count is taken among
            // those rows only.
            foreach (var s in m.Satirlar) if (s.Durum == Miteria.Ortak.ArkadasDurum.Arkadas) { arkadas++; if (s.Cevrimici) cevrimici++; }
            // For example, 3 friends with 1 online gives "Arkadaş: 3 / " followed by
            // Sosyal.ArkadasEnCok and "   ·   çevrimiçi: 1".
            _ozet.text = "Arkadaş: " + arkadas + " / " + Miteria.Ortak.Sosyal.ArkadasEnCok + "   ·   çevrimiçi: " + cevrimici;

            var liste = new ScrollView { style = { height = 470f } };
            // Sections always appear in this order: incoming, friends, outgoing. Rows in any other
            // state are not listed.
            Bolum(liste, o, m, Miteria.Ortak.ArkadasDurum.Gelen, "GELEN İSTEKLER");
            Bolum(liste, o, m, Miteria.Ortak.ArkadasDurum.Arkadas, "ARKADAŞLAR");
            Bolum(liste, o, m, Miteria.Ortak.ArkadasDurum.Giden, "GÖNDERİLEN İSTEKLER");
            // The empty state appears only when there are no rows at all. Its button moves focus
            // to the name field.
            if (m.Satirlar.Count == 0)
                liste.Add(Durumlar.Bos(SimgeTuru.Eslikci, Gorsel.Camgobegi,
                    "HENÜZ ARKADAŞIN YOK",
                    "Birlikte uçtuğun pilotları ekle: kim çevrimiçi, hangi sektörde, buradan görürsün.",
                    "PİLOT ARA", () => _ad.Focus()));
            _icerik.Add(liste);
        }

        /// <summary>
        /// Walks the rows once and adds the heading just before the first matching row, so a state
        /// with no rows gets no heading. The incoming heading is tinted amber.
        /// </summary>
        private void Bolum(ScrollView liste, OyunYoneticisi o, Miteria.Ortak.ArkadasDurumuMesaji m,
            Miteria.Ortak.ArkadasDurum durum, string baslik)
        {
            bool ilk = true;
            foreach (var s in m.Satirlar)
            {
                if (s.Durum != durum) continue;
                if (ilk)
                {
                    var b = Arayuz.Yazi(baslik, "alan-baslik");
                    if (durum == Miteria.Ortak.ArkadasDurum.Gelen) b.style.color = new Color(1f, .85f, .4f);
                    liste.Add(b);
                    ilk = false;
                }
                liste.Add(Satir(o, s));
            }
        }

        /// <summary>
        /// One row, left to right: status mark, name with an optional clan tag, location text,
        /// state-specific buttons, and the ••• menu button last.
        /// </summary>
        private VisualElement Satir(OyunYoneticisi o, Miteria.Ortak.ArkadasSatiri a)
        {
            var r = Arayuz.Kutu("satir");
            r.style.paddingTop = 4f; r.style.paddingBottom = 4f; r.style.alignItems = Align.Center;
            // Incoming requests get a slightly stronger white overlay (0.06 vs 0.025 alpha).
            r.style.backgroundColor = new Color(1f, 1f, 1f, a.Durum == Miteria.Ortak.ArkadasDurum.Gelen ? 0.06f : 0.025f);
            r.style.marginBottom = 3f;
            bool arkadas = a.Durum == Miteria.Ortak.ArkadasDurum.Arkadas;
            // Friends show a filled circle when online and a hollow one when offline. Both request
            // states show an amber diamond.
            var nokta = Arayuz.Yazi(arkadas ? (a.Cevrimici ? "●" : "○") : "◆", "yazi-kucuk");
            nokta.style.color = !arkadas ? new Color(1f, .8f, .35f) :
                (a.Cevrimici ? new Color(.4f, 1f, .5f) : new Color(.5f, .55f, .6f));
            nokta.style.width = 26f; nokta.style.unityTextAlign = TextAnchor.MiddleCenter;
            r.Add(nokta);
            var ad = Arayuz.Yazi((string.IsNullOrEmpty(a.Klan) ? "" : "[" + a.Klan + "] ") + a.Ad, "yazi-orta");
            ad.style.width = 220f; ad.style.flexShrink = 0f;
            // Offline friends are greyed out. All other rows use the colour of their side.
            ad.style.color = arkadas && !a.Cevrimici ? new Color(.62f, .68f, .75f) : Renkler.Taraf(a.Taraf);
            r.Add(ad);
            string konum = "Sv " + a.Seviye + " · " + Miteria.Ortak.Taraflar.Ad(a.Taraf);
            // The map is looked up by HaritaNo, and "Yarık" is shown when no map is found. Offline
            // friends and outgoing requests get a suffix, while incoming requests get none.
            if (arkadas && a.Cevrimici) { var h = Miteria.Ortak.HaritaTanimi.Bul(a.HaritaNo); konum += " · " + (h != null ? h.Ad : "Yarık"); }
            else if (arkadas) konum += " · çevrimdışı";
            else if (a.Durum == Miteria.Ortak.ArkadasDurum.Giden) konum += " · yanıt bekleniyor";
            var k = Arayuz.Yazi(konum, "yazi-mini");
            k.style.color = new Color(.65f, .75f, .85f); k.style.flexGrow = 1f;
            // Uzun konum satırı taşırmasın.
            k.style.flexShrink = 1f; k.style.minWidth = 0f; k.style.overflow = Overflow.Hidden;
            k.style.textOverflow = TextOverflow.Ellipsis; k.style.whiteSpace = WhiteSpace.NoWrap;
            // The tooltip keeps the full text, because the ellipsis can cut it.
            k.tooltip = konum;
            r.Add(k);

            string kim = a.Ad;
            // Declared before assignment so the lambda can read the button's own worldBound at
            // click time.
            Button dahasi = null;
            dahasi = Dugme("•••", () =>
            {
                var alan = dahasi.worldBound;
                // The menu opens 4 px below the button with a 290 px left offset. For example,
                // xMax 1000 and yMax 400 give (710, 404).
                o.Arayuz.OyuncuMenusuAc(kim, new Vector2(alan.xMax - 290f, alan.yMax + 4f));
            }, 56f);
            dahasi.tooltip = "Engelle, şikâyet et";
            switch (a.Durum)
            {
                case Miteria.Ortak.ArkadasDurum.Gelen:
                    var kabul = Dugme("KABUL ET", () => o.ArkadasIslemi(Miteria.Ortak.ArkadasIslemTuru.Kabul, kim), 130f);
                    kabul.style.backgroundColor = new Color(.12f, .45f, .25f, .95f); kabul.style.color = Color.white;
                    r.Add(kabul);
                    r.Add(Dugme("REDDET", () => o.ArkadasIslemi(Miteria.Ortak.ArkadasIslemTuru.Reddet, kim), 110f));
                    break;
                case Miteria.Ortak.ArkadasDurum.Arkadas:
                    // Closes the window and prefills the chat with "/f name ".
                    var fis = Dugme("FISILDA", () => { o.ArkadasAcik = false; o.Arayuz.SohbeteOdaklan("/f " + kim + " "); }, 110f);
                    // Whisper is enabled only for online friends. Invite also requires the same
                    // side as BenimTaraf, and the tooltip explains when it does not apply.
                    fis.SetEnabled(a.Cevrimici); r.Add(fis);
                    var davet = Dugme("GRUBA DAVET", () => o.GrupIslemi(Miteria.Ortak.GrupIslemTuru.Davet, kim), 140f);
                    davet.SetEnabled(a.Cevrimici && a.Taraf == o.BenimTaraf);
                    davet.tooltip = a.Taraf == o.BenimTaraf ? "" : "Grup yalnız aynı taraftan pilotlarla kurulur";
                    r.Add(davet);
                    // Two-step removal: the first click arms the confirmation, and a second click
                    // within 4 s sends Sil. Pressing another friend's ÇIKAR moves the confirmation
                    // to that friend. Clearing _imza makes the next Guncelle redraw the label.
                    bool onayli = _silOnay == kim;
                    var sil = Dugme(onayli ? "EMİN MİSİN?" : "ÇIKAR", () =>
                    {
                        if (_silOnay == kim) { _silOnay = null; o.ArkadasIslemi(Miteria.Ortak.ArkadasIslemTuru.Sil, kim); }
                        else { _silOnay = kim; _silOnayZamani = Time.unscaledTime; }
                        _imza = null;
                    }, 120f);
                    if (onayli) { sil.style.backgroundColor = new Color(.55f, .12f, .1f, .95f); sil.style.color = Color.white; }
                    r.Add(sil);
                    break;
                case Miteria.Ortak.ArkadasDurum.Giden:
                    // Cancelling an outgoing request sends the same Sil operation as removing a
                    // friend.
                    r.Add(Dugme("İPTAL", () => o.ArkadasIslemi(Miteria.Ortak.ArkadasIslemTuru.Sil, kim), 110f));
                    break;
            }
            r.Add(dahasi);
            return r;
        }
    }

    /// <summary>Listenin satıra sığdığı kadarını gösterir; sığmayanı tek “+N …” satırı olarak sayar.</summary>
    public sealed class SatirKirpici
    {
        /// <summary>
        /// Tolerance in pixels: overflow must exceed it, and free space must exceed a row height by
        /// it.
        /// </summary>
        private const float Pay = 1f;
        private readonly VisualElement _liste;
        public readonly Label Fazla;
        /// <summary>
        /// The last measured row height plus its top margin. It is kept across calls when no row
        /// can be measured.
        /// </summary>
        private float _satirBoy;
        /// <summary>
        /// The number of rows allowed. It starts unlimited and moves by at most one per Uygula
        /// call.
        /// </summary>
        private int _sinir = int.MaxValue;
        public SatirKirpici(VisualElement liste, VisualElement fazlaninEbeveyni)
        {
            _liste = liste;
            // The "+N …" label lives in a separate parent and stays hidden until some rows are
            // hidden.
            Fazla = Arayuz.Yazi("", "yazi-mini", "sag"); Fazla.AddToClassList("ceviri-yok"); // "+N" sayı biçimidir
            Fazla.style.flexShrink = 0f; Fazla.style.marginTop = 3f; Fazla.style.display = DisplayStyle.None;
            Fazla.style.color = new Color(.6f, .72f, .85f);
            fazlaninEbeveyni.Add(Fazla);
        }

        /// <param name="tasma">Satır alanından taşma (px).</param>
        /// <param name="bosluk">Satır alanındaki boş (px).</param>
        public void Uygula(float tasma, float bosluk)
        {
            int toplam = _liste.childCount;
            int gosterilen = Mathf.Min(_sinir, toplam);
            // Satır yüksekliği, gösterilen son satırdan ölçülür.
            if (gosterilen > 0 && _liste[gosterilen - 1].layout.height > 0f)
            {
                var son = _liste[gosterilen - 1];
                if (!float.IsNaN(son.layout.height)) _satirBoy = son.layout.height + son.resolvedStyle.marginTop;
            }
            // Taşıyorsa bir satır eksilt.
            if (!float.IsNaN(tasma) && tasma > Pay && gosterilen > 0)
            {
                _sinir = gosterilen - 1;
            }
            else if (gosterilen < toplam && _satirBoy > 0f && !float.IsNaN(bosluk))
            {
                // Yalnız bir satır gizliyse onu açınca "+N" da kalkar; onun yeri de boşluğa sayılır.
                float fazlaYeri = (toplam - gosterilen) == 1 && Fazla.layout.height > 0f
                    ? Fazla.layout.height + Fazla.resolvedStyle.marginTop : 0f;
                if (bosluk + fazlaYeri >= _satirBoy + Pay) _sinir = gosterilen + 1;
            }
            gosterilen = Mathf.Min(_sinir, toplam);
            // Display is written only when it differs, so repeated calls leave unchanged children
            // alone.
            for (int i = 0; i < toplam; i++)
            {
                var d = i < gosterilen ? DisplayStyle.Flex : DisplayStyle.None;
                if (_liste[i].style.display != d) _liste[i].style.display = d;
            }
            int eksik = toplam - gosterilen;
            var fd = eksik > 0 ? DisplayStyle.Flex : DisplayStyle.None;
            if (Fazla.style.display != fd) Fazla.style.display = fd;
            if (eksik > 0)
            {
                var m = "+" + eksik + " …";
                if (Fazla.text != m) Fazla.text = m;
            }
        }
    }

    /// <summary>Google/Apple ile giriş/kayıt ortak dügmesi.</summary>
    public static class SosyalDugmeler
    {
        /// <summary>
        /// Apple gets a black button with a white logo and text. Any other provider gets the white
        /// Google style with a grey border.
        /// </summary>
        public static Button Yap(Miteria.Ortak.SosyalSaglayici s, System.Action eylem, float yukseklik = 52f)
        {
            var b = new Button(eylem) { text = "" };
            b.AddToClassList("sosyal-dugme");
            bool apple = s == Miteria.Ortak.SosyalSaglayici.Apple;
            var zemin = apple ? Color.black : Color.white;
            var kenarlik = apple ? Color.black : (Color)new Color32(0x74, 0x77, 0x75, 0xff);
            b.style.backgroundColor = zemin;
            b.style.borderTopColor = b.style.borderLeftColor = b.style.borderRightColor = b.style.borderBottomColor = kenarlik;
            b.style.borderTopWidth = b.style.borderLeftWidth = b.style.borderRightWidth = b.style.borderBottomWidth = 1f;
            b.style.borderTopLeftRadius = b.style.borderTopRightRadius = b.style.borderBottomLeftRadius = b.style.borderBottomRightRadius = 6f;
            b.style.height = yukseklik; b.style.marginTop = 6f; b.style.marginBottom = 6f;
            b.style.marginLeft = b.style.marginRight = 0f;
            b.style.paddingLeft = b.style.paddingRight = 14f;
            b.style.flexDirection = FlexDirection.Row; b.style.alignItems = Align.Center; b.style.justifyContent = Justify.Center;

            VisualElement logo = apple ? (VisualElement)new AppleSimgesi(Color.white) : new GoogleSimgesi();
            // Logo and font scale with the height. At 52 px, the logo is round(21.84) = 22 and the
            // font is round(18.72) = 19.
            float li = Mathf.Round(yukseklik * 0.42f);
            logo.style.width = li; logo.style.height = li; logo.style.marginRight = 12f;
            logo.style.flexShrink = 0f;
            b.Add(logo);

            // The label ignores picking, so clicks fall through to the button.
            var yazi = new Label(apple ? "Apple ile Devam Et" : "Google ile devam et") { pickingMode = PickingMode.Ignore };
            yazi.style.color = apple ? Color.white : (Color)new Color32(0x1f, 0x1f, 0x1f, 0xff);
            yazi.style.fontSize = Mathf.Round(yukseklik * 0.36f);
            yazi.style.unityFontStyleAndWeight = FontStyle.Bold;
            yazi.style.unityTextAlign = TextAnchor.MiddleCenter;
            yazi.style.marginLeft = 0f; yazi.style.paddingLeft = 0f;
            b.Add(yazi);
            return b;
        }

        /// <summary>
        /// Disables the button and dims it to 0.55 opacity, restoring full opacity when enabled
        /// again.
        /// </summary>
        public static void Etkin(Button b, bool etkin)
        {
            b.SetEnabled(etkin);
            b.style.opacity = etkin ? 1f : 0.55f;
        }
    }
}
