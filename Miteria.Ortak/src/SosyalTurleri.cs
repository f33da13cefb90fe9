/*
 * Byte enums for social sign-in and account actions. Only SosyalAmac starts at 0, making Giris its
 * default, while the others leave zero unnamed.
 */
namespace Miteria.Ortak;

public enum SosyalSaglayici : byte { Google = 1, Apple = 2 }
public enum SosyalAmac : byte { Giris = 0, Bagla = 1 }

public enum SosyalIstemci : byte
{
    Android = 1,
    Ios = 2,
    Masaustu = 3,
}

public enum SosyalYanitDurumu : byte
{
    YeniPilotGerekli = 1,
    Hata = 2,
    Baglandi = 3,
    Kaldirildi = 4,
}

/// <summary>
/// HesapIslemTuru runs from 1 to 17 without gaps.
/// </summary>
public enum HesapIslemTuru : byte
{
    EpostaAyarla = 1,
    ParolaDegistir = 2,
    HesapSil = 3,
    DogrulamaGonder = 4,
    SosyalKaldir = 5,
    SosyalDurumIste = 6,
    EngelDurumIste = 7,
    IcerikDurumIste = 8,
    MuhimmatDurumIste = 9,
    GalaksiDurumIste = 10,
    Ek071Iste = 11,
    DurumIste = 12,
    ModDurumuIste = 13,
    KaziSonuIste = 14,
    HangarIste = 15,
    OzellikIste = 16,
    AyarlarIste = 17,
}
