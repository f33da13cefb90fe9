/*
 * Byte enums for list operations and report reasons. SikayetNedeni.Yok is zero even though it is
 * declared last.
 */
namespace Miteria.Ortak;

public enum EngelIslemTuru : byte
{
    Liste = 0,
    Ekle = 1,
    Kaldir = 2,
}

public enum SikayetNedeni : byte
{
    Kufur = 1,
    Spam = 2,
    Hile = 3,
    UygunsuzAd = 4,
    Diger = 5,
    Yok = 0,
}
