/*
 * Holds the shared game model: bit packing for the shot flag byte, campaign steps, ship, NPC and
 * ability definitions, the level curve and combat constants. Sefer, GemiSinifi and NpcTuru read
 * their live tables from Icerik.Simdi on every access and also declare a Varsayilanlar table;
 * their Kopya methods give an editable copy that leaves the shared entry untouched. Sefer.Hedef
 * turns a step into display text by looking up NpcTuru, Atolye and HaritaTanimi, and its Sektor
 * steps use the same hedef codes that SektorUyar checks. SeviyeEgrisi derives the level from total
 * experience by subtracting per-level costs.
 */
using System;

namespace Miteria.Ortak
{
    /// <summary>
    /// Bir atış mesajının bayrak baytı: alt iki bit bayraklar, 2–3. bitler salvo sırası (0–3),
    /// üst nibble görsel indis (0–15).
    /// </summary>
    public static class AtisBayragi
    {
        /// <summary>
        /// Both flag constants sit in bits 0–1, which Salvolu and Gorselli both leave intact.
        /// </summary>
        public const byte ArkaAci = 1;
        public const byte Kacindi = 2;

        /// <summary>
        /// Keeps the low nibble (flags and salvo order) and replaces the high nibble with gorsel
        /// masked to 0–15, so larger values wrap: bayrak 0x05 with gorsel 18 gives 18 &amp; 15 = 2
        /// and the result 0x25.
        /// </summary>
        public static byte Gorselli(byte bayrak, int gorsel)
        {
            return (byte)((bayrak & 0x0F) | ((gorsel & 0x0F) << 4));
        }

        /// <summary>
        /// Shifting right by four leaves only the high nibble, so the result is always 0–15 and the
        /// flag and salvo bits drop out.
        /// </summary>
        public static int Gorsel(byte bayrak)
        {
            return bayrak >> 4;
        }

        /// <summary>
        /// Clears bits 2–3 with ~0x0C, then writes sira masked to two bits, so only 0–3 fit and 5
        /// becomes 1. For example, bayrak 0x23 with sira 2 gives 0x23 | 0x08 = 0x2B, with the
        /// visual nibble and the flags unchanged.
        /// </summary>
        public static byte Salvolu(byte bayrak, int sira)
        {
            return (byte)((bayrak & ~0x0C) | ((sira & 3) << 2));
        }

        /// <summary>
        /// Reverses Salvolu: 0x2B &gt;&gt; 2 = 0x0A, and &amp; 3 gives 2.
        /// </summary>
        public static int SalvoSirasi(byte bayrak)
        {
            return (bayrak >> 2) & 3;
        }
    }

    /// <summary>Tek bir görev basamağı.</summary>
    public sealed class SeferAdimi
    {
        public string Baslik;
        public string Hikaye;
        public SeferTuru Tur;
        public ushort Hedef;          // NPC no / kaya türü / sektör no
        /// <summary>
        /// For Seviye steps Hedef builds its text from this value as the level. Sektor steps leave
        /// it out of the text.
        /// </summary>
        public int Gereken;
        public long Kredi;
        public long Deneyim;
        public int Kristal;
        /// <summary>
        /// A shallow clone is enough because every field is a value type or an immutable string, so
        /// the copy can be edited without changing the shared step.
        /// </summary>
        public SeferAdimi Kopya()
        {
            return (SeferAdimi)MemberwiseClone();
        }
    }

    /// <summary>Sefer modu: sırayla verilen görev basamakları ve ödülleri.</summary>
    public static class Sefer
    {
        /// <summary>
        /// Positional factory for the default rows. The argument order is baslik, hikaye, tur,
        /// hedef, gereken, kredi, deneyim, kristal.
        /// </summary>
        private static SeferAdimi A(string baslik, string hikaye, SeferTuru tur, ushort hedef,
                                     int gereken, long kredi, long deneyim, int kristal)
        {
            return new SeferAdimi { Baslik = baslik, Hikaye = hikaye, Tur = tur, Hedef = hedef,
                Gereken = gereken, Kredi = kredi, Deneyim = deneyim, Kristal = kristal };
        }

