/*
 * Shared protocol constants and wire enums. Every enum member has an explicit number, so each
 * keeps its value when others are added or reordered.
 */
namespace Miteria.Ortak;

public static class Protokol
{
    /// <summary>
    /// C# compiles consts into every assembly that references them, so both sides must be rebuilt
    /// for a change here to take effect.
    /// </summary>
    public const ushort Surum = 13;
    public const int EnBuyukMesaj = 4096;
    public const string Yol = "/oyun";
    public const int VarsayilanPort = 5300;
}

/// <summary>
/// Yok = 0 is also default(GirisHatasi), so an unset field reads as Yok.
/// </summary>
public enum GirisHatasi : byte
{
    Yok = 0,
    SurumUyumsuz = 1,
    GecersizAd = 2,
    AdKullaniliyor = 3,
    SunucuDolu = 4,
    GecersizTaraf = 5,
    YanlisParola = 6,
    HesapYok = 7,
    AdAlinmis = 8,
    ZayifParola = 9,
    Yasakli = 10,
    CokDeneme = 11,
    SunucuHatasi = 12,
    BelirtecGecersiz = 13,
    BaskaYerdenGirildi = 14,
    GecersizEposta = 15,
}

/// <summary>
/// Values form two contiguous blocks, 1–24 and 101–139. Ping (3) and Giris (1) sit in the lower
/// block, while Pong (105) and GirisYaniti (101) sit in the upper one. The ushort base limits every
/// value to 0–65535.
/// </summary>
public enum MesajTuru : ushort
{
    Giris = 1,
    HareketEt = 2,
    Ping = 3,
    HedefSec = 4,
    Saldir = 5,
    YetenekKullan = 6,
    KapiAtla = 7,
    Kayit = 8,
    HangarIstegi = 9,
    HangarIslemi = 10,
    SohbetGonder = 11,
    GrupIslemi = 12,
    KlanIslemi = 13,
    SiralamaIstegi = 14,
    KuponKullan = 15,
    SiparisOlustur = 16,
    HesapIslemi = 17,
    ArkadasIslemi = 18,
    MagazaMakbuz = 19,
    SosyalGiris = 20,
    SosyalKayit = 21,
    EngelIslemi = 22,
    Sikayet = 23,
    MuhimmatKullan = 24,

    GirisYaniti = 101,
    NesneDogdu = 102,
    NesneSilindi = 103,
    NesneHareket = 104,
    Pong = 105,
    DurumToplu = 106,
    Atis = 107,
    Oldu = 108,
    OyuncuBilgisi = 109,
    KilitDurumu = 110,
    YetenekDurumu = 111,
    Bildirim = 112,
    YenidenDogus = 113,
    Efekt = 114,
    HaritaYukle = 115,
    HangarDurumu = 116,
    IslemSonucu = 117,
    MadenKazma = 118,
    SohbetMesaji = 119,
    GrupDurumu = 120,
    Davet = 121,
    KlanDurumu = 122,
    Siralama = 123,
    YarikDurumu = 124,
    EtkinlikDurumu = 125,
    SiparisYaniti = 126,
    HesapDurumu = 127,
    ArkadasDurumu = 128,
    MakbuzYaniti = 129,
    SosyalYanit = 130,
    SosyalDurumu = 131,
    EngelDurumu = 132,
    Icerik = 133,
    EtkinlikListesi = 134,
    MuhimmatDurumu = 135,
    SunucuKapaniyor = 136,
    GalaksiDurumu = 137,
    UlcaDurumu = 138,
    SiraDurumu = 139,
}
