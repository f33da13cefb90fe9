/*
 * Zero-based byte enums. Each has a member named Sistem, valued 6 in Kanal and 5 in BildirimTuru.
 */
namespace Miteria.Ortak;

public enum Kanal : byte
{
    Genel = 0,
    Taraf = 1,
    Harita = 2,
    Grup = 3,
    Klan = 4,
    Ozel = 5,
    Sistem = 6,
}

public enum BildirimTuru : byte
{
    Bilgi = 0,
    Odul = 1,
    SeviyeAtladi = 2,
    Uyari = 3,
    Olum = 4,
    Sistem = 5,
    Etkinlik = 6,
}
