using System;
using System.Collections.Generic;

namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: mühimmat seç, roket at, mayın bırak ya da otomatik roketi aç/kapat.</summary>
public sealed class MuhimmatKullanMesaji : Mesaj
{
    public MuhimmatIslemTuru Islem;
    /// <summary>The ammunition's number; for OtoRoket 1 turns it on and 0 off.</summary>
    public ushort No;

    public override MesajTuru Tur => MesajTuru.MuhimmatKullan;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)Islem); y.U16(No); }
    public static MuhimmatKullanMesaji Oku(PaketOkuyucu o) => new()
    { Islem = (MuhimmatIslemTuru)o.U8(), No = o.U16() };
}

/// <summary>Sunucu→istemci: mühimmat stoğu ve seçili mühimmatlar (en çok 255 satır).</summary>
public sealed class MuhimmatDurumuMesaji : Mesaj
{
    public bool OtoRoket;
    public ushort SeciliLazer;
    public ushort SeciliRoket;
    public ushort SeciliMayin;
    public readonly List<MuhimmatStogu> Stok = [];

    public override MesajTuru Tur => MesajTuru.MuhimmatDurumu;

    /// <summary>Count of one ammunition; 0 when it has no row.</summary>
    public int Adet(int no) => Cephane.Adet(Stok, no);

    protected override void Alanlar(PaketYazici y)
    {
        y.Bool(OtoRoket); y.U16(SeciliLazer); y.U16(SeciliRoket); y.U16(SeciliMayin);
        // As in ArkadasDurumu, the count and the loop both stop at 255.
        y.U8((byte)Math.Min(255, Stok.Count));
        for (int i = 0; i < Stok.Count && i < 255; i++) { y.U16(Stok[i].No); y.I32(Stok[i].Adet); }
    }

    public static MuhimmatDurumuMesaji Oku(PaketOkuyucu o)
    {
        var m = new MuhimmatDurumuMesaji { OtoRoket = o.Bool(), SeciliLazer = o.U16(), SeciliRoket = o.U16(), SeciliMayin = o.U16() };
        int n = o.U8();
        for (int i = 0; i < n; i++) m.Stok.Add(new MuhimmatStogu { No = o.U16(), Adet = o.I32() });
        return m;
    }
}
