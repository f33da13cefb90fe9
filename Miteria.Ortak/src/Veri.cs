/*
 * Defines the map catalogue and two settings objects. `HaritaTanimi` holds one map's data. Its
 * static `Olustur` builds the default galaxy in four stages: four arms of home, current, border,
 * highland and depth maps, then the neutral middle belt, the dark border, the three arenas and the
 * centre. It then joins the maps with two-way gates through `Bagla` and lays them out on a unit
 * galaxy diagram. Lookups (`Bul`, `GuncelKod`) and the breadth-first `Rota` read the current
 * content list plus the rift maps. `GorevAyari` and `MadenAyari` are tunable value bags whose
 * `Kopya` methods duplicate their arrays.
 */
using System;
using System.Collections.Generic;

namespace Miteria.Ortak
{
    /// <summary>
    /// A map's numbers, gates, spawns and multipliers; coordinates are in map units, with the map
    /// spanning 0..Genislik by 0..Yukseklik.
    /// </summary>
    public sealed class HaritaTanimi
    {
        public int No;
        public string Kod;            // replikte harita kodu (ör. GB-1)
        public string Ad;
        public byte Taraf;            // 0=tarafsız, yoksa o tarafın anasıdır
        public bool PvP;              // burada oyuncu-oyuncu savaşı serbest
        public byte MinSeviye;
        /// <summary>
        /// Station position; (0,0) means the map has no station, see `IstasyonVar`.
        /// </summary>
        public int IstasyonX, IstasyonY;
        public HaritaPaleti Palet;
        public Bolge Bolge;
        public int OyuncuSiniri;      // bu haritaya aynı anda girebilecek oyuncu sayısı
        public bool UlcaToplanir;     // bu haritada bugünkü zafer ulcası toplanır
        public bool UlcaTasinir;      // zafer ulcası yanında taşınabilir (er meydanları)
        /// <summary>
        /// Together with `OtagY`, (0,0) means no Otağ target, as `OtagVar` tests.
        /// </summary>
        public int OtagX;                   // doluysa: bu noktada Otağ hedefi var
        public int OtagY = 0;
        public float TonKaydir;       // tonton evresi kayması (-0.08 derin .. +0.08 sathi)
        public float GX, GY;          // art plan galaksi konumu (0..1)
        /// <summary>
        /// Default size equals the private constants `G` and `Y` that `Olustur` uses for gate
        /// coordinates, so changing one without the other shifts gates relative to the map edges.
        /// </summary>
        public int Genislik = 21000;
        public int Yukseklik = 13000;
        /// <summary>
        /// Empty arrays rather than null, so `Kopya`'s `Clone`, `KapiEkle`'s list copy and `Rota`'s
        /// `foreach` work on maps that define none.
        /// </summary>
        public KapiTanimi[] Kapilar = new KapiTanimi[0];
        public NpcDogumu[] Npcler = new NpcDogumu[0];
        public KayaDogumu[] Kayalar = new KayaDogumu[0];
        /// <summary>
        /// Copied from `Savas.NpcYenidenDogmaMs` when each instance is constructed.
        /// </summary>
        public int NpcYenidenDogmaMs = Savas.NpcYenidenDogmaMs;
        public double OdulCarpani = 1.0;
        public double MadenCarpani = 1.0;
        public double KutuCarpani = 1.0;
        public double OnurCarpani = 1.0;
        public string Ozellik = "";
        public float Yogunluk = 1.0f;
        /// <summary>
        /// Zero on both axes is the "no station" marker, so a station placed exactly at the origin
        /// cannot be expressed.
        /// </summary>
        public bool IstasyonVar { get { return IstasyonX != 0 || IstasyonY != 0; } }
        public bool OtagVar { get { return OtagX != 0 || OtagY != 0; } }
        public bool UlcaBolgesi { get { return UlcaToplanir || UlcaTasinir; } }
        /// <summary>Yeni içerik (bütünlük yaması): üst id'ler, düzen kalsın diye.</summary>
        public bool Yeni { get { return No > EskiSonNo && No < 100; } }
        /// <summary>Eski evrenin kodları (artık her harita kendi kodunu taşır).</summary>
        public static readonly string[] EskiKodlar = new string[] { "GB-1", "GB-2", "GB-3", "DK-1", "DK-2", "DK-3",
            "AÇ-1", "AÇ-2", "AÇ-3", "O-1", "O-2", "O-3", "K-1" };
        /// <summary>Eski numaralandırmanın son haritası (13).</summary>
        public const int EskiSonNo = 13;
        /// <summary>
        /// Map number of the dark border; it happens to equal `EskiSonNo` but is used separately as
        /// a map id.
        /// </summary>
        public const int KaranlikSiniri = 13;
        /// <summary>
        /// Map number of the galaxy centre; `GalaksiYerlestir` places it at (0.5, 0.5).
        /// </summary>
        public const int Kizilelma = 29;
        /// <summary>Yarık haritaları: topluluğun kendi açtığı, kendiliğinden kapanan bağımsız haritalar.</summary>
        public static readonly HaritaTanimi[] Yariklar = new HaritaTanimi[] {
            YarikHaritasi(1, "YR-α", "Alfa Yarığı"),
            YarikHaritasi(2, "YR-β", "Beta Yarığı"),
            YarikHaritasi(3, "YR-γ", "Gama Yarığı") };
        /// <summary>
        /// Rift numbers are 101..199; none of the default maps fall in this range.
        /// </summary>
        public bool Yarik { get { return No > 100 && No < 200; } }
        /// <summary>Galaksi: 4 kol × (kuşak + sınır + akıntı + ev + yayla + derinlik).</summary>
        public static readonly int[] Evler = { 1, 4, 7, 14 };
        public static readonly int[] Akintilar = { 2, 5, 8, 15 };
        public static readonly int[] Sinirlar = { 3, 6, 9, 16 };
        public static readonly int[] Yaylalar = { 18, 20, 22, 24 };
        public static readonly int[] Derinlikler = { 19, 21, 23, 25 };
        public static readonly int[] OrtaKusak = { 10, 11, 12, 17 };
        /// <summary>
        /// Arena numbers; `Olustur` hard-codes 26, 27 and 28 for the same maps.
        /// </summary>
        public static readonly int[] ErMeydanlari = { 26, 27, 28 };
        /// <summary>Galaksi kol açıları (derece).</summary>
        public static readonly float[] KolAcisi = { 90f, 210f, 330f, 270f };
        /// <summary>
        /// Radius and angle of the dark border's position on the galaxy diagram.
        /// </summary>
        public const float HalkaYaricapi = 0.175f;
        public const float HalkaDugumAcisi = 30f;
        /// <summary>Geçerli içeriğin harita listesi.</summary>
        public static HaritaTanimi[] Hepsi { get { return Icerik.Simdi.Haritalar; } }
        /// <summary>Kopya: npc ve kaya dizileri ayrılır, üzerinde güvenle oynanabilsin diye.</summary>
        public HaritaTanimi Kopya()
        {
            // Shallow copy: scalar fields are duplicated, but `Kapilar` still refers to the same
            // array as the source until something replaces it.
            var h = (HaritaTanimi)MemberwiseClone();
            // Fresh spawn and rock arrays, so assigning entries on the copy leaves the source
            // map's arrays untouched.
            h.Npcler = (NpcDogumu[])Npcler.Clone();
            h.Kayalar = (KayaDogumu[])Kayalar.Clone();
            return h;
        }
        /// <summary>
        /// Default map width, height and vertical midline (6500) used by `Olustur` for gate and
        /// spawn coordinates.
        /// </summary>
        private const int G = 21000, Y = 13000, Ort = Y / 2;
        /// <summary>Eski harita kodunu güncel koda çevirir.</summary>
        public static string GuncelKod(string kod)
        {
            // Null or empty input is returned as-is.
            if (string.IsNullOrEmpty(kod)) return kod;
            // Old code at index i denotes map number i+1; e.g. "GB-2" is index 1, so `Bul(2)`
            // gives the first current map, "BZK" in the default list.
            for (int i = 0; i < EskiKodlar.Length; i++)
                if (EskiKodlar[i] == kod) { var h = Bul(i + 1); return h == null ? kod : h.Kod; }
            // Codes not in the old list, or old codes whose map no longer exists, come back
            // unchanged.
            return kod;
        }
        /// <summary>
        /// Linear search of the current content, then the rift maps; returns null when neither has
        /// the number.
        /// </summary>
        public static HaritaTanimi Bul(int no)
        {
            foreach (var h in Hepsi) if (h.No == no) return h;
            foreach (var h in Yariklar) if (h.No == no) return h;
            return null;
        }
        /// <summary>Taraf → ev haritası.</summary>
        public static int EvHaritasi(byte taraf) { return (taraf >= 1 && taraf <= Taraflar.Sayi) ? Evler[taraf - 1] : 1; }
        public static bool EvSektoru(int no) { return Array.IndexOf(Evler, no) >= 0; }
        /// <summary>
        /// Rift maps are 12000×8000 with one gate whose target is 0, which `Rota` skips, so routing
        /// never enters or leaves a rift.
        /// </summary>
        private static HaritaTanimi YarikHaritasi(int kademe, string kod, string ad)
        {
            return new HaritaTanimi { No = 100 + kademe, Kod = kod, Ad = ad, Taraf = 0, MinSeviye = 1, PvP = false,
                Palet = HaritaPaleti.Karanlik, Genislik = 12000, Yukseklik = 8000,
                Kapilar = new[] { new KapiTanimi(1400, 4000, 0, 0, 0) } };
        }
        /// <summary>Çift yönlü geçit: a↔b; varış noktası her iki haritanın da İÇİNE çekilir.</summary>
        private static void Bagla(Dictionary<int, HaritaTanimi> s, int a, int ax, int ay, int b, int bx, int by, byte surum = 0)
        {
            // `Iceri` is called once per axis; both calls use the target map's size, not the
            // source's.
            KapiEkle(s[a], ax, ay, b, Iceri(s[b], bx, by, true), Iceri(s[b], bx, by, false), surum);
            KapiEkle(s[b], bx, by, a, Iceri(s[a], ax, ay, true), Iceri(s[a], ax, ay, false), surum);
        }
        /// <summary>
        /// Returns one coordinate of (x,y) moved 200 units toward the centre of h. E.g. 21000×13000
        /// and (10500,1300): the centre is (10500,6500), dx=0, dy=5200, so the result is
        /// (10500,1500).
        /// </summary>
        private static int Iceri(HaritaTanimi h, int x, int y, bool xMi)
        {
            double dx = h.Genislik / 2.0 - x, dy = h.Yukseklik / 2.0 - y;
            double d = Math.Sqrt(dx * dx + dy * dy);
            // A point within one unit of the centre is returned unmoved, which also avoids
            // dividing by zero.
            if (d < 1) return xMi ? x : y;
            return xMi ? x + (int)Math.Round(dx / d * 200) : y + (int)Math.Round(dy / d * 200);
        }
        private static void KapiEkle(HaritaTanimi h, int x, int y, int hedef, int hx, int hy, byte surum = 0)
        {
            // Builds a new array instead of writing into the old one, so any array shared with a
            // copy from `Kopya` is not altered.
            var l = new List<KapiTanimi>(h.Kapilar); l.Add(new KapiTanimi(x, y, hedef, hx, hy, surum)); h.Kapilar = l.ToArray();
        }

