using System;
using System.Collections.Generic;

namespace Miteria.Ortak
{
    /// <summary>
    /// Bir mühimmat tanımı: lazer mühimmatı (1–6), roket (23–26) ya da mayın (41–43).
    /// </summary>
    public sealed class MuhimmatTanimi
    {
        /// <summary>
        /// Stocks in the hangar and the Muhimmat messages refer to ammunition by this number, so it
        /// must stay fixed once used.
        /// </summary>
        public ushort No;
        public MuhimmatTuru Tur;
        public string Kod;
        public string Ad;
        public string Aciklama;
        /// <summary>0xRRGGBB; 0 means the type's own colour.</summary>
        public uint Renk;
        public bool Satilik = true;
        public byte Seviye = 1;
        /// <summary>Credit price of one package; unused when Kristal is set.</summary>
        public long Fiyat;
        public int Kristal;
        /// <summary>Units in one package.</summary>
        public int Paket = 1;
        /// <summary>
        /// Index (1–15) carried in the upper nibble of an attack's flag byte, counted within the type;
        /// 0 means no ammunition (the backup beam).
        /// </summary>
        public ushort Gorsel;

        // Lazer: multipliers on the laser's damage.
        public double HasarCarpani = 1;
        public double KalkanCarpani = 1;
        public double NpcCarpani = 1;
        public double KalkanDelme;
        public double KalkanEmme;
        public int YanmaMs;
        public double YanmaOrani;

        // Roket ve mayın: flat damage and timings.
        public int Hasar;
        public double KalkanSilme;
        public int YavaslatmaYuzde;
        public int YavaslatmaMs;
        public int KilitEngeliMs;
        public int Yaricap;
        public int BeklemeMs = 1000;
        public int UcusMs;
        public bool Kacinilmaz;

        /// <summary>
        /// As with ships, a crystal price makes the ammunition premium whatever Fiyat holds.
        /// </summary>
        public bool Premium => Kristal > 0;

        /// <summary>Yayındaki mühimmat tablosu.</summary>
        public static MuhimmatTanimi[] Hepsi => Icerik.Simdi.Muhimmatlar;

        /// <summary>First match by number, or null for an unknown number.</summary>
        public static MuhimmatTanimi Bul(int no) => Icerik.Simdi.Muhimmat(no);

        /// <summary>The ammunition of that type drawn with that visual index; null for 0 or unknown.</summary>
        public static MuhimmatTanimi Gorselden(MuhimmatTuru tur, int gorsel)
        {
            if (gorsel <= 0) return null;
            foreach (var m in Hepsi)
                if (m.Tur == tur && m.Gorsel == gorsel) return m;
            return null;
        }

        public static string TurAdi(MuhimmatTuru t) => t switch
        {
            MuhimmatTuru.Lazer => "Lazer mühimmatı",
            MuhimmatTuru.Roket => "Roket",
            MuhimmatTuru.Mayin => "Mayın",
            _ => "Mühimmat",
        };

        /// <summary>Every field is a value type or a string, so a shallow copy is independent.</summary>
        public MuhimmatTanimi Kopya() => (MuhimmatTanimi)MemberwiseClone();