        /// <summary>Yayındaki geçerli adımlar.</summary>
        public static SeferAdimi[] Adimlar
        {
            // Not cached, so each access sees whatever step table Icerik.Simdi holds at that
            // moment.
            get { return Icerik.Simdi.Sefer; }
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside the current table. With 16 steps,
        /// Adim(16) and Adim(-1) both give null.
        /// </summary>
        public static SeferAdimi Adim(int i)
        {
            var a = Adimlar;
            return (i < 0 || i >= a.Length) ? null : a[i];
        }

        /// <summary>Oyuncunun o anki sektörü görevin aradığı sektör mü?</summary>
        public static bool SektorUyar(int haritaNo, byte taraf, ushort hedef)
        {
            // taraf is 1-based. Values 1 to Taraflar.Sayi become indexes 0 to Sayi−1, and anything
            // else, including 0, falls back to index 0 rather than failing.
            int t = (taraf >= 1 && taraf <= Taraflar.Sayi) ? taraf - 1 : 0;
            // hedef is a sector code, not a map number. Codes 2 and 3 compare against the side's
            // own entry in Akintilar or Sinirlar, 10 matches any map in OrtaKusak, 13 is one map
            // for every side, and any other code is false.
            switch (hedef)
            {
                case 2:  return haritaNo == HaritaTanimi.Akintilar[t];
                case 3:  return haritaNo == HaritaTanimi.Sinirlar[t];
                case 10: return Array.IndexOf(HaritaTanimi.OrtaKusak, haritaNo) >= 0;
                case 13: return haritaNo == HaritaTanimi.KaranlikSiniri;
                default: return false;
            }
        }

        public static string SektorAdi(byte taraf, ushort hedef)
        {
            // Uses the same side mapping and codes as SektorUyar, so the shown name and the check
            // refer to the same map. A map that HaritaTanimi.Bul cannot find shows as a question
            // mark.
            int t = (taraf >= 1 && taraf <= Taraflar.Sayi) ? taraf - 1 : 0;
            switch (hedef)
            {
                case 2: { var h = HaritaTanimi.Bul(HaritaTanimi.Akintilar[t]); return h != null ? h.Ad : "?"; }
                case 3: { var h = HaritaTanimi.Bul(HaritaTanimi.Sinirlar[t]); return h != null ? h.Ad : "?"; }
                case 13: { var h = HaritaTanimi.Bul(HaritaTanimi.KaranlikSiniri); return h != null ? h.Ad : "?"; }
                // Code 10 spans several maps, so it gets a fixed name instead of a lookup.
                case 10: return "Orta Kuşak";
                default: return "?";
            }
        }

        /// <summary>Adımın oyuncuya gösterilecek hedef metni.</summary>
        public static string Hedef(SeferAdimi a, byte taraf)
        {
            // Text is built from Gereken and Hedef according to Tur. The first default step
            // (NpcDusur, Hedef 101, Gereken 5) becomes 5 Kıvılcım düşür when the NPC table holds
            // entry 101.
            switch (a.Tur)
            {
                // An NPC number missing from the current table falls back to a generic name
                // instead of failing on null.
                case SeferTuru.NpcDusur:  return a.Gereken + " " + (NpcTuru.Bul(a.Hedef) != null
                                                        ? NpcTuru.Bul(a.Hedef).Ad : "Karanlık gemisi") + " düşür";
                // Hedef is narrowed to a byte before the cast to Maden, so only its low byte
                // selects the ore.
                case SeferTuru.KayaKaz:   return a.Gereken + " " + Atolye.MadenAdi((Maden)(byte)a.Hedef) + " kayası kaz";
                case SeferTuru.KutuTopla: return a.Gereken + " kargo kutusu topla";
                case SeferTuru.PilotDusur: return a.Gereken + " düşman pilot düşür";
                // The level shown comes from Gereken; Hedef is not read for this type.
                case SeferTuru.Seviye:    return a.Gereken + ". seviyeye ulaş";
                case SeferTuru.GemiSayisi: return a.Gereken + " gemiye sahip ol";
                // Gereken is not shown here; the sector name comes from the hedef code via
                // SektorAdi.
                case SeferTuru.Sektor:    return SektorAdi(taraf, a.Hedef) + " sektörüne geç";
                case SeferTuru.Yarik:     return a.Gereken + " yarık kapat";
                default:                  return "?";
            }
        }

        /// <summary>Varsayılan sefer adımları.</summary>
        public static readonly SeferAdimi[] Varsayilanlar =
        {
            A("İlk ışık", "Komutan: \"Kıyıdaki Kıvılcımlar zararsız görünür ama sürünün gözleridir. Beşini indir, nişanını görelim.\"",
                SeferTuru.NpcDusur, 101, 5, 2000, 900, 5),
            A("Toprağın sesi", "Atölye ustası: \"Gemi kredisiyle değil madeniyle uçar. Bana üç Zegronit kayası getir.\"",
                SeferTuru.KayaKaz, 0, 3, 2500, 1100, 0),
            A("Ganimet", "Düşen her Karanlık bir şey bırakır. İki kargo kutusunu topla; kutuyu kim önce alırsa onundur.",
                SeferTuru.KutuTopla, 0, 2, 3000, 1300, 5),
            A("Kanat açmak", "Komutan: \"Dördüncü seviyeye ulaşınca seni ikinci sektöre salarız. Avlanmaya devam.\"",
                SeferTuru.Seviye, 4, 4, 5000, 0, 5),
            A("Akıntıya karşı", "Ev sektörünün doğu kapısından geç: ikinci sektörde sürü daha kalabalık, ödül daha büyük.",
                SeferTuru.Sektor, 2, 1, 6000, 2500, 0),
            A("Sürüngen yuvası", "İkinci sektörde Sürüngenler kervanlara saldırıyor. On tanesini düşür.",
                SeferTuru.NpcDusur, 102, 10, 9000, 4500, 5),
            A("Kendi gemin", "Tersane ustası: \"Doğan küçük ama çevik. Mağazadan (P) ikinci gemini al, hangarda (H) ona geç.\"",
                SeferTuru.GemiSayisi, 0, 2, 10000, 3000, 10),
            A("Kuvarsit damarı", "Ağır lazerler Kuvarsit ister. İkinci sektörün derinlerinde beş Kuvarsit kayası kaz.",
                SeferTuru.KayaKaz, 1, 5, 12000, 6000, 0),
            A("Dikenli tel", "Dikenler uzaktan vurur; arkalarına dolan, kalkanına güven. Sekiz Diken düşür.",
                SeferTuru.NpcDusur, 103, 8, 16000, 9000, 5),
            A("Onuncu basamak", "Komutan: \"Onuncu seviyede sınır sektörü açılır. Orada pilotlar da birbirini vurur; hazır ol.\"",
                SeferTuru.Seviye, 10, 10, 20000, 0, 10),
            A("Sınır boyu", "Üçüncü sektöre geç: güçlerin sınırı burası. Güvenli bölgeden çıkınca savaş serbest.",
                SeferTuru.Sektor, 3, 1, 22000, 10000, 0),
            A("Yarığın ağzı", "Mağazadan bir Alfa anahtarı al, grubunla bir yarık aç ve sonuna kadar dayan.",
                SeferTuru.Yarik, 0, 1, 30000, 15000, 10),
            A("Yutucu", "Yutucular kalkanı içer. Altı tanesini indir; Temren mühimmatı işini kolaylaştırır.",
                SeferTuru.NpcDusur, 104, 6, 36000, 20000, 5),
            A("Orta Kuşak'ın kapısı", "On beşinci seviyeye ulaş: Orta Kuşak'a giden yol seni bekliyor.",
                SeferTuru.Seviye, 15, 15, 45000, 0, 10),
            A("Güçlerin meydanı", "Sınır sektörünün en uzak kapısından Orta Kuşak'a geç. Orada bütün taraflar ve daha karanlık şeyler var.",
                SeferTuru.Sektor, 10, 1, 50000, 25000, 0),
            A("Kara büyü", "Karabüyüler alan hasarı vurur; dağınık uç. Üç tanesini düşür ve seferini tamamla.",
                SeferTuru.NpcDusur, 105, 3, 80000, 40000, 30)
        };
    }

