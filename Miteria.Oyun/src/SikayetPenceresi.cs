/*
 * Provides a report window that is built once, hidden, and then driven by Guncelle from the
 * manager's SikayetAcik, SikayetHedef and SikayetIletisi. The window is visible only while
 * SikayetAcik is set on the game screen. Guncelle keys the shown report by target and message.
 * Whenever that key changes, it resets the reason, description, counter and error and refills the
 * target and message labels. Gonder refuses to send without a valid reason. Otherwise it passes
 * the manager's target and message to SikayetEt and clears SikayetAcik.
 */
using System.Collections.Generic;
using Miteria.Ortak;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>Şikâyet penceresi: neden seçimi, isteğe bağlı açıklama kutusu
    /// ve varsa şikâyet edilen sohbet iletisinin gösterimi.</summary>
    public sealed class SikayetPenceresi
    {
        private readonly VisualElement _kok;
        private readonly Label _hedef, _ileti, _sayac, _hata;
        private readonly TextField _aciklama;
        private readonly Dictionary<SikayetNedeni, Button> _nedenler = new Dictionary<SikayetNedeni, Button>();
        /// <summary>
        /// Selected reason; it is reset to SikayetNedeni.Yok, which no reason button represents,
        /// whenever the form is reset.
        /// </summary>
        private SikayetNedeni _neden;
        /// <summary>
        /// Key of the report currently filled in; it is set to null while closed, so every reopen
        /// resets the form.
        /// </summary>
        private string _imza;

        /// <summary>
        /// Order of the reason buttons in the wrapping row.
        /// </summary>
        private static readonly SikayetNedeni[] Nedenler = {
            SikayetNedeni.UygunsuzAd, SikayetNedeni.Hile, SikayetNedeni.Kufur,
            SikayetNedeni.Spam, SikayetNedeni.Diger,
        };

        public SikayetPenceresi(VisualElement ust)
        {
            // The window's close control only clears SikayetAcik; the next Guncelle does the
            // hiding.
            _kok = Pencere.Kur(ust, "ŞİKÂYET ET", 780, () => OyunYoneticisi.O.SikayetAcik = false, out var icerik);

            var hedefSatiri = Arayuz.Kutu("satir");
            hedefSatiri.style.alignItems = Align.Center;
            hedefSatiri.Add(Arayuz.Yazi("Pilot:", "yazi-kucuk"));
            _hedef = Arayuz.Yazi("", "yazi-orta");
            _hedef.AddToClassList("ceviri-yok");
            _hedef.style.marginLeft = 8;
            Arayuz.Baslik(_hedef);
            hedefSatiri.Add(_hedef);
            icerik.Add(hedefSatiri);

            _ileti = Arayuz.Yazi("", "yazi-kucuk");
            _ileti.AddToClassList("ceviri-yok");
            _ileti.style.whiteSpace = WhiteSpace.Normal;
            _ileti.style.marginTop = 6;
            _ileti.style.paddingLeft = 10;
            _ileti.style.paddingTop = 6;
            _ileti.style.paddingBottom = 6;
            _ileti.style.borderLeftWidth = 3;
            _ileti.style.borderLeftColor = new Color(1f, 0.55f, 0.45f);
            _ileti.style.backgroundColor = new Color(1, 1, 1, 0.04f);
            icerik.Add(_ileti);

            icerik.Add(Arayuz.Yazi("NEDEN", "alan-baslik"));
            var nedenSatiri = Arayuz.Kutu("satir");
            nedenSatiri.style.flexWrap = Wrap.Wrap;
            foreach (var n in Nedenler)
            {
                var ned = n;
                var d = new Button(() =>
                {
                    // Picking a reason clears any earlier missing-reason error and repaints all
                    // buttons to highlight the choice.
                    _neden = ned; _hata.text = ""; Boya();
                }) { text = Metin.Buyuk(Sosyal.SikayetNedenAdi(n)) };
                d.AddToClassList("dugme-ikincil");
                d.style.height = 42; d.style.fontSize = 16;
                d.style.marginRight = 6; d.style.marginBottom = 6;
                d.style.paddingLeft = 14; d.style.paddingRight = 14;
                _nedenler[n] = d;
                nedenSatiri.Add(d);
            }
            icerik.Add(nedenSatiri);

            var aciklamaBasligi = Arayuz.Kutu("satir");
            aciklamaBasligi.style.alignItems = Align.Center;
            aciklamaBasligi.Add(Arayuz.Yazi("AÇIKLAMA (isteğe bağlı)", "alan-baslik"));
            aciklamaBasligi.Add(Arayuz.Kutu("bosluk"));
            _sayac = Arayuz.Yazi("", "yazi-mini");
            aciklamaBasligi.Add(_sayac);
            icerik.Add(aciklamaBasligi);

            // maxLength caps input at Sosyal.SikayetAciklamaEnUzun, the same limit the counter
            // displays.
            _aciklama = new TextField { maxLength = Sosyal.SikayetAciklamaEnUzun, multiline = true };
            _aciklama.AddToClassList("alan");
            _aciklama.AddToClassList("ceviri-yok");
            _aciklama.style.height = 110;
            _aciklama.style.fontSize = 18;
            _aciklama.style.whiteSpace = WhiteSpace.Normal;
            // Every user edit refreshes the character counter.
            _aciklama.RegisterValueChangedCallback(_ => SayacYaz());
            icerik.Add(_aciklama);

            var not = Arayuz.Yazi(
                "Şikâyetin moderatörlere gider; pilotun son sohbet iletileri kanıt olarak eklenir. "
                + "Kimin şikâyet ettiği karşı tarafa söylenmez. Asılsız şikâyetler yaptırım getirebilir.",
                "yazi-mini");
            not.style.whiteSpace = WhiteSpace.Normal;
            not.style.marginTop = 8;
            icerik.Add(not);

            _hata = Arayuz.Yazi("", "yazi-kucuk");
            _hata.style.color = new Color(1f, 0.60f, 0.45f);
            _hata.style.marginTop = 6;
            icerik.Add(_hata);

            var satir = Arayuz.Kutu("satir");
            satir.style.marginTop = 10;
            var gonder = new Button(Gonder) { text = "ŞİKÂYETİ GÖNDER" };
            gonder.AddToClassList("dugme-ana");
            gonder.style.flexGrow = 1;
            var vazgec = new Button(() => OyunYoneticisi.O.SikayetAcik = false) { text = "VAZGEÇ" };
            vazgec.AddToClassList("dugme-ikincil");
            vazgec.style.width = 200; vazgec.style.height = 50; vazgec.style.marginLeft = 8;
            satir.Add(gonder); satir.Add(vazgec);
            icerik.Add(satir);

            _kok.style.display = DisplayStyle.None;
        }

        private void SayacYaz()
        {
            // Treats a null value as empty, so 12 typed characters show as 12, a slash, and the
            // limit.
            _sayac.text = (_aciklama.value ?? "").Length + " / " + Sosyal.SikayetAciklamaEnUzun;
        }

        private void Boya()
        {
            foreach (var kv in _nedenler)
            {
                bool secili = kv.Key == _neden;
                // Only the button whose reason equals _neden gets the red fill and white text;
                // after a reset to Yok, every button shows the faint unselected look.
                kv.Value.style.backgroundColor = secili ? new Color(0.55f, 0.18f, 0.12f, 0.95f) : new Color(1, 1, 1, 0.05f);
                kv.Value.style.color = secili ? Color.white : new Color(0.75f, 0.82f, 0.90f);
            }
        }

        private void Gonder()
        {
            var o = OyunYoneticisi.O;
            // Without a reason accepted by Sosyal.SikayetNedeniGecerli, the error line asks for
            // one, nothing is sent and the window stays open.
            if (!Sosyal.SikayetNedeniGecerli(_neden)) { _hata.text = "Bir neden seç."; return; }
            // Target and message are read from the manager, the same values Guncelle used to fill
            // the labels.
            o.SikayetEt(o.SikayetHedef, _neden, _aciklama.value, o.SikayetIletisi);
            // Only the flag is cleared here; the next Guncelle hides the window and drops the key.
            o.SikayetAcik = false;
        }

        public void Guncelle(OyunYoneticisi o)
        {
            bool acik = o.SikayetAcik && o.Ekran == Ekran.Oyunda;
            _kok.style.display = acik ? DisplayStyle.Flex : DisplayStyle.None;
            // Clearing _imza while closed makes the next open count as a new report.
            if (!acik) { _imza = null; return; }

            var ileti = o.SikayetIletisi;
            // Target Pilot7 with a message timed 12345 saying selam gives "Pilot7|12345selam", and
            // no message gives "Pilot7|"; any change while open resets the form.
            string imza = o.SikayetHedef + "|" + (ileti != null ? ileti.ZamanMs + ileti.Metin : "");
            if (imza == _imza) return;
            _imza = imza;
            _neden = SikayetNedeni.Yok;
            _hata.text = "";
            // SetValueWithoutNotify skips the value-changed callback, so the counter is refreshed
            // by hand right after.
            _aciklama.SetValueWithoutNotify("");
            SayacYaz();
            Boya();
            _hedef.text = o.SikayetHedef ?? "";

            // The quoted block appears only for reports about a specific chat message, prefixed
            // with its translated channel name and the sender.
            _ileti.style.display = ileti != null ? DisplayStyle.Flex : DisplayStyle.None;
            if (ileti != null)
                _ileti.text = "[" + Dil.Cevir(Sosyal.KanalAdi(ileti.Kanal)) + "] " + ileti.Gonderen + ": " + ileti.Metin;
        }
    }
}