        public static readonly MuhimmatTanimi[] Varsayilanlar =
        {
            new MuhimmatTanimi { No = 1, Gorsel = 1, Tur = MuhimmatTuru.Lazer, Kod = "ÇKM", Ad = "Çakmak",
                Aciklama = "Temel lazer mühimmatı; her lazere uyar.", Fiyat = 1_000, Paket = 1_000 },
            new MuhimmatTanimi { No = 2, Gorsel = 2, Tur = MuhimmatTuru.Lazer, Kod = "SÇM", Ad = "Saçma", Renk = 0xFFD27A,
                Aciklama = "Kalkanı dağıtan saçılgan ışın.", KalkanCarpani = 1.6, Fiyat = 6_000, Paket = 1_000, Seviye = 4 },
            new MuhimmatTanimi { No = 3, Gorsel = 3, Tur = MuhimmatTuru.Lazer, Kod = "CVT", Ad = "Cıvata", Renk = 0xFF8A3C,
                Aciklama = "Vurduğunu bir süre yakan ağır ışın.", HasarCarpani = 1.2, YanmaMs = 3_000, YanmaOrani = 0.01,
                Fiyat = 12_000, Paket = 1_000, Seviye = 6 },
            new MuhimmatTanimi { No = 4, Gorsel = 4, Tur = MuhimmatTuru.Lazer, Kod = "KR2", Ad = "Kara-2", Renk = 0xB07CFF,
                Aciklama = "Karanlık gemilerine karşı ayarlanmış çift ışın.", NpcCarpani = 1.5, Fiyat = 15_000, Paket = 1_000, Seviye = 8 },
            new MuhimmatTanimi { No = 5, Gorsel = 5, Tur = MuhimmatTuru.Lazer, Kod = "YLD", Ad = "Yıldırım", Renk = 0x7FE8FF,
                Aciklama = "İki kat hasar veren yoğun ışın.", HasarCarpani = 2, Kristal = 10, Paket = 1_000 },
            new MuhimmatTanimi { No = 6, Gorsel = 6, Tur = MuhimmatTuru.Lazer, Kod = "R12", Ad = "Robot-12", Renk = 0x8CFF9E,
                Aciklama = "Vurduğu hasarın bir kısmını kalkanına geri çeker.", HasarCarpani = 1.4, KalkanEmme = 0.25,
                Kristal = 15, Paket = 1_000, Seviye = 10 },

            new MuhimmatTanimi { No = 23, Gorsel = 1, Tur = MuhimmatTuru.Roket, Kod = "SPN", Ad = "Sapan",
                Aciklama = "Temel güdümlü roket.", Hasar = 600, BeklemeMs = 2_000, UcusMs = 700, Fiyat = 2_000, Paket = 50 },
            new MuhimmatTanimi { No = 24, Gorsel = 2, Tur = MuhimmatTuru.Roket, Kod = "TMR", Ad = "Temren", Renk = 0xFFE066,
                Aciklama = "Kalkanın bir kısmını delip gövdeye ulaşan roket.", Hasar = 900, KalkanDelme = 0.5,
                BeklemeMs = 3_000, UcusMs = 800, Fiyat = 10_000, Paket = 50, Seviye = 6 },
            new MuhimmatTanimi { No = 25, Gorsel = 3, Tur = MuhimmatTuru.Roket, Kod = "ŞMA", Ad = "Şima", Renk = 0xA8E6FF,
                Aciklama = "Vurduğu gemiyi yavaşlatan küçük roket.", Hasar = 500, YavaslatmaYuzde = 40, YavaslatmaMs = 3_000,
                BeklemeMs = 3_000, UcusMs = 600, Fiyat = 12_000, Paket = 50, Seviye = 10 },
            new MuhimmatTanimi { No = 26, Gorsel = 4, Tur = MuhimmatTuru.Roket, Kod = "KLÇ", Ad = "Kılıç", Renk = 0xFF5A4A,
                Aciklama = "Çevresini de vuran, kaçılamayan ağır roket.", Hasar = 2_500, Yaricap = 350, Kacinilmaz = true,
                BeklemeMs = 5_000, UcusMs = 900, Kristal = 20, Paket = 20, Seviye = 12 },

            new MuhimmatTanimi { No = 41, Gorsel = 1, Tur = MuhimmatTuru.Mayin, Kod = "KPN", Ad = "Kapan",
                Aciklama = "Yakınından geçeni vuran mayın.", Hasar = 1_500, Yaricap = 420, BeklemeMs = 5_000, Fiyat = 5_000, Paket = 10, Seviye = 3 },
            new MuhimmatTanimi { No = 42, Gorsel = 2, Tur = MuhimmatTuru.Mayin, Kod = "PUS", Ad = "Pus", Renk = 0xDDE6F0,
                Aciklama = "Patlayınca kilitleri bir süre engelleyen mayın.", Hasar = 800, Yaricap = 500, KilitEngeliMs = 3_000,
                BeklemeMs = 8_000, Fiyat = 15_000, Paket = 10, Seviye = 8 },
            new MuhimmatTanimi { No = 43, Gorsel = 3, Tur = MuhimmatTuru.Mayin, Kod = "SLG", Ad = "Silgi", Renk = 0xE080FF,
                Aciklama = "Kalkanın yarısını silen mayın.", Hasar = 600, Yaricap = 450, KalkanSilme = 0.5,
                BeklemeMs = 8_000, Kristal = 15, Paket = 10, Seviye = 10 },
        };
    }

