/*
 * Row and reward structs, plus goal and counter enums that share names but not always numbers.
 */
namespace Miteria.Ortak;

public enum SiralamaTuru : byte { Pilot, Klan, Taraf }

public struct SiralamaSatiri
{
    public string Ad;
    public string Klan;
    public byte Taraf;
    public byte Seviye;
    public long Puan;
}

public struct SezonOdulu
{
    public long Kredi;
    public int Kristal;
    public sbyte HizTuru;
    public int HizSaat;
    public ushort Kozmetik;
    public int Anahtar;
}

public enum GorevTuru : byte
{
    NpcDusur = 1,
    KayaKaz = 2,
    KutuTopla = 3,
    PilotDusur = 4,
    UlcaKesinlestir = 5,
    OtagTut = 6,
    MeydanKaz = 7,
    MeydanPilot = 8,
}

/// <summary>
/// Repeats GorevTuru's 1–4 exactly, then jumps to 10–13.
/// </summary>
public enum SeferTuru : byte
{
    NpcDusur = 1,
    KayaKaz = 2,
    KutuTopla = 3,
    PilotDusur = 4,
    Seviye = 10,
    GemiSayisi = 11,
    Sektor = 12,
    Yarik = 13,
}

/// <summary>
/// Zero-based, with 17 contiguous values. Its shared names carry other numbers: PilotDusur is 1
/// here but 4 in GorevTuru and SeferTuru, so a direct cast between them picks the wrong member.
/// </summary>
public enum Sayac : byte
{
    NpcDusur = 0,
    PilotDusur = 1,
    KayaKaz = 2,
    KutuTopla = 3,
    GorevBitir = 4,
    YarikBitir = 5,
    Seviye = 6,
    GemiSayisi = 7,
    AkinNpc = 8,
    MeydanNpc = 9,
    MeydanPilot = 10,
    PatronDusur = 11,
    UlcaKredi = 12,
    UlcaKap = 13,
    OtagAl = 14,
    SektorGor = 15,
    SektorSayisi = 16,
}
