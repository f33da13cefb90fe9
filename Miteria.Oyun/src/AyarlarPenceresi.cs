/*
 * Builds and runs the settings window, which has five tabs: general, shortcuts, keys, account and
 * blocked pilots. The constructor lays out the general, keys and shortcuts tabs once. The account
 * and block tabs are rebuilt from OyunYoneticisi state only when their dirty flags are set. After
 * construction all work happens in Guncelle, so it must be called repeatedly: it shows or hides
 * the window, toggles tab visibility, redraws dirty tabs, clears old messages and finishes a
 * pending key capture. Rebinding takes two steps: a key button stores the action in _bekleyen and
 * sets Tuslar.Yakalaniyor, then TusYakala reads the next key pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Ortak = Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// Hesap ve genel ayarlar. Oyuncu tuşları buradan yeniden atanabilir.
    /// Şifre ve e-posta sunucuya gider; yanlış şifre sunucu tarafından
    /// reddedilir, istemci yalnız yanıtı gösterir.
    /// </summary>
    public sealed class AyarlarPenceresi
    {
        /// <summary>
        /// Root element returned by Pencere.Kur. Guncelle switches its display on or off to match
        /// OyunYoneticisi.AyarlarAcik.
        /// </summary>
        private readonly VisualElement _kok;
        /// <summary>
        /// Container for the general tab. Its parent is the shared body element that is passed to
        /// Canlandirma.Sekme.
        /// </summary>
        private readonly VisualElement _genel;
        private readonly VisualElement _kisayol;
        private readonly VisualElement _tuslar;
        private readonly VisualElement _hesap;
        private readonly VisualElement _engel;
        /// <summary>
        /// Shared message line for server results and local warnings. Guncelle clears it 8 seconds
        /// after _mesajZamani.
        /// </summary>
        private readonly Label _mesaj;
        /// <summary>
        /// Selected tab. It starts as Genel, the enum's first value, unless the constructor's
        /// command-line switch or SekmeSec changes it.
        /// </summary>
        private Sekme _sekme;
        /// <summary>
        /// Tab button for each Sekme. Guncelle uses it to highlight the selected tab and to hide
        /// the Hesap and Engel tabs outside the game screen.
        /// </summary>
        private readonly Dictionary<Sekme, Button> _sekmeler = new Dictionary<Sekme, Button>();
        /// <summary>
        /// Kept so Guncelle can push Ayarlar.Oto back into the toggle without firing its callback.
        /// </summary>
        private Toggle _otoAnahtar;

        // Hesap ve engel sekmeleri yalnız kirliyken yeniden kurulur.
        private bool _hesapKirli = true;
        private bool _engelKirli = true;

        /// <summary>
        /// Rebind buttons of the keys tab, keyed by action. TusYazilari relabels them as plain key
        /// names.
        /// </summary>
        private readonly Dictionary<Eylem, Button> _tusDugmeleri = new Dictionary<Eylem, Button>();
        /// <summary>
        /// Rebind buttons of the shortcut slots, keyed by the slot's action. They stay empty when
        /// the touch panel was open at build time, and their labels get a "TUŞ: " prefix.
        /// </summary>
        private readonly Dictionary<Eylem, Button> _kisayolTus = new Dictionary<Eylem, Button>();
        /// <summary>
        /// One name label per shortcut slot, filled by KisayolYazilari. The description array on
        /// the next line runs in parallel.
        /// </summary>
        private readonly Label[] _kisayolAd = new Label[Kisayollar.Sayi];
        private readonly Label[] _kisayolAciklama = new Label[Kisayollar.Sayi];
        /// <summary>
        /// Action waiting for a new key. It is null when no capture is running, and TusYazilari
        /// compares it with each button's key to draw the prompt.
        /// </summary>
        private Eylem? _bekleyen;
        /// <summary>
        /// Unscaled time of the last Mesaj call. Unscaled time lets the 8-second timeout run even
        /// when the game's time scale is changed.
        /// </summary>
        private float _mesajZamani;

        /// <summary>
        /// Builds every static part of the window in order: tab bar, body holding five tab
        /// containers, message line, then the general, keys and shortcuts contents. It then
        /// subscribes to OyunYoneticisi events and reads an optional start tab from the command
        /// line.
        /// </summary>
        public AyarlarPenceresi(VisualElement ust, Arayuz a)
        {
            // The close callback only clears AyarlarAcik. Guncelle then hides the root and cancels
            // any capture on its next call.
            _kok = Pencere.Kur(ust, "AYARLAR", 1180f, () => OyunYoneticisi.O.AyarlarAcik = false, out var icerik);

            var sekmeler = Arayuz.Kutu("satir");
            sekmeler.style.marginBottom = 14f;
            foreach (var (sekme, ad) in new[] { (Sekme.Genel, "GENEL"), (Sekme.Kisayollar, "KISAYOLLAR"), (Sekme.Tuslar, "TUŞLAR"), (Sekme.Hesap, "HESAP"), (Sekme.Engel, "ENGELLENENLER") })
            {
                // Local copy of the tab captured by the button's callback.
                var s = sekme;
                // Switching tabs marks both lazy tabs dirty, so the account or block view is
                // rebuilt from fresh data each time it is opened.
                var d = new Button(() => { _sekme = s; _hesapKirli = true; _engelKirli = true; }) { text = ad };
                d.AddToClassList("dugme-ikincil");
                d.style.flexGrow = 1f; d.style.height = 44f; d.style.fontSize = 19f; Arayuz.Baslik(d);
                sekmeler.Add(d);
                _sekmeler[s] = d;
            }
            icerik.Add(sekmeler);

            var govde = Arayuz.Kutu();
            govde.style.minHeight = 600f;
            icerik.Add(govde);

            _genel = Arayuz.Kutu(); _kisayol = Arayuz.Kutu(); _tuslar = Arayuz.Kutu(); _hesap = Arayuz.Kutu(); _engel = Arayuz.Kutu();
            // All five containers share one parent. Only one is shown at a time, by the display
            // switches in Guncelle.
            govde.Add(_genel); govde.Add(_kisayol); govde.Add(_tuslar); govde.Add(_hesap); govde.Add(_engel);

            _mesaj = Arayuz.Yazi("", "yazi-orta"); _mesaj.style.height = 30f; _mesaj.style.whiteSpace = WhiteSpace.Normal;
            icerik.Add(_mesaj);

            // GenelKur needs the Arayuz instance because the UI-scale slider calls a.OlcekUygula.
            GenelKur(a);
            // TuslarKur runs before KisayollarKur. Both end by calling TusYazilari, and the second
            // call also labels the slot key buttons created later.
            TuslarKur();
            KisayollarKur();

            var o = OyunYoneticisi.O;
            // Account and block changes only set dirty flags. The actual redraw waits until
            // Guncelle sees the matching tab selected.
            o.HesapDegisti += () => _hesapKirli = true;
            o.EngelDegisti += () => _engelKirli = true;
            // Results from account or block operations show in the message line only while the
            // window is open. Otherwise they are dropped here.
            o.IslemSonuclandi += (r) => { if (o.AyarlarAcik) Mesaj(r.Metin, r.Basarili); };
            // A "-pencere" value picks the opening tab. Any other value, or none, leaves the Genel
            // default.
            switch (Komut.Deger("-pencere"))
            {
                case "ayarlar-hesap":     _sekme = Sekme.Hesap; break;
                case "ayarlar-tuslar":    _sekme = Sekme.Tuslar; break;
                case "ayarlar-kisayollar": _sekme = Sekme.Kisayollar; break;
                case "ayarlar-engel":     _sekme = Sekme.Engel; break;
            }
        }

        /// <summary>Ayarlar tuşunun kısayol, engel ve hesap sekmelerini doğrudan açması için dışarıdan sekme seçimi.</summary>
        public void SekmeSec(string ad)
        {
            // Maps the given name to a tab. Any name other than the four listed, including null,
            // selects Genel.
            _sekme = ad == "kisayollar" ? Sekme.Kisayollar : ad == "tuslar" ? Sekme.Tuslar : ad == "hesap" ? Sekme.Hesap : ad == "engel" ? Sekme.Engel : Sekme.Genel;
            // Marks both lazy tabs dirty so a tab opened from outside shows current data.
            _hesapKirli = true;
            _engelKirli = true;
        }

        /// <summary>
        /// Shows a message in green on success or orange on failure, and restarts the 8-second
        /// timeout.
        /// </summary>
        private void Mesaj(string metin, bool basarili)
        {
            _mesaj.text = metin;
            // Success colour (0.55, 1, 0.65) matches the one used for a verified e-mail and linked
            // providers.
            _mesaj.style.color = basarili ? new Color(0.55f, 1f, 0.65f) : new Color(1f, 0.6f, 0.45f);
            _mesajZamani = Time.unscaledTime;
            _hesapKirli = true; _engelKirli = true; // e-posta/parola değişince hesap görünümü de yenilensin
        }

        /// <summary>Engellediğin pilotlar: liste, adla ekleme ve kaldırma.</summary>
        private void EngelCiz(OyunYoneticisi o)
        {
            // Rebuilt from scratch each time it is drawn, so no element from a previous draw
            // survives.
            _engel.Clear();
            // The count is shown against the block-list cap.
            _engel.Add(Arayuz.Yazi("ENGELLENEN PİLOTLAR  ·  " + o.Engellenenler.Count + " / " + Ortak.Sosyal.EngelEnCok, "alan-baslik"));
            var k = Arayuz.Yazi("Engellediğin pilotun sohbet ve özel iletileri, grup/klan davetleri ve arkadaşlık istekleri sana ulaşmaz; arkadaşsanız arkadaşlığınız kalkar. Sohbette bir pilotun adına sağ tıklayarak (telefonda basılı tutarak) da engelleyebilir ya da şikâyet edebilirsin.", "yazi-kucuk");
            k.style.whiteSpace = WhiteSpace.Normal; k.style.color = new Color(0.7f, 0.78f, 0.88f);
            _engel.Add(k);

            // When the server lacks blocking support, only the heading, the explanation and this
            // notice are drawn. The add row and the list are skipped.
            if (!o.EngelDestekli)
            {
                var d = Arayuz.Yazi("Bu sunucu engelleme ve şikâyeti henüz desteklemiyor.", "yazi-orta");
                d.style.marginTop = 16f; d.style.color = new Color(1f, 0.7f, 0.4f);
                _engel.Add(d);
                return;
            }

            var ekle = Arayuz.Kutu("satir");
            ekle.style.marginTop = 10f;
            // Name field limited to the shared pilot-name maximum.
            var ad = Alan(false, Ortak.Kurallar.AdEnCok); ad.style.flexGrow = 1f;
            ekle.Add(ad);
            // The name is trimmed, and a blank or whitespace-only entry sends nothing. The list
            // itself is updated through EngelDegisti, which marks the tab dirty for a redraw.
            var btn = Dugme("ENGELLE", () => { var n = (ad.value ?? "").Trim(); if (n.Length > 0) o.EngelIslemi(Ortak.EngelIslemTuru.Ekle, n); });
            btn.style.width = 200f; btn.style.marginLeft = 8f;
            ekle.Add(btn);
            _engel.Add(ekle);

            var liste = new ScrollView();
            liste.style.height = 420f;
            liste.style.marginTop = 10f;
            // An empty block list shows a placeholder line. The foreach below then adds no rows.
            if (o.Engellenenler.Count == 0)
            {
                var bos = Arayuz.Yazi("Engellediğin pilot yok.", "yazi-kucuk");
                bos.style.color = new Color(0.6f, 0.68f, 0.78f);
                liste.Add(bos);
            }
            foreach (var kim in o.Engellenenler)
            {
                // Local copy of the pilot name captured by the remove button.
                string k2 = kim;
                var satir = Arayuz.Kutu("satir");
                satir.style.alignItems = Align.Center; satir.style.marginBottom = 3f; satir.style.paddingTop = 3f; satir.style.paddingBottom = 3f;
                satir.style.backgroundColor = new Color(1f, 1f, 1f, 0.03f);
                // Tagged with the same class as the bilingual language heading, which keeps the
                // pilot name out of translation.
                var ak = Arayuz.Yazi(k2, "yazi-orta"); ak.AddToClassList("ceviri-yok"); ak.style.flexGrow = 1f; ak.style.marginLeft = 10f;
                satir.Add(ak);
                var sil = Dugme("ENGELİ KALDIR", () => o.EngelIslemi(Ortak.EngelIslemTuru.Kaldir, k2));
                sil.style.width = 200f; sil.style.height = 34f; sil.style.fontSize = 15f;
                satir.Add(sil);
                liste.Add(satir);
            }
            _engel.Add(liste);
        }

        /// <summary>
        /// Fills the general tab with two columns. Each control writes its value to Ayarlar right
        /// away, and most helpers also call PlayerPrefs.Save.
        /// </summary>
        private void GenelKur(Arayuz a)
        {
            // İki sütun: solda ses, dil ve görüntü; sağda oyun davranışları.
            var sutunlar = Arayuz.Kutu("satir");
            sutunlar.style.alignItems = Align.FlexStart;
            _genel.Add(sutunlar);
            var sol = Arayuz.Kutu(); sol.style.flexGrow = 1f; sol.style.flexBasis = 0f; sol.style.marginRight = 30f;
            var sag = Arayuz.Kutu(); sag.style.flexGrow = 1f; sag.style.flexBasis = 0f;
            sutunlar.Add(sol); sutunlar.Add(sag);

            sol.Add(Arayuz.Yazi("SES", "alan-baslik"));
            Kaydirici(sol, "Ana ses", Ayarlar.AnaSes, (v) => { Ayarlar.AnaSes = v; });
            Kaydirici(sol, "Müzik", Ayarlar.MuzikSes, (v) => { Ayarlar.MuzikSes = v; });
            // The effects slider plays a short sample at half volume on each change, so the new
            // level can be heard.
            Kaydirici(sol, "Efektler", Ayarlar.EfektSes, (v) => { Ayarlar.EfektSes = v; Ses.O.Cal("lazer", 0.5f); });

            var dilBaslik = Arayuz.Yazi("DİL · LANGUAGE", "alan-baslik");
            dilBaslik.AddToClassList("ceviri-yok"); // iki dilli başlık çevrilmesin
            sol.Add(dilBaslik);
            var dil = Dil.SecimKutusu();
            dil.AddToClassList("dil-secim");
            dil.style.fontSize = 18f; dil.style.maxWidth = 360f;
            sol.Add(dil);

            sol.Add(Arayuz.Yazi("GÖRÜNTÜ", "alan-baslik"));
            // The radio group's value is the selected index, from 0 (Düşük) to 2 (Yüksek), stored
            // in Ayarlar.Kalite.
            var kalite = new RadioButtonGroup("Grafik kalitesi", new List<string> { "Düşük", "Orta", "Yüksek" }) { value = Ayarlar.Kalite };
            kalite.style.fontSize = 18f;
            kalite.RegisterValueChangedCallback((e) => { Ayarlar.Kalite = e.newValue; OyunYoneticisi.O.KaliteUygula(); });
            sol.Add(kalite);

            // The slider's 0–1 range maps to a UI scale of 0.8–1.3. For example, a scale of 1.05
            // shows as (1.05 − 0.8) / 0.5 = 0.5, and moving the slider to 1 sets 0.8 + 0.5 = 1.3.
            Kaydirici(sol, "Arayüz ölçeği", (Ayarlar.ArayuzOlcegi - 0.8f) / 0.5f, (v) => { Ayarlar.ArayuzOlcegi = 0.8f + v * 0.5f; a.OlcekUygula(); });

            // Pencere kipi: tam ekran (pencereli), özel tam ekran ya da pencere.
            var pencereKipi = new List<string> { "Tam ekran (pencereli)", "Özel tam ekran", "Pencere" };
            // The initial index comes from the current mode: Windowed → 2, ExclusiveFullScreen →
            // 1, anything else (including FullScreenWindow) → 0.
            var kip = new DropdownField("Pencere kipi", pencereKipi,
                Screen.fullScreenMode == FullScreenMode.Windowed ? 2 :
                Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen ? 1 : 0);
            kip.style.fontSize = 18f;
            kip.RegisterValueChangedCallback((e) =>
            {
                // Turns the chosen label back into its list index. Index 0, or any text not in the
                // list (−1), falls through to FullScreenWindow.
                int i = pencereKipi.IndexOf(e.newValue);
                Screen.fullScreenMode = i == 2 ? FullScreenMode.Windowed
                                      : i == 1 ? FullScreenMode.ExclusiveFullScreen
                                               : FullScreenMode.FullScreenWindow;
            });
            sol.Add(kip);

            var cozunurluk = new List<string>();
            // Screen.resolutions can list the same size more than once at different refresh rates,
            // so labels are kept unique by width and height.
            foreach (var r in Screen.resolutions)
            {
                string etiket = r.width + " × " + r.height;
                if (!cozunurluk.Contains(etiket)) cozunurluk.Add(etiket);
            }
            // When the platform reports no resolutions, the current screen size is the only
            // choice.
            if (cozunurluk.Count == 0) cozunurluk.Add(Screen.width + " × " + Screen.height);
            string mevcut = Screen.width + " × " + Screen.height;
            // If the current size is not in the list, IndexOf returns −1 and Max picks the first
            // entry.
            var cozunurlukSecimi = new DropdownField("Çözünürlük", cozunurluk,
                Mathf.Max(0, cozunurluk.IndexOf(mevcut)));
            cozunurlukSecimi.style.fontSize = 18f;
            cozunurlukSecimi.RegisterValueChangedCallback((e) =>
            {
                // Splits "1920 × 1080" at the × sign. Both halves must parse as integers before
                // the resolution is applied, keeping the current full-screen mode.
                string[] p = e.newValue.Split('×');
                if (p.Length == 2 && int.TryParse(p[0].Trim(), out int w) && int.TryParse(p[1].Trim(), out int h))
                    Screen.SetResolution(w, h, Screen.fullScreenMode);
            });
            sol.Add(cozunurlukSecimi);

            // Kare sınırı V-Sync kapalıyken uygulamanın sınırsız kareye koşmasını önler.
            var kareSec = new List<string> { "Sınırsız", "30", "60", "120", "144", "240" };
            // A saved limit such as 144 selects the entry "144". Zero or less selects "Sınırsız".
            // A saved value not in the list, such as 75, gives −1 and falls back to index 0.
            var kare = new DropdownField("Kare sınırı (V-Sync kapalıyken)", kareSec,
                Mathf.Max(0, kareSec.IndexOf(Ayarlar.KareSiniri > 0
                    ? Ayarlar.KareSiniri.ToString() : "Sınırsız")));
            kare.style.fontSize = 18f;
            kare.RegisterValueChangedCallback((e) =>
            {
                // "Sınırsız" does not parse as an integer, so choosing it stores 0.
                Ayarlar.KareSiniri = int.TryParse(e.newValue, out int i) ? i : 0;
                PlayerPrefs.Save();
                OyunYoneticisi.O.KaliteUygula();
            });
            sol.Add(kare);

            Anahtar(sol, "Dikey eşitleme (V-Sync)", Ayarlar.DikeyEsitleme, (v) => { Ayarlar.DikeyEsitleme = v; OyunYoneticisi.O.KaliteUygula(); });

            sag.Add(Arayuz.Yazi("OYUN", "alan-baslik"));
            Anahtar(sag, "Hasar sayılarını göster", Ayarlar.HasarSayilari, (v) => { Ayarlar.HasarSayilari = v; });
            Anahtar(sag, "Gemi adlarını göster", Ayarlar.GemiAdlari, (v) => { Ayarlar.GemiAdlari = v; });
            // Starts unchecked every time the tab is built. Only switching it on calls
            // Rehber.Sifirla; switching it off does nothing.
            Anahtar(sag, "Yeni pilot rehberini yeniden göster", false, (v) => { if (v) Rehber.Sifirla(); });

            var efekt = new RadioButtonGroup("Efekt kalitesi", new List<string> { "Düşük", "Orta", "Yüksek" }) { value = Ayarlar.EfektKalitesi };
            efekt.style.fontSize = 18f;
            efekt.RegisterValueChangedCallback((e) => { Ayarlar.EfektKalitesi = e.newValue; PlayerPrefs.Save(); });
            sag.Add(efekt);

            Anahtar(sag, "Hareketi azalt (pencere geçişleri ve kutlamalar)", Ayarlar.HareketAzalt, (v) => { Ayarlar.HareketAzalt = v; PlayerPrefs.Save(); });

            sag.Add(Arayuz.Yazi("OTO  ·  Öncü Üyelik", "alan-baslik"));
            // The returned toggle is kept in _otoAnahtar so Guncelle can resync it with
            // Ayarlar.Oto.
            _otoAnahtar = Anahtar(sag, "OTO: düşmana dokununca saldır, roketler otomatik", Ayarlar.Oto, (v) => OyunYoneticisi.O.OtoAyarla(v));
            Anahtar(sag, "OTO pilotlara da saldırsın (yalnız savaş bölgesinde)", Ayarlar.OtoPilot, (v) => Ayarlar.OtoPilot = v);

            // Logging out closes the window first, then calls BelirteciUnut, then returns to the
            // login screen, in that order.
            var cikis = new Button(() => { var o = OyunYoneticisi.O; o.AyarlarAcik = false; o.BelirteciUnut(); o.GirisEkraninaDon(); }) { text = "PİLOT DEĞİŞTİR (ÇIKIŞ YAP)" };
            cikis.AddToClassList("dugme-ikincil"); cikis.style.marginTop = 30f; cikis.style.height = 44f;
            sag.Add(cikis);

            // Oyundan çık: Application.Quit yalnız derlenmiş oyunda etkilidir (editörde etkisiz).
            var oyundanCik = new Button(() => UnityEngine.Application.Quit()) { text = "OYUNDAN ÇIK" };
            oyundanCik.AddToClassList("dugme-ikincil"); oyundanCik.style.marginTop = 8f; oyundanCik.style.height = 44f;
            oyundanCik.style.backgroundColor = new Color(0.45f, 0.1f, 0.1f, 0.85f);
            sag.Add(oyundanCik);

            sag.Add(SurumYazisi());
        }

        /// <summary>
        /// Oyuncunun bildirimlerde verebilmesi için oyunun sürüm yazısı.
        /// </summary>
        private static Label SurumYazisi()
        {
            // Reads the build version from Application.version, so the text follows the player
            // build settings.
            var y = Arayuz.Yazi("Miteria: Shadow Front · sürüm " + Application.version, "yazi-mini");
            y.style.marginTop = 16f;
            return y;
        }

        /// <summary>
        /// Fills the keys tab: a reset button, one rebind row per entry in Tuslar.Liste, and a list
        /// of fixed keys that cannot be changed.
        /// </summary>
        private void TuslarKur()
        {
            var baslik = Arayuz.Kutu("satir");
            baslik.style.alignItems = Align.Center;
            baslik.Add(Arayuz.Yazi("TUŞLAR  ·  değiştirmek için tuşa tıkla, sonra yeni tuşa bas (Esc: vazgeç)", "alan-baslik"));
            baslik.Add(Arayuz.Kutu("bosluk"));
            // Resets every key to its default. Labels refresh through the Tuslar.Degisti
            // subscription made at the end of this method.
            var varsayilan = new Button(() => Tuslar.Sifirla()) { text = "VARSAYILANLARA DÖN" };
            varsayilan.AddToClassList("dugme-ikincil"); varsayilan.style.width = 240f; varsayilan.style.height = 36f;
            baslik.Add(varsayilan);
            _tuslar.Add(baslik);

            var sutunlar = Arayuz.Kutu("satir");
            sutunlar.style.alignItems = Align.FlexStart;
            sutunlar.style.marginTop = 6f;
            _tuslar.Add(sutunlar);

            // İki sütun: ilk on eylem solda, kalanlar ve sabit tuşlar sağda.
            var sol = Arayuz.Kutu();
            sol.style.flexGrow = 1f; sol.style.flexBasis = 0f; sol.style.marginRight = 30f;
            var sag = Arayuz.Kutu();
            sag.style.flexGrow = 1f; sag.style.flexBasis = 0f;
            sutunlar.Add(sol); sutunlar.Add(sag);
            int i = 0;
            // The third tuple element is not used here. Only the action and its display name are
            // needed.
            foreach (var (eylem, ad, _) in Tuslar.Liste)
            {
                // Post-increment sends entries 0–9 to the left column. The eleventh entry onward
                // goes right, above the fixed-key section.
                var hedef = i++ < 10 ? sol : sag;
                var satir = Arayuz.Kutu("satir"); satir.style.alignItems = Align.Center; satir.style.marginBottom = 2f;
                var etiket = Arayuz.Yazi(ad, "yazi-kucuk"); etiket.style.flexGrow = 1f;
                satir.Add(etiket);
                // Local copy of the action captured by the rebind button.
                var e = eylem;
                // Starts a capture for this action. TusYakala then waits in Guncelle for the next
                // key, and TusYazilari shows the prompt at once.
                var dugme = new Button(() => { _bekleyen = e; Tuslar.Yakalaniyor = true; TusYazilari(); }) { text = "" };
                dugme.AddToClassList("dugme-ikincil"); dugme.style.width = 190f; dugme.style.height = 34f; dugme.style.fontSize = 18f;
                Arayuz.Baslik(dugme);
                satir.Add(dugme);
                _tusDugmeleri[e] = dugme;
                hedef.Add(satir);
            }

            sag.Add(Arayuz.Yazi("SABİT", "alan-baslik"));
            foreach (var (tus, etki) in new[] { ("Sol tık", "Uç / hedef seç / kaya kaz"), ("Basılı tut", "Yönlendir"), ("Tekerlek", "Yakınlaş / uzaklaş"), ("Enter", "Sohbet"), ("Esc", "Pencereyi kapat / ayarlar") })
            {
                var satir = Arayuz.Kutu("satir"); satir.style.marginBottom = 3f;
                var etiket = Arayuz.Yazi(tus, "yazi-deger"); etiket.style.width = 150f;
                satir.Add(etiket);
                satir.Add(Arayuz.Yazi(etki, "yazi-kucuk"));
                sag.Add(satir);
            }

            // Relabels the buttons whenever the bindings change, including changes from the reset
            // buttons and from TusYakala.
            Tuslar.Degisti += TusYazilari;
            TusYazilari();
        }

        /// <summary>
        /// Fills the shortcuts tab with one row per slot. Each row has arrows that cycle the slot's
        /// content, a name and description, and, without the touch panel, a button to rebind that
        /// slot's key.
        /// </summary>
        private void KisayollarKur()
        {
            var ust = Arayuz.Kutu("satir");
            ust.style.alignItems = Align.Center;
            var baslik = Arayuz.Yazi("KISAYOLLAR  ·  ana ekrandaki beş yuvaya ne koyacağını seç", "alan-baslik");
            baslik.style.flexShrink = 1f; baslik.style.whiteSpace = WhiteSpace.Normal;
            ust.Add(baslik);
            ust.Add(Arayuz.Kutu("bosluk"));
            var varsayilan = new Button(() =>
            {
                // Resets slot contents, then rebinds each ability action to a digit key. The
                // action's offset from Yetenek1 is added to Digit1; for example, an offset of 2
                // gives Digit3.
                Kisayollar.Sifirla();
                foreach (var e in new[] { Eylem.Yetenek1, Eylem.Yetenek2, Eylem.Yetenek3, Eylem.Yetenek4, Eylem.Yetenek5 })
                    Tuslar.Ata(e, Key.Digit1 + ((int)e - (int)Eylem.Yetenek1));
            })
            { text = "VARSAYILANA DÖN" };
            varsayilan.AddToClassList("dugme-ikincil"); varsayilan.style.width = 240f; varsayilan.style.height = 48f;
            varsayilan.style.flexShrink = 0f;
            ust.Add(varsayilan);
            _kisayol.Add(ust);

            // Dokunmatik panel açıkken yuvaların tuş düğmesi gösterilmez.
            bool dokun = DokunmatikPanel.Acik;

            for (int i = 0; i < Kisayollar.Sayi; i++)
            {
                // Copy of the loop index for the arrow callbacks. The for variable itself is
                // shared across iterations, so the lambdas would otherwise all see the final
                // value.
                int yuva = i;
                var satir = Arayuz.Kutu("satir");
                satir.style.alignItems = Align.Center; satir.style.marginTop = 8f;
                satir.style.minHeight = 56f; satir.style.backgroundColor = new Color(1f, 1f, 1f, 0.03f);
                satir.style.paddingLeft = 10f; satir.style.paddingRight = 10f;
                satir.style.borderTopLeftRadius = satir.style.borderTopRightRadius = satir.style.borderBottomLeftRadius = satir.style.borderBottomRightRadius = 10f;

                var etiket = Arayuz.Yazi("YUVA " + (i + 1), "yazi-deger");
                etiket.style.width = 110f; etiket.style.flexShrink = 0f;
                Arayuz.Baslik(etiket);
                satir.Add(etiket);
                // Each arrow moves the slot's content one step back or forward via
                // Kisayollar.Kaydir. Labels refresh through Kisayollar.Degisti.
                var solOk = new Button(() => Kisayollar.Kaydir(yuva, -1)) { text = "‹" };
                var sagOk = new Button(() => Kisayollar.Kaydir(yuva, +1)) { text = "›" };
                foreach (var ok in new[] { solOk, sagOk })
                {
                    ok.AddToClassList("dugme-ikincil");
                    ok.style.width = 56f; ok.style.height = 48f; ok.style.fontSize = 26f;
                    ok.style.flexShrink = 0f;
                }
                satir.Add(solOk);

                var orta = Arayuz.Kutu();
                // minWidth 0 with flexShrink 1 lets the middle column narrow and wrap its
                // description instead of pushing the arrow and key button out of the row.
                orta.style.flexGrow = 1f; orta.style.flexShrink = 1f; orta.style.minWidth = 0f;
                orta.style.marginLeft = 10f; orta.style.marginRight = 10f;
                _kisayolAd[i] = Arayuz.Yazi("", "yazi-deger");
                _kisayolAd[i].style.fontSize = 20f;
                _kisayolAciklama[i] = Arayuz.Yazi("", "yazi-mini");
                _kisayolAciklama[i].style.whiteSpace = WhiteSpace.Normal;
                orta.Add(_kisayolAd[i]); orta.Add(_kisayolAciklama[i]);
                satir.Add(orta);
                satir.Add(sagOk);

                if (!dokun)
                {
                    // Each slot is bound to its own action, and that action keys _kisayolTus. The
                    // button starts the same capture handshake as the keys tab.
                    var eylem = Kisayollar.Tus(i);
                    var dugme = new Button(() => { _bekleyen = eylem; Tuslar.Yakalaniyor = true; TusYazilari(); }) { text = "" };
                    dugme.AddToClassList("dugme-ikincil");
                    dugme.style.width = 170f; dugme.style.height = 48f; dugme.style.fontSize = 18f;
                    dugme.style.marginLeft = 12f; dugme.style.flexShrink = 0f;
                    dugme.tooltip = "Bu yuvanın tuşu: tıkla, sonra yeni tuşa bas";
                    Arayuz.Baslik(dugme);
                    _kisayolTus[eylem] = dugme;
                    satir.Add(dugme);
                }
                _kisayol.Add(satir);
            }
            // The hint changes with the input mode: tap and long-press wording for the touch
            // panel, click, key and hover wording otherwise.
            var not = Arayuz.Yazi(dokun
                ? "Oyunda düğmeye kısa dokun: kullan. Basılı tut: ne yaptığını gör (kullanmaz)."
                : "Oyunda düğmeye tıkla ya da tuşuna bas: kullan. Üzerine gel: ne yaptığını gör.", "yazi-kucuk");
            not.style.marginTop = 10f; not.style.whiteSpace = WhiteSpace.Normal;
            _kisayol.Add(not);
            // Slot names refresh whenever the shortcut contents change, plus once here for the
            // initial state.
            Kisayollar.Degisti += KisayolYazilari;
            KisayolYazilari();
            // Called again because the slot key buttons were created after TuslarKur's first call
            // to TusYazilari.
            TusYazilari();
        }

        /// <summary>
        /// Writes the current name and description of every slot into its labels.
        /// </summary>
        private void KisayolYazilari()
        {
            for (int i = 0; i < Kisayollar.Sayi; i++)
            {
                // Skips a slot with no label built yet.
                if (_kisayolAd[i] == null) continue;
                var k = Kisayollar.Al(i);
                _kisayolAd[i].text = Kisayollar.Ad(k);
                var ac = Kisayollar.Aciklama(k);
                // açıklama adla başlıyorsa ad burada tekrarlanmasın
                string onek = Kisayollar.Ad(k) + " · ";
                // For example, with a name "X" and a description "X · Y", only "Y" is shown. A
                // description without that exact prefix is shown unchanged.
                _kisayolAciklama[i].text = ac.StartsWith(onek) ? ac.Substring(onek.Length) : ac;
            }
        }

        /// <summary>
        /// Labels every rebind button. The one matching _bekleyen shows the amber "press a key"
        /// prompt; all others show their current key name.
        /// </summary>
        private void TusYazilari()
        {
            foreach (var kv in _kisayolTus)
            {
                bool bekliyor = _bekleyen == kv.Key;
                // Shortcut buttons carry a "TUŞ: " prefix, while keys-tab buttons show the bare
                // key name.
                kv.Value.text = bekliyor ? "BİR TUŞA BAS…" : "TUŞ: " + Tuslar.Ad(kv.Key);
                kv.Value.style.backgroundColor = bekliyor ? new Color(0.55f, 0.38f, 0.08f, 0.95f) : new Color(1f, 1f, 1f, 0.06f);
            }
            foreach (var kv in _tusDugmeleri)
            {
                bool bekliyor = _bekleyen == kv.Key;
                kv.Value.text = bekliyor ? "BİR TUŞA BAS…" : Tuslar.Ad(kv.Key);
                kv.Value.style.backgroundColor = bekliyor ? new Color(0.55f, 0.38f, 0.08f, 0.95f) : new Color(1f, 1f, 1f, 0.06f);
            }
        }

        /// <summary>
        /// Finishes a pending capture. It does nothing until a key is pressed, then either assigns
        /// the key or cancels, and always ends the capture.
        /// </summary>
        private void TusYakala()
        {
            if (!_bekleyen.HasValue) return;
            var tus = Tuslar.BasilanTus();
            // Key.None means nothing was pressed yet, so the capture stays open for a later call.
            if (tus == Key.None) return;
            // Esc vazgeçmek için; Enter ve Numpad Enter sabit tuş (sohbet), atanmaz
            if (tus != Key.Escape && tus != Key.Enter && tus != Key.NumpadEnter)
                Tuslar.Ata(_bekleyen.Value, tus);
            // Reached for an assigned key and for a cancelled one alike, so Esc or Enter also
            // closes the capture.
            _bekleyen = null;
            Tuslar.Yakalaniyor = false;
            TusYazilari();
        }

        /// <summary>
        /// Rebuilds the account tab from HesapDurumu and SosyalDurum: e-mail on the left, then
        /// password, then sign-in methods. Legal links and account deletion go on the right.
        /// </summary>
        private void HesapCiz(OyunYoneticisi o)
        {
            _hesap.Clear();
            var ust = Arayuz.Kutu("satir"); ust.style.alignItems = Align.FlexStart;
            _hesap.Add(ust);

            var sol = Arayuz.Kutu(); sol.style.flexGrow = 1f; sol.style.flexBasis = 0f; sol.style.marginRight = 30f;
            var sag = Arayuz.Kutu(); sag.style.flexGrow = 1f; sag.style.flexBasis = 0f;
            ust.Add(sol); ust.Add(sag);

            var d = o.HesapDurumu;
            sol.Add(Arayuz.Yazi("E-POSTA  (parola kurtarma)", "alan-baslik"));
            // A null account state is treated as no e-mail, which selects the first branch below.
            // That means d.Dogru is read only when d is non-null.
            string eposta = d != null ? d.Eposta : "";
            Label g;
            if (string.IsNullOrEmpty(eposta))
            {
                g = Arayuz.Yazi("Hesabına e-posta eklenmemiş. Parolanı unutursan hesabını kurtaramazsın.", "yazi-kucuk");
                g.style.color = new Color(1f, 0.7f, 0.4f);
            }
            else if (!d.Dogru)
            {
                g = Arayuz.Yazi(eposta + "  ·  doğrulanmadı: gelen kutuna gönderdiğimiz bağlantıya tıkla.", "yazi-kucuk");
                g.style.color = new Color(1f, 0.85f, 0.45f);
            }
            else
            {
                g = Arayuz.Yazi(eposta + "  ·  doğrulandı", "yazi-kucuk");
                g.style.color = new Color(0.55f, 1f, 0.65f);
            }
            g.style.whiteSpace = WhiteSpace.Normal;
            sol.Add(g);
            // The e-mail field is capped at 120 characters and prefilled with the current address.
            var ePosta = Alan(false, 120); ePosta.value = eposta;
            sol.Add(ePosta);
            var epostaSatiri = Arayuz.Kutu("satir"); epostaSatiri.style.marginTop = 6f;
            // The field's content is sent as typed, even if empty. The server's reply comes back
            // through IslemSonuclandi as a message.
            var epostaDugmesi = Dugme(string.IsNullOrEmpty(eposta) ? "E-POSTA EKLE" : "E-POSTAYI DEĞİŞTİR", () => o.HesapIslemi(Ortak.HesapIslemTuru.EpostaAyarla, ePosta.value, ""));
            epostaDugmesi.style.flexGrow = 1f;
            epostaSatiri.Add(epostaDugmesi);
            // Doğrulanmamış e-posta için bağlantı yeniden gönderilebilir.
            if (!string.IsNullOrEmpty(eposta) && !d.Dogru)
            {
                var bagla = Dugme("BAĞLANTIYI YENİDEN GÖNDER", () => o.HesapIslemi(Ortak.HesapIslemTuru.DogrulamaGonder, "", ""));
                bagla.style.flexGrow = 1f;
                bagla.style.marginLeft = 8f;
                epostaSatiri.Add(bagla);
            }
            sol.Add(epostaSatiri);

            var s = o.SosyalDurum;
            // With no social state available, the account is assumed to have a password, so the
            // current-password field is shown.
            bool parolaVar = s == null || s.ParolaVar;
            sol.Add(Arayuz.Yazi(parolaVar ? "PAROLA DEĞİŞTİR" : "PAROLA BELİRLE", "alan-baslik"));
            // Parolası olmayan (sosyal girişli) pilota eski parola sorulmaz.
            TextField eski = null;
            if (parolaVar)
            {
                sol.Add(Arayuz.Yazi("Şu anki parola", "yazi-mini"));
                eski = Alan(true, Ortak.Kurallar.ParolaEnCok);
                sol.Add(eski);
            }
            else
            {
                var aciklama = Arayuz.Yazi("Pilotun Google ya da Apple ile açıldı. Parola belirlersen pilot adın ve parolanla da girebilirsin.", "yazi-kucuk");
                aciklama.style.whiteSpace = WhiteSpace.Normal;
                sol.Add(aciklama);
            }
            sol.Add(Arayuz.Yazi("Yeni parola (en az 6 karakter)", "yazi-mini"));
            var yeni = Alan(true, Ortak.Kurallar.ParolaEnCok);
            sol.Add(yeni);
            // Sends the old password, or an empty string when none is asked for, together with the
            // new one. The minimum length in the label is not checked here.
            var parolaBtn = Dugme(parolaVar ? "PAROLAYI DEĞİŞTİR" : "PAROLAYI BELİRLE", () => o.HesapIslemi(
                Ortak.HesapIslemTuru.ParolaDegistir,
                eski != null ? eski.value : "",
                yeni.value));
            parolaBtn.style.marginTop = 8f;
            sol.Add(parolaBtn);
            // Opens a page under OyunYoneticisi.WebAdresi in the system browser.
            var unutum = Dugme("Parolanı mı unuttun? Web'den sıfırla", () => UnityEngine.Application.OpenURL(o.WebAdresi + "/hesap/sifirla"));
            unutum.style.marginTop = 6f;
            unutum.style.fontSize = 15f;
            sol.Add(unutum);

            // The sign-in methods section appears only when social state is known.
            if (s != null)
            {
                sol.Add(Arayuz.Yazi("GİRİŞ YOLLARI", "alan-baslik"));
                GirisYolu(sol, o, Ortak.SosyalSaglayici.Google, s.Google, s.GoogleEposta);
                // The second provider's row is shown when SosyalGiris allows it, or when the
                // account is already linked to it, so an existing link can still be removed.
                if (SosyalGiris.AppleGoster || s.Apple)
                    GirisYolu(sol, o, Ortak.SosyalSaglayici.Apple, s.Apple, s.AppleEposta);
                // Warns when there is no password and at most one provider is linked, that is,
                // when removing the link would leave no way to sign in.
                if (!s.ParolaVar && ((s.Google ? 1 : 0) + (s.Apple ? 1 : 0)) <= 1)
                {
                    var uyari = Arayuz.Yazi("Hesabına girmenin tek yolu bu bağlantı; kaldırmadan önce parola belirle.", "yazi-mini");
                    uyari.style.whiteSpace = WhiteSpace.Normal;
                    sol.Add(uyari);
                }
            }

            sag.Add(Arayuz.Yazi("YASAL", "alan-baslik"));
            foreach (var (ad, yol) in new[] { ("Kullanım şartları", "/yasal/kullanim-sartlari"), ("Gizlilik ve KVKK aydınlatma", "/yasal/gizlilik"), ("Mesafeli satış ve iade", "/yasal/mesafeli-satis") })
            {
                // Local copy of the path captured by the link button.
                string y = yol;
                var b = Dugme(ad, () => UnityEngine.Application.OpenURL(o.WebAdresi + y));
                b.style.marginBottom = 6f;
                sag.Add(b);
            }

            sag.Add(Arayuz.Yazi("HESABI SİL", "alan-baslik"));
            var silUyari = Arayuz.Yazi("Pilotun, hangarın, Kristal'in ve klan üyeliğin kalıcı olarak silinir; geri alınamaz.", "yazi-kucuk");
            silUyari.style.whiteSpace = WhiteSpace.Normal; silUyari.style.color = new Color(1f, 0.6f, 0.5f);
            sag.Add(silUyari);
            TextField sp = null;
            // The password field for deletion appears only when the account has a password.
            // Otherwise an empty string is sent.
            if (parolaVar)
            {
                sag.Add(Arayuz.Yazi("Parola", "yazi-mini"));
                sp = Alan(true, Ortak.Kurallar.ParolaEnCok);
                sag.Add(sp);
            }
            // Silme, parolası olmayan pilot için de onay kutusuyla bilinçli bir işarete bağlı.
            var onay = new Toggle("Hesabımın kalıcı olarak silineceğini anlıyorum") { value = false };
            onay.style.marginTop = 6f;
            sag.Add(onay);
            var silmeBtn = Dugme("HESABIMI KALICI OLARAK SİL", () =>
            {
                // Without the checkbox ticked, only a local warning is shown and nothing is sent.
                if (!onay.value) { Mesaj("Önce onay kutusunu işaretle.", false); return; }
                // Sends the password, or an empty string, and a fixed confirmation word as the
                // second value.
                o.HesapIslemi(Ortak.HesapIslemTuru.HesapSil, sp != null ? sp.value : "", "SİL");
            });
            silmeBtn.style.marginTop = 8f;
            silmeBtn.style.backgroundColor = new Color(0.45f, 0.1f, 0.1f, 0.9f);
            sag.Add(silmeBtn);
        }

        /// <summary>Bir giriş sağlayıcısı (Google ya da Apple) için tek satır.</summary>
        private void GirisYolu(VisualElement ust, OyunYoneticisi o, Ortak.SosyalSaglayici s, bool bagli, string eposta)
        {
            string ad = s == Ortak.SosyalSaglayici.Apple ? "Apple" : "Google";
            var satir = Arayuz.Kutu("satir");
            satir.style.alignItems = Align.Center; satir.style.marginTop = 4f;
            VisualElement simge = s == Ortak.SosyalSaglayici.Apple ? (VisualElement)new AppleSimgesi(Color.white) : new GoogleSimgesi();
            simge.style.width = 22f; simge.style.height = 22f; simge.style.marginRight = 10f;
            simge.style.flexShrink = 0f;
            satir.Add(simge);
            // Status text: linked with an e-mail shows "Name · address", linked without one shows
            // "Name · bağlı", and unlinked shows "Name · bağlı değil".
            string durum = bagli ? string.IsNullOrEmpty(eposta) ? ad + " · bağlı" : ad + " · " + eposta : ad + " · bağlı değil";
            var etiket = Arayuz.Yazi(durum, "yazi-kucuk");
            etiket.style.flexGrow = 1f;
            etiket.style.color = bagli ? new Color(0.55f, 1f, 0.65f) : new Color(0.7f, 0.78f, 0.88f);
            satir.Add(etiket);
            Button d;
            if (bagli)
                d = Dugme("BAĞI KALDIR", () => o.SosyalKaldir(s));
            else
                d = Dugme((s == Ortak.SosyalSaglayici.Apple ? "APPLE'A BAĞLA" : "GOOGLE'A BAĞLA"), () =>
                {
                    // Unsupported providers get a local failure message and no request is sent.
                    if (!SosyalGiris.Destekli(s)) { Mesaj(SosyalGiris.DesteklenmiyorMetni(s), false); return; }
                    o.SosyalBagla(s);
                });
            d.style.width = 190f; d.style.fontSize = 15f;
            satir.Add(d);
            ust.Add(satir);
        }

        /// <summary>
        /// Creates a text field with a length cap. Password fields are masked with a bullet.
        /// </summary>
        private static TextField Alan(bool parola, int enCok)
        {
            var a = new TextField { maxLength = enCok, isPasswordField = parola };
            if (parola) a.maskChar = '•';
            a.AddToClassList("alan");
            a.style.height = 40f; a.style.fontSize = 18f;
            return a;
        }

        /// <summary>
        /// Creates a secondary-style button 40 units high that runs the given action.
        /// </summary>
        private static Button Dugme(string metin, System.Action eylem)
        {
            var b = new Button(eylem) { text = metin };
            b.AddToClassList("dugme-ikincil");
            b.style.height = 40f;
            return b;
        }

        /// <summary>
        /// Call repeatedly. When the window is closed it hides the root and cancels any capture.
        /// When open, it enforces the allowed tabs, shows the selected one, redraws dirty lazy
        /// tabs, keeps the OTO toggle in sync, expires the message and polls for a captured key.
        /// </summary>
        public void Guncelle(OyunYoneticisi o)
        {
            _kok.style.display = o.AyarlarAcik ? DisplayStyle.Flex : DisplayStyle.None;
            if (!o.AyarlarAcik)
            {
                // Closing mid-capture clears _bekleyen and the capture flag, so the next key press
                // is not swallowed.
                if (_bekleyen.HasValue) { _bekleyen = null; Tuslar.Yakalaniyor = false; TusYazilari(); }
                return;
            }
            bool oyunda = o.Ekran == Ekran.Oyunda;
            // The account and block tabs exist only on the in-game screen. If either is selected
            // elsewhere, the selection falls back to Genel and the two tab buttons are hidden.
            if (!oyunda && (_sekme == Sekme.Hesap || _sekme == Sekme.Engel)) _sekme = Sekme.Genel;
            _sekmeler[Sekme.Hesap].style.display = oyunda ? DisplayStyle.Flex : DisplayStyle.None;
            _sekmeler[Sekme.Engel].style.display = oyunda ? DisplayStyle.Flex : DisplayStyle.None;

            _engel.style.display = _sekme == Sekme.Engel ? DisplayStyle.Flex : DisplayStyle.None;
            _genel.style.display = _sekme == Sekme.Genel ? DisplayStyle.Flex : DisplayStyle.None;
            _tuslar.style.display = _sekme == Sekme.Tuslar ? DisplayStyle.Flex : DisplayStyle.None;
            _kisayol.style.display = _sekme == Sekme.Kisayollar ? DisplayStyle.Flex : DisplayStyle.None;
            _hesap.style.display = _sekme == Sekme.Hesap ? DisplayStyle.Flex : DisplayStyle.None;
            // Passes the shared body element and the selected tab's enum index to
            // Canlandirma.Sekme.
            Canlandirma.Sekme(_genel.parent, (int)_sekme);

            foreach (var kv in _sekmeler)
            {
                bool secili = kv.Key == _sekme;
                kv.Value.style.backgroundColor = secili ? new Color(0.12f, 0.42f, 0.72f, 0.95f) : new Color(1f, 1f, 1f, 0.05f);
                kv.Value.style.color = secili ? Color.white : new Color(0.65f, 0.75f, 0.85f);
            }

            // Lazy tabs are rebuilt only while selected and dirty. The flag is cleared first, so a
            // redraw happens at most once per marking.
            if (_sekme == Sekme.Hesap && _hesapKirli) { _hesapKirli = false; HesapCiz(o); }
            if (_sekme == Sekme.Engel && _engelKirli) { _engelKirli = false; EngelCiz(o); }
            if (_otoAnahtar != null && _otoAnahtar.value != Ayarlar.Oto) _otoAnahtar.SetValueWithoutNotify(Ayarlar.Oto); // solda kısayoldan da değişebiliyor
            // Clears the message once more than 8 unscaled seconds have passed since it was set.
            if (Time.unscaledTime - _mesajZamani > 8f && _mesaj.text != "") _mesaj.text = "";
            // Runs last, after any redraws, so the capture ends with TusYazilari relabelling the
            // current buttons.
            TusYakala();
        }

        /// <summary>
        /// Adds a labelled 0–1 slider with a percentage readout. Each change runs the callback,
        /// updates the readout (0.5 → "50%") and saves PlayerPrefs.
        /// </summary>
        private static void Kaydirici(VisualElement ust, string ad, float deger, System.Action<float> degisti)
        {
            var satir = Arayuz.Kutu("satir");
            satir.style.marginBottom = 4f;
            var etiket = Arayuz.Yazi(ad, "yazi-kucuk");
            etiket.style.width = 170f;
            satir.Add(etiket);
            var kayar = new Slider(0f, 1f) { value = deger };
            kayar.style.flexGrow = 1f;
            var yuzde = Arayuz.Yazi(Mathf.RoundToInt(deger * 100f) + "%", "yazi-kucuk");
            yuzde.style.width = 56f;
            kayar.RegisterValueChangedCallback((e) => { degisti(e.newValue); yuzde.text = Mathf.RoundToInt(e.newValue * 100f) + "%"; PlayerPrefs.Save(); });
            satir.Add(kayar); satir.Add(yuzde);
            ust.Add(satir);
        }

        /// <summary>
        /// Adds a toggle that runs its callback and saves PlayerPrefs on each change, and returns
        /// the toggle so the caller can keep it.
        /// </summary>
        private static Toggle Anahtar(VisualElement ust, string ad, bool deger, System.Action<bool> degisti)
        {
            var a = new Toggle(ad) { value = deger };
            a.style.fontSize = 18f; a.style.marginBottom = 4f;
            a.RegisterValueChangedCallback((e) => { degisti(e.newValue); PlayerPrefs.Save(); });
            ust.Add(a);
            return a;
        }

        /// <summary>
        /// Tab identifiers. The order matters because the integer value goes to Canlandirma.Sekme,
        /// and the first value, Genel, is the default tab.
        /// </summary>
        private enum Sekme { Genel, Kisayollar, Tuslar, Hesap, Engel }
    }
}