    /// <summary>Oyuncu gemisi sınıfı.</summary>
    public sealed class GemiSinifi
    {
        public ushort No;
        public string Ad;
        public byte Seviye;
        public int Govde;
        public byte KalkanYuvasi;
        public byte LazerYuvasi;
        public byte EkYuva;
        public byte Eslikci;
        public int Hiz;                              // piksel/sn

        /// <summary>
        /// Credit price. The premium hulls in the defaults leave it 0 and set Kristal instead, and
        /// Kırlangıç has neither.
        /// </summary>
        public long Fiyat;
        public int Kristal;                            // >0 ise premium
        public ushort Model;                          // istemcinin çizim tablosu; boşsa No
        /// <summary>
        /// Bonuses are fractions: Atmaca's 0.06 is the 6 % its description states.
        /// </summary>
        public double HasarBonus;
        public double KalkanBonus;
        public double KalkanDolumCarpani = 1d;
        /// <summary>
        /// Defaults to Savas.KalkanDolmaGecikmesiMs (6000). In the default table only Hüma
        /// overrides it, with 2500.
        /// </summary>
        public int KalkanDolumGecikmeMs = Savas.KalkanDolmaGecikmesiMs;        // hasardan sonraki bekleme
        /// <summary>
        /// Multipliers default to 1, meaning no change. The descriptions restate them as
        /// percentages, e.g. 0.85 as Itki 15 % more often, and AtisAralikCarpani 0.96 as fire 4 %
        /// more often (1 − 0.96).
        /// </summary>
        public double ItkiBeklemeCarpani = 1d;
        public double RoketBeklemeCarpani = 1d;
        public double AtisAralikCarpani = 1d;          // düşük = daha sık atış
        public float Olcek = 1f;                       // görsel ölçek
        public uint Parlama;
        /// <summary>
        /// Derived from Kristal, so a crystal price alone makes a ship premium; there is no
        /// separate flag to keep in step.
        /// </summary>
        public bool Premium { get { return Kristal > 0; } }
        public bool ArkaAciKorumasi;                  // arkadan vurulunca ek hasar almaz
        public string Ozellik;
        public string OzellikAciklama;