        /// <summary>
        /// Gates in the object initialisers are one-way; reverse links and cross-arm links are
        /// added later with `Bagla`, and the list is sorted by number before returning.
        /// </summary>
        private static HaritaTanimi[] Olustur()
        {
            string[] kod = { "ÖTK", "ÖRS", "IŞK", "YZT" };
            string[] ad = { "Ötüken Kalesi", "Örs İstasyonu", "Işıkevi", "Yazıt Hisarı" };
            string[] akKod = { "BZK", "KZL", "ALT", "TRN" };
            string[] akAd = { "Bozkır Akıntısı", "Kızıl Ocaklar", "Altın Tarlalar", "Turna Yolu" };
            string[] snKod = { "KRT", "DMR", "GNŞ", "TŞE" };
            string[] snAd = { "Kurt Geçidi", "Demir Sınır", "Güneş Kapısı", "Taş Eşik" };
            string[] yyKod = { "YEL", "CVH", "ÇİĞ", "BLB" };
            string[] yyAd = { "Yel Yaylası", "Cevher Yatağı", "Çiğ Bahçeleri", "Balbal Sırası" };
            string[] drKod = { "TNR", "KRK", "AYG", "KYP" };
            string[] drAd = { "Tanrıdağ Eteği", "Körük Derinliği", "Ay Gölü", "Kayıp Arşiv" };
            var pal = new[] { HaritaPaleti.Gokboru, HaritaPaleti.Demirkapi, HaritaPaleti.Aycinar, HaritaPaleti.Bengutas };
            var list = new List<HaritaTanimi>();
            // Arm loop: index i creates side i+1's home, current and border maps.
            for (int i = 0; i < 4; i++)
            {
                byte taraf = (byte)(i + 1);
                int ev = Evler[i], ak = Akintilar[i], sn = Sinirlar[i], ok = OrtaKusak[i];
                // sınır: sol geçit akıntı, sağ geçit orta kuşak; ilk üç kolda komşu sınırlara da geçit
                var evK = new List<KapiTanimi> { new KapiTanimi(1500, Ort, ak, G - 1700, Ort),
                                                 new KapiTanimi(G - 1500, Ort, ok, 1700, Ort) };
                // The first three arms form a triangle of border maps: for i=0 the top gate leads
                // to `Sinirlar[1]` (6) and the bottom gate to `Sinirlar[2]` (9). The fourth arm's
                // border, 16, is joined later by `Bagla`.
                if (i < 3)
                {
                    // Top gate arrives near the target's bottom (y 11500), where that map's gate
                    // back to this one sits.
                    evK.Add(new KapiTanimi(10500, 1300, Sinirlar[(i + 1) % 3], 10500, 11500));
                    evK.Add(new KapiTanimi(10500, 11700, Sinirlar[(i + 2) % 3], 10500, 1500));
                }
                // Home map: one gate on the right into the current; the station is near the left
                // edge.
                list.Add(new HaritaTanimi { No = ev, Kod = kod[i], Ad = ad[i], Taraf = taraf, MinSeviye = 1,
                    Bolge = Bolge.Ic, IstasyonX = 2600, IstasyonY = Ort, Palet = pal[i],
                    Kapilar = new[] { new KapiTanimi(G - 1500, Ort, ak, 1700, Ort) },
                    Kayalar = new[] { new KayaDogumu(Maden.Zegronit, 22, 10500, Ort, 9000) },
                    Npcler = new[] { new NpcDogumu(101, 34, 10500, Ort, 9500), new NpcDogumu(102, 6, 17000, Ort, 2600) } });
                // Current map: left gate back home, right gate on to the border.
                list.Add(new HaritaTanimi { No = ak, Kod = akKod[i], Ad = akAd[i], Taraf = taraf, MinSeviye = 4,
                    Palet = pal[i], Bolge = Bolge.Ic,
                    Kapilar = new KapiTanimi[] { new KapiTanimi(1500, Ort, ev, G - 1700, Ort), new KapiTanimi(G - 1500, Ort, sn, 1700, Ort) },
                    Kayalar = new[] { new KayaDogumu(Maden.Zegronit, 16, 10500, Ort, 9000),
                        new KayaDogumu(Maden.Kuvarsit, 8, 16000, Ort, 3500) },
                    Npcler = new[] { new NpcDogumu(101, 14, 10500, Ort, 9500), new NpcDogumu(102, 26, 10500, Ort, 9000),
                        new NpcDogumu(103, 8, 16000, Ort, 3500) } });
                // Border map: first PvP step of the arm, with the gate list assembled above.
                list.Add(new HaritaTanimi { No = sn, Kod = snKod[i], Ad = snAd[i], Taraf = taraf, MinSeviye = 10, PvP = true,
                    Palet = pal[i], Bolge = Bolge.Sinir, Kapilar = evK.ToArray(),
                    Kayalar = new[] { new KayaDogumu(Maden.Zegronit, 8, 10500, Ort, 9000),
                        new KayaDogumu(Maden.Kuvarsit, 12, 10500, Ort, 9000) },
                    Npcler = new[] { new NpcDogumu(102, 10, 10500, Ort, 9000), new NpcDogumu(103, 22, 10500, Ort, 9000),
                        new NpcDogumu(104, 6, 16000, Ort, 3500) } });
            }
            // Orta kuşak: tarafsız, pvp serbest koridorlar (Zegronit yok).
            string[] okKod = { "OKB", "OKK", "OKG", "OKD" };
            string[] okAd = { "Orta Kuşak · Batı", "Orta Kuşak · Kuzey", "Orta Kuşak · Güney", "Orta Kuşak · Doğu" };
            int[] okEv = { 9000, 3000, 15000, 12000 };                           // Karanlık Sınırı'ndaki varış y'leri
            // Middle belt: left gate to the arm's border, the same three-way triangle as the
            // borders for i<3, and a right gate into the dark border.
            for (int i = 0; i < 4; i++)
            {
                var kap = new List<KapiTanimi> { new KapiTanimi(1500, Ort, Sinirlar[i], G - 1700, Ort) };
                if (i < 3)
                {
                    kap.Add(new KapiTanimi(10500, 1300, OrtaKusak[(i + 1) % 3], 10500, 11500));
                    kap.Add(new KapiTanimi(10500, 11700, OrtaKusak[(i + 2) % 3], 10500, 1500));
                }
                // The arrival y comes from `okEv`, which matches the y of the dark border's gate
                // back to this map, e.g. 11000... map 10 arrives at 9000 beside the gate at (1500,
                // 9000).
                kap.Add(new KapiTanimi(G - 1500, Ort, KaranlikSiniri, 1700, okEv[i]));      // Karanlık Sınırı'na geçit
                list.Add(new HaritaTanimi { No = OrtaKusak[i], Kod = okKod[i], Ad = okAd[i], Taraf = 0, MinSeviye = 15,
                    PvP = true, Palet = HaritaPaleti.Orta, Bolge = Bolge.OrtaKusak,
                    TonKaydir = i == 3 ? 0.06f : 0f, Kapilar = kap.ToArray(),
                    Kayalar = new[] { new KayaDogumu(Maden.Kuvarsit, 10, 10500, Ort, 9000), new KayaDogumu(Maden.Plazmit, 9, 10500, Ort, 9000) },
                    Npcler = new[] { new NpcDogumu(103, 15, 10500, Ort, 9000), new NpcDogumu(104, 18, 10500, Ort, 9000), new NpcDogumu(105, 5, 16000, Ort, 3000) } });
            }
            // Karanlık Sınırı: orta kuşağın arkası; yalnız plazmit. Dört giriş, her biri bir orta kuşak haritasından.
            list.Add(new HaritaTanimi { No = KaranlikSiniri, Kod = "KSN", Ad = "Karanlık Sınırı", Taraf = 0,
                MinSeviye = 22, PvP = true, Palet = HaritaPaleti.Karanlik, Bolge = Bolge.KaranlikSiniri,
                Genislik = 28000, Yukseklik = 18000,
                Kapilar = new KapiTanimi[] { new KapiTanimi(1500, 9000, 10, G - 1700, Ort),
                                             new KapiTanimi(1500, 3000, 11, G - 1700, Ort),
                                             new KapiTanimi(1500, 15000, 12, G - 1700, Ort),
                                             new KapiTanimi(1500, 12000, 17, G - 1700, Ort) },
                Kayalar = new[] { new KayaDogumu(Maden.Plazmit, 16, 14000, 9000, 12000) },
                Npcler = new[] { new NpcDogumu(104, 20, 14000, 9000, 12000), new NpcDogumu(105, 14, 14000, 9000, 11000),
                                         new NpcDogumu(106, 1, 19000, 9000, 600) } });

            // Her taraf bir yayla + bir derinlik
            int[][] yaylaNpc = { new[] { 16, 30, 4 }, new[] { 8, 16, 4 }, new[] { 10, 22, 6 }, new[] { 8, 18, 12 } };
            int[][] yaylaKaya = { new[] { 18, 10 }, new[] { 34, 20 }, new[] { 14, 22 }, new[] { 18, 14 } };
            int[][] derinlikNpc = { new[] { 22, 12, 2 }, new[] { 14, 18, 3 }, new[] { 16, 16, 2 }, new[] { 18, 14, 4 } };
            int[][] derinlikKaya = { new[] { 12, 4 }, new[] { 18, 8 }, new[] { 16, 5 }, new[] { 12, 6 } };
            string[] yaylaOzellik = { "Kalabalık ve hızlı sürü; seri av", "Maden zengini: geniş kaya yatakları",
                             "Kaya bahçeleri; dengeli av", "Menzilli sürü hattı; bol deneyim" };
            // Highlands and depths are created without gates; they get theirs only from the
            // `Bagla` calls after the list is built.
            for (int i = 0; i < 4; i++)
            {
                byte taraf = (byte)(i + 1);
                // Only the second arm's highland gets a mining multiplier of 1.25, which matches
                // its "mineral rich" description.
                list.Add(new HaritaTanimi { No = Yaylalar[i], Kod = yyKod[i], Ad = yyAd[i], Taraf = taraf, MinSeviye = 7,
                    Palet = pal[i], Bolge = Bolge.Ic, TonKaydir = 0.07f, Yogunluk = 0.8f, MadenCarpani = i == 1 ? 1.25 : 1.0,
                    Ozellik = yaylaOzellik[i],
                    Kayalar = new[] { new KayaDogumu(Maden.Zegronit, yaylaKaya[i][0], 10500, Ort, 9000),
                        new KayaDogumu(Maden.Kuvarsit, yaylaKaya[i][1], 10500, 4200, 5200) },
                    Npcler = new[] { new NpcDogumu(101, yaylaNpc[i][0], 10500, Ort, 9500), new NpcDogumu(102, yaylaNpc[i][1], 10500, Ort, 9000),
                        new NpcDogumu(103, yaylaNpc[i][2], 10500, 3600, 3600) } });
                list.Add(new HaritaTanimi { No = Derinlikler[i], Kod = drKod[i], Ad = drAd[i], Taraf = taraf, MinSeviye = 13,
                    Palet = pal[i], Bolge = Bolge.Ic, TonKaydir = -0.08f, Yogunluk = 1.3f,
                    Ozellik = "Pilot savaşı yok; zorlu sürü ve nadir maden",
                    Kayalar = new[] { new KayaDogumu(Maden.Kuvarsit, derinlikKaya[i][0], 10500, Ort, 9000),
                        new KayaDogumu(Maden.Plazmit, derinlikKaya[i][1], 10500, 9400, 3200) },
                    Npcler = new[] { new NpcDogumu(103, derinlikNpc[i][0], 10500, Ort, 9000), new NpcDogumu(104, derinlikNpc[i][1], 10500, Ort, 9000),
                        new NpcDogumu(105, derinlikNpc[i][2], 10500, 9400, 2600) } });
            }

            // Altınoluk: maden zengini er meydanı; ulca taşınır
            list.Add(new HaritaTanimi { No = 26, Kod = "ALO", Ad = "Altınoluk", Taraf = 0, MinSeviye = 20, PvP = true,
                Palet = HaritaPaleti.Altinoluk, Bolge = Bolge.ErMeydani, Genislik = 24000, Yukseklik = 15000, OyuncuSiniri = 60,
                UlcaTasinir = true, OdulCarpani = 1.5, MadenCarpani = 2.0, KutuCarpani = 1.5, OnurCarpani = 1.5,
                Ozellik = "Maden zengini er meydanı: maden ×2",
                Kayalar = new[] { new KayaDogumu(Maden.Plazmit, 26, 12000, 7500, 6500), new KayaDogumu(Maden.Kuvarsit, 22, 12000, 7500, 10500),
                    new KayaDogumu(Maden.Plazmit, 10, 19500, 3200, 2400) },
                Npcler = new[] { new NpcDogumu(104, 14, 12000, 7500, 10000), new NpcDogumu(105, 10, 12000, 7500, 9000),
                    new NpcDogumu(107, 8, 12000, 7500, 6000) } });
            // Yelbegen İni: yedi başlı patron ve bekçileri
            list.Add(new HaritaTanimi { No = 27, Kod = "YLB", Ad = "Yelbegen İni", Taraf = 0, MinSeviye = 20, PvP = true,
                Palet = HaritaPaleti.Yelbegen, Bolge = Bolge.ErMeydani, Genislik = 24000, Yukseklik = 15000, OyuncuSiniri = 60,
                UlcaTasinir = true, OdulCarpani = 1.75, MadenCarpani = 1.5, KutuCarpani = 2.0, OnurCarpani = 1.5,
                Ozellik = "Patron avı: yedi başlı Yelbegen ve bekçileri, ganimet ×2",
                Kayalar = new[] { new KayaDogumu(Maden.Kuvarsit, 12, 12000, 7500, 10000), new KayaDogumu(Maden.Plazmit, 10, 12000, 7500, 9000) },
                Npcler = new[] { new NpcDogumu(105, 12, 12000, 7500, 9500), new NpcDogumu(107, 14, 12000, 7500, 9500),
                    new NpcDogumu(108, 4, 15500, 7500, 2600), new NpcDogumu(109, 1, 15500, 7500, 500) } });
            // Kılıç Boğazı: dar ve uzun er meydanı
            list.Add(new HaritaTanimi { No = 28, Kod = "KLÇ", Ad = "Kılıç Boğazı", Taraf = 0, MinSeviye = 20, PvP = true,
                Palet = HaritaPaleti.Kilic, Bolge = Bolge.ErMeydani, Genislik = 30000, Yukseklik = 7000, OyuncuSiniri = 60,
                UlcaTasinir = true, OdulCarpani = 1.5, MadenCarpani = 1.5, KutuCarpani = 1.5, OnurCarpani = 2.0,
                Ozellik = "Dar boğaz: kaçacak yer yok, onur ×2",
                Kayalar = new[] { new KayaDogumu(Maden.Plazmit, 8, 9000, 3500, 2600), new KayaDogumu(Maden.Plazmit, 8, 21000, 3500, 2600),
                    new KayaDogumu(Maden.Kuvarsit, 12, 15000, 3500, 3000) },
                Npcler = new[] { new NpcDogumu(107, 9, 8000, 3500, 2800), new NpcDogumu(105, 8, 15000, 3500, 3000),
                    new NpcDogumu(107, 9, 22000, 3500, 2800), new NpcDogumu(108, 3, 15000, 3500, 2200) } });
            // KIZILELMA: galaksinin kalbi; Otağ, Tepegöz ve ulca toplama
            list.Add(new HaritaTanimi { No = Kizilelma, Kod = "KZE", Ad = "Kızılelma", Taraf = 0, MinSeviye = 25, PvP = true,
                Palet = HaritaPaleti.Kizilelma, Bolge = Bolge.Kizilelma, Genislik = 36000, Yukseklik = 24000, OyuncuSiniri = 80,
                UlcaToplanir = true, OtagX = 18000, OtagY = 12000,
                OdulCarpani = 3, MadenCarpani = 3, KutuCarpani = 3, OnurCarpani = 2.5,
                Ozellik = "Galaksinin kalbi: Otağ, Tepegöz, ödül ×3; kazanç Ulca'dır",
                Kayalar = new[] { new KayaDogumu(Maden.Plazmit, 30, 18000, 12000, 7000), new KayaDogumu(Maden.Kuvarsit, 20, 18000, 12000, 15000),
                    new KayaDogumu(Maden.Plazmit, 12, 27000, 6500, 2600), new KayaDogumu(Maden.Plazmit, 12, 9000, 17500, 2600) },
                Npcler = new[] { new NpcDogumu(105, 22, 18000, 12000, 15000), new NpcDogumu(107, 20, 18000, 12000, 14000),
                    new NpcDogumu(108, 12, 18000, 12000, 9000), new NpcDogumu(110, 1, 18000, 9400, 700) } });

            // Çift yönlü geçitler
            var s = new Dictionary<int, HaritaTanimi>();
            // Index by number; `Bagla` changes the same objects held in `list`, so the returned
            // array sees the added gates.
            foreach (var h in list) s[h.No] = h;
            for (int i = 0; i < 4; i++)
            {
                // Yayla/derinlik birer geçitle akıntının kuzey/güney ucuna bağlanır
                Bagla(s, Akintilar[i], 10500, 1300, Yaylalar[i], 10500, 11700);
                Bagla(s, Akintilar[i], 10500, 11700, Derinlikler[i], 10500, 1300);
            }
            // Joins the fourth arm's border and middle belt maps to their neighbours, which the
            // `i<3` triangles left out.
            Bagla(s, 16, 10500, 1300, 6, 5500, 11700);     // sınırlar arası
            Bagla(s, 16, 10500, 11700, 9, 5500, 11700);
            Bagla(s, 17, 10500, 1300, 11, 5500, 11700);    // orta kuşak arası
            Bagla(s, 17, 10500, 11700, 12, 5500, 11700);
            // Map 28 gets two entries, from 12 and from 17.
            Bagla(s, 10, 15500, 1300, 26, 1500, 7500);                // orta kuşaktan er meydanlarına
            Bagla(s, 11, 15500, 1300, 27, 1500, 7500);
            Bagla(s, 12, 15500, 1300, 28, 1500, 2000);
            Bagla(s, 17, 15500, 1300, 28, 1500, 5000);
            // Ring 26→27→28→26; each arena then gets a gate into the centre map.
            Bagla(s, 26, 12000, 13700, 27, 12000, 1300);              // ER MEYDANLARI zinciri
            Bagla(s, 27, 12000, 13700, 28, 10000, 1300);
            Bagla(s, 28, 20000, 5700, 26, 12000, 1300);               // ...halka kapanır
            Bagla(s, 26, 22500, 7500, Kizilelma, 18000, 1500);        // er meydanlarından KIZILELMA
            Bagla(s, 27, 22500, 7500, Kizilelma, 2500, 20000);
            Bagla(s, 28, 28500, 3500, Kizilelma, 33500, 20000);

            // Sürüm 1 geçitleri (Rota'da kapiSurumu ile süzülür)
            Bagla(s, 3, 5500, 1300, 16, 5500, 1300, 1);
            Bagla(s, 10, 5500, 11700, 17, 5500, 11700, 1);

            // Must run after all maps exist in `s`, since `Konumla` indexes the dictionary
            // directly. Rift maps are not in `s` and keep GX=GY=0.
            GalaksiYerlestir(s);
            // Sorted by number for the returned array; `Bul` does not rely on this order.
            list.Sort((a, b) => a.No.CompareTo(b.No));
            return list.ToArray();
        }
        // Kol açısı, yarıçap ve yan kayma ile galaksi konumu (0..1).
        private static void Konumla(int no, float aci, float r, float yan, Dictionary<int,HaritaTanimi> s)
        {
            // Polar placement around (0.5,0.5), with y subtracted so positive angles point up, and
            // `yan` as a sideways offset. E.g. 90°, r 0.48 gives (0.5, 0.02); adding yan 0.085 at
            // r 0.43 gives (0.415, 0.07).
            double a = aci * Math.PI / 180.0, x = 0.5 + Math.Cos(a) * r - Math.Sin(a) * yan, y = 0.5 - Math.Sin(a) * r - Math.Cos(a) * yan;
            s[no].GX = (float)x; s[no].GY = (float)y;
        }
        private static void GalaksiYerlestir(Dictionary<int,HaritaTanimi> s)
        {
            // Along each arm, radius grows from the middle belt (0.245) out to home (0.48); the
            // highland and depth sit at 0.43, on either side of the arm line.
            for (int i = 0; i < 4; i++)
            {
                float a = KolAcisi[i];
                Konumla(OrtaKusak[i], a, 0.245f, 0f, s);
                Konumla(Sinirlar[i], a, 0.325f, 0f, s);
                Konumla(Akintilar[i], a, 0.405f, 0f, s);
                Konumla(Evler[i], a, 0.48f, 0f, s);
                Konumla(Yaylalar[i], a, 0.43f, 0.085f, s);
                Konumla(Derinlikler[i], a, 0.43f, -0.085f, s);
            }
            Konumla(KaranlikSiniri, HalkaDugumAcisi, HalkaYaricapi, 0f, s);
            // Arenas take the first three arm angles at a small radius around the centre.
            for (int i = 0; i < 3; i++) Konumla(ErMeydanlari[i], KolAcisi[i], 0.095f, 0f, s);
            Konumla(Kizilelma, 0f, 0f, 0f, s);
        }
        /// <summary>
        /// Must stay below the arm arrays and `KolAcisi`, because static initialisers run in
        /// textual order and `Olustur` reads them.
        /// </summary>
        public static readonly HaritaTanimi[] Varsayilanlar = Olustur();
        /// <summary>En az rota: kapı sürümüne (Surum) göre; istenirse seviye/taraf sınırı da vardır.</summary>
        public static List<int> Rota(int bas, int son, int seviye = 0, byte taraf = 0, int kapiSurumu = 255)
        {
            // Breadth-first search, so the route uses the fewest gates. `onceki` stores each map's
            // predecessor, with 0 marking the start; this relies on no map being numbered 0.
            var onceki = new Dictionary<int, int> { { bas, 0 } }; var q = new Queue<int>(); q.Enqueue(bas);
            while (q.Count > 0)
            {
                // Stops as soon as the destination is dequeued; maps not found by `Bul` are passed
                // over.
                int n = q.Dequeue(); if (n == son) break;
                var h = Bul(n); if (h == null) continue;
                foreach (var k in h.Kapilar)
                {
                    // Gates are skipped when their target is 0 (rift gates), when their version is
                    // above `kapiSurumu`, or when the target was already reached.
                    if (k.HedefHarita == 0 || k.Surum > kapiSurumu || onceki.ContainsKey(k.HedefHarita)) continue;
                    var o = Bul(k.HedefHarita); if (o == null) continue;
                    if (seviye > 0 && o.MinSeviye > seviye) continue;            // kilitli harita geçilmez
                    // A route may pass another side's map only if that map is PvP; neutral maps
                    // (side 0) always pass. The starting map itself is not checked.
                    if (taraf != 0 && o.Taraf != 0 && o.Taraf != taraf && !o.PvP) continue;
                    onceki[k.HedefHarita] = n; q.Enqueue(k.HedefHarita);
                }
            }
            // An unreachable destination gives an empty list. E.g. `Rota(1,13)` gives
            // [1,2,3,10,13], but with `seviye` 15 map 13 (minimum 22) is locked and the result is
            // empty.
            var r = new List<int>(); if (!onceki.ContainsKey(son)) return r;
            // Walks predecessors back from `son`, then reverses; if `bas` equals `son`, the result
            // is just [bas].
            for (int n = son; n != 0; n = onceki[n]) { r.Add(n); if (n == bas) break; }
            r.Reverse(); return r;
        }
    }

