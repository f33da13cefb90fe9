/*
 * Both enums use explicit byte values. EfektTuru starts at 1, so zero names no member, while
 * UlcaOlayi starts at Durum = 0.
 */
namespace Miteria.Ortak;

public enum EfektTuru : byte
{
    Itki = 1,
    KalkanDalgasi = 2,
    Onarim = 3,
    Emp = 4,
    KapiAtlama = 5,
    AlanHasari = 6,
    Iyilestirme = 7,
    KutuAlindi = 8,
    KayaKirildi = 9,
    MayinPatladi = 10,
    MayinBirakildi = 11,
    RoketAlani = 12,
    Yavasladi = 13,
    KalkanEmildi = 14,
    KalkanSilindi = 15,
    YavaslamaBilgisi = 16,
    Isinlanma = 17,
}

public enum UlcaOlayi : byte
{
    Durum = 0,
    Eklendi = 1,
    Kesinlesti = 2,
    Kaybedildi = 3,
    Kapildi = 4,
}
