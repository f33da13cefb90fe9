/*
 * Both enums start at 1, so zero names neither a Yetenek nor a PasifTuru.
 */
namespace Miteria.Ortak;

public enum Yetenek : byte
{
    Itki = 1,
    KalkanDalgasi = 2,
    OnarimSurusu = 3,
    FuzeSalvosu = 4,
    Emp = 5,
    Robot12 = 6,
}

public enum PasifTuru : byte
{
    LazerHasari = 1,
    Govde = 2,
    Kalkan = 3,
    Deneyim = 4,
}
