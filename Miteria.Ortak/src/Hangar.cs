/*
 * Byte enums for item kinds, slot kinds, formations and hangar operations, each with explicit
 * numbers.
 */
namespace Miteria.Ortak;

public enum EsyaTuru : byte
{
    Lazer = 1,
    Kalkan = 2,
    Itici = 3,
    Ek = 4,
}

public enum YuvaTuru : byte
{
    Lazer = 1,
    Jenerator = 2,
    Ek = 3,
    Eslikci = 4,
}

/// <summary>
/// Dizilim alone starts at Yok = 0, which is also its default value.
/// </summary>
public enum Dizilim : byte
{
    Yok = 0,
    Kama = 1,
    KalkanHalkasi = 2,
    Kuyruk = 3,
}

/// <summary>
/// Operations run from 1 to 23 with no gaps.
/// </summary>
public enum HangarIslemTuru : byte
{
    SatinAl = 1,
    Sat = 2,
    Tak = 3,
    Cikar = 4,
    Yukselt = 5,
    GemiAl = 6,
    GemiSec = 7,
    EslikciAl = 8,
    DizilimSec = 9,
    SarjUret = 10,
    SarjSec = 11,
    GorevOdulu = 12,
    AnahtarUret = 13,
    YarikAc = 14,
    MagazaAl = 15,
    KozmetikSec = 16,
    GirisOdulu = 17,
    UyelikKristali = 18,
    SezonOdulu = 19,
    GorevBonusu = 20,
    SeferOdulu = 21,
    MuhimmatAl = 22,
    YarikAyril = 23,
}