    /// <summary>Hangarda bir mühimmatın adedi.</summary>
    [Serializable]
    public sealed class MuhimmatStogu
    {
        public ushort No;
        public int Adet;
    }

    /// <summary>Başlangıç stoğu ve ganimet/görev ödülü olarak verilen mühimmat.</summary>
    public sealed class MuhimmatAyari
    {
        public int BaslangicCakmak = 2_000;
        public int BaslangicYildirim = 200;
        public int BaslangicSapan = 20;
        public int BaslangicKapan = 5;
        /// <summary>Çakmak from a Karanlık kill: Taban + Seviye × the NPC's level.</summary>
        public int NpcCakmakTaban = 20;
        public int NpcCakmakSeviye = 5;
        public double NpcRoketSansi = 0.1;
        public int NpcRoketAdet = 2;
        public int GorevCakmakTaban = 200;
        public int GorevCakmakSeviye = 50;
        public int GorevRoket = 5;

        public MuhimmatAyari Kopya() => (MuhimmatAyari)MemberwiseClone();
    }

    /// <summary>Atış aralıkları ve öncü üyeliğin tempoya etkisi.</summary>
    public sealed class TempoAyari
    {
        /// <summary>The L-1 laser fires once a second.</summary>
        public int OyuncuAtisMs = 1_000;
        public int NpcAtisMs = 1_000;
        /// <summary>Members' lasers fire twice as often.</summary>
        public double UyeAtisCarpani = 0.5;
        public double UyeYaylimHasarCarpani = 1;
        public double UyeMuhimmatCarpani = 0.5;
        /// <summary>Damage of the backup beam fired with no ammunition left.</summary>
        public double YedekIsinCarpani = 0.25;

        /// <summary>
        /// A pilot's laser interval: the base interval times the ship's multiplier, and the member
        /// multiplier for members; never below 1 ms, since callers divide by it.
        /// </summary>
        public int AralikMs(bool uye, double atisCarpani)
            => Math.Max(1, (int)Math.Round(OyuncuAtisMs * atisCarpani * (uye ? UyeAtisCarpani : 1d)));

        /// <summary>Damage scale of one volley: 1 for non-members.</summary>
        public double HasarOlcegi(bool uye) => uye ? UyeYaylimHasarCarpani : 1d;

        public TempoAyari Kopya() => (TempoAyari)MemberwiseClone();
    }

    /// <summary>Hangarın mühimmat stoğu ve seçili mühimmatları.</summary>
    public static class Cephane
    {
        /// <summary>Gives the starting stock (Çakmak, Yıldırım, Sapan, Kapan) and selects one of each type.</summary>
        public static void BaslangicStogu(Hangar h)
        {
            var a = Icerik.Simdi.MuhimmatAyar;
            Ayarla(h, 1, a.BaslangicCakmak);
            Ayarla(h, 5, a.BaslangicYildirim);
            Ayarla(h, 23, a.BaslangicSapan);
            Ayarla(h, 41, a.BaslangicKapan);
            h.SeciliLazer = 1;
            h.SeciliRoket = 23;
            h.SeciliMayin = 41;
        }

        public static int Adet(Hangar h, int no) => Adet(h?.Muhimmatlar, no);

        /// <summary>Count of one ammunition in a stock list; 0 when it has no row.</summary>
        internal static int Adet(List<MuhimmatStogu> stok, int no)
        {
            if (stok == null) return 0;
            foreach (var s in stok)
                if (s.No == no) return s.Adet;
            return 0;
        }

        /// <summary>Sets the count of one ammunition, adding its stock row when missing.</summary>
        public static void Ayarla(Hangar h, int no, int adet)
        {
            h.Muhimmatlar ??= new List<MuhimmatStogu>();
            foreach (var s in h.Muhimmatlar)
                if (s.No == no) { s.Adet = adet; return; }
            h.Muhimmatlar.Add(new MuhimmatStogu { No = (ushort)no, Adet = adet });
        }

        public static ushort Secili(Hangar h, MuhimmatTuru t) => t switch
        {
            MuhimmatTuru.Lazer => h.SeciliLazer,
            MuhimmatTuru.Roket => h.SeciliRoket,
            _ => h.SeciliMayin,
        };
    }
}
