/*
 * Defines the combat, progress, notification, hangar and mining messages. Each type pairs Alanlar,
 * which writes its fields, with a static Oku that must read them back in exactly the same order
 * and widths, because the stream carries no field names or tags. Enum values travel as one byte
 * and are cast back without a check, so an undefined byte arrives as an undefined enum value.
 * HangarIstegiMesaji carries no fields, so its type alone makes the request.
 */
namespace Miteria.Ortak;

/// <summary>Sunucu→istemci: bir atış oldu.</summary>
public sealed class AtisMesaji : Mesaj
{
    public int Saldiran;
    public int Hedef;
    public AtisTuru AtisTuru;
    public int Hasar;
    public byte Bayrak;

    public override MesajTuru Tur => MesajTuru.Atis;

    /// <summary>
    /// Writes 14 bytes: two 4-byte ids, one kind byte, a 4-byte damage and a one-byte Bayrak. Oku
    /// consumes the same 14 bytes in that order.
    /// </summary>
    protected override void Alanlar(PaketYazici y)
    {
        y.I32(Saldiran); y.I32(Hedef); y.U8((byte)AtisTuru); y.I32(Hasar); y.U8(Bayrak);
    }
    public static AtisMesaji Oku(PaketOkuyucu o) => new()
    {
        Saldiran = o.I32(), Hedef = o.I32(), AtisTuru = (AtisTuru)o.U8(), Hasar = o.I32(), Bayrak = o.U8(),
    };
}

/// <summary>Sunucu→istemci: bir varlık yok edildi.</summary>
public sealed class OlduMesaji : Mesaj
{
    public int Id;
    public int Olduren;

    public override MesajTuru Tur => MesajTuru.Oldu;

    /// <summary>
    /// Eight bytes: Id first, then Olduren. Swapping the reads in Oku would silently swap the two
    /// ids.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { y.I32(Id); y.I32(Olduren); }
    public static OlduMesaji Oku(PaketOkuyucu o) => new() { Id = o.I32(), Olduren = o.I32() };
}

/// <summary>Sunucu→istemci: oyuncunun ilerleme özeti (kendisine).</summary>
public sealed class OyuncuBilgisiMesaji : Mesaj
{
    public byte Seviye;
    public long Deneyim;
    public long Kredi;
    public long Onur;
    public long SezonPuani;

    public override MesajTuru Tur => MesajTuru.OyuncuBilgisi;

    /// <summary>
    /// Seviye fits in one byte (0–255), while the four counters are written as 8-byte longs, 33
    /// bytes in all.
    /// </summary>
    protected override void Alanlar(PaketYazici y)
    {
        y.U8(Seviye); y.I64(Deneyim); y.I64(Kredi); y.I64(Onur); y.I64(SezonPuani);
    }
    public static OyuncuBilgisiMesaji Oku(PaketOkuyucu o) => new()
    {
        Seviye = o.U8(), Deneyim = o.I64(), Kredi = o.I64(), Onur = o.I64(), SezonPuani = o.I64(),
    };
}

/// <summary>Sunucu→istemci: hedef kilidi ve saldırı durumu.</summary>
public sealed class KilitDurumuMesaji : Mesaj
{
    public int HedefId;
    public bool Saldiriyor;

    public override MesajTuru Tur => MesajTuru.KilitDurumu;

    protected override void Alanlar(PaketYazici y) { y.I32(HedefId); y.Bool(Saldiriyor); }
    public static KilitDurumuMesaji Oku(PaketOkuyucu o) => new() { HedefId = o.I32(), Saldiriyor = o.Bool() };
}

/// <summary>Sunucu→istemci: yetenek bekleme süresi.</summary>
public sealed class YetenekDurumuMesaji : Mesaj
{
    public Yetenek No;
    public long HazirMs;

    public override MesajTuru Tur => MesajTuru.YetenekDurumu;

    /// <summary>
    /// The ability number is one byte and HazirMs an 8-byte long, 9 bytes in total.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { y.U8((byte)No); y.I64(HazirMs); }
    public static YetenekDurumuMesaji Oku(PaketOkuyucu o) => new() { No = (Yetenek)o.U8(), HazirMs = o.I64() };
}

/// <summary>Sunucu→istemci: tek seferlik kullanıcı mesajı.</summary>
public sealed class BildirimMesaji : Mesaj
{
    public BildirimTuru BildirimTuru;
    public string Metin;

    public override MesajTuru Tur => MesajTuru.Bildirim;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)BildirimTuru); y.Dizgi(Metin); }
    public static BildirimMesaji Oku(PaketOkuyucu o) =>
        new() { BildirimTuru = (BildirimTuru)o.U8(), Metin = o.Dizgi(512) };
}