    /// <summary>Görev çarkı ayarı: ağırlıklar, büyüklük, ulca kuralları — hepsi sunucu AYARLARI'ndan (derleme gerekmez).</summary>
    public sealed class GorevAyari
    {
        /// <summary>Dizileriyle birlikte kopya.</summary>
        public GorevAyari Kopya()
        {
            // Clones all three arrays, so tuning a copy's weights or counts leaves the source
            // unchanged.
            var o = (GorevAyari)MemberwiseClone();
            o.NpcAdet = (int[])NpcAdet.Clone(); o.Agirlik = (double[])Agirlik.Clone(); o.MeydanAgirlik = (double[])MeydanAgirlik.Clone();
            return o;
        }
        /// <summary>
        /// Five entries, read by index.
        /// </summary>
        public int[] NpcAdet = { 20, 15, 12, 10, 6 };
        public double KrediKatsayi = 1500, DeneyimKatsayi = 600;
        public double[] Agirlik = { 1.0, 0.8, 0.7, 1.4 };   // maden, Albaşı, Koncolos, er meydanı
        public int TamamKristal = 5, AlbastiAdet = 8, KoncolosAdet = 4, MeydanKaya = 5, MeydanPilot = 2, UlcaKredi = 150000, OtagSaniye = 60;
        /// <summary>
        /// Six weights, read by index.
        /// </summary>
        public double[] MeydanAgirlik = { 1.8, 2.0, 1.3, 1.9, 1.5, 1.8 };
    }
    /// <summary>Maden ayarı: rastgele kaya sayısı aralıkları, kaya yenilenme ve kazma süreleri.</summary>
    public sealed class MadenAyari
    {
        /// <summary>Dizileriyle birlikte kopya.</summary>
        public MadenAyari Kopya()
        {
            // `EnAz` and `EnCok` are duplicated so a copy's ranges can change independently of the
            // source.
            var o = (MadenAyari)MemberwiseClone();
            o.EnAz = (int[])EnAz.Clone(); o.EnCok = (int[])EnCok.Clone(); return o;
        }
        /// <summary>
        /// Paired with `EnCok` by index; in each pair the minimum does not exceed the maximum
        /// (5..8, 3..5, 2..3).
        /// </summary>
        public int[] EnAz = { 5, 3, 2 };
        public int[] EnCok = { 8, 5, 3 };
        public int KayaYenilenmeMs = 25000, KazmaMs = 3200;
        public double KutuKrediOrani = 0.5;
        public int KutuMadenCarpani = 2;
    }
}
