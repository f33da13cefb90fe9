/*
 * Registers every tunable content value as a keyed field with a range and a getter/setter pair,
 * and builds content snapshots from key-to-value dictionaries. During type initialisation the
 * default snapshot is built first. AlanlariKur then walks the default definitions and calls Ekle
 * for each value, recording each field's default by reading it from that snapshot. Kur deep-copies
 * the defaults, checks each incoming pair with Dogrula, writes the accepted pairs through the
 * field's setter, and then repairs cross-field rules that single ranges cannot express. The active
 * snapshot is swapped as a single reference through Uygula and read back through Simdi.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Miteria.Ortak
{
    /// <summary>
    /// Ayarlanabilir içeriğin tamamı — gemiler, npc'ler, eşyalar, sektörler, yarıklar, başarımlar.
    /// Her ayar; anahtarı, aralığı ve okuma/yazma çiftiyle bir alan olarak listelenir.
    /// </summary>
    public static class Icerik
    {
        /// <summary>
        /// Upper bound for the credit and experience fields that can reach ten billion; values that
        /// large need a long, which is what U produces.
        /// </summary>
        private const double Milyar10 = 1e10;

        /// <summary>
        /// Returns whichever snapshot Uygula last published; until then it is Varsayilan, assigned
        /// by the initialiser of _simdi.
        /// </summary>
        public static IcerikAnlik Simdi => System.Threading.Volatile.Read(ref _simdi);

        /// <summary>
        /// Passing null restores the defaults rather than storing null, so Simdi never returns
        /// null.
        /// </summary>
        public static void Uygula(IcerikAnlik a) => System.Threading.Volatile.Write(ref _simdi, a ?? Varsayilan);

        /// <summary>
        /// Fields in registration order, which is the order of the Ekle calls in AlanlariKur.
        /// </summary>
        public static IReadOnlyList<IcerikAlani> Alanlar => _alanlar;

        /// <summary>
        /// Returns null for a null or unknown key, and also while AlanlariKur is still running,
        /// because _kuruldu stays false until that method returns; code run during registration
        /// therefore cannot look fields up.
        /// </summary>
        public static IcerikAlani Alan(string anahtar) =>
            anahtar != null && _kuruldu && _sozluk.TryGetValue(anahtar, out IcerikAlani a) ? a : null;

        // ===== Kurulum =====

        static IcerikAnlik VarsayilanKur()
        {
            // Builds the baseline snapshot with Surum 0 from each definition type's Varsayilanlar
            // and fresh settings objects; Kur always works on a DerinKopya of it, so setters never
            // write into this snapshot.
            IcerikAnlik a = new IcerikAnlik
            {
                Surum = 0,
                Gemiler = GemiSinifi.Varsayilanlar,
                Npcler = NpcTuru.Varsayilanlar,
                Esyalar = EsyaTanimi.Varsayilanlar,
                Haritalar = HaritaTanimi.Varsayilanlar,
                Yariklar = YarikTanimi.Varsayilanlar,
                Basarimlar = Basarimlar.Varsayilanlar,
                Sefer = Sefer.Varsayilanlar,
                Urunler = Magaza.Varsayilanlar,
                SezonUcretsiz = new SezonOdulu[SezonKarti.Kademe],
                SezonUcretli = new SezonOdulu[SezonKarti.Kademe],
                Gorev = new GorevAyari(),
                Maden = new MadenAyari(),
                Carpan = new GenelCarpanlar(),
                Muhimmatlar = MuhimmatTanimi.Varsayilanlar,
                MuhimmatAyar = new MuhimmatAyari(),
                Tempo = new TempoAyari(),
                Pasifler = TarafPasifi.Varsayilanlar,
                Galaksi = new GalaksiAyari()
            };
            // Season tiers are numbered from 1 but stored from index 0, so tier b lands at b - 1;
            // with Kademe tiers both arrays end up fully filled.
            for (int b = 1; b <= SezonKarti.Kademe; b++)
            {
                a.SezonUcretsiz[b - 1] = SezonKarti.VarsayilanOdul(b, false);
                a.SezonUcretli[b - 1] = SezonKarti.VarsayilanOdul(b, true);
            }
            return a;
        }

        /// <summary>
        /// Bir değerin, alanın aralığı içinde olup olmadığını söyler. Uygunsa null, değilse
        /// hatanın metnini döner.
        /// </summary>
        public static string Dogrula(string anahtar, double deger)
        {
            // Checks run in order (existence, finiteness, whole number, range), and the first
            // failure decides the message.
            IcerikAlani a = Alan(anahtar);
            if (a == null) return anahtar + ": böyle bir alan yok.";
            if (double.IsNaN(deger) || double.IsInfinity(deger))
                return a.Grup + " · " + a.Etiket + ": sayı olmalı.";
            // Integer fields accept values within 1e-9 of a whole number, so 3.0000000001 passes
            // and is later rounded to 3 by T, while 2.5 is rejected.
            if (!a.Ondalik && Math.Abs(deger - Math.Round(deger)) > 1e-9)
                return a.Grup + " · " + a.Etiket + ": tam sayı olmalı.";
            // Bounds are inclusive, so a field with range 0..1 accepts both 0 and 1.
            if (deger < a.EnAz || deger > a.EnCok)
                return a.Grup + " · " + a.Etiket + ": " + Yaz(a.EnAz) + " ile " + Yaz(a.EnCok) + " arasında olmalı.";
            return null;
        }

        /// <summary>
        /// Whole values go through Kultur.Sayi; others are printed with up to three decimals and a
        /// comma as decimal separator, so 0.25 becomes "0,25" and 1.23456 becomes "1,235".
        /// </summary>
        static string Yaz(double v) => Math.Abs(v - Math.Round(v)) < 1e-9
            ? Kultur.Sayi((long)Math.Round(v))
            : v.ToString("0.###", CultureInfo.InvariantCulture).Replace('.', ',');

        /// <summary>
        /// Değer sözlüğünden bir profil kurar. Bilinmeyen anahtar ya da aralık dışı değer atlanır;
        /// yerinde varsayılan kalır.
        /// </summary>
        public static IcerikAnlik Kur(IDictionary<string, double> degerler, int surum, List<string> hatalar = null)
        {
            // Starts from a deep copy so setters never change Varsayilan or any published
            // snapshot; keys absent from degerler keep their default values.
            IcerikAnlik a = Varsayilan.DerinKopya();
            a.Surum = surum;
            // A null dictionary yields a plain copy of the defaults carrying the given version.
            if (degerler != null)
            {
                foreach (var kv in degerler)
                {
                    string hata = Dogrula(kv.Key, kv.Value);
                    // Rejected pairs are reported when a list is given and otherwise dropped; they
                    // are neither written nor recorded in Degerler.
                    if (hata != null) { hatalar?.Add(hata); continue; }
                    Alan(kv.Key).Yaz(a, kv.Value);
                    // Stores the raw input rather than the rounded value the setter wrote, so
                    // 2.9999999999 is recorded as such while the field holds 3.
                    a.Degerler[kv.Key] = kv.Value;
                }
            }
            // Descriptions are regenerated after all writes so a changed Hedef shows up in the
            // text; achievements without a Kalip keep their existing Aciklama.
            foreach (var b in a.Basarimlar)
                if (!string.IsNullOrEmpty(b.Kalip)) b.Aciklama = string.Format(b.Kalip, Kultur.Sayi(b.Hedef));

            // Minimum and maximum per mineral are separate fields with independent ranges, so an
            // inverted pair can only be caught here: EnAz 40 with EnCok 25 ends as 40..40.
            for (int i = 0; i < 3; i++)
                if (a.Maden.EnCok[i] < a.Maden.EnAz[i])
                {
                    hatalar?.Add(MadenAd[i] + ": en çok miktar en azdan küçük olamaz.");
                    a.Maden.EnCok[i] = a.Maden.EnAz[i];
                }

            // A wave becomes empty when every per-type count field for it is set to 0, since
            // DalgaAyarla then leaves no entries; such a wave is replaced by the wave at the same
            // index of the default rift with the same Kademe.
            foreach (var y in a.Yariklar)
                for (int d = 0; d < y.Dalgalar.Length; d++)
                    if (y.Dalgalar[d].Length == 0)
                    {
                        hatalar?.Add(y.Ad + " " + (d + 1) + ". dalga boş kalamaz.");
                        // Cloned so later edits to this snapshot cannot alter the default wave
                        // array.
                        y.Dalgalar[d] = (ushort[])Varsayilan.Yarik(y.Kademe).Dalgalar[d].Clone();
                    }
            return a;
        }

        /// <summary>
        /// Registers one field; its Varsayilan is read with the field's own getter from the default
        /// snapshot, so it matches what VarsayilanKur built. The list keeps registration order
        /// while the dictionary serves lookups by key.
        /// </summary>
        static void Ekle(string anahtar, string tur, string grup, string etiket,
            double enAz, double enCok, Func<IcerikAnlik, double> oku, Action<IcerikAnlik, double> yaz,
            bool ondalik = false)
        {
            IcerikAlani a = new IcerikAlani
            {
                Anahtar = anahtar, Tur = tur, Grup = grup, Etiket = etiket,
                EnAz = enAz, EnCok = enCok, Ondalik = ondalik, Oku = oku, Yaz = yaz
            };
            a.Varsayilan = oku(Varsayilan);
            _alanlar.Add(a);
            _sozluk[anahtar] = a;
        }

        /// <summary>
        /// Rounds with Math.Round's default to-even rule before casting, so 2.5 becomes 2 and 3.5
        /// becomes 4; values from Dogrula-checked integer fields are already within 1e-9 of a whole
        /// number. U does the same into a long for fields whose range, up to Milyar10, exceeds int.
        /// </summary>
        static int T(double v) => (int)Math.Round(v);
        static long U(double v) => (long)Math.Round(v);

        /// <summary>
        /// Runs once, as the initialiser of _kuruldu. Loops copy the loop index or the definition's
        /// number into a local (tr, no, ii, mi, kd) before building lambdas, because a for loop
        /// shares one variable across iterations and every closure would otherwise see its final
        /// value, for example 3 after a mineral loop, which is past the arrays' end. The lambdas
        /// look definitions up by number in the snapshot they are given instead of capturing the
        /// default object, so they act on any deep copy.
        /// </summary>
        private static bool AlanlariKur()
        {
            // ---- Genel çarpanlar ----
            Ekle("carpan.deneyim", "carpan", "Kazanç çarpanı", "Deneyim ×", 0.1, 10, o => o.Carpan.Deneyim, (o, v) => o.Carpan.Deneyim = v, true);
            Ekle("carpan.kredi", "carpan", "Kazanç çarpanı", "Kredi ×", 0.1, 10, o => o.Carpan.Kredi, (o, v) => o.Carpan.Kredi = v, true);
            Ekle("carpan.onur", "carpan", "Kazanç çarpanı", "Onur ×", 0.1, 10, o => o.Carpan.Onur, (o, v) => o.Carpan.Onur = v, true);
            Ekle("carpan.ganimet", "carpan", "Kazanç çarpanı", "Ganimet ×", 0.1, 10, o => o.Carpan.Ganimet, (o, v) => o.Carpan.Ganimet = v, true);
            Ekle("carpan.maden", "carpan", "Kazanç çarpanı", "Maden ×", 0.1, 10, o => o.Carpan.Maden, (o, v) => o.Carpan.Maden = v, true);
            // Boolean settings are exposed as 1/0: the getter gives 1 or 0, and the setter treats
            // 0.5 and above as true. Because the field is integer-only with range 0..1, only 0 and
            // 1 ever pass Dogrula.
            Ekle("carpan.odullere_uygula", "carpan", "Kazanç çarpanı", "Görev, sefer ve yarık ödüllerine de uygula (1/0)", 0, 1, o => o.Carpan.OdullereUygula ? 1 : 0, (o, v) => o.Carpan.OdullereUygula = v >= 0.5);
            Ekle("carpan.akin_otomatik", "carpan", "Karanlık Akını", "Cumartesi 20:00 otomatik (1/0)", 0, 1, o => o.Carpan.AkinOtomatik ? 1 : 0, (o, v) => o.Carpan.AkinOtomatik = v >= 0.5);

            // ---- Taraf pasifleri ve Kut / Otağ / Ulca ----
            foreach (TarafPasifi p in TarafPasifi.Varsayilanlar)
            {
                int tr = p.Taraf;
                // One decimal percent field per side, keyed by the side number taken from the
                // default passives; the lambdas find the passive in the target snapshot through
                // Pasif.
                Ekle("taraf." + tr + ".pasif", "galaksi", "Taraf pasifi", Taraflar.KisaAd(p.Taraf) + " · " + p.Ad + " (%)", 0, 20, o => o.Pasif(tr).Yuzde, (o, v) => o.Pasif(tr).Yuzde = v, true);
            }
            // Whole-number galaxy settings go through T or U to match the int or long type of the
            // GalaksiAyari field, while percentages are written as doubles unrounded.
            Ekle("galaksi.kut_sure_dk", "galaksi", "Kut (Otağ'ı alan güç)", "Süre (dk)", 1, 1440, o => o.Galaksi.KutSureDk, (o, v) => o.Galaksi.KutSureDk = T(v));
            Ekle("galaksi.kut_yuzde", "galaksi", "Kut (Otağ'ı alan güç)", "Deneyim ve kredi bonusu (%)", 0, 100, o => o.Galaksi.KutYuzde, (o, v) => o.Galaksi.KutYuzde = v, true);
            Ekle("galaksi.otag_saniye", "galaksi", "Otağ (Kızılelma)", "Rakipsiz tutma (sn)", 5, 3600, o => o.Galaksi.OtagSaniye, (o, v) => o.Galaksi.OtagSaniye = T(v));
            Ekle("galaksi.otag_yaricap", "galaksi", "Otağ (Kızılelma)", "Yarıçap", 200, 5000, o => o.Galaksi.OtagYaricapi, (o, v) => o.Galaksi.OtagYaricapi = T(v));
            Ekle("galaksi.otag_kredi", "galaksi", "Otağ (Kızılelma)", "Ele geçirme kredisi (Ulca)", 0, Milyar10, o => o.Galaksi.OtagKredi, (o, v) => o.Galaksi.OtagKredi = U(v));
            Ekle("galaksi.otag_onur", "galaksi", "Otağ (Kızılelma)", "Ele geçirme onuru", 0, 1e7, o => o.Galaksi.OtagOnur, (o, v) => o.Galaksi.OtagOnur = U(v));
            Ekle("galaksi.ulca_kayip", "galaksi", "Ulca (ham ganimet)", "Düşünce yiten pay (%)", 0, 100, o => o.Galaksi.UlcaKayipYuzde, (o, v) => o.Galaksi.UlcaKayipYuzde = v, true);
            Ekle("galaksi.ulca_kapma", "galaksi", "Ulca (ham ganimet)", "Yiten payın düşürene geçen bölümü (%)", 0, 100, o => o.Galaksi.UlcaKapmaYuzde, (o, v) => o.Galaksi.UlcaKapmaYuzde = v, true);
            Ekle("galaksi.sira_hak_sn", "galaksi", "Dolu sektör", "Sıra gelince giriş hakkı (sn)", 5, 300, o => o.Galaksi.SiraHakSaniye, (o, v) => o.Galaksi.SiraHakSaniye = T(v));

            // ---- Gemiler ----
            foreach (GemiSinifi g in GemiSinifi.Varsayilanlar)
            {
                int no = g.No;
                string p = "gemi." + no + ".";
                string grup = g.Ad;
                // Every ship gets these eight base fields; byte-typed members are cast after
                // rounding, and their ranges, at most 30, keep the cast in range.
                Ekle(p + "govde", "gemi", grup, "Gövde", 100, 1e7, o => o.Gemi(no).Govde, (o, v) => o.Gemi(no).Govde = T(v));
                Ekle(p + "hiz", "gemi", grup, "Hız", 50, 2000, o => o.Gemi(no).Hiz, (o, v) => o.Gemi(no).Hiz = T(v));
                Ekle(p + "lazer_yuvasi", "gemi", grup, "Lazer yuvası", 1, 20, o => o.Gemi(no).LazerYuvasi, (o, v) => o.Gemi(no).LazerYuvasi = (byte)T(v));
                Ekle(p + "kalkan_yuvasi", "gemi", grup, "Jeneratör yuvası", 1, 20, o => o.Gemi(no).KalkanYuvasi, (o, v) => o.Gemi(no).KalkanYuvasi = (byte)T(v));
                Ekle(p + "ek_yuva", "gemi", grup, "Ek yuva", 0, 10, o => o.Gemi(no).EkYuva, (o, v) => o.Gemi(no).EkYuva = (byte)T(v));
                Ekle(p + "eslikci", "gemi", grup, "Eşlikçi", 0, 5, o => o.Gemi(no).Eslikci, (o, v) => o.Gemi(no).Eslikci = (byte)T(v));
                Ekle(p + "fiyat", "gemi", grup, "Fiyat (kredi)", 0, Milyar10, o => o.Gemi(no).Fiyat, (o, v) => o.Gemi(no).Fiyat = U(v));
                Ekle(p + "seviye", "gemi", grup, "Seviye şartı", 1, 30, o => o.Gemi(no).Seviye, (o, v) => o.Gemi(no).Seviye = (byte)T(v));
                // Only premium ships expose a crystal price and the combat modifiers below.
                if (g.Premium)
                {
                    Ekle(p + "kristal", "gemi", grup, "Fiyat (Kristal)", 1, 1e6, o => o.Gemi(no).Kristal, (o, v) => o.Gemi(no).Kristal = T(v));
                    // Bonus fractions are edited as whole percents: a stored 0.15 reads as 15, and
                    // writing 15 stores 0.15. Reading rounds, so a stored 0.125 would show as 12
                    // under to-even rounding.
                    Ekle(p + "hasar_bonus", "gemi", grup, "Hasar bonusu %", 0, 200, o => Math.Round(o.Gemi(no).HasarBonus * 100d), (o, v) => o.Gemi(no).HasarBonus = v / 100d);
                    Ekle(p + "kalkan_bonus", "gemi", grup, "Kalkan bonusu %", 0, 200, o => Math.Round(o.Gemi(no).KalkanBonus * 100d), (o, v) => o.Gemi(no).KalkanBonus = v / 100d);
                    Ekle(p + "kalkan_dolum", "gemi", grup, "Kalkan dolum ×", 0.1, 10, o => o.Gemi(no).KalkanDolumCarpani, (o, v) => o.Gemi(no).KalkanDolumCarpani = v, true);
                    Ekle(p + "kalkan_gecikme_ms", "gemi", grup, "Kalkan dolum gecikmesi (ms)", 0, 60000, o => o.Gemi(no).KalkanDolumGecikmeMs, (o, v) => o.Gemi(no).KalkanDolumGecikmeMs = T(v));
                    Ekle(p + "itki_bekleme", "gemi", grup, "İtki bekleme ×", 0.1, 3, o => o.Gemi(no).ItkiBeklemeCarpani, (o, v) => o.Gemi(no).ItkiBeklemeCarpani = v, true);
                    Ekle(p + "roket_bekleme", "gemi", grup, "Roket bekleme ×", 0.1, 3, o => o.Gemi(no).RoketBeklemeCarpani, (o, v) => o.Gemi(no).RoketBeklemeCarpani = v, true);
                }
            }

            // ---- Tempo ----
            Ekle("tempo.oyuncu_atis_ms", "tempo", "Atış aralığı", "Pilot lazerleri (ms)", 200, 5000, o => o.Tempo.OyuncuAtisMs, (o, v) => o.Tempo.OyuncuAtisMs = T(v));
            Ekle("tempo.npc_atis_ms", "tempo", "Atış aralığı", "Karanlık gemileri (ms)", 200, 5000, o => o.Tempo.NpcAtisMs, (o, v) => o.Tempo.NpcAtisMs = T(v));
            Ekle("tempo.uye_atis_carpani", "tempo", "Öncü üye", "Atış aralığı ×", 0.25, 1, o => o.Tempo.UyeAtisCarpani, (o, v) => o.Tempo.UyeAtisCarpani = v, true);
            Ekle("tempo.uye_yaylim_hasar", "tempo", "Öncü üye", "Yaylım hasarı ×", 0.25, 1.5, o => o.Tempo.UyeYaylimHasarCarpani, (o, v) => o.Tempo.UyeYaylimHasarCarpani = v, true);
            Ekle("tempo.uye_muhimmat", "tempo", "Öncü üye", "Yaylım başı mühimmat ×", 0.25, 1, o => o.Tempo.UyeMuhimmatCarpani, (o, v) => o.Tempo.UyeMuhimmatCarpani = v, true);
            Ekle("tempo.yedek_isin", "tempo", "Yedek ışın", "Mühimmatsız hasar ×", 0.05, 1, o => o.Tempo.YedekIsinCarpani, (o, v) => o.Tempo.YedekIsinCarpani = v, true);

            // ---- Mühimmat ----
            foreach (MuhimmatTanimi m in MuhimmatTanimi.Varsayilanlar)
            {
                int no = m.No;
                string p = "muhimmat." + no + ".";
                string grup = MuhimmatTanimi.TurAdi(m.Tur) + " · " + m.Ad;
                // The field set depends on the ammo type. Lasers get a damage multiplier plus
                // absorb and burn fields, while other types get flat damage plus slow, radius and
                // cooldown fields. Every type except mines gets shield, NPC and pierce fields, and
                // only mines get shield wipe and lock block.
                if (m.Tur == MuhimmatTuru.Lazer) Ekle(p + "carpan", "muhimmat", grup, "Hasar ×", 0.1, 20, o => o.Muhimmat(no).HasarCarpani, (o, v) => o.Muhimmat(no).HasarCarpani = v, true);
                else Ekle(p + "hasar", "muhimmat", grup, "Hasar", 0, 1e7, o => o.Muhimmat(no).Hasar, (o, v) => o.Muhimmat(no).Hasar = T(v));
                if (m.Tur != MuhimmatTuru.Mayin)
                {
                    Ekle(p + "kalkan_carpan", "muhimmat", grup, "Kalkanlı hedefe ×", 0.1, 20, o => o.Muhimmat(no).KalkanCarpani, (o, v) => o.Muhimmat(no).KalkanCarpani = v, true);
                    Ekle(p + "npc_carpan", "muhimmat", grup, "Karanlık'a ×", 0.1, 20, o => o.Muhimmat(no).NpcCarpani, (o, v) => o.Muhimmat(no).NpcCarpani = v, true);
                    Ekle(p + "kalkan_delme", "muhimmat", grup, "Kalkan delme %", 0, 100, o => Math.Round(o.Muhimmat(no).KalkanDelme * 100d), (o, v) => o.Muhimmat(no).KalkanDelme = v / 100d);
                }
                if (m.Tur == MuhimmatTuru.Lazer)
                {
                    Ekle(p + "kalkan_emme", "muhimmat", grup, "Kalkan emme %", 0, 100, o => Math.Round(o.Muhimmat(no).KalkanEmme * 100d), (o, v) => o.Muhimmat(no).KalkanEmme = v / 100d);
                    Ekle(p + "yanma_ms", "muhimmat", grup, "Yanma (ms)", 0, 60000, o => o.Muhimmat(no).YanmaMs, (o, v) => o.Muhimmat(no).YanmaMs = T(v));
                    Ekle(p + "yanma_orani", "muhimmat", grup, "Yanma % / sn", 0, 100, o => Math.Round(o.Muhimmat(no).YanmaOrani * 100d), (o, v) => o.Muhimmat(no).YanmaOrani = v / 100d);
                }
                else
                {
                    Ekle(p + "yavaslatma", "muhimmat", grup, "Yavaşlatma %", 0, 90, o => o.Muhimmat(no).YavaslatmaYuzde, (o, v) => o.Muhimmat(no).YavaslatmaYuzde = T(v));
                    Ekle(p + "yavaslatma_ms", "muhimmat", grup, "Yavaşlatma (ms)", 0, 60000, o => o.Muhimmat(no).YavaslatmaMs, (o, v) => o.Muhimmat(no).YavaslatmaMs = T(v));
                    Ekle(p + "yaricap", "muhimmat", grup, "Alan yarıçapı", 0, 3000, o => o.Muhimmat(no).Yaricap, (o, v) => o.Muhimmat(no).Yaricap = T(v));
                    Ekle(p + "bekleme_ms", "muhimmat", grup, "Bekleme (ms)", 500, 120000, o => o.Muhimmat(no).BeklemeMs, (o, v) => o.Muhimmat(no).BeklemeMs = T(v));
                }
                if (m.Tur == MuhimmatTuru.Mayin)
                {
                    Ekle(p + "kalkan_silme", "muhimmat", grup, "Kalkan silme %", 0, 100, o => Math.Round(o.Muhimmat(no).KalkanSilme * 100d), (o, v) => o.Muhimmat(no).KalkanSilme = v / 100d);
                    Ekle(p + "kilit_engeli_ms", "muhimmat", grup, "Kilit engeli (ms)", 0, 60000, o => o.Muhimmat(no).KilitEngeliMs, (o, v) => o.Muhimmat(no).KilitEngeliMs = T(v));
                }
                // Premium ammo is priced only in crystals and the rest only in credits, so each
                // ammo gets exactly one price field, with a minimum of 1.
                if (m.Premium) Ekle(p + "kristal", "muhimmat", grup, "Paket fiyatı (Kristal)", 1, 1e6, o => o.Muhimmat(no).Kristal, (o, v) => o.Muhimmat(no).Kristal = T(v));
                else Ekle(p + "fiyat", "muhimmat", grup, "Paket fiyatı (kredi)", 1, Milyar10, o => o.Muhimmat(no).Fiyat, (o, v) => o.Muhimmat(no).Fiyat = U(v));
                Ekle(p + "paket", "muhimmat", grup, "Paket adedi", 1, 1e6, o => o.Muhimmat(no).Paket, (o, v) => o.Muhimmat(no).Paket = T(v));
                Ekle(p + "seviye", "muhimmat", grup, "Seviye şartı", 1, 30, o => o.Muhimmat(no).Seviye, (o, v) => o.Muhimmat(no).Seviye = (byte)T(v));
                Ekle(p + "satilik", "muhimmat", grup, "Satılık (1/0)", 0, 1, o => o.Muhimmat(no).Satilik ? 1 : 0, (o, v) => o.Muhimmat(no).Satilik = v >= 0.5);
            }
            // Starting stock and reward amounts are plain integer fields shared by all ammo,
            // stored in MuhimmatAyar rather than per ammo definition.
            Ekle("muhimmat.baslangic.cakmak", "muhimmat", "Başlangıç stoğu", "Çakmak", 0, 1e6, o => o.MuhimmatAyar.BaslangicCakmak, (o, v) => o.MuhimmatAyar.BaslangicCakmak = T(v));
            Ekle("muhimmat.baslangic.yildirim", "muhimmat", "Başlangıç stoğu", "Yıldırım", 0, 1e6, o => o.MuhimmatAyar.BaslangicYildirim, (o, v) => o.MuhimmatAyar.BaslangicYildirim = T(v));
            Ekle("muhimmat.baslangic.sapan", "muhimmat", "Başlangıç stoğu", "Sapan", 0, 1e5, o => o.MuhimmatAyar.BaslangicSapan, (o, v) => o.MuhimmatAyar.BaslangicSapan = T(v));
            Ekle("muhimmat.baslangic.kapan", "muhimmat", "Başlangıç stoğu", "Kapan", 0, 1e5, o => o.MuhimmatAyar.BaslangicKapan, (o, v) => o.MuhimmatAyar.BaslangicKapan = T(v));
            Ekle("muhimmat.npc.cakmak_taban", "muhimmat", "Karanlık ganimeti", "Çakmak tabanı", 0, 1e5, o => o.MuhimmatAyar.NpcCakmakTaban, (o, v) => o.MuhimmatAyar.NpcCakmakTaban = T(v));
            Ekle("muhimmat.npc.cakmak_seviye", "muhimmat", "Karanlık ganimeti", "Çakmak × seviye", 0, 1e4, o => o.MuhimmatAyar.NpcCakmakSeviye, (o, v) => o.MuhimmatAyar.NpcCakmakSeviye = T(v));
            Ekle("muhimmat.npc.roket_sansi", "muhimmat", "Karanlık ganimeti", "Roket olasılığı (0-1)", 0, 1, o => o.MuhimmatAyar.NpcRoketSansi, (o, v) => o.MuhimmatAyar.NpcRoketSansi = v, true);
            Ekle("muhimmat.npc.roket_adet", "muhimmat", "Karanlık ganimeti", "Roket adedi", 0, 1000, o => o.MuhimmatAyar.NpcRoketAdet, (o, v) => o.MuhimmatAyar.NpcRoketAdet = T(v));
            Ekle("muhimmat.gorev.cakmak_taban", "muhimmat", "Görev ödülü", "Çakmak tabanı", 0, 1e6, o => o.MuhimmatAyar.GorevCakmakTaban, (o, v) => o.MuhimmatAyar.GorevCakmakTaban = T(v));
            Ekle("muhimmat.gorev.cakmak_seviye", "muhimmat", "Görev ödülü", "Çakmak × seviye", 0, 1e5, o => o.MuhimmatAyar.GorevCakmakSeviye, (o, v) => o.MuhimmatAyar.GorevCakmakSeviye = T(v));
            Ekle("muhimmat.gorev.roket", "muhimmat", "Görev ödülü", "Roket adedi", 0, 1000, o => o.MuhimmatAyar.GorevRoket, (o, v) => o.MuhimmatAyar.GorevRoket = T(v));

            // ---- Donanım ----
            foreach (EsyaTanimi e in EsyaTanimi.Varsayilanlar)
            {
                int no = e.No;
                string p = "esya." + no + ".";
                string grup = e.Ad;
                // Only lasers, shields, thrusters and item number 42 get a deger field, each with
                // its own label and range; other items expose only price, mineral costs, level and
                // the for-sale flag.
                if (e.Tur == EsyaTuru.Lazer) Ekle(p + "deger", "esya", grup, "Hasar", 1, 1e5, o => o.Esya(no).Deger, (o, v) => o.Esya(no).Deger = T(v));
                else if (e.Tur == EsyaTuru.Kalkan) Ekle(p + "deger", "esya", grup, "Kalkan", 1, 1e6, o => o.Esya(no).Deger, (o, v) => o.Esya(no).Deger = T(v));
                else if (e.Tur == EsyaTuru.Itici) Ekle(p + "deger", "esya", grup, "Hız etkisi", 1, 1000, o => o.Esya(no).Deger, (o, v) => o.Esya(no).Deger = T(v));
                else if (no == 42) Ekle(p + "deger", "esya", grup, "Hasar bonusu %", 0, 100, o => o.Esya(no).Deger, (o, v) => o.Esya(no).Deger = T(v));
                Ekle(p + "fiyat", "esya", grup, "Fiyat (kredi)", 0, Milyar10, o => o.Esya(no).Fiyat, (o, v) => o.Esya(no).Fiyat = U(v));
                // One mineral cost field per MadenKod entry, keyed by that code and indexed
                // through the captured mi.
                for (int i = 0; i < 3; i++)
                {
                    int mi = i;
                    Ekle(p + MadenKod[i], "esya", grup, MadenAd[i], 0, 1e6, o => o.Esya(no).MadenFiyati[mi], (o, v) => o.Esya(no).MadenFiyati[mi] = T(v));
                }
                Ekle(p + "seviye", "esya", grup, "Seviye şartı", 1, 30, o => o.Esya(no).Seviye, (o, v) => o.Esya(no).Seviye = (byte)T(v));
                Ekle(p + "satilik", "esya", grup, "Satılık (1/0)", 0, 1, o => o.Esya(no).Satilik ? 1 : 0, (o, v) => o.Esya(no).Satilik = v >= 0.5);
            }

            // ---- NPC ----
            foreach (NpcTuru n in NpcTuru.Varsayilanlar)
            {
                int no = n.No;
                string p = "npc." + no + ".";
                string grup = n.Ad;
                Ekle(p + "govde", "npc", grup, "Gövde (can)", 1, 1e8, o => o.Npc(no).Govde, (o, v) => o.Npc(no).Govde = T(v));
                Ekle(p + "kalkan", "npc", grup, "Kalkan", 0, 1e8, o => o.Npc(no).Kalkan, (o, v) => o.Npc(no).Kalkan = T(v));
                Ekle(p + "hasar", "npc", grup, "Hasar", 0, 1e6, o => o.Npc(no).Hasar, (o, v) => o.Npc(no).Hasar = T(v));
                Ekle(p + "hiz", "npc", grup, "Hız", 50, 2000, o => o.Npc(no).Hiz, (o, v) => o.Npc(no).Hiz = T(v));
                Ekle(p + "menzil", "npc", grup, "Menzil", 100, 5000, o => o.Npc(no).Menzil, (o, v) => o.Npc(no).Menzil = T(v));
                Ekle(p + "deneyim", "npc", grup, "Ödül deneyim", 0, 1e8, o => o.Npc(no).Deneyim, (o, v) => o.Npc(no).Deneyim = T(v));
                Ekle(p + "kredi", "npc", grup, "Ödül kredi", 0, 1e9, o => o.Npc(no).Kredi, (o, v) => o.Npc(no).Kredi = T(v));
                for (int i = 0; i < 3; i++)
                {
                    int mi = i;
                    Ekle(p + MadenKod[i], "npc", grup, "Düşen " + MadenAd[i], 0, 1e5, o => o.Npc(no).MadenDususu[mi], (o, v) => o.Npc(no).MadenDususu[mi] = T(v));
                }
                Ekle(p + "kutu_sansi", "npc", grup, "Kutu olasılığı (0-1)", 0, 1, o => o.Npc(no).KutuSansi, (o, v) => o.Npc(no).KutuSansi = v, true);
                // Respawn time is editable only for types whose default is positive, so a type
                // that does not respawn cannot be given a respawn time through a profile.
                if (n.YenidenDogmaMs > 0)
                    Ekle(p + "dogma_ms", "npc", grup, "Yeniden doğma (ms)", 1000, 8.64e7, o => o.Npc(no).YenidenDogmaMs, (o, v) => o.Npc(no).YenidenDogmaMs = T(v));
            }

            // ---- Sektörler ----
            foreach (HaritaTanimi h in HaritaTanimi.Varsayilanlar)
            {
                int no = h.No;
                string p = "sektor." + no + ".";
                string grup = h.Kod + " · " + h.Ad;
                // Each NPC spawn zone gets a count field keyed by its 1-based position. The label
                // uses the matching NPC type's name and falls back to the first type when none
                // matches. The lambdas index zones by position, so they rely on the snapshot
                // keeping the default zone order, which DerinKopya preserves.
                for (int i = 0; i < h.Npcler.Length; i++)
                {
                    int ii = i;
                    NpcTuru tur = NpcTuru.Varsayilanlar[0];
                    foreach (NpcTuru n in NpcTuru.Varsayilanlar) if (n.No == h.Npcler[ii].Tur) tur = n;
                    Ekle(p + "npc." + (ii + 1), "sektor", grup, tur.Ad + " sayısı (bölge " + (ii + 1) + ")", 0, 300, o => o.Harita(no).Npcler[ii].Adet, (o, v) => o.Harita(no).Npcler[ii].Adet = T(v));
                }
                for (int i = 0; i < h.Kayalar.Length; i++)
                {
                    int ii = i;
                    // The zone's mineral enum value is used directly as an index into MadenAd.
                    Ekle(p + "kaya." + (ii + 1), "sektor", grup, MadenAd[(int)h.Kayalar[ii].Maden] + " kayası (bölge " + (ii + 1) + ")", 0, 200, o => o.Harita(no).Kayalar[ii].Adet, (o, v) => o.Harita(no).Kayalar[ii].Adet = T(v));
                }
                Ekle(p + "dogma_ms", "sektor", grup, "NPC yeniden doğma (ms)", 1000, 3.6e6, o => o.Harita(no).NpcYenidenDogmaMs, (o, v) => o.Harita(no).NpcYenidenDogmaMs = T(v));
                Ekle(p + "seviye", "sektor", grup, "Seviye şartı", 1, 30, o => o.Harita(no).MinSeviye, (o, v) => o.Harita(no).MinSeviye = (byte)T(v));
                Ekle(p + "sinir", "sektor", grup, "Oyuncu sınırı (0 = yok)", 0, 2000, o => o.Harita(no).OyuncuSiniri, (o, v) => o.Harita(no).OyuncuSiniri = T(v));
                // Sector multipliers share the decimal range 0.1..20 and are written unrounded.
                Ekle(p + "odul", "sektor", grup, "Karanlık ödülü ×", 0.1, 20, o => o.Harita(no).OdulCarpani, (o, v) => o.Harita(no).OdulCarpani = v, true);
                Ekle(p + "maden", "sektor", grup, "Kaya madeni ×", 0.1, 20, o => o.Harita(no).MadenCarpani, (o, v) => o.Harita(no).MadenCarpani = v, true);
                Ekle(p + "kutu", "sektor", grup, "Ganimet ×", 0.1, 20, o => o.Harita(no).KutuCarpani, (o, v) => o.Harita(no).KutuCarpani = v, true);
                Ekle(p + "onur", "sektor", grup, "Onur ×", 0.1, 20, o => o.Harita(no).OnurCarpani, (o, v) => o.Harita(no).OnurCarpani = v, true);
            }

            // ---- Kaya ve kutu ödülleri ----
            Ekle("kutu.kredi_orani", "ganimet", "Kargo kutusu", "Kredi = NPC kredisi ×", 0, 10, o => o.Maden.KutuKrediOrani, (o, v) => o.Maden.KutuKrediOrani = v, true);
            Ekle("kutu.maden_carpani", "ganimet", "Kargo kutusu", "Maden = NPC madeni × (+1)", 0, 100, o => o.Maden.KutuMadenCarpani, (o, v) => o.Maden.KutuMadenCarpani = T(v));
            for (int i = 0; i < 3; i++)
            {
                int mi = i;
                // Minimum and maximum are registered independently; Kur later raises any maximum
                // that ends up below its minimum.
                Ekle("maden." + MadenKod[i] + ".en_az", "ganimet", MadenAd[i] + " kayası", "En az", 0, 1000, o => o.Maden.EnAz[mi], (o, v) => o.Maden.EnAz[mi] = T(v));
                Ekle("maden." + MadenKod[i] + ".en_cok", "ganimet", MadenAd[i] + " kayası", "En çok", 1, 1000, o => o.Maden.EnCok[mi], (o, v) => o.Maden.EnCok[mi] = T(v));
            }
            Ekle("maden.yenilenme_ms", "ganimet", "Maden kayaları", "Yenilenme (ms)", 1000, 3.6e6, o => o.Maden.KayaYenilenmeMs, (o, v) => o.Maden.KayaYenilenmeMs = T(v));
            Ekle("maden.kazma_ms", "ganimet", "Maden kayaları", "Kazma süresi (ms)", 200, 6e5, o => o.Maden.KazmaMs, (o, v) => o.Maden.KazmaMs = T(v));

            // ---- Görevler ----
            for (int i = 0; i < 5; i++)
            {
                // The first five NPC types by array position get a required-count field; the key
                // uses the type's number, while NpcAdet is indexed by that same position.
                int ii = i;
                NpcTuru ntur = NpcTuru.Varsayilanlar[ii];
                Ekle("gorev.npc." + ntur.No, "gorev", "NPC görevi adedi", ntur.Ad, 1, 500, o => o.Gorev.NpcAdet[ii], (o, v) => o.Gorev.NpcAdet[ii] = T(v));
            }
            Ekle("gorev.kredi_katsayi", "gorev", "Ödül", "Kredi katsayısı (× seviye)", 0, 1e6, o => o.Gorev.KrediKatsayi, (o, v) => o.Gorev.KrediKatsayi = v, true);
            Ekle("gorev.deneyim_katsayi", "gorev", "Ödül", "Deneyim katsayısı (× seviye^1,35)", 0, 1e6, o => o.Gorev.DeneyimKatsayi, (o, v) => o.Gorev.DeneyimKatsayi = v, true);
            string[] gorevAd = { "NPC düşür", "Kaya kaz", "Kutu topla", "Pilot düşür" };
            for (int i = 0; i < 4; i++)
            {
                int ii = i;
                // Weights are indexed by position, so gorevAd and meydanAd must list names in the
                // order the Agirlik and MeydanAgirlik arrays use.
                Ekle("gorev.agirlik." + (i + 1), "gorev", "Ödül ağırlığı", gorevAd[i], 0, 20, o => o.Gorev.Agirlik[ii], (o, v) => o.Gorev.Agirlik[ii] = v, true);
            }
            Ekle("gorev.meydan.albasti", "gorev", "Er meydanı görevleri", "Albastı adedi", 1, 500, o => o.Gorev.AlbastiAdet, (o, v) => o.Gorev.AlbastiAdet = T(v));
            Ekle("gorev.meydan.koncolos", "gorev", "Er meydanı görevleri", "Karakoncolos adedi", 1, 500, o => o.Gorev.KoncolosAdet, (o, v) => o.Gorev.KoncolosAdet = T(v));
            Ekle("gorev.meydan.kaya", "gorev", "Er meydanı görevleri", "Kazılacak kaya", 1, 500, o => o.Gorev.MeydanKaya, (o, v) => o.Gorev.MeydanKaya = T(v));
            Ekle("gorev.meydan.pilot", "gorev", "Er meydanı görevleri", "Düşürülecek pilot", 1, 100, o => o.Gorev.MeydanPilot, (o, v) => o.Gorev.MeydanPilot = T(v));
            Ekle("gorev.meydan.ulca", "gorev", "Er meydanı görevleri", "Kesinleşecek Ulca (kredi)", 1000, 1e8, o => o.Gorev.UlcaKredi, (o, v) => o.Gorev.UlcaKredi = T(v));
            Ekle("gorev.meydan.otag", "gorev", "Er meydanı görevleri", "Otağ'da süre (sn)", 5, 3600, o => o.Gorev.OtagSaniye, (o, v) => o.Gorev.OtagSaniye = T(v));
            string[] meydanAd = { "Ulca kesinleştir", "Otağ'da dur", "Er meydanında kaz", "Er meydanında pilot düşür", "Albastı avı", "Karakoncolos avı" };
            for (int i = 0; i < 6; i++)
            {
                int ii = i;
                Ekle("gorev.meydan.agirlik." + (i + 1), "gorev", "Er meydanı ödül ağırlığı", meydanAd[i], 0, 20, o => o.Gorev.MeydanAgirlik[ii], (o, v) => o.Gorev.MeydanAgirlik[ii] = v, true);
            }
            Ekle("gorev.tamam_kristal", "gorev", "Ödül", "Üç görev bonusu (Kristal)", 0, 1000, o => o.Gorev.TamamKristal, (o, v) => o.Gorev.TamamKristal = T(v));

            // ---- Sefer ----
            for (int i = 0; i < Sefer.Varsayilanlar.Length; i++)
            {
                int ii = i;
                SeferAdimi s = Sefer.Varsayilanlar[i];
                string p = "sefer." + (i + 1) + ".";
                string grup = (i + 1) + ". " + s.Baslik;
                // Sector steps have no count field. Level steps are capped at 30, and their setter
                // also copies the value into Hedef as a ushort so both stay equal. Count steps
                // allow up to 100000.
                if (s.Tur != SeferTuru.Sektor)
                    Ekle(p + "gereken", "sefer", grup, s.Tur == SeferTuru.Seviye ? "Gereken seviye" : "Gereken adet", 1, s.Tur == SeferTuru.Seviye ? 30 : 100000, o => o.Sefer[ii].Gereken, (o, v) => { o.Sefer[ii].Gereken = T(v); if (o.Sefer[ii].Tur == SeferTuru.Seviye) o.Sefer[ii].Hedef = (ushort)T(v); });
                Ekle(p + "kredi", "sefer", grup, "Ödül kredi", 0, Milyar10, o => o.Sefer[ii].Kredi, (o, v) => o.Sefer[ii].Kredi = U(v));
                Ekle(p + "deneyim", "sefer", grup, "Ödül deneyim", 0, Milyar10, o => o.Sefer[ii].Deneyim, (o, v) => o.Sefer[ii].Deneyim = U(v));
                Ekle(p + "kristal", "sefer", grup, "Ödül Kristal", 0, 1e4, o => o.Sefer[ii].Kristal, (o, v) => o.Sefer[ii].Kristal = T(v));
            }

            // ---- Yarıklar ----
            foreach (YarikTanimi y in YarikTanimi.Varsayilanlar)
            {
                int kd = y.Kademe;
                string p = "yarik." + kd + ".";
                string grup = y.Ad;
                Ekle(p + "seviye", "yarik", grup, "Seviye şartı", 1, 30, o => o.Yarik(kd).Seviye, (o, v) => o.Yarik(kd).Seviye = (byte)T(v));
                Ekle(p + "anahtar_kredi", "yarik", grup, "Anahtar kredisi", 0, Milyar10, o => o.Yarik(kd).AnahtarKredisi, (o, v) => o.Yarik(kd).AnahtarKredisi = U(v));
                for (int i = 0; i < 3; i++)
                {
                    int mi = i;
                    Ekle(p + "anahtar_" + MadenKod[i], "yarik", grup, "Anahtar " + MadenAd[i], 0, 1e6, o => o.Yarik(kd).AnahtarMadeni[mi], (o, v) => o.Yarik(kd).AnahtarMadeni[mi] = T(v));
                }
                Ekle(p + "odul_kredi", "yarik", grup, "Ödül kredi", 0, Milyar10, o => o.Yarik(kd).OdulKredi, (o, v) => o.Yarik(kd).OdulKredi = U(v));
                Ekle(p + "odul_deneyim", "yarik", grup, "Ödül deneyim", 0, Milyar10, o => o.Yarik(kd).OdulDeneyim, (o, v) => o.Yarik(kd).OdulDeneyim = U(v));
                for (int i = 0; i < 3; i++)
                {
                    int mi = i;
                    Ekle(p + "odul_" + MadenKod[i], "yarik", grup, "Ödül " + MadenAd[i], 0, 1e6, o => o.Yarik(kd).OdulMaden[mi], (o, v) => o.Yarik(kd).OdulMaden[mi] = T(v));
                }
                Ekle(p + "odul_puan", "yarik", grup, "Ödül sezon puanı", 0, 1e8, o => o.Yarik(kd).OdulPuan, (o, v) => o.Yarik(kd).OdulPuan = U(v));
                // PatronCani is a float, so the validated double is narrowed on write.
                Ekle(p + "patron_cani", "yarik", grup, "Patron can çarpanı", 0.01, 100, o => o.Yarik(kd).PatronCani, (o, v) => o.Yarik(kd).PatronCani = (float)v, true);
                Ekle(p + "dalga_arasi_ms", "yarik", grup, "Dalga arası (ms)", 1000, 1.2e5, o => o.Yarik(kd).DalgaArasiMs, (o, v) => o.Yarik(kd).DalgaArasiMs = T(v));
                // Her dalga için, yarığın dalgalarında geçen her türün o dalgadaki adedi ayrı bir alan olur.
                SortedSet<ushort> turler = new SortedSet<ushort>();
                // Collects the sorted union of NPC types over all default waves of the rift. Each
                // wave then gets a field for every type in that union, so a type absent from one
                // wave reads 0 there and can still be added to it.
                foreach (ushort[] d in y.Dalgalar) foreach (ushort t in d) turler.Add(t);
                for (int d = 0; d < y.Dalgalar.Length; d++)
                {
                    int di = d;
                    foreach (ushort tur in turler)
                    {
                        ushort t = tur;
                        // The label falls back to "?" when no NPC type carries that number.
                        string ad = "?";
                        foreach (NpcTuru n in NpcTuru.Varsayilanlar) if (n.No == t) ad = n.Ad;
                        Ekle(p + "dalga." + (d + 1) + "." + t, "yarik", y.Ad + " · " + (d + 1) + ". dalga", ad, 0, 60, o => Say(o.Yarik(kd).Dalgalar[di], t), (o, v) =>
                        {
                            // The setter replaces the whole wave array with the one rebuilt by
                            // DalgaAyarla, because changing a count changes the number of entries.
                            YarikTanimi cari = o.Yarik(kd);
                            cari.Dalgalar[di] = DalgaAyarla(cari.Dalgalar[di], t, T(v));
                        });
                    }
                }
            }

            // ---- Başarımlar ----
            foreach (BasarimTanimi b in Basarimlar.Varsayilanlar)
            {
                int no = b.No;
                string p = "basarim." + no + ".";
                string grup = b.Ad;
                // Hedef also feeds the description text that Kur rebuilds after all writes.
                Ekle(p + "hedef", "basarim", grup, "Hedef", 1, 1e9, o => o.Basarim(no).Hedef, (o, v) => o.Basarim(no).Hedef = U(v));
                Ekle(p + "kristal", "basarim", grup, "Ödül Kristal", 0, 1e4, o => o.Basarim(no).Kristal, (o, v) => o.Basarim(no).Kristal = T(v));
                Ekle(p + "kredi", "basarim", grup, "Ödül kredi", 0, Milyar10, o => o.Basarim(no).Kredi, (o, v) => o.Basarim(no).Kredi = U(v));
            }

            // ---- Sezon kartı — kademe ödülleri ----
            for (int s = 0; s < 2; s++)
            {
                // Pass s = 0 registers the free track and s = 1 the paid one; Yol picks the
                // matching array inside the lambdas, with tier k at index k - 1.
                bool ucretli = s == 1;
                for (int k = 1; k <= SezonKarti.Kademe; k++)
                {
                    int i = k - 1;
                    string p = "sezon." + (ucretli ? "ucretli" : "ucretsiz") + "." + k + ".";
                    string grup = (ucretli ? "Ücretli " : "Ücretsiz ") + k + ". kademe";
                    Ekle(p + "kredi", "sezon", grup, "Kredi", 0, 1e9, o => Yol(o, ucretli)[i].Kredi, (o, v) => Yol(o, ucretli)[i].Kredi = U(v));
                    Ekle(p + "kristal", "sezon", grup, "Kristal", 0, 1e4, o => Yol(o, ucretli)[i].Kristal, (o, v) => Yol(o, ucretli)[i].Kristal = T(v));
                    Ekle(p + "anahtar", "sezon", grup, "Alfa anahtarı", 0, 100, o => Yol(o, ucretli)[i].Anahtar, (o, v) => Yol(o, ucretli)[i].Anahtar = T(v));
                    // Booster hours are editable only for tiers whose default reward has a HizTuru
                    // of 0 or more.
                    if (SezonKarti.VarsayilanOdul(k, ucretli).HizTuru >= 0)
                        Ekle(p + "hiz_saat", "sezon", grup, "Hızlandırıcı (saat)", 0, 168, o => Yol(o, ucretli)[i].HizSaat, (o, v) => Yol(o, ucretli)[i].HizSaat = T(v));
                }
            }

            // ---- Premium mağaza — Kristal fiyatları ----
            foreach (MagazaUrunu u in Magaza.Varsayilanlar)
            {
                // Only products with a positive default crystal price get a field, and its range
                // starts at 1, so a profile cannot make them free.
                if (u.Kristal <= 0) continue;
                int no = u.No;
                Ekle("magaza." + no + ".kristal", "magaza", u.Ad, "Fiyat (Kristal)", 1, 1e5, o => o.Urun(no).Kristal, (o, v) => o.Urun(no).Kristal = T(v));
            }

            // The value only serves to initialise _kuruldu, which Alan checks before any lookup.
            return true;
        }

        /// <summary>Dalgadaki belli bir türün adedi.</summary>
        static int Say(ushort[] dalga, ushort tur)
        {
            // Counts every occurrence, so [7, 7, 9] gives 2 for type 7 and 0 for any type not
            // present.
            int n = 0;
            foreach (ushort d in dalga) if (d == tur) n++;
            return n;
        }

        /// <summary>
        /// Dalgadaki belli bir türün adedini ayarlar; adet sıfırsa o tür dalgadan tamamen çıkar.
        /// Çıktı türe göre sıralıdır.
        /// </summary>
        static ushort[] DalgaAyarla(ushort[] dalga, ushort tur, int adet)
        {
            // Example: [5, 3, 5] with tur 3 and adet 2 counts {3:1, 5:2}, becomes {3:2, 5:2}, and
            // returns [3, 3, 5, 5]. Negative counts become 0. The original entry order is not
            // kept.
            SortedDictionary<ushort, int> sayim = new SortedDictionary<ushort, int>();
            foreach (ushort d in dalga) { sayim.TryGetValue(d, out int e); sayim[d] = e + 1; }
            sayim[tur] = Math.Max(0, adet);
            var cikti = new List<ushort>();
            foreach (KeyValuePair<ushort, int> kv in sayim)
                for (int i = 0; i < kv.Value; i++) cikti.Add(kv.Key);
            return cikti.ToArray();
        }

        /// <summary>Alan türleri ve sekme başlıkları.</summary>
        public static readonly string[][] Turler =
        {
            new[] { "carpan", "Genel çarpanlar" },
            new[] { "galaksi", "Galaksi ve güçler" },
            new[] { "tempo", "Savaş temposu" },
            new[] { "gemi", "Gemiler" },
            new[] { "esya", "Donanım" },
            new[] { "muhimmat", "Mühimmat" },
            new[] { "npc", "Karanlık (NPC)" },
            new[] { "sektor", "Sektörler" },
            new[] { "ganimet", "Ganimet ve maden" },
            new[] { "gorev", "Günlük görevler" },
            new[] { "sefer", "Sefer" },
            new[] { "yarik", "Yarıklar" },
            new[] { "basarim", "Başarımlar" },
            new[] { "sezon", "Sezon kartı" },
            new[] { "magaza", "Premium Mağaza" }
        };

        /// <summary>
        /// Parallel arrays indexed 0..2 by mineral: MadenKod supplies key suffixes, and MadenAd
        /// supplies labels and Kur's messages. The three-step loops depend on their length being 3,
        /// and they are declared before _kuruldu so they are set when AlanlariKur runs.
        /// </summary>
        static readonly string[] MadenKod = { "zegronit", "kuvarsit", "plazmit" };
        static readonly string[] MadenAd = { "Zegronit", "Kuvarsit", "Plazmit" };

        static SezonOdulu[] Yol(IcerikAnlik a, bool ucretli) => ucretli ? a.SezonUcretli : a.SezonUcretsiz;

        /// <summary>
        /// Static initialisers run in textual order: Varsayilan must come first because Ekle reads
        /// it and _simdi copies it, and _alanlar and _sozluk must exist before _kuruldu runs
        /// AlanlariKur, or registration would hit null references.
        /// </summary>
        public static readonly IcerikAnlik Varsayilan = VarsayilanKur();

        static IcerikAnlik _simdi = Varsayilan;
        static readonly List<IcerikAlani> _alanlar = new List<IcerikAlani>();
        static readonly Dictionary<string, IcerikAlani> _sozluk = new Dictionary<string, IcerikAlani>();
        static readonly bool _kuruldu = AlanlariKur();
    }
}
