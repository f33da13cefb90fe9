/*
 * Carries account requests and their result. A request sends an operation byte plus two strings, A
 * and B, each read with limit 256. The reply returns an e-mail string and a Dogru flag. Null
 * strings are written as empty.
 */
namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: kurulu hesap ile ilgili iş. A/B anlamı Islem'e göre dolar.</summary>
public sealed class HesapIslemiMesaji : Mesaj
{
    public HesapIslemTuru Islem;
    public string A = "";
    public string B = "";

    public override MesajTuru Tur => MesajTuru.HesapIslemi;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)Islem); y.Dizgi(A ?? ""); y.Dizgi(B ?? ""); }
    public static HesapIslemiMesaji Oku(PaketOkuyucu o) =>
        new() { Islem = (HesapIslemTuru)o.U8(), A = o.Dizgi(256), B = o.Dizgi(256) };
}

/// <summary>Sunucu→istemci: iş sonucu.</summary>
public sealed class HesapDurumuMesaji : Mesaj
{
    public string Eposta = "";
    public bool Dogru;

    public override MesajTuru Tur => MesajTuru.HesapDurumu;

    protected override void Alanlar(PaketYazici y) { y.Dizgi(Eposta ?? ""); y.Bool(Dogru); }
    public static HesapDurumuMesaji Oku(PaketOkuyucu o) =>
        new() { Eposta = o.Dizgi(128), Dogru = o.Bool() };
}