        /// <summary>
        /// A zero Model means the ship draws with its own number. Tulpar (No 7, Model 2) is drawn
        /// with model 2.
        /// </summary>
        public ushort ModelNo { get { return Model != 0 ? Model : No; } }

        /// <summary>Yayındaki gemi tablosu.</summary>
        public static GemiSinifi[] Hepsi { get { return Icerik.Simdi.Gemiler; } }

        /// <summary>
        /// Linear search of the current table. An unknown number yields the first entry rather than
        /// null, unlike NpcTuru.Bul and YetenekTanimi.Bul.
        /// </summary>
        public static GemiSinifi Bul(int no)
        {
            var a = Hepsi;
            foreach (var g in a)
                if (g.No == no) return g;
            return a[0];
        }

        /// <summary>
        /// A shallow clone suffices since every field is a value type or a string.
        /// </summary>
        public GemiSinifi Kopya()
        {
            return (GemiSinifi)MemberwiseClone();
        }

        /// <summary>Varsayılan gemi tablosu.</summary>
        public static readonly GemiSinifi[] Varsayilanlar =
        {
            new GemiSinifi { No = 1, Ad = "Kırlangıç", AtisAralikCarpani = 1d, Seviye = 1, Govde = 4000,
                KalkanYuvasi = 1, LazerYuvasi = 1, EkYuva = 1, Eslikci = 0, Hiz = 480, Fiyat = 0,
                Ozellik = "Çaylak Kanadı",
                OzellikAciklama = "Hafif ve çevik ilk gemi; özel bir üstünlüğü yoktur." },
            new GemiSinifi { No = 2, Ad = "Doğan", AtisAralikCarpani = 0.96, RoketBeklemeCarpani = 0.97, Seviye = 5, Govde = 9000,
                KalkanYuvasi = 2, LazerYuvasi = 3, EkYuva = 2, Eslikci = 1, Hiz = 530, Fiyat = 35000,
                ItkiBeklemeCarpani = 0.85, Ozellik = "Süzülüş",
                OzellikAciklama = "İtki %15 daha sık kullanılır. Atış %4 daha sık." },
            new GemiSinifi { No = 3, Ad = "Atmaca", AtisAralikCarpani = 0.92, RoketBeklemeCarpani = 0.94, Seviye = 10, Govde = 18000,
                KalkanYuvasi = 4, LazerYuvasi = 5, EkYuva = 2, Eslikci = 2, Hiz = 580, Fiyat = 800000,
                HasarBonus = 0.06, Ozellik = "Pençe",
                OzellikAciklama = "Lazer hasarı %6 fazladır. Atış %8 daha sık." },
            new GemiSinifi { No = 4, Ad = "Kartal", AtisAralikCarpani = 0.88, RoketBeklemeCarpani = 0.91, Seviye = 15, Govde = 32000,
                KalkanYuvasi = 6, LazerYuvasi = 7, EkYuva = 3, Eslikci = 3, Hiz = 620, Fiyat = 4500000,
                KalkanBonus = 0.08, HasarBonus = 0.04, Ozellik = "Geniş Kanat",
                OzellikAciklama = "Kalkan %8, lazer hasarı %4 fazladır. Atış %12 daha sık." },
            new GemiSinifi { No = 5, Ad = "Toygar", AtisAralikCarpani = 0.84, RoketBeklemeCarpani = 0.88, Seviye = 20, Govde = 52000,
                KalkanYuvasi = 9, LazerYuvasi = 8, EkYuva = 3, Eslikci = 4, Hiz = 650, Fiyat = 15000000,
                KalkanBonus = 0.12, KalkanDolumCarpani = 1.5, Ozellik = "Demir Tüy",
                OzellikAciklama = "Kalkan %12 güçlüdür ve bir buçuk kat hızlı dolar. Atış %16 daha sık." },
            new GemiSinifi { No = 6, Ad = "Simurg", AtisAralikCarpani = 0.8, Seviye = 25, Govde = 75000,
                KalkanYuvasi = 10, LazerYuvasi = 10, EkYuva = 4, Eslikci = 5, Hiz = 690, Fiyat = 38000000,
                HasarBonus = 0.1, KalkanBonus = 0.1, RoketBeklemeCarpani = 0.85, Ozellik = "Otuz Kuş",
                OzellikAciklama = "Hasar ve kalkan %10 fazladır; roketler %15 daha sık ateşlenir. Atış %20 daha sık." },
            new GemiSinifi { No = 7, Ad = "Tulpar", AtisAralikCarpani = 0.88, RoketBeklemeCarpani = 0.92, Seviye = 5, Govde = 16000,
                KalkanYuvasi = 4, LazerYuvasi = 4, EkYuva = 2, Eslikci = 2, Hiz = 720, Kristal = 1000,
                Model = 2, Olcek = 1.15f, Parlama = 0xFFD86Au, ItkiBeklemeCarpani = 0.5, Ozellik = "Yel Koşusu",
                OzellikAciklama = "Kademesinin açık ara en hızlı gövdesi; İtki iki kat sık kullanılır. Atış %12 daha sık." },
            new GemiSinifi { No = 8, Ad = "Hüma", AtisAralikCarpani = 0.84, RoketBeklemeCarpani = 0.88, Seviye = 10, Govde = 34000,
                KalkanYuvasi = 8, LazerYuvasi = 6, EkYuva = 3, Eslikci = 3, Hiz = 680, Kristal = 2500,
                Model = 3, Olcek = 1.2f, Parlama = 0x9FE8FFu, KalkanBonus = 0.22, KalkanDolumCarpani = 2d,
                KalkanDolumGecikmeMs = 2500, Ozellik = "Hüma'nın Gölgesi",
                OzellikAciklama = "Kalkan %22 güçlüdür; hasar aldıktan 2,5 saniye sonra iki kat hızla dolar. Atış %16 daha sık." },
            new GemiSinifi { No = 9, Ad = "Konrul", AtisAralikCarpani = 0.76, Seviye = 15, Govde = 48000,
                KalkanYuvasi = 7, LazerYuvasi = 9, EkYuva = 3, Eslikci = 4, Hiz = 720, Kristal = 5000,
                Model = 4, Olcek = 1.2f, Parlama = 0xFF6A3Au, HasarBonus = 0.22, RoketBeklemeCarpani = 0.7,
                Ozellik = "Kor Yürek",
                OzellikAciklama = "Lazer hasarı %22 fazladır; roketler %30 daha sık ateşlenir. Atış %24 daha sık." },
            new GemiSinifi { No = 10, Ad = "Öksökö", AtisAralikCarpani = 0.72, RoketBeklemeCarpani = 0.8, Seviye = 20, Govde = 90000,
                KalkanYuvasi = 12, LazerYuvasi = 12, EkYuva = 4, Eslikci = 5, Hiz = 760, Kristal = 6500,
                Model = 6, Olcek = 1.25f, Parlama = 0xE0B0FFu, HasarBonus = 0.2, KalkanBonus = 0.2,
                ArkaAciKorumasi = true, Ozellik = "Çift Baş",
                OzellikAciklama = "Hasar ve kalkan %20 fazladır; çift başlı kartal arkasını da görür, arkadan vurulunca ek hasar almaz. Atış %28, roketler %20 daha sık." }
        };
    }

