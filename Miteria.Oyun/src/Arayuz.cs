/*
 * Builds the game's whole UI Toolkit tree in Awake and drives it every frame in Update. Awake
 * loads fonts and a PanelSettings asset, adds a UIDocument, and stacks three full-screen layers
 * (world, HUD, screen) under a root that ignores picking. Each panel object is then built against
 * one of these layers. Update reads OyunYoneticisi.O and calls each panel's Guncelle in a fixed
 * order, showing the HUD layer only while in game. Static helpers build labels, boxes, bars and
 * dot-grouped numbers, EkranAc forces a named screen open for testing, and TasmaTara, UstundeMi
 * and DunyadanPanele serve overflow checks and coordinate conversion.
 */
using Miteria.Ortak;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>
    /// Oyunun arayüzü (UI Toolkit). Katmanlar: dünya, hud, ekran.
    /// </summary>
    public sealed class Arayuz : MonoBehaviour
    {
        /// <summary>
        /// Shared by every panel; they stay null when the resource is missing, which is why every
        /// font use below checks for null first.
        /// </summary>
        public static Font YaziGovde;
        public static Font YaziKalin;
        public static Font YaziBaslik;

        /// <summary>
        /// Stays null if Awake stops early; Update then does nothing, because it returns while Kok
        /// is null.
        /// </summary>
        public VisualElement Kok { get; private set; }
        public VisualElement DunyaKatmani { get; private set; }
        public VisualElement HudKatmani { get; private set; }
        public VisualElement EkranKatmani { get; private set; }
        public IPanel Panel => Kok != null ? Kok.panel : null;

        /// <summary>Bir yazı alanı (ad alanı, parola vb.) odaklanmış mı?</summary>
        public bool YaziYaziliyor => (Panel?.focusController?.focusedElement as VisualElement) is TextField
            || ((Panel?.focusController?.focusedElement as VisualElement)?.GetFirstAncestorOfType<TextField>() != null);

        private UIDocument _belge;
        private GirisEkrani _giris;
        private OyunHud _hud;
        private HangarEkrani _hangar;
        private SohbetPaneli _sohbet;
        private GrupPaneli _grup;
        private KlanPenceresi _klan;
        private ArkadasPenceresi _arkadas;
        private GalaksiHaritasi _galaksi;
        private DokunmatikPanel _dokunmatik;
        private GorevIzleyici _gorevIzleyici;
        private GorevPenceresi _gorev;
        private SiralamaPenceresi _siralama;
        private AyarlarPenceresi _ayarlar;
        private SikayetPenceresi _sikayet;
        private OyuncuMenusu _menu;
        private KristalMagazasi _magaza;
        private Rehber _rehber;
        private Gecis _gecis;
        private YenidenBaglanmaKaplamasi _yeniden;
        private Ipucu _ipucu;
        /// <summary>
        /// Kept after Awake so OlcekUygula can change the scale again later, for example after a
        /// settings change.
        /// </summary>
        private PanelSettings _panel;
        private KlavyeKaydirma _klavye;

        private void Awake()
        {
            YaziGovde = Resources.Load<Font>("Yazilar/Rajdhani-SemiBold");
            YaziKalin = Resources.Load<Font>("Yazilar/Rajdhani-Bold");
            YaziBaslik = Resources.Load<Font>("Yazilar/Exo2");
            PanelSettings panelAyari = Resources.Load<PanelSettings>("UI/MiteriaPanel");
            // Without panel settings no UIDocument is created, so every layer and panel field
            // stays null.
            if (panelAyari == null)
            {
                Debug.LogError("[Miteria] panel ayarı yok (Kurulum çalıştırılmalı)");
                return;
            }
            // The UIDocument is added at runtime so that panelSettings is assigned before
            // rootVisualElement is read.
            _belge = gameObject.AddComponent<UIDocument>();
            _belge.panelSettings = panelAyari;
            Kok = _belge.rootVisualElement;
            StyleSheet sac = Resources.Load<StyleSheet>("UI/Miteria");
            if (sac != null) Kok.styleSheets.Add(sac);
            Kok.AddToClassList("kok");
            Kok.pickingMode = PickingMode.Ignore; // boş alanlar oyuna gitsin
            if (YaziGovde != null)
                Kok.style.unityFontDefinition = FontDefinition.FromFont(YaziGovde);

            // Arayüz sesi: gerçek buton olanlar hangi yerden geldiğinden bağımsız burada duyuluyor.
            Kok.RegisterCallback<ClickEvent>(e => { if (e.target is Button && Ses.O != null) Ses.O.Cal("tik", 0.5f); },
                TrickleDown.TrickleDown);

            gameObject.AddComponent<DilKatmani>().Kur(Kok);
            // Children added later draw on top, so the order gives world under HUD under screen,
            // and the tooltip added last in Awake covers all of them.
            DunyaKatmani = Katman("dunya");
            HudKatmani = Katman("hud");
            EkranKatmani = Katman("ekran");
            // Sığmayan metinler sıkışınca küçültülüyor.
            gameObject.AddComponent<MetinSigdirici>().Kur(Kok, HudKatmani, EkranKatmani);
            // Construction order matters: GorevIzleyici later attaches to _hud.SagSutun, and
            // GrupPaneli takes _sohbet.Kok, so both sources must exist first.
            _hud = new OyunHud(this);
            _sohbet = new SohbetPaneli(HudKatmani);
            _grup = new GrupPaneli(HudKatmani, _sohbet.Kok);
            // One ship preview is shared by the hangar and the crystal shop.
            GemiOnizleme onizleme = GemiOnizleme.Olustur(transform);
            _hangar = new HangarEkrani(this, onizleme);
            _klan = new KlanPenceresi(EkranKatmani);
            _arkadas = new ArkadasPenceresi(EkranKatmani);
            _galaksi = new GalaksiHaritasi(EkranKatmani);
            _dokunmatik = new DokunmatikPanel(HudKatmani);
            _gorevIzleyici = new GorevIzleyici(_hud.SagSutun);
            _gorev = new GorevPenceresi(EkranKatmani);
            _siralama = new SiralamaPenceresi(EkranKatmani);
            _rehber = new Rehber(HudKatmani);
            _ayarlar = new AyarlarPenceresi(EkranKatmani, this);
            _magaza = new KristalMagazasi(this, onizleme);
            _gecis = new Gecis(EkranKatmani);
            _yeniden = new YenidenBaglanmaKaplamasi(EkranKatmani);
            _sikayet = new SikayetPenceresi(EkranKatmani);
            _menu = new OyuncuMenusu(EkranKatmani);
            // _panel must be set before OlcekUygula, which does nothing while it is null.
            _panel = panelAyari;
            OlcekUygula();
            _giris = new GirisEkrani(this);
            _klavye = new KlavyeKaydirma(Kok);

            _ipucu = new Ipucu(Kok); // ekranın en üstünde, her şeyi örten tek bilgi kutusu
        }

        private VisualElement Katman(string ad)
        {
            // Layers ignore picking, so only interactive children inside them catch the pointer
            // and empty areas reach the game.
            VisualElement e = new VisualElement { name = ad, pickingMode = PickingMode.Ignore };
            e.AddToClassList("tam");
            Kok.Add(e);
            return e;
        }

        // --- Sık üretilen parçalar --------------------------------------------------------------

        public static Label Yazi(string metin, params string[] siniflar)
        {
            // Labels made here ignore the pointer by default; a caller that needs clicks must
            // change pickingMode itself.
            Label e = new Label(metin);
            e.pickingMode = PickingMode.Ignore;
            foreach (string s in siniflar) e.AddToClassList(s);
            return e;
        }

        public static VisualElement Kutu(params string[] siniflar)
        {
            VisualElement e = new VisualElement();
            e.pickingMode = PickingMode.Ignore;
            foreach (string s in siniflar) e.AddToClassList(s);
            return e;
        }

        /// <summary>Bir çubuk: dış kabuk + renkli dolgu + isteğe bağlı üstte yazı.</summary>
        public sealed class Cubuk
        {
            public readonly VisualElement Dis;
            public readonly VisualElement Dolgu;
            public readonly Label Yazi;
            /// <summary>
            /// Starts at -1 so the first Ayarla always writes a width, since any clamped value from
            /// 0 to 1 differs from -1 by more than 0.001.
            /// </summary>
            private float _oran = -1f;

            public Cubuk(string dolguSinifi, bool yazili = false, params string[] ekSinif)
            {
                Dis = Arayuz.Kutu("cubuk");
                foreach (string s in ekSinif) Dis.AddToClassList(s);
                Dolgu = Arayuz.Kutu("cubuk-dolgu", dolguSinifi);
                Dis.Add(Dolgu);
                if (yazili)
                {
                    Yazi = Arayuz.Yazi("", "cubuk-yazi");
                    Dis.Add(Yazi);
                }
            }

            public void Ayarla(float oran, string metin = null)
            {
                // Out-of-range input is clamped, so 1.3 becomes 1 and gives a 100% width, and -0.2
                // gives 0%.
                oran = Mathf.Clamp01(oran);
                // Changes of 0.001 or less are skipped, so per-frame calls with a steady value do
                // not restyle the bar.
                if (Mathf.Abs(oran - _oran) > 0.001f)
                {
                    _oran = oran;
                    Dolgu.style.width = Length.Percent(oran * 100f);
                }
                // The text changes only on a labelled bar, only when a text is passed, and only if
                // it differs; passing null keeps the current text.
                if (Yazi != null && metin != null && Yazi.text != metin) Yazi.text = metin;
            }
        }

        /// <summary>Adı verilen ekranı ("@" sonrası isteğe bağlı argümanla) deneme için açar.</summary>
        public void EkranAc(string ad)
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            string arg = null;
            // Only the first '@' splits, so "magaza@onay" gives ad "magaza" and arg "onay", and
            // any later '@' stays in arg.
            int at = ad.IndexOf('@');
            if (at >= 0) { arg = ad.Substring(at + 1); ad = ad.Substring(0, at); }
            // All test state is reset first, so nothing from the previous test screen leaks into
            // the next one.
            o.PencereleriKapat();
            _hud.MenuKapat();
            _menu.Kapat();
            YenidenBaglanmaKaplamasi.Deneme = false;
            OyunHud.DenemeHedef = false;
            o.DenemeDurumu(null);
            Ipucu.Deneme = null;
            // A pending test purchase confirmation is cleared, and the shop is refreshed so it
            // drops that view.
            if (KristalMagazasi.DenemeOnay)
            {
                KristalMagazasi.DenemeOnay = false;
                _magaza.Yenile();
            }
            switch (ad)
            {
                case "hud-grup": o.DenemeDurumu("grup"); return;
                case "hud-yarik": o.DenemeDurumu("yarik"); return;
                case "hud-olum": o.DenemeDurumu("olum"); return;
                case "hud-afis": o.DenemeDurumu("afis"); return;
                case "hud-sira": o.DenemeDurumu("sira"); return;
                case "hud-galaksi": o.DenemeDurumu("galaksi"); return;
                case "hud-hedef-pilot":
                    // If no pilot target can be set, it falls back to picking any target and flags
                    // the HUD's test target.
                    if (!o.DenemePilotHedefi()) { o.DenemeHedefSec(); OyunHud.DenemeHedef = true; }
                    return;
                case "hud-seviye": _hud.SeviyeDenemesi(); return;
                case "hud-mayin": o.MayinBirak(); return;
                case "ipucu-kisayol": Ipucu.Deneme = Kisayollar.Aciklama(Kisayollar.Al(3)); return;
                case "ipucu":
                    Ipucu.Deneme = arg ?? "Kesilen yazının tamamı burada görünür: Kızılelma Otağı'nı ele geçiren güç Kut'u alır";
                    return;
                case "klan-form":
                    o.KlanAcik = true;
                    o.KlanIslemi(KlanIslemTuru.Bilgi, "", "");
                    _klan.FormuAc();
                    return;
                case "giris": o.KayitKipi = false; return;
                case "giris-kayit": o.KayitKipi = true; GirisEkrani.DenemeTarafaKaydir = false; return;
                case "giris-taraf":
                    o.KayitKipi = true; GirisEkrani.DenemeTarafaKaydir = true;
                    // Only an arg that parses as a byte (0–255) changes SeciliTaraf; otherwise the
                    // current side stays.
                    if (arg != null && byte.TryParse(arg, out byte tr)) o.SeciliTaraf = tr;
                    return;
                case "klan": o.KlanAcik = true; o.KlanIslemi(KlanIslemTuru.Bilgi, "", ""); return;
                case "arkadas": o.ArkadasAcik = true; o.ArkadasIslemi(ArkadasIslemTuru.Liste, ""); return;
                case "harita": o.HaritaAcik = true; if (arg != null && int.TryParse(arg, out int hv)) GalaksiHaritasi.DenemeSecim = hv; return;
                case "yeniden": YenidenBaglanmaKaplamasi.Deneme = true; return;
                case "sikayet": o.SikayetPenceresiAc(arg ?? "Pilot"); return;
                // The menu opens at 45% of the root's width and 35% of its height.
                case "oyuncumenu": _menu.Ac(arg ?? "Pilot", new Vector2(Kok.worldBound.width * .45f, Kok.worldBound.height * .35f)); return;
                case "hud-hedef": o.DenemeHedefSec(); OyunHud.DenemeHedef = true; return;
                case "hud-menu": _hud.MenuAc(arg ?? "lazer"); return;
            }
            // The suffix chooses the tab: "gorev0" gives 0, "gorev2" gives 2, and any other name
            // such as "gorev" gives 1.
            if (ad.StartsWith("gorev")) { o.GorevAcik = true; _gorev.SekmeSec(ad.EndsWith("0") ? 0 : ad.EndsWith("2") ? 2 : 1); return; }
            // Here the default is 0: "siralama1" gives 1, "siralama2" gives 2, and anything else
            // gives 0.
            if (ad.StartsWith("siralama")) { o.SiralamaAcik = true; _siralama.TurSec(ad.EndsWith("1") ? 1 : ad.EndsWith("2") ? 2 : 0); return; }
            // "ayarlar" has 7 characters, so Substring(8) skips one separator; "ayarlar-ses" gives
            // "ses", while "ayarlar" or "ayarlar-" gives "genel".
            if (ad.StartsWith("ayarlar")) { o.AyarlarAcik = true; _ayarlar.SekmeSec(ad.Length > 8 ? ad.Substring(8) : "genel"); return; }
            if (ad.StartsWith("magaza"))
            {
                o.MagazaAcik = true;
                o.HangarIste();
                // The shop receives the full name, prefix included, to pick its tab.
                _magaza.SekmeAdi(ad);
                // An arg of "onay" shows the purchase confirmation, and a numeric arg selects a
                // ship by its ushort id; any other arg only opens the tab.
                if (arg == "onay") { KristalMagazasi.DenemeOnay = true; _magaza.Yenile(); return; }
                if (arg != null && ushort.TryParse(arg, out ushort mg)) { _magaza.GemiSec(mg); return; }
                return;
            }
            // Names that match nothing reach this point and end with every window closed and all
            // test state reset.
            if (ad.StartsWith("hangar"))
            {
                o.HangarAcik = true;
                o.HangarIste();
                // "hangar" has 6 characters, so Substring(7) skips one separator; "hangar-yuva"
                // gives "yuva", and a bare name gives "gemi".
                _hangar.SekmeAdi(ad.Length > 7 ? ad.Substring(7) : "gemi");
                _hangar.YuvaAdi(arg);
            }
        }

        /// <summary>Sohbet alanına odaklanır; istenirse yazı verilen önekle başlar.</summary>
        public void SohbeteOdaklan(string onEk = null)
        {
            // The null check lets callers reach this before Awake has built the chat or after
            // Awake stopped early.
            if (_sohbet != null) _sohbet.Odaklan(onEk);
        }

        public void OyuncuMenusuAc(string ad, Vector2 panelKonumu, SohbetMesaji ileti = null)
        {
            if (_menu != null) _menu.Ac(ad, panelKonumu, ileti);
        }

        // --- yardımcılar -------------------------------------------------------------------------

        public void OlcekUygula()
        {
            // Reads the current Ayarlar.ArayuzOlcegi, so it must be called again whenever that
            // setting changes.
            if (_panel != null) _panel.scale = Ayarlar.ArayuzOlcegi;
        }

        /// <summary>Ekrandaki nokta arayüzün üstünde mi?</summary>
        public bool UstundeMi(Vector2 ekran)
        {
            if (Panel == null) return false;
            // Unity screen coordinates start at the bottom left and panel coordinates at the top
            // left, so y is flipped before conversion.
            Vector2 panelNoktasi = RuntimePanelUtils.ScreenToPanel(Panel, new Vector2(ekran.x, Screen.height - ekran.y));
            VisualElement pick = Panel.Pick(panelNoktasi);
            // The root and the layers ignore picking, so a hit means an element that takes input
            // sits under the point.
            return pick != null && pick != Kok;
        }

        /// <summary>Dünyadaki bir noktayı panel koordinatına çevirir
        /// (kameranın arkasındaysa false).</summary>
        public bool DunyadanPanele(Vector3 dunya, Camera kamera, out Vector2 panel)
        {
            panel = Vector2.zero;
            if (Panel == null) return false;
            Vector3 sp = kamera.WorldToScreenPoint(dunya);
            // A point behind the camera has z ≤ 0, and its projection would land mirrored on
            // screen, so it is rejected.
            if (sp.z <= 0f) return false;
            panel = RuntimePanelUtils.ScreenToPanel(Panel, new Vector2(sp.x, Screen.height - sp.y));
            return true;
        }

        /// <summary>Sayıyı nokta bin ayıracıyla yazar.</summary>
        public static string Sayi(long n)
        {
            string s = System.Math.Abs(n).ToString(System.Globalization.CultureInfo.InvariantCulture);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                // A dot goes before each digit that leaves a multiple of three digits after it;
                // 1234567 gets dots before positions 1 and 4 and gives "1.234.567".
                if (i > 0 && (s.Length - i) % 3 == 0) sb.Append('.');
                sb.Append(s[i]);
            }
            // The sign is put back after grouping so it never becomes part of a digit group; -1500
            // gives "-1.500".
            return (n < 0 ? "-" : "") + sb;
        }

        /// <summary>Öğeye başlık yazı tipini uygular.</summary>
        public static void Baslik(VisualElement e)
        {
            if (YaziBaslik != null) e.style.unityFontDefinition = FontDefinition.FromFont(YaziBaslik);
        }

        /// <summary>
        /// Remembers the screen layer's child count at the last safe-area pass; -1 forces the first
        /// pass.
        /// </summary>
        private int _guvenliCocuk = -1;

        private void Update()
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            // Waits until both the game manager and the UI root exist.
            if (o == null || Kok == null) return;

            GuvenliAlaniUygula();
            MenuDenemesiBaslat();
            RoketDenemesiBaslat();

            bool oyunda = o.Ekran == Ekran.Oyunda;
            DisplayStyle hudGorunum = oyunda ? DisplayStyle.Flex : DisplayStyle.None;
            // Display is written only when it changes, to avoid restyling every frame.
            if (HudKatmani.style.display != hudGorunum) HudKatmani.style.display = hudGorunum;

            // The login screen is shown only outside the game and while no reconnect is in
            // progress.
            _giris.Guncelle(o, !oyunda && !o.YenidenBaglaniyor);
            _yeniden.Guncelle(o);
            _hud.Guncelle(o, oyunda);
            _hangar.Guncelle(o);
            _klan.Guncelle(o);
            _arkadas.Guncelle(o);
            _galaksi.Guncelle(o);
            _dokunmatik.Guncelle(o);
            _gorev.Guncelle(o);
            _siralama.Guncelle(o);
            _ayarlar.Guncelle(o);
            _magaza.Guncelle(o);
            _rehber.Guncelle(o);
            _gecis.Guncelle();
            _sikayet.Guncelle(o);
            _menu.Guncelle(o);
            _klavye.Guncelle(Panel);
            // Chat, group and quest tracker live on the HUD layer and are updated only while in
            // game, when that layer is visible.
            if (oyunda)
            {
                _sohbet.Guncelle(o);
                _grup.Guncelle(o);
                _gorevIzleyici.Guncelle(o);
            }
            Canlandirma.Guncelle(EkranKatmani);
            SagdanSola.Guncelle(EkranKatmani);
            _ipucu.Guncelle(Panel);
        }

        /// <summary>Güvenli alanı HUD katmanına ve ekran pencerelerine uygular.</summary>
        private void GuvenliAlaniUygula()
        {
            // It is reapplied when the safe area changes or when the number of windows changes, so
            // newly added windows also get the padding.
            if (!GuvenliAlan.Guncelle(Kok) && _guvenliCocuk == EkranKatmani.childCount) return;
            _guvenliCocuk = EkranKatmani.childCount;
            HudKatmani.style.left = GuvenliAlan.Sol;
            HudKatmani.style.right = GuvenliAlan.Sag;
            HudKatmani.style.top = GuvenliAlan.Ust;
            HudKatmani.style.bottom = GuvenliAlan.Alt;
            foreach (VisualElement pencere in EkranKatmani.Children())
            {
                pencere.style.paddingLeft = GuvenliAlan.Sol;
                pencere.style.paddingRight = GuvenliAlan.Sag;
                pencere.style.paddingTop = GuvenliAlan.Ust;
                pencere.style.paddingBottom = GuvenliAlan.Alt;
            }
        }

        /// <summary>
        /// Each test coroutine starts at most once per run.
        /// </summary>
        private bool _menuDenemesi, _roketDenemesi;

        private void MenuDenemesiBaslat()
        {
            // The delay comes from the command-line value in seconds, default 30, parsed with the
            // invariant culture so "12.5" works under any locale; the test starts only after that
            // much real time has passed and while in game.
            if (_menuDenemesi || !Komut.Var("-menudene")) return;
            float sn;
            if (!float.TryParse(Komut.Deger("-menudene", "30"), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out sn)) sn = 30f;
            if (Time.realtimeSinceStartup < sn || OyunYoneticisi.O.Ekran != Ekran.Oyunda) return;
            _menuDenemesi = true;
            StartCoroutine(_hud.MenuDenemesi());
        }

        private void RoketDenemesiBaslat()
        {
            // Same timing rule as the menu test, driven by the -roketdene flag.
            if (_roketDenemesi || !Komut.Var("-roketdene")) return;
            float sn;
            if (!float.TryParse(Komut.Deger("-roketdene", "30"), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out sn)) sn = 30f;
            if (Time.realtimeSinceStartup < sn || OyunYoneticisi.O.Ekran != Ekran.Oyunda) return;
            _roketDenemesi = true;
            StartCoroutine(_hud.RoketDenemesi());
        }

        /// <summary>Taşan öğeleri tarar; ipucu kutusu görünürse o da katmanlarla birlikte taranır.</summary>
        public int TasmaTara(string ekran)
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            // The HUD layer is scanned only while in game with no window open and the reconnect
            // test overlay off; otherwise only the screen layer is.
            bool oyunHud = o.Ekran == Ekran.Oyunda && !o.PencereAcik && !YenidenBaglanmaKaplamasi.Deneme;
            // A visible tooltip box is added to the scan as an extra element.
            if (_ipucu != null && _ipucu.Kutu.resolvedStyle.display != DisplayStyle.None)
                return oyunHud ? TasmaDenetimi.Tara(Kok, ekran, HudKatmani, EkranKatmani, _ipucu.Kutu)
                    : TasmaDenetimi.Tara(Kok, ekran, EkranKatmani, _ipucu.Kutu);
            return oyunHud ? TasmaDenetimi.Tara(Kok, ekran, HudKatmani, EkranKatmani)
                : TasmaDenetimi.Tara(Kok, ekran, EkranKatmani);
        }
    }
}
