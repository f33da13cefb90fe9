/*
 * Chat travels as a send request from the client and a delivered message from the server. The
 * delivered form adds the sender, clan tag, recipient, side and a millisecond time to the channel
 * and text.
 */
namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: bir kanala sohbet iletisi gönder.</summary>
public sealed class SohbetGonderMesaji : Mesaj
{
    public Kanal Kanal;
    public string Hedef = "";
    public string Metin = "";

    public override MesajTuru Tur => MesajTuru.SohbetGonder;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)Kanal); y.Dizgi(Hedef); y.Dizgi(Metin); }
    public static SohbetGonderMesaji Oku(PaketOkuyucu o) =>
        new() { Kanal = (Kanal)o.U8(), Hedef = o.Dizgi(64), Metin = o.Dizgi(1024) };
}

/// <summary>Sunucu→istemci: teslim edilen sohbet iletisi.</summary>
public sealed class SohbetMesaji : Mesaj
{
    public Kanal Kanal;
    public string Gonderen = "";
    public string KlanEtiketi = "";
    public string Metin = "";
    public string Alici = "";
    public byte Taraf;
    public long ZamanMs;

    public override MesajTuru Tur => MesajTuru.SohbetMesaji;

    protected override void Alanlar(PaketYazici y)
    {
        y.U8((byte)Kanal); y.Dizgi(Gonderen); y.Dizgi(KlanEtiketi); y.Dizgi(Metin);
        y.Dizgi(Alici); y.U8(Taraf); y.I64(ZamanMs);
    }

    /// <summary>
    /// Metin is read with the same 1024 limit as in SohbetGonderMesaji. KlanEtiketi is read with
    /// the 16 used for clan tags in the clan and friend messages.
    /// </summary>
    public static SohbetMesaji Oku(PaketOkuyucu o) => new()
    {
        Kanal = (Kanal)o.U8(), Gonderen = o.Dizgi(64), KlanEtiketi = o.Dizgi(16), Metin = o.Dizgi(1024),
        Alici = o.Dizgi(64), Taraf = o.U8(), ZamanMs = o.I64(),
    };
}
