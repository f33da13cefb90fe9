/*
 * Defines the store purchase messages: a receipt sent for checking and its reply, plus an order
 * request for a package and its reply. Each Oku reads fields in the order Alanlar writes them.
 */
namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: uygulama içi satın alma makbuzu (doğrulama için sunucuya gönderilen makbuz).</summary>
public sealed class MagazaMakbuzMesaji : Mesaj
{
    public MagazaPlatformu Platform;
    public string UrunKimligi = "";
    public string Makbuz = "";

    public override MesajTuru Tur => MesajTuru.MagazaMakbuz;

    protected override void Alanlar(PaketYazici y)
    { y.U8((byte)Platform); y.Dizgi(UrunKimligi ?? ""); y.Dizgi(Makbuz ?? ""); }

    /// <summary>
    /// Makbuz is read with limit 2048, the largest string limit in this group. MakbuzYanitiMesaji
    /// reads its Makbuz with the same 2048.
    /// </summary>
    public static MagazaMakbuzMesaji Oku(PaketOkuyucu o) => new()
    { Platform = (MagazaPlatformu)o.U8(), UrunKimligi = o.Dizgi(64), Makbuz = o.Dizgi(2048) };
}

/// <summary>Sunucu→istemci: makbuz sonucu.</summary>
public sealed class MakbuzYanitiMesaji : Mesaj
{
    public string Makbuz = "";
    public MakbuzDurumu Durum;
    public string Metin = "";

    public override MesajTuru Tur => MesajTuru.MakbuzYaniti;

    protected override void Alanlar(PaketYazici y)
    { y.Dizgi(Makbuz ?? ""); y.U8((byte)Durum); y.Dizgi(Metin ?? ""); }

    public static MakbuzYanitiMesaji Oku(PaketOkuyucu o) => new()
    { Makbuz = o.Dizgi(2048), Durum = (MakbuzDurumu)o.U8(), Metin = o.Dizgi(512) };
}

/// <summary>İstemci→sunucu: bir paket için sipariş oluştur.</summary>
public sealed class SiparisOlusturMesaji : Mesaj
{
    /// <summary>
    /// The package is chosen by a single byte, so at most 256 packages can be addressed.
    /// </summary>
    public byte Paket;

    public override MesajTuru Tur => MesajTuru.SiparisOlustur;

    protected override void Alanlar(PaketYazici y) { y.U8(Paket); }
    public static SiparisOlusturMesaji Oku(PaketOkuyucu o) => new() { Paket = o.U8() };
}

/// <summary>Sunucu→istemci: sipariş sonucu ve ödeme adresi.</summary>
public sealed class SiparisYanitiMesaji : Mesaj
{
    public bool Basarili;
    public string Metin = "";
    public string Adres = "";

    public override MesajTuru Tur => MesajTuru.SiparisYaniti;

    /// <summary>
    /// Adres is written after Metin and read with the same 512 limit.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { y.Bool(Basarili); y.Dizgi(Metin); y.Dizgi(Adres); }
    public static SiparisYanitiMesaji Oku(PaketOkuyucu o) =>
        new() { Basarili = o.Bool(), Metin = o.Dizgi(512), Adres = o.Dizgi(512) };
}