    /// <summary>NPC türü tanımı (düşman ve patronlar).</summary>
    public sealed class NpcTuru
    {
        public ushort No;
        public string Ad;
        public byte Seviye;
        public int Govde;
        public int Kalkan;
        public int Hasar;
        public int Menzil;
        public int Hiz;
        public int SaldirganlikYaricapi;
        public NpcDavranisi Davranis;
        public int Deneyim;
        public int Kredi;
        public float Boy;
        /// <summary>
        /// Holds three amounts, one per index. It is allocated by default, so an entry built
        /// without it still has an array.
        /// </summary>
        public int[] MadenDususu = new int[3];
        /// <summary>
        /// Applies to every type that does not set KutuSansi. The three Patron types in the
        /// defaults use 1.
        /// </summary>
        public double KutuSansi = 0.30;
        public ushort Model;
        public uint Parlama;
        /// <summary>
        /// Zero unless set. In the defaults only the Patron types set it, from 600000 to 1200000
        /// ms.
        /// </summary>
        public int YenidenDogmaMs;

        /// <summary>
        /// Albastı (107) sets Model 102 and so draws with Sürüngen's model; a zero Model uses the
        /// type's own number.
        /// </summary>
        public ushort ModelNo { get { return Model != 0 ? Model : No; } }

