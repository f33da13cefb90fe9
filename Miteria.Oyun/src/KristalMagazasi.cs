/*
 * Builds and refreshes a UI Toolkit shop window with three parts: a tab bar, a product list with a
 * detail pane for the active tab, and a fixed column with crystal packages and a coupon field. The
 * constructor builds the window once and subscribes to game-manager and KristalSatis events, which
 * set the dirty flags `_kirli` and `_paketKirli` or show result messages. Guncelle is called with
 * the game manager. It applies pending tab requests, shows or hides the window and ship preview,
 * updates balances, and redraws only while a dirty flag is set. Clicks change `_secili` or `_onay`
 * and mark the view dirty, so what they change appears on the next Guncelle. A purchase takes two
 * presses: the first stores the product as pending confirmation (it lapses after 6 s), and ONAYLA
 * sends the product's hangar action. Coupon and purchase results are matched to their request by
 * how soon they arrive after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Mağaza — vitrin (gemi, donanım, mühimmat), kristal paketleri, web siparişi ve kupon.</summary>
    public sealed class KristalMagazasi
    {
        /// <summary>Mağaza sekmeleri. İmha kristalle, Bomba krediyle alınan mühimmatı gösterir.</summary>
        public enum Sekme
        {
            /// <summary>
            /// Declaration order fixes the numbers 0–4. The "-pencere magaza:N" argument, the
            /// numeric names in SekmeAdi and the (int) cast passed to Canlandirma.Sekme all rely on
            /// those numbers, so reordering changes which tab each number opens.
            /// </summary>
            Gemi,
            Donanim,
            Muhimmat,
            Imha,
            Bomba,
        }

        /// <summary>Mağaza bir sonraki açılışta bu sekmede açılır (hangar ve açılır menü bağlantıları).</summary>
        public static Sekme AcilacakSekme;

        /// <summary>Adla sekme isteği ("magaza-donanim"); okununca silinir.</summary>
        public static string AcilacakSekmeAdi;

        /// <summary>Ekran denemesi: seçili ürünün satın alma onayı açık çizilir.</summary>
        public static bool DenemeOnay;

        /// <summary>
        /// Accent colour shared by the window frame, the tab highlight, the section headings, the
        /// package cards and the fallback item colour.
        /// </summary>
        private static readonly Color Vurgu = Gorsel.Kristal;
        /// <summary>
        /// Fixed colours for rift-key and escort products, which Gorunum uses because those
        /// sections have no definition to take a colour from.
        /// </summary>
        private static readonly Color AnahtarRengi = new Color(1f, 0.5f, 0.74f);
        private static readonly Color EslikciRengi = new Color(0.6f, 0.8f, 1f);

        private readonly CanliPencere _pencere;
        private readonly GemiOnizleme _onizleme;
        private readonly Label _kristal;
        private readonly Label _kredi;
        /// <summary>
        /// Filled by Sekmeyi. Every visible Guncelle repaints each button from this map,
        /// highlighting only the one that matches `_sekme`.
        /// </summary>
        private readonly Dictionary<Sekme, Button> _sekmeler = new Dictionary<Sekme, Button>();
        /// <summary>
        /// Holds both the list and the detail pane, so one container can be handed to
        /// Canlandirma.Sekme together with the tab number.
        /// </summary>
        private readonly VisualElement _icerik;
        private readonly ScrollView _liste;
        private readonly VisualElement _ayrinti;
        private readonly VisualElement _paketler;
        private readonly Label _satisYazi;
        private readonly Label _siparisYazi;
        private readonly Label _kuponYazi;
        private readonly TextField _kupon;
        /// <summary>
        /// Starts as Gemi because that is the enum's zero value.
        /// </summary>
        private Sekme _sekme;
        /// <summary>
        /// Kimlik of the selected product, such as "gemi:" plus the class number. When null, or
        /// when it is not in the current tab, Ciz picks a fallback.
        /// </summary>
        private string _secili;
        /// <summary>
        /// Ship class of the selection, or 0 when the selection is not a ship. A non-zero value
        /// keeps the large 3D preview running.
        /// </summary>
        private ushort _seciliGemi;
        /// <summary>
        /// Kimlik of the product whose confirmation box is open, and the unscaled time it was
        /// opened, which Guncelle checks against a 6 s limit.
        /// </summary>
        private string _onay;
        private float _onayZamani;
        /// <summary>
        /// Starts true so the first Guncelle that finds a loaded hangar draws the catalogue. It is
        /// cleared just before Ciz runs, so marks made during drawing survive to the next call.
        /// </summary>
        private bool _kirli = true;
        private bool _paketKirli = true;
        /// <summary>
        /// Value of MagazaAcik at the previous Guncelle. False here while the shop is now open
        /// means this call is the opening one.
        /// </summary>
        private bool _acikti;
        /// <summary>
        /// Set by SekmeAdi and GemiSec so that the next opening call does not replace their tab
        /// with AcilacakSekme. It is cleared on every call while the shop is open.
        /// </summary>
        private bool _sekmeVerildi;
        /// <summary>
        /// Ensures the loading placeholder is built only once per wait, rather than rebuilt on
        /// every call while Hangar is null.
        /// </summary>
        private bool _bekliyor;
        /// <summary>
        /// The −1 sentinels force a redraw on the first visible call, because credits fall back to
        /// 0 and level to 1. Neither can equal −1.
        /// </summary>
        private long _sonKredi = -1;
        private int _sonSeviye = -1;
        private ushort _sonGemi;
        /// <summary>
        /// Compared by reference, so only a new order object rewrites the web-order label.
        /// </summary>
        private SiparisYanitiMesaji _sonSiparis;
        /// <summary>
        /// −99 keeps both time windows shut at start: with unscaledTime at 0, 0 − (−99) = 99 is
        /// above both the 10 s and the 4 s limits.
        /// </summary>
        private float _kuponZamani = -99;
        private float _islemZamani = -99;
        /// <summary>
        /// Screen point of the ONAYLA button and the product colour, kept until a success result
        /// triggers the celebration burst there.
        /// </summary>
        private Vector2 _islemNoktasi;
        private Color _islemRengi;

        /// <summary>
        /// Needs OyunYoneticisi.O to be set when this runs, because the event subscriptions below
        /// dereference it without a null check.
        /// </summary>
        public KristalMagazasi(Arayuz a, GemiOnizleme onizleme)
        {
            _onizleme = onizleme;
            // The close callback only clears MagazaAcik. The window itself is hidden by the next
            // Guncelle through `_pencere.Goster`.
            _pencere = new CanliPencere(a.EkranKatmani, "MAĞAZA", SimgeTuru.Kristal, Vurgu, () => OyunYoneticisi.O.MagazaAcik = false);
            _pencere.Panel.style.backgroundColor = new Color(0.025f, 0.04f, 0.095f);
            // Bakiye returns just the number label, and Guncelle writes the hangar crystals and
            // player credits into it.
            _kristal = Bakiye(_pencere.Ust, SimgeTuru.Kristal, Gorsel.Kristal, Gorsel.KristalAcik, Magaza.Birim);
            _kredi = Bakiye(_pencere.Ust, SimgeTuru.Kredi, Gorsel.Altin, Gorsel.AltinAcik, "Kredi");
            _pencere.KapatiEkle();

            // flexShrink 0 keeps the tab band at full height when the body below claims the
            // remaining space.
            var bantlar = Arayuz.Kutu("satir");
            bantlar.style.marginTop = 6;
            bantlar.style.marginBottom = 10;
            bantlar.style.flexShrink = 0;
            Sekmeyi(bantlar, Sekme.Gemi, SimgeTuru.Gemi, "GEMİLER");
            Sekmeyi(bantlar, Sekme.Donanim, SimgeTuru.Donanim, "DONANIM");
            Sekmeyi(bantlar, Sekme.Muhimmat, SimgeTuru.Muhimmat, "MÜHİMMAT");
            Sekmeyi(bantlar, Sekme.Imha, SimgeTuru.Yildiz8, "PREMIUM MÜHİMMAT");
            Sekmeyi(bantlar, Sekme.Bomba, SimgeTuru.Kredi, "KREDİLİ MÜHİMMAT");
            _pencere.Govde.Add(bantlar);

            var govde = Arayuz.Kutu("satir");
            govde.style.alignItems = Align.Stretch;
            govde.style.flexGrow = 1;
            govde.style.flexShrink = 1;
            // minHeight 0 lets this flex row shrink below its content height, so the scroll views
            // inside scroll instead of pushing the window taller.
            govde.style.minHeight = 0;
            _pencere.Govde.Add(govde);

            // List and detail change with the tab; the crystal column beside them stays put.
            _icerik = Arayuz.Kutu("satir");
            _icerik.style.alignItems = Align.Stretch;
            _icerik.style.flexGrow = 1;
            _icerik.style.flexShrink = 1;
            _icerik.style.minWidth = 0;
            govde.Add(_icerik);
            _liste = Gorsel.Kaydir();
            // The list keeps a fixed 40% of the content row. The detail pane below uses flexBasis
            // 0 and flexGrow 1 to take exactly what is left.
            _liste.style.width = new Length(40f, LengthUnit.Percent);
            _liste.style.flexShrink = 0;
            _icerik.Add(_liste);
            _ayrinti = Arayuz.Kutu();
            _ayrinti.style.flexGrow = 1;
            _ayrinti.style.flexBasis = 0;
            _ayrinti.style.minWidth = 0;
            _ayrinti.style.marginLeft = 10;
            _icerik.Add(_ayrinti);

            // The package-and-coupon column sits outside `_icerik`, so tab changes and Ciz never
            // clear it.
            var kristal = Gorsel.Kaydir();
            kristal.style.width = new Length(26f, LengthUnit.Percent);
            kristal.style.flexShrink = 0;
            kristal.style.marginLeft = 10;
            govde.Add(kristal);
            kristal.Add(Gorsel.BolumBasligi("KRİSTAL PAKETLERİ", Vurgu));
            _paketler = Arayuz.Kutu();
            kristal.Add(_paketler);
            // Status labels start hidden. Durum shows them only when it is given non-empty text.
            _satisYazi = Metin("", 17);
            _satisYazi.style.display = DisplayStyle.None;
            kristal.Add(_satisYazi);
            _siparisYazi = Metin("", 17);
            _siparisYazi.style.display = DisplayStyle.None;
            kristal.Add(_siparisYazi);

            var kuponBaslik = Gorsel.BolumBasligi("KUPON", Gorsel.Altin);
            kuponBaslik.style.marginTop = 12;
            kristal.Add(kuponBaslik);
            var kupon = Arayuz.Kutu("satir");
            // maxLength 32 limits what KuponGonder can send.
            _kupon = new TextField { maxLength = 32, name = "kupon" };
            _kupon.AddToClassList("alan");
            _kupon.style.flexGrow = 1;
            _kupon.style.flexShrink = 1;
            _kupon.style.height = 48;
            _kupon.style.fontSize = 18;
            kupon.Add(_kupon);
            var kullan = Gorsel.Dugme("KUPONU KULLAN", KuponGonder, Gorsel.Altin, true, 48, 17);
            kullan.name = "kupon-kullan";
            kullan.style.marginLeft = 8;
            kupon.Add(kullan);
            kristal.Add(kupon);
            _kuponYazi = Metin("", 17);
            _kuponYazi.style.display = DisplayStyle.None;
            kristal.Add(_kuponYazi);

            // "-pencere magaza:N" opens the shop on tab N once the game starts.
            var pencere = Komut.Deger("-pencere") ?? "";
            // "magaza:" is 7 characters, so Substring(7) is the tab number. Example: "magaza:3"
            // gives Imha, "magaza:9" fails IsDefined, and "magaza:x" fails TryParse, and both
            // failures leave AcilacakSekme unchanged.
            if (pencere.StartsWith("magaza:") && int.TryParse(pencere.Substring(7), out var no)
                && Enum.IsDefined(typeof(Sekme), no))
                AcilacakSekme = (Sekme)no;

            var o = OyunYoneticisi.O;
            // Hangar changes mark the view dirty even while the shop is closed, so ownership and
            // stock are current on reopening.
            o.HangarDegisti += () => _kirli = true;
            o.MuhimmatDegisti += () => { if (o.MagazaAcik) _kirli = true; };
            // Every result is dropped while the shop is closed, including coupon and purchase
            // results, so their time windows simply expire.
            o.IslemSonuclandi += s =>
            {
                if (!o.MagazaAcik) return;
                _pencere.Mesaj(s.Metin, s.Basarili);
                // A result within 10 s of sending a coupon is taken as the coupon's answer.
                if (Time.unscaledTime - _kuponZamani < 10f)
                {
                    // Closing the window at once stops a second result that arrives within the
                    // same 10 s from also being written as the coupon's answer.
                    _kuponZamani = -99;
                    Durum(_kuponYazi, s.Metin, s.Basarili);
                    // Only a successful coupon clears the field, so a rejected code stays for
                    // editing.
                    if (s.Basarili) _kupon.value = "";
                }
                // A success within 4 s of ONAYLA is taken as that purchase's result. It plays a
                // sound and bursts at the stored button point, and the window is then closed so
                // the burst happens once.
                if (s.Basarili && Time.unscaledTime - _islemZamani < 4f)
                {
                    _islemZamani = -99;
                    Ses.O?.Cal("bildirim", 0.3f, 1.6f);
                    Kutlama.Patlat(_pencere.Panel, _islemNoktasi, _islemRengi, Color.white);
                }
            };
            o.SiparisGeldi += s => { if (o.MagazaAcik) _pencere.Mesaj(s.Metin, s.Basarili); };
            // The package status label is always updated, even while closed. The window message is
            // shown only when the manager exists and the shop is open.
            KristalSatis.Sonuc += (m, ok) =>
            {
                Durum(_satisYazi, m, ok);
                if (OyunYoneticisi.O != null && OyunYoneticisi.O.MagazaAcik) _pencere.Mesaj(m, ok);
            };
            // Subscribing before Baslat means any Sonuc or Degisti raised from here on reaches
            // these handlers.
            KristalSatis.Degisti += () => _paketKirli = true;
            KristalSatis.Baslat();
        }

        /// <summary>Çizimi yeniler (ekran denemesi onayı açıp kapatınca).</summary>
        public void Yenile()
        {
            // Marks both the catalogue and the packages dirty. Nothing is drawn here; the next
            // Guncelle with the shop visible does the drawing.
            _kirli = true;
            _paketKirli = true;
        }

        /// <summary>Adıyla sekme açar: "magaza-gemi", "magaza-donanim", "magaza-muhimmat", "magaza-imha", "magaza-bomba" ya da sekme no.</summary>
        public void SekmeAdi(string ad)
        {
            // Null becomes "", and then the "magaza" prefix and any leading '-' or ':' are
            // removed. Example: "magaza-donanim" becomes "donanim", "magaza:2" becomes "2", and
            // plain "magaza" becomes "", which opens Gemi.
            ad = ad ?? "";
            if (ad.StartsWith("magaza")) ad = ad.Substring(6);
            ad = ad.TrimStart('-', ':');
            Sekme s;
            switch (ad)
            {
                case "":
                case "0":
                case "gemi": s = Sekme.Gemi; break;
                case "1":
                case "donanim":
                // Escorts and rift keys have no tab of their own: "eslikci" opens Donanim and
                // "anahtar" opens Muhimmat, where SekmedeMi lists them.
                case "eslikci": s = Sekme.Donanim; break;
                case "2":
                case "muhimmat":
                case "anahtar": s = Sekme.Muhimmat; break;
                case "3":
                case "imha": s = Sekme.Imha; break;
                case "4":
                case "bomba": s = Sekme.Bomba; break;
                // An unknown name returns before SekmeAc, leaving both the tab and `_sekmeVerildi`
                // untouched.
                default: return;
            }
            SekmeAc(s);
            _sekmeVerildi = true;
        }

        /// <summary>Gemiler sekmesinde verilen sınıfı seçer.</summary>
        public void GemiSec(ushort no)
        {
            // SekmeAc clears `_secili`, so it must run before the selection is set.
            if (_sekme != Sekme.Gemi) SekmeAc(Sekme.Gemi);
            // Ciz keeps this only if a catalogue product on the ship tab has the same Kimlik.
            // Otherwise it falls back to the first unowned product.
            _secili = "gemi:" + no;
            _sekmeVerildi = true;
            _kirli = true;
        }

        /// <summary>
        /// A tab change drops the selection and any open confirmation, so a confirmation never
        /// carries over to another tab's product.
        /// </summary>
        private void SekmeAc(Sekme s)
        {
            _sekme = s;
            _secili = null;
            _onay = null;
            _kirli = true;
        }

        /// <summary>
        /// Button names follow the form "sekme-gemi", "sekme-imha" and so on, from the lower-cased
        /// enum name. The button is also registered in `_sekmeler` for highlighting.
        /// </summary>
        private void Sekmeyi(VisualElement ust, Sekme s, SimgeTuru simge, string metin)
        {
            var d = Gorsel.Sekme(simge, metin, () => SekmeAc(s), 58, 19);
            d.name = "sekme-" + s.ToString().ToLowerInvariant();
            ust.Add(d);
            _sekmeler[s] = d;
        }

        /// <summary>
        /// Builds a rounded pill with an icon and an empty value label. It adds the pill to `ust`
        /// and returns only the label to be written later.
        /// </summary>
        private static Label Bakiye(VisualElement ust, SimgeTuru simge, Color renk, Color yazi, string ipucu)
        {
            var kutu = Arayuz.Kutu("satir");
            kutu.style.height = 48;
            kutu.style.marginLeft = 12;
            kutu.style.paddingLeft = 12;
            kutu.style.paddingRight = 16;
            kutu.style.backgroundColor = Gorsel.Koyu(renk, 0.14f, 0.92f);
            Gorsel.Kenar(kutu, Gorsel.Saydam(renk, 0.6f), 1);
            Gorsel.Kose(kutu, 24);
            kutu.tooltip = ipucu;
            kutu.Add(new Simge(simge, renk, 30));
            var l = Arayuz.Yazi("", "yazi-deger");
            l.style.fontSize = 26;
            l.style.marginLeft = 8;
            l.style.color = yazi;
            kutu.Add(l);
            ust.Add(kutu);
            return l;
        }

        /// <summary>
        /// Runs even while the shop is closed, because it must record `_acikti` and set the ship
        /// preview. Everything after the early return needs the window to be visible.
        /// </summary>
        public void Guncelle(OyunYoneticisi o)
        {
            if (o.MagazaAcik)
            {
                // The requested tab is applied on opening, unless a tab was just chosen by name,
                // and also when a caller sets it while the shop is already open.
                var iste = !_acikti ? !_sekmeVerildi : AcilacakSekme != Sekme.Gemi;
                // Trace: on the opening call, `iste` is true unless a name or ship request came
                // first. While already open, only a non-Gemi request applies, because Gemi doubles
                // as the reset value, so requesting Gemi while open changes nothing.
                if (iste && AcilacakSekme != _sekme) SekmeAc(AcilacakSekme);
                AcilacakSekme = Sekme.Gemi;
                _sekmeVerildi = false;
                // A name request is applied after the enum request, so it wins when both are
                // pending. It is cleared before use, so it runs once.
                if (AcilacakSekmeAdi != null)
                {
                    var ad = AcilacakSekmeAdi;
                    AcilacakSekmeAdi = null;
                    SekmeAdi(ad);
                }
            }
            _acikti = o.MagazaAcik;

            // The window is shown only on the in-game screen, even when MagazaAcik is set
            // elsewhere.
            var acik = o.MagazaAcik && o.Ekran == Ekran.Oyunda;
            _pencere.Goster(acik);
            // The large preview runs only while a ship is selected on the ship tab.
            var onizle = acik && _sekme == Sekme.Gemi && _seciliGemi != 0;
            if (onizle) _onizleme.Tut();
            // Outside the ship tab, or with nothing selected, the preview falls back to the active
            // ship with the preview flag off. The paint is 0 when there is no hangar.
            _onizleme.Goster(onizle ? _seciliGemi : o.AktifGemi, o.BenimTaraf, onizle, o.Hangar?.Boya ?? 0);
            if (!acik) return;

            if (o.Hangar != null) HangarEkrani.Yaz(_kristal, Arayuz.Sayi(o.Hangar.Kristal));
            if (o.Bilgi != null) HangarEkrani.Yaz(_kredi, Arayuz.Sayi(o.Bilgi.Kredi));
            foreach (var kvp in _sekmeler) Gorsel.SekmeBoya(kvp.Value, kvp.Key == _sekme, Vurgu);

            // Credits, level and the active ship feed the catalogue's prices and reasons.
            var kredi = o.Bilgi?.Kredi ?? 0;
            var seviye = o.Bilgi?.Seviye ?? 1;
            // Any change in credits, level or active ship rebuilds the catalogue, because these
            // inputs go to MagazaKatalogu.Olustur and change prices and block reasons.
            if (kredi != _sonKredi || seviye != _sonSeviye || o.AktifGemi != _sonGemi)
            {
                _sonKredi = kredi;
                _sonSeviye = seviye;
                _sonGemi = o.AktifGemi;
                _kirli = true;
            }
            // An unanswered confirmation lapses after 6 s.
            if (_onay != null && Time.unscaledTime - _onayZamani > 6f) { _onay = null; _kirli = true; }
            // A new order result updates the label. A result that becomes null leaves the last
            // text shown.
            if (o.SonSiparis != _sonSiparis)
            {
                _sonSiparis = o.SonSiparis;
                if (_sonSiparis != null) Durum(_siparisYazi, "Web siparişi: " + _sonSiparis.Metin, _sonSiparis.Basarili);
            }
            if (_paketKirli) { _paketKirli = false; PaketleriCiz(o); }

            Canlandirma.Sekme(_icerik, (int)_sekme);
            // Until the hangar arrives, the list and detail are replaced once by a loading
            // placeholder. `_kirli` is set so the real catalogue is drawn on the first call after
            // the hangar appears.
            if (o.Hangar == null)
            {
                if (!_bekliyor)
                {
                    _bekliyor = true;
                    _liste.Clear();
                    _ayrinti.Clear();
                    _ayrinti.Add(Durumlar.Yukleniyor("Mağaza yükleniyor…", 6));
                    _kirli = true;
                }
                return;
            }
            _bekliyor = false;
            if (_kirli) { _kirli = false; Ciz(o); }
        }

        /// <summary>
        /// Null text is shown as "" and hides the label. The colour is the success or danger colour
        /// blended 25% toward white.
        /// </summary>
        private static void Durum(Label l, string metin, bool basarili)
        {
            l.text = metin ?? "";
            l.style.color = Color.Lerp(basarili ? Gorsel.Olumlu : Gorsel.Tehlike, Color.white, 0.25f);
            l.style.display = string.IsNullOrEmpty(metin) ? DisplayStyle.None : DisplayStyle.Flex;
        }

        private static Label Metin(string metin, float boy = 18, Color? renk = null) => HangarEkrani.Metin(metin, boy, renk);

        private static Label Ad(string metin, float boy, Color renk) => HangarEkrani.Ad(metin, boy, renk);

        // ── Vitrin ──────────────────────────────────────────────────────────────

        private static bool MuhimmatMi(VitrinUrunu u) =>
            u.Bolum == VitrinBolumu.LazerMuhimmati || u.Bolum == VitrinBolumu.Roket || u.Bolum == VitrinBolumu.Mayin;

        /// <summary>
        /// Gemi: ships. Donanim: equipment and escorts. Muhimmat: all ammunition and rift keys.
        /// Imha / Bomba: the ammunition bought with crystals / with credits, as the ammo picker
        /// opens them.
        /// </summary>
        private static bool SekmedeMi(VitrinUrunu u, Sekme s)
        {
            // Tabs can overlap: a non-premium rocket appears on both Muhimmat and Bomba, and a
            // premium one on both Muhimmat and Imha. The default branch serves Bomba.
            switch (s)
            {
                case Sekme.Gemi: return u.Bolum == VitrinBolumu.Gemi;
                case Sekme.Donanim: return u.Bolum == VitrinBolumu.Donanim || u.Bolum == VitrinBolumu.Eslikci;
                case Sekme.Muhimmat: return MuhimmatMi(u) || u.Bolum == VitrinBolumu.Anahtar;
                case Sekme.Imha: return MuhimmatMi(u) && u.Premium;
                default: return MuhimmatMi(u) && !u.Premium;
            }
        }

        /// <summary>
        /// Selection order: the stored Kimlik if it is still in this tab, then the first unowned
        /// product, then the first product, then null. Example: on a ship tab where every ship is
        /// owned, the first ship is selected.
        /// </summary>
        private void Ciz(OyunYoneticisi o)
        {
            var katalog = MagazaKatalogu.Olustur(o.Hangar, o.AktifGemi, _sonSeviye, _sonKredi);
            var urunler = katalog.Where(u => SekmedeMi(u, _sekme)).ToList();
            var secili = urunler.FirstOrDefault(u => u.Kimlik == _secili)
                         ?? urunler.FirstOrDefault(u => !u.Sahip) ?? urunler.FirstOrDefault();
            _secili = secili?.Kimlik;
            // A is read as the ship class only for ship products. Every other section resets
            // `_seciliGemi` to 0, which stops the large preview.
            _seciliGemi = secili != null && secili.Bolum == VitrinBolumu.Gemi ? (ushort)secili.A : (ushort)0;

            _liste.Clear();
            // GroupBy keeps the order in which each (section, subsection) pair first appears in
            // the catalogue. Each group gets a heading followed by its rows.
            foreach (var grup in urunler.GroupBy(u => (u.Bolum, u.AltBolum)))
            {
                var baslik = Gorsel.BolumBasligi(Ortak.Metin.Buyuk(MagazaKatalogu.BolumAdi(grup.Key.Bolum)),
                    Vurgu, grup.Key.AltBolum);
                baslik.style.marginTop = 2;
                baslik.style.marginBottom = 4;
                _liste.Add(baslik);
                foreach (var u in grup) _liste.Add(Satir(o, u));
            }

            _ayrinti.Clear();
            // An empty tab shows an empty-state message, and no detail or purchase block is built.
            if (secili == null)
            {
                _ayrinti.Add(Durumlar.Bos(SimgeTuru.Kristal, Vurgu, "Bu bölümde ürün yok", null));
                return;
            }
            Ayrinti(o, secili);
        }

        /// <summary>Ürünün simgesi ve rengi: gemi sınıfı, eşya, mühimmat ya da anahtar tanımından.</summary>
        private static void Gorunum(VitrinUrunu u, byte taraf, out SimgeTuru simge, out Color renk,
            out int varyant, out int kademe)
        {
            // Variant and tier default to 0 and are set only by the branches that have them. Every
            // branch assigns both the icon and the colour.
            varyant = 0;
            kademe = 0;
            switch (u.Bolum)
            {
                case VitrinBolumu.Gemi:
                {
                    var g = GemiSinifi.Bul((int)u.A);
                    simge = SimgeTuru.Gemi;
                    // A premium ship with a non-zero glow value uses that glow's colour. Every
                    // other ship, and an unknown class, uses the player's side colour.
                    renk = g != null && g.Premium && g.Parlama != 0 ? GemiGorunumu.RgbRenk(g.Parlama) : Renkler.Taraf(taraf);
                    break;
                }
                case VitrinBolumu.Donanim:
                {
                    var t = EsyaTanimi.Bul((int)u.A);
                    simge = t != null ? Gorsel.EsyaSimgesi(t) : SimgeTuru.Donanim;
                    renk = t != null ? Gorsel.TurRengi(t.Tur) : Vurgu;
                    // An unknown item definition still gets the equipment icon and the accent
                    // colour, with tier 0.
                    kademe = t?.Kademe ?? 0;
                    break;
                }
                case VitrinBolumu.Eslikci:
                    simge = SimgeTuru.Eslikci;
                    renk = EslikciRengi;
                    break;
                case VitrinBolumu.Anahtar:
                    simge = SimgeTuru.Anahtar;
                    renk = AnahtarRengi;
                    // Credit keys carry the tier in A; crystal keys carry the product, whose Alt is the zero-based tier.
                    kademe = u.Islem == HangarIslemTuru.AnahtarUret ? (int)u.A : (Magaza.Urun((int)u.A)?.Alt ?? 0) + 1;
                    break;
                default:
                {
                    var m = MuhimmatTanimi.Bul((int)u.A);
                    simge = Gorsel.MuhimmatSimgesi(m != null ? m.Tur : MuhimmatTuru.Lazer);
                    renk = m != null ? Gorsel.MuhimmatRengi(m) : Vurgu;
                    // Laser ammo picks its variant from the definition's Gorsel value. Other ammo
                    // uses its number, and an unknown definition uses 0.
                    varyant = m == null ? 0 : m.Tur == MuhimmatTuru.Lazer ? m.Gorsel : m.No;
                    break;
                }
            }
        }

        /// <summary>
        /// Any crystal price above zero makes this a crystal product. Otherwise its price is shown
        /// in the credit colour and icon.
        /// </summary>
        private static Color FiyatRengi(VitrinUrunu u) => u.Kristal > 0 ? Gorsel.Kristal : Gorsel.Altin;

        private static SimgeTuru FiyatSimgesi(VitrinUrunu u) => u.Kristal > 0 ? SimgeTuru.Kristal : SimgeTuru.Kredi;

        /// <summary>
        /// The click handler captures `kimlik`, not `u`. It selects the product, closes any
        /// confirmation and marks the view dirty, and the row is drawn as selected when its Kimlik
        /// matches `_secili`.
        /// </summary>
        private VisualElement Satir(OyunYoneticisi o, VitrinUrunu u)
        {
            Gorunum(u, o.BenimTaraf, out var simge, out var renk, out var varyant, out var kademe);
            var kimlik = u.Kimlik;
            // Premium products have their card colour shifted 40% toward gold, both here and in
            // the detail panel.
            var kart = Gorsel.Kart(u.Premium ? Color.Lerp(renk, Gorsel.Altin, 0.4f) : renk, () =>
            {
                _secili = kimlik;
                _onay = null;
                _kirli = true;
                Ses.O?.Cal("tik", 0.4f, 1.2f);
            }, kimlik == _secili);
            kart.name = kimlik;
            kart.style.flexDirection = FlexDirection.Row;
            kart.style.alignItems = Align.Center;
            kart.style.marginBottom = 7;
            kart.style.marginRight = 6;
            kart.style.marginLeft = 2;
            kart.style.marginTop = 2;
            kart.style.paddingTop = kart.style.paddingBottom = 6;
            // Ship rows show a thumbnail from `_onizleme.Kucuk` for the player's side. Every other
            // product shows an icon square with its variant and tier.
            if (u.Bolum == VitrinBolumu.Gemi)
            {
                var sahne = Arayuz.Kutu("zsahne");
                sahne.style.width = 110;
                sahne.style.height = 75;
                sahne.style.flexShrink = 0;
                sahne.Add(Gorsel.Hale(renk, 120, u.Premium ? 0.5f : 0.3f));
                var resim = new Image
                {
                    image = _onizleme.Kucuk((ushort)u.A, o.BenimTaraf),
                    scaleMode = ScaleMode.ScaleToFit,
                    pickingMode = PickingMode.Ignore,
                };
                resim.style.position = Position.Absolute;
                resim.style.left = resim.style.right = resim.style.top = resim.style.bottom = 0;
                sahne.Add(resim);
                kart.Add(sahne);
            }
            else kart.Add(Gorsel.SimgeKaresi(simge, renk, 62, varyant, kademe));

            var govde = Arayuz.Kutu();
            govde.style.marginLeft = 10;
            govde.style.flexGrow = 1;
            govde.style.flexShrink = 1;
            govde.style.minWidth = 0;
            var ust = Arayuz.Kutu("satir");
            var ad = Ad(u.Ad, 21, Color.Lerp(renk, Color.white, 0.5f));
            ad.style.marginRight = 8;
            ad.style.flexShrink = 1;
            ust.Add(ad);
            if (u.Premium) ust.Add(new Simge(SimgeTuru.Yildiz8, Gorsel.Altin, 18));
            govde.Add(ust);
            var rozetler = Arayuz.Kutu("satir");
            rozetler.style.flexWrap = Wrap.Wrap;
            rozetler.style.marginTop = 2;
            rozetler.Add(Gorsel.Rozet(u.FiyatMetni(), FiyatRengi(u), simge: FiyatSimgesi(u), yazi: 14));
            // "SENDE" marks an owned product. Otherwise a positive stock shows the count held, so
            // consumables show quantity rather than ownership.
            if (u.Sahip) rozetler.Add(Gorsel.Rozet("SENDE", Gorsel.Olumlu, simge: SimgeTuru.Tik, yazi: 14));
            else if (u.Stok > 0) rozetler.Add(Gorsel.Rozet("Sende: " + Arayuz.Sayi(u.Stok), Gorsel.Olumlu, yazi: 14));
            govde.Add(rozetler);
            // A block reason is shown only for products not yet owned, and those cards are dimmed
            // to 0.8 opacity.
            if (u.Engel != null && !u.Sahip)
            {
                govde.Add(Metin(u.Engel, 15, Color.Lerp(Gorsel.Tehlike, Color.white, 0.3f)));
                kart.style.opacity = 0.8f;
            }
            kart.Add(govde);
            return kart;
        }

        /// <summary>
        /// Rebuilds the detail panel for one product: a scene, name, badges, description, effects,
        /// an optional fire-rate bar and the purchase block.
        /// </summary>
        private void Ayrinti(OyunYoneticisi o, VitrinUrunu u)
        {
            Gorunum(u, o.BenimTaraf, out var simge, out var renk, out var varyant, out var kademe);
            var panel = Gorsel.Kart(u.Premium ? Color.Lerp(renk, Gorsel.Altin, 0.4f) : renk);
            panel.style.flexGrow = 1;
            panel.style.flexShrink = 1;
            panel.style.minHeight = 0;
            _ayrinti.Add(panel);

            var sahne = Arayuz.Kutu("zsahne");
            GemiSinifi gemi = null;
            // `gemi` is set inside the condition. If the class is not found it stays null, and the
            // product falls through to the icon scene with no fire-rate bar.
            if (u.Bolum == VitrinBolumu.Gemi && (gemi = GemiSinifi.Bul((int)u.A)) != null)
            {
                var takim = Renkler.Taraf(o.BenimTaraf);
                sahne.style.flexGrow = 1;
                sahne.style.minHeight = 180;
                sahne.Add(Gorsel.Hale(renk, 560, u.Premium ? 0.42f : 0.28f));
                if (u.Premium) sahne.Add(Gorsel.Hale(Gorsel.Mor, 720, 0.18f));
                sahne.Add(SahneHalkasi(renk, 440, 0.55f));
                sahne.Add(SahneHalkasi(takim, 300, 0.30f));
                var resim = new Image
                {
                    image = _onizleme.Doku,
                    scaleMode = ScaleMode.ScaleToFit,
                    pickingMode = PickingMode.Ignore,
                };
                resim.style.position = Position.Absolute;
                resim.style.left = 0;
                resim.style.right = 0;
                // The −20 offsets let the image extend past the scene's top and bottom edges.
                resim.style.top = -20;
                resim.style.bottom = -20;
                sahne.Add(resim);
            }
            else
            {
                sahne.style.height = 170;
                sahne.style.flexShrink = 0;
                sahne.Add(Gorsel.Hale(renk, 300, 0.4f));
                sahne.Add(Gorsel.SimgeKaresi(simge, renk, 120, varyant, kademe));
                sahne.style.alignItems = Align.Center;
                sahne.style.justifyContent = Justify.Center;
            }
            panel.Add(sahne);

            var ust = Arayuz.Kutu("satir");
            ust.style.flexWrap = Wrap.Wrap;
            ust.style.flexShrink = 0;
            var ad = Ad(Ortak.Metin.Buyuk(u.Ad), 32, Color.Lerp(renk, Color.white, 0.45f));
            ad.style.letterSpacing = 3;
            ad.style.marginRight = 10;
            ust.Add(ad);
            if (u.Premium) ust.Add(Gorsel.Rozet("PREMIUM", Gorsel.Altin, yildizli: true, simge: SimgeTuru.Yildiz8));
            panel.Add(ust);

            var rozetler = Arayuz.Kutu("satir");
            rozetler.style.flexWrap = Wrap.Wrap;
            rozetler.style.flexShrink = 0;
            rozetler.style.marginTop = 4;
            rozetler.Add(Gorsel.Rozet(MagazaKatalogu.BolumAdi(u.Bolum) + " · " + u.AltBolum, renk, yazi: 15));
            // A level badge appears only for requirements above 1. It turns red with a lock when
            // the last known level is below the requirement.
            if (u.Seviye > 1)
            {
                var yetmez = _sonSeviye < u.Seviye;
                rozetler.Add(Gorsel.Rozet("Seviye " + u.Seviye + "+", yetmez ? Gorsel.Tehlike : Gorsel.Soluk,
                    simge: yetmez ? SimgeTuru.Kilit : SimgeTuru.Yok, yazi: 15));
            }
            if (u.Sahip) rozetler.Add(Gorsel.Rozet("SENDE", Gorsel.Olumlu, simge: SimgeTuru.Tik, yazi: 15));
            else if (u.Stok > 0) rozetler.Add(Gorsel.Rozet("Sende: " + Arayuz.Sayi(u.Stok), Gorsel.Olumlu, yazi: 15));
            if (u.PaketAdedi > 1) rozetler.Add(Gorsel.Rozet("Paket: " + Arayuz.Sayi(u.PaketAdedi) + " adet", Gorsel.Soluk, yazi: 15));
            panel.Add(rozetler);

            if (!string.IsNullOrEmpty(u.Aciklama))
            {
                var aciklama = Metin(u.Aciklama, 18);
                aciklama.style.marginTop = 6;
                aciklama.style.flexShrink = 0;
                panel.Add(aciklama);
            }
            var etkiler = HangarEkrani.EtkiListesi(u.Etkiler);
            etkiler.style.marginTop = 8;
            etkiler.style.flexShrink = 0;
            panel.Add(etkiler);
            // Only ships whose class was found get the fire-rate bar, scaled by AtisHiziOrani.
            if (gemi != null)
                panel.Add(Gorsel.DegerCubugu("Atış hızı", AtisHiziMetni(gemi), AtisHiziOrani(gemi),
                    new Color(1f, 0.72f, 0.4f), SimgeTuru.Sure, null, 0, -1, 17));
            panel.Add(Arayuz.Kutu("bosluk"));
            panel.Add(SatinAlma(o, u, renk));
        }

        /// <summary>
        /// Fiyat ve SATIN AL; alınamıyorsa düğme kataloğun nedenini yazar ve kapalıdır.
        /// İlk basış onay sorar, ONAYLA ürünün hangar işlemini gönderir.
        /// </summary>
        private VisualElement SatinAlma(OyunYoneticisi o, VitrinUrunu u, Color renk)
        {
            // Builds the price row and then either the buy button or the confirmation box,
            // depending on whether this product is pending confirmation.
            var kutu = Arayuz.Kutu();
            kutu.style.flexShrink = 0;
            kutu.style.marginTop = 8;
            var satir = Arayuz.Kutu("satir");
            var fiyat = Ad(u.FiyatMetni(), 26, Color.Lerp(FiyatRengi(u), Color.white, 0.35f));
            satir.Add(new Simge(FiyatSimgesi(u), FiyatRengi(u), 30));
            fiyat.style.marginLeft = 8;
            fiyat.style.flexShrink = 1;
            satir.Add(fiyat);
            satir.Add(Arayuz.Kutu("bosluk"));
            kutu.Add(satir);

            // DenemeOnay forces the confirmation box onto every product drawn, whatever `_onay`
            // holds.
            var onayda = DenemeOnay || _onay == u.Kimlik;
            if (!onayda)
            {
                var kimlik = u.Kimlik;
                // When blocked, the button shows the block reason instead of "SATIN AL", repeats
                // it as a tooltip and is disabled.
                var al = Gorsel.Dugme(u.Engel ?? "SATIN AL", () =>
                {
                    // The first press sends nothing. It records the product and time, and the
                    // redraw then shows the confirmation box.
                    _onay = kimlik;
                    _onayZamani = Time.unscaledTime;
                    _kirli = true;
                }, renk, true, 56, 21);
                al.name = "satin-al";
                al.style.marginTop = 8;
                if (u.Engel != null) al.tooltip = u.Engel;
                al.SetEnabled(u.Engel == null);
                kutu.Add(al);
                return kutu;
            }

            var onay = Gorsel.Kart(Gorsel.Altin, null, true);
            onay.style.marginTop = 8;
            onay.Add(Metin(u.Ad + " · " + u.FiyatMetni() + " — satın alınsın mı?", 19, Color.white));
            var dugmeler = Arayuz.Kutu("satir");
            dugmeler.style.marginTop = 8;
            // The action, A and C are copied into locals, so the button sends the values from when
            // it was drawn.
            var islem = u.Islem;
            var a = u.A;
            var c = u.C;
            // `evet` is declared before the assignment so the lambda can read the button's own
            // worldBound for the celebration point.
            Button evet = null;
            evet = Gorsel.Dugme("ONAYLA", () =>
            {
                _islemNoktasi = evet.worldBound.center;
                _islemRengi = renk;
                _islemZamani = Time.unscaledTime;
                _onay = null;
                _kirli = true;
                // Clearing `_onay` first means the redraw shows the plain buy button again while
                // the hangar action, with 0 as its third argument, goes out.
                o.HangarIslemi(islem, a, 0, c);
            }, Gorsel.Olumlu, true, 52, 20);
            evet.name = "satin-al-onay";
            evet.style.flexGrow = 1;
            // The confirm button stays disabled for blocked products. This matters when DenemeOnay
            // opens the box for them.
            evet.SetEnabled(u.Engel == null);
            dugmeler.Add(evet);
            var hayir = Gorsel.Dugme("VAZGEÇ", () => { _onay = null; _kirli = true; }, Gorsel.Soluk, false, 52, 18);
            hayir.name = "satin-al-vazgec";
            hayir.style.flexGrow = 1;
            hayir.style.marginLeft = 8;
            dugmeler.Add(hayir);
            onay.Add(dugmeler);
            kutu.Add(onay);
            return kutu;
        }

        // ── Kristal ve kupon ────────────────────────────────────────────────────

        /// <summary>
        /// Crystal packages with their prices. The price button goes through KristalSatis, whose
        /// answer comes back on its Sonuc event; the web button asks the server for an order.
        /// </summary>
        private void PaketleriCiz(OyunYoneticisi o)
        {
            // Rebuilds every package card from Magaza.Paketler. It runs only when `_paketKirli`
            // was set, which happens at start, on Yenile and on KristalSatis.Degisti.
            _paketler.Clear();
            foreach (var p in Magaza.Paketler)
            {
                // The closures below capture `paket`, so each card's buttons act on their own
                // package.
                var paket = p;
                var kart = Gorsel.Kart(Vurgu);
                kart.name = "paket-" + p.No;
                kart.style.marginBottom = 8;
                kart.style.marginRight = 6;
                var ust = Arayuz.Kutu("satir");
                ust.style.flexWrap = Wrap.Wrap;
                ust.Add(new Simge(SimgeTuru.Kristal, Vurgu, 30));
                var ad = Ad(Arayuz.Sayi(p.Kristal) + " " + Magaza.Birim, 22, Gorsel.KristalAcik);
                ad.style.marginLeft = 6;
                ad.style.marginRight = 6;
                ust.Add(ad);
                if (p.Bonus > 0) ust.Add(Gorsel.Rozet("+" + Arayuz.Sayi(p.Bonus) + " bonus", Gorsel.Olumlu, yazi: 14));
                if (!string.IsNullOrEmpty(p.Etiket)) ust.Add(Gorsel.Rozet(p.Etiket, Gorsel.Altin, true, yazi: 14));
                kart.Add(ust);
                var alt = Arayuz.Kutu("satir");
                alt.style.marginTop = 6;
                // The button shows the price text from KristalSatis when it has one. Otherwise it
                // formats the package's price in kuruş through Magaza.Fiyat.
                var al = Gorsel.Dugme(KristalSatis.Fiyat(p) ?? Magaza.Fiyat(p.FiyatKurus),
                    () => KristalSatis.Satin(paket), Vurgu, KristalSatis.Hazir, 44, 18);
                al.name = "paket-al-" + p.No;
                al.style.flexGrow = 1;
                alt.Add(al);
                // A web order sends only the package number to the game manager. The reply comes
                // back as SiparisGeldi and SonSiparis.
                var web = Gorsel.Dugme("WEB SİPARİŞİ", () => o.SiparisIste(paket.No), Gorsel.Soluk, false, 44, 16);
                web.name = "paket-web-" + p.No;
                web.style.flexGrow = 1;
                web.style.marginLeft = 6;
                alt.Add(web);
                kart.Add(alt);
                _paketler.Add(kart);
            }
        }

        /// <summary>
        /// A blank or whitespace code shows an error and sends nothing. Otherwise the code is sent
        /// as typed, the 10 s answer window opens and the old status is hidden.
        /// </summary>
        private void KuponGonder()
        {
            var kod = _kupon.value;
            if (string.IsNullOrWhiteSpace(kod))
            {
                Durum(_kuponYazi, "Kupon kodunu yaz.", false);
                return;
            }
            OyunYoneticisi.O.KuponKullan(kod);
            _kuponZamani = Time.unscaledTime;
            _kuponYazi.style.display = DisplayStyle.None;
        }

        // ── Ortak parçalar (hangar da kullanır) ─────────────────────────────────

        /// <summary>Etki satırı rozeti: simge, etiket, değer ve varsa fark.</summary>
        public static VisualElement EtkiRozeti(EtkiSatiri e)
        {
            // One badge per effect row, coloured and iconed by its label. The value is shown on
            // its own, and a difference badge is added when Fark is present.
            var renk = Gorsel.EtkiRengi(e.Etiket);
            var r = Arayuz.Kutu("satir", "zrozet");
            r.style.marginRight = 6;
            r.style.marginBottom = 6;
            r.style.backgroundColor = Gorsel.Saydam(renk, 0.10f);
            Gorsel.Kenar(r, Gorsel.Saydam(renk, 0.4f));
            r.Add(new Simge(Gorsel.EtkiSimgesi(e.Etiket), renk, 20));
            var etiket = Arayuz.Yazi(e.Etiket, "zrozet-yazi");
            etiket.style.fontSize = 16;
            etiket.style.marginLeft = 5;
            etiket.style.color = new Color(0.72f, 0.80f, 0.90f);
            r.Add(etiket);
            var deger = Arayuz.Yazi(e.Deger, "yazi-deger");
            deger.style.fontSize = 18;
            deger.style.marginLeft = 6;
            // Rows without a comparison still carry a direction (bonuses); it tints the value.
            var farksiz = string.IsNullOrEmpty(e.Fark);
            // Example: a bonus row with no Fark and Yon = 1 shows its value in the positive
            // colour. A row that has a Fark keeps the value white and shows the direction in the
            // difference badge.
            deger.style.color = farksiz && e.Yon > 0 ? Gorsel.Olumlu : farksiz && e.Yon < 0 ? Gorsel.Tehlike : Color.white;
            r.Add(deger);
            if (!farksiz) r.Add(Gorsel.FarkRozeti(e.Fark, e.Yon, 16));
            return r;
        }

        /// <summary>Gemi sahnesinin zemininde, ortalanmış ve yatık duran ışıklı halka.</summary>
        public static VisualElement SahneHalkasi(Color renk, float boy, float guc)
        {
            // The negative half-size margins centre the square on the point 50% across and 62%
            // down. Example: boy 440 gives margins of −220.
            var h = Arayuz.Kutu();
            h.style.position = Position.Absolute;
            h.style.width = boy;
            h.style.height = boy;
            h.style.left = new Length(50f, LengthUnit.Percent);
            h.style.top = new Length(62f, LengthUnit.Percent);
            h.style.marginLeft = -boy * 0.5f;
            h.style.marginTop = -boy * 0.5f;
            h.style.backgroundColor = Gorsel.Saydam(renk, guc * 0.10f);
            // The border width is at least 2 and otherwise 0.6% of the size: boy 440 gives 2.64,
            // while boy 300 gives 1.8, raised to 2.
            Gorsel.Kenar(h, Gorsel.Saydam(renk, guc), Mathf.Max(2f, boy * 0.006f));
            // A corner radius of half the size turns the square into a circle before it is
            // flattened.
            Gorsel.Kose(h, boy * 0.5f);
            // Flattening the circle makes it read as a ring lying on the floor under the ship.
            h.style.scale = new Scale(new Vector3(1f, 0.26f, 1f));
            return h;
        }

        /// <summary>Saniyedeki atış sayısının yüz katı: sınıfın atış aralığı çarpanı, üyelikle birlikte.</summary>
        private static long AtisHizi100(GemiSinifi s)
        {
            // Membership is read from the game manager when one exists; otherwise the non-member
            // interval is used.
            var uye = OyunYoneticisi.O != null && OyunYoneticisi.O.Uye;
            // 100000 divided by the interval in milliseconds gives shots per second × 100.
            // Example: 500 ms gives 200, which AtisHiziMetni writes as two shots per second and
            // AtisHiziOrani turns into 200 / 320 = 0.625.
            return (long)Math.Round(100000.0 / Icerik.Simdi.Tempo.AralikMs(uye, s.AtisAralikCarpani));
        }

        /// <summary>Gemi sınıfının atış hızı, "1,00 / sn" biçiminde.</summary>
        public static string AtisHiziMetni(GemiSinifi s) => HangarEkrani.Ondalik(AtisHizi100(s)) + " / sn";

        /// <summary>
        /// Bar ratio against the same fixed 3.20 shots per second the hangar's totals panel uses.
        /// </summary>
        public static float AtisHiziOrani(GemiSinifi s) => AtisHizi100(s) / 320f;
    }
}
