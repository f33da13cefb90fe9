/*
 * Enums for group and clan actions, invite kind and clan role, plus per-member value structs. The
 * action enums start at 1, so a zero byte names no action, while KlanRolu defaults to Uye.
 */
namespace Miteria.Ortak;

public enum GrupIslemTuru : byte { Davet = 1, Kabul = 2, Reddet = 3, Ayril = 4, At = 5 }
public enum DavetTuru : byte { Grup = 1, Klan = 2 }

public enum KlanIslemTuru : byte
{
    Kur = 1, Davet = 2, Kabul = 3, Reddet = 4, Ayril = 5, At = 6, Terfi = 7, Bilgi = 8,
}
public enum KlanRolu : byte { Uye = 0, Subay = 1, Lider = 2 }

public struct GrupUyesi
{
    public string Ad;
    public int GemiId;
    public int HaritaNo;
    public byte Seviye;
    public byte GovdeYuzde;
    public byte KalkanYuzde;
    public bool Lider;
}

public struct KlanUyesi
{
    public string Ad;
    public KlanRolu Rol;
    public bool Cevrimici;
    public byte Seviye;
}