        /// <summary>Yayındaki NPC tablosu.</summary>
        public static NpcTuru[] Hepsi { get { return Icerik.Simdi.Npcler; } }

        /// <summary>
        /// Returns null for an unknown number, which Sefer.Hedef turns into a generic name.
        /// </summary>
        public static NpcTuru Bul(int no)
        {
            foreach (var t in Hepsi)
                if (t.No == no) return t;
            return null;
        }

        /// <summary>
        /// MemberwiseClone alone would leave both objects on the same MadenDususu array, so editing
        /// the copy's drops would change the shared entry. The array is therefore cloned as well.
        /// </summary>
        public NpcTuru Kopya()
        {
            var k = (NpcTuru)MemberwiseClone();
            k.MadenDususu = (int[])MadenDususu.Clone();
            return k;
        }

        /// <summary>Varsayılan NPC tablosu.</summary>
        public static readonly NpcTuru[] Varsayilanlar =
        {
            new NpcTuru { No = 101, Ad = "Kıvılcım", Seviye = 2, Govde = 800, Kalkan = 400, Hasar = 40, Menzil = 750,
                Hiz = 390, SaldirganlikYaricapi = 0, Davranis = NpcDavranisi.Pasif, Deneyim = 120, Kredi = 220,
                Boy = 2f, MadenDususu = new[] { 2, 0, 0 }, KutuSansi = 0.12 },
            new NpcTuru { No = 102, Ad = "Sürüngen", Seviye = 6, Govde = 3000, Kalkan = 1500, Hasar = 110, Menzil = 630,
                Hiz = 355, SaldirganlikYaricapi = 1150, Davranis = NpcDavranisi.Saldirgan, Deneyim = 450, Kredi = 700,
                Boy = 3f, MadenDususu = new[] { 4, 0, 0 } },
            new NpcTuru { No = 103, Ad = "Diken", Seviye = 12, Govde = 7000, Kalkan = 5000, Hasar = 260, Menzil = 1140,
                Hiz = 460, SaldirganlikYaricapi = 1350, Davranis = NpcDavranisi.Menzilli, Deneyim = 1300, Kredi = 1800,
                Boy = 3.4f, MadenDususu = new[] { 6, 1, 0 } },
            new NpcTuru { No = 104, Ad = "Yutucu", Seviye = 18, Govde = 14000, Kalkan = 14000, Hasar = 420, Menzil = 900,
                Hiz = 380, SaldirganlikYaricapi = 1220, Davranis = NpcDavranisi.Iyilestirici, Deneyim = 3000, Kredi = 4000,
                Boy = 4.5f, MadenDususu = new[] { 8, 3, 0 } },
            new NpcTuru { No = 105, Ad = "Karabüyü", Seviye = 25, Govde = 40000, Kalkan = 30000, Hasar = 900, Menzil = 975,
                Hiz = 355, SaldirganlikYaricapi = 1480, Davranis = NpcDavranisi.Alan, Deneyim = 9000, Kredi = 12000,
                Boy = 6.5f, MadenDususu = new[] { 12, 6, 2 } },
            new NpcTuru { No = 106, Ad = "Kara Rahim", Seviye = 30, Govde = 600000, Kalkan = 400000, Hasar = 2400, Menzil = 1350,
                Hiz = 260, SaldirganlikYaricapi = 1890, Davranis = NpcDavranisi.Patron, Deneyim = 150000, Kredi = 250000,
                Boy = 18f, MadenDususu = new[] { 200, 100, 50 }, KutuSansi = 1d, YenidenDogmaMs = 900000 },
            new NpcTuru { No = 107, Ad = "Albastı", Seviye = 22, Govde = 24000, Kalkan = 20000, Hasar = 620, Menzil = 700,
                Hiz = 470, SaldirganlikYaricapi = 1500, Davranis = NpcDavranisi.Saldirgan, Deneyim = 5200, Kredi = 7000,
                Boy = 4.6f, MadenDususu = new[] { 10, 5, 1 }, KutuSansi = 0.35, Model = 102, Parlama = 0xFF7A2Eu },
            new NpcTuru { No = 108, Ad = "Karakoncolos", Seviye = 27, Govde = 70000, Kalkan = 55000, Hasar = 1300, Menzil = 1000,
                Hiz = 370, SaldirganlikYaricapi = 1500, Davranis = NpcDavranisi.Alan, Deneyim = 16000, Kredi = 21000,
                Boy = 8.5f, MadenDususu = new[] { 16, 9, 4 }, KutuSansi = 0.4, Model = 105, Parlama = 0x8CFF5Au },
            new NpcTuru { No = 109, Ad = "Yelbegen", Seviye = 28, Govde = 350000, Kalkan = 250000, Hasar = 1900, Menzil = 1300,
                Hiz = 280, SaldirganlikYaricapi = 1800, Davranis = NpcDavranisi.Patron, Deneyim = 90000, Kredi = 150000,
                Boy = 14f, MadenDususu = new[] { 120, 70, 35 }, KutuSansi = 1d, Model = 106, Parlama = 0x5AFFB4u,
                YenidenDogmaMs = 600000 },
            new NpcTuru { No = 110, Ad = "Tepegöz", Seviye = 30, Govde = 1400000, Kalkan = 900000, Hasar = 3200, Menzil = 1500,
                Hiz = 240, SaldirganlikYaricapi = 2200, Davranis = NpcDavranisi.Patron, Deneyim = 400000, Kredi = 700000,
                Boy = 26f, MadenDususu = new[] { 500, 300, 150 }, KutuSansi = 1d, Model = 106, Parlama = 0xFFD23Cu,
                YenidenDogmaMs = 1200000 }
        };
    }

