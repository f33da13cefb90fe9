/*
 * Builds and refreshes the hangar window with UI Toolkit. The window has a header with the credit
 * and three ore counters, a row of six tab buttons, and a content area that Ciz clears and
 * rebuilds for the selected tab whenever the _kirli flag is set. Guncelle drives it: on each call
 * it shows or hides the window and the 3D preview, updates the header labels in place, expires
 * timed states, and redraws only once hangar data has loaded. Buttons never change hangar data
 * themselves; they send requests through OyunYoneticisi.HangarIslemi and related calls, and the
 * manager's HangarDegisti, MuhimmatDegisti and IslemSonuclandi events mark the view dirty or
 * report the outcome. Selection state (tab, chosen slot, pending sale, stat-change baseline) lives
 * in fields shared by the tab builders and the click closures they create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Hangar — gemi & donanım merkezi: madenler, gemiler, donanım tak-sök, yükseltme, sat.</summary>
    public sealed class HangarEkrani
    {
        /// <summary>
        /// Accent colour used for the window frame, the active tab highlight and the generic
        /// panels.
        /// </summary>
        private static readonly Color Vurgu = new Color(0.35f, 0.75f, 1f);
        /// <summary>
        /// Indexed by ore number 0..2, the same index used for Hangar.Madenler and for the (Maden)
        /// casts, so it must keep three entries because every ore loop here runs i &lt; 3.
        /// </summary>
        private static readonly Color[] MadenRenkleri =
        {
            new Color(0.55f, 0.85f, 1f), new Color(0.95f, 0.75f, 1f), new Color(1f, 0.6f, 0.35f),
        };

        /// <summary>
        /// Declaration order fixes the integer values; Guncelle passes (int)_sekme to
        /// Canlandirma.Sekme, so reordering members changes what that call receives.
        /// </summary>
        private enum Sekme
        {
            Gemi,
            Filo,
            Atolye,
            Eslikci,
            Muhimmat,
            Yarik,
        }

        private readonly CanliPencere _pencere;
        private readonly VisualElement _icerik;
        private readonly Label _kredi;
        private readonly Label[] _maden = new Label[3];
        private readonly GemiOnizleme _onizleme;
        private readonly Dictionary<Sekme, Button> _sekmeler = new Dictionary<Sekme, Button>();
        /// <summary>
        /// Starts true so that the first Guncelle after hangar data arrives draws the content
        /// without waiting for an event.
        /// </summary>
        private bool _kirli = true;
        private Sekme _sekme;
        /// <summary>
        /// Together with _yuvaSira this identifies the selected slot; the type is only meaningful
        /// while _yuvaSira is 0 or more.
        /// </summary>
        private YuvaTuru _yuvaTuru;
        /// <summary>
        /// -1 means no slot is selected, and the Gemi tab then shows the totals panel instead of
        /// the slot panel; any negative value behaves the same because GemiSekmesi tests for &gt;=
        /// 0.
        /// </summary>
        private int _yuvaSira = -1;
        /// <summary>
        /// Stats from the previous Gemi tab draw, compared against the new ones in GemiSekmesi to
        /// notice a change.
        /// </summary>
        private GemiDegerleri _onceki;
        /// <summary>Değişim öncesi değerler — kimlik sabitsken sürer, gösterge 6 sn geçici.</summary>
        private GemiDegerleri _farkTaban;
        /// <summary>
        /// Unscaled time at which the change arrows stop being shown; -99 means no window is
        /// active.
        /// </summary>
        private float _farkBitis = -99;
        /// <summary>
        /// Ship id that _onceki belongs to; comparing stats across different ships would show
        /// meaningless differences.
        /// </summary>
        private ushort _oncekiGemi;
        /// <summary>
        /// False until the first Gemi tab draw, so opening the hangar never reports a change.
        /// </summary>
        private bool _oncekiVar;
        /// <summary>
        /// Key "sat:&lt;item id&gt;" of the item whose SAT button is waiting for its second press,
        /// or null; at most one item awaits confirmation at a time.
        /// </summary>
        private string _satOnay;
        /// <summary>
        /// Time of the first SAT press; Guncelle clears the pending sale 4 seconds after it.
        /// </summary>
        private float _satOnayZamani;
        /// <summary>
        /// Set by Islem when an action button is pressed; -99 keeps a result that arrives without a
        /// recent press from triggering the celebration.
        /// </summary>
        private float _islemZamani = -99;
        /// <summary>
        /// Screen centre of the last pressed action button, where the celebration burst starts.
        /// </summary>
        private Vector2 _islemNoktasi;
        private Color _islemRengi;
        /// <summary>
        /// True while the loading placeholder is on screen, so the placeholder is built once and
        /// not on every call.
        /// </summary>
        private bool _bekliyor;

        /// <summary>
        /// Builds the parts that never change (header, tab row, empty content box) once, applies
        /// the command-line options, and subscribes to the manager's events; the window's close
        /// action sets HangarAcik to false.
        /// </summary>
        public HangarEkrani(Arayuz a, GemiOnizleme onizleme)
        {
            _onizleme = onizleme;
            _pencere = new CanliPencere(a.EkranKatmani, "HANGAR", SimgeTuru.Gemi, Vurgu, () => OyunYoneticisi.O.HangarAcik = false);
            _pencere.Panel.style.backgroundColor = new Color(0.020f, 0.045f, 0.090f);

            var ust = _pencere.Ust;
            // One icon and counter per ore; the labels are kept in _maden so Guncelle can update
            // their text in place without a redraw.
            for (var i = 0; i < 3; i++)
            {
                var maden = Arayuz.Kutu("satir");
                maden.style.marginLeft = 14;
                // The tooltip shows the ore name that Atolye.MadenAdi returns for this index.
                maden.tooltip = Atolye.MadenAdi((Maden)i);
                maden.Add(new Simge(SimgeTuru.Maden, MadenRenkleri[i], 26));
                _maden[i] = Arayuz.Yazi("", "yazi-deger");
                _maden[i].style.fontSize = 22;
                _maden[i].style.marginLeft = 5;
                _maden[i].style.color = Color.Lerp(MadenRenkleri[i], Color.white, 0.4f);
                maden.Add(_maden[i]);
                ust.Add(maden);
            }

            // Credit pill in gold; _kredi starts empty and Guncelle fills it once player info is
            // available.
            var kredi = Arayuz.Kutu("satir");
            kredi.style.height = 48;
            kredi.style.marginLeft = 16;
            kredi.style.paddingLeft = 12;
            kredi.style.paddingRight = 16;
            kredi.style.backgroundColor = Gorsel.Koyu(Gorsel.Altin, 0.14f, 0.92f);
            Gorsel.Kenar(kredi, Gorsel.Saydam(Gorsel.Altin, 0.6f), 1);
            Gorsel.Kose(kredi, 24);
            kredi.Add(new Simge(SimgeTuru.Kredi, Gorsel.Altin, 30));
            _kredi = Arayuz.Yazi("", "yazi-deger");
            _kredi.style.fontSize = 26;
            _kredi.style.marginLeft = 8;
            _kredi.style.color = Gorsel.AltinAcik;
            kredi.Add(_kredi);
            ust.Add(kredi);
            // Shortcut that opens the crystal shop straight on its ship tab via MagazayiAc.
            var magaza = Gorsel.SimgeliDugme(SimgeTuru.Kristal, "MAĞAZA",
                () => { MagazayiAc(KristalMagazasi.Sekme.Gemi); }, Gorsel.Altin,
                simgeRengi: Gorsel.Kristal);
            magaza.style.marginLeft = 12;
            ust.Add(magaza);
            _pencere.KapatiEkle();

            // Negative side margins let the tab buttons run 4 px past the body edges; flexShrink 0
            // keeps the row at full height when the content below is taller than the window.
            var bantlar = Arayuz.Kutu("satir");
            bantlar.style.marginTop = 6;
            bantlar.style.marginBottom = 10;
            bantlar.style.marginLeft = -4;
            bantlar.style.marginRight = -4;
            bantlar.style.flexShrink = 0;
            // Each Sekmeyi call creates one tab button and records it in _sekmeler so Guncelle can
            // repaint the active one.
            Sekmeyi(bantlar, Sekme.Gemi, SimgeTuru.Gemi, "GEMİ VE DONANIM");
            Sekmeyi(bantlar, Sekme.Filo, SimgeTuru.Filo, "FİLO");
            Sekmeyi(bantlar, Sekme.Atolye, SimgeTuru.Cekic, "ATÖLYE");
            Sekmeyi(bantlar, Sekme.Eslikci, SimgeTuru.Eslikci, "EŞLİKÇİLER");
            Sekmeyi(bantlar, Sekme.Muhimmat, SimgeTuru.Muhimmat, "MÜHİMMAT");
            Sekmeyi(bantlar, Sekme.Yarik, SimgeTuru.Girdap, "YARIKLAR");
            _pencere.Govde.Add(bantlar);

            // Holds only the current tab's content. minHeight 0 with flexShrink 1 lets it shrink
            // below its content size so inner scroll views can scroll; picking Ignore stops the
            // box itself catching pointer events while its children still do.
            _icerik = Arayuz.Kutu();
            _icerik.style.flexGrow = 1;
            _icerik.style.flexShrink = 1;
            _icerik.style.minHeight = 0;
            _icerik.pickingMode = PickingMode.Ignore;
            _pencere.Govde.Add(_icerik);

            // Komut satırından açılış sekmesi ve yuvası.
            var o = OyunYoneticisi.O;
            // The -hangar option names the start tab; -ekran overrides it when it starts with
            // "hangar": "hangar:filo" yields "filo" and plain "hangar" yields "gemi". An unknown
            // name makes SekmeAdi return false and leaves the default Gemi tab.
            var ekAdi = Komut.Deger("-hangar");
            var ekran = Komut.Deger("-ekran", "");
            if (ekran.StartsWith("hangar")) ekAdi = ekran.Contains(":") ? ekran.Substring(ekran.IndexOf(':') + 1) : "gemi";
            SekmeAdi(ekAdi);
            // Must run after SekmeAdi because SekmeAdi resets _yuvaSira; a valid -yuva value also
            // forces the Gemi tab.
            YuvaAdi(Komut.Deger("-yuva"));
            // Any hangar change redraws; ammo changes redraw only while the ammo tab is current
            // and the hangar is open, since no other tab shows ammo.
            o.HangarDegisti += () => _kirli = true;
            o.MuhimmatDegisti += () => { if (_sekme == Sekme.Muhimmat && o.HangarAcik) _kirli = true; };
            // Results are shown only while the hangar is open. The burst plays only for a success
            // within 4 s of the last Islem press, and resetting _islemZamani makes one press
            // celebrate at most once.
            o.IslemSonuclandi += s =>
            {
                if (!o.HangarAcik) return;
                _pencere.Mesaj(s.Metin, s.Basarili);
                if (s.Basarili && Time.unscaledTime - _islemZamani < 4f)
                {
                    _islemZamani = -99;
                    Ses.O.Cal("bildirim", 0.3f, 1.6f);
                    Kutlama.Patlat(_pencere.Panel, _islemNoktasi, _islemRengi, Color.white);
                }
            };
        }

        /// <summary>Adıyla sekme açar.</summary>
        public bool SekmeAdi(string ad)
        {
            // "gemi" and the empty string both open Gemi, and "filo" and "tersane" both open Filo.
            // Unknown names, including null (a null string matches no case), return false and
            // change nothing.
            switch (ad)
            {
                case "gemi":
                case "": _sekme = Sekme.Gemi; break;
                case "filo":
                case "tersane": _sekme = Sekme.Filo; break;
                case "atolye": _sekme = Sekme.Atolye; break;
                case "eslikci": _sekme = Sekme.Eslikci; break;
                case "muhimmat": _sekme = Sekme.Muhimmat; break;
                case "yarik": _sekme = Sekme.Yarik; break;
                default: return false;
            }
            // A known name clears the slot selection so a slot from another tab is not kept
            // selected.
            _yuvaSira = -1;
            _kirli = true;
            return true;
        }

        /// <summary>"lazer:0", "jen:1", "ek:0", "eslikci:2" biçiminde yuva seçimi.</summary>
        public void YuvaAdi(string ad)
        {
            // The selection is cleared first, so empty or malformed input ends with no slot
            // selected but still triggers a redraw.
            _yuvaSira = -1;
            _kirli = true;
            if (string.IsNullOrEmpty(ad)) return;
            var parca = ad.Split(':');
            // Input must split into exactly two parts with a numeric second part: "lazer:0"
            // passes, "lazer" or "lazer:x" is ignored.
            if (parca.Length != 2 || !int.TryParse(parca[1], out var sira)) return;
            // Any prefix other than "lazer", "ek" or "eslikci" (including "jen") maps to
            // Jenerator. The index is not range-checked here; YuvaPanosu drops an index beyond the
            // ship's slots.
            _yuvaTuru = parca[0] == "lazer" ? YuvaTuru.Lazer
                : parca[0] == "ek" ? YuvaTuru.Ek
                : parca[0] == "eslikci" ? YuvaTuru.Eslikci : YuvaTuru.Jenerator;
            _yuvaSira = sira;
            _sekme = Sekme.Gemi;
        }

        /// <summary>
        /// The click handler selects the tab, drops any slot selection and marks the view dirty;
        /// the Gemi tab gets flexGrow 1.7 so it is wider than the others.
        /// </summary>
        private void Sekmeyi(VisualElement ust, Sekme s, SimgeTuru simge, string metin)
        {
            var d = Gorsel.Sekme(simge, metin, () => { _sekme = s; _yuvaSira = -1; _kirli = true; }, 58, 20);
            if (s == Sekme.Gemi) d.style.flexGrow = 1.7f;
            ust.Add(d);
            _sekmeler[s] = d;
        }

        /// <summary>
        /// Visible only while HangarAcik is set and the game is in the Oyunda screen.
        /// </summary>
        public void Guncelle(OyunYoneticisi o)
        {
            var acik = o.HangarAcik && o.Ekran == Ekran.Oyunda;
            _pencere.Goster(acik);
            // The preview is told every call whether it is visible, so it can hide when another
            // tab is chosen; Tut is called only while it is visible. Boya falls back to 0 before
            // hangar data arrives.
            var onizlemeAcik = acik && _sekme == Sekme.Gemi;
            if (onizlemeAcik) _onizleme.Tut();
            _onizleme.Goster(o.AktifGemi, o.BenimTaraf, onizlemeAcik, o.Hangar?.Boya ?? 0);
            if (!acik) return;

            // Header labels are refreshed on every call through Yaz, which only assigns when the
            // text differs.
            if (o.Bilgi != null) Yaz(_kredi, Arayuz.Sayi(o.Bilgi.Kredi));
            if (o.Hangar != null)
                for (var i = 0; i < 3; i++) Yaz(_maden[i], Arayuz.Sayi(o.Hangar.Madenler[i]));
            foreach (var kvp in _sekmeler) Gorsel.SekmeBoya(kvp.Value, kvp.Key == _sekme, Vurgu);

            // A sale confirmation expires 4 s after the first press; the redraw turns "EMİN
            // MİSİN?" back into "SAT".
            if (_satOnay != null && Time.unscaledTime - _satOnayZamani > 4f) { _satOnay = null; _kirli = true; }
            // When the change window ends on the Gemi tab, a redraw removes the arrows; on other
            // tabs the deadline stays, and GemiSekmesi rechecks the time when that tab is drawn
            // again.
            if (_farkBitis > 0 && Time.unscaledTime > _farkBitis && _sekme == Sekme.Gemi)
            {
                _farkBitis = -99;
                _kirli = true;
            }
            Canlandirma.Sekme(_icerik, (int)_sekme);
            // Without hangar data the loading placeholder is built once; _kirli is set so real
            // content is drawn as soon as data arrives.
            if (o.Hangar == null)
            {
                if (!_bekliyor)
                {
                    _bekliyor = true;
                    _icerik.Clear();
                    _icerik.Add(Durumlar.Yukleniyor("Hangar yükleniyor…", 7));
                    _kirli = true;
                }
                return;
            }
            _bekliyor = false;
            if (_kirli && o.Hangar != null) { _kirli = false; Ciz(o); }
        }

        /// <summary>
        /// Skips the assignment when the text already matches, so unchanged counters cause no label
        /// update.
        /// </summary>
        internal static void Yaz(Label l, string s)
        {
            if (l.text != s) l.text = s;
        }

        // ── İçerik ──────────────────────────────────────────────────────────────

        private void Ciz(OyunYoneticisi o)
        {
            // The whole content box is rebuilt; every tab builder appends into the freshly cleared
            // _icerik.
            _icerik.Clear();
            switch (_sekme)
            {
                case Sekme.Gemi: GemiSekmesi(o); break;
                case Sekme.Filo: FiloSekmesi(o); break;
                case Sekme.Atolye: AtolyeSekmesi(o); break;
                case Sekme.Eslikci: EslikciSekmesi(o); break;
                case Sekme.Muhimmat: MuhimmatSekmesi(o); break;
                case Sekme.Yarik: YarikSekmesi(o); break;
            }
        }

        /// <summary>
        /// Wrapping small text in a default grey-blue unless a colour is given.
        /// </summary>
        internal static Label Metin(string metin, float boy = 18, Color? renk = null)
        {
            var m = Arayuz.Yazi(metin, "yazi-kucuk");
            m.style.fontSize = boy;
            m.style.whiteSpace = WhiteSpace.Normal;
            m.style.color = renk ?? new Color(0.72f, 0.79f, 0.88f);
            return m;
        }

        /// <summary>
        /// Wrapping headline label with the given size and colour, styled through Arayuz.Baslik.
        /// </summary>
        internal static Label Ad(string metin, float boy, Color renk)
        {
            var m = Arayuz.Yazi(metin, "yazi-deger");
            m.style.fontSize = boy;
            m.style.color = renk;
            m.style.whiteSpace = WhiteSpace.Normal;
            Arayuz.Baslik(m);
            return m;
        }

        /// <summary>
        /// One-line value at a given upgrade level, using the multiplier from
        /// EsyaTanimi.YukseltmeCarpani. Lasers are also scaled by YaylimOlcegi and rounded, shields
        /// truncated, speed rounded. With a multiplier of 1.3, a shield of 1000 shows 1300 and a
        /// thruster of 7 shows "Hız +9" (9.1 rounded); other types show their description.
        /// </summary>
        private static string Deger(EsyaTanimi t, int yukseltme)
        {
            var c = EsyaTanimi.YukseltmeCarpani(yukseltme);
            switch (t.Tur)
            {
                case EsyaTuru.Lazer: return "Hasar " + Arayuz.Sayi((long)Math.Round(t.Deger * c * YaylimOlcegi));
                case EsyaTuru.Kalkan: return "Kalkan " + Arayuz.Sayi((long)(t.Deger * c));
                case EsyaTuru.Itici: return "Hız +" + Mathf.RoundToInt((float)(t.Deger * c));
                default: return t.Aciklama;
            }
        }

        /// <summary>
        /// Appends " +n" only for upgraded items, so level 3 gives the code followed by " +3" and
        /// level 0 the bare code.
        /// </summary>
        private static string KodYazisi(EsyaTanimi t, EsyaOrnegi e) =>
            t.Kod + (e.Yukseltme > 0 ? " +" + e.Yukseltme : "");

        /// <summary>Pencereleri kapatıp mağazayı verilen sekmede açar.</summary>
        private void MagazayiAc(KristalMagazasi.Sekme sekme)
        {
            // AcilacakSekme is set before the shop opens so the shop can read which tab to show;
            // the other windows are closed first.
            var o = OyunYoneticisi.O;
            KristalMagazasi.AcilacakSekme = sekme;
            o.PencereleriKapat();
            o.MagazaAcik = true;
            o.HangarIste();
        }

        private Button MagazayaGit(string metin, KristalMagazasi.Sekme sekme)
        {
            return Gorsel.SimgeliDugme(SimgeTuru.Kristal, metin, () => MagazayiAc(sekme), Gorsel.Altin,
                simgeRengi: Gorsel.Kristal);
        }

        /// <summary>Düğmenin yeri ve rengi saklanır: işlem başarılı dönerse kutlama oradan patlar.</summary>
        private Button Islem(string metin, Action eylem, Color renk, bool dolu = true,
            float yukseklik = 48, float yazi = 19)
        {
            Button d = null;
            d = Gorsel.Dugme(metin, () =>
            {
                _islemNoktasi = d.worldBound.center;
                _islemRengi = renk;
                _islemZamani = Time.unscaledTime;
                eylem();
            }, renk, dolu, yukseklik, yazi);
            return d;
        }

        /// <summary>
        /// Wrapping row of effect badges made by KristalMagazasi.EtkiRozeti, one per entry.
        /// </summary>
        internal static VisualElement EtkiListesi(List<EtkiSatiri> etkiler)
        {
            var satir = Arayuz.Kutu("satir");
            satir.style.flexWrap = Wrap.Wrap;
            foreach (var e in etkiler) satir.Add(KristalMagazasi.EtkiRozeti(e));
            return satir;
        }

        /// <summary>
        /// Only positive amounts produce parts; 500 credits with ores {0, 2, 0} gives the formatted
        /// 500 " kr + 2 " and the name of ore 1. No credit and a null or all-zero ore array gives
        /// "ücretsiz".
        /// </summary>
        private static string Bedel(long kredi, int[] maden)
        {
            var parcalar = new List<string>();
            if (kredi > 0) parcalar.Add(Arayuz.Sayi(kredi) + " kr");
            if (maden != null)
                for (var i = 0; i < 3; i++)
                    if (maden[i] > 0) parcalar.Add(maden[i] + " " + Atolye.MadenAdi((Maden)i));
            return parcalar.Count == 0 ? "ücretsiz" : string.Join(" + ", parcalar);
        }


        /// <summary>Gemi / donanım / atölye sekmelerinde ortak panel zemini.</summary>
        private static VisualElement Panel(Color renk)
        {
            var p = Gorsel.Kart(renk, null);
            p.style.marginBottom = 8;
            return p;
        }

        /// <summary>
        /// Eşlikçi has no list here and would fall through to Jeneratorler; Dene and YuvaPanosu
        /// handle Eşlikçi before calling this.
        /// </summary>
        private static List<long> YuvaListesi(GemiDonanimi d, YuvaTuru y) =>
            y == YuvaTuru.Ek ? d.Ekler :
            y == YuvaTuru.Lazer ? d.Lazerler : d.Jeneratorler;

        /// <summary>
        /// Laser slots take lasers, extra slots take extras, escorts take a laser or a shield, and
        /// generator slots (the final case) take a shield or a thruster.
        /// </summary>
        private static bool Uygun(EsyaTanimi t, YuvaTuru y)
        {
            return y == YuvaTuru.Lazer ? t.Tur == EsyaTuru.Lazer
                : y == YuvaTuru.Ek ? t.Tur == EsyaTuru.Ek
                : y == YuvaTuru.Eslikci ? (t.Tur == EsyaTuru.Lazer || t.Tur == EsyaTuru.Kalkan)
                : (t.Tur == EsyaTuru.Kalkan || t.Tur == EsyaTuru.Itici);
        }

        private static string YuvaAdiMetni(YuvaTuru y) => y == YuvaTuru.Eslikci ? "EŞLİKÇİ YUVASI" :
            y == YuvaTuru.Ek ? "EK YUVA" :
            y == YuvaTuru.Lazer ? "LAZER YUVASI" : "JENERATÖR YUVASI";

        private static Color YuvaRengi(YuvaTuru y) =>
            y == YuvaTuru.Eslikci ? new Color(0.6f, 0.8f, 1f) : y == YuvaTuru.Ek ? Gorsel.TurRengi(EsyaTuru.Ek)
            : y == YuvaTuru.Lazer ? Gorsel.TurRengi(EsyaTuru.Lazer) : Gorsel.TurRengi(EsyaTuru.Kalkan);

        private static SimgeTuru YuvaSimgesi(YuvaTuru y) =>
            y == YuvaTuru.Eslikci ? SimgeTuru.Eslikci : y == YuvaTuru.Ek ? SimgeTuru.Onarim
            : y == YuvaTuru.Lazer ? SimgeTuru.LazerTopu : SimgeTuru.Kalkan;

        /// <summary>Donanım denemesi: parçayı geçici takar, değerleri okuyup eski düzeni geri koyar.</summary>
        private static GemiDegerleri Dene(Hangar h, ushort gemi, YuvaTuru y, int sira, long yeniId)
        {
            if (y == YuvaTuru.Eslikci)
            {
                if (sira < 0 || sira >= h.Eslikciler.Count) return GemiDegerleri.Hesapla(h, gemi, OyunYoneticisi.O.BenimTaraf);
                var eski = h.Eslikciler[sira].Esya;
                h.Eslikciler[sira].Esya = yeniId;
                var e = GemiDegerleri.Hesapla(h, gemi, OyunYoneticisi.O.BenimTaraf);
                h.Eslikciler[sira].Esya = eski;
                return e;
            }
            var l = YuvaListesi(h.Donanim(gemi), y);
            if (sira >= 0 && sira < l.Count)
            {
                var eski = l[sira];
                l[sira] = yeniId;
                var d = GemiDegerleri.Hesapla(h, gemi, OyunYoneticisi.O.BenimTaraf);
                l[sira] = eski;
                return d;
            }
            l.Add(yeniId);
            var e2 = GemiDegerleri.Hesapla(h, gemi, OyunYoneticisi.O.BenimTaraf);
            l.RemoveAt(l.Count - 1);
            return e2;
        }


        /// <summary>
        /// False when no manager exists yet.
        /// </summary>
        private static bool Uye
        {
            get { var o = OyunYoneticisi.O; return o != null && o.Uye; }
        }

        /// <summary>
        /// Damage scale from the current tempo settings for this player's membership; shown damages
        /// are multiplied by it.
        /// </summary>
        private static double YaylimOlcegi => Icerik.Simdi.Tempo.HasarOlcegi(Uye);

        /// <summary>
        /// Volley damage as shown: LazerHasari × scale, rounded; 200 with a scale of 1.5 shows 300.
        /// </summary>
        private static long Yaylim(GemiDegerleri v) => (long)Math.Round(v.LazerHasari * YaylimOlcegi);

        /// <summary>
        /// Interval between shots in milliseconds for this ship's fire-rate multiplier.
        /// </summary>
        private static double AtisMs(GemiDegerleri v) => Icerik.Simdi.Tempo.AralikMs(Uye, v.AtisAralikCarpani);

        /// <summary>
        /// One part's damage per second: base × upgrade multiplier × scale × 1000 / interval. A
        /// 100-damage laser at multiplier 1, scale 1 and a 500 ms interval gives 200.
        /// </summary>
        private static long LazerDps(EsyaTanimi t, int yukseltme, GemiDegerleri v) =>
            (long)Math.Round(t.Deger * EsyaTanimi.YukseltmeCarpani(yukseltme) * YaylimOlcegi * 1000 / AtisMs(v));

        /// <summary>
        /// Whole-ship damage per second, the same formula applied to the summed LazerHasari.
        /// </summary>
        private static long Dps(GemiDegerleri v) => (long)Math.Round(v.LazerHasari * YaylimOlcegi * 1000 / AtisMs(v));

        /// <summary>Saniyedeki atış sayısının yüz katı.</summary>
        private static long AtisHizi100(GemiDegerleri v) => (long)Math.Round(100000 / AtisMs(v));

        /// <summary>
        /// Formats hundredths with invariant culture and then swaps the dot for a comma: 125
        /// becomes "1.25" then "1,25". Callers pass absolute values where a sign is added
        /// separately.
        /// </summary>
        internal static string Ondalik(long yuzde) =>
            (yuzde / 100.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');

        // ── Gemi ────────────────────────────────────────────────────────────────

        private void GemiSekmesi(OyunYoneticisi o)
        {
            // All data comes from the active ship: its class, installed equipment and computed
            // stats.
            var h = o.Hangar;
            var gemi = GemiSinifi.Bul(o.AktifGemi);
            var donanim = h.Donanim(o.AktifGemi);
            var v = GemiDegerleri.Hesapla(h, o.AktifGemi, o.BenimTaraf);
            var takim = Renkler.Taraf(o.BenimTaraf);
            // Premium ships with a nonzero Parlama use that glow colour; all others use the team
            // colour.
            var sinif = gemi.Premium && gemi.Parlama != 0 ? GemiGorunumu.RgbRenk(gemi.Parlama) : takim;
            // Gösterge takasa göre sürebildiği için kaçırılmasın diye değişim burada algılanır.
            if (_oncekiVar && _oncekiGemi == o.AktifGemi
                && (_onceki.LazerHasari != v.LazerHasari || _onceki.Kalkan != v.Kalkan
                    || _onceki.Hiz != v.Hiz || _onceki.Govde != v.Govde))
            {
                _farkTaban = _onceki;
                _farkBitis = Time.unscaledTime + 6f;
            }
            // Switching ships cancels any running change display.
            if (_oncekiGemi != o.AktifGemi) _farkBitis = -99;
            var degisti = Time.unscaledTime < _farkBitis;
            // Saved after the comparison so the next draw compares against this one.
            _onceki = v;
            _oncekiGemi = o.AktifGemi;
            _oncekiVar = true;

            // Four columns: left slot list (18.5 %), flexible middle, right generator list (18.5
            // %) and the info panel (29.5 %).
            var sutunlar = Arayuz.Kutu("satir");
            sutunlar.style.alignItems = Align.Stretch;
            sutunlar.style.flexGrow = 1;
            sutunlar.style.minHeight = 0;
            _icerik.Add(sutunlar);

            var yuvalar = Gorsel.Kaydir();
            yuvalar.style.width = new Length(18.5f, LengthUnit.Percent);
            yuvalar.style.flexShrink = 0;
            // Slot counts come from the ship class and installed ids from this ship's equipment.
            YuvaBolumu(yuvalar, o, h, "LAZERLER", YuvaTuru.Lazer, donanim.Lazerler, gemi.LazerYuvasi);
            YuvaBolumu(yuvalar, o, h, "EK MODÜLLER", YuvaTuru.Ek, donanim.Ekler, gemi.EkYuva);
            sutunlar.Add(yuvalar);

            var orta = Arayuz.Kutu();
            orta.style.flexGrow = 1;
            orta.style.flexShrink = 1;
            orta.style.flexBasis = 0;
            orta.style.minWidth = 0;

            var ust = Arayuz.Kutu("satir");
            ust.style.justifyContent = Justify.Center;
            ust.style.flexWrap = Wrap.Wrap;
            var gemiAd = Ad(Ortak.Metin.Buyuk(gemi.Ad), 38, Color.Lerp(sinif, Color.white, 0.45f));
            gemiAd.style.letterSpacing = 5;
            gemiAd.style.marginRight = 10;
            ust.Add(gemiAd);
            if (gemi.Premium) ust.Add(Gorsel.Rozet("PREMIUM", Gorsel.Altin, yildizli: true, simge: SimgeTuru.Yildiz8));
            orta.Add(ust);

            // Halos and rings sit behind the preview image; premium ships get a stronger halo and
            // an extra purple one.
            var sahne = Arayuz.Kutu("zsahne");
            sahne.style.flexGrow = 1;
            sahne.style.minHeight = 180;
            sahne.Add(Gorsel.Hale(sinif, 640, gemi.Premium ? 0.42f : 0.28f));
            if (gemi.Premium) sahne.Add(Gorsel.Hale(Gorsel.Mor, 820, 0.18f));
            sahne.Add(KristalMagazasi.SahneHalkasi(sinif, 500, 0.55f));
            sahne.Add(KristalMagazasi.SahneHalkasi(takim, 350, 0.30f));
            // Shows the render texture from GemiOnizleme; absolute position with -24 top and
            // bottom lets the model overflow the scene box vertically.
            var onizleme = new Image
            {
                image = _onizleme.Doku,
                scaleMode = ScaleMode.ScaleToFit,
                pickingMode = PickingMode.Ignore,
            };
            onizleme.style.position = Position.Absolute;
            onizleme.style.left = 0;
            onizleme.style.right = 0;
            onizleme.style.top = -24;
            onizleme.style.bottom = -24;
            sahne.Add(onizleme);
            orta.Add(sahne);


            if (!string.IsNullOrEmpty(gemi.Ozellik))
            {
                var ozellik = Arayuz.Kutu("satir");
                ozellik.style.justifyContent = Justify.Center;
                ozellik.style.alignItems = Align.FlexStart;
                ozellik.style.marginBottom = 4;
                ozellik.Add(Gorsel.Rozet(Ortak.Metin.Buyuk(gemi.Ozellik),
                    gemi.Premium ? Gorsel.Altin : sinif, gemi.Premium, SimgeTuru.Yildiz8));
                var aciklama = Metin(gemi.OzellikAciklama, 18,
                    gemi.Premium ? new Color(1f, 0.88f, 0.6f) : null);
                aciklama.style.flexShrink = 1;
                ozellik.Add(aciklama);
                orta.Add(ozellik);
            }


            // The count is capped by capacity: owning 5 escorts on a 3-escort ship shows "3 / 3".
            var eslikciBasligi = Gorsel.BolumBasligi("EŞLİKÇİLER", YuvaRengi(YuvaTuru.Eslikci),
                $"{Mathf.Min(h.Eslikciler.Count, gemi.Eslikci)} / {gemi.Eslikci}");
            eslikciBasligi.style.marginTop = 0;
            eslikciBasligi.style.marginBottom = 2;
            orta.Add(eslikciBasligi);
            var esyaSira = Arayuz.Kutu("satir");
            esyaSira.style.justifyContent = Justify.Center;
            esyaSira.style.flexWrap = Wrap.Wrap;
            esyaSira.style.minHeight = 96;
            // Every owned escort is drawn, but those at or past the ship's capacity are passed
            // etkin false and appear dimmed.
            for (var i = 0; i < h.Eslikciler.Count; i++)
                esyaSira.Add(Yuva(o, h, YuvaTuru.Eslikci, i, h.Eslikciler[i].Esya, i < gemi.Eslikci));
            // With no escorts the text depends on whether the ship can carry any; the shop link
            // appears only when it can.
            if (h.Eslikciler.Count == 0)
            {
                var bilgiYazisi = Metin(gemi.Eslikci > 0
                    ? "Henüz eşlikçin yok. Eşlikçi fazladan lazer ya da kalkan taşır."
                    : gemi.Ad + " eşlikçi taşımaz.");
                bilgiYazisi.style.marginRight = 12;
                bilgiYazisi.style.flexShrink = 1;
                esyaSira.Add(bilgiYazisi);
                if (gemi.Eslikci > 0) esyaSira.Add(MagazayaGit("MAĞAZADA BUL", KristalMagazasi.Sekme.Donanim));
            }
            orta.Add(esyaSira);

            sutunlar.Add(orta);

            var sag = Gorsel.Kaydir();
            sag.style.width = new Length(18.5f, LengthUnit.Percent);
            sag.style.flexShrink = 0;
            YuvaBolumu(sag, o, h, "JENERATÖRLER", YuvaTuru.Jenerator, donanim.Jeneratorler, gemi.KalkanYuvasi);
            sutunlar.Add(sag);

            var pano = Arayuz.Kutu();
            pano.style.width = new Length(29.5f, LengthUnit.Percent);
            pano.style.flexShrink = 0;
            pano.style.marginLeft = 10;
            // A selected slot shows its detail panel; otherwise the totals panel, with arrows
            // while the change window is open.
            if (_yuvaSira >= 0) YuvaPanosu(pano, o, h, gemi, donanim, v);
            else ToplamPanosu(pano, o, h, gemi, v, degisti);
            sutunlar.Add(pano);
        }


        /// <summary>
        /// The header shows installed / capacity. One button is drawn per capacity slot, using the
        /// installed id when the index is below the list count and 0 (empty) otherwise.
        /// </summary>
        private void YuvaBolumu(VisualElement ust, OyunYoneticisi o, Hangar h, string baslik, YuvaTuru tur, List<long> takili, int yuva)
        {
            var b = Gorsel.BolumBasligi(baslik, YuvaRengi(tur), takili.Count + " / " + yuva);
            b.style.marginTop = 2;
            b.style.marginBottom = 2;
            ust.Add(b);
            var sira = Arayuz.Kutu("satir");
            sira.style.flexWrap = Wrap.Wrap;
            sira.style.marginBottom = 8;
            for (var i = 0; i < yuva; i++) sira.Add(Yuva(o, h, tur, i, i < takili.Count ? takili[i] : 0, true));
            ust.Add(sira);
        }

        private VisualElement Yuva(OyunYoneticisi o, Hangar h, YuvaTuru tur, int sira, long esyaId, bool etkin)
        {
            // An id of 0 means empty; an id that resolves to no item or definition also gets the
            // empty look.
            var esya = esyaId != 0 ? h.Esya(esyaId) : null;
            var tanim = esya != null ? EsyaTanimi.Bul(esya.No) : null;
            var acik = _yuvaSira == sira && _yuvaTuru == tur;
            var renk = tanim != null ? Gorsel.TurRengi(tanim.Tur) : YuvaRengi(tur);
            // Clicking the selected slot again deselects it, any other slot becomes selected;
            // either way a pending sale confirmation is cancelled.
            var d = new Button(() =>
            {
                if (_yuvaSira == sira && _yuvaTuru == tur) _yuvaSira = -1;
                else
                {
                    _yuvaTuru = tur;
                    _yuvaSira = sira;
                }
                _satOnay = null;
                _kirli = true;
                Ses.O.Cal("tik", 0.4f, 1.2f);
            }) { text = "" };
            d.AddToClassList("zyuva");
            // A filled slot shows its item icon, tier and code; the empty branch draws a faint
            // type icon with a plus mark and "boş".
            if (tanim != null)
            {
                d.style.backgroundColor = Gorsel.Koyu(renk, 0.16f);
                Gorsel.Kenar(d, acik ? Color.white : Gorsel.Saydam(renk, 0.9f));
                d.Add(Gorsel.Hale(renk, 104, 0.34f));
                var ss = new Simge(Gorsel.EsyaSimgesi(tanim), renk, 52)
                    { Kademe = tanim.Kademe };
                ss.style.marginBottom = 14;
                d.Add(ss);
                var kod = Arayuz.Yazi(KodYazisi(tanim, esya), "zyuva-kod");
                kod.style.color = Color.Lerp(renk, Color.white, 0.55f);
                d.Add(kod);
                d.tooltip = tanim.Ad;
            }
            else
            {
                d.style.backgroundColor = acik
                    ? Gorsel.Saydam(renk, 0.22f)
                    : new Color(1, 1, 1, 0.035f);
                Gorsel.Kenar(d, acik ? Color.white : Gorsel.Saydam(renk, 0.42f));
                var simge = new Simge(YuvaSimgesi(tur), Gorsel.Saydam(renk, 0.28f), 46);
                simge.style.marginBottom = 10;
                d.Add(simge);
                var arti = new Simge(SimgeTuru.Arti, Gorsel.Saydam(renk, 0.95f), 22);
                arti.style.position = Position.Absolute;
                arti.style.right = 5;
                arti.style.top = 5;
                d.Add(arti);
                var bos = Arayuz.Yazi("boş", "zyuva-kod");
                bos.style.color = Gorsel.Saydam(renk, 0.8f);
                d.Add(bos);
            }
            // The selected slot is scaled up 8 % besides the white border.
            if (acik) d.style.scale = new Scale(new Vector3(1.08f, 1.08f, 1f));
            // Only GemiSekmesi passes false, for escorts beyond the ship's capacity; YuvaBolumu
            // always passes true.
            if (!etkin)
            {
                d.style.opacity = 0.45f;
                d.tooltip = "Bu gemide uçmaz";
            }
            return d;
        }

        private void ToplamPanosu(VisualElement pano, OyunYoneticisi o, Hangar h, GemiSinifi s, GemiDegerleri v, bool farkGoster)
        {
            // Each bar is scaled against a ceiling estimating the strongest possible build for
            // this ship class.
            var panel = Panel(Vurgu);
            panel.style.flexGrow = 1;
            panel.Add(Gorsel.BolumBasligi("TOPLAM ETKİLER", Vurgu));
            // Çubuk tavanları: en güçlü parçalar +10 ile bütün yuvalarda.
            double enLazer = 1, enKalkan = 1, enHiz = 1;
            foreach (var t in EsyaTanimi.Hepsi)
            {
                if (t.Tur == EsyaTuru.Lazer) enLazer = Math.Max(enLazer, t.Deger);
                else if (t.Tur == EsyaTuru.Kalkan) enKalkan = Math.Max(enKalkan, t.Deger);
                else if (t.Tur == EsyaTuru.Itici) enHiz = Math.Max(enHiz, t.Deger);
            }
            var carpan = EsyaTanimi.YukseltmeCarpani(Atolye.EnYuksekYukseltme);
            // (laser slots + escorts) × best laser × max-upgrade multiplier × (1 + HasarBonus) ×
            // 1.05. With 4 slots, 2 escorts, best 100, multiplier 1.3 and bonus 0.1: 6 × 100 × 1.3
            // × 1.1 × 1.05 ≈ 900.9.
            var tavanYaylim = (float)((s.LazerYuvasi + s.Eslikci) * enLazer * carpan * (1 + s.HasarBonus) * 1.05);
            var tavanKalkan = (float)(s.KalkanYuvasi * enKalkan * carpan * (1 + s.KalkanBonus));
            // Base speed plus twice the best thruster at maximum upgrade.
            var tavanHiz = (float)(s.Hiz + enHiz * carpan * 2);
            var tavanGovde = 1f;
            // Hull is scaled against the highest hull of any ship class.
            foreach (var g in GemiSinifi.Hepsi) tavanGovde = Mathf.Max(tavanGovde, g.Govde);
            // Read on every draw, but values derived from it matter only when farkGoster is true;
            // otherwise -1 is passed as the previous value.
            var taban = _farkTaban;
            // Shots per second assume the ship's interval multiplier × 0.9; the damage-per-second
            // ceiling is the volley ceiling × damage scale × that rate.
            var atisSaniye = (float)(1000f / Icerik.Simdi.Tempo.AralikMs(Uye, s.AtisAralikCarpani * 0.9));
            var tavanDps = tavanYaylim * (float)YaylimOlcegi * atisSaniye;

            panel.Add(Cubuk("Saniyede hasar", Dps(v), farkGoster ? Dps(taban) : -1,
                Dps(v) / Mathf.Max(1f, tavanDps), Dps(taban) / Mathf.Max(1f, tavanDps),
                Gorsel.TurRengi(EsyaTuru.Lazer), SimgeTuru.Hasar));
            // The bar compares raw LazerHasari with the unscaled volley ceiling, while the number
            // shows the scaled volley.
            panel.Add(Cubuk("Yaylım hasarı", Yaylim(v), farkGoster ? Yaylim(taban) : -1,
                v.LazerHasari / Mathf.Max(1f, tavanYaylim), taban.LazerHasari / Mathf.Max(1f, tavanYaylim),
                Gorsel.TurRengi(EsyaTuru.Lazer), SimgeTuru.LazerTopu));

            // Fire rate is compared in hundredths of shots per second; the bar is full at 320, so
            // 125 fills about 39 %.
            var atis = AtisHizi100(v);
            var oncekiAtis = farkGoster ? AtisHizi100(taban) : atis;
            string atisFark = null;
            var atisYon = 0;
            if (farkGoster && oncekiAtis != atis)
            {
                atisYon = atis > oncekiAtis ? 1 : -1;
                atisFark = (atis > oncekiAtis ? "+" : "−") + Ondalik(Math.Abs(atis - oncekiAtis));
            }
            panel.Add(Gorsel.DegerCubugu("Atış hızı", Ondalik(atis) + " / sn", atis / 320f,
                new Color(1f, 0.72f, 0.4f), SimgeTuru.Sure, atisFark, atisYon, oncekiAtis / 320f));
            panel.Add(Cubuk("Kalkan", v.Kalkan, farkGoster ? taban.Kalkan : -1,
                v.Kalkan / Mathf.Max(1f, tavanKalkan), taban.Kalkan / Mathf.Max(1f, tavanKalkan),
                Gorsel.TurRengi(EsyaTuru.Kalkan), SimgeTuru.Kalkan));
            panel.Add(Cubuk("Gövde", v.Govde, farkGoster ? taban.Govde : -1,
                v.Govde / tavanGovde, taban.Govde / tavanGovde,
                new Color(0.55f, 0.95f, 0.55f), SimgeTuru.Govde));
            panel.Add(Cubuk("Hız", v.Hiz, farkGoster ? taban.Hiz : -1,
                v.Hiz / Mathf.Max(1f, tavanHiz), taban.Hiz / Mathf.Max(1f, tavanHiz),
                Gorsel.TurRengi(EsyaTuru.Itici), SimgeTuru.Hiz));
            // Range is a fixed full bar showing Savas.LazerMenzili.
            panel.Add(Gorsel.DegerCubugu("Menzil", Arayuz.Sayi(Savas.LazerMenzili), 1f, new Color(0.8f, 0.7f, 1f),
                SimgeTuru.Menzil, null, 0, 1f));

            // Formation badge always; repair and mining-beam badges only when the computed stats
            // include them.
            var rozetler = Arayuz.Kutu("satir");
            rozetler.style.flexWrap = Wrap.Wrap;
            rozetler.style.marginTop = 10;
            rozetler.Add(Gorsel.Rozet("Dizilim", Gorsel.Soluk, simge: SimgeTuru.Filo));
            rozetler.Add(Gorsel.Rozet(Atolye.DizilimAdi((Dizilim)h.Dizilim), Vurgu));
            if (v.OnarimSaniyede > 0)
                rozetler.Add(Gorsel.Rozet("Onarım Robotu", Gorsel.TurRengi(EsyaTuru.Ek), simge: SimgeTuru.Onarim));
            if (v.MadenIsini)
                rozetler.Add(Gorsel.Rozet("Madencilik Işını", Gorsel.TurRengi(EsyaTuru.Ek), simge: SimgeTuru.MadenIsini));
            panel.Add(rozetler);
            panel.Add(Arayuz.Kutu("bosluk"));

            var ipucu = Arayuz.Kutu("satir");
            ipucu.style.marginTop = 8;
            ipucu.style.alignItems = Align.FlexStart;
            ipucu.Add(new Simge(SimgeTuru.Arti, Vurgu, 24));
            var ipucuYazi = Metin("Bir yuvaya dokun: uygun parçalar burada listelenir. Donanım yalnız güvenli bölgede değişir.");
            ipucuYazi.style.marginLeft = 8;
            ipucuYazi.style.flexShrink = 1;
            ipucu.Add(ipucuYazi);
            panel.Add(ipucu);

            // Items counted as in the depot are those not installed anywhere.
            var depoda = h.Esyalar.Count(e => !h.Takili(e.Id));
            var alt = Arayuz.Kutu("satir");
            alt.style.marginTop = 8;
            alt.Add(Gorsel.Rozet("Depo: " + depoda, Gorsel.Soluk, simge: SimgeTuru.Depo, yazi: 17));
            alt.Add(Arayuz.Kutu("bosluk"));
            alt.Add(MagazayaGit("MAĞAZADA BUL", KristalMagazasi.Sekme.Donanim));
            panel.Add(alt);
            pano.Add(panel);
        }

        private void YuvaPanosu(VisualElement pano, OyunYoneticisi o, Hangar h, GemiSinifi s, GemiDonanimi d, GemiDegerleri v)
        {
            var tur = _yuvaTuru;
            var renk = YuvaRengi(tur);
            long takiliId = 0;
            // An escort selection is valid only while the index is below the owned escort count;
            // otherwise the selection is dropped and the totals panel is drawn in its place.
            if (tur == YuvaTuru.Eslikci)
            {
                if (_yuvaSira < h.Eslikciler.Count) takiliId = h.Eslikciler[_yuvaSira].Esya;
                else
                {
                    _yuvaSira = -1;
                    ToplamPanosu(pano, o, h, s, v, false);
                    return;
                }
            }
            else
            {
                // For equipment the index must be below the class's slot count; an index within
                // capacity but past the list is an empty slot (id 0).
                var liste = YuvaListesi(d, tur);
                var yuvaSayisi = tur == YuvaTuru.Lazer ? s.LazerYuvasi : tur == YuvaTuru.Ek ? s.EkYuva : s.KalkanYuvasi;
                if (_yuvaSira >= yuvaSayisi)
                {
                    _yuvaSira = -1;
                    ToplamPanosu(pano, o, h, s, v, false);
                    return;
                }
                if (_yuvaSira < liste.Count) takiliId = liste[_yuvaSira];
            }
            var esya = takiliId != 0 ? h.Esya(takiliId) : null;
            var tanim = esya != null ? EsyaTanimi.Bul(esya.No) : null;

            var panel = Panel(renk);
            panel.style.flexGrow = 1;
            panel.style.flexShrink = 1;
            panel.style.minHeight = 0;
            var baslik = Arayuz.Kutu("satir");
            baslik.Add(new Simge(YuvaSimgesi(tur), renk, 28));
            var ad = Ad(YuvaAdiMetni(tur) + "  " + (_yuvaSira + 1), 22, Color.Lerp(renk, Color.white, 0.45f));
            ad.style.marginLeft = 8;
            ad.style.letterSpacing = 2;
            ad.style.flexShrink = 1;
            baslik.Add(ad);
            baslik.Add(Arayuz.Kutu("bosluk"));
            // Close button: clears the selection and redraws.
            var kapat = Gorsel.SimgeliDugme(SimgeTuru.Carpi, "", () => { _yuvaSira = -1; _kirli = true; },
                Gorsel.Soluk, false, 40, 14);
            kapat.style.width = 48;
            kapat.style.paddingLeft = kapat.style.paddingRight = 0;
            baslik.Add(kapat);
            panel.Add(baslik);

            // Ship id and slot index are copied to locals so the closures keep the values of this
            // draw even if the selection changes.
            var gemi = o.AktifGemi;
            var sira = _yuvaSira;
            // Extras show their description, lasers their own damage per second under current
            // stats, shields and thrusters the Deger text.
            if (tanim != null)
            {
                var renkT = Gorsel.TurRengi(tanim.Tur);
                var ust = Arayuz.Kutu("satir");
                ust.style.marginTop = 8;
                ust.style.alignItems = Align.FlexStart;
                ust.Add(Gorsel.SimgeKaresi(Gorsel.EsyaSimgesi(tanim), renkT, 84, kademe: tanim.Kademe));
                var govde = Arayuz.Kutu();
                govde.style.marginLeft = 12;
                govde.style.flexGrow = 1;
                govde.style.flexShrink = 1;
                govde.Add(Ad(tanim.Ad + (esya.Yukseltme > 0 ? "  +" + esya.Yukseltme : ""), 23,
                    Color.Lerp(renkT, Color.white, 0.5f)));
                var rozetler = Arayuz.Kutu("satir");
                rozetler.style.flexWrap = Wrap.Wrap;
                rozetler.style.marginTop = 2;
                rozetler.Add(Gorsel.Rozet("TAKILI", Gorsel.Olumlu, simge: SimgeTuru.Tik, yazi: 15));
                rozetler.Add(Gorsel.Rozet(Gorsel.EsyaGorevi(tanim), renkT, yazi: 15));
                govde.Add(rozetler);
                govde.Add(Metin(tanim.Tur == EsyaTuru.Ek ? tanim.Aciklama
                    : tanim.Tur == EsyaTuru.Lazer ? "Saniyede hasar " + Arayuz.Sayi(LazerDps(tanim, esya.Yukseltme, v))
                    : Deger(tanim, esya.Yukseltme), 19, Color.white));
                ust.Add(govde);
                panel.Add(ust);

                var id = takiliId;
                var dugmeler = Arayuz.Kutu("satir");
                dugmeler.style.marginTop = 8;
                // Removal sends the item id only.
                var cikar = Islem("ÇIKAR", () => o.HangarIslemi(HangarIslemTuru.Cikar, id), Gorsel.Tehlike, dolu: false);
                cikar.style.flexGrow = 1;
                dugmeler.Add(cikar);
                // Shortcut to the workshop tab is offered only below the maximum upgrade.
                if (esya.Yukseltme < Atolye.EnYuksekYukseltme)
                {
                    var atolye = Gorsel.SimgeliDugme(SimgeTuru.Cekic, "ATÖLYE",
                        () => { _sekme = Sekme.Atolye; _yuvaSira = -1; _kirli = true; }, Vurgu);
                    atolye.style.flexGrow = 1;
                    atolye.style.marginLeft = 8;
                    dugmeler.Add(atolye);
                }
                panel.Add(dugmeler);
            }
            else
            {
                var bos = Metin(tur == YuvaTuru.Eslikci
                    ? "Bu eşlikçi boş: bir lazer ya da kalkan taşıyabilir."
                    : "Bu yuva boş. Depodan bir parça seç.");
                bos.style.marginTop = 6;
                panel.Add(bos);
            }

            // Candidates are uninstalled items with a known definition that fit this slot type,
            // sorted by type and then by base value × upgrade multiplier, highest first.
            var uygunlar = h.Esyalar
                .Where(e => !h.Takili(e.Id))
                .Select(e => new { e, t = EsyaTanimi.Bul(e.No) })
                .Where(x => x.t != null && Uygun(x.t, tur))
                .OrderBy(x => x.t.Tur)
                .ThenByDescending(x => x.t.Deger * EsyaTanimi.YukseltmeCarpani(x.e.Yukseltme))
                .ToList();
            panel.Add(Gorsel.BolumBasligi(tanim != null ? "DEĞİŞTİR" : "UYGUN PARÇALAR", renk, uygunlar.Count.ToString()));
            var parcalar = Gorsel.Kaydir();
            parcalar.style.flexGrow = 1;
            parcalar.style.flexShrink = 1;
            parcalar.style.minHeight = 60;
            panel.Add(parcalar);
            foreach (var p in uygunlar)
            {
                var renkP = Gorsel.TurRengi(p.t.Tur);
                var satir = Arayuz.Kutu("satir");
                satir.style.marginBottom = 6;
                satir.style.paddingLeft = satir.style.paddingRight = 8;
                satir.style.paddingTop = satir.style.paddingBottom = 6;
                satir.style.backgroundColor = Gorsel.Saydam(renkP, 0.07f);
                Gorsel.Kenar(satir, Gorsel.Saydam(renkP, 0.3f), 1);
                Gorsel.Kose(satir, 10);
                satir.Add(Gorsel.SimgeKaresi(Gorsel.EsyaSimgesi(p.t), renkP, 60, kademe: p.t.Kademe));
                var bilgi = Arayuz.Kutu();
                bilgi.style.marginLeft = 10;
                bilgi.style.flexGrow = 1;
                bilgi.style.flexShrink = 1;
                bilgi.style.minWidth = 0;
                bilgi.Add(Ad(KodYazisi(p.t, p.e), 21, Color.Lerp(renkP, Color.white, 0.5f)));
                // Simulated stats with this candidate in the selected slot, used for the number
                // and the difference badge.
                var deneme = Dene(h, gemi, tur, sira, p.e.Id);
                var etki = Arayuz.Kutu("satir");
                string etiket;
                long deger, fark;
                // For lasers the number is the part's own damage per second and the badge the
                // change in whole-ship damage per second. For shields and thrusters both come from
                // the ship total: shield 5000 now and 5600 on trial shows 5600 with "+600". Extras
                // show only their description.
                if (p.t.Tur == EsyaTuru.Lazer)
                {
                    etiket = "Saniyede hasar";
                    deger = LazerDps(p.t, p.e.Yukseltme, deneme);
                    fark = Dps(deneme) - Dps(v);
                }
                else if (p.t.Tur == EsyaTuru.Kalkan)
                {
                    etiket = "Kalkan";
                    deger = deneme.Kalkan;
                    fark = deneme.Kalkan - v.Kalkan;
                }
                else if (p.t.Tur == EsyaTuru.Itici)
                {
                    etiket = "Hız";
                    deger = deneme.Hiz;
                    fark = deneme.Hiz - v.Hiz;
                }
                else
                {
                    etiket = null;
                    deger = 0;
                    fark = 0;
                }
                if (etiket != null)
                {
                    var simge = new Simge(Gorsel.EtkiSimgesi(etiket), Gorsel.EtkiRengi(etiket), 20);
                    simge.tooltip = etiket;
                    etki.Add(simge);
                    var sayi = Arayuz.Yazi(Arayuz.Sayi(deger), "yazi-deger");
                    sayi.style.fontSize = 19;
                    sayi.style.marginLeft = 6;
                    etki.Add(sayi);
                    // The badge appears only for a nonzero difference and uses the "−" sign
                    // character for losses.
                    if (fark != 0)
                        etki.Add(Gorsel.FarkRozeti((fark > 0 ? "+" : "−") + Arayuz.Sayi(Math.Abs(fark)), fark > 0 ? 1 : -1, 17));
                }
                else etki.Add(Metin(p.t.Aciklama, 17));
                bilgi.Add(etki);
                satir.Add(bilgi);

                var id = p.e.Id;
                var eskiId = takiliId;
                // If the slot holds something, a Cikar for the old item is sent first, then Tak.
                // Escorts send their index and the Eslikci type; equipment sends the ship id and
                // the slot type.
                var tak = Islem(tanim != null ? "DEĞİŞTİR" : "TAK", () =>
                {
                    if (eskiId != 0) o.HangarIslemi(HangarIslemTuru.Cikar, eskiId);
                    if (tur == YuvaTuru.Eslikci) o.HangarIslemi(HangarIslemTuru.Tak, id, sira, (int)YuvaTuru.Eslikci);
                    else o.HangarIslemi(HangarIslemTuru.Tak, id, gemi, (int)tur);
                }, renkP, yukseklik: 52);
                tak.style.minWidth = 96;
                tak.style.marginLeft = 6;
                satir.Add(tak);

                // Two-step sale: the first click stores this item's key and time and redraws as
                // "EMİN MİSİN?"; a second click before Guncelle clears it after 4 s sends Sat.
                var onayKimlik = "sat:" + id;
                var onayda = _satOnay == onayKimlik;
                var sat = Gorsel.Dugme(onayda ? "EMİN MİSİN?" : "SAT", () =>
                {
                    if (_satOnay == onayKimlik)
                    {
                        _satOnay = null;
                        o.HangarIslemi(HangarIslemTuru.Sat, id);
                        return;
                    }
                    _satOnay = onayKimlik;
                    _satOnayZamani = Time.unscaledTime;
                    _kirli = true;
                }, onayda ? Gorsel.Tehlike : Gorsel.Soluk, onayda, 52, 16);
                sat.style.marginLeft = 6;
                sat.style.minWidth = 64;
                satir.Add(sat);
                parcalar.Add(satir);
            }
            // With nothing suitable, a message and a shop link fill the list.
            if (uygunlar.Count == 0)
            {
                parcalar.Add(Metin("Depoda bu yuvaya uygun parça yok."));
                var git = MagazayaGit("MAĞAZADA BUL", KristalMagazasi.Sekme.Donanim);
                git.style.marginTop = 8;
                parcalar.Add(git);
            }
            pano.Add(panel);
        }

        /// <summary>
        /// onceki below 0 means no comparison; the previous fraction then equals the current one so
        /// no ghost bar is drawn. deger 1200 with onceki 1000 gives direction 1 and "+200".
        /// </summary>
        private static VisualElement Cubuk(string etiket, long deger, long onceki, float oran, float oncekiOran, Color renk, SimgeTuru simge)
        {
            string fark = null;
            int yon = 0;
            if (onceki >= 0 && onceki != deger)
            {
                var d = deger - onceki;
                yon = d > 0 ? 1 : -1;
                fark = (d > 0 ? "+" : "−") + Arayuz.Sayi(Math.Abs(d));
            }
            return Gorsel.DegerCubugu(etiket, Arayuz.Sayi(deger), oran, renk, simge, fark, yon,
                onceki >= 0 ? oncekiOran : oran);
        }

        // ── Filo ────────────────────────────────────────────────────────────────

        private void FiloSekmesi(OyunYoneticisi o)
        {
            var h = o.Hangar;
            // Ship switching is allowed only at the home station; off-station the hint turns gold
            // and the switch buttons are disabled.
            var istasyonda = o.IstasyondaMi();
            var ust = Arayuz.Kutu("satir");
            ust.style.flexShrink = 0;
            var bilgi = Metin(istasyonda
                    ? "Ev istasyonundasın: sahip olduğun gemiye geçebilirsin."
                    : "Gemi değiştirmek için ev istasyonunun güvenli bölgesine dön.",
                19, istasyonda ? default(Color?) : Gorsel.Altin);
            bilgi.style.flexGrow = 1;
            bilgi.style.flexShrink = 1;
            bilgi.style.marginRight = 12;
            ust.Add(bilgi);
            ust.Add(MagazayaGit("GEMİ MAĞAZASI", KristalMagazasi.Sekme.Gemi));
            _icerik.Add(ust);


            var liste = Gorsel.Kaydir();
            liste.style.flexGrow = 1;
            liste.style.marginTop = 10;
            _icerik.Add(liste);

            var kartlar = Arayuz.Kutu("satir");
            kartlar.style.flexWrap = Wrap.Wrap;
            kartlar.style.alignItems = Align.Stretch;
            kartlar.style.paddingTop = 4;
            kartlar.style.paddingLeft = 4;
            liste.Add(kartlar);

            var simdiki = GemiSinifi.Bul(o.AktifGemi);
            // Hull and speed maxima over all classes, starting at 1, scale the bars on every card
            // alike.
            var azami = 1f;
            var azamiHiz = 1f;
            foreach (var s in GemiSinifi.Hepsi)
            {
                azami = Mathf.Max(azami, s.Govde);
                azamiHiz = Mathf.Max(azamiHiz, s.Hiz);
            }
            // Cards follow the order of GemiSinifi.Hepsi; classes the player does not own are
            // skipped.
            foreach (var s in GemiSinifi.Hepsi)
            {
                if (!h.Gemiler.Contains(s.No)) continue;
                var aktif = s.No == o.AktifGemi;
                var takim = Renkler.Taraf(o.BenimTaraf);
                var sinif = s.Premium && s.Parlama != 0 ? GemiGorunumu.RgbRenk(s.Parlama) : takim;
                // Card width 32.3 % plus 0.9 % margin fits three cards per row.
                var gemi = Gorsel.Kart(s.Premium ? Color.Lerp(sinif, Gorsel.Altin, 0.45f) : sinif, null, aktif);
                gemi.style.width = new Length(32.3f, LengthUnit.Percent);
                gemi.style.marginRight = new Length(0.9f, LengthUnit.Percent);
                gemi.style.marginBottom = 12;
                gemi.style.minHeight = 330;
                if (s.Premium && !aktif) gemi.style.backgroundColor = new Color(0.075f, 0.05f, 0.13f, 0.97f);

                var ust2 = Arayuz.Kutu("satir");
                ust2.style.alignItems = Align.FlexStart;
                var sahne = Arayuz.Kutu("zsahne");
                sahne.style.width = new Length(46, LengthUnit.Percent);
                sahne.style.height = 150;
                sahne.Add(Gorsel.Hale(sinif, 250, s.Premium ? 0.5f : 0.3f));
                // Each card shows a small render from _onizleme.Kucuk for that class and side.
                var o3d = new Image
                {
                    image = _onizleme.Kucuk(s.No, o.BenimTaraf),
                    scaleMode = ScaleMode.ScaleToFit,
                    pickingMode = PickingMode.Ignore,
                };
                o3d.style.position = Position.Absolute;
                o3d.style.left = 0;
                o3d.style.right = 0;
                o3d.style.top = -6;
                o3d.style.bottom = -6;
                sahne.Add(o3d);
                ust2.Add(sahne);
                var sag = Arayuz.Kutu();
                sag.style.flexGrow = 1;
                sag.style.flexShrink = 1;
                sag.style.marginLeft = 8;
                sag.style.minWidth = 0;
                var sAd = Ad(Ortak.Metin.Buyuk(s.Ad), 27, Color.Lerp(sinif, Color.white, 0.5f));
                sAd.style.letterSpacing = 2;
                sag.Add(sAd);
                var rozetler = Arayuz.Kutu("satir");
                rozetler.style.flexWrap = Wrap.Wrap;
                rozetler.style.marginTop = 2;
                if (s.Premium) rozetler.Add(Gorsel.Rozet("PREMIUM", Gorsel.Altin, yildizli: true, simge: SimgeTuru.Yildiz8, yazi: 14));
                rozetler.Add(Gorsel.Rozet(aktif ? "ETKİN" : "SENDE", aktif ? Gorsel.Altin : Gorsel.Olumlu, aktif, SimgeTuru.Tik, 14));
                sag.Add(rozetler);
                // Entries 0 and 1 of GemiEtkileri, compared against the current ship, are used for
                // hull and speed; the difference shows only when Yon is nonzero.
                var etki = MagazaKatalogu.GemiEtkileri(s, simdiki);
                sag.Add(Gorsel.DegerCubugu(etki[0].Etiket, etki[0].Deger, s.Govde / azami,
                    Gorsel.EtkiRengi("Gövde"), SimgeTuru.Govde,
                    etki[0].Yon != 0 ? etki[0].Fark : null, etki[0].Yon, -1, 17));
                sag.Add(Gorsel.DegerCubugu(etki[1].Etiket, etki[1].Deger, s.Hiz / azamiHiz,
                    Gorsel.EtkiRengi("Hız"), SimgeTuru.Hiz,
                    etki[1].Yon != 0 ? etki[1].Fark : null, etki[1].Yon, -1, 17));
                sag.Add(Gorsel.DegerCubugu("Atış hızı", KristalMagazasi.AtisHiziMetni(s),
                    KristalMagazasi.AtisHiziOrani(s), new Color(1f, 0.72f, 0.4f), SimgeTuru.Sure, null, 0, -1, 17));
                ust2.Add(sag);
                gemi.Add(ust2);

                var slotlar = Arayuz.Kutu("satir");
                slotlar.style.flexWrap = Wrap.Wrap;
                slotlar.style.marginTop = 8;
                slotlar.Add(YuvaSayisi(SimgeTuru.LazerTopu, Gorsel.TurRengi(EsyaTuru.Lazer), "Lazer yuvası", s.LazerYuvasi));
                slotlar.Add(YuvaSayisi(SimgeTuru.Kalkan, Gorsel.TurRengi(EsyaTuru.Kalkan), "Jeneratör yuvası", s.KalkanYuvasi));
                slotlar.Add(YuvaSayisi(SimgeTuru.Onarim, Gorsel.TurRengi(EsyaTuru.Ek), "Ek yuva", s.EkYuva));
                slotlar.Add(YuvaSayisi(SimgeTuru.Eslikci, YuvaRengi(YuvaTuru.Eslikci), "Eşlikçi", s.Eslikci));
                gemi.Add(slotlar);

                if (!string.IsNullOrEmpty(s.Ozellik))
                {
                    var ozellik = Arayuz.Kutu("satir");
                    ozellik.style.marginTop = 4;
                    ozellik.style.alignItems = Align.FlexStart;
                    ozellik.Add(Gorsel.Rozet(Ortak.Metin.Buyuk(s.Ozellik),
                        s.Premium ? Gorsel.Altin : sinif, s.Premium, SimgeTuru.Yildiz8, 15));
                    var aciklama = Metin(s.OzellikAciklama, 17,
                        s.Premium ? new Color(1f, 0.88f, 0.6f) : null);
                    aciklama.style.flexShrink = 1;
                    aciklama.style.flexGrow = 1;
                    ozellik.Add(aciklama);
                    gemi.Add(ozellik);
                }

                gemi.Add(Arayuz.Kutu("bosluk"));
                // Copied to a local so the closure keeps this class's number.
                var sNo = s.No;
                // Non-active ships get a switch button through Islem, so a successful switch
                // celebrates; the active ship links back to the Gemi tab.
                if (!aktif)
                {
                    var sec = Islem("BU GEMİYE GEÇ",
                        () => o.HangarIslemi(HangarIslemTuru.GemiSec, sNo), sinif, yukseklik: 52, yazi: 20);
                    sec.style.marginTop = 8;
                    sec.SetEnabled(istasyonda);
                    gemi.Add(sec);
                }
                else
                {
                    var git2 = Gorsel.SimgeliDugme(SimgeTuru.Donanim, "GEMİ VE DONANIM",
                        () => { _sekme = Sekme.Gemi; _kirli = true; }, Vurgu, false, 52);
                    git2.style.marginTop = 8;
                    gemi.Add(git2);
                }
                kartlar.Add(gemi);
            }
        }

        /// <summary>
        /// Number badge with the slot kind given as tooltip.
        /// </summary>
        private static VisualElement YuvaSayisi(SimgeTuru simge, Color renk, string ipucu, int n)
        {
            var r = Gorsel.Rozet(n.ToString(), renk, simge: simge, yazi: 18);
            r.tooltip = ipucu;
            return r;
        }

        // ── Atölye ──────────────────────────────────────────────────────────────

        private void AtolyeSekmesi(OyunYoneticisi o)
        {
            var h = o.Hangar;
            var satir = Arayuz.Kutu("satir");
            satir.style.alignItems = Align.Stretch;
            satir.style.flexGrow = 1;
            satir.style.minHeight = 0;
            _icerik.Add(satir);

            // Left column (27 %) holds ore totals and the upgrade rules; the right side is a
            // scrolling item list.
            var sol = Arayuz.Kutu();
            sol.style.width = new Length(27, LengthUnit.Percent);
            sol.style.flexShrink = 0;
            sol.style.marginRight = 12;

            var madenler = Panel(Vurgu);
            madenler.Add(Gorsel.BolumBasligi("MADENLER", Vurgu));
            for (var i = 0; i < 3; i++)
            {
                var satir2 = Arayuz.Kutu("satir");
                satir2.style.marginTop = 6;
                satir2.Add(new Simge(SimgeTuru.Maden, MadenRenkleri[i], 30));
                var ad = Metin(Atolye.MadenAdi((Maden)i), 20,
                    Color.Lerp(MadenRenkleri[i], Color.white, 0.4f));
                ad.style.marginLeft = 8;
                satir2.Add(ad);
                satir2.Add(Arayuz.Kutu("bosluk"));
                var deger = Arayuz.Yazi(Arayuz.Sayi(h.Madenler[i]), "yazi-deger");
                deger.style.fontSize = 24;
                satir2.Add(deger);
                madenler.Add(satir2);
            }
            var aciklama = Metin("Madenler Karanlık gemilerinden ve maden kayalarından toplanır; yükseltmede ve bazı mağaza ürünlerinde harcanır.");
            aciklama.style.marginTop = 8;
            madenler.Add(aciklama);
            sol.Add(madenler);
            var kural = Panel(Gorsel.Altin);
            kural.style.flexGrow = 1;
            kural.Add(Gorsel.BolumBasligi("YÜKSELTME NASIL İŞLER", Gorsel.Altin));
            kural.Add(Metin("Her kademe parçanın etkisini %3 artırır (en çok +10). Bedeli bellidir, sonucu kesindir: başarısızlık yoktur. Takılı parçayı yükseltince gemin hemen güçlenir."));
            sol.Add(kural);
            satir.Add(sol);

            var liste = Gorsel.Kaydir();
            liste.style.flexGrow = 1;
            liste.style.flexShrink = 1;
            satir.Add(liste);

            // An empty depot shows a placeholder whose button opens the shop and sets the shop tab
            // name afterwards.
            if (h.Esyalar.Count == 0)
                liste.Add(Durumlar.Bos(SimgeTuru.Depo, Vurgu, "DEPO BOŞ",
                    "Lazer, jeneratör ve ek donanım mağazada satılır; aldığın parça buraya gelir.",
                    "MAĞAZAYA GİT", () => { OyunYoneticisi.O.MagazayaGit(); KristalMagazasi.AcilacakSekmeAdi = "magaza-donanim"; }));

            // Installed items come first, then by type, then by definition number, highest first.
            foreach (var e in h.Esyalar
                         .OrderByDescending(x => h.Takili(x.Id))
                         .ThenBy(x => EsyaTanimi.Bul(x.No).Tur)
                         .ThenByDescending(x => x.No))
            {
                var t = EsyaTanimi.Bul(e.No);
                var renk = Gorsel.TurRengi(t.Tur);
                var kart = Gorsel.Kart(renk, null);
                kart.AddToClassList("satir");
                kart.style.flexDirection = FlexDirection.Row;
                kart.style.marginBottom = 8;
                kart.style.paddingTop = kart.style.paddingBottom = 8;
                kart.style.marginRight = 6;
                kart.Add(Gorsel.SimgeKaresi(Gorsel.EsyaSimgesi(t), renk, 72, kademe: t.Kademe));

                var govde = Arayuz.Kutu();
                govde.style.marginLeft = 12;
                govde.style.width = new Length(34f, LengthUnit.Percent);
                govde.style.flexShrink = 1;
                var adSatiri = Arayuz.Kutu("satir");
                var eAd = Ad(t.Ad, 22, Color.Lerp(renk, Color.white, 0.5f));
                eAd.style.flexShrink = 1;
                eAd.style.marginRight = 8;
                adSatiri.Add(eAd);
                if (h.Takili(e.Id)) adSatiri.Add(Gorsel.Rozet("TAKILI", Gorsel.Olumlu, simge: SimgeTuru.Tik, yazi: 14));
                govde.Add(adSatiri);
                var rozetler = Arayuz.Kutu("satir");
                rozetler.style.marginTop = 5;
                // One block per upgrade level up to the maximum, gold up to the current level.
                for (var k = 1; k <= Atolye.EnYuksekYukseltme; k++)
                {
                    var blok = Arayuz.Kutu();
                    blok.style.width = 20;
                    blok.style.height = 9;
                    blok.style.marginRight = 3;
                    Gorsel.Kose(blok, 3);
                    blok.style.backgroundColor = k <= e.Yukseltme ? Gorsel.Altin : new Color(1, 1, 1, 0.10f);
                    rozetler.Add(blok);
                }
                var yukRozet = Arayuz.Yazi("+" + e.Yukseltme, "yazi-deger");
                yukRozet.style.fontSize = 19;
                yukRozet.style.marginLeft = 6;
                yukRozet.style.color = Gorsel.Altin;
                rozetler.Add(yukRozet);
                govde.Add(rozetler);
                kart.Add(govde);

                var eylem = Arayuz.Kutu();
                eylem.style.flexGrow = 1;
                eylem.style.flexShrink = 1;
                eylem.style.marginLeft = 10;
                eylem.style.minWidth = 0;
                // At or above the maximum no cost or button is shown, only the "EN ÜST" badge.
                var enSon = e.Yukseltme >= Atolye.EnYuksekYukseltme;
                var etki = Arayuz.Kutu("satir");
                etki.style.flexWrap = Wrap.Wrap;
                etki.Add(Metin(Deger(t, e.Yukseltme), 19, Color.white));
                // The next-level preview is skipped for extras because their Deger is only a
                // description.
                if (!enSon && t.Tur != EsyaTuru.Ek)
                {
                    var ok = new Simge(SimgeTuru.Hiz, Gorsel.Olumlu, 18);
                    ok.style.marginLeft = 8;
                    ok.style.marginRight = 8;
                    etki.Add(ok);
                    etki.Add(Metin(Deger(t, e.Yukseltme + 1), 19, Gorsel.Olumlu));
                }
                eylem.Add(etki);
                if (!enSon)
                {
                    // Costs are for the next level (current + 1); a cost badge turns red when the
                    // known credit or that ore stock is short, while the button stays enabled
                    // either way.
                    var hk = e.Yukseltme + 1;
                    var kredi = Atolye.YukseltmeKredisi(t, hk);
                    var maden = Atolye.YukseltmeMadeni(hk);
                    var satirMaliyet = Arayuz.Kutu("satir");
                    satirMaliyet.style.flexWrap = Wrap.Wrap;
                    satirMaliyet.style.marginTop = 4;
                    satirMaliyet.Add(Gorsel.Rozet(Arayuz.Sayi(kredi),
                        o.Bilgi != null && o.Bilgi.Kredi < kredi ? Gorsel.Tehlike : Gorsel.Altin, simge: SimgeTuru.Kredi));
                    for (var i = 0; i < 3; i++)
                        if (maden[i] > 0)
                            satirMaliyet.Add(Gorsel.Rozet(maden[i] + " " + Atolye.MadenAdi((Maden)i),
                                h.Madenler[i] < maden[i] ? Gorsel.Tehlike : MadenRenkleri[i], simge: SimgeTuru.Maden));
                    eylem.Add(satirMaliyet);
                    kart.Add(eylem);
                    var id = e.Id;
                    // Uses Islem so a successful upgrade bursts from this button.
                    var yukselt = Islem("YÜKSELT +" + hk,
                        () => o.HangarIslemi(HangarIslemTuru.Yukselt, id), Gorsel.Altin, yukseklik: 56, yazi: 20);
                    yukselt.style.minWidth = 170;
                    yukselt.style.marginLeft = 8;
                    kart.Add(yukselt);
                }
                else
                {
                    kart.Add(eylem);
                    kart.Add(Gorsel.Rozet("EN ÜST", Gorsel.Altin, yildizli: true, simge: SimgeTuru.Yildiz8, yazi: 18));
                }
                liste.Add(kart);
            }
        }

        // ── Eşlikçiler ──────────────────────────────────────────────────────────

        private void EslikciSekmesi(OyunYoneticisi o)
        {
            var h = o.Hangar;
            var gemi = GemiSinifi.Bul(o.AktifGemi);
            var liste = Gorsel.Kaydir();
            liste.style.flexGrow = 1;
            _icerik.Add(liste);

            var ust = Arayuz.Kutu("satir");
            var bilgi = Metin("Eşlikçiler geminin çevresinde uçar; her biri bir lazer ya da kalkan taşır. " +
                              gemi.Ad + " en çok " + gemi.Eslikci + " eşlikçi götürebilir.", 19);
            bilgi.style.flexShrink = 1;
            bilgi.style.flexGrow = 1;
            bilgi.style.marginRight = 12;
            ust.Add(bilgi);
            // The shop link shows while fewer than five escorts are owned, matching the five
            // places drawn below.
            if (h.Eslikciler.Count < 5)
                ust.Add(MagazayaGit("EŞLİKÇİ MAĞAZASI", KristalMagazasi.Sekme.Donanim));
            liste.Add(ust);

            liste.Add(Gorsel.BolumBasligi("DİZİLİM", Vurgu));
            var kartlar = Arayuz.Kutu("satir");
            kartlar.style.alignItems = Align.Stretch;
            // Four formation cards for values 0..3; only the first three get a right margin.
            for (var i = 0; i < 4; i++)
            {
                var d = (Dizilim)i;
                var acik = h.Dizilim == i;
                var dizilimNo = i;
                // Clicking sends DizilimSec and zeroes the burst point; the press time is not
                // refreshed here, so a burst plays only if an Islem button was pressed in the last
                // 4 s.
                var k = Gorsel.Kart(acik ? Gorsel.Altin : Vurgu,
                    () => { _islemNoktasi = Vector2.zero; o.HangarIslemi(HangarIslemTuru.DizilimSec, dizilimNo); }, acik);
                k.style.flexGrow = 1;
                k.style.flexBasis = 0;
                k.style.marginRight = i < 3 ? 10 : 0;
                k.style.minHeight = 118;
                var govde = Arayuz.Kutu("satir");
                govde.Add(new DizilimSimgesi(d, acik ? Gorsel.Altin : Vurgu, 62));
                var yazilar = Arayuz.Kutu();
                yazilar.style.marginLeft = 10;
                yazilar.style.flexShrink = 1;
                yazilar.Add(Ad(Ortak.Metin.Buyuk(Atolye.DizilimAdi(d)), 22, acik ? Gorsel.AltinAcik : Color.white));
                yazilar.Add(Metin(Atolye.DizilimAciklama(d), 18));
                govde.Add(yazilar);
                k.Add(govde);
                if (acik) k.Add(Gorsel.Rozet("SEÇİLİ", Gorsel.Altin, yildizli: true, simge: SimgeTuru.Tik, yazi: 15));
                kartlar.Add(k);
            }
            liste.Add(kartlar);

            liste.Add(Gorsel.BolumBasligi("EŞLİKÇİLER", YuvaRengi(YuvaTuru.Eslikci),
                h.Eslikciler.Count + " / 5"));
            // Uninstalled lasers and shields sorted by definition number and then upgrade, highest
            // first; every empty escort place offers the first three of this same list.
            var uygunParcalar = h.Eslikciler == null ? null : h.Esyalar
                .Where(e => !h.Takili(e.Id))
                .Select(e => new { e, t = EsyaTanimi.Bul(e.No) })
                .Where(x => x.t.Tur == EsyaTuru.Lazer || x.t.Tur == EsyaTuru.Kalkan)
                .OrderByDescending(x => x.t.No).ThenByDescending(x => x.e.Yukseltme).ToList();
            var satirList = Arayuz.Kutu("satir");
            satirList.style.flexWrap = Wrap.Wrap;
            satirList.style.alignItems = Align.Stretch;
            // Five places: acik means owned, ucar means owned and within this ship's capacity.
            for (var sira = 0; sira < 5; sira++)
            {
                var acik = sira < h.Eslikciler.Count;
                var ucar = acik && sira < gemi.Eslikci;
                var renk = ucar ? YuvaRengi(YuvaTuru.Eslikci) : Gorsel.Soluk;
                var ic = Gorsel.Kart(renk, null);
                ic.style.width = new Length(19.2f, LengthUnit.Percent);
                ic.style.marginRight = new Length(0.8f, LengthUnit.Percent);
                ic.style.marginBottom = 10;
                ic.style.minHeight = 250;
                if (!acik) ic.style.opacity = 0.7f;
                var satir2 = Arayuz.Kutu("satir");
                satir2.Add(new Simge(SimgeTuru.Eslikci, renk, 34));
                var baslik = Ad((sira + 1) + ". EŞLİKÇİ", 20, Color.Lerp(renk, Color.white, 0.5f));
                baslik.style.marginLeft = 8;
                baslik.style.flexShrink = 1;
                satir2.Add(baslik);
                ic.Add(satir2);
                if (!acik)
                {
                    ic.Add(Metin("Bu eşlikçiyi henüz almadın."));
                    ic.Add(Arayuz.Kutu("bosluk"));
                    // Only the first unowned place gets a shop link.
                    if (sira == h.Eslikciler.Count)
                        ic.Add(MagazayaGit("MAĞAZADA BUL", KristalMagazasi.Sekme.Donanim));
                }
                else
                {
                    if (!ucar) ic.Add(Gorsel.Rozet("Bu gemide uçmaz", Gorsel.Tehlike, simge: SimgeTuru.Yok, yazi: 15));
                    // The escort's assigned item is looked up; a null result shows the empty-place
                    // choices.
                    var esya = h.Esya(h.Eslikciler[sira].Esya);
                    if (esya != null)
                    {
                        var t = EsyaTanimi.Bul(esya.No);
                        var renkT = Gorsel.TurRengi(t.Tur);
                        var satir = Arayuz.Kutu("satir");
                        satir.style.marginTop = 8;
                        satir.Add(Gorsel.SimgeKaresi(Gorsel.EsyaSimgesi(t), renkT, 72, kademe: t.Kademe));
                        var ozet = Arayuz.Kutu();
                        ozet.style.marginLeft = 10;
                        ozet.style.flexShrink = 1;
                        ozet.Add(Ad(KodYazisi(t, esya), 22, Color.Lerp(renkT, Color.white, 0.5f)));
                        ozet.Add(Metin(Deger(t, esya.Yukseltme), 18, Color.white));
                        satir.Add(ozet);
                        ic.Add(satir);
                        ic.Add(Arayuz.Kutu("bosluk"));
                        var id = esya.Id;
                        ic.Add(Islem("ÇIKAR", () => o.HangarIslemi(HangarIslemTuru.Cikar, id),
                            Gorsel.Tehlike, dolu: false, yukseklik: 48, yazi: 19));
                    }
                    else
                    {
                        var etiket = Metin("boş · depodan tak:");
                        etiket.style.marginTop = 4;
                        ic.Add(etiket);
                        // Copied so each button's closure keeps the index of its own place.
                        var takSira = sira;
                        foreach (var b in uygunParcalar.Take(3))
                        {
                            var id = b.e.Id;
                            var renkB = Gorsel.TurRengi(b.t.Tur);
                            var buton = Islem("TAK " + KodYazisi(b.t, b.e),
                                () => o.HangarIslemi(HangarIslemTuru.Tak, id, takSira, (int)YuvaTuru.Eslikci), renkB,
                                dolu: true, yukseklik: 46, yazi: 18);
                            buton.style.marginTop = 6;
                            ic.Add(buton);
                        }
                        if (uygunParcalar.Count == 0)
                            ic.Add(Metin("Depoda boş lazer/kalkan yok."));
                    }
                }
                satirList.Add(ic);
            }
            liste.Add(satirList);
        }


        // ── Yarıklar (istasyon izi) ─────────────────────────────────────────────

        private void YarikSekmesi(OyunYoneticisi o)
        {
            var h = o.Hangar;
            // Level defaults to 1 when player info is missing.
            var seviye = o.Bilgi?.Seviye ?? 1;
            var istasyonda = o.IstasyondaMi();
            var liste = Gorsel.Kaydir();
            liste.style.flexGrow = 1;
            _icerik.Add(liste);
            liste.Add(Metin("Yarıklar Karanlık'ın açtığı cep evrenlerdir: dalga dalga sürü, sonunda bekçi. Her pilotun "
                            + 3 +
                            " can hakkı var. Grubun istasyondaysa seninle birlikte girer.", 19));
            var satir = Arayuz.Kutu("satir");
            satir.style.marginTop = 10;
            satir.style.alignItems = Align.Stretch;
            var kirmizi = new Color(1f, 0.5f, 0.74f);
            // One card per rift definition; it is locked while the player's level is below the
            // requirement, and only cards with Kademe below 3 get a right margin.
            foreach (var t in YarikTanimi.Hepsi)
            {
                var kilitli = seviye < t.Seviye;
                var renk = kilitli ? Gorsel.Soluk : kirmizi;
                var kart = Gorsel.Kart(renk, null);
                kart.style.flexGrow = 1;
                kart.style.flexBasis = 0;
                kart.style.marginRight = t.Kademe < 3 ? 12 : 0;
                kart.style.minHeight = 500;
                kart.style.backgroundColor = new Color(0.07f, 0.03f, 0.09f, 0.97f);
                var sahne = Arayuz.Kutu("zsahne");
                sahne.style.height = 120;
                sahne.Add(Gorsel.Hale(renk, 240, 0.45f));
                sahne.Add(new Simge(SimgeTuru.Girdap, renk, 96));
                kart.Add(sahne);
                var ad = Ad(Ortak.Metin.Buyuk(t.Ad), 30, Color.Lerp(renk, Color.white, 0.4f));
                ad.style.unityTextAlign = TextAnchor.MiddleCenter;
                ad.style.letterSpacing = 3;
                kart.Add(ad);
                var rozetler = Arayuz.Kutu("satir");
                rozetler.style.flexWrap = Wrap.Wrap;
                rozetler.style.justifyContent = Justify.Center;
                rozetler.style.marginTop = 6;
                rozetler.Add(Gorsel.Rozet("Seviye " + t.Seviye + "+", kilitli ? Gorsel.Tehlike : Gorsel.Soluk,
                    simge: kilitli ? SimgeTuru.Kilit : SimgeTuru.Yok));
                rozetler.Add(Gorsel.Rozet(t.ToplamDalga + " dalga", kirmizi));
                rozetler.Add(Gorsel.Rozet("bekçi: " + NpcTuru.Bul(t.Patron).Ad, kirmizi));
                kart.Add(rozetler);
                kart.Add(Gorsel.BolumBasligi("ÖDÜL (her katılana)", Gorsel.Altin));
                var odul = Arayuz.Kutu("satir");
                odul.style.flexWrap = Wrap.Wrap;
                odul.Add(Gorsel.Rozet(Arayuz.Sayi(t.OdulKredi), Gorsel.Altin, simge: SimgeTuru.Kredi, yazi: 17));
                odul.Add(Gorsel.Rozet(Arayuz.Sayi(t.OdulDeneyim) + " deneyim", Vurgu, yazi: 17));
                for (var m = 0; m < 3; m++)
                    if (t.OdulMaden[m] > 0)
                        odul.Add(Gorsel.Rozet(t.OdulMaden[m] + " " + Atolye.MadenAdi((Maden)m), MadenRenkleri[m],
                            simge: SimgeTuru.Maden, yazi: 17));
                odul.Add(Gorsel.Rozet(Arayuz.Sayi(t.OdulPuan) + " sezon puanı", Gorsel.Mor, simge: SimgeTuru.Sezon, yazi: 17));
                kart.Add(odul);
                kart.Add(Gorsel.BolumBasligi("ANAHTAR", kirmizi));
                var anahtar = Arayuz.Kutu("satir");
                anahtar.Add(new Simge(SimgeTuru.Anahtar, kirmizi, 40) { Kademe = t.Kademe });
                // Keys are indexed by Kademe - 1, so tier 1 reads index 0.
                var sayi = h.Anahtarlar[t.Kademe - 1];
                var ad2 = Ad("Elinde: " + sayi, 24, sayi > 0 ? Color.white : Gorsel.Soluk);
                ad2.style.marginLeft = 10;
                anahtar.Add(ad2);
                kart.Add(anahtar);
                // Key price text comes from Bedel with the rift's credit and ore costs.
                kart.Add(Metin("Anahtar mağazada satılır: " + Bedel(t.AnahtarKredisi, t.AnahtarMadeni),
                    17, null));
                kart.Add(Arayuz.Kutu("bosluk"));
                var k = t.Kademe;
                var magaza = MagazayaGit("ANAHTAR MAĞAZASI", KristalMagazasi.Sekme.Muhimmat);
                magaza.style.marginTop = 8;
                kart.Add(magaza);
                // The label follows the station state; the button is enabled only when unlocked,
                // at the station and holding at least one key.
                var katil = Islem(istasyonda ? "YARIĞI AÇ" : "İSTASYONA DÖN",
                    () => o.HangarIslemi(HangarIslemTuru.YarikAc, k), kirmizi, yukseklik: 58, yazi: 22);
                katil.style.marginTop = 8;
                katil.SetEnabled(!kilitli && istasyonda && sayi > 0);
                kart.Add(katil);
                satir.Add(kart);
            }
            liste.Add(satir);
        }

        // ── Mühimmat ────────────────────────────────────────────────────────────

        private void MuhimmatSekmesi(OyunYoneticisi o)
        {
            var ustBilgi = Arayuz.Kutu("satir");
            ustBilgi.style.flexShrink = 0;
            var bilgi = Metin("Mühimmat sarf malzemesidir: lazer mühimmatı her yaylımda (lazer başına 1), roket her atışta, mayın her bırakışta tükenir. Seçili lazer mühimmatı biterse Çakmak'a, o da biterse düşük hasarlı yedek ışına geçilir.");
            bilgi.style.flexShrink = 1;
            bilgi.style.flexGrow = 1;
            bilgi.style.marginRight = 12;
            ustBilgi.Add(bilgi);
            ustBilgi.Add(MagazayaGit("MÜHİMMAT MAĞAZASI", KristalMagazasi.Sekme.Muhimmat));
            _icerik.Add(ustBilgi);
            // Without server support only the info row and a note are shown.
            if (!o.MuhimmatDestekli)
            {
                _icerik.Add(Metin("Bu sunucu mühimmat sistemini henüz desteklemiyor.", 19));
                return;
            }

            var uc = Arayuz.Kutu("satir");
            uc.style.flexGrow = 1;
            uc.style.alignItems = Align.Stretch;
            uc.style.marginTop = 8;
            uc.style.minHeight = 0;
            _icerik.Add(uc);
            var sira = 0;
            // Three columns for laser, rocket and mine; the sira++ < 2 test gives only the first
            // two a right margin.
            foreach (var (tur, baslik) in new[]
                     {
                         (MuhimmatTuru.Lazer, "LAZER MÜHİMMATI YUVASI"),
                         (MuhimmatTuru.Roket, "ROKET YUVASI"),
                         (MuhimmatTuru.Mayin, "MAYIN YUVASI"),
                     })
            {
                // The selected definition for this type; a rocket or mine with zero stock is shown
                // as empty, while the laser keeps its selection even at zero.
                var tanim = MuhimmatTanimi.Bul((int)o.SeciliMuhimmat(tur));
                // Mayın/roket varsayılan olarak 0 gelebilir; stokta olmayandan otomatik seçme.
                if (tanim != null && tur != MuhimmatTuru.Lazer && o.MuhimmatAdet(tanim.No) <= 0) tanim = null;
                var renk = tanim != null ? Gorsel.MuhimmatRengi(tanim) : Gorsel.Soluk;
                var sutun = Arayuz.Kutu();
                sutun.style.flexGrow = 1;
                sutun.style.flexBasis = 0;
                sutun.style.minWidth = 0;
                if (sira++ < 2) sutun.style.marginRight = 12;

                var takili = Gorsel.Kart(renk, null, true);
                takili.style.flexDirection = FlexDirection.Row;
                takili.style.alignItems = Align.Center;
                takili.style.flexShrink = 0;
                // Lasers pick their icon variant from Gorsel, other types from No, and 0 is used
                // when nothing is selected.
                takili.Add(Gorsel.SimgeKaresi(Gorsel.MuhimmatSimgesi(tur), renk, 84, tanim == null ? 0 : tur == MuhimmatTuru.Lazer ? tanim.Gorsel : tanim.No));
                var gov = Arayuz.Kutu();
                gov.style.marginLeft = 12;
                gov.style.flexShrink = 1;
                gov.style.flexGrow = 1;
                var etiket = Metin(baslik, 16, Gorsel.Soluk);
                etiket.style.letterSpacing = 2;
                gov.Add(etiket);
                // Title is the selected ammo, "Yedek Işın" for an empty laser slot, or "BOŞ".
                gov.Add(Ad((tanim != null ? Ortak.Metin.Buyuk(tanim.Ad) : tur == MuhimmatTuru.Lazer ? Ortak.Metin.Buyuk("Yedek Işın") : "BOŞ"), 28,
                    Color.Lerp(renk, Color.white, 0.45f)));
                if (tanim != null) gov.Add(Gorsel.Rozet("Stok: " + Arayuz.Sayi(o.MuhimmatAdet(tanim.No)), Gorsel.Olumlu));
                takili.Add(gov);
                sutun.Add(takili);

                var liste = Gorsel.Kaydir();
                liste.style.flexGrow = 1;
                liste.style.flexShrink = 1;
                liste.style.marginTop = 8;
                sutun.Add(liste);
                // Lists every definition of this type; only in-stock, unselected ones get a click
                // handler, and the (Action)null cast gives both branches of the conditional one
                // type.
                foreach (var t in MuhimmatTanimi.Hepsi)
                {
                    if (t.Tur != tur) continue;
                    var adet = o.MuhimmatAdet(t.No);
                    var secili = tanim != null && t.No == tanim.No;
                    var renkT = Gorsel.MuhimmatRengi(t);
                    var kart = Gorsel.Kart(secili ? Gorsel.Altin : renkT,
                        adet > 0 && !secili ? () => o.MuhimmatSec(t.No) : (Action)null, secili);
                    kart.style.flexDirection = FlexDirection.Row;
                    kart.style.alignItems = Align.Center;
                    kart.style.marginBottom = 7;
                    kart.style.marginRight = 6;
                    kart.style.marginLeft = 2;
                    kart.style.marginTop = 2;
                    kart.style.paddingTop = kart.style.paddingBottom = 7;
                    // Out-of-stock cards are dimmed and read "Stokta yok".
                    if (adet <= 0) kart.style.opacity = 0.55f;
                    kart.Add(Gorsel.SimgeKaresi(Gorsel.MuhimmatSimgesi(tur), renkT, 62, tur == MuhimmatTuru.Lazer ? t.Gorsel : t.No));
                    var govde = Arayuz.Kutu();
                    govde.style.marginLeft = 10;
                    govde.style.flexGrow = 1;
                    govde.style.flexShrink = 1;
                    govde.style.minWidth = 0;
                    var adSatiri = Arayuz.Kutu("satir");
                    var ad = Ad(t.Ad, 22, Color.Lerp(renkT, Color.white, 0.5f));
                    ad.style.marginRight = 8;
                    adSatiri.Add(ad);
                    if (t.Premium) adSatiri.Add(new Simge(SimgeTuru.Yildiz8, Gorsel.Altin, 18));
                    govde.Add(adSatiri);
                    var rozetler = Arayuz.Kutu("satir");
                    rozetler.style.flexWrap = Wrap.Wrap;
                    rozetler.style.marginTop = 2;
                    rozetler.Add(Gorsel.Rozet(Gorsel.MuhimmatGorevi(t), renkT, yazi: 14));
                    // Only the first effect from MuhimmatEtkileri is shown as a badge.
                    var etki = MagazaKatalogu.MuhimmatEtkileri(t, false)[0];
                    rozetler.Add(Gorsel.Rozet(etki.Etiket + " " + etki.Deger, Gorsel.EtkiRengi(etki.Etiket), yazi: 14));
                    govde.Add(rozetler);
                    kart.Add(govde);
                    var sag = Arayuz.Kutu();
                    sag.style.alignItems = Align.FlexEnd;
                    sag.style.marginLeft = 6;
                    sag.style.flexShrink = 0;
                    var adetY = Arayuz.Yazi(Arayuz.Sayi(adet), "yazi-deger");
                    adetY.style.fontSize = 22;
                    adetY.style.color = adet > 0 ? Color.white : Gorsel.Soluk;
                    sag.Add(adetY);
                    if (secili) sag.Add(Gorsel.Rozet("SEÇİLİ", Gorsel.Altin, yildizli: true, simge: SimgeTuru.Tik, yazi: 14));
                    else if (adet > 0) sag.Add(Gorsel.Rozet("YUVAYA SEÇ", renkT, yazi: 14));
                    else sag.Add(Gorsel.Rozet("Stokta yok", Gorsel.Soluk, yazi: 14));
                    kart.Add(sag);
                    liste.Add(kart);
                }
                uc.Add(sutun);
            }
        }

    }
}
