/*
 * Reports rift progress as six single bytes (Kademe, Dalga, ToplamDalga, Can, Kalan and Sonuc), so
 * each is limited to 0–255. An 8-byte SonrakiDalgaMs follows, making 14 bytes in all.
 */
namespace Miteria.Ortak;

/// <summary>Sunucu→istemci: yarık durumu.</summary>
public sealed class YarikDurumuMesaji : Mesaj
{
    public byte Kademe;
    public byte Dalga;
    public byte ToplamDalga;
    public byte Can;
    public byte Kalan;
    public YarikSonucu Sonuc;
    public long SonrakiDalgaMs;

    public override MesajTuru Tur => MesajTuru.YarikDurumu;

    protected override void Alanlar(PaketYazici y)
    {
        y.U8(Kademe); y.U8(Dalga); y.U8(ToplamDalga);
        y.U8(Can); y.U8(Kalan); y.U8((byte)Sonuc); y.I64(SonrakiDalgaMs);
    }

    public static YarikDurumuMesaji Oku(PaketOkuyucu o) => new()
    {
        Kademe = o.U8(), Dalga = o.U8(), ToplamDalga = o.U8(),
        Can = o.U8(), Kalan = o.U8(), Sonuc = (YarikSonucu)o.U8(), SonrakiDalgaMs = o.I64(),
    };
}
