/*
 * Requests and returns a ranking list. The request carries only the ranking kind. The reply
 * repeats that kind and adds a season number, the player's own rank, and up to 255 rows of name,
 * clan, side, level and an 8-byte score.
 */
using System.Collections.Generic;

namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: sıralamayı iste.</summary>
public sealed class SiralamaIstegiMesaji : Mesaj
{
    public SiralamaTuru SiralamaTuru;

    public override MesajTuru Tur => MesajTuru.SiralamaIstegi;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)SiralamaTuru); }
    public static SiralamaIstegiMesaji Oku(PaketOkuyucu o) => new() { SiralamaTuru = (SiralamaTuru)o.U8() };
}

/// <summary>Sunucu→istemci: liste cevabı + oyuncunun kendi sırası.</summary>
public sealed class SiralamaMesaji : Mesaj
{
    public SiralamaTuru SiralamaTuru;
    public int SezonNo;
    public int BenimSiram;
    public readonly List<SiralamaSatiri> Satirlar = [];

    public override MesajTuru Tur => MesajTuru.Siralama;

    protected override void Alanlar(PaketYazici y)
    {
        y.U8((byte)SiralamaTuru); y.I32(SezonNo); y.I32(BenimSiram);
        y.U8((byte)Satirlar.Count);
        // Klan falls back to an empty string when null, but Ad does not. Oku reads Klan with limit
        // 64, unlike the 16 used for clan tags in the friend and clan messages.
        foreach (var s in Satirlar)
        { y.Dizgi(s.Ad); y.Dizgi(s.Klan ?? ""); y.U8(s.Taraf); y.U8(s.Seviye); y.I64(s.Puan); }
    }

    public static SiralamaMesaji Oku(PaketOkuyucu o)
    {
        var m = new SiralamaMesaji { SiralamaTuru = (SiralamaTuru)o.U8(), SezonNo = o.I32(), BenimSiram = o.I32() };
        int n = o.U8();
        for (int i = 0; i < n; i++)
        { m.Satirlar.Add(new SiralamaSatiri { Ad = o.Dizgi(64), Klan = o.Dizgi(64), Taraf = o.U8(), Seviye = o.U8(), Puan = o.I64() }); }
        return m;
    }
}
