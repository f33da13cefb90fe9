/*
 * Keeps five keyboard shortcut slots mapped to actions and turns each action into display text or
 * a call on the game manager. The slots are loaded lazily from PlayerPrefs and written back on
 * every change. Ata moves an action out of any other slot by swapping. Kaydir steps a slot through
 * Secenekler via Ata. Sifirla restores the defaults. Ata and Sifirla save and then raise Degisti.
 * Calistir first tries the ability mapping from YetenegiNe and falls back to the remaining action
 * kinds.
 */
namespace Miteria.Oyun
{
    using System;
    using Miteria.Ortak;
    using UnityEngine;

    /// <summary>
    /// Klavye kısayol yuvaları. Her yuva bir eylem taşır: bir yetenek, roket, mayın, lazer mühimmatı
    /// değiştirme ya da en yakın düşmanı seçme. Seçimler oyuncu tercihlerinde saklanır.
    /// </summary>
    public static class Kisayollar
    {
        /// <summary>
        /// Varsayilan is indexed from 0 to Sayi-1 when loading and resetting, so it needs at least
        /// Sayi entries; Tus maps slots to consecutive Eylem values starting at Yetenek1.
        /// </summary>
        public const int Sayi = 5;                       // kısayol yuvası sayısı

        /// <summary>Varsayılan: İtki, Kalkan, Onarım, Salvo, EMP.</summary>
        public static readonly KisayolEylemi[] Varsayilan =
        {
            KisayolEylemi.Itki, KisayolEylemi.Kalkan, KisayolEylemi.Onarim, KisayolEylemi.Salvo, KisayolEylemi.Emp,
        };

        /// <summary>Ayarlar ekranındaki seçenek sırası.</summary>
        public static readonly KisayolEylemi[] Secenekler =
        {
            KisayolEylemi.Itki, KisayolEylemi.Kalkan, KisayolEylemi.Onarim, KisayolEylemi.Salvo, KisayolEylemi.Emp,
            KisayolEylemi.Roket, KisayolEylemi.Mayin, KisayolEylemi.LazerDegistir, KisayolEylemi.EnYakin, KisayolEylemi.Bos,
        };

        /// <summary>
        /// Raised after Ata or Sifirla has saved, which includes every Kaydir call.
        /// </summary>
        public static event Action Degisti;

        /// <summary>
        /// Null until the first read of Yuvalar; afterwards Ata and Sifirla write straight into
        /// this cached array.
        /// </summary>
        private static KisayolEylemi[] _yuvalar;

        private static KisayolEylemi[] Yuvalar
        {
            get
            {
                // Loads each slot from key "zg.kisayol." plus the index, defaulting to Varsayilan;
                // a stored number that is not a defined KisayolEylemi falls back to the default
                // too.
                if (_yuvalar != null) return _yuvalar;
                _yuvalar = new KisayolEylemi[Sayi];
                for (int i = 0; i < Sayi; i++)
                {
                    int d = PlayerPrefs.GetInt("zg.kisayol." + i, (int)Varsayilan[i]);
                    _yuvalar[i] = Enum.IsDefined(typeof(KisayolEylemi), d) ? (KisayolEylemi)d : Varsayilan[i];
                }
                return _yuvalar;
            }
        }

        /// <summary>
        /// An out-of-range slot reads as Bos rather than throwing.
        /// </summary>
        public static KisayolEylemi Al(int yuva) =>
            yuva >= 0 && yuva < Sayi ? Yuvalar[yuva] : KisayolEylemi.Bos;

        /// <summary>
        /// Yuvaya eylem koyar; eylem başka bir yuvadaydıysa yerleri takas edilir — aynı eylem iki yuvada durmaz.
        /// </summary>
        public static void Ata(int yuva, KisayolEylemi e)
        {
            // An out-of-range slot is ignored without saving or raising Degisti.
            if (yuva < 0 || yuva >= Sayi) return;
            var y = Yuvalar;
            // The slot's previous action goes to whichever slot held e. With defaults, Ata(0,
            // Kalkan) puts Itki in slot 1 and Kalkan in slot 0.
            var eski = y[yuva];
            // Bos may sit in several slots, so assigning it never swaps.
            if (e != KisayolEylemi.Bos)
                for (int i = 0; i < Sayi; i++)
                    if (i != yuva && y[i] == e)
                    {
                        y[i] = eski;
                        PlayerPrefs.SetInt("zg.kisayol." + i, (int)eski);
                    }
            y[yuva] = e;
            PlayerPrefs.SetInt("zg.kisayol." + yuva, (int)e);
            PlayerPrefs.Save();
            Degisti?.Invoke();
        }

