/*
 * Holds one complete content snapshot: arrays of definitions, settings objects, a version number,
 * and the raw overrides Kur accepted. DerinKopya gives Icerik.Kur a separate copy to write into,
 * and the number-based lookups let field getters and setters find the same definition in any
 * snapshot.
 */
using System;
using System.Collections.Generic;

namespace Miteria.Ortak
{
    /// <summary>
    /// İçeriğin bir sürümü.
    /// </summary>
    public sealed class IcerikAnlik
    {
        public int Surum;

        public GemiSinifi[] Gemiler;
        public NpcTuru[] Npcler;
        public EsyaTanimi[] Esyalar;
        public HaritaTanimi[] Haritalar;
        public YarikTanimi[] Yariklar;
        public BasarimTanimi[] Basarimlar;
        public SeferAdimi[] Sefer;
        public MagazaUrunu[] Urunler;
        public SezonOdulu[] SezonUcretsiz;
        public SezonOdulu[] SezonUcretli;
        public GorevAyari Gorev;
        public MadenAyari Maden;

        public GenelCarpanlar Carpan;
        public MuhimmatTanimi[] Muhimmatlar;
        public MuhimmatAyari MuhimmatAyar;
        public TempoAyari Tempo;
        public TarafPasifi[] Pasifler;
        public GalaksiAyari Galaksi;

        /// <summary>
        /// Copies each array element and settings object through its own Kopya; the season arrays
        /// are copied with Array.Clone. Degerler is not carried over: the new snapshot starts with
        /// the empty dictionary from its initialiser, which Kur then fills.
        /// </summary>
        internal IcerikAnlik DerinKopya()
        {
            return new IcerikAnlik
            {
                Surum = Surum,
                Gemiler = Kopyala(Gemiler, x => x.Kopya()),
                Npcler = Kopyala(Npcler, x => x.Kopya()),
                Esyalar = Kopyala(Esyalar, x => x.Kopya()),
                Haritalar = Kopyala(Haritalar, x => x.Kopya()),
                Yariklar = Kopyala(Yariklar, x => x.Kopya()),
                Basarimlar = Kopyala(Basarimlar, x => x.Kopya()),
                Sefer = Kopyala(Sefer, x => x.Kopya()),
                Urunler = Kopyala(Urunler, x => x.Kopya()),
                SezonUcretsiz = (SezonOdulu[])SezonUcretsiz.Clone(),
                SezonUcretli = (SezonOdulu[])SezonUcretli.Clone(),
                Gorev = Gorev.Kopya(),
                Maden = Maden.Kopya(),
                Carpan = Carpan.Kopya(),
                Muhimmatlar = Kopyala(Muhimmatlar, x => x.Kopya()),
                MuhimmatAyar = MuhimmatAyar.Kopya(),
                Tempo = Tempo.Kopya(),
                Pasifler = Kopyala(Pasifler, x => x.Kopya()),
                Galaksi = Galaksi.Kopya(),
            };
        }

        /// <summary>
        /// Throws if the array is null because Length is read first; an empty array gives an empty
        /// copy.
        /// </summary>
        private static T[] Kopyala<T>(T[] l, Func<T, T> f)
        {
            T[] r = new T[l.Length];
            for (int i = 0; i < l.Length; i++) r[i] = f(l[i]);
            return r;
        }

        /// <summary>
        /// The lookups scan linearly and return the first match or null; snapshots built by Kur
        /// keep every default number because they start as a deep copy of the defaults.
        /// </summary>
        public GemiSinifi Gemi(int no)
        {
            foreach (GemiSinifi g in Gemiler) if (g.No == no) return g;
            return null;
        }

        public NpcTuru Npc(int no)
        {
            foreach (NpcTuru n in Npcler) if (n.No == no) return n;
            return null;
        }

        public EsyaTanimi Esya(int no)
        {
            foreach (EsyaTanimi e in Esyalar) if (e.No == no) return e;
            return null;
        }

        public HaritaTanimi Harita(int no)
        {
            foreach (HaritaTanimi h in Haritalar) if (h.No == no) return h;
            return null;
        }

        /// <summary>
        /// Rifts are matched by Kademe rather than by a number.
        /// </summary>
        public YarikTanimi Yarik(int k)
        {
            foreach (YarikTanimi y in Yariklar) if (y.Kademe == k) return y;
            return null;
        }

        public BasarimTanimi Basarim(int no)
        {
            foreach (BasarimTanimi b in Basarimlar) if (b.No == no) return b;
            return null;
        }

        public MagazaUrunu Urun(int no)
        {
            foreach (MagazaUrunu u in Urunler) if (u.No == no) return u;
            return null;
        }

        public MuhimmatTanimi Muhimmat(int no)
        {
            foreach (MuhimmatTanimi m in Muhimmatlar) if (m.No == no) return m;
            return null;
        }

        /// <summary>
        /// Passives are matched by side.
        /// </summary>
        public TarafPasifi Pasif(int taraf)
        {
            foreach (TarafPasifi p in Pasifler) if (p.Taraf == taraf) return p;
            return null;
        }

        /// <summary>
        /// Accepted overrides from Kur keyed by field key, holding the values as given; keys left
        /// at their defaults are absent.
        /// </summary>
        public Dictionary<string, double> Degerler = new Dictionary<string, double>();
    }

    /// <summary>
    /// Bir içerik alanının tanımı; değeri <see cref="Oku"/> ile okunur,
    /// <see cref="Yaz"/> ile yazılır.
    /// </summary>
    public sealed class IcerikAlani
    {
        public string Anahtar;
        public string Tur;
        public string Grup;
        public string Etiket;
        /// <summary>
        /// Read from the default snapshot when the field is registered.
        /// </summary>
        public double Varsayilan;
        public double EnAz;
        public double EnCok;
        public bool Ondalik;

        /// <summary>
        /// Set by Icerik.Ekle; being internal, they are reached from outside the assembly only
        /// through Deger, which reads the value from a given snapshot.
        /// </summary>
        internal Func<IcerikAnlik, double> Oku;
        internal Action<IcerikAnlik, double> Yaz;

        public double Deger(IcerikAnlik a)
        {
            return Oku(a);
        }
    }
}
