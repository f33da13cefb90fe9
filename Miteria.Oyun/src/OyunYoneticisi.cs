using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Oyunun merkezi: bağlantı, sunucudan gelen durum, hedef tahmini.</summary>
    public sealed class OyunYoneticisi : MonoBehaviour
    {
        /// <summary>Varsayılan oyun sunucusu; komut satırından -sunucu ile değişir.</summary>
        public const string VarsayilanSunucu = "wss://miteria.example/oyun";

        public static OyunYoneticisi O { get; private set; }

        // ---------- başlangıç: sahne olmadan, her koşulda ----------
        [RuntimeInitializeOnLoadMethod]
        private static void Baslat()
        {
            if (FindAnyObjectByType<OyunYoneticisi>() != null) return;
            new GameObject("Miteria").AddComponent<OyunYoneticisi>();
        }

        // ---------- ekran / bağlantı ----------
        public Ekran Ekran { get; private set; }
        public string Hata;
        public string PilotAdi = "";
        public string SunucuAdresi = VarsayilanSunucu;
        public string Parola = "";
        public string ParolaTekrar = "";
        public string Eposta = "";
        public bool KayitKipi;
        public bool BeniHatirla = true;
        public byte SeciliTaraf;

        public Miteria.Ortak.HesapDurumuMesaji HesapDurumu { get; private set; }
        public string KayitliBelirtec { get; private set; }
        public string KayitliAd { get; private set; }

        // ---------- sosyal giriş ve bağlama ----------
        public Miteria.Ortak.SosyalDurumuMesaji SosyalDurum { get; private set; }
        public string SosyalBekleyen { get; private set; }
        public Miteria.Ortak.SosyalSaglayici SosyalBekleyenSaglayici { get; private set; }
        public string SosyalOnerilenAd { get; private set; }
        public string SosyalKayitHata;
        bool _sosyalKayitGitti;

        public AgBaglantisi Ag { get; private set; }

        // ---------- otomatik yeniden bağlanma ----------
        int _yenidenDeneme;
        float _yenidenZamani;
        string _oturumBelirteci;
        string _oturumAd;
        string _gonderilenBelirtec = "";
        bool _sunucuKapaniyor;
        bool _yenidenYok;
        bool _yenidenBaglandi;
        int _kapanisBekleMs;

        public bool YenidenBaglaniyor { get; private set; }
        public int YenidenDeneme => _yenidenDeneme;
        public static int YenidenEnCok => YenidenAraliklari.Length;
        static readonly float[] YenidenAraliklari = { 1.5f, 3f, 5f, 8f, 12f, 15f };

        bool YenidenBaglanmayiPlanla()
        {
            if (_yenidenYok || string.IsNullOrEmpty(_oturumBelirteci) || _yenidenDeneme >= YenidenAraliklari.Length) return false;
            float bekle = YenidenAraliklari[_yenidenDeneme];
            if (_sunucuKapaniyor && _yenidenDeneme == 0) bekle = Mathf.Max(bekle, _kapanisBekleMs / 1000f);
            _yenidenDeneme++;
            YenidenBaglaniyor = true;
            _yenidenZamani = Time.unscaledTime + bekle;
            if (Ag != null) { Ag.Dispose(); Ag = null; }
            NesneleriTemizle();
            PencereleriKapat();
            Ekran = Ekran.Baglaniyor;
            Hata = (_sunucuKapaniyor ? "Sunucu güncelleniyor." : "Bağlantı koptu.") + " Yeniden bağlanılıyor… (" + _yenidenDeneme + "/" + YenidenAraliklari.Length + ")";
            return true;
        }

        // Kanal "açık" ama sunucu sessiz: sınır boyunca hiçbir şey gelmezse
        // ölü oturum kabul edilip kopar ve yeniden bağlanır.
        public const float SessizlikSiniri = 12f;
        long _sonGelenSayisi = -1;
        float _sessizSure;
        float _sessizDeneZamani = -1f;
        bool _sessizDenendi;

        bool SessizlikDenetle()
        {
            if (Ag == null || Ag.Durum != BaglantiDurumu.Bagli) { _sessizSure = 0f; return false; }
            long alinan = System.Threading.Interlocked.Read(ref Ag.GelenSayisi);
            // -sessizdene: süre dolunca gelen mesajlar yok sayılır (sessizlik sınaması)
            if (_sessizDeneZamani > 0 && Time.unscaledTime >= _sessizDeneZamani) alinan = _sonGelenSayisi;
            if (alinan != _sonGelenSayisi)
            {
                _sonGelenSayisi = alinan;
                _sessizSure = 0f;
                return false;
            }
            // Uzun kare duraklamaları tek seferde en çok 1 sn sayılır
            _sessizSure += Mathf.Min(Time.unscaledDeltaTime, 1f);
            if (_sessizSure < SessizlikSiniri) return false;
            _sessizSure = 0f;
            _sessizDeneZamani = -1f;
            Ag.SessizKop();
            return true;
        }

        void YenidenBaglan()
        {
            string hata = Hata;
            Ac(new GirisMesaji { Surum = Protokol.Surum, Ad = _oturumAd ?? PilotAdi, Belirtec = _oturumBelirteci }, true);
            Hata = hata;
        }

        void YenidenBaglanmayiBirak()
        {
            YenidenBaglaniyor = false;
            _yenidenDeneme = 0;
            _sunucuKapaniyor = false;
            _yenidenYok = false;
        }

        bool _menuBasisi;

        // ---------- sahne ----------
        public Camera Kamera { get; private set; }
        public KameraTakip Takip { get; private set; }
        public Arayuz Arayuz { get; private set; }
        Transform _dunyaKoku;
        Transform _sektor;
        HedefIsareti _isaret;
        HedefHalkasi _hedefHalkasi;
        LineRenderer _kazmaIsini;

        // ---------- oyun durumu ----------
        public int BenimId { get; private set; }
        public byte BenimTaraf { get; private set; }
        public HaritaTanimi Harita { get; private set; }
        public readonly Dictionary<int, GemiGorunumu> Gemiler = new Dictionary<int, GemiGorunumu>();
        public GemiGorunumu Benim { get; private set; }
        public OyuncuBilgisiMesaji Bilgi { get; private set; }
        public int KilitHedef { get; private set; }
        public bool Saldiriyor { get; private set; }
        public long DogusMs { get; private set; }          // 0: hayatta
        public bool Olu => DogusMs > 0;
        public int PingMs = -1;
        public readonly long[] YetenekHazirMs = new long[8];

        public event System.Action<BildirimMesaji> BildirimGeldi;
        public event System.Action<GemiGorunumu, int, byte, bool> HasarAldi;
        public event System.Action<HaritaTanimi> HaritaDegisti;
        public event System.Action HangarDegisti;
        public event System.Action<IslemSonucuMesaji> IslemSonuclandi;

        public Hangar Hangar { get; private set; }
        public ushort AktifGemi { get; private set; } = 1;
        public bool MuhimmatDestekli { get; private set; }
        public MuhimmatDurumuMesaji Muhimmat { get; private set; }
        public AtisMesaji SonAtis { get; private set; }
        public float SonRoketAtisi = -10f;
        float _sonOtoEsitleme = -10f;

        // ---------- kamp / sosyal ----------
        public readonly List<SohbetMesaji> Sohbetler = new List<SohbetMesaji>();
        public int KazilanKaya { get; private set; }
        public long KazmaBaslangicMs;
        public long KazmaBitisMs;
        public event System.Action<SohbetMesaji> SohbetGeldi;
        public GrupDurumuMesaji Grup { get; private set; }
        public DavetMesaji BekleyenDavet { get; private set; }
        public bool HangarAcik, KlanAcik, GorevAcik, SiralamaAcik, AyarlarAcik, MagazaAcik, ArkadasAcik, HaritaAcik;
        public bool MenuAcik;
        public KlanDurumuMesaji Klan { get; private set; }
        public SiralamaMesaji Siralama { get; private set; }
        public float DavetZamani;

        public YarikDurumuMesaji Yarik { get; private set; }
        public EtkinlikDurumuMesaji Etkinlik { get; private set; }
        /// <summary>Savaş sistemi durumu; null: sunucu göndermiyor.</summary>
        public GalaksiDurumuMesaji Galaksi { get; private set; }
        public UlcaDurumuMesaji Ulca { get; private set; }
        public SiraDurumuMesaji Sira { get; private set; }
        public event System.Action<UlcaOlayi, long> UlcaOlayiOldu;
        /// <summary>Kutu senin ulusuna aitse ve süresi bitmediyse.</summary>
        public bool KutBizde => Galaksi != null && Galaksi.KutTaraf != 0 && Galaksi.KutTaraf == BenimTaraf
            && Galaksi.KutBitisUnixMs > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public EtkinlikListesiMesaji ZamanliEtkinlikler { get; private set; }
        public string GuncellemeAdresi { get; private set; }      // sunucu "sürüm eski" dediyse mağaza adresi
        public bool KlanBilgisiGeldi { get; private set; }
        public ArkadasDurumuMesaji Arkadaslar { get; private set; }

        readonly List<IcerikMesaji> _icerikParcalari = new List<IcerikMesaji>();

        public void MagazayaGit()
        {
            PencereleriKapat();
            MagazaAcik = true;
            HangarIste();                  // mağaza fiyatlar için canlı veriyle açılır
        }

        public void SiralamayaGit()
        {
            PencereleriKapat();
            SiralamaAcik = true;
        }

        public void GorevlereGit()
        {
            PencereleriKapat();
            GorevAcik = true;
            HangarIste();                       // görev sayaçları hangardan gelir
        }

        // ---------- engelleme / şikâyet ----------
        public bool SikayetAcik;
        public bool EngelDestekli { get; private set; }
        public readonly List<string> Engellenenler = new List<string>();
        public event System.Action EngelDegisti;
        bool _sosyalSonucBekleniyor;
        public string SikayetHedef { get; private set; }
        public SohbetMesaji SikayetIletisi { get; private set; }

        public bool Engelli(string ad)
        {
            foreach (string e in Engellenenler)
                if (string.Equals(e, ad, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        bool EngelDestegiVar()
        {
            if (EngelDestekli) return true;
            SohbetGeldiYerel("Bu sunucu engelleme ve şikâyeti henüz desteklemiyor.");
            return false;
        }

        public void EngelIslemi(EngelIslemTuru i, string ad)
        {
            ad = (ad ?? "").Trim();
            if (Ag == null || ad.Length == 0 || !EngelDestegiVar()) return;
            _sosyalSonucBekleniyor = true;
            Ag.Gonder(new EngelIslemiMesaji { Islem = i, Ad = ad });
        }

        public void SikayetPenceresiAc(string ad, SohbetMesaji ileti = null)
        {
            if (string.IsNullOrWhiteSpace(ad) || !EngelDestegiVar()) return;
            PencereleriKapat();
            SikayetHedef = ad.Trim(); SikayetIletisi = ileti; SikayetAcik = true;
        }

        /// <summary>Şikâyeti sunucuya gönderir; şikâyet bir iletiyle ilgiliyse iletinin zamanı ve metni de eklenir.</summary>
        public void SikayetEt(string ad, SikayetNedeni neden, string aciklama, SohbetMesaji ileti)
        {
            ad = (ad ?? "").Trim();
            if (Ag == null || ad.Length == 0 || !EngelDestegiVar()) return;
            // The server's IslemSonucuMesaji is then shown in the chat, as for blocking.
            _sosyalSonucBekleniyor = true;
            Ag.Gonder(new SikayetMesaji
            {
                Ad = ad, Neden = neden, Aciklama = (aciklama ?? "").Trim(),
                IletiZamanMs = ileti != null ? ileti.ZamanMs : 0,
                IletiMetni = ileti != null ? ileti.Metin ?? "" : "",
            });
        }

        public Miteria.Ortak.SiparisYanitiMesaji SonSiparis { get; private set; }
        public event System.Action<Miteria.Ortak.SiparisYanitiMesaji> SiparisGeldi;
        public event System.Action HesapDegisti;

        /// <summary>Sunucu adresinden türetilen web sitesi adresi.</summary>
        public string WebAdresi
        {
            get
            {
                if (!System.Uri.TryCreate(SunucuAdresi, UriKind.Absolute, out System.Uri u)) return "https://miteria.example";
                return (u.Scheme == "wss" ? "https://" : "http://") + u.Authority;
            }
        }

        public void HesapIslemi(HesapIslemTuru tur, string a = "", string b = "")
        {
            if (Ag != null) Ag.Gonder(new HesapIslemiMesaji { Islem = tur, A = a ?? "", B = b ?? "" });
        }

        /// <summary>Menülerden biri açıksa true.</summary>
        public bool PencereAcik => HangarAcik || KlanAcik || GorevAcik || SiralamaAcik || AyarlarAcik || MagazaAcik || ArkadasAcik || HaritaAcik || SikayetAcik;

        public void PencereleriKapat()
        {
            HangarAcik = KlanAcik = GorevAcik = SiralamaAcik = AyarlarAcik = MagazaAcik = ArkadasAcik = HaritaAcik = SikayetAcik = false;
        }

        public void SiralamaIste(SiralamaTuru t)
        {
            if (Ag != null) Ag.Gonder(new SiralamaIstegiMesaji { SiralamaTuru = t });
        }

        public void ArkadasIslemi(ArkadasIslemTuru i, string ad = "")
        {
            if (Ag != null) Ag.Gonder(new ArkadasIslemiMesaji { Islem = i, Ad = (ad ?? "").Trim() });
        }
        public int GelenIstek
        {
            get
            {
                int n = 0;
                if (Arkadaslar != null) foreach (var s in Arkadaslar.Satirlar) if (s.Durum == ArkadasDurum.Gelen) n++;
                return n;
            }
        }

        void PencereAc(ref bool alan)
        {
            bool ac = !alan;            // kapalıysa aç, zaten açıksa kapat
            PencereleriKapat();
            alan = ac;
        }

        // ---------- komut satırından sınama komutları ----------
        System.Collections.IEnumerator KomutlariGonder()
        {
            yield return new WaitForSeconds(1.0f);
            foreach (string k in Komut.Deger("-komut", "").Split(';'))
                if (k.Trim().Length > 0) { SohbetGonder(Kanal.Genel, k.Trim().Replace('_', ' ')); yield return new WaitForSeconds(0.4f); }

            // -islem "IslemTuru:A:B:C;...": hangar işlemi
            foreach (string par in Komut.Deger("-islem", "").Split(';'))
            {
                string[] oge = par.Trim().Split(':');
                if (oge[0].Length == 0 || !System.Enum.TryParse(oge[0], out HangarIslemTuru t)) continue;
                long a = 0, b = 0; int c = 0;
                if (oge.Length > 1) long.TryParse(oge[1], out a);
                if (oge.Length > 2) long.TryParse(oge[2], out b);
                if (oge.Length > 3) int.TryParse(oge[3], out c);
                HangarIslemi(t, a, b, c);
                yield return new WaitForSeconds(0.25f);
            }
            if (Komut.Var("-otodonat") && Hangar != null)        // takılı olmayan eşyaları yuvaya tak
            {
                yield return new WaitForSeconds(0.6f);
                int.TryParse(Komut.Deger("-otodonat", "0"), out int kalan);
                var bos = new System.Collections.Generic.List<EsyaOrnegi>();
                foreach (EsyaOrnegi e in Hangar.Esyalar) if (!Hangar.Takili(e.Id)) bos.Add(e);
                for (int i = 0; i < bos.Count - kalan; i++)
                {
                    var t = EsyaTanimi.Bul(bos[i].No);
                    if (t == null) continue;
                    YuvaTuru y = t.Tur == EsyaTuru.Itici ? YuvaTuru.Jenerator
                               : t.Tur == EsyaTuru.Kalkan ? YuvaTuru.Jenerator : YuvaTuru.Lazer;
                    HangarIslemi(HangarIslemTuru.Tak, bos[i].Id, AktifGemi, (int)y);
                    yield return new WaitForSeconds(0.15f);
                }
            }
            if (int.TryParse(Komut.Deger("-rotauc", ""), out int rota)) { RotaHedef = rota; SonrakiKapiyaUc(); }
            if (int.TryParse(Komut.Deger("-yarikac", ""), out int yk))
            {
                yield return new WaitForSeconds(0.5f);
                HangarIslemi(HangarIslemTuru.YarikAc, yk);          // sunucu aynı istasyonda değilse reddeder
                yield return new WaitForSeconds(0.5f);
                HangarIslemi(HangarIslemTuru.YarikAyril, yk);
            }
        }

        // ---------- zaman ----------
        double _saatFarki;                 // sunucu.ms = yerel.ms + bu (istek/yanıt ortasından kestirildi)
        bool _saatVar;
        float _sonPing;

        double _oyunSaati;                 // milisaniye; ondalıklı tutulur
        bool _oyunSaatiVar;

        /// <summary>Sunucunun anlık saati: ardışık karelerde düzgün akar; sarsıntı seyri bozmaz.</summary>
        public long SunucuMs
        {
            get
            {
                if (Ag == null) return 0;
                return _oyunSaatiVar ? (long)_oyunSaati : (long)(Ag.YerelMs + _saatFarki);
            }
        }

        void SaatiIlerlet()
        {
            if (Ag == null || !_saatVar) { _oyunSaatiVar = false; return; }
            double hedef = Ag.YerelMs + _saatFarki;
            if (!_oyunSaatiVar || Math.Abs(hedef - _oyunSaati) > 300)
            {
                // İlk ölçüm ya da büyük sıçrama: doğrudan atla
                _oyunSaati = hedef;
                _oyunSaatiVar = true;
                return;
            }
            double dt = Time.unscaledDeltaTime;
            _oyunSaati += dt * 1000.0;                         // önce düzgün akıt
            _oyunSaati += (hedef - _oyunSaati) * Math.Min(1, dt * 4); // sonra gerçeğe çek (~250 ms)
        }

        public GemiGorunumu Bul(int id) => Gemiler.TryGetValue(id, out var g) ? g : null;

        public const string IndirmeSayfasi = "https://miteria.example/#indir";

        public string YeniSurum { get; private set; }
        public Guncelleyici.Bilgi SonSurum { get; private set; }

        // ---------- açılış ----------
        void Awake()
        {
            O = this;
            DontDestroyOnLoad(gameObject);

            // Edinme kanalı bilgisi hazırlanır; hata oyunu durdurmaz
            try { EdinmeKanali.Hazirla(); } catch (System.Exception e) { Debug.LogWarning("[Miteria] kanal: " + e.Message); }

            Application.runInBackground = true;
            // Mobilde kare hızı ekranın yenileme hızına göre, en çok 60
            Application.targetFrameRate = Application.isMobilePlatform ? MobilKareHizi : 144;
            QualitySettings.vSyncCount = Application.isMobilePlatform ? 0 : 1;
            // Uçuş boyunca ekran kararmasın
            if (Application.isMobilePlatform) Screen.sleepTimeout = SleepTimeout.NeverSleep;

            Dil.Baslat();
            SahneyiKur();
            KayitliBelirtec = PlayerPrefs.GetString("zg.belirtec", "");
            KayitliAd = PlayerPrefs.GetString("zg.belirtec_ad", "");
            if (Komut.Var("-ad") || Komut.Var("-kayit")) KayitliBelirtec = "";   // -ad: elle hesap denemesi, kayıtlı oturum kullanılmasın
            Parola = Komut.Deger("-parola", "");
            KayitKipi = Komut.Var("-kayit");
            PilotAdi = Komut.Deger("-ad", PlayerPrefs.GetString("zg.pilot", ""));
            PlayerPrefs.DeleteKey("zg.sunucu");       // adres eski sürümlerden kalmasın; sunucu listeden gelir
            SunucuAdresi = Komut.Var("-sunucu") ? Komut.Deger("-sunucu", VarsayilanSunucu) : SunucuListesi.Secili.adres;
            if (!Komut.Var("-sunucu")) SunucuListesi.Yenile(this);
            SeciliTaraf = byte.TryParse(Komut.Deger("-taraf", PlayerPrefs.GetInt("zg.taraf", 0).ToString()), out byte tar) ? tar : (byte)0;

            // Hata raporu ve efektler
            gameObject.AddComponent<HataRaporu>();
            gameObject.AddComponent<Efektler>();
            gameObject.AddComponent<Ses>();
            gameObject.AddComponent<SosyalGiris>();
            Arayuz = gameObject.AddComponent<Arayuz>();
            KaliteUygula();

            if (Komut.Var("-vitrin")) gameObject.AddComponent<Vitrin>();
            else if (Komut.Var("-ad")) Baglan();
            if (Komut.Var("-shotdir")) gameObject.AddComponent<EkranKaydi>();

            if (!Komut.Var("-vitrin")) StartCoroutine(SurumDenetle());
            if (Komut.Var("-hatadene")) Debug.LogError("[Miteria] deneme hatası (hata raporu sınaması)");
        }

        /// <summary>Mobilde kare hızı yenileme hızını aşamaz: 60 Hz ekranda 120'yi istemek güç harcar, kare vermez.</summary>
        public static int MobilKareHizi
        {
            get
            {
                int hz = 60;
#if UNITY_2022_2_OR_NEWER
                try { hz = Mathf.RoundToInt((float)Screen.currentResolution.refreshRateRatio.value); } catch { }
#endif
                return hz < 50 ? 60 : Mathf.Min(hz, 60);
            }
        }

        /// <summary>Platformun kendi mağaza sayfası: Android market://, iOS app mağazası, diğer web.</summary>
        public static string MagazaSayfasi
        {
            get
            {
                if (Application.platform == RuntimePlatform.Android) return "market://details?id=APP_PACKAGE_ID";
                if (Application.platform == RuntimePlatform.IPhonePlayer) return "https://apps.apple.com/search?term=Miteria%20Shadow%20Front";
                return IndirmeSayfasi;
            }
        }

        // Masaüstünde yeni sürüm var mı bakılır; mobilde güncelleme mağazadan gelir.
        System.Collections.IEnumerator SurumDenetle()
        {
            if (Application.isMobilePlatform) yield break;
            using (UnityWebRequest r = UnityWebRequest.Get(Guncelleyici.Adres + "/surum.json"))
            {
                r.timeout = 8;
                yield return r.SendWebRequest();
                if (r.result != UnityWebRequest.Result.Success) yield break;      // internet yoksa sessiz kal
                Guncelleyici.Bilgi b = null;
                try { b = JsonUtility.FromJson<Guncelleyici.Bilgi>(r.downloadHandler.text); } catch { }
                if (b != null && SurumKarsilastir(b.surum, Application.version) > 0) { SonSurum = b; YeniSurum = b.surum; }
                if (SonSurum != null && Komut.Var("-guncelle")) Guncelleyici.Baslat(this, SonSurum);
            }
        }

        /// <summary>Noktalı sürüm karşılaştırma: negatif eskiyse, pozitif yeniyse.</summary>
        public static int SurumKarsilastir(string a, string b)
        {
            string[] pa = (a ?? "0").Split('.'), pb = (b ?? "0").Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int na = int.TryParse(i < pa.Length ? pa[i] : "0", out var x) ? x : 0;
                int nb = int.TryParse(i < pb.Length ? pb[i] : "0", out var y) ? y : 0;
                if (na != nb) return na.CompareTo(nb);
            }
            return 0;
        }

        void SahneyiKur()
        {
            var kamNesne = new GameObject("Kamera");
            Kamera = kamNesne.AddComponent<Camera>();
            Kamera.clearFlags = CameraClearFlags.SolidColor;
            Kamera.backgroundColor = Renkler.ArkaPlan;
            Kamera.fieldOfView = 42;
            Kamera.nearClipPlane = 1f;
            Kamera.farClipPlane = 1500f;
            Kamera.cullingMask = ~(1 << GemiOnizleme.Katman);      // önizleme katmanı bu kamerada çizilmez
            var urpKam = kamNesne.AddComponent<UniversalAdditionalCameraData>();
            urpKam.renderPostProcessing = true;
            urpKam.antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
            Takip = kamNesne.AddComponent<KameraTakip>();
            kamNesne.AddComponent<AudioListener>();

            var gunes = new GameObject("YildizIsigi").AddComponent<Light>();
            gunes.type = LightType.Directional;
            gunes.color = new Color(1.0f, 0.95f, 0.88f);
            gunes.intensity = 1.7f;
            gunes.shadows = LightShadows.None;
            gunes.transform.rotation = Quaternion.Euler(52, -35, 0);

            var dolgu = new GameObject("DolguIsigi").AddComponent<Light>();
            dolgu.type = LightType.Directional;
            dolgu.color = new Color(0.35f, 0.55f, 1.0f);
            dolgu.intensity = 0.5f;
            dolgu.shadows = LightShadows.None;
            dolgu.transform.rotation = Quaternion.Euler(30, 150, 0);

            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = new Color(0.10f, 0.12f, 0.18f);

            var hacim = Resources.Load<VolumeProfile>("IsimaProfili");
            if (hacim != null)
            {
                var nesne = new GameObject("Isima");
                var bileşen = nesne.AddComponent<Volume>();
                bileşen.isGlobal = true;
                bileşen.sharedProfile = hacim;
            }

            _dunyaKoku = new GameObject("Dunya").transform;
            _isaret = HedefIsareti.Olustur(_dunyaKoku);
            _hedefHalkasi = HedefHalkasi.Olustur(_dunyaKoku);
            _kazmaIsini = new GameObject("KazmaIsini").AddComponent<LineRenderer>();
            _kazmaIsini.transform.SetParent(_dunyaKoku, false);
            _kazmaIsini.sharedMaterial = Kaynak.Cizgi;
            _kazmaIsini.positionCount = 2;
            _kazmaIsini.widthMultiplier = 0.14f;
            _kazmaIsini.enabled = false;

            Harita = HaritaTanimi.Bul(int.TryParse(Komut.Deger("-vitrinharita", "1"), out var hno) ? hno : 1)
                     ?? HaritaTanimi.Bul(1);
            _sektor = Arkaplan.Kur(_dunyaKoku, Harita);
            Takip.Serbest(Donusum.Dunyaya(Harita.IstasyonX + 900, Harita.IstasyonY - 300));
        }

        // ---------- bağlantı yaşam döngüsü ----------
        public void Baglan()
        {
            Hata = null;
            if (!string.IsNullOrEmpty(KayitliBelirtec))
            {
                Ac(new GirisMesaji { Surum = Protokol.Surum, Ad = KayitliAd, Belirtec = KayitliBelirtec }, false);
                return;
            }
            PilotAdi = (PilotAdi ?? "").Trim();
            if (!Kurallar.AdGecerli(PilotAdi)) { Hata = "Pilot adı 3-16 karakter olmalı; harf, rakam ve alt çizgi kullanılabilir."; return; }
            if (!Kurallar.ParolaGecerli(Parola)) { Hata = "Parola en az 6 karakter olmalı."; return; }
            if (KayitKipi)
            {
                if (ParolaTekrar != Parola && !Komut.Var("-kayit")) { Hata = "Parolalar aynı değil."; return; }
                Ac(new KayitMesaji { Surum = Protokol.Surum, Ad = PilotAdi, Parola = Parola, Taraf = SeciliTaraf, Eposta = (Eposta ?? "").Trim() },
                   false);
            }
            else Ac(new GirisMesaji { Surum = Protokol.Surum, Ad = PilotAdi, Parola = Parola }, false);
        }

        public void SosyalGirisBaslat(SosyalSaglayici s)
        {
            if (Ekran == Ekran.Baglaniyor || Ekran == Ekran.Oyunda) return;
            Hata = null;
            SosyalGiris.O.Baslat(s, SosyalAmac.Giris, m => { _sosyalKayitGitti = false; Ac(m, false); }, h => { if (h != null) Hata = h; });
        }
        public void SosyalBagla(SosyalSaglayici s)
        {
            if (Ag == null || Ekran != Ekran.Oyunda) return;
            SosyalGiris.O.Baslat(s, SosyalAmac.Bagla, m => { if (Ag != null) Ag.Gonder(m); }, h => { if (h != null) IslemSonuclandi?.Invoke(new IslemSonucuMesaji { Basarili = false, Metin = h }); });
        }
        public void SosyalKaldir(SosyalSaglayici s) => HesapIslemi(HesapIslemTuru.SosyalKaldir, ((byte)s).ToString(), "");
        public void SosyalKayitGonder(string ad, byte taraf)
        {
            if (string.IsNullOrEmpty(SosyalBekleyen) || Ekran == Ekran.Baglaniyor) return;
            ad = (ad ?? "").Trim();
            if (!Kurallar.AdGecerli(ad)) { SosyalKayitHata = "Pilot adı 3-16 karakter olmalı; harf, rakam ve alt çizgi kullanılabilir."; return; }
            SosyalKayitHata = null;
            PilotAdi = ad; SeciliTaraf = taraf; _sosyalKayitGitti = true;
            Ac(new SosyalKayitMesaji { Surum = Protokol.Surum, BekleyenKimlik = SosyalBekleyen, Ad = ad, Taraf = taraf }, false);
        }
        public void SosyalKayitVazgec() { SosyalBekleyen = null; SosyalKayitHata = null; _sosyalKayitGitti = false; }


        /// <summary>Oturumu bu cihazdan sil; bir sonraki girişte parola istenir.</summary>
        public void BelirteciUnut()
        {
            KayitliBelirtec = ""; KayitliAd = ""; _oturumBelirteci = null;
            PlayerPrefs.DeleteKey("zg.belirtec"); PlayerPrefs.DeleteKey("zg.belirtec_ad"); PlayerPrefs.Save();
        }

        // Bağlantı adresine platform, sürüm, cihaz özeti ve dil eklenir; hata olursa adres olduğu gibi kalır.
        static System.Uri IstemciBilgisiEkle(System.Uri adres)
        {
            try
            {
                string os;
                switch (Application.platform)
                {
                    case RuntimePlatform.Android: os = "android"; break;
                    case RuntimePlatform.IPhonePlayer: os = "ios"; break;
                    case RuntimePlatform.WindowsPlayer: os = "windows"; break;
                    case RuntimePlatform.OSXPlayer: os = "mac"; break;
                    case RuntimePlatform.LinuxPlayer: os = "linux"; break;
                    case RuntimePlatform.WebGLPlayer: os = "web"; break;
                    default: os = Application.isEditor ? "editor" : "diger"; break;
                }
                // Cihaz tanımlayıcısı olduğu gibi gönderilmez: SHA-256 özetinin ilk 16 baytı.
                string ozet = "";
                string raw = SystemInfo.deviceUniqueIdentifier;
                if (!string.IsNullOrEmpty(raw) && raw != SystemInfo.unsupportedIdentifier)
                {
                    using var sha = System.Security.Cryptography.SHA256.Create();
                    var bayt = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes("miteria|" + raw));
                    var sb = new System.Text.StringBuilder(32);
                    for (int i = 0; i < 16; i++) sb.Append(bayt[i].ToString("x2"));
                    ozet = sb.ToString();
                }
                string dil = Application.systemLanguage == SystemLanguage.Turkish ? "tr"
                           : Application.systemLanguage == SystemLanguage.English ? "en"
                           : Application.systemLanguage.ToString().ToLowerInvariant();
                if (dil.Length > 8) dil = dil.Substring(0, 8);
                var ub = new System.UriBuilder(adres);
                string ek = "p=" + Uri.EscapeDataString(os) + "&v=" + Uri.EscapeDataString(Application.version ?? "")
                          + "&c=" + ozet + "&d=" + Uri.EscapeDataString(dil) + EdinmeKanali.Sorgu();
                ub.Query = string.IsNullOrEmpty(ub.Query) || ub.Query == "?" ? ek
                          : ub.Query.TrimStart('?') + "&" + ek;
                return ub.Uri;
            }
            catch (System.Exception) { return adres; }
        }

        void Ac(Miteria.Ortak.Mesaj ilk, bool yeniden = false)
        {
            if (!yeniden) YenidenBaglanmayiBirak();
            _gonderilenBelirtec = ilk is GirisMesaji g ? g.Belirtec ?? "" : "";
            if (!System.Uri.TryCreate(SunucuAdresi, System.UriKind.Absolute, out var adres) || (adres.Scheme != "ws" && adres.Scheme != "wss"))
            { Hata = "Sunucu adresi ws:// ya da wss:// ile başlamalı."; return; }

            PlayerPrefs.SetString("zg.pilot", PilotAdi);
            PlayerPrefs.SetInt("zg.taraf", SeciliTaraf);
            PlayerPrefs.Save();

            // Önceki oturum bağlantısını kapat
            Temizle();
            Ag = new AgBaglantisi();
            Ag.Baglan(IstemciBilgisiEkle(adres));
            Ag.Gonder(ilk);
            Ekran = Ekran.Baglaniyor;
        }

        public void GirisEkraninaDon()
        {
            YenidenBaglanmayiBirak();
            Hata = null;           // kullanıcı bilerek döndü; eski hata gösterilmesin
            Temizle();
            Ekran = Ekran.Giris;
        }

        void Temizle()
        {
            if (Ag != null) { Ag.Dispose(); Ag = null; }
            NesneleriTemizle();
            Benim = null;
            Bilgi = null;
            Hangar = null;
            Muhimmat = null;
            MuhimmatDestekli = false;
            _bekleyenHareketler.Clear();
            _sunucuHareketiVar = false;
            _yonKipi = false;
            _surukleme = false;
            _oyunSaatiVar = false;
            HangarAcik = false;
            KlanAcik = GorevAcik = SiralamaAcik = ArkadasAcik = SikayetAcik = false;
            EngelDestekli = false;
            Engellenenler.Clear();
            _sosyalSonucBekleniyor = false;
            _icerikParcalari.Clear();
            Icerik.Uygula(null);

            ZamanliEtkinlikler = null;
            Grup = null;
            Klan = null;
            BekleyenDavet = null;
            Siralama = null;
            Arkadaslar = null;
            SosyalDurum = null;
            Sohbetler.Clear();
            _saatVar = false;
            PingMs = -1;
            DogusMs = 0;
            KilitHedef = 0;
            Saldiriyor = false;
            KazilanKaya = 0;
            KazmaBaslangicMs = KazmaBitisMs = 0;
            _kazmayaGidilen = 0;
            System.Array.Clear(YetenekHazirMs, 0, YetenekHazirMs.Length);
        }

        void NesneleriTemizle()
        {
            foreach (var g in Gemiler.Values) if (g != null) Destroy(g.gameObject);
            Gemiler.Clear();
            Benim = null;
        }

        void OnDestroy()
        {
            if (Ag != null) Ag.Dispose();
        }

        // ---------- akış ----------
        void Update()
        {
            // Oyun dışındaki ekranlarda Esc ayarları açar/kapatır
            if (Ekran != Ekran.Oyunda && Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame && !Arayuz.YaziYaziliyor && !Tuslar.Yakalaniyor)
            {
                if (Application.isMobilePlatform)
                {
                    if (AyarlarAcik) AyarlarAcik = false;     // önce ayarlar kapanır
                    else Application.Quit();                  // mobilde geri tuşu uygulamadan çıkar (standart)
                }
                else AyarlarAcik = !AyarlarAcik;
            }

            // Ağ
            if (Ag != null)
            {
                int sinir = 3000;                             // tek karede işlenecek en çok mesaj
                while (sinir-- > 0 && Ag != null && Ag.Gelenler.TryDequeue(out var m)) Isle(m);

                if (Ag != null && Ag.Durum == BaglantiDurumu.Koptu)
                {
                    // Oyundayken ya da yeniden bağlanırken koparsa yeniden bağlanmayı dene; olmazsa kopuk ekranına geç
                    if (Ekran == Ekran.Oyunda || Ekran == Ekran.Baglaniyor)
                    {
                        string neden = Ag.Hata ?? "Bağlantı kesildi.";
                        bool oyundaydi = Ekran == Ekran.Oyunda;
                        if ((!oyundaydi && !YenidenBaglaniyor) || !YenidenBaglanmayiPlanla())
                        {
                            Hata = YenidenBaglaniyor ? "Sunucuya yeniden bağlanılamadı. İnternet bağlantını denetleyip tekrar gir."
                                                     : (oyundaydi ? "Bağlantı koptu. " + neden : "Sunucuya bağlanılamadı. " + neden);
                            YenidenBaglanmayiBirak();
                            Ag.Dispose(); Ag = null; Ekran = Ekran.Koptu;
                        }
                    }
                }
            }
            // Yeniden bağlanma zamanı geldi
            if (YenidenBaglaniyor && Ag == null && Ekran == Ekran.Baglaniyor && Time.unscaledTime >= _yenidenZamani)
                YenidenBaglan();

            SaatiIlerlet();
            MuzikSec();

            // Kazma sesi oyunda ve kaya kazılırken döngüde; diğer tüm durumlar döngüyü durdurur
            Ses.O.Dongu("kazma", Ekran == Ekran.Oyunda && KazilanKaya != 0, 0.30f);

            if (Ekran != Ekran.Oyunda) return;

            if (Time.unscaledTime - _sonPing > 2f)
            {
                _sonPing = Time.unscaledTime;
                Ag.Gonder(new PingMesaji { IstemciMs = (uint)Ag.YerelMs });
            }

            if (SessizlikDenetle()) return;

            // Varlıklar
            long simdi = SunucuMs;
            float dt = Time.deltaTime;
            TahminiDenetle();
            foreach (var g in Gemiler.Values) g.Guncelle(simdi, dt);
            if (Benim != null) Takip.Hedef = Benim.transform;
            _hedefHalkasi.Goster(Bul(KilitHedef), Saldiriyor, BenimTaraf);

            KazmaGuncelle();

            if (!Olu)
            {
                if (!PencereAcik) FareGirdisi();   // menü açıkken fare girdisi oyuna gitmez
                KlavyeGirdisi();
            }
            else KlavyeGirdisi();

            OtomatikPilot();
        }

        // ---------- ekran görüntüsü denemeleri için örnek durumlar ----------
        Miteria.Ortak.GalaksiDurumuMesaji _asilGalaksi;
        Miteria.Ortak.UlcaDurumuMesaji _asilUlca;
        Miteria.Ortak.SiraDurumuMesaji _asilSira;
        bool _denemeGrup, _denemeYarik, _denemeOlum, _denemeGalaksi;

        public string DenemeDurum { get; private set; }
        public void DenemeDurumu(string ad)
        {
            if (_denemeGrup) { Grup = null; BekleyenDavet = null; _denemeGrup = false; }
            if (_denemeYarik) { Yarik = null; _denemeYarik = false; }
            if (_denemeOlum) { DogusMs = 0; _denemeOlum = false; }
            if (_denemeGalaksi) { Galaksi = _asilGalaksi; Ulca = _asilUlca; Sira = _asilSira; _denemeGalaksi = false; }
            DenemeDurum = ad;
            long simdi = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (ad == "grup")
            {
                var g = new GrupDurumuMesaji();
                string[] adlar = { PilotAdi ?? "Pilot", "Avcı Pilot Bir", "KızılelmaYolcusu", "Demir Bilek 77", "Ayışığı Süvarisi", "BengüTaşBekçisi" };
                for (int i = 0; i < adlar.Length; i++)
                    g.Uyeler.Add(new GrupUyesi { Ad = adlar[i], GemiId = i == 0 ? BenimId : 0,
                        HaritaNo = i < 3 && Harita != null ? Harita.No : 26 + i % 4, Seviye = (byte)(18 + i * 2),
                        GovdeYuzde = (byte)(100 - i * 14), KalkanYuzde = (byte)(90 - i * 17), Lider = i == 1 });
                Grup = g;
                BekleyenDavet = new DavetMesaji { DavetTuru = DavetTuru.Klan, Gonderen = "KızılelmaYolcusu", Ek = "BOZ" };
                _denemeGrup = true;
            }
            else if (ad == "yarik")
            {
                Yarik = new YarikDurumuMesaji { Kademe = 3, Dalga = 6, ToplamDalga = 8, Can = 2, Kalan = 14,
                    Sonuc = YarikSonucu.Suruyor, SonrakiDalgaMs = 0 };
                _denemeYarik = true;
            }
            else if (ad == "olum") { DogusMs = SunucuMs + 600000; _denemeOlum = true; }
            else if (ad == "sira" || ad == "galaksi")        // dolu galaksi ve sıra bildirimi
            {
                _asilGalaksi = Galaksi; _asilUlca = Ulca; _asilSira = Sira;
                _denemeGalaksi = true;
                Galaksi = new GalaksiDurumuMesaji { KutTaraf = BenimTaraf, KutBitisUnixMs = simdi + 27 * 60 * 1000,
                    KutYuzde = 10, OtagTaraf = (byte)(BenimTaraf % 4 + 1), OtagIlerleme = 64, OtagCekismeli = false,
                    OtagAcilisUnixMs = 0 };
                if (_asilGalaksi != null) Galaksi.Sektorler.AddRange(_asilGalaksi.Sektorler);
                Ulca = new UlcaDurumuMesaji { Olay = UlcaOlayi.Durum, Kredi = 12480000, Zegronit = 1840,
                    Kuvarsit = 960, Plazmit = 420 };
                Sira = new SiraDurumuMesaji { HaritaNo = 29, Sira = 3, Toplam = 12 };
                if (ad == "sira" && BildirimGeldi != null)
                {
                    var h = HaritaTanimi.Bul(29);
                    BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Uyari, Metin = h.Ad + " dolu (" + 80 + " pilot). Sıradasın: 3. Geçidin yanında bekle; yer açılınca kendiliğinden geçersin." });
                    BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Uyari, Metin = "Sıran geldi: " + h.Ad + " geçidinden " + Icerik.Simdi.Galaksi.SiraHakSaniye + " saniye içinde geç." });
                }
            }
        }
        public bool DenemePilotHedefi()
        {
            GemiGorunumu en = null;
            foreach (var g in Gemiler.Values)
                if (g != null && !g.Ben && g.Tur == NesneTuru.Oyuncu && (en == null || (Benim != null && (g.transform.position - Benim.transform.position).sqrMagnitude < (en.transform.position - Benim.transform.position).sqrMagnitude))) en = g;
            if (en != null) HedefSec(en.Id);
            Debug.Log("[Miteria] deneme pilot hedefi: " + (en == null ? "görüşte pilot yok (örnek pilotla gösterilir)" : en.Ad));
            return en != null;
        }
        public void DenemeHedefSec()        // hedef + örnek bildirimler/rota: ekran görüntüsü denemeleri için
        {
            GemiGorunumu en = null;
            foreach (var g in Gemiler.Values)
                if (g != null && !g.Ben && !g.Mayin)
                {
                    int oncelik = g.Tur == NesneTuru.Oyuncu ? 3 : g.Kaya || g.Kutu ? 1 : 2;
                    int mevcut = en == null ? 0 : (en.Tur == NesneTuru.Oyuncu ? 3 : en.Kaya || en.Kutu ? 1 : 2);
                    // eşit öncelikte en yakını seç
                    if (oncelik > mevcut || (oncelik == mevcut && Benim != null && (g.transform.position - Benim.transform.position).sqrMagnitude < (en.transform.position - Benim.transform.position).sqrMagnitude))
                        en = g;
                }
            if (en != null) HedefSec(en.Id);
            Debug.Log("[Miteria] deneme hedefi: " + (en == null ? "yok" : en.Tur.ToString()));
            RotaHedef = 7;
            if (BildirimGeldi != null)
            {
                BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Uyari, Metin = "Yıldırım bitti; yedek ışınla ateş ediyorsun. Mağazadan mühimmat al." });
                BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Sistem, Metin = "Rotanın sonuna geldin: Ötüken Kalesi" });
                BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Uyari, Metin = "Roket için saldırılabilir bir hedefe kilitlen." });
            }
        }

        void Isle(Mesaj m)
        {
            switch (m)
            {
                case GirisYanitiMesaji yanit:
                    if (yanit.Hata != GirisHatasi.Yok)
                    {
                        if (YenidenBaglaniyor)
                        {
                            // Geçici hatada bir sonraki denemede dönebilir
                            bool gecici = yanit.Hata == GirisHatasi.SunucuDolu || yanit.Hata == GirisHatasi.SunucuHatasi || yanit.Hata == GirisHatasi.CokDeneme;
                            if (gecici && YenidenBaglanmayiPlanla()) return;
                            if (yanit.Hata == GirisHatasi.BelirtecGecersiz) BelirteciUnut();
                            Hata = gecici ? "Sunucuya yeniden bağlanılamadı. İnternet bağlantını denetleyip tekrar gir." : GirisHatasiMetni(yanit.Hata);
                            GuncellemeAdresi = yanit.Hata == GirisHatasi.SurumUyumsuz ? MagazaAdresi() : null;
                            YenidenBaglanmayiBirak();
                            Ekran = Ekran.Koptu;
                            if (Ag != null) { Ag.Dispose(); Ag = null; }
                            return;
                        }
                        if (Ekran == Ekran.Oyunda) _yenidenYok = true;        // oyundaki ret: yeniden bağlanma yok
                        if (_sosyalKayitGitti && !string.IsNullOrEmpty(SosyalBekleyen) && Ekran == Ekran.Baglaniyor)
                        {
                            _sosyalKayitGitti = false; SosyalKayitHata = GirisHatasiMetni(yanit.Hata);
                            Ekran = Ekran.Giris;
                            if (Ag != null) { Ag.Dispose(); Ag = null; }
                            return;
                        }
                        Hata = GirisHatasiMetni(yanit.Hata);
                        GuncellemeAdresi = yanit.Hata == GirisHatasi.SurumUyumsuz ? MagazaAdresi() : null;
                        if (yanit.Hata == GirisHatasi.BelirtecGecersiz) BelirteciUnut();
                        Ekran = Ekran.Koptu;
                        if (Ag != null) { Ag.Dispose(); Ag = null; }
                        return;
                    }
                    PilotAdi = yanit.Ad;
                    SosyalBekleyen = null;
                    SosyalKayitHata = null; _sosyalKayitGitti = false;
                    Hata = null;
                    _yenidenBaglandi = YenidenBaglaniyor;
                    YenidenBaglanmayiBirak();
                    _oturumBelirteci = !string.IsNullOrEmpty(yanit.Belirtec) ? yanit.Belirtec : _gonderilenBelirtec;
                    _oturumAd = yanit.Ad;
                    Ag.Gonder(new HesapIslemiMesaji { Islem = HesapIslemTuru.DurumIste });
                    Ag.Gonder(new HesapIslemiMesaji { Islem = HesapIslemTuru.ModDurumuIste });
                    Ag.Gonder(new HesapIslemiMesaji { Islem = HesapIslemTuru.KaziSonuIste });
                    Galaksi = null; Ulca = null; Sira = null;                                              // eski sunucu göndermezse eski durum kalmasın
                    _yavasBilgiVar = false; _yavasBitisMs = 0; _yavasYuzde = 0;
                    KlanBilgisiGeldi = false;
                    Klan = null;
                    Arkadaslar = null;
                    Siralama = null;
                    Ag.Gonder(new HesapIslemiMesaji { Islem = HesapIslemTuru.HangarIste });
                    Ag.Gonder(new HesapIslemiMesaji { Islem = HesapIslemTuru.OzellikIste });
                    Ag.Gonder(new HesapIslemiMesaji { Islem = HesapIslemTuru.AyarlarIste });
                    GuncellemeAdresi = null;
                    if (!string.IsNullOrEmpty(yanit.Belirtec) && BeniHatirla)
                    {
                        KayitliBelirtec = yanit.Belirtec;
                        KayitliAd = yanit.Ad;
                        PlayerPrefs.SetString("zg.belirtec", yanit.Belirtec);
                        PlayerPrefs.SetString("zg.belirtec_ad", yanit.Ad);
                        PlayerPrefs.Save();
                    }
                    Parola = ParolaTekrar = "";
                    BenimId = yanit.BenimId;
                    BenimTaraf = yanit.Taraf;
                    _saatFarki = yanit.SunucuMs - Ag.YerelMs;
                    _saatVar = true;
                    break;

                case HaritaYukleMesaji h:
                    NesneleriTemizle();
                    DogusMs = 0;
                    KilitHedef = 0;
                    Saldiriyor = false;
                    var yeniHarita = HaritaTanimi.Bul(h.HaritaNo);
                    // Yarık haritası dışında yarık durumu tutulmaz
                    if (yeniHarita == null || !yeniHarita.Yarik) Yarik = null;
                    if (yeniHarita != null)
                    {
                        if (Harita == null || yeniHarita.No != Harita.No || _sektor == null)
                        {
                            if (_sektor != null) Destroy(_sektor.gameObject);
                            Harita = yeniHarita;
                            _sektor = Arkaplan.Kur(_dunyaKoku, Harita);
                        }
                    }
                    Ekran = Ekran.Oyunda;
                    if (_yenidenBaglandi)
                    {
                        _yenidenBaglandi = false;
                        if (BildirimGeldi != null) BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Sistem, Metin = "Yeniden bağlandın. İyi uçuşlar, pilot." });
                    }
                    KristalSatis.BekleyenleriGonder();
                    _sonPing = -10f;                           // bağlanır bağlanmaz ping ölç
                    _sessizSure = 0;
                    if (Komut.Var("-sessizdene") && _sessizDeneZamani < 0 && !_sessizDenendi)
                    {
                        _sessizDenendi = true;      // en fazla bir kez
                        if (!float.TryParse(Komut.Deger("-sessizdene", "5"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float sn)) sn = 5;
                        _sessizDeneZamani = Time.unscaledTime + sn;
                    }
                    HaritaDegisti?.Invoke(Harita);
                    if (Komut.Var("-hangar") && !_hangarKomutuIslendi)
                    {
                        _hangarKomutuIslendi = true;
                        HangarAcik = true;
                        HangarIste();
                    }
                    if ((Komut.Var("-komut") || Komut.Var("-yarikac") || Komut.Var("-rotauc") || Komut.Var("-islem") || Komut.Var("-otodonat")) && !_komutlarGonderildi)
                    { _komutlarGonderildi = true; StartCoroutine(KomutlariGonder()); }
                    if (Komut.Var("-ekran") && !_hangarKomutuIslendi)
                    {
                        _hangarKomutuIslendi = true;
                        Arayuz.EkranAc(Komut.Deger("-ekran", "").Replace(':', '-'));    // "-ekran canavar:3"
                    }
                    if (Komut.Var("-pencere") && !_hangarKomutuIslendi)     // -pencere: (gorev|basarim|sefer|siralama|klan|ayarlar|magaza|arkadas|harita)
                    {
                        _hangarKomutuIslendi = true;
                        string pencere = Komut.Deger("-pencere", "");
                        GorevAcik = pencere == "gorev" || pencere == "basarim" || pencere == "sefer"; SiralamaAcik = pencere == "siralama"; KlanAcik = pencere == "klan";
                        AyarlarAcik = pencere.StartsWith("ayarlar");        // "ayarlar" ya da "ayarlar:N" sekme no ile açar
                        MagazaAcik = pencere.StartsWith("magaza");    // "magaza" ya da "magaza:N" sekme no ile açar
                        if (MagazaAcik) HangarIste();                 // fiyatlar canlı veriyle gözüksün
                        ArkadasAcik = pencere == "arkadas";
                        HaritaAcik = pencere == "harita";
                    }
                    break;

                case NesneDogduMesaji n:
                    if (Gemiler.TryGetValue(n.Id, out var mevcut))
                    {
                        mevcut.Guncelle(n);
                        break;
                    }
                    bool benimsin = n.Id == BenimId;
                    var gorunum = GemiGorunumu.Olustur(n, benimsin, _dunyaKoku);
                    Gemiler.Add(n.Id, gorunum);
                    gorunum.Guncelle(SunucuMs, 0);
                    if (benimsin)
                    {
                        Benim = gorunum;
                        Takip.Hedef = gorunum.transform;
                        Takip.Atla();
                    }
                    break;

                case NesneSilindiMesaji s:
                    if (Gemiler.TryGetValue(s.Id, out var giden))
                    {
                        Destroy(giden.gameObject);
                        Gemiler.Remove(s.Id);
                    }
                    if (s.Id == KilitHedef) { KilitHedef = 0; Saldiriyor = false; }
                    break;

                case OlduMesaji o:
                    if (Gemiler.TryGetValue(o.Id, out var gidenGemi))
                    {
                        float olcek = gidenGemi.Npc ? Mathf.Max(0.8f, gidenGemi.Boy) : 1.2f;
                        if (gidenGemi.Npc || gidenGemi.Tur == NesneTuru.Oyuncu)
                            Efektler.O.GemiPatlamasi(gidenGemi.transform.position, olcek, gidenGemi.Npc ? Renkler.Karanlik : gidenGemi.Renk, !gidenGemi.Npc);
                        else Efektler.O.Patlama(gidenGemi.transform.position, olcek, gidenGemi.Renk);
                        if (gidenGemi.Npc) OdulNoktasiKoy(gidenGemi.transform.position);
                        if (gidenGemi.Ben) Ses.O.Cal("olum", 0.9f);
                        else Ses.O.Cal(olcek > 1.3f ? "patlama" : "patlama_kucuk", Mathf.Clamp(0.4f + olcek * 0.25f, 0.4f, 1f), 1f / Mathf.Sqrt(olcek), gidenGemi.transform.position);
                        Destroy(gidenGemi.gameObject);
                        Gemiler.Remove(o.Id);
                        if (o.Id == BenimId) Benim = null;
                    }
                    if (o.Id == KilitHedef) { KilitHedef = 0; Saldiriyor = false; }
                    break;

                case NesneHareketMesaji r:
                    if (Gemiler.TryGetValue(r.Id, out var rGemi))
                    {
                        if (r.Id == BenimId)
                        {
                            _sunucuHareketi = r.Hareket;
                            _sunucuHareketiVar = true;
                            // Temel hızın 1,5 katını aşmayan sunucu hızı tahmin için saklanır
                            if (r.Hareket.Hiz > 0 && (BenimHiz <= 0 || r.Hareket.Hiz <= BenimHiz * 3 / 2))
                                _sonSunucuHizi = r.Hareket.Hiz;
                            // Bekleyen kendi hareketlerimizden biri onaylandıysa ona kadar olanlar düşer;
                            // ardından hâlâ bekleyen varsa kendi tahminimiz korunur.
                            int onaylananSira = -1;
                            for (int k = _bekleyenHareketler.Count - 1; k >= 0; k--)
                                if (_bekleyenHareketler[k].X == r.Hareket.HedefX && _bekleyenHareketler[k].Y == r.Hareket.HedefY) { onaylananSira = k; break; }
                            if (onaylananSira >= 0)
                            {
                                _bekleyenHareketler.RemoveRange(0, onaylananSira + 1);
                                if (_bekleyenHareketler.Count > 0) break;
                            }
                            else _bekleyenHareketler.Clear();
                        }
                        rGemi.Hareket = r.Hareket;
                    }
                    break;

                case DurumTopluMesaji dizi:
                    foreach (var kayit in dizi.Kayitlar)
                        if (Gemiler.TryGetValue(kayit.Id, out var digerGemi))
                        {
                            digerGemi.Govde = kayit.Govde;
                            digerGemi.Kalkan = kayit.Kalkan;
                        }
                    break;

                case AtisMesaji at:
                    AtisGoster(at);
                    break;

                case OyuncuBilgisiMesaji oyuncu:
                    Bilgi = oyuncu;
                    break;

                case KilitDurumuMesaji kilit:
                    KilitHedef = kilit.HedefId;
                    Saldiriyor = kilit.Saldiriyor;
                    break;

                case YetenekDurumuMesaji yetenek:
                    YetenekHazirMs[(int)yetenek.No] = yetenek.HazirMs;
                    break;

                case BildirimMesaji bildirim:
                    BildirimGeldi?.Invoke(bildirim);
                    break;

                case YenidenDogusMesaji dogus:
                    DogusMs = dogus.DogusMs;
                    KilitHedef = 0;
                    Saldiriyor = false;
                    break;

                case EfektMesaji ef:
                    EfektGoster(ef);
                    break;

                case HangarDurumuMesaji hangar:
                    Hangar = JsonUtility.FromJson<Hangar>(hangar.Json);
                    AktifGemi = hangar.AktifGemi;
                    if (Hangar != null)
                    {
                        if (Hangar.Muhimmatlar == null) Hangar.Muhimmatlar = new System.Collections.Generic.List<MuhimmatStogu>();
                        BenimHiz = GemiDegerleri.Hesapla(Hangar, AktifGemi, 0).Hiz;
                    }
                    HangarDegisti?.Invoke();
                    break;

                case MuhimmatDurumuMesaji mm:
                    MuhimmatDestekli = true;
                    Muhimmat = mm;
                    // Otomatik roket ayarı sunucudakiyle uyuşmuyorsa yerel ayar sunucuya gönderilir
                    if (mm.OtoRoket != Ayarlar.Oto && Hangar != null && Hangar.Uye(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) && Time.unscaledTime - _sonOtoEsitleme > 2)
                    {
                        _sonOtoEsitleme = Time.unscaledTime;
                        MuhimmatGonder(MuhimmatIslemTuru.OtoRoket, (ushort)(Ayarlar.Oto ? 1 : 0));
                    }
                    if (Hangar != null)     // hangardaki sayılar sunucunun mühimmat durumuna uydurulur
                    {
                        if (Hangar.Muhimmatlar == null) Hangar.Muhimmatlar = new System.Collections.Generic.List<MuhimmatStogu>();
                        foreach (var h in Hangar.Muhimmatlar) h.Adet = mm.Adet(h.No);
                        foreach (var s in mm.Stok) if (Cephane.Adet(Hangar, s.No) != s.Adet) Cephane.Ayarla(Hangar, s.No, s.Adet);
                        Hangar.SeciliLazer = mm.SeciliLazer;
                        Hangar.SeciliRoket = mm.SeciliRoket;
                        Hangar.SeciliMayin = mm.SeciliMayin;
                    }
                    MuhimmatDegisti?.Invoke();
                    break;

                case GalaksiDurumuMesaji gal:
                    Galaksi = gal;
                    break;
                case UlcaDurumuMesaji ul:
                    long onceki = Ulca != null ? Ulca.Kredi : 0;
                    Ulca = ul;
                    if (ul.Olay == UlcaOlayi.Kesinlesti || ul.Olay == UlcaOlayi.Kaybedildi || ul.Olay == UlcaOlayi.Kapildi) { if (ul.Olay == UlcaOlayi.Kesinlesti) Ses.O.Cal("kredi"); UlcaOlayiOldu?.Invoke(ul.Olay, ul.Olay == UlcaOlayi.Kesinlesti ? onceki : ul.Kredi); }
                    break;
                case SiraDurumuMesaji si:
                    Sira = si.Sira > 0 ? si : null;
                    break;
                case SunucuKapaniyorMesaji kapan:
                    _sunucuKapaniyor = true;                 // bağlantı koparsa neden belli olsun
                    _kapanisBekleMs = Mathf.Clamp(kapan.YenidenDeneMs, 1000, 20000);
                    break;
                case IslemSonucuMesaji sonuc:
                    if (_sosyalSonucBekleniyor) { _sosyalSonucBekleniyor = false; SohbetGeldiYerel(sonuc.Metin); }
                    IslemSonuclandi?.Invoke(sonuc);
                    break;

                case MadenKazmaMesaji maden:
                    KazilanKaya = maden.KayaId;
                    KazmaBaslangicMs = maden.BaslangicMs;
                    KazmaBitisMs = maden.BitisMs;
                    break;

                case SohbetMesaji s:
                    Sohbetler.Add(s);
                    if (Sohbetler.Count > 200) Sohbetler.RemoveRange(0, Sohbetler.Count - 200);
                    SohbetGeldi?.Invoke(s);
                    break;

                case GrupDurumuMesaji grup:
                    Grup = grup.Uyeler.Count > 0 ? grup : null;
                    break;

                case DavetMesaji davet:
                    BekleyenDavet = davet;
                    DavetZamani = Time.unscaledTime;
                    if (Komut.Var("-davetkabul")) Invoke(nameof(DavetiOtomatikKabul), 4f);
                    break;

                case ArkadasDurumuMesaji ark: Arkadaslar = ark; break;

                case EngelDurumuMesaji eng:
                    EngelDestekli = true;
                    Engellenenler.Clear(); Engellenenler.AddRange(eng.Adlar);
                    EngelDegisti?.Invoke();
                    break;
                case KlanDurumuMesaji klan:
                    Klan = string.IsNullOrEmpty(klan.Etiket) ? null : klan;
                    KlanBilgisiGeldi = true;
                    break;

                case SiralamaMesaji sir:
                    Siralama = sir; break;
                case SosyalYanitMesaji so:
                    if (so.Durum == SosyalYanitDurumu.YeniPilotGerekli && Ekran != Ekran.Oyunda)
                    { SosyalBekleyen = so.BekleyenKimlik; SosyalBekleyenSaglayici = so.Saglayici; SosyalOnerilenAd = so.OnerilenAd; SosyalKayitHata = null; Hata = null; _sosyalKayitGitti = false; if (Ag != null) { Ag.Dispose(); Ag = null; } Ekran = Ekran.Giris; }
                    else if (so.Durum == SosyalYanitDurumu.Hata && Ekran != Ekran.Oyunda) { if (_sosyalKayitGitti) SosyalBekleyen = null; _sosyalKayitGitti = false; Hata = so.Metin; if (Ag != null) { Ag.Dispose(); Ag = null; } Ekran = Ekran.Giris; }
                    break;
                case SosyalDurumuMesaji so: SosyalDurum = so; HesapDegisti?.Invoke(); break;
                case HesapDurumuMesaji hd: HesapDurumu = hd; HesapDegisti?.Invoke(); break;
                case MakbuzYanitiMesaji mk: KristalSatis.Yanit(mk); break;
                case SiparisYanitiMesaji si:
                    SonSiparis = si;
                    if (si.Basarili && !string.IsNullOrEmpty(si.Adres) && si.Adres.StartsWith("https://"))
                        Application.OpenURL(si.Adres);                   // yalnız https adresleri açılır
                    SiparisGeldi?.Invoke(si);
                    break;

                case YarikDurumuMesaji y: Yarik = y; break;

                case IcerikMesaji ic:
                    if (ic.Parca == 0) _icerikParcalari.Clear();
                    _icerikParcalari.Add(ic);
                    if (ic.Parca + 1 < ic.ToplamParca) break;
                    var sozluk = new Dictionary<string, double>();
                    foreach (var p in _icerikParcalari)
                        if (p.Surum == ic.Surum)
                            for (int i = 0; i < p.Anahtarlar.Count; i++) sozluk[p.Anahtarlar[i]] = p.Degerler[i];
                    _icerikParcalari.Clear();
                    Icerik.Uygula(Icerik.Kur(sozluk, ic.Surum));
                    break;
                case EtkinlikListesiMesaji ez:
                    if (BildirimGeldi != null && ez.Etkinlikler != null)
                        foreach (var e in ez.Etkinlikler)
                        {
                            if (!e.Aktif) continue;
                            bool yeni = true;
                            if (ZamanliEtkinlikler != null)
                                foreach (var eski in ZamanliEtkinlikler.Etkinlikler)
                                    if (eski.Aktif && eski.Ad == e.Ad && eski.BaslangicUnixMs == e.BaslangicUnixMs) yeni = false;
                            if (yeni && ZamanliEtkinlikler != null)      // ilk liste yayını bildirim üretmesin
                                BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Etkinlik, Metin = Metin.Buyuk(e.Ad) + " BAŞLADI!" });
                        }
                    ZamanliEtkinlikler = ez;
                    break;
                case EtkinlikDurumuMesaji et:
                    if (et.Aktif && (Etkinlik == null || !Etkinlik.Aktif))
                        if (BildirimGeldi != null) BildirimGeldi(new BildirimMesaji { BildirimTuru = BildirimTuru.Etkinlik, Metin = Metin.Buyuk(et.Ad) + " BAŞLADI!" });
                    Etkinlik = et; break;
                case PongMesaji pong:
                    long simdi = Ag.YerelMs;
                    PingMs = (int)(simdi - pong.IstemciMs);
                    double fark = pong.SunucuMs - (pong.IstemciMs + simdi) / 2.0;     // yol gecikmesinin yarısı kestirim
                    // İlk ölçümde ya da büyük sıçramada yeni taban alınır; küçük farklar yumuşatılır
                    if (!_saatVar || Math.Abs(fark - _saatFarki) > 250) _saatFarki = fark;
                    else _saatFarki += (fark - _saatFarki) * 0.2;
                    _saatVar = true;
                    break;
            }
        }

        void MuzikSec()
        {
            string parca = "muzik_giris";
            if (Ekran == Ekran.Oyunda && Harita != null)
            {
                // Yarık haritası ya da etkinlikteki akın haritası savaş müziği çalar
                bool kritikSavas = Etkinlik != null && Etkinlik.Aktif && System.Array.IndexOf(Akin.Haritalar, Harita.No) >= 0;
                if (Harita.Yarik || kritikSavas) parca = "muzik_savas";
                else switch (Harita.Palet)
                {
                    case HaritaPaleti.Karanlik: parca = "muzik_karanlik"; break;
                    case HaritaPaleti.Orta: parca = "muzik_orta"; break;
                    case HaritaPaleti.Demirkapi: parca = "muzik_demirkapi"; break;
                    case HaritaPaleti.Aycinar: parca = "muzik_aycinar"; break;
                    case HaritaPaleti.Akin: case HaritaPaleti.Parkur: case HaritaPaleti.KanKalesi:
                    case HaritaPaleti.DemirTaht: parca = "muzik_savas"; break;
                    case HaritaPaleti.Bengutas: parca = "muzik_bengutas"; break;
                    default: parca = "muzik_gokboru"; break;
                }
            }
            Ses.O.Muzik(parca);
        }

        /// <summary>Kalite/görüntü değiştiğinde çağrılır.</summary>
        public void KaliteUygula()
        {
            int kalite = Ayarlar.Kalite;
            var urp = GraphicsSettings.defaultRenderPipeline as UniversalRenderPipelineAsset;
            if (urp != null)
            {
                if (Application.isMobilePlatform)
                {
                    // MSAA küçük ekranda neredeyse görünmez ama pahalı: kapalı, ölçekle dengele
                    urp.msaaSampleCount = 1;
                    urp.renderScale = kalite == 1 ? 0.85f : kalite == 0 ? 0.7f : 1f;
                }
                else
                {
                    urp.msaaSampleCount = kalite == 1 ? 2 : kalite == 0 ? 1 : 4;
                    urp.renderScale = kalite == 0 ? 0.85f : 1f;
                }
            }
            var urpKam = Kamera.GetComponent<UniversalAdditionalCameraData>();
            if (urpKam != null)
            {
                urpKam.renderPostProcessing = kalite > 0;
                urpKam.antialiasing = kalite == 2
                    ? AntialiasingMode.SubpixelMorphologicalAntiAliasing
                    : AntialiasingMode.None;
            }
            if (Application.isMobilePlatform)
            {
                // Vsync yok: kare hızı ekranın yenileme hızına göre
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = MobilKareHizi;
                return;
            }
            QualitySettings.vSyncCount = Ayarlar.DikeyEsitleme ? 1 : 0;
            Application.targetFrameRate = Ayarlar.DikeyEsitleme ? -1 : (Ayarlar.KareSiniri > 0 ? Ayarlar.KareSiniri : -1);
        }

        void AtisGoster(AtisMesaji at)
        {
            SonAtis = at;
            GemiGorunumu saldiran = Bul(at.Saldiran), hedef = Bul(at.Hedef);
            int bayrakGorsel = AtisBayragi.Gorsel(at.Bayrak);
            Color atisRenk = saldiran == null ? Renkler.Karanlik : (saldiran.Npc ? Renkler.Karanlik : saldiran.LazerRenk);
            switch (at.AtisTuru)
            {
                case AtisTuru.Lazer:
                    if (saldiran != null && hedef != null)
                    {
                        var lazerMm = saldiran.Npc ? null : MuhimmatTanimi.Gorselden(MuhimmatTuru.Lazer, bayrakGorsel);
                        bool emp = !saldiran.Npc && bayrakGorsel == 0;
                        float kalinlik = 1f, sesCarpani = 1f, kisaltma = 1f, isikGuc = 0f;
                        int yogunluk = 7;
                        if (lazerMm != null && lazerMm.Renk != 0) atisRenk = GemiGorunumu.RgbRenk(lazerMm.Renk);
                        if (emp) { atisRenk = Color.Lerp(atisRenk, new Color(0.55f, 0.60f, 0.68f), 0.7f) * 0.6f; kalinlik = 0.55f; sesCarpani = 1.5f; kisaltma = 0.55f; yogunluk = 3; }
                        else if (lazerMm != null) switch (lazerMm.No)
                        {
                            case 2: kalinlik = 0.75f; sesCarpani = 1.28f; yogunluk = 9; break;                          // Saçma
                            case 3: kalinlik = 1.45f; sesCarpani = 0.84f; yogunluk = 12; isikGuc = 3f; break;           // Cıvata
                            case 4: kalinlik = 1.05f; sesCarpani = 1.12f; yogunluk = 16; break;                          // Kara-2
                            case 5: kalinlik = 1.9f; sesCarpani = 0.7f; kisaltma = 1.35f; yogunluk = 18; isikGuc = 6f; break; // Yıldırım
                            case 6: kalinlik = 1.2f; sesCarpani = 1.42f; yogunluk = 8; isikGuc = 2f; break;              // Robot-12
                        }
                        Vector3 u = hedef.transform.position + UnityEngine.Random.insideUnitSphere * 0.35f * hedef.Boy;
                        float k = (saldiran.Npc ? 0.09f + 0.03f * saldiran.Boy : 0.11f + 0.01f * Mathf.Min((int)saldiran.Sinif, 6)) * kalinlik;
                        bool kalkanli = hedef.Kalkan > 0;
                        Vector3 geri = (saldiran.transform.position - hedef.transform.position).normalized;
                        var atan = saldiran; var vurulan = hedef; var mtYerel = lazerMm; var r2 = atisRenk;
                        float isikGuc_ = isikGuc; int kv_ = yogunluk; bool arkaAci_ = (at.Bayrak & AtisBayragi.ArkaAci) != 0;
                        Action<Vector3> isabet = p =>
                        {
                            if (kalkanli && vurulan != null) Efektler.O.KalkanVurusu(vurulan.transform.position, vurulan.Boy, geri,
                                vurulan.Npc ? new Color(1f, 0.35f, 0.55f) : new Color(0.4f, 0.82f, 1f), vurulan.Ben ? 1.2f : 0.9f);
                            if (arkaAci_)
                            { Efektler.O.KritikVurgu(p, geri, vurulan != null ? vurulan.Boy : 1f);
                              if (atan != null && atan.Ben) Ses.O.Cal("isabet", 0.5f, 1.6f, p); }
                            Efektler.O.Kivilcimlar(p, geri, r2, kv_, 7, 1f);
                            Efektler.O.LekeAt(p, r2 * 1.8f, 0.6f, 1.7f + isikGuc_ * 0.25f);
                            if (isikGuc_ > 0) Efektler.O.IsikPatlat(p, r2, isikGuc_, 6f + isikGuc_, 0.18f);
                            Ses.O.Cal(kalkanli ? "kalkan_isabet" : "isabet", 0.22f, 1f, p);
                            if (mtYerel != null) switch (mtYerel.No)
                            {
                                case 2: if (kalkanli) Efektler.O.Dalga(p, 1.6f, r2 * 2f, 0.22f, 0.05f); break;
                                case 3: Efektler.O.Kivilcimlar(p, Vector3.up, new Color(1f, 0.5f, 0.15f), 10, 3f, 0.7f); break;
                                case 4: if (vurulan != null && vurulan.Npc) Efektler.O.LekeAt(p, r2 * 2.4f, 0.8f, 2.6f, 0.2f); break;
                                case 5: Efektler.O.Dalga(p, 2.2f, r2 * 2.5f, 0.25f, 0.07f); break;
                                case 6: // isabetten atana geri ince bir ışın
                                    if (atan != null && vurulan != null)
                                        Efektler.O.LazerAt(p, atan.transform.position, r2 * 0.7f, 0.05f, atan.transform, null, 0.02f);
                                    break;
                            }
                        };
                        int salvo = saldiran.Npc ? 1 : Mathf.Min(4, 1 + (Mathf.Min((int)saldiran.Sinif, 6) - 1) / 2 + (saldiran.Premium ? 1 : 0));
                        if (lazerMm != null && lazerMm.No == 4) salvo = Mathf.Max(2, salvo);
                        for (int i = 0; i < salvo; i++)
                        {
                            Vector3 k2 = i == 0 ? Vector3.zero : saldiran.transform.right * ((i % 2 == 1 ? 1f : -1f) * 0.3f * saldiran.Boy);
                            Vector3 u2 = i == 0 ? u : u + UnityEngine.Random.insideUnitSphere * 0.2f * hedef.Boy;
                            Efektler.O.LazerAt(saldiran.Namlu + k2, u2, atisRenk, k, hedef.transform, i == 0 ? isabet : null, i * 0.06f);
                        }
                        Ses.O.Cal(saldiran.Npc ? "lazer_karanlik" : "lazer", (saldiran.Ben ? 0.45f : 0.30f) * kisaltma,
                                      saldiran.Npc ? 1f / Mathf.Max(0.7f, Mathf.Sqrt(saldiran.Boy)) : sesCarpani, saldiran.transform.position);
                        if (lazerMm != null && lazerMm.No == 5 && saldiran.Ben) Ses.O.Cal("emp", 0.12f, 2.2f);
                        int eslSira = 0;
                        foreach (Vector3 e in saldiran.EslikciKonumlari())
                            Efektler.O.LazerAt(e, u + UnityEngine.Random.insideUnitSphere * 0.3f, atisRenk * 0.8f, 0.06f * kalinlik, hedef.transform, null, 0.03f + 0.04f * eslSira++);
                    }
                    break;

                case AtisTuru.Fuze:
                {
                    var rMm = MuhimmatTanimi.Gorselden(MuhimmatTuru.Roket, bayrakGorsel);
                    Color roketRengi = rMm != null && rMm.Renk != 0 ? GemiGorunumu.RgbRenk(rMm.Renk) : new Color(1f, 0.7f, 0.35f);
                    if (at.Hasar < 0)                                  // fırlatma: uçuş + başlangıç alevi
                    {
                        if (saldiran != null && hedef != null)
                        {
                            if (rMm == null)
                            {
                                for (int k = 0; k < 3; k++)
                                    Efektler.O.FuzeAt(saldiran.transform, hedef.transform, roketRengi, 0.7f, k);
                                Ses.O.Cal("fuze", 0.55f, 1f, saldiran.transform.position);
                            }
                            else
                            {
                                int salvo = AtisBayragi.SalvoSirasi(at.Bayrak);
                                float yanlama = salvo == 0 ? 0f : salvo - 2f;
                                Vector3 cikis = saldiran.Namlu - saldiran.transform.forward * 0.2f * saldiran.Boy + saldiran.transform.right * (yanlama * 0.32f * saldiran.Boy) + Vector3.up * 0.15f;
                                float kusak = rMm.No == 23 || rMm.No == 26 ? 1.35f : rMm.No == 25 ? 0.85f : 1.1f;   // Kılıç ağır gövde, Şima kompakt
                                Efektler.O.RoketAt(cikis, hedef.transform, roketRengi * 1.3f, rMm.UcusMs / 1000f + (salvo > 1 ? (salvo - 1) * 0.15f : 0f), yanlama, kusak);
                                float carpan = rMm.No == 25 ? 1.6f : rMm.No == 23 ? 0.7f : rMm.No == 26 ? 0.82f : rMm.No == 24 ? 1.25f : 1f;
                                if (salvo <= 1) Ses.O.Cal("fuze", saldiran.Ben ? 0.7f : 0.5f, carpan, saldiran.transform.position);
                                if (saldiran.Ben) SonRoketAtisi = Time.unscaledTime;
                            }
                        }
                        break;
                    }
                    if (hedef != null && (at.Bayrak & AtisBayragi.Kacindi) == 0)
                    {
                        Vector3 u = hedef.transform.position;
                        float k = rMm == null ? 1f : Mathf.Clamp(0.9f + rMm.Hasar / 2600f, 1f, 2.4f);
                        Ses.O.Cal(k > 1.5f ? "patlama" : "patlama_kucuk", Mathf.Clamp(0.35f + k * 0.15f, 0.4f, 0.8f), rMm != null && rMm.No == 24 ? 1.7f : 1.3f / Mathf.Sqrt(k), u);
                        Efektler.O.LekeAt(u, roketRengi * 2.5f, 1f * k, 3.5f * k, 0.3f);
                        Efektler.O.Kivilcimlar(u, Vector3.zero, roketRengi, (int)(18 * k), 9);
                        if (rMm != null)
                        {
                            Efektler.O.IsikPatlat(u, roketRengi, 3f * k, 10f * k, 0.3f);
                            if (rMm.No == 26) { Efektler.O.Dalga(u, 2.6f, roketRengi * 2.5f, 0.35f, 0.1f); Efektler.O.Kivilcimlar(u, Vector3.up, Color.white, 14, 5f, 0.5f); }
                            if (rMm.No == 25) Efektler.O.Dalga(u, 3.2f, Color.white * 2.5f, 0.22f, 0.06f);
                            if (hedef.Ben || (saldiran != null && saldiran.Ben)) Takip.Salla(hedef.Ben ? 0.35f * k : 0.12f * k);
                        }
                    }
                    break;
                }
                case AtisTuru.Kapi:
                    if (hedef != null && hedef.Ben && bayrakGorsel != 0 && at.Hasar > 0) Takip.Salla(0.4f);
                    break;
            }
            if (hedef != null && at.Hasar >= 0)              // hasar yanıtı: hedefin çubukları
            {
                bool kalkanli = hedef.Kalkan > 0;
                hedef.Vuruldu(kalkanli);
                if (HasarAldi != null) HasarAldi(hedef, at.Hasar, at.Bayrak, kalkanli);
            }
        }

        /// <summary>Son ödülün düştüğü nokta.</summary>
        public Vector3 OdulNoktasi { get; private set; }
        public float OdulNoktasiZamani { get; private set; } = -99f;
        void OdulNoktasiKoy(Vector3 p) { OdulNoktasi = p; OdulNoktasiZamani = Time.unscaledTime; }

        void EfektGoster(EfektMesaji ef)
        {
            var kaynak = Bul(ef.Kaynak);
            Vector3 merkez = kaynak != null ? kaynak.transform.position : Donusum.Dunyaya(ef.X, ef.Y);

            string[] sesler = { null, "itki", "kalkan_dalgasi", "onarim", "emp", "kapi", "patlama_kucuk", "onarim",
                "kutu", "kaya_kirildi" };
            if ((int)ef.EfektTuru < sesler.Length && sesler[(int)ef.EfektTuru] != null)
                Ses.O.Cal(sesler[(int)ef.EfektTuru], 0.6f, ef.EfektTuru == EfektTuru.Iyilestirme ? 0.6f : 1f, merkez);
            switch (ef.EfektTuru)
            {
                case EfektTuru.Itki:
                    Efektler.O.LekeAt(merkez, (kaynak != null ? kaynak.Renk : Color.white) * 2f, 1.5f, 4f, 0.35f);
                    Efektler.O.Dalga(merkez, 3f, (kaynak != null ? kaynak.Renk : Color.white) * 1.5f, 0.4f, 0.08f);
                    break;
                case EfektTuru.KalkanDalgasi:
                    if (kaynak != null) kaynak.KalkanDalgasi();
                    Efektler.O.Dalga(merkez, 4.5f, new Color(0.3f, 0.8f, 1f) * 2f, 0.6f, 0.08f);
                    break;
                case EfektTuru.Onarim:
                    Efektler.O.Dalga(merkez, 3.5f, new Color(0.3f, 1f, 0.5f) * 2f, 0.8f, 0.15f);
                    Efektler.O.Kivilcimlar(merkez, Vector3.up, new Color(0.4f, 1f, 0.5f), 24, 3f, 0.6f);
                    break;
                case EfektTuru.Emp:
                    Efektler.O.Dalga(merkez, 7.5f, new Color(0.45f, 0.65f, 1f) * 3f, 0.6f, 0.06f);
                    Efektler.O.LekeAt(merkez, new Color(0.5f, 0.7f, 1f) * 2f, 2f, 6f, 0.4f);
                    Efektler.O.IsikPatlat(merkez, new Color(0.5f, 0.7f, 1f), 6f, 16f, 0.5f);
                    break;
                case EfektTuru.Isinlanma:
                    Efektler.O.LekeAt(merkez, Color.white * 3f, 2f, 9f, 0.5f);
                    Efektler.O.Dalga(merkez, 6f, new Color(0.6f, 0.85f, 1f) * 2f, 0.7f, 0.08f);
                    Efektler.O.IsikPatlat(merkez, new Color(0.7f, 0.85f, 1f), 7f, 20f, 0.6f);
                    break;
                case EfektTuru.AlanHasari:
                    float yaricap = (kaynak != null && kaynak.NpcTuru != null && kaynak.NpcTuru.Davranis == NpcDavranisi.Patron ? Savas.PatronAlanYaricapi : Savas.AlanYaricapi) * Donusum.Olcek;
                    Efektler.O.Dalga(merkez, yaricap, Renkler.Karanlik * 2.5f, 0.7f, 0.12f);
                    Efektler.O.LekeAt(merkez, Renkler.Karanlik * 2f, yaricap * 0.5f, yaricap * 2f, 0.5f);
                    break;
                case EfektTuru.Iyilestirme:
                    Efektler.O.Dalga(merkez, 10f, new Color(0.9f, 0.2f, 0.6f) * 1.5f, 0.9f, 0.05f);
                    break;
                case EfektTuru.KutuAlindi:
                    Efektler.O.LekeAt(merkez, new Color(1f, 0.85f, 0.4f) * 3f, 1f, 5f, 0.4f);
                    Efektler.O.Kivilcimlar(merkez, Vector3.up, new Color(1f, 0.85f, 0.4f), 30, 6f, 0.8f);
                    if (Benim != null && (Benim.transform.position - merkez).sqrMagnitude < 49f)
                    {
                        Efektler.O.GanimetCekimi(merkez, Benim.transform.position, new Color(1f, 0.85f, 0.4f));
                        OdulNoktasiKoy(merkez);
                    }
                    break;
                case EfektTuru.KayaKirildi:
                    Color renk = kaynak != null ? GemiGorunumu.MadenRengi(kaynak.Sinif) : Color.white;
                    Efektler.O.LekeAt(merkez, renk * 2.5f, 1.5f, 6f, 0.45f);
                    Efektler.O.Kivilcimlar(merkez, Vector3.zero, renk, 40, 8f);
                    Efektler.O.Dalga(merkez, 4f, renk * 1.6f, 0.5f, 0.08f);
                    if (Benim != null && KazilanKaya == ef.Kaynak)
                    {
                        Efektler.O.GanimetCekimi(merkez, Benim.transform.position, renk);
                        OdulNoktasiKoy(merkez);
                    }
                    break;
                case EfektTuru.KapiAtlama:
                    Ses.O.Cal("tik", 0.5f, 0.7f, merkez);
                    Efektler.O.Dalga(merkez, 1.6f, (kaynak != null ? kaynak.Renk : Color.white) * 1.6f, 0.35f, 0.06f);
                    break;
                 case EfektTuru.MayinPatladi:
                 {
                     var mayin = kaynak != null && kaynak.Mayin ? MuhimmatTanimi.Bul(kaynak.Sinif) : null;
                     Color mayinRenk = mayin != null && mayin.Renk != 0 ? GemiGorunumu.RgbRenk(mayin.Renk) : new Color(1f, 0.5f, 0.3f);
                     float myr = (mayin != null ? mayin.Yaricap : 420) * Donusum.Olcek;
                     ushort mmNo = mayin != null ? mayin.No : (ushort)41;
                     if (mmNo == 41) { Efektler.O.Patlama(merkez, 1.5f, mayinRenk); Ses.O.Cal("patlama", 0.8f, 0.9f, merkez); }
                     else if (mmNo == 42) { Ses.O.Cal("kaya_kirildi", 0.7f, 1.5f, merkez); Efektler.O.Kivilcimlar(merkez, Vector3.up, Color.white, 40, 6f); }
                     else if (mmNo == 43) { Ses.O.Cal("kalkan_dalgasi", 0.8f, 0.6f, merkez); Efektler.O.Kivilcimlar(merkez, Vector3.zero, mayinRenk, 36, 10f); }
                     else Ses.O.Cal("emp", 0.7f, 1.3f, merkez);
                     Efektler.O.Dalga(merkez, myr, mayinRenk * 2.6f, 0.55f, 0.1f);
                     Efektler.O.LekeAt(merkez, mayinRenk * 2.2f, myr * 0.3f, myr * 1.6f, 0.45f);
                     Efektler.O.IsikPatlat(merkez, mayinRenk, 6f, 18f, 0.45f);
                     // Yakındaysan kamera sarsılır
                     if (Benim != null)
                     {
                         float uzak = Vector3.Distance(Benim.transform.position, merkez);
                         if (uzak < myr * 2.5f) Takip.Salla(Mathf.Lerp(0.5f, 0.1f, uzak / (myr * 2.5f)));
                     }
                     break;
                 }
                case EfektTuru.RoketAlani:
                {
                    var alanMm = MuhimmatTanimi.Bul(ef.Kaynak);
                    Color alanRenk = alanMm != null && alanMm.Renk != 0 ? GemiGorunumu.RgbRenk(alanMm.Renk) : new Color(1f, 0.45f, 0.25f);
                    float alanYaricap = (alanMm != null ? alanMm.Yaricap : 380) * Donusum.Olcek;
                    merkez = Donusum.Dunyaya(ef.X, ef.Y);
                    Efektler.O.Patlama(merkez, 1.3f, alanRenk);
                    Efektler.O.Dalga(merkez, alanYaricap, alanRenk * 2.4f, 0.5f, 0.12f);
                    Ses.O.Cal("patlama", 0.75f, 0.8f, merkez);
                    break;
                }
                case EfektTuru.Yavasladi:
                    if (kaynak != null) kaynak.Yavasladi(4.5f);
                    Efektler.O.Dalga(merkez, 2.8f * (kaynak != null ? kaynak.Boy : 1f), new Color(0.55f, 0.9f, 1f) * 2.2f, 0.7f, 0.09f);
                    Efektler.O.LekeAt(merkez, new Color(0.55f, 0.9f, 1f) * 1.6f, 1.2f, 3.6f, 0.5f);
                    Efektler.O.Kivilcimlar(merkez, Vector3.up, Color.white, 16, 2.5f, 0.9f);
                    Ses.O.Cal("kalkan_isabet", 0.5f, 0.55f, merkez);
                    if (kaynak != null && kaynak.Ben && !_yavasBilgiVar) _yavasBitis = Time.unscaledTime + 6f;
                    break;
                case EfektTuru.YavaslamaBilgisi:
                    _yavasBilgiVar = true;
                    _yavasYuzde = Mathf.Clamp(ef.X, 0, 90);
                    _yavasBitisMs = ef.X > 0 && ef.Y > 0 ? SunucuMs + ef.Y : 0;
                    _yavasBitis = 0f;
                    if (kaynak != null && ef.X > 0) kaynak.Yavasladi(ef.Y / 1000f);
                    break;
                case EfektTuru.KalkanEmildi:
                    if (kaynak != null) kaynak.KalkanParlat(0.9f);
                    Efektler.O.LekeAt(merkez, new Color(0.79f, 0.55f, 1f) * 1.4f, 0.8f, 2.4f, 0.25f);
                    if (kaynak != null && kaynak.Ben) Ses.O.Cal("kalkan_dalgasi", 0.16f, 1.8f);
                    break;
                case EfektTuru.KalkanSilindi:
                    if (kaynak != null) kaynak.KalkanParlat(2f);
                    Efektler.O.Kivilcimlar(merkez, Vector3.zero, new Color(0.35f, 0.6f, 1f), 30, 11f);
                    Efektler.O.Dalga(merkez, 3.4f * (kaynak != null ? kaynak.Boy : 1f), new Color(0.35f, 0.6f, 1f) * 2.4f, 0.4f, 0.1f);
                    Ses.O.Cal("kalkan_isabet", 0.7f, 0.5f, merkez);
                    break;
            }
        }

        public static string MagazaAdresi()
        {
            if (Application.platform == RuntimePlatform.Android) return "https://play.google.com/store/apps/details?id=APP_PACKAGE_ID";
            if (Application.platform == RuntimePlatform.IPhonePlayer) return "https://apps.apple.com/app/idAPP_STORE_ID";
            return "https://miteria.example";
        }

        /// <summary>Sunucunun duyurduğu aktif etkinlikler: tek satır, boşsa null.</summary>
        public string EtkinlikRozeti()
        {
            var liste = ZamanliEtkinlikler; if (liste == null) return null;
            long simdi = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var ogeler = new System.Collections.Generic.List<string>();
            foreach (var e in liste.Etkinlikler)
            {
                if (!e.Aktif || e.BitisUnixMs <= simdi) continue;
                var carpanlar = new System.Collections.Generic.List<string>();
                if (e.Deneyim != 100) carpanlar.Add("deneyim ×" + Carpan(e.Deneyim));
                if (e.Kredi != 100) carpanlar.Add("kredi ×" + Carpan(e.Kredi));
                if (e.Onur != 100) carpanlar.Add("onur ×" + Carpan(e.Onur));
                if (e.Ganimet != 100) carpanlar.Add("ganimet ×" + Carpan(e.Ganimet));
                if (e.Maden != 100) carpanlar.Add("maden ×" + Carpan(e.Maden));
                long kalanDk = Math.Max(0, (e.BitisUnixMs - simdi) / 60000);
                ogeler.Add(Metin.Buyuk(e.Ad)
                    + (carpanlar.Count > 0 ? " · " + string.Join(", ", carpanlar) : "")
                    + " · " + (kalanDk >= 60 ? (kalanDk / 60) + " sa " : "") + (kalanDk % 60) + " dk");
            }
            return ogeler.Count == 0 ? null : string.Join("   ", ogeler);
        }
        static string Carpan(ushort yuzde) => (yuzde / 100.0).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');

        public static string GirisHatasiMetni(GirisHatasi h)
        {
            switch (h)
            {
                case GirisHatasi.SurumUyumsuz:
                    if (Application.platform == RuntimePlatform.Android) return "Oyun sürümün eski. Google Play'den güncelle, sonra yeniden gir.";
                    if (Application.platform == RuntimePlatform.IPhonePlayer) return "Oyun sürümün eski. App Store'dan güncelle, sonra yeniden gir.";
                    return "Oyun sürümün eski. Yeni sürümü miteria.example adresinden indir.";
                case GirisHatasi.GecersizAd: return "Bu pilot adı kullanılamaz.";
                case GirisHatasi.AdKullaniliyor: return "Bu pilot adıyla şu an biri uçuyor. Başka bir ad dene.";
                case GirisHatasi.SunucuDolu: return "Sunucu dolu. Biraz sonra tekrar dene.";
                case GirisHatasi.GecersizTaraf: return "Geçersiz taraf seçimi.";
                case GirisHatasi.YanlisParola: return "Parola yanlış. Pilotunu Google ya da Apple ile açtıysan o düğmeyle gir.";
                case GirisHatasi.HesapYok: return "Bu adla bir pilot yok. Yeni pilot oluşturabilirsin.";
                case GirisHatasi.AdAlinmis: return "Bu pilot adı alınmış. Başka bir ad dene.";
                case GirisHatasi.ZayifParola: return "Parola en az 6 karakter olmalı.";
                case GirisHatasi.Yasakli: return "Bu hesap geçici olarak uzaklaştırıldı.";
                case GirisHatasi.CokDeneme: return "Çok fazla hatalı deneme. Birkaç dakika sonra tekrar dene.";
                case GirisHatasi.SunucuHatasi: return "Sunucuda bir sorun oldu. Biraz sonra tekrar dene.";
                case GirisHatasi.BelirtecGecersiz: return "Oturumun süresi doldu. Parolanla giriş yap.";
                case GirisHatasi.BaskaYerdenGirildi: return "Hesabına başka bir yerden giriş yapıldı.";
                case GirisHatasi.GecersizEposta: return "E-posta adresi geçersiz. Boş bırakabilir ya da düzeltebilirsin.";
                default: return "Giriş reddedildi.";
            }
        }

        public void HedefSec(int id)
        {
            if (Ag == null) return;
            Ag.Gonder(new HedefSecMesaji { Id = id });
        }

        public void SaldiriDegistir()
        {
            if (Ag == null || KilitHedef == 0) return;
            Ag.Gonder(new SaldirMesaji { Acik = !Saldiriyor });
        }

        public void YetenekKullan(Yetenek y)
        {
            if (Ag == null || Olu) return;
            if (SunucuMs < YetenekHazirMs[(int)y]) return;      // bekleme süresi dolmadı
            Ag.Gonder(new YetenekKullanMesaji { No = y });
        }

        public void RoketAt()
        {
            if (Olu) return;
            MuhimmatGonder(MuhimmatIslemTuru.RoketAt, 0);
        }

        public void MayinBirak()
        {
            if (Olu) return;
            MuhimmatGonder(MuhimmatIslemTuru.MayinBirak, 0);
        }

        void MuhimmatGonder(MuhimmatIslemTuru islem, ushort no)
        {
            if (Ag == null || !MuhimmatDestekli) return;
            Ag.Gonder(new MuhimmatKullanMesaji { Islem = islem, No = no });
        }

        public void MuhimmatSec(ushort no)
        {
            MuhimmatGonder(MuhimmatIslemTuru.Sec, no);
            Ses.O.Cal("tik", 0.4f, 1.2f);
        }

        public void SonrakiMuhimmat(MuhimmatTuru t)
        {
            if (Hangar == null || !MuhimmatDestekli) return;
            ushort secili = SeciliMuhimmat(t);
            ushort sonraki = secili;
            var hepsi = MuhimmatTanimi.Hepsi;
            int yer = -1;
            for (int i = 0; i < hepsi.Length; i++) if (hepsi[i].No == secili) { yer = i; break; }
            for (int a = 1; a <= hepsi.Length; a++)
            {
                var d = hepsi[(yer + a + hepsi.Length) % hepsi.Length];
                if (d.Tur == t && MuhimmatAdet(d.No) > 0) { sonraki = d.No; break; }
            }
            if (sonraki != secili) MuhimmatSec(sonraki);
        }

        public int MuhimmatAdet(int no)
        {
            if (Muhimmat == null) return Hangar != null ? Cephane.Adet(Hangar, no) : 0;
            return Muhimmat.Adet(no);
        }

        public ushort SeciliMuhimmat(MuhimmatTuru t)
        {
            if (Muhimmat != null) return t == MuhimmatTuru.Roket ? Muhimmat.SeciliRoket : t == MuhimmatTuru.Lazer ? Muhimmat.SeciliLazer : (ushort)Muhimmat.SeciliMayin;
            return Hangar != null ? Cephane.Secili(Hangar, t) : (ushort)0;
        }

        public event System.Action MuhimmatDegisti;

        bool OtoSaldirir(GemiGorunumu g)     // NPC'ye her zaman, PvP haritada oyuncuya yalnız oto pilot ayarıyla
        {
            if (!OtoAcik || g == null || !g.Gemi || !DusmanMi(g)) return false;
            if (g.Npc) return true;
            return Harita != null && Harita.PvP && Ayarlar.OtoPilot;
        }

        void KilitleVeOto(GemiGorunumu g)
        {
            HedefSec(g.Id);
            if (OtoSaldirir(g) && Ag != null) Ag.Gonder(new SaldirMesaji { Acik = true });
        }

        public void OtoAyarla(bool acik)
        {
            Ayarlar.Oto = acik;
            PlayerPrefs.Save();
            MuhimmatGonder(MuhimmatIslemTuru.OtoRoket, (ushort)(acik ? 1 : 0));
            Ses.O.Cal("tik", 0.4f, acik ? 1.25f : 0.9f);
        }

        // ---------- rota ----------
        public int RotaHedef;                // 0: rota yok
        public KapiTanimi? SonrakiKapi
        {
            get
            {
                if (RotaHedef == 0 || Harita == null || Harita.No == RotaHedef) return null;
                var rota = HaritaTanimi.Rota(Harita.No, RotaHedef, Bilgi != null ? Bilgi.Seviye : 0, BenimTaraf);
                if (rota.Count < 2) rota = HaritaTanimi.Rota(Harita.No, RotaHedef, 0, 0);
                if (rota.Count < 2) return null;
                foreach (var k in Harita.Kapilar) if (k.HedefHarita == rota[1]) return k;
                return null;
            }
        }

        public void SonrakiKapiyaUc()
        {
            var k = SonrakiKapi;
            if (Ag == null || k == null) return;
            Ag.Gonder(new HareketEtMesaji { X = k.Value.X, Y = k.Value.Y });
            _isaret.Goster(Donusum.Dunyaya(k.Value.X, k.Value.Y), true);
        }

        public void KapiAtla()
        {
            if (Ag != null) Ag.Gonder(new KapiAtlaMesaji());
        }

        public bool Uye => Hangar != null && Hangar.Uye(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        public bool OtoAcik => Uye && Ayarlar.Oto;     // üye olmadan oto saldırı yok

        /// <summary>Hangar işlemi; yanıt HangarDurumuMesaji olarak gelir.</summary>
        public void HangarIslemi(HangarIslemTuru tur, long a = 0, long b = 0, int c = 0)
        {
            if (Ag != null) Ag.Gonder(new HangarIslemiMesaji { Islem = tur, A = a, B = b, C = c});
        }

        public void HangarIste()
        {
            if (Ag != null) Ag.Gonder(new HangarIstegiMesaji());
        }


        public void KuponKullan(string kod)
        {
            if (Ag != null && !string.IsNullOrWhiteSpace(kod))
                Ag.Gonder(new KuponKullanMesaji { Kod = kod.Trim() });
        }

        public void SiparisIste(byte paket)
        {
            if (Ag != null) Ag.Gonder(new SiparisOlusturMesaji { Paket = paket });
        }

        public void GrupIslemi(GrupIslemTuru i, string ad = "")
        {
            if (Ag != null) Ag.Gonder(new GrupIslemiMesaji { Islem = i, Ad = ad ?? "" });
        }

        public void KlanIslemi(KlanIslemTuru i, string a = "", string b = "")
        {
            if (Ag != null) Ag.Gonder(new KlanIslemiMesaji { Islem = i, A = a ?? "", B = b ?? "" });
        }

        void DavetiOtomatikKabul() { DavetiYanitla(true); }

        public void DavetiYanitla(bool kabul)
        {
            var d = BekleyenDavet;
            if (d == null) return;
            BekleyenDavet = null;
            if (d.DavetTuru == DavetTuru.Grup) GrupIslemi(kabul ? GrupIslemTuru.Kabul : GrupIslemTuru.Reddet, "");
            else KlanIslemi(kabul ? KlanIslemTuru.Kabul : KlanIslemTuru.Reddet, "", "");
        }

        public void SohbetGonder(Kanal kanal, string satir)
        {
            if (Ag == null || string.IsNullOrWhiteSpace(satir)) return;
            satir = satir.Trim();
            if (satir.StartsWith("/") && !satir.StartsWith("/gm "))
            {
                var p = satir.Split(new[] { ' ' }, 3, System.StringSplitOptions.RemoveEmptyEntries);
                var komut = p[0].ToLowerInvariant();
                if ((komut == "/f" || komut == "/ö" || komut == "/ozel") && p.Length >= 3) { Ag.Gonder(new SohbetGonderMesaji { Kanal = Kanal.Ozel, Hedef = p[1], Metin = p[2] }); return; }
                if (komut == "/davet" && p.Length >= 2) { GrupIslemi(GrupIslemTuru.Davet, p[1]); return; }
                if (komut == "/kdavet" && p.Length >= 2) { KlanIslemi(KlanIslemTuru.Davet, p[1]); return; }
                if (komut == "/ayril") { GrupIslemi(GrupIslemTuru.Ayril); return; }
                if ((komut == "/arkadas" || komut == "/arkadaş") && p.Length >= 2) { ArkadasIslemi(ArkadasIslemTuru.Ekle, p[1]); return; }
                if (komut == "/engelle" && p.Length >= 2) { EngelIslemi(EngelIslemTuru.Ekle, p[1]); return; }
                if ((komut == "/engelkaldir" || komut == "/engelkaldır") && p.Length >= 2) { EngelIslemi(EngelIslemTuru.Kaldir, p[1]); return; }
                if ((komut == "/sikayet" || komut == "/şikayet" || komut == "/şikâyet") && p.Length >= 2) { SikayetPenceresiAc(p[1]); return; }
                SohbetGeldiYerel("Komutlar: /f ad mesaj · /davet ad · /kdavet ad · /arkadas ad · /ayril · /engelle ad · /engelkaldir ad · /sikayet ad");
                return;
            }
            Ag.Gonder(new SohbetGonderMesaji { Kanal = kanal, Metin = satir });
        }

        void SohbetGeldiYerel(string metin)
        {
            var m = new SohbetMesaji { Kanal = Kanal.Sistem, Metin = metin, ZamanMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            Sohbetler.Add(m);
            if (SohbetGeldi != null) SohbetGeldi(m);
        }

        public bool IstasyondaMi()
        {
            if (Benim == null || Harita == null || !Harita.IstasyonVar) return false;
            Donusum.Haritaya(Benim.transform.position, out int bx, out int by);
            long dx = bx - Harita.IstasyonX, dy = by - Harita.IstasyonY;
            return dx * dx + dy * dy <= (long)Savas.GuvenliBolgeYaricapi * Savas.GuvenliBolgeYaricapi;
        }

        // ---------- kazma ışını/vuruşu ----------
        int _kazmayaGidilen;

        void KazmaGuncelle()
        {
            var kaya = KazilanKaya != 0 ? Bul(KazilanKaya) : null;
            bool aktif = kaya != null && Benim != null;
            _kazmaIsini.enabled = aktif;
            if (aktif)
            {
                // Işının parlaklığı titreşir
                Color renk = GemiGorunumu.MadenRengi(kaya.Sinif) * (2.0f + Mathf.Sin(Time.time * 18f) * 0.6f);
                _kazmaIsini.SetPosition(0, Benim.Namlu);
                _kazmaIsini.SetPosition(1, kaya.transform.position + UnityEngine.Random.insideUnitSphere * 0.25f);
                _kazmaIsini.startColor = renk;
                _kazmaIsini.endColor = renk * 0.6f;
                if (Time.frameCount % 4 == 0)
                    Efektler.O.Kivilcimlar(kaya.transform.position, (Benim.transform.position - kaya.transform.position).normalized,
                                          GemiGorunumu.MadenRengi(kaya.Sinif), 2, 4f, 1f);
            }
            // Hedefe yeterince yaklaşınca saldırı başlar; nihai denetim sunucuda
            if (_kazmayaGidilen != 0 && Benim != null)
            {
                var h = Bul(_kazmayaGidilen);
                if (h == null) { _kazmayaGidilen = 0; }
                else if (KilitHedef == _kazmayaGidilen && (h.transform.position - Benim.transform.position).sqrMagnitude < 3.3f * 3.3f)
                {
                    Ag.Gonder(new SaldirMesaji { Acik = true });
                    _kazmayaGidilen = 0;
                }
            }
        }

        void NesneyeYonel(GemiGorunumu g)
        {
            if (Benim == null) return;
            var delta = g.transform.position - Benim.transform.position;
            if (g.Kutu)      // kutunun üstüne uç
            {
                HedefGonder(g.transform.position, true, true, false);
                return;
            }
            if (delta.magnitude > 3.3f)
            {
                HedefGonder(g.transform.position - delta.normalized * 2.6f, true, true, false);
                _kazmayaGidilen = g.Id;
                return;
            }
            Ag.Gonder(new SaldirMesaji { Acik = true });
        }

        public KapiTanimi? YakinKapi()
        {
            if (Benim == null || Harita == null) return null;
            Donusum.Haritaya(Benim.transform.position, out int x, out int y);
            foreach (var k in Harita.Kapilar)
            {
                long dx = k.X - x, dy = k.Y - y, yaricap = 430;
                if (dx * dx + dy * dy <= yaricap * yaricap)
                    return k;
            }
            return null;
        }

        // ---------- klavye / fare girdisi ----------
        public bool DusmanMi(GemiGorunumu g)
        {
            if (g == null || g.Ben || !g.Gemi) return false;
            if (g.Npc) return true;
            return g.Taraf != BenimTaraf;
        }

        void KlavyeGirdisi()
        {
            var k = Keyboard.current;
            if (k == null || Arayuz.YaziYaziliyor || Tuslar.Yakalaniyor) return;

            if (Tuslar.Basildi(Eylem.Hangar)) { PencereAc(ref HangarAcik); if (HangarAcik) HangarIste(); }
            if (Tuslar.Basildi(Eylem.Klan)) { PencereAc(ref KlanAcik); if (KlanAcik) KlanIslemi(KlanIslemTuru.Bilgi, ""); }
            if (Tuslar.Basildi(Eylem.Gorevler)) PencereAc(ref GorevAcik);
            if (Tuslar.Basildi(Eylem.Siralama)) PencereAc(ref SiralamaAcik);
            if (Tuslar.Basildi(Eylem.Magaza)) { PencereAc(ref MagazaAcik); if (MagazaAcik) HangarIste(); }   // fiyatlar canlı gelsin
            if (Tuslar.Basildi(Eylem.Harita)) PencereAc(ref HaritaAcik);
            if (Tuslar.Basildi(Eylem.Arkadaslar)) { PencereAc(ref ArkadasAcik); if (ArkadasAcik) ArkadasIslemi(ArkadasIslemTuru.Liste, ""); }
            if (k.escapeKey.wasPressedThisFrame)
            {
                if (AcilirMenu.Acik) { AcilirMenu.O.Kapat(); return; }          // açılır menü her zaman önce kapanır
                if (MenuAcik) { MenuAcik = false; return; }
                if (PencereAcik) { PencereleriKapat(); return; }
                if (KilitHedef == 0) { AyarlarAcik = true; return; }
            }
            if (k.enterKey.wasPressedThisFrame || k.numpadEnterKey.wasPressedThisFrame) { Arayuz.SohbeteOdaklan(null); return; }
            if (PencereAcik)     // pencere açıkken oyun tuşları çalışmaz
            {
                if (AcilirMenu.Acik) AcilirMenu.O.Kapat();
                return;
            }
            if (AcilirMenu.Acik)
            {
                var rakamlar = new[] { k.digit1Key, k.digit2Key, k.digit3Key, k.digit4Key, k.digit5Key, k.digit6Key, k.digit7Key };
                for (int i = 0; i < rakamlar.Length; i++) if (rakamlar[i].wasPressedThisFrame) { AcilirMenu.O.Rakam(i + 1); return; }
                return;          // açılır menü açıkken diğer oyun tuşları çalışmaz
            }
            if (Tuslar.Basildi(Eylem.MuhimmatDegistir)) SonrakiMuhimmat(MuhimmatTuru.Lazer);
            if (Tuslar.Basildi(Eylem.RoketAt)) RoketAt();
            if (Tuslar.Basildi(Eylem.MayinBirak)) MayinBirak();
            if (Tuslar.Basildi(Eylem.RoketDegistir)) SonrakiMuhimmat(MuhimmatTuru.Roket);
            for (int i = 0; i < Kisayollar.Sayi; i++)
                if (Tuslar.Basildi(Kisayollar.Tus(i))) Kisayollar.Calistir(this, i);
            if (Tuslar.Basildi(Eylem.Saldiri) || (k.leftCtrlKey.wasPressedThisFrame && Tuslar.Al(Eylem.Saldiri) == UnityEngine.InputSystem.Key.Space))
                SaldiriDegistir();
            if (Tuslar.Basildi(Eylem.KapiAtla)) KapiAtla();
            if (k.escapeKey.wasPressedThisFrame && KilitHedef != 0) HedefSec(0);   // Esc kilitli hedefi bırakır
            if (Tuslar.Basildi(Eylem.EnYakinHedef)) EnYakinDusman();
        }

        public void EnYakinDusman()
        {
            if (Benim == null) return;
            GemiGorunumu en = null;
            float min = float.MaxValue;
            foreach (var g in Gemiler.Values)
            {
                if (!DusmanMi(g) || g.Id == KilitHedef) continue;
                float d = (g.transform.position - Benim.transform.position).sqrMagnitude;
                if (d < min) { min = d; en = g; }
            }
            if (en != null) KilitleVeOto(en);
        }

        /// <summary>Yakınlaştırma için iki parmak ölçüsü: aralık açılırsa yakınlaş, kapanırsa uzaklaş.</summary>
        float _pinchOnceki;
        bool Kistirma()
        {
            var ts = Touchscreen.current;
            if (ts == null) return false;
            int say = 0; Vector2 a = Vector2.zero, b = Vector2.zero;
            foreach (var t in ts.touches) if (t.press.isPressed) { if (say == 0) a = t.position.ReadValue(); else if (say == 1) b = t.position.ReadValue(); say++; }
            if (say < 2) { _pinchOnceki = 0; return false; }
            float d = Vector2.Distance(a, b);
            if (_pinchOnceki <= 0) { _pinchOnceki = d; return true; }
            // Küçük titreşimler sayılmaz: yalnız ekran yüksekliğinin anlamlı bir oranı üstü
            const float Esik = 0.06f;
            float olcek = Screen.height * Esik;
            if (d - _pinchOnceki > olcek) { Takip.Yakinlas(-1); _pinchOnceki = d; }
            else if (_pinchOnceki - d > olcek) { Takip.Yakinlas(1); _pinchOnceki = d; }
            return true;
        }

        bool _surukleme, _yonKipi, _sonTiklamaGemiydi;
        bool _hangarKomutuIslendi;
        bool _komutlarGonderildi;

        void FareGirdisi()
        {
            if (Benim == null) return;
            if (Kistirma()) { _sonTiklamaGemiydi = true; _surukleme = false; _yonKipi = false; return; }

            // Açılır menü açıkken ya da az önce kapandıysa basış oyuna geçmez
            if (AcilirMenu.Acik || Time.unscaledTime - AcilirMenu.KapanisZamani < 0.25f || _menuBasisi)
            {
                var menuIsaretci = Pointer.current;
                _menuBasisi = menuIsaretci != null && menuIsaretci.press.isPressed
                    && (AcilirMenu.Acik || _menuBasisi || Time.unscaledTime - AcilirMenu.KapanisZamani < 0.25f);
                _sonTiklamaGemiydi = true; _surukleme = false; _yonKipi = false;
                return;
            }

            var isaretci = Pointer.current;
            if (isaretci == null) return;
            Vector2 konum = isaretci.position.ReadValue();
            var basis = isaretci.press;
            float tekerlek = Mouse.current != null ? Mouse.current.scroll.ReadValue().y : 0f;
            bool arayuzde = Arayuz.UstundeMi(konum);
            if (Mathf.Abs(tekerlek) > 0.01f && !arayuzde) Takip.Yakinlas(-Mathf.Sign(tekerlek));

            if (basis.wasPressedThisFrame)
            {
                _sonTiklamaGemiydi = false;
                if (arayuzde) { _sonTiklamaGemiydi = true; return; }
                if (Physics.Raycast(Kamera.ScreenPointToRay(konum), out RaycastHit vurus, 2000f, -1, QueryTriggerInteraction.Collide))
                {
                    var g = vurus.collider.GetComponentInParent<GemiGorunumu>();
                    if (g != null && !g.Ben && !g.Mayin)
                    {
                        _sonTiklamaGemiydi = true;
                        if (g.Kaya || g.Kutu)
                        {
                            if (g.Id != KilitHedef) HedefSec(g.Id);
                            NesneyeYonel(g);
                            return;
                        }
                        if (g.Id == KilitHedef) { if (!Saldiriyor && DusmanMi(g)) SaldiriDegistir(); }
                        else KilitleVeOto(g);
                        return;
                    }
                }
            }

            if (basis.wasPressedThisFrame && !_sonTiklamaGemiydi && !arayuzde)
            {
                _surukleme = true;
                _yonKipi = false;
                _basmaZamani = Time.unscaledTime;
                if (ZemindekiNokta(konum, out Vector3 ilk)) HedefGonder(ilk, true, true, true);
                return;
            }
            if (!_surukleme) return;

            bool zeminde = ZemindekiNokta(konum, out Vector3 nokta);
            if (basis.isPressed)
            {
                if (!zeminde) return;
                // Basılı tutulursa yön verme kipine geçilir
                if (!_yonKipi && Time.unscaledTime - _basmaZamani >= 0.18f) { _yonKipi = true; _sonYonGonderimi = -1f; }
                if (_yonKipi) YonuGonder(nokta);
                return;
            }
            if (_yonKipi && zeminde) HedefGonder(nokta, false, true, true);
            _surukleme = false;
            _yonKipi = false;
        }

        /// <summary>Basılı tutarak yön verme kipi etkinse true.</summary>
        public bool YonKipi => _yonKipi;
        float _otomatikSonraki;
        System.Random _otomatikRnd;

        float _basmaZamani, _sonYonGonderimi, _sonHareketGonderimi;
        Vector3 _sonYon, _sonGonderilenHedef;
        public int BenimHiz { get; private set; }    // temel hız; hareket tahmini için

        bool ZemindekiNokta(Vector2 ekran, out Vector3 nokta)
        {
            nokta = Vector3.zero;
            Ray ray = Kamera.ScreenPointToRay(ekran);
            if (Mathf.Abs(ray.direction.y) < 0.0001f) return false;
            float t = -ray.origin.y / ray.direction.y;
            if (t <= 0) return false;
            nokta = ray.origin + ray.direction * t;
            return true;
        }

        void YonuGonder(Vector3 parmak)
        {
            if (Benim == null || Harita == null) return;
            Vector3 o = Benim.transform.position; o.y = 0;
            Vector3 p = parmak - o; p.y = 0;
            float mesafe = p.magnitude;
            if (mesafe < 0.9f) { if (_sonYon != Vector3.zero) { _sonYon = Vector3.zero; HedefGonder(o, false, false, true); } return; }

            Vector3 yon = p / mesafe;
            float gecenSure = Time.unscaledTime - _sonYonGonderimi;
            bool yonDegisti = _sonYon == Vector3.zero || Vector3.Angle(yon, _sonYon) > 2f;
            if (gecenSure < 0.1f || (!yonDegisti && gecenSure < 0.5f)) return;

            // Hedef harita sınırları içine kırpılır
            const float Uzaklik = 40f;
            Vector3 hedef = o + yon * Uzaklik;
            Donusum.Haritaya(hedef, out int hx, out int hy);
            if (hx < 0 || hy < 0 || hx > Harita.Genislik || hy > Harita.Yukseklik)
            {
                Donusum.Haritaya(o, out int ox, out int oy);
                float t1 = 1f;
                if (hx != ox) { if (hx < 0) t1 = Mathf.Min(t1, (-(float)ox) / (hx - ox)); else if (hx > Harita.Genislik) t1 = Mathf.Min(t1, (Harita.Genislik - (float)ox) / (hx - ox)); }
                if (hy != oy) { if (hy < 0) t1 = Mathf.Min(t1, (-(float)oy) / (hy - oy)); else if (hy > Harita.Yukseklik) t1 = Mathf.Min(t1, (Harita.Yukseklik - (float)oy) / (hy - oy)); }
                hedef = o + yon * Uzaklik * Mathf.Clamp01(t1);
            }

            _sonYon = yon;
            _sonYonGonderimi = Time.unscaledTime;
            HedefGonder(hedef, false, false, true);
        }

        /// <summary>Dünya noktasını harita koordinatına çevirip sunucuya hareket olarak gönderir.</summary>
        public void HedefGonder(Vector3 dunyaNoktasi, bool yeniTiklama, bool isaretle = true, bool zorla = false)
        {
            if (Ag == null || Harita == null) return;
            if (!zorla)
            {
                if (Time.unscaledTime - _sonHareketGonderimi < 0.1f) return;
                if (!yeniTiklama && (dunyaNoktasi - _sonGonderilenHedef).sqrMagnitude < 0.09f) return;
            }
            Donusum.Haritaya(dunyaNoktasi, out int hx, out int hy);
            hx = Mathf.Clamp(hx, 0, Harita.Genislik);
            hy = Mathf.Clamp(hy, 0, Harita.Yukseklik);
            Ag.Gonder(new HareketEtMesaji { X = hx, Y = hy });
            _sonHareketGonderimi = Time.unscaledTime;
            _sonGonderilenHedef = dunyaNoktasi;
            HareketiTahminEt(hx, hy);
            if (isaretle) _isaret.Goster(Donusum.Dunyaya(hx, hy), yeniTiklama);
        }

        void HareketiTahminEt(int x, int y)
        {
            if (Benim == null || BenimHiz <= 0) return;

            var simdi = SunucuMs;
            var mevcut = Benim.Hareket;
            // Sunucu temel hızın çok üstünde bir hareket yürütüyorsa tahmin onu bozmasın
            if (!mevcut.Bitti(simdi) && mevcut.Hiz > BenimHiz * 3 / 2) return;

            int hiz = TahminHizi(simdi);
            Benim.Hareket = mevcut.YeniHedef(x, y, hiz, simdi);
            _bekleyenHareketler.Add(new BekleyenHareket { X = x, Y = y, Zaman = Time.unscaledTime });
            if (_bekleyenHareketler.Count > 16) _bekleyenHareketler.RemoveAt(0);
        }

        void TahminiDenetle()
        {
            if (_bekleyenHareketler.Count == 0) return;

            bool silindi = false;
            while (_bekleyenHareketler.Count > 0 && Time.unscaledTime - _bekleyenHareketler[0].Zaman > 1.5f)
            {
                _bekleyenHareketler.RemoveAt(0);
                silindi = true;
            }

            if (silindi && _bekleyenHareketler.Count == 0 && _sunucuHareketiVar && Benim != null)
                Benim.Hareket = _sunucuHareketi;
        }

        bool _sunucuHareketiVar;
        HareketDurumu _sunucuHareketi;
        int _sonSunucuHizi;
        float _yavasBitis;
        bool _yavasBilgiVar;
        int _yavasYuzde;
        long _yavasBitisMs;

        int TahminHizi(long simdi)
        {
            // Sunucunun yavaşlama verisi yoksa eski sunucu: son sunucu hızı geçici tavan olur
            if (_yavasBilgiVar)
                return _yavasBitisMs == 0 || simdi >= _yavasBitisMs ? BenimHiz : Mathf.Max(60, BenimHiz * (100 - _yavasYuzde) / 100);
            return Time.unscaledTime < _yavasBitis && _sonSunucuHizi > 0 ? Mathf.Min(BenimHiz, _sonSunucuHizi) : BenimHiz;
        }

        void OtomatikPilot()
        {
            if (!Komut.Var("-otomatik") || Benim == null || Olu) return;     // sınama: -otomatik ile çalışır
            if (_otomatikRnd == null)
            {
                _otomatikRnd = new System.Random((PilotAdi ?? "").GetHashCode());
                _otomatikSonraki = Time.time + 0.5f;
            }
            if (Time.time < _otomatikSonraki) return;
            _otomatikSonraki = Time.time + 0.8f;

            GemiGorunumu en = null;
            float min = float.MaxValue;
            foreach (var g in Gemiler.Values)
            {
                if (!g.Npc) continue;
                float d = (g.transform.position - Benim.transform.position).sqrMagnitude;
                if (d < min) { min = d; en = g; }
            }
            if (en != null)
            {
                if (KilitHedef != en.Id) HedefSec(en.Id);
                else if (!Saldiriyor) SaldiriDegistir();
                const float Mesafe = 10f;
                if (min > Mesafe * Mesafe * 0.8f)
                    HedefGonder(en.transform.position + (Benim.transform.position - en.transform.position).normalized * Mesafe * 0.7f, true, true, false);
                if (_otomatikRnd.NextDouble() < 0.15)
                    YetenekKullan(Yetenek.Robot12);
            }
            else
            {
                // Görüşte NPC yoksa rastgele dolaş
                Vector3 hedef = Benim.transform.position + new Vector3((float)(_otomatikRnd.NextDouble() - 0.3) * 30f, 0f, (float)(_otomatikRnd.NextDouble() - 0.5) * 20f);
                HedefGonder(hedef, true, true, false);
                _otomatikSonraki = Time.time + 3f;
            }
        }

        struct BekleyenHareket { public int X; public int Y; public float Zaman; }
        readonly System.Collections.Generic.List<BekleyenHareket> _bekleyenHareketler = new System.Collections.Generic.List<BekleyenHareket>();
    }
}
