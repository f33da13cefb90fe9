/*
 * Tier records hold AnahtarKredisi/AnahtarMadeni costs, Dalgalar wave lists, Patron and rewards.
 * Varsayilanlar builds three built-in tiers with the helpers T and K, while Hepsi and Bul read
 * whatever set Icerik.Simdi.Yariklar currently holds. Kopya makes a deep copy, so one record's
 * arrays can be edited apart from its source.
 */
using System.Collections.Generic;
using System.Linq;

namespace Miteria.Ortak;

public sealed class YarikTanimi
{
    public byte Kademe;
    public string Ad;
    public byte Seviye;
    public long AnahtarKredisi;
    public int[] AnahtarMadeni;
    public ushort[][] Dalgalar;
    public ushort Patron;
    public float PatronCani;
    public long OdulKredi;
    public long OdulDeneyim;
    public int[] OdulMaden;
    public long OdulPuan;
    /// <summary>
    /// Derived from Kademe, so built-in tiers 1–3 map to 101–103.
    /// </summary>
    public int HaritaNo => 100 + Kademe;
    public const int CanHakki = 3;
    public int DalgaArasiMs = 6000;

    /// <summary>
    /// One more than the number of listed waves: each built-in tier lists 7, giving 8.
    /// </summary>
    public int ToplamDalga => Dalgalar.Length + 1;

    /// <summary>
    /// Reads Icerik.Simdi.Yariklar again on every access rather than using Varsayilanlar.
    /// </summary>
    public static YarikTanimi[] Hepsi => Icerik.Simdi.Yariklar;

    /// <summary>
    /// A linear scan that returns the first match, or null if none matches. A kademe below 0 or
    /// above 255 can never equal the byte Kademe.
    /// </summary>
    public static YarikTanimi Bul(int kademe)
    {
        foreach (var y in Hepsi)
            if (y.Kademe == kademe) return y;
        return null;
    }

    /// <summary>
    /// Fills adet slots with tur: T(101, 8) gives eight 101s. An adet of 0 gives an empty array,
    /// and a negative adet throws.
    /// </summary>
    static ushort[] T(ushort tur, int adet)
    {
        var a = new ushort[adet];
        for (int i = 0; i < adet; i++) a[i] = tur;
        return a;
    }

    /// <summary>
    /// Joins the parts in argument order: K(T(101, 8), T(102, 2)) is ten entries, eight 101s then
    /// two 102s.
    /// </summary>
    static ushort[] K(params ushort[][] p)
    {
        var l = new List<ushort>();
        foreach (var a in p) l.AddRange(a);
        return l.ToArray();
    }

    /// <summary>
    /// readonly covers only the array reference; the records and their arrays stay mutable.
    /// </summary>
    public static readonly YarikTanimi[] Varsayilanlar =
    {
        new()
        {
            Kademe = 1, Ad = "Alfa Yarığı", Seviye = 5,
            AnahtarKredisi = 10_000,
            AnahtarMadeni = new[] { 40, 0, 0 },
            Dalgalar = new[]
            {
                T(101, 8),
                T(101, 12),
                K(T(101, 8), T(102, 2)),
                T(102, 5),
                K(T(101, 10), T(102, 4)),
                T(102, 8),
                K(T(102, 6), T(103, 1)),
            },
            Patron = 103, PatronCani = 6f,
            OdulKredi = 60_000, OdulDeneyim = 25_000,
            OdulMaden = new[] { 60, 10, 0 }, OdulPuan = 1_500,
        },
        new()
        {
            Kademe = 2, Ad = "Beta Yarığı", Seviye = 12,
            AnahtarKredisi = 40_000,
            AnahtarMadeni = new[] { 0, 30, 0 },
            Dalgalar = new[]
            {
                T(102, 10),
                K(T(102, 8), T(103, 3)),
                T(103, 8),
                K(T(103, 6), T(104, 1)),
                K(T(102, 12), T(104, 2)),
                T(104, 4),
                K(T(103, 8), T(104, 3)),
            },
            Patron = 105, PatronCani = 4f,
            OdulKredi = 250_000, OdulDeneyim = 120_000,
            OdulMaden = new[] { 80, 40, 10 }, OdulPuan = 5_000,
        },
        new()
        {
            Kademe = 3, Ad = "Gama Yarığı", Seviye = 20,
            AnahtarKredisi = 120_000,
            AnahtarMadeni = new[] { 0, 0, 25 },
            Dalgalar = new[]
            {
                T(104, 6),
                K(T(104, 5), T(105, 1)),
                T(105, 3),
                K(T(104, 8), T(105, 2)),
                T(105, 5),
                K(T(104, 6), T(105, 4)),
                T(105, 7),
            },
            Patron = 106, PatronCani = 0.4f,
            OdulKredi = 900_000, OdulDeneyim = 500_000,
            OdulMaden = new[] { 100, 80, 40 }, OdulPuan = 15_000,
        },
    };

    /// <summary>
    /// Clones every array, including each wave, so edits to the copy leave the original untouched.
    /// A null array here makes the call throw.
    /// </summary>
    public YarikTanimi Kopya() => new()
    {
        Kademe = Kademe, Ad = Ad, Seviye = Seviye,
        AnahtarKredisi = AnahtarKredisi,
        AnahtarMadeni = (int[])AnahtarMadeni.Clone(),
        Dalgalar = Dalgalar.Select(d => (ushort[])d.Clone()).ToArray(),
        Patron = Patron, PatronCani = PatronCani,
        OdulKredi = OdulKredi, OdulDeneyim = OdulDeneyim,
        OdulMaden = (int[])OdulMaden.Clone(), OdulPuan = OdulPuan,
        DalgaArasiMs = DalgaArasiMs,
    };
}
