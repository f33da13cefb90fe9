/*
 * Defines the shared hangar model and the rules that read it. It builds the default achievement
 * table, prices workshop upgrades, ammo and escorts, stores the serializable hangar with its
 * items, ship fittings, escorts and counters, and computes a fitted ship's stats. Items are stored
 * in Hangar.Esyalar and referenced elsewhere by their long Id, so fitting lists, escort slots and
 * stat lookups all resolve through Hangar.Esya. Achievement and item lookups read the active
 * content in Icerik.Simdi, while the Varsayilanlar arrays hold the built-in defaults.
 * GemiDegerleri.Hesapla combines class stats, fitted items with their upgrade multiplier,
 * formation and faction passive into final numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miteria.Ortak
{
    public sealed class BasarimTanimi
    {
        public ushort No;
        public string Ad;
        public string Aciklama;
        public Sayac Sayac;
        public long Hedef;
        public int Kristal;
        public long Kredi;
        /// <summary>
        /// Unformatted description template with a {0} placeholder; Aciklama is this template
        /// already filled with Hedef.
        /// </summary>
        public string Kalip;

        /// <summary>
        /// Shallow field-by-field copy, so the copy shares the same string instances.
        /// </summary>
        public BasarimTanimi Kopya() => (BasarimTanimi)MemberwiseClone();
    }

    /// <summary>
    /// Hangara ozel basari sayaclari.
    /// </summary>
    public static class Basarimlar
    {
        /// <summary>
        /// Sizes Hangar.Sayaclar, so a counter index must stay below this value.
        /// </summary>
        public const int SayacAdedi = 17;
        /// <summary>
        /// Reads the active content table, which can differ from Varsayilanlar.
        /// </summary>
        public static BasarimTanimi[] Hepsi => Icerik.Simdi.Basarimlar;

        public static readonly BasarimTanimi[] Varsayilanlar = Olustur();

        private static BasarimTanimi[] Olustur()
        {
            var l = new List<BasarimTanimi>();
            // Adds one tier per entry of hedefler, with No = no + i and a Roman numeral suffix;
            // kristal and kredi need at least as many entries, and more than six tiers would
            // overrun rakam. For example, the first call yields No 100 to 104, named "Karanlık
            // Avcısı I" to "V", the first described with 10 as the target.
            void Seri(ushort no, string ad, string aciklama, Sayac s, long[] hedefler, int[] kristal, long[] kredi)
            {
                string[] rakam = { "I", "II", "III", "IV", "V", "VI" };
                for (int i = 0; i < hedefler.Length; i++)
                {
                    l.Add(new BasarimTanimi
                    {
                        No = (ushort)(no + i),
                        Ad = ad + " " + rakam[i],
                        Aciklama = string.Format(aciklama, Kultur.Sayi(hedefler[i])),
                        Sayac = s,
                        Hedef = hedefler[i],
                        Kristal = kristal[i],
                        Kredi = kredi[i],
                        Kalip = aciklama,
                    });
                }
            }
            Seri(100, "Karanlık Avcısı", "{0} Karanlık düşür", Sayac.NpcDusur,
                new long[] { 10, 100, 1000, 5000, 20000 }, new[] { 5, 10, 20, 40, 80 },
                new long[] { 5000, 25000, 150000, 600000, 2000000 });
            Seri(200, "Pilot Avcısı", "{0} düşman pilot düşür", Sayac.PilotDusur,
                new long[] { 1, 25, 250, 1000 }, new[] { 5, 15, 40, 80 },
                new long[] { 10000, 100000, 600000, 2000000 });
            Seri(300, "Madenci", "{0} maden kayası kaz", Sayac.KayaKaz,
                new long[] { 10, 100, 1000, 5000 }, new[] { 5, 10, 25, 50 },
                new long[] { 5000, 40000, 250000, 1000000 });
            Seri(400, "Toplayıcı", "{0} kargo kutusu topla", Sayac.KutuTopla,
                new long[] { 10, 100, 1000 }, new[] { 5, 10, 25 },
                new long[] { 5000, 40000, 250000 });
            Seri(500, "Görev Adamı", "{0} günlük görev bitir", Sayac.GorevBitir,
                new long[] { 3, 30, 150, 500 }, new[] { 5, 15, 30, 60 },
                new long[] { 10000, 80000, 400000, 1500000 });
            Seri(600, "Yarık Kaşifi", "{0} yarığı kapat", Sayac.YarikBitir,
                new long[] { 1, 10, 50, 200 }, new[] { 10, 20, 40, 80 },
                new long[] { 20000, 150000, 800000, 3000000 });
            Seri(700, "Yükseliş", "{0}. seviyeye ulaş", Sayac.Seviye,
                new long[] { 5, 10, 15, 20, 25, 30 }, new[] { 10, 15, 20, 30, 40, 100 },
                new long[6]);
            Seri(800, "Filo Komutanı", "{0} gemiye sahip ol", Sayac.GemiSayisi,
                new long[] { 2, 4, 6 }, new[] { 10, 25, 60 },
                new long[3]);
            Seri(900, "Akın Bekçisi", "Karanlık Akını'nda {0} düşman düşür", Sayac.AkinNpc,
                new long[] { 25, 250, 1000 }, new[] { 10, 25, 50 },
                new long[] { 50000, 300000, 1000000 });
            Seri(1000, "Er Meydanı", "Er meydanlarında ve Kızılelma'da {0} Karanlık düşür", Sayac.MeydanNpc,
                new long[] { 25, 250, 2500 }, new[] { 10, 25, 60 },
                new long[] { 100000, 600000, 2500000 });
            Seri(1100, "Meydan Eri", "Er meydanlarında ve Kızılelma'da {0} düşman pilot düşür", Sayac.MeydanPilot,
                new long[] { 5, 50, 500 }, new[] { 10, 30, 80 },
                new long[] { 100000, 800000, 3000000 });
            Seri(1200, "Dev Avcısı", "{0} dönemsel patron düşür", Sayac.PatronDusur,
                new long[] { 1, 10, 50 }, new[] { 15, 40, 100 },
                new long[] { 150000, 1000000, 4000000 });
            Seri(1300, "Ulcacı", "{0} kredilik Ulca'yı güvenli sektöre taşı", Sayac.UlcaKredi,
                new long[] { 500000, 10000000, 100000000 }, new[] { 10, 30, 80 },
                new long[3]);
            Seri(1400, "Yağmacı", "{0} kez başka pilotun Ulca'sından pay al", Sayac.UlcaKap,
                new long[] { 1, 20, 200 }, new[] { 10, 25, 60 },
                new long[] { 50000, 500000, 2000000 });
            // The array keeps call order, so the 1600 tiers come before the 1500 tiers; Bul
            // searches by No and does not depend on this order.
            Seri(1600, "Gezgin", "{0} ayrı sektöre gir", Sayac.SektorSayisi,
                new long[] { 5, 12, 20 }, new[] { 5, 15, 40 },
                new long[] { 20000, 200000, 1000000 });
            Seri(1500, "Kut Sahibi", "Otağ ele geçirilirken {0} kez çemberde ol", Sayac.OtagAl,
                new long[] { 1, 10, 50 }, new[] { 20, 50, 120 },
                new long[] { 200000, 1500000, 5000000 });
            return l.ToArray();
        }

        /// <summary>
        /// Linear search over the active table; returns the first match, or null when no entry has
        /// this number.
        /// </summary>
        public static BasarimTanimi Bul(int no)
        {
            foreach (var b in Hepsi)
                if (b.No == no)
                    return b;
            return null;
        }
    }

    public static class Atolye
    {
        public const int EnYuksekYukseltme = 10;

        /// <summary>
        /// Per-level credit cost is a tenth of the item price, but never below 500, times the
        /// target level. L-1 (price 2,000) gives max(500, 200) = 500, so level 3 costs 1,500; L-3
        /// (400,000) at level 3 costs 120,000.
        /// </summary>
        public static long YukseltmeKredisi(EsyaTanimi e, int hedef) =>
            Math.Max(500, e.Fiyat / 10) * hedef;

        /// <summary>
        /// Three mineral amounts: the first grows from level 1, the second only above 4, and the
        /// third only above 7. Level 5 gives {25, 3, 0}; level 10 gives {50, 18, 6}.
        /// </summary>
        public static int[] YukseltmeMadeni(int hedef) => new[]
        {
            5 * hedef,
            hedef > 4 ? 3 * (hedef - 4) : 0,
            hedef > 7 ? 2 * (hedef - 7) : 0,
        };

        public static long SarjKredisi(Sarj s) => s == Sarj.Kor ? 800 : s == Sarj.Delici ? 500 : 0;

        /// <summary>
        /// Returns a new array on each call, so the caller may modify it.
        /// </summary>
        public static int[] SarjMadeni(Sarj s) =>
            s == Sarj.Kor ? new[] { 4, 6, 0 }
            : s == Sarj.Delici ? new[] { 10, 0, 0 }
            : new[] { 0, 0, 0 };

        public static string SarjAdi(Sarj s) => s == Sarj.Kor ? "Kor" : s == Sarj.Delici ? "Delici" : "Standart";
        public static string SarjAciklama(Sarj s) => s == Sarj.Kor ? "%25 fazla hasar, 3 sn yanma."
            : s == Sarj.Delici ? "Kalkana %40 fazla hasar." : "Sınırsız, temel hasar.";
        public static string MadenAdi(Maden m) => m == Maden.Plazmit ? "Plazmit" : m == Maden.Kuvarsit ? "Kuvarsit" : "Zegronit";

        private static readonly long[] EslikciFiyatlari = { 40_000L, 100_000L, 220_000L, 450_000L, 800_000L };

        /// <summary>
        /// Price of the n-th escort slot; from n = 5 on, long.MaxValue is returned, and a negative
        /// n throws IndexOutOfRangeException.
        /// </summary>
        public static long EslikciFiyati(int n) =>
            n < EslikciFiyatlari.Length ? EslikciFiyatlari[n] : long.MaxValue;

        public static string DizilimAdi(Dizilim d) => d switch
        {
            Dizilim.Kama => "Kama", Dizilim.KalkanHalkasi => "Kalkan Halkası",
            Dizilim.Kuyruk => "Kuyruk", _ => "Serbest",
        };

        /// <summary>
        /// These percentages match the multipliers that GemiDegerleri.Hesapla applies for each
        /// formation.
        /// </summary>
        public static string DizilimAciklama(Dizilim d) => d switch
        {
            Dizilim.Kama => "+%8 hasar, -%5 kalkan",
            Dizilim.KalkanHalkasi => "+%10 kalkan, -%5 hasar",
            Dizilim.Kuyruk => "+%5 hız",
            _ => "Ek etki yok",
        };
    }

    [Serializable]
    public sealed class EsyaOrnegi
    {
        public long Id;
        /// <summary>
        /// Catalog number, resolved through EsyaTanimi.Bul.
        /// </summary>
        public ushort No;
        /// <summary>
        /// Upgrade level that feeds EsyaTanimi.YukseltmeCarpani.
        /// </summary>
        public byte Yukseltme;
    }

    [Serializable]
    public sealed class GemiDonanimi
    {
        public ushort Sinif;
        /// <summary>
        /// These three lists hold EsyaOrnegi Ids, not catalog numbers.
        /// </summary>
        public List<long> Lazerler = new List<long>();
        public List<long> Jeneratorler = new List<long>();
        public List<long> Ekler = new List<long>();
    }

    [Serializable]
    public sealed class EslikciYuvasi
    {
        public long Esya;
    }

    [Serializable]
    public sealed class Hangar
    {
        /// <summary>
        /// Last issued item Id; new items take ++SonId, so the Ids issued here start at 1.
        /// </summary>
        public long SonId;
        public byte Dizilim;
        public byte SeciliSarj;
        public ushort SeciliLazer;
        public ushort SeciliRoket;
        public ushort SeciliMayin;
        public List<EsyaOrnegi> Esyalar = new List<EsyaOrnegi>();
        public List<ushort> Gemiler = new List<ushort>();
        public List<GemiDonanimi> Donanimlar = new List<GemiDonanimi>();
        public List<EslikciYuvasi> Eslikciler = new List<EslikciYuvasi>();
        public int[] Madenler = new int[3];
        public int[] Sarjlar = new int[3];
        public List<MuhimmatStogu> Muhimmatlar = new List<MuhimmatStogu>();
        public List<Gorev> Gorevler = new List<Gorev>();
        public int GorevGunu;
        public int[] Anahtarlar = new int[3];
        public long Kristal;
        public long UyelikBitisMs;
        public long[] HizlandiriciBitisMs = new long[3];
        public ushort Boya;
        public ushort LazerRengi, IzRengi;
        public List<ushort> Kozmetikler = new List<ushort>();
        public int IlkAlimlar;
        public int GirisGunu = -1;
        public int GirisSerisi;
        public int UyelikKristalGunu = -1;
        public int GorevBonusGunu = -1;
        public List<long> IslenenHareketler = new List<long>();
        /// <summary>
        /// One slot per achievement counter, sized by Basarimlar.SayacAdedi.
        /// </summary>
        public long[] Sayaclar = new long[Basarimlar.SayacAdedi];
        public List<ushort> AcilanBasarimlar = new List<ushort>();
        public bool OtoRoketKapali;
        public int MuhimmatSurumu;
        public int OyunGunu;
        public int OyunSn;
        public int SezonKartiNo;
        public int SezonOdulSezon;
        public long SezonUcretsizAlinan;
        public long SezonUcretliAlinan;
        public int SeferAdim;
        public int SeferIlerleme;
        public long UlcaKredi;
        public int[] UlcaMaden = new int[3];
        /// <summary>
        /// Returns true when any credit or any of the first three mineral amounts is positive; a
        /// null or short UlcaMaden array counts as no minerals.
        /// </summary>
        public bool UlcaVar() => UlcaKredi > 0 || (UlcaMaden != null && UlcaMaden.Length >= 3
            && (UlcaMaden[0] > 0 || UlcaMaden[1] > 0 || UlcaMaden[2] > 0));

        /// <summary>
        /// Strictly greater, so membership has already ended at the exact expiry millisecond.
        /// </summary>
        public bool Uye(long simdiMs) => UyelikBitisMs > simdiMs;
        /// <summary>
        /// Indexes by the booster type's byte value; a null or too short array yields false instead
        /// of throwing.
        /// </summary>
        public bool Hizli(HizlandiriciTuru t, long simdiMs) =>
            HizlandiriciBitisMs != null && HizlandiriciBitisMs.Length > (byte)t && HizlandiriciBitisMs[(byte)t] > simdiMs;

        /// <summary>
        /// Linear search; returns null for an Id that is not in Esyalar.
        /// </summary>
        public EsyaOrnegi Esya(long id)
        {
            foreach (var x in Esyalar)
                if (x.Id == id)
                    return x;
            return null;
        }

        /// <summary>
        /// Get-or-create: an unknown class gets an empty fitting that is added to Donanimlar, so
        /// even read-only callers such as Hesapla change the list.
        /// </summary>
        public GemiDonanimi Donanim(ushort sinif)
        {
            foreach (var d in Donanimlar)
                if (d.Sinif == sinif)
                    return d;
            var yeni = new GemiDonanimi { Sinif = sinif };
            Donanimlar.Add(yeni);
            return yeni;
        }

        /// <summary>Bir esya ornegi mevcut yuvalarindan herhangi birine tasiniyor mu.</summary>
        public bool Takili(long id)
        {
            // Checks every ship's fitting, not only the current ship, and then the escort slots.
            foreach (var d in Donanimlar)
                if (d.Lazerler.Contains(id) || d.Jeneratorler.Contains(id) || d.Ekler.Contains(id))
                    return true;
            foreach (var y in Eslikciler)
                if (y.Esya == id)
                    return true;
            return false;
        }

        /// <summary>
        /// Trims each ship's slot lists down to its class's current slot counts and returns how
        /// many Ids were removed in total. Removed Ids only leave the slot lists; the items stay in
        /// Esyalar.
        /// </summary>
        public int YuvalariUyar()
        {
            int kayan = 0;
            foreach (var d in Donanimlar)
            {
                // GemiSinifi.Bul never returns null, so the exact lookup is used here.
                var s = Icerik.Simdi.Gemi(d.Sinif);
                // Fittings whose class is missing from the active content are left untouched.
                if (s == null)
                    continue;
                kayan += Kirp(d.Lazerler, s.LazerYuvasi)
                    + Kirp(d.Jeneratorler, s.KalkanYuvasi) + Kirp(d.Ekler, s.EkYuva);
            }
            return kayan;
        }

        /// <summary>
        /// Keeps the first sinir entries and removes the rest from the end; a negative limit
        /// empties the list. Example: 4 lasers with a limit of 2 removes the last 2 and returns 2.
        /// </summary>
        private static int Kirp(List<long> l, int sinir)
        {
            if (l == null || l.Count <= sinir)
                return 0;
            int kayan = l.Count - Math.Max(0, sinir);
            l.RemoveRange(Math.Max(0, sinir), kayan);
            return kayan;
        }

        /// <summary>
        /// Starting hangar: ship class 1 fitted with a level-0 L-1 laser (Id 1) and K-1 shield (Id
        /// 2), followed by the starting ammo stock.
        /// </summary>
        public static Hangar Baslangic()
        {
            var h = new Hangar();
            h.Gemiler.Add(1);
            var lz = new EsyaOrnegi { Id = ++h.SonId, No = 11 }; // Laser 1
            var kl = new EsyaOrnegi { Id = ++h.SonId, No = 21 }; // Kalkan 1
            h.Esyalar.Add(lz);
            h.Esyalar.Add(kl);
            var d = h.Donanim(1);
            d.Lazerler.Add(lz.Id);
            d.Jeneratorler.Add(kl.Id);
            Cephane.BaslangicStogu(h);
            return h;
        }
    }

    [Serializable]
    public sealed class Gorev
    {
        public byte Tur;
        public ushort Hedef;
        public int Gereken;
        public int Ilerleme;
        public long OdulKredi;
        public int[] OdulMaden = new int[3];
        public long OdulDeneyim;
        public bool Alindi;

        /// <summary>
        /// A task with Gereken of 0 or less counts as finished immediately.
        /// </summary>
        public bool Bitti => Ilerleme >= Gereken;
    }

    public struct GemiDegerleri
    {
        public double AtisAralikCarpani;
        public int Govde, Kalkan, LazerHasari, Hiz, LazerSayisi;
        public double OnarimSaniyede;
        public bool MadenIsini;

        /// <summary>
        /// An unknown sinif gets ship 1's stats, since GemiSinifi.Bul falls back to the first ship.
        /// Escorts beyond the class's Eslikci count are ignored.
        /// </summary>
        public static GemiDegerleri Hesapla(Hangar h, ushort sinif, byte taraf = 0)
        {
            var s = GemiSinifi.Bul(sinif);
            var d = h.Donanim(sinif);
            var r = new GemiDegerleri { Govde = s.Govde, Hiz = s.Hiz };
            double toplamKademe = 0;
            int lazerAdedi = 0;
            // First pass: the laser slots' average tier speeds up firing by 5% for each tier above
            // 1. Items that are missing or are not lasers are skipped here and in the damage pass.
            foreach (var id in d.Lazerler)
            {
                var o = h.Esya(id);
                var e = o == null ? null : EsyaTanimi.Bul(o.No);
                if (e == null || e.Tur != EsyaTuru.Lazer)
                    continue;
                toplamKademe += e.Kademe;
                lazerAdedi++;
            }
            r.AtisAralikCarpani = lazerAdedi > 0
                ? 1.0 - 0.05 * (toplamKademe / lazerAdedi - 1)
                : 1.0;
            // Applies the class's own multiplier and never drops below 0.45. Example: tiers 1 and
            // 3 average 2, giving 0.95; with a class multiplier of 0.9 the result is 0.855.
            r.AtisAralikCarpani = Math.Max(0.45, s.AtisAralikCarpani * r.AtisAralikCarpani);
            double lazerTemel = 0, kalkanTemel = 0, ekHasar = 0, iticiHizi = 0;
            foreach (var id in d.Lazerler)
            {
                var o = h.Esya(id);
                var e = o == null ? null : EsyaTanimi.Bul(o.No);
                if (e == null || e.Tur != EsyaTuru.Lazer)
                    continue;
                // Each laser's damage scales by its upgrade multiplier: L-1 at level 10 gives 120
                // × 1.3 = 156.
                lazerTemel += e.Deger * EsyaTanimi.YukseltmeCarpani(o.Yukseltme);
                r.LazerSayisi++;
            }
            foreach (var id in d.Jeneratorler)
            {
                var o = h.Esya(id);
                var e = o == null ? null : EsyaTanimi.Bul(o.No);
                if (e == null)
                    continue;
                // Generator slots add shield or thruster values; other item types placed there add
                // nothing.
                if (e.Tur == EsyaTuru.Kalkan)
                    kalkanTemel += e.Deger * EsyaTanimi.YukseltmeCarpani(o.Yukseltme);
                else if (e.Tur == EsyaTuru.Itici)
                    iticiHizi += e.Deger * EsyaTanimi.YukseltmeCarpani(o.Yukseltme);
            }
            foreach (var id in d.Ekler)
            {
                var o = h.Esya(id);
                var e = o == null ? null : EsyaTanimi.Bul(o.No);
                if (e == null)
                    continue;
                // Extras are matched by catalog number. Several 42s stack additively, while
                // repeated 41s or 43s only set the same value again.
                if (e.No == 41) // Onarim robotu
                    r.OnarimSaniyede = 0.015;
                else if (e.No == 42) // Hedef bilgisayari
                    ekHasar += e.Deger / 100.0;
                else if (e.No == 43) // Madencilik isini
                    r.MadenIsini = true;
            }
            int eslikciSiniri = s.Eslikci;
            // Only the first s.Eslikci escort slots count, and only their lasers and shields.
            // Escort lasers raise damage and LazerSayisi but do not change the fire interval
            // computed above.
            for (int k = 0; k < h.Eslikciler.Count && k < eslikciSiniri; k++)
            {
                var o = h.Esya(h.Eslikciler[k].Esya);
                var e = o == null ? null : EsyaTanimi.Bul(o.No);
                if (e == null)
                    continue;
                if (e.Tur == EsyaTuru.Lazer)
                {
                    lazerTemel += e.Deger * EsyaTanimi.YukseltmeCarpani(o.Yukseltme);
                    r.LazerSayisi++;
                }
                else if (e.Tur == EsyaTuru.Kalkan)
                    kalkanTemel += e.Deger * EsyaTanimi.YukseltmeCarpani(o.Yukseltme);
            }
            // Damage multipliers multiply together: a 42 (Deger 5, +0.05) with no class bonus
            // gives 1.05, and Kama raises it to 1.134.
            double hasarKatsayi = (1 + ekHasar) * (1 + s.HasarBonus);
            double kalkanKatsayi = 1 + s.KalkanBonus;
            double hizKatsayi = 1;
            switch ((Dizilim)h.Dizilim)
            {
                case Dizilim.Kama:
                    hasarKatsayi *= 1.08;
                    kalkanKatsayi *= 0.95;
                    break;
                case Dizilim.KalkanHalkasi:
                    kalkanKatsayi *= 1.10;
                    hasarKatsayi *= 0.95;
                    break;
                case Dizilim.Kuyruk:
                    hizKatsayi *= 1.05;
                    break;
            }
            // Faction 0 skips the faction passives; otherwise hull is also scaled and rounded
            // here.
            if (taraf != 0)
            {
                hasarKatsayi *= TarafPasifi.Carpan(taraf, PasifTuru.LazerHasari);
                kalkanKatsayi *= TarafPasifi.Carpan(taraf, PasifTuru.Kalkan);
                r.Govde = (int)Math.Round(r.Govde * TarafPasifi.Carpan(taraf, PasifTuru.Govde));
            }
            // Rounded to the nearest integer with Math.Round's default banker's rounding. Example:
            // 156 base damage under Kama is 168.48, which becomes 168.
            r.LazerHasari = (int)Math.Round(lazerTemel * hasarKatsayi);
            r.Kalkan = (int)Math.Round(kalkanTemel * kalkanKatsayi);
            // Overwrites the initial Hiz with the class speed plus thrusters, then applies the
            // formation multiplier.
            r.Hiz = (int)Math.Round((s.Hiz + iticiHizi) * hizKatsayi);
            return r;
        }
    }
}
