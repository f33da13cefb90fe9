/*
 * Byte enum numbered 1–7 with no zero member, so default(VitrinBolumu) names no section.
 */
namespace Miteria.Ortak;

public enum VitrinBolumu : byte
{
    Gemi = 1,
    Donanim = 2,
    Eslikci = 3,
    LazerMuhimmati = 4,
    Roket = 5,
    Mayin = 6,
    Anahtar = 7,
}
