/*
 * Builds the in-game heads-up display once and then refreshes it every frame. The constructor
 * creates all panels on the HUD layer and keeps their labels, bars and buttons in readonly fields.
 * Guncelle takes the game manager each frame: it subscribes to the manager's events once, hides
 * the whole display while a window is open, and otherwise runs the section refreshers in a fixed
 * order. Fields such as _sonKredi, _sonSeviye, _sonDizilim, _sonRoket and _cizilenHarita cache the
 * last seen values, so reward flows, banners, pulses and redraws fire only on a change; leaving
 * play resets them. Slot texts are rebuilt only after the shortcut or key-binding change events
 * set _yuvalarKirli, and the route, Kut and event rows refresh about once a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// Oyun içi gösterge (HUD): kendi durumun, kilitli hedef, yetenek ve mühimmat düğmeleri,
    /// küçük harita, bildirimler, ölüm, yarık/sıra/ulça/etkinlik durumları ve pencere düğmeleri.
    /// Hepsi <see cref="Arayuz.HudKatmani"/> üstünde kurulur, <see cref="Guncelle"/> ile her kare yenilenir.
    /// </summary>
    public sealed class OyunHud
    {
        /// <summary>Deneme ekranı: kilitli hedef yoksa örnek bir pilot hedef olarak gösterilir.</summary>
        public static bool DenemeHedef;
        /// <summary>Duyuru afişi, seviye afişi ya da ölüm kartı ekranda mı (rehber bu sırada gizlenir).</summary>
        public static bool AfisGorunur { get; private set; }
        /// <summary>Üst ortadaki hedef/durum sütununun alt kenarı (HUD katmanı koordinatında).</summary>
        public static float HedefAlt { get; private set; }

        /// <summary>Sağ sütun: pencere düğmeleri, küçük harita; görev izleyici de buraya eklenir.</summary>
        public VisualElement SagSutun { get; }

        /// <summary>
        /// Kept only for OdulKaynagi, which needs it to convert a world position into panel
        /// coordinates.
        /// </summary>
        readonly Arayuz _arayuz;
        /// <summary>
        /// _kok is the full-screen root, so hiding it hides the whole display at once. _olum is a
        /// full-screen overlay whose visibility follows the manager's death flag.
        /// </summary>
        readonly VisualElement _kok, _ust, _alt, _olum;
        // Kendi durumun
        readonly Arma _arma;
        readonly Label _pilot, _seviye, _kredi, _onur, _ping;
        readonly Arayuz.Cubuk _govde, _kalkan, _deneyim;
        // Kilitli hedef
        readonly VisualElement _hedef;
        readonly Label _hedefAd, _hedefSeviye, _hedefDurum;
        readonly Button _arkadasEkle;
        readonly Arayuz.Cubuk _hedefGovde, _hedefKalkan;
        // Üst orta durum satırları
        readonly VisualElement _yarik, _afis;
        readonly Label _yarikBaslik, _yarikDalga, _yarikAlt, _sira, _ulca, _kut, _etkinlik;
        // Ölüm
        readonly Label _olumSure;
        // Yuvalar ve mühimmat
        readonly Button[] _yuvalar = new Button[Kisayollar.Sayi];
        /// <summary>
        /// These parallel arrays are indexed by slot number 0..Kisayollar.Sayi-1. Each slot holds
        /// both a skill icon and an action icon, and at most one of them is shown at a time.
        /// </summary>
        readonly YetenekSimgesi[] _yetenekSimgeleri = new YetenekSimgesi[Kisayollar.Sayi];
        readonly Simge[] _eylemSimgeleri = new Simge[Kisayollar.Sayi];
        readonly Label[] _tusYazilari = new Label[Kisayollar.Sayi], _beklemeYazilari = new Label[Kisayollar.Sayi];
        readonly NisanSimgesi _nisan;
        /// <summary>
        /// Keyed by "lazer", "roket" and "mayin". MenuAc, MuhimmatiYenile and the rocket pulse look
        /// entries up by these exact strings.
        /// </summary>
        readonly Dictionary<string, VisualElement> _muhimmatDugmeleri = new Dictionary<string, VisualElement>();
        readonly Dictionary<string, Label> _muhimmatAdlari = new Dictionary<string, Label>(), _muhimmatAdetleri = new Dictionary<string, Label>();
        readonly VisualElement _dizilimDugmesi, _dizilimSimgeYeri;
        readonly Label _dizilimSecili;
        readonly KucukHarita _harita;
        readonly Label _haritaAdi, _rota;
        readonly OdulAkisi _odul;
        readonly SeviyeAfisi _seviyeAfisi;
        readonly DunyaEtiketleri _dunya;
        /// <summary>
        /// The entries keep the order of the window table in the constructor. YuvalariYenile relies
        /// on index 4 being the ARKADAŞLAR button. A key of -1 marks a window with no hotkey.
        /// </summary>
        readonly List<(Button dugme, Eylem tus, string metin)> _pencereDugmeleri = new List<(Button, Eylem, string)>();
        readonly Dictionary<string, Eylem> _muhimmatTuslari = new Dictionary<string, Eylem>();
        /// <summary>
        /// Held oldest first. Each end time is in Time.unscaledTime seconds, so pausing or time
        /// scaling does not stretch the notices.
        /// </summary>
        readonly List<(Label yazi, float bitis)> _bildirimler = new List<(Label, float)>();
        /// <summary>
        /// The item list most recently passed to the popup menu. MenuDenemesi reads it to choose
        /// which row to drop on.
        /// </summary>
        List<AcilirMenu.Oge> _sonOgeler;

        /// <summary>
        /// The manager whose events are already subscribed. Bagla compares against it, so per-frame
        /// calls do not add the handlers again.
        /// </summary>
        OyunYoneticisi _bagli;
        /// <summary>
        /// _yuvalarKirli starts true so the first frame in play fills every slot label.
        /// _oncekiOyunda lets Guncelle notice the frame on which play ends.
        /// </summary>
        bool _yuvalarKirli = true, _oncekiOyunda;
        /// <summary>
        /// _sonSeviye = 0 means the level is not yet known, so no banner is shown. _sonDizilim = -1
        /// differs from any formation value read later, which forces the first icon build.
        /// </summary>
        int _sonSeviye, _sonDizilim = -1;
        /// <summary>
        /// -1 marks "no baseline yet". The first info message only records these values, so
        /// entering play does not start reward flows for the whole balance.
        /// </summary>
        long _sonKredi = -1, _sonDeneyim = -1, _sonOnur = -1;
        /// <summary>
        /// _sonRoket holds the last rocket launch time already pulsed for. _yavasZaman is the
        /// unscaled time at which the next once-per-second refresh runs.
        /// </summary>
        float _sonRoket = -10f, _yavasZaman;
        /// <summary>
        /// Compared by reference with o.Harita, so the minimap height and title are recomputed only
        /// when the map object changes.
        /// </summary>
        HaritaTanimi _cizilenHarita;

        public OyunHud(Arayuz arayuz)
        {
            _arayuz = arayuz;
            // The root fills the HUD layer. Children added later draw on top of earlier ones, so
            // the death card, reward flow and level banner added at the end overlay the panels.
            _kok = Tam(Arayuz.Kutu());
            _kok.name = "oyun-hud";
            arayuz.HudKatmani.Add(_kok);
            // The world labels helper is updated at the start of every Guncelle call, even when
            // not in play.
            _dunya = new DunyaEtiketleri(arayuz);

            // --- Sol üst: kendi durumun -----------------------------------------------------
            VisualElement durum = Arayuz.Kutu("panel");
            durum.name = "hud-durum";
            // Anchored 20 px from the left and top edges, 300 px wide. The right and bottom edges
            // are left unset so the panel sizes to its content.
            Yerles(durum, 20, 20, null, null, 300);
            VisualElement bas = Arayuz.Kutu("satir");
            _arma = new Arma(0);
            _arma.style.width = 32; _arma.style.height = 32; _arma.style.marginRight = 8;
            bas.Add(_arma);
            _pilot = Arayuz.Yazi("", "yazi-deger");
            _pilot.name = "hud-pilot";
            _pilot.style.flexShrink = 1; _pilot.style.overflow = Overflow.Hidden;
            bas.Add(_pilot);
            bas.Add(Arayuz.Kutu("bosluk"));
            _seviye = Arayuz.Yazi("", "yazi-deger", "yazi-altin");
            _seviye.name = "hud-seviye";
            Arayuz.Baslik(_seviye);
            bas.Add(_seviye);
            durum.Add(bas);
            _govde = Cubuk(durum, "dolgu-govde", "hud-govde", 6);
            _kalkan = Cubuk(durum, "dolgu-kalkan", "hud-kalkan", 3);
            _deneyim = Cubuk(durum, "dolgu-deneyim", "hud-deneyim", 3);
            // The inline colour overrides whatever the "dolgu-deneyim" class gives the fill.
            _deneyim.Dolgu.style.backgroundColor = Gorsel.Camgobegi;
            VisualElement para = Arayuz.Kutu("satir");
            para.style.marginTop = 6;
            // Deger adds the icon and returns only the label, so later updates touch just the
            // text.
            _kredi = Deger(para, SimgeTuru.Kredi, Gorsel.Altin, "hud-kredi");
            para.Add(Arayuz.Kutu("bosluk"));
            _onur = Deger(para, SimgeTuru.Yildiz8, Gorsel.Mor, "hud-onur");
            durum.Add(para);
            _ping = Arayuz.Yazi("", "yazi-mini", "ceviri-yok");
            _ping.name = "hud-ping";
            _ping.style.marginTop = 2;
            durum.Add(_ping);
            _kok.Add(durum);

            // --- Üst orta: hedef, yarık, sıra, ulça, Kut, etkinlik, duyuru afişi --------------
            _ust = Arayuz.Kutu();
            _ust.name = "hud-ust";
            // The top column is 560 wide. Setting left to 50% with marginLeft = -280 (half the
            // width) centres it horizontally whatever the screen size.
            Yerles(_ust, null, 12, null, null, 560);
            _ust.style.left = Length.Percent(50);
            _ust.style.marginLeft = -280;
            _ust.style.alignItems = Align.Center;
            // Its display is toggled by HedefiYenile. When it is hidden, the rift panel and the
            // strips move up to fill the space.
            _hedef = Arayuz.Kutu("panel", "panel-ust-cizgi");
            _hedef.name = "hud-hedef";
            _hedef.style.width = 420;
            VisualElement hs = Arayuz.Kutu("satir");
            _hedefAd = Arayuz.Yazi("", "yazi-deger");
            _hedefAd.style.flexShrink = 1; _hedefAd.style.overflow = Overflow.Hidden;
            hs.Add(_hedefAd);
            hs.Add(Arayuz.Kutu("bosluk"));
            _hedefSeviye = Arayuz.Yazi("", "yazi-kucuk");
            hs.Add(_hedefSeviye);
            _hedef.Add(hs);
            _hedefGovde = Cubuk(_hedef, "dolgu-govde", "hud-hedef-govde", 4);
            _hedefKalkan = Cubuk(_hedef, "dolgu-kalkan", "hud-hedef-kalkan", 3);
            _hedefDurum = Arayuz.Yazi("", "yazi-mini", "ortala");
            _hedefDurum.style.marginTop = 3;
            _hedef.Add(_hedefDurum);
            // Arkadaş penceresinin tarif ettiği yol: uzayda seçilen pilota arkadaşlık isteği.
            _arkadasEkle = Gorsel.Dugme("+ ARKADAŞ", () =>
            {
                // The locked target is looked up again at click time by its id. If the lock is 0
                // or Bul finds nothing, the click does nothing.
                var o = OyunYoneticisi.O;
                GemiGorunumu h = o != null && o.KilitHedef != 0 ? o.Bul(o.KilitHedef) : null;
                if (h != null) o.ArkadasIslemi(ArkadasIslemTuru.Ekle, h.Ad);
            }, Gorsel.Olumlu, false, 28f, 13f);
            _arkadasEkle.name = "hud-arkadas-ekle";
            _arkadasEkle.style.marginTop = 4;
            _hedef.Add(_arkadasEkle);
            _ust.Add(_hedef);

            // Filled and shown only while the manager holds a rift status message.
            _yarik = Arayuz.Kutu("panel");
            _yarik.name = "hud-yarik";
            _yarik.style.width = 420; _yarik.style.marginTop = 6;
            _yarikBaslik = Arayuz.Yazi("", "yazi-deger", "ortala");
            _yarikBaslik.style.color = Gorsel.Mor;
            _yarikDalga = Arayuz.Yazi("", "yazi-kucuk", "ortala");
            _yarikAlt = Arayuz.Yazi("", "yazi-mini", "ortala");
            _yarik.Add(_yarikBaslik); _yarik.Add(_yarikDalga); _yarik.Add(_yarikAlt);
            _ust.Add(_yarik);
            // Serit returns plain labels. DurumSatirlari both writes their text and shows or hides
            // them.
            _sira = Serit(_ust, "hud-sira", Gorsel.Tehlike);
            _ulca = Serit(_ust, "hud-ulca", Gorsel.Altin);
            _kut = Serit(_ust, "hud-kut", Gorsel.AltinAcik);
            _etkinlik = Serit(_ust, "hud-etkinlik", Gorsel.Mor);

            _afis = Arayuz.Kutu("panel", "panel-ust-cizgi");
            _afis.name = "hud-afis";
            _afis.style.width = 520; _afis.style.marginTop = 6;
            _ust.Add(_afis);
            _kok.Add(_ust);

            // --- Sağ sütun: pencere düğmeleri ve küçük harita (görev izleyici sonra eklenir) ----
            SagSutun = Arayuz.Kutu();
            SagSutun.name = "hud-sag";
            // Top, right and bottom are all set, so the column stretches to the full height
            // between 20 px margins and is 360 wide.
            Yerles(SagSutun, null, 20, 20, 20, 360);
            VisualElement satir = null;
            // Pencereler OyunYoneticisi'nin bayraklarıyla açılır; açık olana basmak onu kapatır.
            (string metin, string ad, Eylem tus, Color renk, System.Action<OyunYoneticisi> eylem)[] pencereler =
            {
                ("HANGAR", "hangar", Eylem.Hangar, Gorsel.Camgobegi, o => Ac(o, ref o.HangarAcik, o.HangarIste)),
                ("MAĞAZA", "magaza", Eylem.Magaza, Gorsel.Altin, o => { if (o.MagazaAcik) o.PencereleriKapat(); else o.MagazayaGit(); }),
                ("GÖREVLER", "gorevler", Eylem.Gorevler, Gorsel.Soluk, o => { if (o.GorevAcik) o.PencereleriKapat(); else o.GorevlereGit(); }),
                ("KLAN", "klan", Eylem.Klan, Gorsel.Soluk, o => Ac(o, ref o.KlanAcik, () => o.KlanIslemi(KlanIslemTuru.Bilgi))),
                ("ARKADAŞLAR", "arkadaslar", Eylem.Arkadaslar, Gorsel.Soluk, o => Ac(o, ref o.ArkadasAcik, () => o.ArkadasIslemi(ArkadasIslemTuru.Liste))),
                ("SIRALAMA", "siralama", Eylem.Siralama, Gorsel.Soluk, o => { if (o.SiralamaAcik) o.PencereleriKapat(); else o.SiralamayaGit(); }),
                ("HARİTA", "harita", Eylem.Harita, Gorsel.Soluk, o => Ac(o, ref o.HaritaAcik, null)),
                ("AYARLAR", "ayarlar", (Eylem)(-1), Gorsel.Soluk, o => Ac(o, ref o.AyarlarAcik, null)),
            };
            // A new row starts at every index divisible by 4, so the eight windows form two rows
            // of four. Each row's first button gets no left margin.
            for (int i = 0; i < pencereler.Length; i++)
            {
                if (i % 4 == 0) { satir = Arayuz.Kutu("satir"); satir.style.marginBottom = 4; SagSutun.Add(satir); }
                var p = pencereler[i];
                // p is a fresh local on every iteration, so each lambda keeps its own table entry.
                // The manager is read at click time, and the click is ignored if none exists.
                Button d = Gorsel.Dugme(p.metin, () => { if (OyunYoneticisi.O != null) p.eylem(OyunYoneticisi.O); }, p.renk, false, 36f, 14f);
                d.name = "hud-" + p.ad;
                // flexGrow = 1 with flexBasis = 0 gives every button in a row an equal share of
                // the width, whatever its text length.
                d.style.flexGrow = 1; d.style.flexBasis = 0; d.style.marginLeft = i % 4 == 0 ? 0 : 4;
                satir.Add(d);
                _pencereDugmeleri.Add((d, p.tus, p.metin));
            }
            _haritaAdi = Arayuz.Yazi("", "alan-baslik");
            _haritaAdi.style.marginTop = 4;
            SagSutun.Add(_haritaAdi);
            // Galaksi haritasında kurulan rota: her sektörde sıradaki geçit.
            _rota = Arayuz.Yazi("", "yazi-mini");
            _rota.name = "hud-rota";
            _rota.style.color = Gorsel.AltinAcik;
            SagSutun.Add(_rota);
            _harita = new KucukHarita();
            // 223 is only the starting height. Guncelle replaces it with a height that follows the
            // current map's aspect ratio.
            _harita.style.width = 360; _harita.style.height = 223; _harita.style.flexShrink = 0;
            SagSutun.Add(_harita);
            _kok.Add(SagSutun);

            // --- Alt orta: mühimmat şeridi, kısayol yuvaları, nişan düğmesi ---------------------
            _alt = Arayuz.Kutu();
            _alt.name = "hud-alt";
            // Beş 84'lük yuva, aralarında 8, ardından 14 boşlukla 96'lık nişan düğmesi: 562.
            Yerles(_alt, null, null, null, 20, 562);
            _alt.style.left = Length.Percent(50);
            // -281 is half of the 562 width, so together with left = 50% the bar is centred.
            _alt.style.marginLeft = -281;
            VisualElement serit = Arayuz.Kutu("satir");
            serit.style.marginBottom = 6;
            // Each ammo button gets its short-press action here. Its key in the dictionaries is
            // the given name.
            MuhimmatDugmesi(serit, "lazer", MuhimmatTuru.Lazer, Eylem.MuhimmatDegistir, o => o.SonrakiMuhimmat(MuhimmatTuru.Lazer));
            MuhimmatDugmesi(serit, "roket", MuhimmatTuru.Roket, Eylem.RoketAt, o => o.RoketAt());
            MuhimmatDugmesi(serit, "mayin", MuhimmatTuru.Mayin, Eylem.MayinBirak, o => o.MayinBirak());
            // 84 + 7 + ... : SeritDugmesi builds 133-wide buttons with 7 px gaps, so the four
            // strip buttons take 4·133 + 3·7 = 553 px, inside the 562 bar.
            _dizilimDugmesi = SeritDugmesi(serit, "dizilim", out _dizilimSimgeYeri, out Label dizilimBaslik, out _dizilimSecili);
            dizilimBaslik.text = "DİZİLİM";
            // The short-press action is null, so the formation button does nothing on a short
            // press and only opens its list.
            AcilirMenu.Bagla(_dizilimDugmesi, null, () => MenuAc("dizilim"));
            _alt.Add(serit);
            VisualElement yuvaSatiri = Arayuz.Kutu("satir");
            for (int i = 0; i < Kisayollar.Sayi; i++)
            {
                // The loop variable is copied because all lambdas created in a for loop share a
                // single i. Without the copy, every slot would run index Kisayollar.Sayi.
                int yuva = i;
                Button d = new Button(() => { if (OyunYoneticisi.O != null) Kisayollar.Calistir(OyunYoneticisi.O, yuva); });
                d.name = "hud-yuva-" + (i + 1);
                KareDugme(d, 84, i == 0 ? 0 : 8);
                // Itki is a placeholder. The real skill is set on the first dirty pass of
                // YuvalariYenile.
                _yetenekSimgeleri[i] = new YetenekSimgesi(Yetenek.Itki);
                d.Add(_yetenekSimgeleri[i]);
                // The icon is absolute-positioned at left 23, which centres the 38 px icon in the
                // 84 px slot: (84 - 38) / 2 = 23.
                _eylemSimgeleri[i] = new Simge(SimgeTuru.Yok, Gorsel.Camgobegi, 38f);
                _eylemSimgeleri[i].style.position = Position.Absolute;
                _eylemSimgeleri[i].style.left = 23; _eylemSimgeleri[i].style.top = 10;
                d.Add(_eylemSimgeleri[i]);
                // Each slot carries two corner labels: the bound key name at top-left and the
                // remaining cooldown seconds at top-right.
                _tusYazilari[i] = Kose(d, "yazi-mini", true);
                _beklemeYazilari[i] = Kose(d, "yazi-kucuk", false);
                yuvaSatiri.Add(d);
                _yuvalar[i] = d;
            }
            Button nisan = new Button(() =>
            {
                OyunYoneticisi o = OyunYoneticisi.O;
                if (o == null) return;
                // Kilit yoksa en yakın düşmanı seçer; varsa saldırıyı açar ya da kapatır.
                if (o.KilitHedef == 0) o.EnYakinDusman(); else o.SaldiriDegistir();
            }) { text = "SALDIRI" };
            nisan.name = "hud-nisan";
            // 96 px square with a 14 px gap after the last slot, matching the 562 width of the
            // bar.
            KareDugme(nisan, 96, 14);
            _nisan = new NisanSimgesi();
            nisan.Add(_nisan);
            yuvaSatiri.Add(nisan);
            _alt.Add(yuvaSatiri);
            _kok.Add(_alt);

            // --- Ölüm kartı -------------------------------------------------------------------
            _olum = Tam(Arayuz.Kutu());
            _olum.name = "hud-olum";
            _olum.style.alignItems = Align.Center;
            _olum.style.justifyContent = Justify.Center;
            _olum.style.backgroundColor = new Color(0.15f, 0f, 0.02f, 0.35f);
            VisualElement kart = Arayuz.Kutu("panel", "panel-ust-cizgi");
            kart.style.width = 460;
            kart.style.borderTopColor = Gorsel.Tehlike;
            Label ol = Arayuz.Yazi("GEMİN DÜŞTÜ", "yazi-buyuk", "ortala");
            ol.style.color = Gorsel.Tehlike;
            Arayuz.Baslik(ol);
            kart.Add(ol);
            _olumSure = Arayuz.Yazi("", "yazi-orta", "ortala");
            _olumSure.style.marginTop = 6;
            kart.Add(_olumSure);
            _olum.Add(kart);
            _kok.Add(_olum);

            // Ödül akışı ve seviye afişi en üstte çizilir; ikisi de dokunmayı geçirir.
            _odul = new OdulAkisi();
            // Stretched over the whole root, because reward flows start and end at arbitrary panel
            // points.
            Tam(_odul);
            _kok.Add(_odul);
            _seviyeAfisi = new SeviyeAfisi();
            _seviyeAfisi.style.position = Position.Absolute;
            _seviyeAfisi.style.width = 360; _seviyeAfisi.style.height = 300;
            // 360 wide with marginLeft = -180, so the banner is centred. Its top sits at 22% of
            // the screen height.
            _seviyeAfisi.style.left = Length.Percent(50); _seviyeAfisi.style.marginLeft = -180;
            _seviyeAfisi.style.top = Length.Percent(22);
            _kok.Add(_seviyeAfisi);

            // Açılır seçim listesi HUD katmanında; AcilirMenu.O böylece dolar.
            new AcilirMenu(arayuz.HudKatmani);

            // Both handlers only set the dirty flag. The slot texts are rebuilt during the next
            // in-play Guncelle, not inside the event.
            Kisayollar.Degisti += () => _yuvalarKirli = true;
            Tuslar.Degisti += () => _yuvalarKirli = true;
        }

        // --- kuruluş yardımcıları ------------------------------------------------------------

        static VisualElement Tam(VisualElement e)
        {
            // Pins all four edges to 0 and leaves the width unset, so the element fills its
            // parent.
            e.AddToClassList("tam");
            Yerles(e, 0, 0, 0, 0, null);
            return e;
        }

        /// <summary>
        /// Every element becomes absolutely positioned. A null argument leaves that edge or the
        /// width unset, so only the given sides constrain the element.
        /// </summary>
        static void Yerles(VisualElement e, float? sol, float? ust, float? sag, float? alt, float? genislik)
        {
            e.style.position = Position.Absolute;
            if (sol != null) e.style.left = sol.Value;
            if (ust != null) e.style.top = ust.Value;
            if (sag != null) e.style.right = sag.Value;
            if (alt != null) e.style.bottom = alt.Value;
            if (genislik != null) e.style.width = genislik.Value;
        }

        /// <summary>
        /// Builds a bar, names and spaces its outer element, and appends it to the parent. The bar
        /// is returned so callers can later call Ayarla on it.
        /// </summary>
        static Arayuz.Cubuk Cubuk(VisualElement ust, string dolgu, string ad, float bosluk)
        {
            Arayuz.Cubuk c = new Arayuz.Cubuk(dolgu, true);
            c.Dis.name = ad;
            c.Dis.style.marginTop = bosluk;
            c.Yazi.AddToClassList("ceviri-yok");
            ust.Add(c.Dis);
            return c;
        }

        static Label Deger(VisualElement satir, SimgeTuru simge, Color renk, string ad)
        {
            Simge s = new Simge(simge, renk, 20f);
            s.style.marginRight = 5;
            satir.Add(s);
            Label l = Arayuz.Yazi("", "yazi-kucuk", "ceviri-yok");
            l.name = ad;
            satir.Add(l);
            return l;
        }

        static Label Serit(VisualElement ust, string ad, Color renk)
        {
            // Starts with empty text. Its visibility and content are driven by DurumSatirlari.
            Label l = Arayuz.Yazi("", "yazi-kucuk", "ortala");
            l.name = ad;
            l.style.marginTop = 6;
            l.style.paddingLeft = 12; l.style.paddingRight = 12; l.style.paddingTop = 3; l.style.paddingBottom = 3;
            // The text is the given colour blended 35% toward white. The background is a darkened
            // version of the same colour, and the border is that colour at 60% opacity.
            l.style.color = Color.Lerp(renk, Color.white, 0.35f);
            l.style.backgroundColor = Gorsel.Koyu(renk, 0.25f, 0.85f);
            Gorsel.Kenar(l, Gorsel.Saydam(renk, 0.6f), 1f);
            Gorsel.Kose(l, 6);
            ust.Add(l);
            return l;
        }

        /// <summary>
        /// Makes a fixed square of the given edge length. The text is anchored at the bottom
        /// centre, leaving room for icons above it.
        /// </summary>
        static void KareDugme(Button d, float boy, float sol)
        {
            d.AddToClassList("dugme-ikincil");
            d.style.width = boy; d.style.height = boy; d.style.marginLeft = sol;
            d.style.fontSize = 14;
            d.style.unityTextAlign = TextAnchor.LowerCenter;
            d.style.paddingBottom = 4;
            d.style.backgroundColor = new Color(0.04f, 0.08f, 0.14f, 0.85f);
            Gorsel.Kose(d, 10);
            Arayuz.Baslik(d);
        }

        /// <summary>
        /// Absolute at 3 px from the top, placed either 6 px from the left or 6 px from the right
        /// corner.
        /// </summary>
        static Label Kose(VisualElement d, string sinif, bool sol)
        {
            Label l = Arayuz.Yazi("", sinif, "ceviri-yok");
            l.style.position = Position.Absolute;
            l.style.top = 3;
            if (sol) l.style.left = 6; else l.style.right = 6;
            d.Add(l);
            return l;
        }

        VisualElement SeritDugmesi(VisualElement serit, string ad, out VisualElement simgeYeri, out Label adYazi, out Label adet)
        {
            VisualElement d = Arayuz.Kutu("satir");
            d.name = "hud-" + ad;
            // The gap depends on serit.childCount at creation time, so only the first button added
            // to a strip gets margin 0. Creation order therefore sets the spacing.
            d.style.width = 133; d.style.height = 46; d.style.marginLeft = serit.childCount == 0 ? 0 : 7;
            d.style.backgroundColor = new Color(0.04f, 0.08f, 0.14f, 0.85f);
            Gorsel.Kenar(d, new Color(0.4f, 0.6f, 0.9f, 0.35f), 1f);
            Gorsel.Kose(d, 8);
            Gorsel.Dolgu(d, 6, 2);
            simgeYeri = Arayuz.Kutu();
            simgeYeri.style.width = 30; simgeYeri.style.height = 30; simgeYeri.style.flexShrink = 0;
            d.Add(simgeYeri);
            VisualElement yazilar = Arayuz.Kutu();
            yazilar.style.marginLeft = 5; yazilar.style.flexShrink = 1; yazilar.style.minWidth = 0;
            adYazi = Arayuz.Yazi("", "yazi-mini");
            adYazi.style.overflow = Overflow.Hidden;
            adet = Arayuz.Yazi("", "yazi-kucuk", "ceviri-yok");
            yazilar.Add(adYazi); yazilar.Add(adet);
            d.Add(yazilar);
            serit.Add(d);
            return d;
        }

        void MuhimmatDugmesi(VisualElement serit, string ad, MuhimmatTuru tur, Eylem tus, System.Action<OyunYoneticisi> kisa)
        {
            // The icon slot is filled once with the type's icon and colour. The name and count
            // labels are updated every frame in MuhimmatiYenile.
            VisualElement d = SeritDugmesi(serit, ad, out VisualElement yer, out Label adYazi, out Label adet);
            yer.Add(new Simge(Gorsel.MuhimmatSimgesi(tur), Gorsel.MuhimmatRengi(new MuhimmatTanimi { Tur = tur }), 30f));
            // Stored for the tooltip, which shows the key bound to this button's action.
            _muhimmatTuslari[ad] = tus;
            // Kısa basış tuşun işini yapar; basılı tutmak ya da sağ tık bütün çeşitleri açar.
            AcilirMenu.Bagla(d, () => { if (OyunYoneticisi.O != null) kisa(OyunYoneticisi.O); }, () => MenuAc(ad));
            _muhimmatDugmeleri[ad] = d;
            _muhimmatAdlari[ad] = adYazi;
            _muhimmatAdetleri[ad] = adet;
        }

        /// <summary>Verilen pencereyi açar; zaten açıksa kapatır (tuşlardaki gibi).</summary>
        static void Ac(OyunYoneticisi o, ref bool alan, System.Action acilinca)
        {
            // The wanted state is taken before PencereleriKapat runs and written back afterwards.
            // Example: HangarAcik true gives ac = false, all windows close, the flag stays false
            // and no request is sent. With HangarAcik false, the hangar opens and HangarIste runs.
            bool ac = !alan;
            o.PencereleriKapat();
            alan = ac;
            if (ac) acilinca?.Invoke();
        }

        // --- açılır menü ---------------------------------------------------------------------

        /// <summary>"lazer", "roket", "mayin" ya da "dizilim" seçim listesini düğmesinin üstünde açar.</summary>
        public void MenuAc(string ad)
        {
            // Does nothing when there is no manager or the popup menu instance has not been
            // created yet.
            OyunYoneticisi o = OyunYoneticisi.O;
            if (o == null || AcilirMenu.O == null) return;
            if (ad == "dizilim")
            {
                _sonOgeler = AcilirMenu.DizilimOgeleri(o);
                AcilirMenu.O.Ac(_dizilimDugmesi, "DİZİLİM", new Color(0.45f, 0.85f, 1f), _sonOgeler);
                return;
            }
            // Any name other than "roket" or "mayin" becomes Lazer.
            MuhimmatTuru tur = ad == "roket" ? MuhimmatTuru.Roket : ad == "mayin" ? MuhimmatTuru.Mayin : MuhimmatTuru.Lazer;
            // An unregistered name falls back to the lazer button as anchor. MenuAc("x") therefore
            // opens the laser list above the laser button.
            if (!_muhimmatDugmeleri.TryGetValue(ad, out VisualElement capa)) { ad = "lazer"; capa = _muhimmatDugmeleri[ad]; }
            // Kept in _sonOgeler so the menu test can inspect the same rows that were shown.
            _sonOgeler = AcilirMenu.MuhimmatOgeleri(o, tur);
            AcilirMenu.O.Ac(capa, Metin.Buyuk(MuhimmatTanimi.TurAdi(tur)), Gorsel.MuhimmatRengi(new MuhimmatTanimi { Tur = tur }), _sonOgeler);
        }

        public void MenuKapat()
        {
            // Closes only when the menu reports it is open.
            if (AcilirMenu.Acik) AcilirMenu.O.Kapat();
        }

        // --- olaylar -------------------------------------------------------------------------

        void Bagla(OyunYoneticisi o)
        {
            // Guncelle calls this every frame, so the identity check keeps a given manager from
            // collecting duplicate handlers.
            if (_bagli == o) return;
            _bagli = o;
            o.BildirimGeldi += b => Bildir(b.Metin, b.BildirimTuru);
            o.HasarAldi += _dunya.HasarGeldi;
            o.SohbetGeldi += _dunya.SohbetGeldi;
            // The credit flow starts at the centre of the ulça strip when it has a laid-out
            // height. A hidden strip has height 0, so the flow then starts at the root's centre.
            o.UlcaOlayiOldu += (olay, kredi) =>
            {
                // Kesinleşen ulça kredisi sayaca akar; kaybedilince ulça satırı bir kez nefes alır.
                if (olay == UlcaOlayi.Kesinlesti)
                    _odul.Baslat(_ulca.worldBound.height > 0f ? _ulca.worldBound.center : _kok.worldBound.center, _kredi, Gorsel.Altin);
                else Canlandirma.Nabiz(_ulca);
            };
        }

        void Bildir(string metin, BildirimTuru tur)
        {
            // Empty or null text is ignored, so it neither takes a banner line nor plays the
            // sound.
            if (string.IsNullOrEmpty(metin)) return;
            // Uyari and Olum map to the danger colour, Odul and SeviyeAtladi to gold, Etkinlik to
            // purple and Sistem to cyan. Any other type uses the plain text colour.
            Color renk = tur == BildirimTuru.Uyari || tur == BildirimTuru.Olum ? Gorsel.Tehlike
                : tur == BildirimTuru.Odul || tur == BildirimTuru.SeviyeAtladi ? Gorsel.Altin
                : tur == BildirimTuru.Etkinlik ? Gorsel.Mor : tur == BildirimTuru.Sistem ? Gorsel.Camgobegi : Gorsel.Yazi;
            Label l = Arayuz.Yazi(metin, "yazi-orta", "ortala");
            l.style.whiteSpace = WhiteSpace.Normal;
            l.style.color = Color.Lerp(renk, Color.white, 0.3f);
            _afis.Add(l);
            // Warnings stay 8 seconds and other notices 6, measured from now in unscaled time.
            _bildirimler.Add((l, Time.unscaledTime + (tur == BildirimTuru.Uyari ? 8f : 6f)));
            // En çok dört duyuru kalır; en eskisi düşer.
            while (_bildirimler.Count > 4) { _bildirimler[0].yazi.RemoveFromHierarchy(); _bildirimler.RemoveAt(0); }
            // Plays only when a sound manager instance exists.
            if (Ses.O != null) Ses.O.Cal("bildirim", 0.3f);
        }

        // --- her kare ------------------------------------------------------------------------

        public void Guncelle(OyunYoneticisi o, bool oyunda)
        {
            // The && short-circuits, so o is not read here when oyunda is false.
            _dunya.Guncelle(o, oyunda && !o.PencereAcik);
            if (!oyunda)
            {
                // Oyundan çıkınca izlenen değerler sıfırlanır: yeniden girişte afiş ve akış yanlış tetiklenmesin.
                if (_oncekiOyunda) { MenuKapat(); _sonSeviye = 0; _sonKredi = _sonDeneyim = _sonOnur = -1; }
                // On later frames out of play the reset is skipped. The flags are still forced so
                // other code sees no banner and no top column.
                _oncekiOyunda = false;
                AfisGorunur = false;
                HedefAlt = 0f;
                return;
            }
            _oncekiOyunda = true;
            // Subscribing here rather than in the constructor lets the display attach to whichever
            // manager is current once play begins.
            Bagla(o);
            bool gorun = !o.PencereAcik;
            // While any window is open the whole root is hidden. HedefAlt then keeps the value
            // from the last visible frame.
            Goster(_kok, gorun);
            if (!gorun) { AfisGorunur = false; return; }
            // Server time in milliseconds. Cooldowns, rift timers and the respawn countdown
            // compare against it, not against the local clock.
            long simdi = o.SunucuMs;
            // True on the first frame, because _yavasZaman starts at 0. After that it is true at
            // most once per real second.
            bool yavas = Time.unscaledTime >= _yavasZaman;
            if (yavas) _yavasZaman = Time.unscaledTime + 1f;

            // The refreshers run in this order. OdulleriIzle comes last so it reads the same info
            // message the status panel has just shown.
            DurumuYenile(o);
            HedefiYenile(o);
            DurumSatirlari(o, simdi, yavas);
            YuvalariYenile(o, simdi);
            MuhimmatiYenile(o);
            OdulleriIzle(o);

            // Küçük harita gemilerle birlikte her kare yeniden çizilir; boyu haritanın oranına uyar.
            if (o.Harita != _cizilenHarita)
            {
                _cizilenHarita = o.Harita;
                // Width is fixed at 360 and height scales by the map's height to width ratio.
                // Example: a 210 × 130 map gives 360·130/210 ≈ 222.9. Max(1, …) avoids dividing by
                // zero.
                if (o.Harita != null) _harita.style.height = 360f * o.Harita.Yukseklik / Mathf.Max(1, o.Harita.Genislik);
                HangarEkrani.Yaz(_haritaAdi, o.Harita == null ? "" : Metin.Buyuk(o.Harita.Ad) + (o.Harita.PvP ? " · PvP" : ""));
            }
            // Requests a redraw every frame even when the map is unchanged, because ship positions
            // move.
            _harita.MarkDirtyRepaint();
            // The route text is recomputed only on once-per-second ticks.
            if (yavas) RotayiYenile(o);

            // Ölüm kartı: sunucunun yeniden doğuş anına geri sayım.
            Goster(_olum, o.Olu);
            if (o.Olu)
            {
                // Rounds the remaining milliseconds up to whole seconds and clamps at 0. Example:
                // 61 001 ms gives (61 001 + 999) / 1000 = 62. Values at or below 0 give 0, which
                // shows the respawning text.
                long kalan = System.Math.Max(0, (o.DogusMs - simdi + 999) / 1000);
                // At 60 seconds or more the time shows as m:ss, so 62 becomes "1:02"; under 60 it
                // shows "N sn".
                HangarEkrani.Yaz(_olumSure, kalan > 0 ? "Yeniden doğuşa " + (kalan >= 60 ? kalan / 60 + ":" + (kalan % 60).ToString("00") : kalan + " sn") : "YENİDEN DOĞUYORSUN…");
            }

            // Süresi dolan duyurular düşer; deneme afişi ekranda kalır.
            for (int i = _bildirimler.Count - 1; i >= 0; i--)
                if (Time.unscaledTime > _bildirimler[i].bitis && o.DenemeDurum != "afis")
                { _bildirimler[i].yazi.RemoveFromHierarchy(); _bildirimler.RemoveAt(i); }
            // Runs after expiry. While the demo state is "afis", the banner is re-added whenever
            // the list becomes empty, and the expiry pass above removes nothing.
            if (o.DenemeDurum == "afis" && _bildirimler.Count == 0)
                Bildir("AKIN BAŞLADI!", BildirimTuru.Etkinlik);
            // The banner panel exists in the layout only while at least one notice remains.
            Goster(_afis, _bildirimler.Count > 0);

            // Reward flows and the level banner advance once per visible frame here. They do not
            // advance while a window hides the root.
            _odul.Guncelle();
            _seviyeAfisi.Guncelle();
            // True while any notice, the death card or the level banner is up.
            AfisGorunur = _bildirimler.Count > 0 || o.Olu || _seviyeAfisi.Acik;
            // layout can be 0 or NaN before the first layout pass. Both cases report 0 instead of
            // a bogus edge.
            HedefAlt = _ust.layout.height > 0f && !float.IsNaN(_ust.layout.height) ? _ust.layout.yMax : 0f;
        }

        void DurumuYenile(OyunYoneticisi o)
        {
            OyuncuBilgisiMesaji b = o.Bilgi;
            GemiGorunumu ben = o.Benim;
            // The crest follows the player's current side every frame.
            _arma.Ayarla(o.BenimTaraf);
            HangarEkrani.Yaz(_pilot, (o.Klan != null ? "[" + o.Klan.Etiket + "] " : "") + o.PilotAdi);
            // The level comes from the info message, else from the own ship, else it is 0. Zero
            // shows an empty label.
            int seviye = b != null ? b.Seviye : ben != null ? ben.Seviye : 0;
            HangarEkrani.Yaz(_seviye, seviye > 0 ? "SEVİYE " + seviye : "");
            if (ben != null)
            {
                // A zero maximum gives an empty bar instead of dividing by zero. Example: 840 /
                // 1200 gives a 0.7 fill.
                _govde.Ayarla(ben.MaxGovde > 0 ? (float)ben.Govde / ben.MaxGovde : 0f, "GÖVDE " + Arayuz.Sayi(ben.Govde) + " / " + Arayuz.Sayi(ben.MaxGovde));
                _kalkan.Ayarla(ben.MaxKalkan > 0 ? (float)ben.Kalkan / ben.MaxKalkan : 0f, "KALKAN " + Arayuz.Sayi(ben.Kalkan) + " / " + Arayuz.Sayi(ben.MaxKalkan));
            }
            else { _govde.Ayarla(0f, "GÖVDE —"); _kalkan.Ayarla(0f, "KALKAN —"); }
            if (b != null)
            {
                // Splits the total experience into progress within the current level and the
                // amount the level needs.
                SeviyeEgrisi.Seviye(b.Deneyim, out long ic, out long sonraki);
                // When sonraki is 0 the bar is full and the label shows the raw total experience.
                _deneyim.Ayarla(sonraki > 0 ? (float)ic / sonraki : 1f,
                    sonraki > 0 ? "DENEYİM " + Arayuz.Sayi(ic) + " / " + Arayuz.Sayi(sonraki) : "DENEYİM " + Arayuz.Sayi(b.Deneyim));
                // Credits and honour are written only while an info message exists. Otherwise they
                // keep their last text.
                HangarEkrani.Yaz(_kredi, Arayuz.Sayi(b.Kredi));
                HangarEkrani.Yaz(_onur, Arayuz.Sayi(b.Onur));
            }
            HangarEkrani.Yaz(_ping, o.PingMs >= 0 ? "PING " + o.PingMs + " ms" : "");
            // Below 120 ms the colour is positive, below 300 ms gold, and above that danger. A
            // negative ping has empty text, but its colour falls in the first branch.
            _ping.style.color = o.PingMs < 120 ? Gorsel.Olumlu : o.PingMs < 300 ? Gorsel.Altin : Gorsel.Tehlike;
        }

        void HedefiYenile(OyunYoneticisi o)
        {
            // A lock id of 0 means no target.
            GemiGorunumu h = o.KilitHedef != 0 ? o.Bul(o.KilitHedef) : null;
            // The sample is used only when no real target resolves and DenemeHedef is set.
            bool ornek = h == null && DenemeHedef;
            Goster(_hedef, h != null || ornek);
            if (h == null && !ornek) return;
            // Defaults to level 1 when no info message exists. It is used only for the difficulty
            // colour.
            int benimSeviye = o.Bilgi != null ? o.Bilgi.Seviye : 1;
            if (ornek)
            {
                // Deneme ekranı: görüşte hedef yoksa örnek bir pilot gösterilir.
                HangarEkrani.Yaz(_hedefAd, "Avcı Pilot Bir");
                // Fixed sample values. The add-friend button is hidden for the sample.
                HangarEkrani.Yaz(_hedefSeviye, "Sv 24");
                _hedefGovde.Ayarla(0.7f, "GÖVDE 84.000 / 120.000");
                Goster(_hedefKalkan.Dis, true);
                _hedefKalkan.Ayarla(0.45f, "KALKAN 27.000 / 60.000");
                HangarEkrani.Yaz(_hedefDurum, "KİLİTLİ");
                Goster(_arkadasEkle, false);
                return;
            }
            // The clan tag is prefixed only when it is non-empty.
            HangarEkrani.Yaz(_hedefAd, (h.KlanEtiketi.Length > 0 ? "[" + h.KlanEtiketi + "] " : "") + h.Ad);
            // Precedence runs NPC colour first, then enemy warning, then the faction colour.
            _hedefAd.style.color = h.Npc ? Renkler.Karanlik : o.DusmanMi(h) ? Renkler.Uyari : Renkler.Taraf(h.Taraf);
            // The level text appears only when Gemi is true. The difficulty colour is still set
            // either way.
            HangarEkrani.Yaz(_hedefSeviye, h.Gemi ? "Sv " + h.Seviye : "");
            _hedefSeviye.style.color = Renkler.Zorluk(h.Seviye, benimSeviye);
            _hedefGovde.Ayarla(h.MaxGovde > 0 ? (float)h.Govde / h.MaxGovde : 0f, "GÖVDE " + Arayuz.Sayi(h.Govde) + " / " + Arayuz.Sayi(h.MaxGovde));
            // The shield bar is hidden for targets with no maximum shield. Its values are still
            // written so they are current when it shows again.
            Goster(_hedefKalkan.Dis, h.MaxKalkan > 0);
            _hedefKalkan.Ayarla(h.MaxKalkan > 0 ? (float)h.Kalkan / h.MaxKalkan : 0f, "KALKAN " + Arayuz.Sayi(h.Kalkan) + " / " + Arayuz.Sayi(h.MaxKalkan));
            HangarEkrani.Yaz(_hedefDurum, o.Saldiriyor ? "SALDIRIYORSUN" : "KİLİTLİ");
            _hedefDurum.style.color = o.Saldiriyor ? Gorsel.Tehlike : Gorsel.Soluk;
            // Shown only for other players who are not already in the friend list by name. A null
            // friend list counts as "not a friend".
            Goster(_arkadasEkle, h.Tur == NesneTuru.Oyuncu && !h.Ben
                && (o.Arkadaslar == null || !o.Arkadaslar.Satirlar.Exists(a => a.Ad == h.Ad)));
        }

        void DurumSatirlari(OyunYoneticisi o, long simdi, bool yavas)
        {
            // Each status row is shown only while its message is present.
            YarikDurumuMesaji y = o.Yarik;
            Goster(_yarik, y != null);
            if (y != null)
            {
                HangarEkrani.Yaz(_yarikBaslik, "YARIK · KADEME " + y.Kademe);
                HangarEkrani.Yaz(_yarikDalga, y.Sonuc == YarikSonucu.Kazanildi ? "YARIK TEMİZLENDİ" : y.Sonuc == YarikSonucu.Kaybedildi ? "YARIK KAYBEDİLDİ"
                    : "DALGA " + y.Dalga + " / " + y.ToplamDalga + " · KALAN " + y.Kalan);
                // Seconds to the next wave, rounded up. The suffix is added only while the rift is
                // ongoing and this value is above 0.
                long sonraki = (y.SonrakiDalgaMs - simdi + 999) / 1000;
                HangarEkrani.Yaz(_yarikAlt, "CAN " + y.Can + (y.Sonuc == YarikSonucu.Suruyor && sonraki > 0 ? " · SONRAKİ DALGA " + sonraki + " sn" : ""));
            }
            SiraDurumuMesaji s = o.Sira;
            Goster(_sira, s != null);
            if (s != null)
            {
                // An unknown map number falls back to "#" plus the number.
                HaritaTanimi h = HaritaTanimi.Bul(s.HaritaNo);
                HangarEkrani.Yaz(_sira, "SIRA · " + (h != null ? Metin.Buyuk(h.Ad) : "#" + s.HaritaNo) + " · " + s.Sira + " / " + s.Toplam);
            }
            UlcaDurumuMesaji u = o.Ulca;
            // The ulça strip is shown only if at least one of its four amounts is positive.
            bool ulca = u != null && (u.Kredi > 0 || u.Zegronit > 0 || u.Kuvarsit > 0 || u.Plazmit > 0);
            Goster(_ulca, ulca);
            if (ulca)
                HangarEkrani.Yaz(_ulca, "ULÇA · " + Arayuz.Sayi(u.Kredi) + " KREDİ · ZEGRONİT " + Arayuz.Sayi(u.Zegronit)
                    + " · KUVARSİT " + Arayuz.Sayi(u.Kuvarsit) + " · PLAZMİT " + Arayuz.Sayi(u.Plazmit));
            // Rows below update only on slow ticks. Between ticks they keep their last visibility
            // and text.
            if (!yavas) return;
            // Dakikalık sayaçlar ve etkinlik satırı saniyede bir yenilenir.
            bool kut = o.KutBizde;
            Goster(_kut, kut);
            if (kut)
            {
                // Uses the local UTC wall clock, not server time. Whole minutes are floored and
                // clamped at 0, so 125 000 ms shows "2 dk".
                long dk = System.Math.Max(0, (o.Galaksi.KutBitisUnixMs - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 60000);
                HangarEkrani.Yaz(_kut, "KUT BİZDE · DENEYİM VE KREDİ +%" + o.Galaksi.KutYuzde + " · " + dk + " dk");
            }
            // A null badge hides the event strip.
            string etkinlik = o.EtkinlikRozeti();
            Goster(_etkinlik, etkinlik != null);
            if (etkinlik != null) HangarEkrani.Yaz(_etkinlik, etkinlik);
        }

        void YuvalariYenile(OyunYoneticisi o, long simdi)
        {
            // Key names are shown only when the touch panel is closed. tuslu is read every frame,
            // but only the dirty pass applies it.
            bool tuslu = !DokunmatikPanel.Acik;
            for (int i = 0; i < Kisayollar.Sayi; i++)
            {
                KisayolEylemi e = Kisayollar.Al(i);
                // Null means the slot runs an action rather than a skill.
                Yetenek? y = Kisayollar.YetenegiNe(e);
                if (_yuvalarKirli)
                {
                    // Label, tooltip, icons and key name change only when shortcuts or bindings
                    // change. That is why they sit inside the dirty check.
                    _yuvalar[i].text = Kisayollar.KisaAd(e);
                    _yuvalar[i].tooltip = Kisayollar.Aciklama(e);
                    Goster(_yetenekSimgeleri[i], y != null);
                    if (y != null) _yetenekSimgeleri[i].Ayarla(y.Value);
                    // Rocket, mine, laser switch and nearest target get their own icons. Every
                    // other action maps to Yok.
                    _eylemSimgeleri[i].Tur = e == KisayolEylemi.Roket ? SimgeTuru.Roket : e == KisayolEylemi.Mayin ? SimgeTuru.Mayin
                        : e == KisayolEylemi.LazerDegistir ? SimgeTuru.LazerMuhimmati : e == KisayolEylemi.EnYakin ? SimgeTuru.Hedefleme : SimgeTuru.Yok;
                    // The action icon is shown only for non-skill slots that are not empty.
                    Goster(_eylemSimgeleri[i], y == null && e != KisayolEylemi.Bos);
                    HangarEkrani.Yaz(_tusYazilari[i], tuslu ? Tuslar.Ad(Kisayollar.Tus(i)) : "");
                }
                // Non-skill slots have no cooldown, so their corner text is cleared.
                if (y == null) { HangarEkrani.Yaz(_beklemeYazilari[i], ""); continue; }
                // Bekleme: sunucunun bildirdiği hazır anına kalan süre, yeteneğin tam beklemesine oranla.
                long kalan = o.YetenekHazirMs[(int)y.Value] - simdi;
                // The ready time is indexed by the skill's enum value.
                YetenekTanimi t = YetenekTanimi.Bul(y.Value);
                // The ratio is remaining time over the full cooldown, so 3000 ms left of 12000
                // gives 0.25. No definition or a zero cooldown gives 0.
                float oran = kalan > 0 && t != null && t.BeklemeMs > 0 ? (float)kalan / t.BeklemeMs : 0f;
                _yetenekSimgeleri[i].Bekleme(oran);
                // Skill icons are dimmed while the player is dead.
                _yetenekSimgeleri[i].Soluk = o.Olu;
                // Rounded up, so 2500 ms left shows "3". The text is empty once the skill is
                // ready.
                HangarEkrani.Yaz(_beklemeYazilari[i], kalan > 0 ? ((kalan + 999) / 1000).ToString() : "");
            }
            // The window tooltips are rebuilt in the same dirty pass. AYARLAR, with key -1, and
            // any touch mode give an empty tooltip.
            if (_yuvalarKirli)
                foreach (var (d, t, metin) in _pencereDugmeleri)
                    d.tooltip = (int)t >= 0 && tuslu ? metin + " (" + Tuslar.Ad(t) + ")" : "";
            // Cleared only after both the slots and the window tooltips are rebuilt.
            _yuvalarKirli = false;
            _nisan.Ayarla(o.KilitHedef != 0, o.Saldiriyor);
            // Gelen arkadaşlık istekleri ARKADAŞLAR düğmesinde sayılır.
            int gelen = o.GelenIstek;
            string arkadaslar = gelen > 0 ? "ARKADAŞLAR (" + gelen + ")" : "ARKADAŞLAR";
            // Index 4 is ARKADAŞLAR in the window table. The text is written only when it changes.
            if (_pencereDugmeleri[4].dugme.text != arkadaslar) _pencereDugmeleri[4].dugme.text = arkadaslar;
        }

        void MuhimmatiYenile(OyunYoneticisi o)
        {
            foreach (var cift in _muhimmatDugmeleri)
            {
                // Each button's key is mapped back to its type, using the same rule as MenuAc.
                MuhimmatTuru tur = cift.Key == "roket" ? MuhimmatTuru.Roket : cift.Key == "mayin" ? MuhimmatTuru.Mayin : MuhimmatTuru.Lazer;
                // The currently selected ammo of this type. If no definition is found, the type
                // name and a dash are shown.
                MuhimmatTanimi m = MuhimmatTanimi.Bul(o.SeciliMuhimmat(tur));
                HangarEkrani.Yaz(_muhimmatAdlari[cift.Key], m != null ? Metin.Buyuk(m.Ad) : Metin.Buyuk(MuhimmatTanimi.TurAdi(tur)));
                HangarEkrani.Yaz(_muhimmatAdetleri[cift.Key], m != null ? Arayuz.Sayi(o.MuhimmatAdet(m.No)) : "—");
                // Rebuilt every frame, so switching to the touch panel clears the ammo tooltips at
                // once.
                cift.Value.tooltip = DokunmatikPanel.Acik ? "" : Metin.Buyuk(MuhimmatTanimi.TurAdi(tur)) + " (" + Tuslar.Ad(_muhimmatTuslari[cift.Key]) + ")";
            }
            // Son roket atışında roket düğmesi bir kez nefes alır.
            if (o.SonRoketAtisi > _sonRoket) { _sonRoket = o.SonRoketAtisi; Canlandirma.Nabiz(_muhimmatDugmeleri["roket"]); }
            // Dizilim düğmesi yalnız eşlikçisi olan gemide görünür.
            Goster(_dizilimDugmesi, o.Benim != null && o.Benim.Eslikci > 0);
            // With no hangar data the formation is 0.
            int dizilim = o.Hangar != null ? o.Hangar.Dizilim : 0;
            // The icon element is replaced only when the formation value changes, not every frame.
            if (dizilim != _sonDizilim)
            {
                _sonDizilim = dizilim;
                _dizilimSimgeYeri.Clear();
                _dizilimSimgeYeri.Add(new DizilimSimgesi((Dizilim)dizilim, Gorsel.Altin, 30f));
                // The class is removed before the formation name is written into the label.
                _dizilimSecili.RemoveFromClassList("ceviri-yok");
                HangarEkrani.Yaz(_dizilimSecili, Metin.Buyuk(Atolye.DizilimAdi((Dizilim)dizilim)));
            }
        }

        void RotayiYenile(OyunYoneticisi o)
        {
            // The row needs a next gate plus both the route target and that gate's destination map
            // to resolve. Otherwise it stays hidden.
            KapiTanimi? k = o.SonrakiKapi;
            HaritaTanimi hedef = k != null ? HaritaTanimi.Bul(o.RotaHedef) : null, sonraki = k != null ? HaritaTanimi.Bul(k.Value.HedefHarita) : null;
            Goster(_rota, hedef != null && sonraki != null);
            if (hedef != null && sonraki != null) HangarEkrani.Yaz(_rota, "ROTA · " + Metin.Buyuk(hedef.Ad) + " · SONRAKİ GEÇİT: " + Metin.Buyuk(sonraki.Ad));
        }

        /// <summary>Gelen ödül sayaca akar; seviye atlayınca seviye afişi açılır.</summary>
        void OdulleriIzle(OyunYoneticisi o)
        {
            OyuncuBilgisiMesaji b = o.Bilgi;
            // Without an info message nothing is tracked, and the baselines keep their old values.
            if (b == null) return;
            // The banner needs a known earlier level, so the first info message after entering
            // play never shows it.
            if (_sonSeviye > 0 && b.Seviye > _sonSeviye) { _seviyeAfisi.Goster(b.Seviye, Gorsel.Altin); if (Ses.O != null) Ses.O.Cal("bildirim", 0.6f); }
            _sonSeviye = b.Seviye;
            // First sample after a reset: the values are recorded and no flows start.
            if (_sonKredi < 0) { _sonKredi = b.Kredi; _sonDeneyim = b.Deneyim; _sonOnur = b.Onur; return; }
            // Each counter that increased starts its own flow from the same source point toward
            // its label.
            Vector2 kaynak = OdulKaynagi(o);
            if (b.Kredi > _sonKredi) _odul.Baslat(kaynak, _kredi, Gorsel.Altin);
            if (b.Deneyim > _sonDeneyim) _odul.Baslat(kaynak, _deneyim.Dis, Gorsel.Camgobegi);
            if (b.Onur > _sonOnur) _odul.Baslat(kaynak, _onur, Gorsel.Mor);
            _sonKredi = b.Kredi; _sonDeneyim = b.Deneyim; _sonOnur = b.Onur;
        }

        /// <summary>Akışın başladığı panel noktası: son ödül noktası, yoksa kendi gemin, yoksa ekranın ortası.</summary>
        Vector2 OdulKaynagi(OyunYoneticisi o)
        {
            // The last reward point is used if it is under 3 seconds old. Otherwise the own ship's
            // position is used, and with no ship there is no world point.
            Vector3? dunya = Time.unscaledTime - o.OdulNoktasiZamani < 3f ? o.OdulNoktasi : o.Benim != null ? o.Benim.transform.position : (Vector3?)null;
            // Falls through to the root's centre when there is no point or camera, or when the
            // conversion fails.
            if (dunya != null && o.Kamera != null && _arayuz.DunyadanPanele(dunya.Value, o.Kamera, out Vector2 p)) return p;
            return _kok.worldBound.center;
        }

        internal static void Goster(VisualElement e, bool gorun)
        {
            DisplayStyle d = gorun ? DisplayStyle.Flex : DisplayStyle.None;
            // The style is written only when the value differs, so calling this every frame does
            // not reassign the same display.
            if (e.style.display != d) e.style.display = d;
        }

        // --- denemeler (komut satırı ve ekran görüntüsü) ---------------------------------------

        /// <summary>"hud-seviye" ekranı: seviye afişini giriş canlandırması atlanmış olarak gösterir.</summary>
        public void SeviyeDenemesi()
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            // Without an info message the banner shows level 12.
            _seviyeAfisi.Goster(o != null && o.Bilgi != null ? o.Bilgi.Seviye : 12, Gorsel.Altin);
            // Called after Goster so the banner appears in its final state.
            _seviyeAfisi.Sabitle();
        }

        /// <summary>-menudene: her listeyi açar, seçili satırı sürükleyip bırakır, dışına dokunup kapatır.</summary>
        public IEnumerator MenuDenemesi()
        {
            // Opens the four lists in this order, each on its own button.
            foreach (string ad in new[] { "lazer", "roket", "mayin", "dizilim" })
            {
                MenuAc(ad);
                // Realtime waits keep working when the time scale is 0.
                yield return new WaitForSecondsRealtime(0.8f);
                AcilirMenu m = AcilirMenu.O;
                Debug.Log("[Miteria] menü denemesi: " + ad + " açık=" + AcilirMenu.Acik + " satır=" + (m != null ? m.SatirSayisi : 0));
                // Skips the drag step when the menu failed to open, and moves on to the next list.
                if (m == null || !AcilirMenu.Acik) continue;
                // Mağazaya götürmeyen, kilitsiz ilk satır (varsa seçili olan) bırakılır.
                int sira = -1;
                // Takes the first row that has an action, is not a store link and is not locked. A
                // later qualifying row replaces it only if selected. Example: rows ok, ok-selected
                // gives 1.
                for (int i = 0; _sonOgeler != null && i < _sonOgeler.Count; i++)
                    if (_sonOgeler[i].Eylem != null && !_sonOgeler[i].Magaza && !_sonOgeler[i].Kilitli && (sira < 0 || _sonOgeler[i].Secili)) sira = i;
                if (sira >= 0)
                {
                    // Hovers over the row centre first, then after 0.4 s releases at the same
                    // point and logs the result of Birak.
                    m.Uzerinde(m.SatirOrtasi(sira));
                    yield return new WaitForSecondsRealtime(0.4f);
                    Debug.Log("[Miteria] menü denemesi: " + ad + " satır " + (sira + 1) + " bırakıldı=" + m.Birak(m.SatirOrtasi(sira)));
                }
                // Closes only if the release left the menu open.
                if (AcilirMenu.Acik) m.Kapat();
                yield return new WaitForSecondsRealtime(0.5f);
            }
            // The final step opens the laser list and taps outside it to check that an outside tap
            // closes it.
            MenuAc("lazer");
            yield return new WaitForSecondsRealtime(0.5f);
            if (AcilirMenu.O != null) AcilirMenu.O.DenemeDisinaDokun();
            // Waits one frame so the close has taken effect before it is logged.
            yield return null;
            Debug.Log("[Miteria] menü denemesi: dışına dokununca kapandı=" + !AcilirMenu.Acik);
        }

        /// <summary>-roketdene: hedef yoksa en yakın düşmana kilitlenir ve üç roket atar.</summary>
        public IEnumerator RoketDenemesi()
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            // Locks onto the nearest enemy only when nothing is locked, then waits a second before
            // firing.
            if (o.KilitHedef == 0) o.EnYakinDusman();
            yield return new WaitForSecondsRealtime(1f);
            for (int i = 1; i <= 3; i++)
            {
                // The launch time is taken before each shot. A larger value 1.5 s later counts as
                // the shot being seen.
                float once = o.SonRoketAtisi;
                o.RoketAt();
                yield return new WaitForSecondsRealtime(1.5f);
                // Each log line also reports the current lock id and the stock of the selected
                // rocket type.
                Debug.Log("[Miteria] roket denemesi: " + i + ". atış " + (o.SonRoketAtisi > once ? "görüldü" : "görülmedi")
                    + ", hedef " + o.KilitHedef + ", stok " + o.MuhimmatAdet(o.SeciliMuhimmat(MuhimmatTuru.Roket)));
            }
        }
    }
}