    /// <summary>Sınıf yeteneği tanımı.</summary>
    public sealed class YetenekTanimi
    {
        public Yetenek No;
        public string Ad;
        public string KisaAd;
        public string Aciklama;
        public int BeklemeMs;

        /// <summary>Numaraya göre yetenek tanımı; yoksa <c>null</c>.</summary>
        public static YetenekTanimi Bul(Yetenek y)
        {
            // Searches the fixed Hepsi array rather than Icerik, so abilities do not change with
            // the current content.
            foreach (var yt in Hepsi)
                if (yt.No == y) return yt;
            return null;
        }

        /// <summary>Bütün yetenekler — <see cref="Bul"/> bu diziyi arar.</summary>
        public static readonly YetenekTanimi[] Hepsi = new[]
        {
            new YetenekTanimi { No = Yetenek.Itki, Ad = "İtki", KisaAd = "İtki", BeklemeMs = 8000,
                Aciklama = "Gemi ileri sıçrar; yarım saniye füzelerden kaçar." },
            new YetenekTanimi { No = Yetenek.KalkanDalgasi, Ad = "Kalkan Dalgası", KisaAd = "Kalkan", BeklemeMs = 20000,
                Aciklama = "Kalkanın %35'ini anında doldurur." },
            new YetenekTanimi { No = Yetenek.OnarimSurusu, Ad = "Onarım Sürüsü", KisaAd = "Onarım", BeklemeMs = 30000,
                Aciklama = "5 saniyede gövdenin %30'unu onarır; hasar alınca kesilir." },
            new YetenekTanimi { No = Yetenek.FuzeSalvosu, Ad = "Roket Salvosu", KisaAd = "Salvo", BeklemeMs = 12000,
                Aciklama = "Seçili roketinden kilitli hedefe üç roket birden atar; roketler stoktan düşer, roket beklemesi başlar." },
            new YetenekTanimi { No = Yetenek.Emp, Ad = "EMP", KisaAd = "EMP", BeklemeMs = 40000,
                Aciklama = "Yakındaki bütün kilitleri kırar; iki saniye yeniden kilitlenilemez." }
        };
    }

