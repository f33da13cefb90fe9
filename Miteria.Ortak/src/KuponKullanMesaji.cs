/*
 * Sends a coupon code as its only field, a single string read back with a limit of 32.
 */
namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: kupon kodunu kullan.</summary>
public sealed class KuponKullanMesaji : Mesaj
{
    public string Kod = "";

    public override MesajTuru Tur => MesajTuru.KuponKullan;

    protected override void Alanlar(PaketYazici y) { y.Dizgi(Kod); }
    public static KuponKullanMesaji Oku(PaketOkuyucu o) => new() { Kod = o.Dizgi(32) };
}