/// <summary>Sunucu→istemci: yeniden doğuş.</summary>
public sealed class YenidenDogusMesaji : Mesaj
{
    public long DogusMs;

    public override MesajTuru Tur => MesajTuru.YenidenDogus;

    protected override void Alanlar(PaketYazici y) { y.I64(DogusMs); }
    public static YenidenDogusMesaji Oku(PaketOkuyucu o) => new() { DogusMs = o.I64() };
}

/// <summary>Sunucu→istemci: görsel efekt.</summary>
public sealed class EfektMesaji : Mesaj
{
    public EfektTuru EfektTuru;
    public int Kaynak;
    public int X;
    public int Y;

    public override MesajTuru Tur => MesajTuru.Efekt;

    /// <summary>
    /// 13 bytes: the effect kind, then Kaynak, X and Y as 4-byte integers, so positions travel as
    /// whole numbers.
    /// </summary>
    protected override void Alanlar(PaketYazici y)
    { y.U8((byte)EfektTuru); y.I32(Kaynak); y.I32(X); y.I32(Y); }
    public static EfektMesaji Oku(PaketOkuyucu o) => new()
    { EfektTuru = (EfektTuru)o.U8(), Kaynak = o.I32(), X = o.I32(), Y = o.I32() };
}

/// <summary>İstemci→sunucu: hangar isteği — sunucu cevabı <see cref="HangarDurumuMesaji"/>.</summary>
public sealed class HangarIstegiMesaji : Mesaj
{
    public override MesajTuru Tur => MesajTuru.HangarIstegi;
    /// <summary>
    /// Writes nothing, so the message consists of its type alone.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { }
}

/// <summary>Sunucu→istemci: hangar JSON'u.</summary>
public sealed class HangarDurumuMesaji : Mesaj
{
    public string Json = "";
    public ushort AktifGemi;

    public override MesajTuru Tur => MesajTuru.HangarDurumu;

    protected override void Alanlar(PaketYazici y) { y.Dizgi(Json); y.U16(AktifGemi); }
    /// <summary>
    /// Json is read with a limit of 60000, far above any other field in these messages, since the
    /// whole hangar state travels as this one string. AktifGemi follows as an unsigned 16-bit
    /// value.
    /// </summary>
    public static HangarDurumuMesaji Oku(PaketOkuyucu o) =>
        new() { Json = o.Dizgi(60000), AktifGemi = o.U16() };
}

/// <summary>İstemci→sunucu: hangar işlemi.</summary>
public sealed class HangarIslemiMesaji : Mesaj
{
    public HangarIslemTuru Islem;
    public long A;
    public long B;
    public int C;

    public override MesajTuru Tur => MesajTuru.HangarIslemi;

    /// <summary>
    /// 21 bytes: the operation byte, two 8-byte longs A and B, then a 4-byte C. Every operation
    /// sends all three values.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { y.U8((byte)Islem); y.I64(A); y.I64(B); y.I32(C); }
    public static HangarIslemiMesaji Oku(PaketOkuyucu o) =>
        new() { Islem = (HangarIslemTuru)o.U8(), A = o.I64(), B = o.I64(), C = o.I32() };
}

/// <summary>Sunucu→istemci: bir isteğin sonucu.</summary>
public sealed class IslemSonucuMesaji : Mesaj
{
    public bool Basarili;
    public string Metin = "";

    public override MesajTuru Tur => MesajTuru.IslemSonucu;

    /// <summary>
    /// The flag comes before the text, and Oku reads Metin with a limit of 512.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { y.Bool(Basarili); y.Dizgi(Metin); }
    public static IslemSonucuMesaji Oku(PaketOkuyucu o) =>
        new() { Basarili = o.Bool(), Metin = o.Dizgi(512) };
}

/// <summary>Maden kazması: kaya ve kazmanın başlangıç/bitiş zamanı.</summary>
public sealed class MadenKazmaMesaji : Mesaj
{
    public int KayaId;
    public long BaslangicMs;
    public long BitisMs;

    public override MesajTuru Tur => MesajTuru.MadenKazma;

    /// <summary>
    /// 20 bytes: a 4-byte rock id, then two 8-byte millisecond times, with the start before the end
    /// in the stream.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { y.I32(KayaId); y.I64(BaslangicMs); y.I64(BitisMs); }
    public static MadenKazmaMesaji Oku(PaketOkuyucu o) =>
        new() { KayaId = o.I32(), BaslangicMs = o.I64(), BitisMs = o.I64() };
}
