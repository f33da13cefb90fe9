/*
 * Maden and Sarj are zero-based, while MuhimmatTuru and MuhimmatIslemTuru start at 1.
 */
namespace Miteria.Ortak;

public enum Maden : byte
{
    Zegronit = 0,
    Kuvarsit = 1,
    Plazmit  = 2,
}

public enum Sarj : byte
{
    Standart = 0,
    Delici   = 1,
    Kor      = 2,
}

public enum MuhimmatTuru : byte
{
    Lazer = 1,
    Roket = 2,
    Mayin = 3,
}

public enum MuhimmatIslemTuru : byte
{
    Sec = 1,
    RoketAt = 2,
    MayinBirak = 3,
    OtoRoket = 4,
}
