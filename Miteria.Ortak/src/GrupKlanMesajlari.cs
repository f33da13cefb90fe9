/*
 * Defines the group and clan messages. Client requests carry an operation byte with one or two
 * names, and server replies carry member lists. Each list is prefixed by a one-byte count followed
 * by that many fixed-order records, and Oku rebuilds the list by reading exactly that many
 * records. Reading and writing must keep the same field order, because nothing in the stream marks
 * field boundaries.
 */
using System.Collections.Generic;

namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: bir ad ile grup işlemi.</summary>
public sealed class GrupIslemiMesaji : Mesaj
{
    public GrupIslemTuru Islem;
    public string Ad = "";

    public override MesajTuru Tur => MesajTuru.GrupIslemi;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)Islem); y.Dizgi(Ad); }
    public static GrupIslemiMesaji Oku(PaketOkuyucu o) =>
        new() { Islem = (GrupIslemTuru)o.U8(), Ad = o.Dizgi(64) };
}

/// <summary>İstemci→sunucu: klan işlemi.</summary>
public sealed class KlanIslemiMesaji : Mesaj
{
    public KlanIslemTuru Islem;
    public string A = "";
    public string B = "";

    public override MesajTuru Tur => MesajTuru.KlanIslemi;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)Islem); y.Dizgi(A); y.Dizgi(B); }
    /// <summary>
    /// A is read with limit 64 and B with 128. DavetMesaji uses the same pair for Gonderen and Ek.
    /// </summary>
    public static KlanIslemiMesaji Oku(PaketOkuyucu o) =>
        new() { Islem = (KlanIslemTuru)o.U8(), A = o.Dizgi(64), B = o.Dizgi(128) };
}

/// <summary>Sunucu→istemci: üyenin güncel grup özeti.</summary>
public sealed class GrupDurumuMesaji : Mesaj
{
    public readonly List<GrupUyesi> Uyeler = [];

    public override MesajTuru Tur => MesajTuru.GrupDurumu;

    /// <summary>
    /// Each member is written as a name, two 4-byte ints, three one-byte values and the leader
    /// flag. The count is a single byte, so Oku reads 0–255 members.
    /// </summary>
    protected override void Alanlar(PaketYazici y)
    {
        y.U8((byte)Uyeler.Count);
        foreach (var u in Uyeler)
        {
            y.Dizgi(u.Ad); y.I32(u.GemiId); y.I32(u.HaritaNo);
            y.U8(u.Seviye); y.U8(u.GovdeYuzde); y.U8(u.KalkanYuzde); y.Bool(u.Lider);
        }
    }

    public static GrupDurumuMesaji Oku(PaketOkuyucu o)
    {
        var m = new GrupDurumuMesaji();
        int n = o.U8();
        for (int i = 0; i < n; i++)
        {
            m.Uyeler.Add(new GrupUyesi
            {
                Ad = o.Dizgi(64), GemiId = o.I32(), HaritaNo = o.I32(),
                Seviye = o.U8(), GovdeYuzde = o.U8(), KalkanYuzde = o.U8(), Lider = o.Bool(),
            });
        }
        return m;
    }
}

/// <summary>Sunucu→istemci: grup/klan daveti teslim ediliyor.</summary>
public sealed class DavetMesaji : Mesaj
{
    public DavetTuru DavetTuru;
    public string Gonderen = "";
    public string Ek = "";

    public override MesajTuru Tur => MesajTuru.Davet;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)DavetTuru); y.Dizgi(Gonderen); y.Dizgi(Ek); }
    public static DavetMesaji Oku(PaketOkuyucu o) =>
        new() { DavetTuru = (DavetTuru)o.U8(), Gonderen = o.Dizgi(64), Ek = o.Dizgi(128) };
}

/// <summary>Sunucu→istemci: klan özeti.</summary>
public sealed class KlanDurumuMesaji : Mesaj
{
    public string Etiket = "";
    public string Ad = "";
    public KlanRolu Rolum;
    public readonly List<KlanUyesi> Uyeler = [];

    public override MesajTuru Tur => MesajTuru.KlanDurumu;

    /// <summary>
    /// The header (Etiket, Ad and own role) comes before the member count, so Oku reads those three
    /// first and only then the count and members. Etiket is read with limit 16.
    /// </summary>
    protected override void Alanlar(PaketYazici y)
    {
        y.Dizgi(Etiket); y.Dizgi(Ad); y.U8((byte)Rolum);
        y.U8((byte)Uyeler.Count);
        foreach (var u in Uyeler)
        { y.Dizgi(u.Ad); y.U8((byte)u.Rol); y.Bool(u.Cevrimici); y.U8(u.Seviye); }
    }

    public static KlanDurumuMesaji Oku(PaketOkuyucu o)
    {
        var m = new KlanDurumuMesaji { Etiket = o.Dizgi(16), Ad = o.Dizgi(64), Rolum = (KlanRolu)o.U8() };
        int n = o.U8();
        for (int i = 0; i < n; i++)
        { m.Uyeler.Add(new KlanUyesi { Ad = o.Dizgi(64), Rol = (KlanRolu)o.U8(), Cevrimici = o.Bool(), Seviye = o.U8() }); }
        return m;
    }
}
