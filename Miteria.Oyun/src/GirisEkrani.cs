/*
 * Builds the login and sign-up screen with UI Toolkit and keeps it in step with the state reached
 * through OyunYoneticisi.O. The constructor creates every element once and wires field and button
 * callbacks that either write straight into that state or start actions on it. It also subscribes
 * to SunucuListesi.Degisti so the server rows are rebuilt whenever that event fires. Guncelle is
 * the refresh pass: it reads the state, switches sections on and off, and rewrites labels, colours
 * and enabled flags, mostly only when a value differs from what is already shown. Safe-area insets
 * are applied to the corner widgets from inside Guncelle, and only when they change.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// One instance owns one element tree added to the screen layer. Every UI field is readonly and
    /// set in the constructor, so later changes go through styles and text rather than by replacing
    /// elements.
    /// </summary>
    public sealed class GirisEkrani
    {
        /// <summary>
        /// Side blurbs indexed by side number. Index 0 is an empty slot so that Aciklamalar[t]
        /// lines up with the 1-based side loop.
        /// </summary>
        private static readonly string[] Aciklamalar =
        {
            "",
            "Bozkırın hızlı avcıları. Keşfe ve baskına ilk onlar çıkar.",
            "Ağır zırhın ve madenin ustaları. Tersaneleri hiç durmaz.",
            "Işığı ve enerjiyi bilenler. Kalkanları galaksinin en parlağı.",
            "Kayıp göç gemisinden dönen yol bilenler. Her geçidi yeşim taşına yazdılar.",
        };

        private readonly VisualElement _kok, _hosgeldin, _form, _kartlarKutu;
        private readonly Label _hosgeldinAd, _hata, _guncellemeYazi;
        private readonly Button _sekmeGiris, _sekmeKayit, _basla, _magazaDugme, _guncelleDugme, _google, _apple, _sosyalVazgec;
        private readonly Label _sosyalDurum;
        private readonly SosyalKayitPenceresi _sosyalPencere;
        /// <summary>
        /// Slot 0 holds the "choose for me" button and slots 1 to Taraflar.Sayi hold the side
        /// cards. This lets Guncelle recolour borders by side number, with 0 meaning the game
        /// picks.
        /// </summary>
        private readonly VisualElement[] _kartlar = new VisualElement[5];
        private readonly TextField _ad, _parola, _parolaTekrar, _eposta;
        private readonly VisualElement _sunucuListe, _sunucuKutu;
        private readonly Button _unuttum;
        private readonly VisualElement _guncelleme, _surum, _ayarDugme, _dilSecim;
        private readonly VisualElement _onay, _parolaTekrarKutu;
        private readonly Toggle _hatirla;
        private readonly ScrollView _govde;  // yazı büyüyünce seçenekler ekrandan taşmasın diye

        /// <summary>
        /// Captured once from Guncelleyici.Destekli. Both the update button's click branch and its
        /// label use this snapshot instead of rereading the flag.
        /// </summary>
        private readonly bool _otomatik;

        // Güvenli alan değiştiğinde köşeleri kaydır
        private float _sonSol = -1, _sonSag = -1, _sonUst = -1, _sonAlt = -1;

        /// <summary>
        /// Last side whose selection was drawn. 255 is outside the values this screen assigns to
        /// SeciliTaraf (0 to Taraflar.Sayi), so the first visible Guncelle call always repaints the
        /// card borders.
        /// </summary>
        private byte _gosterilenTaraf = 255;

        /// <summary>Görüntü denetimi için: giriş gövdesini en alta, taraf seçim kartlarına kaydırır.</summary>
        public static bool DenemeTarafaKaydir;

        public GirisEkrani(Arayuz a)
        {
            // Used only for the initial toggle and field values. The callbacks below reread
            // OyunYoneticisi.O at the moment they fire.
            var o = OyunYoneticisi.O;

            _kok = Arayuz.Kutu("tam");
            _kok.name = "giris";
            _kok.pickingMode = PickingMode.Position;
            a.EkranKatmani.Add(_kok);

            var baslik = Arayuz.Yazi("MITERIA");
            baslik.name = "logo";
            Arayuz.Baslik(baslik);
            _kok.Add(baslik);

            var alt = Arayuz.Yazi("SHADOW FRONT");
            alt.name = "logo-alt";
            Arayuz.Baslik(alt);
            _kok.Add(alt);

            var panel = Arayuz.Kutu("panel", "panel-ust-cizgi");
            panel.name = "giris-panel";
            panel.pickingMode = PickingMode.Position;
            // Panel boy farkı bıraktığında esnesin; kaydırma kabı da bırakıp küçülebilmeli, yoksa bekleme
            // çubuğu taşma altında kalıp düğmeler paneli MAVİ dolgusunun dışına uzatabiliyordu
            panel.style.flexShrink = 1;
            _kok.Add(panel);

            // Pencere kısalınca alttaki düğmeler erişilmez olmasın diye form kendi kabında kayar
            _govde = new ScrollView(ScrollViewMode.Vertical);
            _govde.style.flexShrink = 1;
            _govde.verticalScrollerVisibility = ScrollerVisibility.Auto;
            _govde.horizontalScrollerVisibility = ScrollerVisibility.Hidden;
            panel.Add(_govde);

            // DokunmatikPanel.Acik is checked only here, during construction, so the larger
            // heading sizes stay fixed for the life of the screen.
            if (DokunmatikPanel.Acik)
            {
                // Telefonda panel genişliğe sabitlenir; yazılar da o orana göre büyür
                baslik.style.fontSize = 64;
                baslik.style.letterSpacing = 14;
                alt.style.fontSize = 22;
                alt.style.marginBottom = 14;
            }

            // Daha önce kuruluysa hesap belirteci geçerli olduğu sürece form açılmaz: yazdığın ad
            // oturumu sessizce yetkisiz kılabiliyordu. Hesap sahibi kendi pilotuyla girer,
            // başkası için "Başka pilotla gir" düğmesi belirteci unutur.
            _hosgeldin = Arayuz.Kutu();
            _hosgeldin.Add(Arayuz.Yazi("TEKRAR HOŞ GELDİN", "alan-baslik", "ortala"));
            _hosgeldinAd = Arayuz.Yazi("", "ortala");
            // Ad alanı yazıyı beş puntoya kırpıyordu ve karakter başına boşluk olmayınca
            // soldan da yutuyordu; kendi satırına geniş ve büyük yazılır
            _hosgeldinAd.style.fontSize = 46;
            _hosgeldinAd.style.color = new StyleColor(new Color(0.93f, 0.97f, 1f));
            Arayuz.Baslik(_hosgeldinAd);
            _hosgeldin.Add(_hosgeldinAd);
            // Guncelle chooses between this welcome block and the form from KayitliBelirtec alone.
            // This handler also nulls Hata so the previous message is not carried over.
            var baskaOyeye = new Button(() => { OyunYoneticisi.O.BelirteciUnut(); OyunYoneticisi.O.Hata = null; }) { text = "Başka pilotla gir" };
            baskaOyeye.AddToClassList("dugme-ikincil");
            baskaOyeye.style.marginTop = 10;

            _sunucuKutu = Arayuz.Kutu();
            // The order of Add calls sets the scroll order: the server list and welcome block
            // first, then the form, start button, error line and update button, which are added
            // further down.
            _govde.Add(_sunucuKutu);
            _govde.Add(_hosgeldin);
            _form = Arayuz.Kutu();

            // ---- SUNUCU ----
            // En üstte çünkü açılınca önce bu soruluyor: hangi sunucu, önerilisini manuel girmeden
            {
                var satirSunucu = Arayuz.Kutu("satir");
                satirSunucu.style.alignItems = Align.Center;
                var sunuBas = Arayuz.Yazi("SUNUCU SEÇ", "alan-baslik");
                sunuBas.style.flexGrow = 1;
                satirSunucu.Add(sunuBas);
                // Only asks SunucuListesi to refresh. The rows here are redrawn only when the
                // Degisti event calls SunucuSatirlari.
                var yenile = new Button(() => SunucuListesi.Yenile(OyunYoneticisi.O)) { text = "YENİLE" };
                yenile.AddToClassList("dugme-ikincil");
                yenile.style.height = 30;
                yenile.style.fontSize = 14;
                yenile.style.width = 110;
                satirSunucu.Add(yenile);
                _sunucuKutu.Add(satirSunucu);

                _sunucuListe = Arayuz.Kutu();
                _sunucuListe.style.marginBottom = 14;
                _sunucuKutu.Add(_sunucuListe);

                // Subscribing first means later list changes are caught. The direct call then
                // draws whatever list is already known.
                SunucuListesi.Degisti += SunucuSatirlari;
                SunucuSatirlari();
            }

            // ---- GİRİŞ / KAYIT ----
            var satir = Arayuz.Kutu("satir");
            // The tabs only flip KayitKipi. Which fields, links and start-button label appear is
            // decided in Guncelle from that flag.
            _sekmeGiris = new Button(() => OyunYoneticisi.O.KayitKipi = false) { text = "GİRİŞ" };
            _sekmeKayit = new Button(() => OyunYoneticisi.O.KayitKipi = true) { text = "YENİ PİLOT" };
            foreach (var b in new[] { _sekmeGiris, _sekmeKayit })
            {
                b.AddToClassList("dugme-ikincil");
                b.style.flexGrow = 1;
                b.style.height = 46;   // sekmeler de yazıyla büyür, ezilmesin
                b.style.fontSize = 22;
                satir.Add(b);
            }
            // Google ve Apple en üstte. Normal form hızlıca girebilenlere kalıyor.
            {
                var sosyalKutu = Arayuz.Kutu();
                sosyalKutu.style.marginBottom = 8;
                _google = SosyalDugmeler.Yap(SosyalSaglayici.Google, () => OyunYoneticisi.O.SosyalGirisBaslat(SosyalSaglayici.Google), 52f);
                sosyalKutu.Add(_google);
                // The Apple button exists only when SosyalGiris.AppleGoster is true at
                // construction. Otherwise _apple stays null, which is why Guncelle checks it
                // before enabling it.
                if (SosyalGiris.AppleGoster)
                {
                    _apple = SosyalDugmeler.Yap(SosyalSaglayici.Apple, () => OyunYoneticisi.O.SosyalGirisBaslat(SosyalSaglayici.Apple), 52f);
                    sosyalKutu.Add(_apple);
                }

                // Durum + vazgeç tek satırda; akış sürerken görünür olur ve canlı yazar
                var durumSatir = Arayuz.Kutu("satir");
                durumSatir.style.alignItems = Align.Center;
                _sosyalDurum = Arayuz.Yazi("", "yazi-kucuk");
                _sosyalDurum.style.flexGrow = 1;
                _sosyalDurum.style.whiteSpace = WhiteSpace.Normal;
                durumSatir.Add(_sosyalDurum);
                // Displayed only while Guncelle finds the social flow busy, so this cancel can be
                // pressed only during a running flow.
                _sosyalVazgec = new Button(() => SosyalGiris.O.Vazgec()) { text = "Vazgeç" };
                _sosyalVazgec.AddToClassList("dugme-ikincil");
                _sosyalVazgec.style.height = 30;
                _sosyalVazgec.style.fontSize = 14;
                _sosyalVazgec.style.width = 110;
                durumSatir.Add(_sosyalVazgec);
                sosyalKutu.Add(durumSatir);

                var veya = Arayuz.Yazi("ya da pilot adı ve parolayla", "yazi-mini", "ortala");
                veya.style.marginTop = 4;
                veya.style.color = new StyleColor(new Color(0.6f, 0.7f, 0.82f));
                sosyalKutu.Add(veya);
                _form.Add(sosyalKutu);
            }

            _form.Add(satir);

            _form.Add(Arayuz.Yazi("PİLOT ADI", "alan-baslik"));
            // maxLength comes from Kurallar. Each keystroke copies the text into PilotAdi, so the
            // stored value follows the field as the user types.
            _ad = Alan(Kurallar.AdEnCok);
            _ad.RegisterValueChangedCallback(e => OyunYoneticisi.O.PilotAdi = e.newValue);
            _form.Add(_ad);

            _form.Add(Arayuz.Yazi("PAROLA", "alan-baslik"));
            _parola = Alan(Kurallar.ParolaEnCok, parola: true);
            _parola.RegisterValueChangedCallback(e => OyunYoneticisi.O.Parola = e.newValue);
            _form.Add(_parola);

            // Yeni pilotta: parola tekrarı ve isteğe bağlı e-posta. Girişte hiçbiri gösterilmez.
            _parolaTekrarKutu = Arayuz.Kutu();
            _parolaTekrarKutu.Add(Arayuz.Yazi("PAROLA (TEKRAR)", "alan-baslik"));
            _parolaTekrar = Alan(Kurallar.ParolaEnCok, parola: true);
            _parolaTekrar.RegisterValueChangedCallback(e => OyunYoneticisi.O.ParolaTekrar = e.newValue);
            _parolaTekrarKutu.Add(_parolaTekrar);
            _parolaTekrarKutu.Add(Arayuz.Yazi("E-POSTA  (isteğe bağlı · parolanı unutursan hesabını kurtarmak için)", "alan-baslik"));
            // The e-mail field uses a fixed 120-character cap instead of a Kurallar limit.
            _eposta = Alan(120);
            _eposta.RegisterValueChangedCallback(e => OyunYoneticisi.O.Eposta = e.newValue);
            _parolaTekrarKutu.Add(_eposta);
            // The whole box is hidden outside sign-up mode, so the repeat password and e-mail are
            // only shown on the YENİ PİLOT tab.
            _form.Add(_parolaTekrarKutu);

            // ---- TARAF ----
            _kartlarKutu = Arayuz.Kutu();
            _kartlarKutu.Add(Arayuz.Yazi("TARAFINI SEÇ (sonradan değişmez)", "alan-baslik"));
            var satirTaraf = Arayuz.Kutu("satir");
            // Boy 2x2: dengeli izgara; genişlikte yan yana, darda alt alta sarar.
            satirTaraf.style.marginLeft = -7;
            satirTaraf.style.marginRight = -7;
            satirTaraf.style.flexWrap = Wrap.Wrap;
            _kartlarKutu.Add(satirTaraf);
            // Builds one card per side from 1 up to Taraflar.Sayi. Indexing Aciklamalar[t] and the
            // five-slot _kartlar[t] requires that count to be at most 4.
            for (byte t = 1; t <= Taraflar.Sayi; t++)
            {
                // A for loop variable is shared across iterations, so each click lambda needs its
                // own copy. Without it, every card would store the value t holds after the loop
                // ends.
                byte taraf = t;
                var kart = Arayuz.Kutu("taraf-kart");
                kart.pickingMode = PickingMode.Position;
                // Boy serbest + kare oran: kart genişleyince dikey uzama / düzen sıçraması olmaz
                kart.style.height = StyleKeyword.Auto;
                kart.style.minHeight = 148;
                // With wrapping on the row, a 42 percent basis leaves room for two cards per line
                // but not three.
                kart.style.flexBasis = Length.Percent(42);
                kart.style.marginBottom = 10;
                Motif.KoseSusle(kart, Gorsel.Saydam(Renkler.Taraf(taraf), 0.75f), 14f);
                // A click anywhere on the card records the side. The highlight follows on the next
                // Guncelle, which compares the value against _gosterilenTaraf.
                kart.RegisterCallback<ClickEvent>(_ => OyunYoneticisi.O.SeciliTaraf = taraf);

                var ust = Arayuz.Kutu("satir");
                ust.Add(new Arma(taraf));
                var yazilar = Arayuz.Kutu();
                yazilar.style.marginLeft = 12;
                var taraAd = Arayuz.Yazi(Metin.Buyuk(Taraflar.KisaAd(taraf)), "taraf-ad");
                taraAd.style.color = new StyleColor(Renkler.Taraf(taraf));
                Arayuz.Baslik(taraAd);
                yazilar.Add(taraAd);
                yazilar.Add(Arayuz.Yazi(Taraflar.Ad(taraf), "yazi-mini"));
                ust.Add(yazilar);
                kart.Add(ust);

                kart.Add(Arayuz.Yazi(Aciklamalar[t], "taraf-aciklama"));

                // Seçim etkisi varsa açıkça yazılır: karar anında görünür olsun
                var etki = TarafPasifi.Bul(taraf);
                if (etki != null && etki.Yuzde > 0)
                {
                    var etkiYazi = Arayuz.Yazi($"{etki.Ad} · {etki.Aciklama}", "yazi-mini");
                    etkiYazi.style.color = new StyleColor(Renkler.Taraf(taraf));
                    etkiYazi.style.whiteSpace = WhiteSpace.Normal;
                    etkiYazi.style.marginTop = 6;
                    kart.Add(etkiYazi);
                }
                satirTaraf.Add(kart);
                _kartlar[t] = kart;
            }

            // SeciliTaraf 0 means the game picks. Storing this button in slot 0 of _kartlar lets
            // Guncelle give it a highlighted border in the same way as the cards.
            var benSec = new Button(() => OyunYoneticisi.O.SeciliTaraf = 0) { text = "Bana sen seç (en az kalabalık taraf)" };
            benSec.AddToClassList("dugme-ikincil");
            benSec.style.marginTop = 8;
            _kartlarKutu.Add(benSec);
            _kartlar[0] = benSec;

            _form.Add(_kartlarKutu);

            // Yeni pilot onayı: seçeneğin hemen altında, düğmeden önce. Aynen web sitesindeki gibi salt okunur satır
            _onay = Arayuz.Kutu("satir");
            _onay.style.flexWrap = Wrap.Wrap;
            _onay.style.marginTop = 8;
            _onay.style.alignItems = Align.Center;
            _onay.Add(Arayuz.Yazi("Pilot oluşturarak", "yazi-mini"));
            // Kendi yazısıyla görünsün, ancak gerçek düğme olduğu için yazıya tıklayınca tarayıcı açılır
            foreach (var (ad, yol) in new[] { ("Kullanım Şartları", "/yasal/kullanim-sartlari/"), ("Gizlilik Bildirimi", "/yasal/gizlilik/") })
            {
                var baglanti = new Button(() => Application.OpenURL(OyunYoneticisi.O.WebAdresi + yol)) { text = ad };
                // Transparent background and zero borders make the button read as link text inside
                // the wrapping sentence.
                baglanti.style.backgroundColor = new StyleColor(new Color(0, 0, 0, 0));
                baglanti.style.borderTopWidth = baglanti.style.borderBottomWidth = baglanti.style.borderLeftWidth = baglanti.style.borderRightWidth = 0;
                baglanti.style.color = new StyleColor(new Color(0.45f, 0.75f, 1f));
                baglanti.style.fontSize = 15;
                baglanti.style.paddingLeft = baglanti.style.paddingRight = 3;
                baglanti.style.marginLeft = baglanti.style.marginRight = 0;
                _onay.Add(baglanti);
            }
            _onay.Add(Arayuz.Yazi("metinlerini kabul edersin.", "yazi-mini"));
            _form.Add(_onay);

            // Parola sıfırlama sayfası (aynı web sitesi)
            _unuttum = new Button(() => Application.OpenURL(OyunYoneticisi.O.WebAdresi + "/hesap/sifirla")) { text = "Parolamı unuttum" };
            _unuttum.AddToClassList("dugme-ikincil");
            _unuttum.style.height = 30;
            _unuttum.style.fontSize = 15;
            _unuttum.style.marginTop = 6;
            _unuttum.style.alignSelf = Align.FlexEnd;
            _unuttum.style.backgroundColor = new StyleColor(new Color(0, 0, 0, 0));
            _unuttum.style.borderTopWidth = _unuttum.style.borderBottomWidth = _unuttum.style.borderLeftWidth = _unuttum.style.borderRightWidth = 0;
            _unuttum.style.color = new StyleColor(new Color(0.45f, 0.75f, 1f));
            _form.Add(_unuttum);

            _hatirla = new Toggle("Beni bu bilgisayarda hatırla");
            // Seeded from the stored value once. After that only the toggle writes BeniHatirla,
            // and nothing here reads it back.
            _hatirla.value = o.BeniHatirla;
            _hatirla.style.marginTop = 12;
            _hatirla.style.fontSize = 18;
            _hatirla.RegisterValueChangedCallback(e => OyunYoneticisi.O.BeniHatirla = e.newValue);
            _form.Add(_hatirla);

            _govde.Add(_form);

            // ---- UÇUŞA BAŞLA ----
            // Yeniden bağlanırken düğme vazgeçip giriş ekranına döner
            _basla = new Button(() => { var oy = OyunYoneticisi.O; if (oy.YenidenBaglaniyor) oy.GirisEkraninaDon(); else oy.Baglan(); }) { text = "UÇUŞA BAŞLA" };
            _basla.AddToClassList("dugme-ana");
            Arayuz.Baslik(_basla);
            _govde.Add(_basla);

            _hosgeldin.Add(baskaOyeye);
            baskaOyeye.BringToFront();

            // Oyundan dönüldüğünde sunucu mesajı burada da belli olsun
            _hata = Arayuz.Yazi("");
            _hata.name = "giris-hata";
            _govde.Add(_hata);

            // Sunucu daha yeni bir sürüm isteyince güncelleme adresine gitmek için
            _magazaDugme = new Button(() => { var s = OyunYoneticisi.O.GuncellemeAdresi; if (!string.IsNullOrEmpty(s)) Application.OpenURL(s); }) { text = "GÜNCELLE" };
            _magazaDugme.AddToClassList("dugme-ana");
            _magazaDugme.style.display = DisplayStyle.None;
            _govde.Add(_magazaDugme);

            // Absolutely positioned banner in the top-left of the root. It is displayed only while
            // YeniSurum is set, and its left and top are later increased by the safe-area insets.
            _guncelleme = Arayuz.Kutu("satir");
            _guncelleme.style.position = Position.Absolute;
            _guncelleme.style.top = 20;
            _guncelleme.style.left = 20;
            _guncelleme.style.alignItems = Align.Center;
            _guncelleme.style.backgroundColor = new StyleColor(new Color(0.45f, 0.30f, 0.06f, 0.95f));
            _guncelleme.style.paddingLeft = 16;
            _guncelleme.style.paddingRight = 8;
            _guncelleme.style.paddingTop = 6;
            _guncelleme.style.paddingBottom = 6;
            _guncelleme.style.borderTopLeftRadius = _guncelleme.style.borderTopRightRadius = _guncelleme.style.borderBottomLeftRadius = _guncelleme.style.borderBottomRightRadius = 6;
            _guncellemeYazi = Arayuz.Yazi("", "yazi-deger");
            _guncellemeYazi.style.fontSize = 19;
            _guncelleme.Add(_guncellemeYazi);
            _otomatik = Guncelleyici.Destekli;
            _guncelleDugme = new Button(() =>
            {
                var oo = OyunYoneticisi.O;
                // Starts the in-game update only when automatic updating is supported, SonSurum is
                // known and Guncelleyici.D is not Hata. Any other case opens
                // OyunYoneticisi.MagazaSayfasi.
                if (_otomatik && oo.SonSurum != null && Guncelleyici.D != Guncelleyici.Durum.Hata)
                {
                    Guncelleyici.Baslat(oo, oo.SonSurum);
                }
                else
                {
                    Application.OpenURL(OyunYoneticisi.MagazaSayfasi);
                }
            })
            { text = _otomatik ? "GÜNCELLE" : "İNDİR" };
            _guncelleDugme.AddToClassList("dugme-ikincil");
            _guncelleDugme.style.marginLeft = 14;
            _guncelleDugme.style.width = 150;
            _guncelleme.Add(_guncelleDugme);
            _guncelleme.style.display = DisplayStyle.None;
            _kok.Add(_guncelleme);

            // Receives _kok as its parent, and Guncelle refreshes it on every visible pass.
            _sosyalPencere = new SosyalKayitPenceresi(_kok);

            _surum = Arayuz.Yazi("Erken erişim · " + Application.version);
            _surum.name = "surum";
            _kok.Add(_surum);

            var ayar = new Button(() => OyunYoneticisi.O.AyarlarAcik = true) { text = "AYARLAR" };
            ayar.AddToClassList("dugme-ikincil");
            ayar.style.position = Position.Absolute;
            ayar.style.right = 20;
            ayar.style.top = 20;
            ayar.style.width = 160;
            _ayarDugme = ayar;
            _kok.Add(ayar);

            var dil = Dil.SecimKutusu();
            dil.AddToClassList("dil-secim");
            dil.style.position = Position.Absolute;
            // At 190 from the right, the language box leaves a 10-unit gap to the settings button,
            // which sits 20 from the right and is 160 wide. KoseleriGuvenliAlanaAl keeps both base
            // offsets and adds the same right inset to each.
            dil.style.right = 190;
            dil.style.top = 20;
            dil.style.width = 230;
            _dilSecim = dil;
            _kok.Add(dil);

            // Without notify, so loading the saved values does not run the change callbacks and
            // write them straight back.
            _ad.SetValueWithoutNotify(o.PilotAdi);
            _parola.SetValueWithoutNotify(o.Parola);

            // Enter or keypad Enter in any of the four fields calls Baglan directly, without the
            // reconnect check the start button makes.
            foreach (var alan in new[] { _ad, _parola, _parolaTekrar, _eposta })
                alan.RegisterCallback<KeyDownEvent>(e => { if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter) OyunYoneticisi.O.Baglan(); });
        }

        /// <summary>
        /// Returns a field tagged with the "alan" class and capped at enCok characters. Password
        /// fields are masked with a bullet.
        /// </summary>
        private static TextField Alan(int enCok, bool parola = false)
        {
            var a = new TextField { maxLength = enCok, isPasswordField = parola };
            if (parola) a.maskChar = '•';
            a.AddToClassList("alan");
            return a;
        }

        /// <summary>Sunucu listesi değişince satırları yeniden çizer.</summary>
        private void SunucuSatirlari()
        {
            // The list is rebuilt from scratch each time, so Clear removes the old rows together
            // with their click handlers.
            _sunucuListe.Clear();
            var secili = SunucuListesi.Secili;
            foreach (var sunucu in SunucuListesi.Sunucular)
            {
                // foreach gives each iteration its own sunucu, so each row's lambda selects that
                // row's server.
                var satir = new Button(() => SunucuListesi.Sec(sunucu));
                satir.AddToClassList("sunucu-satir");
                // The selected row is found by comparing kimlik values with SunucuListesi.Secili.
                if (sunucu.kimlik == secili.kimlik) satir.AddToClassList("sunucu-secili");
                satir.style.flexDirection = FlexDirection.Row;
                satir.style.alignItems = Align.Center;

                var nokta = new Label("●");
                nokta.AddToClassList("sunucu-nokta");
                // The dot is green for Acik, red for Kapali, and grey for anything else, such as
                // Yoklaniyor.
                nokta.style.color = new StyleColor(
                      sunucu.Durum == SunucuListesi.Durum.Acik ? new Color(0.24f, 0.88f, 0.56f)
                    : sunucu.Durum == SunucuListesi.Durum.Kapali ? new Color(0.95f, 0.35f, 0.35f)
                    : new Color(0.6f, 0.65f, 0.75f));
                satir.Add(nokta);

                // The region is appended with a separator only when it is non-empty. For example,
                // bolge "EU" gives ad followed by "  ·  EU".
                var ad = new Label(sunucu.ad + (string.IsNullOrEmpty(sunucu.bolge) ? "" : "  ·  " + sunucu.bolge));
                ad.AddToClassList("sunucu-ad");
                ad.style.flexGrow = 1;
                satir.Add(ad);

                // Any state other than Yoklaniyor or Kapali is reported as open. For example, 12
                // online at 48 ms reads "Açık · 12 pilot · 48 ms".
                var durum = new Label(sunucu.Durum == SunucuListesi.Durum.Yoklaniyor
                    ? "Yoklanıyor…"
                    : sunucu.Durum == SunucuListesi.Durum.Kapali
                        ? "Kapalı"
                        : $"Açık · {sunucu.Cevrimici} pilot · {sunucu.GecikmeMs} ms");
                durum.AddToClassList("sunucu-durum");
                satir.Add(durum);

                _sunucuListe.Add(satir);
            }
        }

        private void KoseleriGuvenliAlanaAl()
        {
            float sol = GuvenliAlan.Sol, sag = GuvenliAlan.Sag, ust = GuvenliAlan.Ust, alt = GuvenliAlan.Alt;
            // Styles are written only when an inset differs from the last applied one. The -1
            // start values make the first call apply them unless an inset is exactly -1.
            if (sol == _sonSol && sag == _sonSag && ust == _sonUst && alt == _sonAlt) return;
            _sonSol = sol; _sonSag = sag; _sonUst = ust; _sonAlt = alt;

            // Each offset is its base margin plus the inset on that side. With a right inset of
            // 30, the version label sits 46 from the right, the settings button 50 and the
            // language box 220.
            _surum.style.right = 16 + sag;
            _surum.style.bottom = 10 + alt;
            _ayarDugme.style.right = 20 + sag;
            _ayarDugme.style.top = 20 + ust;
            _dilSecim.style.right = 190 + sag;
            _dilSecim.style.top = 20 + ust;
            _guncelleme.style.left = 20 + sol;
            _guncelleme.style.top = 20 + ust;
        }

        public void Guncelle(OyunYoneticisi o, bool gorunur)
        {
            // The settings view takes precedence: while AyarlarAcik is set, the whole screen is
            // hidden and nothing below runs, including the safe-area pass.
            gorunur = gorunur && !o.AyarlarAcik;
            _kok.style.display = gorunur ? DisplayStyle.Flex : DisplayStyle.None;
            if (!gorunur) return;

            KoseleriGuvenliAlanaAl();

            // The banner is driven by YeniSurum, while its button acts on SonSurum. An empty
            // YeniSurum hides the banner whatever the updater state is.
            bool guncellemeVar = !string.IsNullOrEmpty(o.YeniSurum);
            _guncelleme.style.display = guncellemeVar ? DisplayStyle.Flex : DisplayStyle.None;
            if (guncellemeVar)
            {
                // A progress of 0.374 rounds to 37 and reads "%37". Any state not listed here,
                // including idle, shows the new and current versions.
                string s = Guncelleyici.D switch
                {
                    Guncelleyici.Durum.Indiriliyor => "Yeni sürüm indiriliyor: %" + Mathf.RoundToInt(Guncelleyici.Ilerleme * 100),
                    Guncelleyici.Durum.Dogrulaniyor => "İndirilen paket doğrulanıyor…",
                    Guncelleyici.Durum.Aciliyor => "Paket açılıyor…",
                    Guncelleyici.Durum.Yeniden => "Kuruluyor; oyun birkaç saniye içinde yeniden açılacak.",
                    Guncelleyici.Durum.Hata => Guncelleyici.HataMetni + " Siteden indirebilirsin.",
                    _ => "Yeni sürüm hazır: " + o.YeniSurum + "  (sende " + Application.version + ")",
                };
                if (_guncellemeYazi.text != s) _guncellemeYazi.text = s;
                // While downloading, verifying, unpacking or restarting, the button is disabled so
                // the update cannot be started a second time.
                bool mesgul = Guncelleyici.D == Guncelleyici.Durum.Indiriliyor || Guncelleyici.D == Guncelleyici.Durum.Dogrulaniyor
                            || Guncelleyici.D == Guncelleyici.Durum.Aciliyor || Guncelleyici.D == Guncelleyici.Durum.Yeniden;
                _guncelleDugme.SetEnabled(!mesgul);
                string etiket = Guncelleyici.D == Guncelleyici.Durum.Hata || !_otomatik ? "İNDİR" : "GÜNCELLE";
                if (_guncelleDugme.text != etiket) _guncelleDugme.text = etiket;
            }

            // Yerel hesap kaydı varken karşılama
            bool hosgeldin = !string.IsNullOrEmpty(o.KayitliBelirtec);
            // A stored token hides the whole form, including the tabs and social buttons, and
            // shows the welcome block with KayitliAd instead.
            _hosgeldin.style.display = hosgeldin ? DisplayStyle.Flex : DisplayStyle.None;
            _form.style.display = hosgeldin ? DisplayStyle.None : DisplayStyle.Flex;
            if (hosgeldin && _hosgeldinAd.text != o.KayitliAd)
                _hosgeldinAd.text = o.KayitliAd;

            // Girişten sonra parola bellekten silinir; alanlar da onu göstersin
            if (_parola.value != o.Parola) _parola.SetValueWithoutNotify(o.Parola);
            if (_parolaTekrar.value != o.ParolaTekrar) _parolaTekrar.SetValueWithoutNotify(o.ParolaTekrar);

            bool kayitKipi = o.KayitKipi;
            // The side cards, repeat password, e-mail and terms line belong to sign-up only. The
            // forgot-password link belongs to login only.
            _parolaTekrarKutu.style.display = kayitKipi ? DisplayStyle.Flex : DisplayStyle.None;
            _unuttum.style.display = kayitKipi ? DisplayStyle.None : DisplayStyle.Flex;
            _onay.style.display = kayitKipi ? DisplayStyle.Flex : DisplayStyle.None;
            _kartlarKutu.style.display = kayitKipi ? DisplayStyle.Flex : DisplayStyle.None;
            Sekme(_sekmeGiris, !kayitKipi);
            Sekme(_sekmeKayit, kayitKipi);

            // Yalnız denemede taraf kartlarını görünür tut
            if (DenemeTarafaKaydir && _govde != null) _govde.scrollOffset = new Vector2(0f, 100000f);

            // Seçim değiştiğinde kart çerçevelerini yeniden çiz
            if (_gosterilenTaraf != o.SeciliTaraf)
            {
                _gosterilenTaraf = o.SeciliTaraf;
                for (byte t = 1; t <= Taraflar.Sayi; t++)
                {
                    bool secili = o.SeciliTaraf == t;
                    _kartlar[t].EnableInClassList("taraf-kart-secili", secili);
                    Kenar(_kartlar[t], secili ? Renkler.Taraf(t) : new Color(1, 1, 1, 0.12f));
                }
                Kenar(_kartlar[0], o.SeciliTaraf == 0 ? new Color(0.6f, 0.8f, 1f) : new Color(1, 1, 1, 0.15f));
            }

            // The connecting state disables both social buttons. It also disables the start button
            // unless YenidenBaglaniyor is set.
            bool bekliyor = o.Ekran == Ekran.Baglaniyor;

            // Panelde durum + vazgeç yalnız akış sürerken görünür.
            var sosyal = SosyalGiris.O;
            // A null SosyalGiris.O counts as not busy. A null DurumMetni falls back to empty text,
            // which also hides the status label.
            bool sosyalMesgul = sosyal != null && sosyal.Mesgul;
            SosyalDugmeler.Etkin(_google, !bekliyor && !sosyalMesgul);
            if (_apple != null) SosyalDugmeler.Etkin(_apple, !bekliyor && !sosyalMesgul);
            string sosyalYazi = sosyalMesgul ? sosyal.DurumMetni ?? "" : "";
            if (_sosyalDurum.text != sosyalYazi) _sosyalDurum.text = sosyalYazi;
            _sosyalDurum.style.display = sosyalYazi.Length > 0 ? DisplayStyle.Flex : DisplayStyle.None;
            _sosyalVazgec.style.display = sosyalMesgul ? DisplayStyle.Flex : DisplayStyle.None;

            _sosyalPencere.Guncelle(o);
            // Label priority is reconnecting, then connecting, then welcome, then sign-up, then
            // login. For example, waiting in sign-up mode without reconnecting shows BAĞLANILIYOR…
            // and disables the button.
            _basla.SetEnabled(!bekliyor || o.YenidenBaglaniyor);
            string basla = o.YenidenBaglaniyor ? "VAZGEÇ" : bekliyor ? "BAĞLANILIYOR…" : hosgeldin ? "UÇUŞA BAŞLA" : kayitKipi ? "PİLOTU OLUŞTUR VE UÇ" : "GİRİŞ YAP";
            if (_basla.text != basla) _basla.text = basla;

            // Sadece değişince ata: aksi hâlde her kare yeniden yerleştirip ekranı titretiyordu
            string hata = o.Hata ?? "";
            if (_hata.text != hata) _hata.text = hata;
            // Messages shown while reconnecting are tinted amber. StyleKeyword.Null drops the
            // inline colour so the stylesheet colour applies again.
            _hata.style.color = o.YenidenBaglaniyor
                ? new StyleColor(new Color(1f, 0.85f, 0.45f))
                : new StyleColor(StyleKeyword.Null);

            // Web bağlantısı yalnız güncelleme adresi varken ve bir hata gösterilirken görünür.
            DisplayStyle magaza = !string.IsNullOrEmpty(o.GuncellemeAdresi) && hata.Length > 0
                ? DisplayStyle.Flex : DisplayStyle.None;
            // Compared before assigning so the display style is written only when it changes.
            if (_magazaDugme.style.display != magaza)
                _magazaDugme.style.display = magaza;
        }

        /// <summary>
        /// The tab state is shown through inline colours, not classes. The active tab gets a solid
        /// blue fill and white text.
        /// </summary>
        private static void Sekme(Button b, bool secili)
        {
            b.style.backgroundColor = new StyleColor(secili
                ? new Color(0.12f, 0.45f, 0.75f, 0.9f) : new Color(1, 1, 1, 0.05f));
            b.style.color = new StyleColor(secili ? Color.white : new Color(0.65f, 0.75f, 0.85f));
        }

        /// <summary>
        /// Sets all four border colours to one value; border width is not touched here.
        /// </summary>
        private static void Kenar(VisualElement e, Color c)
        {
            e.style.borderTopColor = new StyleColor(c);
            e.style.borderBottomColor = new StyleColor(c);
            e.style.borderLeftColor = new StyleColor(c);
            e.style.borderRightColor = new StyleColor(c);
        }
    }
}
