/*
 * Describes a per-side passive bonus with a percentage, and builds its description text and a stat
 * multiplier. Lookups go through Hepsi, which reads the loaded content's list, so Bul and Carpan
 * give null or 1.0 for a side missing there. Varsayilanlar holds four entries, one for each named
 * side.
 */
namespace Miteria.Ortak
{
    public sealed class TarafPasifi
    {
        public byte Taraf;
        public string Ad;
        public PasifTuru Tur;
        public double Yuzde;

        /// <summary>
        /// Percentage as a fraction: Yuzde 5 gives 0.05.
        /// </summary>
        public double Oran { get { return Yuzde / 100.0; } }

        /// <summary>Tek satırlık açıklama, ör. "Lazer hasarı +%3".</summary>
        public string Aciklama
        {
            get
            {
                string n = "%" + Kultur.Ondalik(Yuzde);
                switch (Tur)
                {
                    case PasifTuru.LazerHasari: return "Lazer hasarı +" + n;
                    case PasifTuru.Govde: return "Gövde +" + n;
                    case PasifTuru.Kalkan: return "Kalkan +" + n;
                    // Any type other than the three above, Deneyim included, gets the experience
                    // text.
                    default: return "Karanlık'tan deneyim +" + n;
                }
            }
        }

        /// <summary>Yüzeysel kopya.</summary>
        public TarafPasifi Kopya() { return (TarafPasifi)MemberwiseClone(); }

        /// <summary>Yüklü içerikteki tüm pasifler.</summary>
        public static TarafPasifi[] Hepsi { get { return Icerik.Simdi.Pasifler; } }

        public static readonly TarafPasifi[] Varsayilanlar = new TarafPasifi[]
        {
            new TarafPasifi { Taraf = (byte)Miteria.Ortak.Taraf.Gokboru, Ad = "Keskin Pençe",
                              Tur = PasifTuru.LazerHasari, Yuzde = 3 },
            new TarafPasifi { Taraf = (byte)Miteria.Ortak.Taraf.Demirkapi, Ad = "Örs Gövde",
                              Tur = PasifTuru.Govde, Yuzde = 5 },
            new TarafPasifi { Taraf = (byte)Miteria.Ortak.Taraf.Aycinar, Ad = "Işık Örgüsü",
                              Tur = PasifTuru.Kalkan, Yuzde = 5 },
            new TarafPasifi { Taraf = (byte)Miteria.Ortak.Taraf.Bengutas, Ad = "Bengü Bellek",
                              Tur = PasifTuru.Deneyim, Yuzde = 4 },
        };

        public static TarafPasifi Bul(byte taraf)
        {
            // Returns the first entry for the side, or null if none matches.
            foreach (TarafPasifi p in Hepsi) if (p.Taraf == taraf) return p;
            return null;
        }

        /// <summary>Belirli bir taraf için tür eşleşiyorsa (1 + Oran) çarpanı; aksi halde 1.0.</summary>
        public static double Carpan(byte taraf, PasifTuru tur)
        {
            TarafPasifi p = Bul(taraf);
            // E.g. a side with Govde 5 asked for Govde gets 1.05; asked for Kalkan, or with no
            // entry at all, it gets 1.0.
            if (p == null || p.Tur != tur) return 1.0;
            return 1.0 + p.Oran;
        }
    }
}
