/*
 * Builds the shop's display list. Olustur walks ship classes, sellable items, a single escort
 * offer, sellable munitions and rift keys, turning each into a VitrinUrunu with a section, price,
 * owned count, effect lines and an Engel text that is null when the purchase is allowed. The
 * effect lines come from EsyaEtkileri, GemiEtkileri and MuhimmatEtkileri, which print decimals
 * with a comma and, when a hangar is given, compare against what the active ship already has.
 * Blockers are checked in a fixed order: ownership or the escort limit, then level, then the
 * storage cap, then balance through BakiyeEngeli. The hangar may be null; counts then become zero
 * and fitted-item comparisons and mineral checks are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Miteria.Ortak
{
    /// <summary>
    /// One effect line: a label, a value text, an optional difference text, and a direction Yon.
    /// Callers here pass only 1, -1 or 0, which is stored narrowed to sbyte.
    /// </summary>
    public sealed class EtkiSatiri
    {
        public string Etiket;
        public string Deger;
        public string Fark;
        public sbyte Yon;
        public EtkiSatiri(string etiket, string deger, string fark = null, int yon = 0)
        {
            Etiket = etiket;
            Deger = deger;
            Fark = fark;
            Yon = (sbyte)yon;
        }
        /// <summary>
        /// The bracketed part is left out when Fark is null or empty, so "Hız", "500" and "+20"
        /// give "Hız 500 (+20)".
        /// </summary>
        public override string ToString()
        {
            return Etiket + " " + Deger + (string.IsNullOrEmpty(Fark) ? "" : " (" + Fark + ")");
        }
    }

    public sealed class VitrinUrunu
    {
        public string Kimlik;
        public VitrinBolumu Bolum;
        public string AltBolum;
        public string Kod;
        public string Ad;
        public string Aciklama;
        public long Kredi;
        public int Kristal;
        public int[] Maden;
        public int Seviye;
        public bool Premium;
        public bool Sahip;
        public int Stok;
        public string Engel;
        public HangarIslemTuru Islem;
        public long A;
        public uint Renk;
        /// <summary>
        /// Only munitions override this with their pack size. All other entries keep 1.
        /// </summary>
        public int PaketAdedi = 1;
        public int C = 1;
        public List<EtkiSatiri> Etkiler = new List<EtkiSatiri>();

        /// <summary>
        /// A crystal price hides any credit or mineral cost. Otherwise the credits and any positive
        /// amounts among the first three minerals are joined with " + ". With Kredi 0 and Maden
        /// {0,0,0}, nothing is added and the text is "ücretsiz".
        /// </summary>
        public string FiyatMetni()
        {
            if (Kristal > 0) return Kultur.Sayi(Kristal) + " Kristal";
            var p = new List<string>();
            if (Kredi > 0) p.Add(Kultur.Sayi(Kredi) + " kr");
            if (Maden != null)
                for (int m = 0; m < 3 && m < Maden.Length; m++)
                    if (Maden[m] > 0) p.Add(Maden[m] + " " + Atolye.MadenAdi((Maden)m));
            return p.Count == 0 ? "ücretsiz" : string.Join(" + ", p);
        }
    }

    public static class MagazaKatalogu
    {
        public const string YetersizKristal = "Yetersiz Kristal";

        public static string BolumAdi(VitrinBolumu b)
        {
            switch (b)
            {
                case VitrinBolumu.Gemi: return "Gemiler";
                case VitrinBolumu.Donanim: return "Donanım";
                case VitrinBolumu.Eslikci: return "Eşlikçiler";
                case VitrinBolumu.LazerMuhimmati: return "Lazer mühimmatı";
                case VitrinBolumu.Roket: return "Roketler";
                case VitrinBolumu.Mayin: return "Mayınlar";
                default: return "Yarık anahtarları";
            }
        }

        /// <summary>
        /// Turns a ratio into a rounded percentage, so 0.25 gives "%25". Math.Round uses
        /// round-half-to-even by default, so 0.125 gives 12.5, which rounds to "%12".
        /// </summary>
        private static string Yuzde(double oran)
        {
            return "%" + Math.Round(oran * 100).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Keeps at most two decimals and uses a comma separator, so 1.5 gives "×1,5" and 2 gives
        /// "×2".
        /// </summary>
        private static string Carpan(double c)
        {
            return "×" + c.ToString("0.##", CultureInfo.InvariantCulture).Replace('.', ',');
        }

        /// <summary>
        /// Converts milliseconds to seconds with one decimal, so 1500 gives "1,5 sn" and 90000
        /// gives "90 sn".
        /// </summary>
        private static string Saniye(int ms)
        {
            return (ms / 1000d).ToString("0.#", CultureInfo.InvariantCulture).Replace('.', ',') + " sn";
        }

        /// <summary>
        /// Both numbers are rounded before subtracting, so the difference agrees with the values
        /// shown. Without an old value, no difference text is added. A difference below 0.5, which
        /// after rounding means zero, gives "aynı" with direction 0. Otherwise the text carries a
        /// sign and the direction is ±1: deger 520.4 and eski 480 round to 520 and 480, giving
        /// "+40" with direction 1.
        /// </summary>
        private static EtkiSatiri Farkli(string etiket, double deger, double? eski, string birim = "")
        {
            string metin = Kultur.Sayi((long)Math.Round(deger)) + birim;
            if (!eski.HasValue) return new EtkiSatiri(etiket, metin);
            double fark = Math.Round(deger) - Math.Round(eski.Value);
            if (Math.Abs(fark) < 0.5) return new EtkiSatiri(etiket, metin, "aynı");
            return new EtkiSatiri(etiket, metin, (fark > 0 ? "+" : "−") + Kultur.Sayi((long)Math.Abs(fark)) + birim, fark > 0 ? 1 : -1);
        }

        /// <summary>
        /// Finds the weakest fitted item of the given kind on the active ship and returns its
        /// upgraded value and label, or null if none is fitted. bosYuva is true when fewer items
        /// are fitted than the ship has slots of that kind. Ek items use the extra slots, and Lazer
        /// items use the laser slots. Every other kind, including Kalkan and Itici, reads the
        /// generator list and the KalkanYuvasi count.
        /// </summary>
        private static double? TakiliEnZayif(Hangar h, ushort aktifGemi, EsyaTuru tur, out bool bosYuva, out string takiliAd)
        {
            bosYuva = false;
            takiliAd = null;
            if (h == null) return null;
            GemiSinifi gemi = GemiSinifi.Bul(aktifGemi);
            GemiDonanimi donanim = h.Donanim(aktifGemi);
            List<long> takili = tur == EsyaTuru.Ek ? donanim.Ekler : tur == EsyaTuru.Lazer ? donanim.Lazerler : donanim.Jeneratorler;
            int yuva = tur == EsyaTuru.Ek ? gemi.EkYuva : tur == EsyaTuru.Lazer ? gemi.LazerYuvasi : gemi.KalkanYuvasi;
            bosYuva = takili.Count < yuva;
            double? enZayif = null;
            foreach (long kimlik in takili)
            {
                EsyaOrnegi ornek = h.Esya(kimlik);
                EsyaTanimi tanim = ornek != null ? EsyaTanimi.Bul(ornek.No) : null;
                // Generator slots can hold both shields and thrusters, so items of a different
                // kind are skipped here, as are instances whose definition cannot be found.
                if (tanim == null || tanim.Tur != tur) continue;
                double deger = tanim.Deger * EsyaTanimi.YukseltmeCarpani(ornek.Yukseltme);
                if (!enZayif.HasValue || deger < enZayif.Value)
                {
                    enZayif = deger;
                    // The label gets the upgrade level appended only when it is above zero, as in
                    // "KOD +3".
                    takiliAd = tanim.Kod + (ornek.Yukseltme > 0 ? " +" + ornek.Yukseltme : "");
                }
            }
            return enZayif;
        }

        /// <summary>
        /// The defaults are non-member and a multiplier of 1, and they are returned unchanged when
        /// there is no hangar. Membership is checked against the current UTC time in milliseconds.
        /// The ship's fire-interval multiplier is used only for a nonzero ship number that the
        /// content knows, and only if it is positive.
        /// </summary>
        public static void PilotTemposu(Hangar h, ushort aktifGemi, out bool uye, out double atisCarpani)
        {
            uye = false;
            atisCarpani = 1;
            if (h == null) return;
            uye = h.Uye(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            if (aktifGemi != 0 && Icerik.Simdi.Gemi(aktifGemi) != null)
            {
                double carpan = GemiDegerleri.Hesapla(h, aktifGemi, 0).AtisAralikCarpani;
                if (carpan > 0) atisCarpani = carpan;
            }
        }

        /// <summary>
        /// The item's value is its base value times the upgrade multiplier. Only the Lazer, Kalkan
        /// and Itici kinds get a comparison against the weakest fitted item, and only when a hangar
        /// is given. In the default branch, three specific item numbers get fixed texts, and any
        /// other item falls through with an empty list.
        /// </summary>
        public static List<EtkiSatiri> EsyaEtkileri(EsyaTanimi t, int yukseltme, Hangar h = null, ushort aktifGemi = 0)
        {
            var satirlar = new List<EtkiSatiri>();
            double deger = t.Deger * EsyaTanimi.YukseltmeCarpani(yukseltme);
            bool bosYuva;
            string takiliAd;
            switch (t.Tur)
            {
                case EsyaTuru.Lazer:
                {
                    double? takili = h == null ? null : TakiliEnZayif(h, aktifGemi, t.Tur, out bosYuva, out takiliAd);
                    bool uye;
                    double atisCarpani;
                    // This runs even with a null hangar. In that case it yields the non-member
                    // defaults, so a tempo can still be computed for the shop.
                    PilotTemposu(h, aktifGemi, out uye, out atisCarpani);
                    TempoAyari tempo = Icerik.Simdi.Tempo;
                    int aralikMs = tempo.AralikMs(uye, atisCarpani);
                    double olcek = tempo.HasarOlcegi(uye);
                    // Volleys per second are 1000 / aralikMs, scaled by the damage scale. With
                    // scale 1 and a 1000 ms interval, a value of 100 gives 100 per second. A
                    // fitted value of 80 goes through the same factor, so the line reads "+20".
                    double saniyede = olcek * 1000 / aralikMs;
                    // When takili is null, the lifted nullable product stays null, so Farkli shows
                    // no comparison.
                    satirlar.Add(Farkli("Saniyede hasar", deger * saniyede, takili * saniyede));
                    satirlar.Add(new EtkiSatiri("Yaylım hasarı", Kultur.Sayi((long)Math.Round(deger * olcek))));
                    if (h != null)
                        satirlar.Add(new EtkiSatiri("Senin atış hızın", Kultur.Ondalik(Math.Round(1000d / aralikMs, 2)) + " / sn"));
                    if (t.Kademe > 1)
                        satirlar.Add(new EtkiSatiri("Atış hızı", "%" + 5 * (t.Kademe - 1) + " daha sık", null, 1));
                    satirlar.Add(new EtkiSatiri("Menzil", Kultur.Sayi(Savas.LazerMenzili)));
                    break;
                }
                case EsyaTuru.Kalkan:
                {
                    double? takili = h == null ? null : TakiliEnZayif(h, aktifGemi, t.Tur, out bosYuva, out takiliAd);
                    satirlar.Add(Farkli("Kalkan", deger, takili));
                    satirlar.Add(new EtkiSatiri("Emilen hasar", Yuzde(Savas.KalkanEmme)));
                    break;
                }
                case EsyaTuru.Itici:
                {
                    double? takili = h == null ? null : TakiliEnZayif(h, aktifGemi, t.Tur, out bosYuva, out takiliAd);
                    satirlar.Add(Farkli("Hız", deger, takili));
                    break;
                }
                default:
                    if (t.No == 41) satirlar.Add(new EtkiSatiri("Onarım", "%1,5 gövde / sn"));
                    else if (t.No == 42) satirlar.Add(new EtkiSatiri("Lazer hasarı", "+%" + t.Deger));
                    else if (t.No == 43) satirlar.Add(new EtkiSatiri("Kazma hızı", "×2"));
                    break;
            }
            return satirlar;
        }

        public static string EsyaYuvasi(EsyaTanimi t)
        {
            switch (t.Tur)
            {
                case EsyaTuru.Lazer: return "Lazer yuvasına ya da eşlikçiye takılır";
                case EsyaTuru.Kalkan: return "Jeneratör yuvasına ya da eşlikçiye takılır";
                case EsyaTuru.Itici: return "Jeneratör yuvasına takılır";
                default: return "Ek yuvaya takılır (her modülden bir tane)";
            }
        }

        /// <summary>
        /// Comparison happens only when an active ship is given and it is a different class.
        /// Comparing a ship with itself would mark every line "aynı". Bonus lines appear only when
        /// a value differs from its neutral default.
        /// </summary>
        public static List<EtkiSatiri> GemiEtkileri(GemiSinifi s, GemiSinifi aktif = null)
        {
            bool kiyasla = aktif != null && aktif.No != s.No;
            var satirlar = new List<EtkiSatiri>();
            satirlar.Add(Farkli("Gövde", s.Govde, kiyasla ? aktif.Govde : default(double?)));
            satirlar.Add(Farkli("Hız", s.Hiz, kiyasla ? aktif.Hiz : default(double?)));
            satirlar.Add(Farkli("Lazer yuvası", s.LazerYuvasi, kiyasla ? aktif.LazerYuvasi : default(double?)));
            satirlar.Add(Farkli("Jeneratör yuvası", s.KalkanYuvasi, kiyasla ? aktif.KalkanYuvasi : default(double?)));
            satirlar.Add(Farkli("Ek yuva", s.EkYuva, kiyasla ? aktif.EkYuva : default(double?)));
            satirlar.Add(Farkli("Eşlikçi", s.Eslikci, kiyasla ? aktif.Eslikci : default(double?)));
            if (s.HasarBonus > 0)
                satirlar.Add(new EtkiSatiri("Lazer hasarı", "+" + Yuzde(s.HasarBonus), null, 1));
            if (s.KalkanBonus > 0)
                satirlar.Add(new EtkiSatiri("Kalkan", "+" + Yuzde(s.KalkanBonus), null, 1));
            if (s.KalkanDolumCarpani != 1)
                satirlar.Add(new EtkiSatiri("Kalkan dolumu", Carpan(s.KalkanDolumCarpani), null, 1));
            if (s.KalkanDolumGecikmeMs != Savas.KalkanDolmaGecikmesiMs)
                satirlar.Add(new EtkiSatiri("Dolum gecikmesi", Saniye(s.KalkanDolumGecikmeMs), null, s.KalkanDolumGecikmeMs < Savas.KalkanDolmaGecikmesiMs ? 1 : -1));
            if (s.ItkiBeklemeCarpani != 1)
                satirlar.Add(new EtkiSatiri("İtki beklemesi", Saniye((int)(YetenekTanimi.Bul(Yetenek.Itki).BeklemeMs * s.ItkiBeklemeCarpani)), null, 1));
            if (s.RoketBeklemeCarpani != 1)
                satirlar.Add(new EtkiSatiri("Roket beklemesi", Carpan(s.RoketBeklemeCarpani), null, 1));
            if (s.ArkaAciKorumasi)
                satirlar.Add(new EtkiSatiri("Arka açı", "ek hasar almaz", null, 1));
            return satirlar;
        }

        /// <summary>
        /// Laser ammo is described with multipliers and returns early. Rockets and other kinds show
        /// absolute damage, their extra effects, and either a range and flight time or fixed setup
        /// and lifetime values.
        /// </summary>
        public static List<EtkiSatiri> MuhimmatEtkileri(MuhimmatTanimi m, bool uye = false)
        {
            var satirlar = new List<EtkiSatiri>();
            if (m.Tur == MuhimmatTuru.Lazer)
            {
                satirlar.Add(new EtkiSatiri("Hasar", Carpan(m.HasarCarpani), null, m.HasarCarpani > 1 ? 1 : 0));
                if (m.KalkanCarpani != 1)
                    satirlar.Add(new EtkiSatiri("Kalkanlı hedefe", Carpan(m.HasarCarpani * m.KalkanCarpani), null, 1));
                if (m.NpcCarpani != 1)
                    satirlar.Add(new EtkiSatiri("Karanlık'a karşı", Carpan(m.HasarCarpani * m.NpcCarpani), null, 1));
                if (m.KalkanDelme > 0)
                    satirlar.Add(new EtkiSatiri("Kalkan delme", Yuzde(m.KalkanDelme), null, 1));
                if (m.KalkanEmme > 0)
                    satirlar.Add(new EtkiSatiri("Kalkan emme", Yuzde(m.KalkanEmme), null, 1));
                if (m.YanmaMs > 0)
                    satirlar.Add(new EtkiSatiri("Yanma", Saniye(m.YanmaMs) + " · " + Yuzde(m.YanmaOrani) + " / sn", null, 1));
                // Members use the tempo's member multiplier for ammo use, and non-members use 1.
                // The direction is positive only when the multiplier is below 1.
                double tuketim = uye ? Icerik.Simdi.Tempo.UyeMuhimmatCarpani : 1d;
                satirlar.Add(new EtkiSatiri("Tüketim", "yaylımda lazer başına " + Kultur.Ondalik(tuketim), null, tuketim < 1 ? 1 : 0));
                return satirlar;
            }
            satirlar.Add(new EtkiSatiri("Hasar", Kultur.Sayi(m.Hasar)));
            if (m.NpcCarpani != 1)
                satirlar.Add(new EtkiSatiri("Karanlık'a karşı", Carpan(m.NpcCarpani), null, 1));
            if (m.KalkanDelme > 0)
                satirlar.Add(new EtkiSatiri("Kalkan delme", Yuzde(m.KalkanDelme), null, 1));
            if (m.KalkanSilme > 0)
                satirlar.Add(new EtkiSatiri("Kalkan silme", Yuzde(m.KalkanSilme), null, 1));
            if (m.YavaslatmaYuzde > 0)
                satirlar.Add(new EtkiSatiri("Yavaşlatma", "%" + m.YavaslatmaYuzde + " · " + Saniye(m.YavaslatmaMs), null, 1));
            if (m.KilitEngeliMs > 0)
                satirlar.Add(new EtkiSatiri("Kilit engeli", Saniye(m.KilitEngeliMs), null, 1));
            if (m.Yaricap > 0)
                satirlar.Add(new EtkiSatiri(m.Tur == MuhimmatTuru.Mayin ? "Patlama alanı" : "Alan etkisi", Kultur.Sayi(m.Yaricap)));
            if (m.Tur == MuhimmatTuru.Roket)
            {
                satirlar.Add(new EtkiSatiri("Menzil", Kultur.Sayi(Savas.FuzeMenzili)));
                satirlar.Add(new EtkiSatiri("Uçuş süresi", Saniye(m.UcusMs) + (m.Kacinilmaz ? " · kaçılamaz" : "")));
            }
            else
            {
                satirlar.Add(new EtkiSatiri("Kurulma", Saniye(1500)));
                satirlar.Add(new EtkiSatiri("Ömür", Saniye(90000)));
            }
            satirlar.Add(new EtkiSatiri("Bekleme", Saniye(m.BeklemeMs)));
            return satirlar;
        }

        /// <summary>
        /// A crystal price decides on its own: with no hangar it is not blocked, and otherwise it
        /// is blocked only when the hangar's crystals fall short. Credits are checked against the
        /// balance the caller passes in, even without a hangar. Minerals are checked in order, and
        /// the first shortfall is reported. When nothing is short, the result is null.
        /// </summary>
        private static string BakiyeEngeli(long kredi, int[] maden, int kristal, Hangar h, long bendekiKredi)
        {
            if (kristal > 0)
                return h == null || h.Kristal >= kristal ? null : YetersizKristal;
            if (bendekiKredi < kredi) return "Yetersiz kredi";
            if (maden != null && h != null)
                for (int i = 0; i < 3 && i < maden.Length; i++)
                    if (h.Madenler[i] < maden[i]) return "Yetersiz " + Atolye.MadenAdi((Maden)i);
            return null;
        }

        /// <summary>
        /// The level and credit balance used for blockers come from the caller, not from the
        /// hangar. The entries are appended in section order: ships, items, escort, munitions, then
        /// keys.
        /// </summary>
        public static List<VitrinUrunu> Olustur(Hangar h, ushort aktifGemi, int seviye, long kredi)
        {
            var liste = new List<VitrinUrunu>();
            GemiSinifi aktif = GemiSinifi.Bul(aktifGemi);

            foreach (GemiSinifi gemi in GemiSinifi.Hepsi)
            {
                // Ownership comes from the hangar's ship list, and Stok is simply 1 or 0 for
                // ships.
                bool sahip = h != null && h.Gemiler.Contains(gemi.No);
                var gu = new VitrinUrunu
                {
                    Kimlik = "gemi:" + gemi.No,
                    Bolum = VitrinBolumu.Gemi,
                    AltBolum = gemi.Premium ? "Premium gemiler" : "Kredi gemileri",
                    Ad = gemi.Ad,
                    Kod = gemi.Ad,
                    Aciklama = gemi.Premium ? gemi.Ozellik + ": " + gemi.OzellikAciklama : "Tersane gemisi. Krediyle alınır, istasyonda geçilir.",
                    Etkiler = GemiEtkileri(gemi, aktif),
                    Kredi = gemi.Premium ? 0L : gemi.Fiyat,
                    Kristal = gemi.Kristal,
                    Seviye = gemi.Seviye,
                    Premium = gemi.Premium,
                    Sahip = sahip,
                    Stok = sahip ? 1 : 0,
                    Islem = HangarIslemTuru.GemiAl,
                    A = gemi.No,
                    Renk = gemi.Parlama
                };
                // Ownership wins over the level check, which in turn wins over the balance check.
                // A premium ship's credit price is forced to 0, so only its crystal price is
                // checked.
                gu.Engel = sahip ? "Zaten sende"
                    : seviye < gemi.Seviye ? "Seviye " + gemi.Seviye + " gerekir"
                    : BakiyeEngeli(gu.Kredi, null, gu.Kristal, h, kredi);
                liste.Add(gu);
            }

            foreach (EsyaTanimi esya in EsyaTanimi.Hepsi)
            {
                if (!esya.Satilik) continue;
                // Stok counts every owned instance of this definition, regardless of upgrade
                // level.
                int adet = 0;
                if (h != null)
                    foreach (EsyaOrnegi ornek in h.Esyalar)
                        if (ornek.No == esya.No) adet++;
                var eu = new VitrinUrunu
                {
                    Kimlik = "esya:" + esya.No,
                    Bolum = VitrinBolumu.Donanim,
                    AltBolum = esya.Tur == EsyaTuru.Lazer ? "Lazerler" : esya.Tur == EsyaTuru.Ek ? "Ek modüller" : "Jeneratörler",
                    Kod = esya.Kod,
                    Ad = esya.Ad,
                    Aciklama = esya.Aciklama + " " + EsyaYuvasi(esya) + ".",
                    Etkiler = EsyaEtkileri(esya, 0, h, aktifGemi),
                    Kredi = esya.Fiyat,
                    Maden = (int[])esya.MadenFiyati.Clone(),
                    Seviye = esya.Seviye,
                    Stok = adet,
                    Islem = HangarIslemTuru.SatinAl,
                    A = esya.No
                };
                eu.Engel = seviye < esya.Seviye ? "Seviye " + esya.Seviye + " gerekir"
                    : BakiyeEngeli(eu.Kredi, eu.Maden, 0, h, kredi);
                liste.Add(eu);
            }

            int eslikciSayisi = h != null ? h.Eslikciler.Count : 0;
            // There is a limit of five escorts. When full, the price is 0 and the name drops the
            // ordinal. Otherwise the next escort is priced by the current count: with 2 owned, "3.
            // eşlikçi" costs EslikciFiyati(2).
            bool dolu = eslikciSayisi >= 5;
            var eslikci = new VitrinUrunu
            {
                Kimlik = "eslikci",
                Bolum = VitrinBolumu.Eslikci,
                AltBolum = "Eşlikçiler",
                Kod = "EŞL",
                Ad = dolu ? "Eşlikçi" : (eslikciSayisi + 1) + ". eşlikçi",
                Aciklama = "Geminin çevresinde uçan küçük birim. Bir lazer ya da kalkan taşır; hangardan takılır.",
                Kredi = dolu ? 0L : Atolye.EslikciFiyati(eslikciSayisi),
                Stok = eslikciSayisi,
                Sahip = dolu,
                Islem = HangarIslemTuru.EslikciAl
            };
            eslikci.Etkiler.Add(new EtkiSatiri("Taşıdığı", "1 lazer ya da 1 kalkan"));
            eslikci.Etkiler.Add(new EtkiSatiri("Sende", eslikciSayisi + " / 5"));
            if (aktif != null)
                eslikci.Etkiler.Add(new EtkiSatiri(aktif.Ad + " taşır", aktif.Eslikci.ToString()));
            eslikci.Engel = dolu ? "Beş eşlikçin de var" : BakiyeEngeli(eslikci.Kredi, null, 0, h, kredi);
            liste.Add(eslikci);

            foreach (MuhimmatTanimi muhimmat in MuhimmatTanimi.Hepsi)
            {
                if (!muhimmat.Satilik) continue;
                int adet = h != null ? Cephane.Adet(h, muhimmat.No) : 0;
                var mu = new VitrinUrunu
                {
                    Kimlik = "muhimmat:" + muhimmat.No,
                    Bolum = muhimmat.Tur == MuhimmatTuru.Lazer ? VitrinBolumu.LazerMuhimmati
                        : muhimmat.Tur == MuhimmatTuru.Roket ? VitrinBolumu.Roket : VitrinBolumu.Mayin,
                    AltBolum = muhimmat.Premium ? "Premium" : "Krediyle",
                    Kod = muhimmat.Kod,
                    Ad = muhimmat.Ad,
                    Aciklama = muhimmat.Aciklama,
                    Etkiler = MuhimmatEtkileri(muhimmat, h != null && h.Uye(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())),
                    Kredi = muhimmat.Premium ? 0L : muhimmat.Fiyat,
                    Kristal = muhimmat.Kristal,
                    Seviye = muhimmat.Seviye,
                    Premium = muhimmat.Premium,
                    Stok = adet,
                    PaketAdedi = muhimmat.Paket,
                    Islem = HangarIslemTuru.MuhimmatAl,
                    A = muhimmat.No,
                    Renk = muhimmat.Renk
                };
                mu.Engel = seviye < muhimmat.Seviye ? "Seviye " + muhimmat.Seviye + " gerekir"
                    : (long)adet + muhimmat.Paket > 5000000L ? "Depo dolu"
                    : BakiyeEngeli(mu.Kredi, null, mu.Kristal, h, kredi);
                liste.Add(mu);
            }

            foreach (YarikTanimi yarik in YarikTanimi.Hepsi)
            {
                // Keys are counted per tier at index Kademe − 1. A missing or too-short array
                // counts as zero.
                int anahtarAdedi = h != null && h.Anahtarlar != null && h.Anahtarlar.Length >= yarik.Kademe ? h.Anahtarlar[yarik.Kademe - 1] : 0;
                var etkiler = new List<EtkiSatiri>();
                etkiler.Add(new EtkiSatiri("Açtığı yarık", yarik.Ad + " · " + yarik.ToplamDalga + " dalga"));
                etkiler.Add(new EtkiSatiri("Ödül", Kultur.Sayi(yarik.OdulKredi) + " kredi · " + Kultur.Sayi(yarik.OdulDeneyim) + " deneyim"));
                var au = new VitrinUrunu
                {
                    Kimlik = "anahtar:" + yarik.Kademe,
                    Bolum = VitrinBolumu.Anahtar,
                    AltBolum = "Krediyle",
                    Kod = "ANH",
                    Ad = yarik.Ad + " anahtarı",
                    Aciklama = "Bir " + yarik.Ad + " açar. Yarık hangardan, ev istasyonunda açılır.",
                    Etkiler = etkiler,
                    Kredi = yarik.AnahtarKredisi,
                    Maden = (int[])yarik.AnahtarMadeni.Clone(),
                    Seviye = yarik.Seviye,
                    Stok = anahtarAdedi,
                    Islem = HangarIslemTuru.AnahtarUret,
                    A = yarik.Kademe
                };
                au.Engel = seviye < yarik.Seviye ? "Seviye " + yarik.Seviye + " gerekir"
                    : BakiyeEngeli(au.Kredi, au.Maden, 0, h, kredi);
                liste.Add(au);

                // Crystal-priced store items of key type whose Alt equals Kademe − 1 are listed as
                // premium variants of the same key. They share the same effects list instance,
                // skip the level check, and are blocked only by the crystal balance.
                foreach (MagazaUrunu urun in Magaza.Urunler)
                {
                    if (urun.Tur != MagazaTuru.Anahtar || urun.Alt != yarik.Kademe - 1 || urun.Kristal <= 0) continue;
                    var pu = new VitrinUrunu
                    {
                        Kimlik = "urun:" + urun.No,
                        Bolum = VitrinBolumu.Anahtar,
                        AltBolum = "Premium",
                        Kod = "ANH",
                        Ad = yarik.Ad + " anahtarı",
                        Aciklama = "Bir " + yarik.Ad + " açar. Kristal'le hemen alınır; maden gerekmez.",
                        Etkiler = etkiler,
                        Kristal = urun.Kristal,
                        Seviye = 1,
                        Premium = true,
                        Stok = anahtarAdedi,
                        Islem = HangarIslemTuru.MagazaAl,
                        A = urun.No
                    };
                    pu.Engel = BakiyeEngeli(0L, null, pu.Kristal, h, kredi);
                    liste.Add(pu);
                }
            }
            return liste;
        }
    }
}