        /// <summary>Yuvanın eylemini seçenek sırasında bir sonraki (yon=+1) veya önceki (-1) seçeneğe çevirir.</summary>
        public static void Kaydir(int yuva, int yon)
        {
            // Double modulo keeps the index in range for negative steps: with Itki at index 0 and
            // yon -1, (-1 % 10 + 10) % 10 = 9, which selects Bos.
            int i = Array.IndexOf(Secenekler, Al(yuva));
            Ata(yuva, Secenekler[((i + yon) % Secenekler.Length + Secenekler.Length) % Secenekler.Length]);
        }

        public static void Sifirla()
        {
            var y = Yuvalar;
            for (int i = 0; i < Sayi; i++)
            {
                y[i] = Varsayilan[i];
                PlayerPrefs.SetInt("zg.kisayol." + i, (int)Varsayilan[i]);
            }
            PlayerPrefs.Save();
            Degisti?.Invoke();
        }

        /// <summary>Yuvanın tuşu.</summary>
        public static Eylem Tus(int yuva) => Eylem.Yetenek1 + yuva;

        /// <summary>Eylemin karşılığı olan yetenek; yetenek olmayan eylemlerde null.</summary>
        public static Yetenek? YetenegiNe(KisayolEylemi e)
        {
            // Only these five actions map to abilities; every other action yields null.
            switch (e)
            {
                case KisayolEylemi.Itki: return Yetenek.Itki;
                case KisayolEylemi.Kalkan: return Yetenek.KalkanDalgasi;
                case KisayolEylemi.Onarim: return Yetenek.OnarimSurusu;
                case KisayolEylemi.Salvo: return Yetenek.FuzeSalvosu;
                case KisayolEylemi.Emp: return Yetenek.Emp;
            }
            return null;
        }

        /// <summary>Ayarlar kartındaki kısa eylem adı.</summary>
        public static string KisaAd(KisayolEylemi e)
        {
            var y = YetenegiNe(e);
            // Ability actions use the definition's short name, uppercased through Metin.Buyuk.
            if (y != null) return Metin.Buyuk(YetenekTanimi.Bul(y.Value).KisaAd);
            switch (e)
            {
                case KisayolEylemi.Roket: return "ROKET";
                case KisayolEylemi.Mayin: return "MAYIN";
                case KisayolEylemi.LazerDegistir: return "LAZER";
                case KisayolEylemi.EnYakin: return "HEDEF";
            }
            return "BOŞ";
        }

        public static string Ad(KisayolEylemi e)
        {
            var t = YetenekTanimi.Bul(YetenegiNe(e).GetValueOrDefault());
            if (t != null) return t.Ad;
            // Reached when no ability definition was found for the action.
            switch (e)
            {
                case KisayolEylemi.Roket: return "Roket ateşle";
                case KisayolEylemi.Mayin: return "Mayın bırak";
                case KisayolEylemi.LazerDegistir: return "Lazer mühimmatını değiştir";
                case KisayolEylemi.EnYakin: return "En yakın düşmanı seç";
            }
            return "Boş yuva";
        }

        /// <summary>Ayarlar ekranındaki açıklama satırı.</summary>
        public static string Aciklama(KisayolEylemi e)
        {
            var t = YetenekTanimi.Bul(YetenegiNe(e).GetValueOrDefault());
            if (t != null)
            {
                // Cooldown milliseconds are shown as rounded seconds: 8400 ms gives 8 sn.
                return t.Ad + " · " + t.Aciklama + " · Bekleme " + Mathf.RoundToInt(t.BeklemeMs / 1000f) + " sn";
            }
            switch (e)
            {
                case KisayolEylemi.Roket: return "Roket ateşle · Seçili roketi kilitli hedefe atar; stoktan bir roket düşer.";
                case KisayolEylemi.Mayin: return "Mayın bırak · Seçili mayını bulunduğun yere bırakır.";
                case KisayolEylemi.LazerDegistir: return "Lazer mühimmatını değiştir · Stoktaki sıradaki lazer mühimmatına geçer.";
                case KisayolEylemi.EnYakin: return "En yakın düşmanı seç · En yakın düşmana kilitlenir.";
            }
            return "Boş yuva · Ayarlar → Kısayollar bölümünden bir eylem koy.";
        }

        /// <summary>
        /// o is used without a null check; Bos, or any action not listed, does nothing.
        /// </summary>
        public static void Calistir(OyunYoneticisi o, int yuva)
        {
            var eylem = Al(yuva);
            var y = YetenegiNe(eylem);
            // Ability actions return here, so the switch only handles the rest.
            if (y != null) { o.YetenekKullan(y.Value); return; }
            switch (eylem)
            {
                case KisayolEylemi.Roket: o.RoketAt(); break;
                case KisayolEylemi.Mayin: o.MayinBirak(); break;
                case KisayolEylemi.LazerDegistir: o.SonrakiMuhimmat(MuhimmatTuru.Lazer); break;
                case KisayolEylemi.EnYakin: o.EnYakinDusman(); break;
            }
        }
    }
}
