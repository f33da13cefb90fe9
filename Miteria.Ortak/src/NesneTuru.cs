/*
 * Byte enums for object kinds, starting at 1, and NPC behaviours, starting at Pasif = 0.
 */
namespace Miteria.Ortak;

public enum NesneTuru : byte
{
    Oyuncu = 1,
    Npc = 2,
    Kutu = 3,
    Kaya = 4,
    Mayin = 5,
}

public enum NpcDavranisi : byte
{
    Pasif = 0,
    Saldirgan = 1,
    Menzilli = 2,
    Iyilestirici = 3,
    Alan = 4,
    Patron = 5,
}