    /// <summary>Seviye eğrisi — hangi oyuncu hangi seviyede olursa olsun aynı yerden okunur.</summary>
    public static class SeviyeEgrisi
    {
        /// <summary>
        /// Both Gerekli and Seviye stop at this level.
        /// </summary>
        public const int EnYuksek = 30;

        /// <summary>Seviyeden seviyeye deneyim artışı; en yüksek seviyeden sonra artış istenmez.</summary>
        public static long Gerekli(int n)
        {
            // From the top level on, 0 is returned and Seviye reports it as the next requirement.
            // For n = 2, 380·2^3.13 ≈ 3326.5, and /100 rounded is 33, giving 3300. For n = 1, 3.8
            // rounds to 4, giving 400.
            if (n >= EnYuksek)
                return 0;
            // 380·n^3.13, yüzlüğe yuvarlanır; en az 400.
            return Math.Max(400L, (long)Math.Round(380 * Math.Pow(n, 3.13) / 100) * 100);
        }

        /// <summary>Toplam deneyimden seviyeyi çözer; çubuğun doluluğu için artan parçayı da verir.</summary>
        public static int Seviye(long toplam, out long seviyeIci, out long sonraki)
        {
            // Subtracts each level's cost while enough remains. For toplam 4000: 4000 − 400 = 3600
            // reaches level 2, and 3600 − 3300 = 300 reaches level 3. Since 300 is below the 11800
            // needed next, it returns 3 with seviyeIci 300 and sonraki 11800.
            int s = 1;
            long kalan = toplam;
            // The s < EnYuksek guard stops at level 30, so all surplus stays in seviyeIci and
            // sonraki becomes 0. A negative toplam stays at level 1 with a negative seviyeIci.
            while (s < EnYuksek && kalan >= Gerekli(s))
            {
                kalan -= Gerekli(s);
                s++;
            }
            seviyeIci = kalan;
            sonraki = Gerekli(s);
            return s;
        }
    }

    /// <summary>Savaş / sektör sabitleri.</summary>
    public static class Savas
    {
        public const int LazerMenzili = 1000;
        /// <summary>
        /// Unlike the constants here, the two fire intervals are read from the current Icerik tempo
        /// on every access.
        /// </summary>
        public static int AtisAraligiMs { get { return Icerik.Simdi.Tempo.OyuncuAtisMs; } }
        public static int NpcAtisAraligiMs { get { return Icerik.Simdi.Tempo.NpcAtisMs; } }
        public const float KalkanEmme = 0.8f;
        /// <summary>
        /// Also the default KalkanDolumGecikmeMs of every GemiSinifi, so changing it moves the
        /// delay of every ship that does not override it.
        /// </summary>
        public const int KalkanDolmaGecikmesiMs = 6000;
        public const float KalkanDolmaSaniyede = 0.04f;
        public const float ArkaAciCarpani = 1.15f;

        public const int GuvenliBolgeYaricapi = 1200;
        public const int YenidenDogmaMs = 5000;
        public const int NpcBagMesafesi = 2600;
        public const int NpcYenidenDogmaMs = 8000;

        public const int FuzeHasari = 300;
        public const int FuzeMenzili = 1350;
        public const int FuzeUcusMs = 700;
        public const int ItkiMesafesi = 480;          // ani yer değiştirme
        /// <summary>
        /// 500 ms matches the half second of missile evasion in the Itki description, as
        /// EmpKilitEngeliMs 2000 matches the two seconds in the EMP text.
        /// </summary>
        public const int ItkiKacinmaMs = 500;
        public const int EmpYaricapi = 750;           // bütün kilitleri kırar
        public const int AlanYaricapi = 650;          // alan patronlarının vurma uzaklığı
        public const int PatronAlanYaricapi = 1300;
        public const int IyilestirmeYaricapi = 1000;
        public const int EmpKilitEngeliMs = 2000;

        public const int YeniOyuncuKorumaSeviyesi = 8;
        public const long BaslangicKredisi = 5000;
        /// <summary>
        /// 10800 seconds is three hours.
        /// </summary>
        public const int KazancTavaniSn = 10800;      // süre
        public const double TavanSonrasiCarpan = 0.6;
        public const int L1Hasar = 120;
        public const int K1Kalkan = 3000;
    }
}
