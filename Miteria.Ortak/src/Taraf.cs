/*
 * Byte enums for sides, regions and map palettes, plus a per-sector struct of three ushort counts
 * keyed by a byte No.
 */
namespace Miteria.Ortak;

public enum Taraf : byte
{
    Yok = 0,
    Gokboru = 1,
    Demirkapi = 2,
    Aycinar = 3,
    Bengutas = 4,
    /// <summary>
    /// Karanlik jumps to 9, leaving 5–8 unused.
    /// </summary>
    Karanlik = 9,
}

public enum Bolge : byte
{
    Ic = 0,
    Sinir = 1,
    OrtaKusak = 2,
    KaranlikSiniri = 3,
    ErMeydani = 4,
    Kizilelma = 5,
    Kuzey = 6,
    Kuzeydoğu = 7,
    Umutlu = 8,
    Curuf = 9,
    Ates = 10,
    Derinlik = 11,
}

/// <summary>
/// Palette numbers are zero-based, one below Taraf for the first three shared names (Gokboru is 0
/// here, 1 in Taraf). Casting a Taraf to HaritaPaleti therefore picks a different member.
/// </summary>
public enum HaritaPaleti : byte
{
    Gokboru = 0,
    Demirkapi = 1,
    Aycinar = 2,
    Orta = 3,
    Karanlik = 4,
    Bengutas = 5,
    Altinoluk = 6,
    Yelbegen = 7,
    Kilic = 8,
    Kizilelma = 9,
    Akin = 10,
    Parkur = 11,
    KanKalesi = 12,
    DemirTaht = 13,
    Ormanlik = 14,
    Cehennem = 15,
    Mutasyon = 16,
    Gezgin = 17,
    ArseneliSerbest = 18,
    Tunel = 19,
    Sarkacli = 20,
    Camlik = 21,
    Kai = 22,
}

public struct SektorDolulugu
{
    public byte No;
    public ushort Oyuncu;
    public ushort Sinir;
    public ushort Sira;
}
