/*
 * Byte enums for an operation kind and an entry state, plus a plain row struct carrying name,
 * clan, state, online flag, level and map number.
 */
namespace Miteria.Ortak;

public enum ArkadasIslemTuru : byte { Liste, Ekle, Kabul, Reddet, Sil }

public enum ArkadasDurum : byte { Arkadas, Gelen, Giden }

public struct ArkadasSatiri
{
    public string Ad;
    public string Klan;
    public ArkadasDurum Durum;
    public bool Cevrimici;
    public byte Seviye;
    public byte Taraf;
    public int HaritaNo;
}
