/*
 * HizlandiriciTuru takes implicit values 0–2 and MagazaTuru runs 1–8. MakbuzDurumu's zero member,
 * Tamam, is also the value of an unset field.
 */
namespace Miteria.Ortak;

public enum HizlandiriciTuru : byte { Deneyim, Kredi, Onur }

public enum MagazaPlatformu : byte
{
    GooglePlay = 1,
    AppStore = 2,
}

public enum MagazaTuru : byte
{
    Uyelik = 1,
    Hizlandirici = 2,
    Boya = 3,
    LazerRengi = 4,
    IzRengi = 5,
    Kredi = 6,
    Anahtar = 7,
    SezonKarti = 8,
}

public enum MakbuzDurumu : byte
{
    Tamam = 0,
    ZatenIslendi = 1,
    Gecersiz = 2,
    YenidenDene = 3,
    Kapali = 4,
}
