/*
 * Defines the friend, block and report messages. Each class writes its fields in Alanlar and
 * rebuilds itself in a static Oku that reads the same fields in the same order, so the two must
 * change together. Every string is written with a fallback to an empty string when null. Each
 * Dizgi read passes its own per-field number: 64 for names and 1024 for report text.
 */
using System;
using System.Collections.Generic;

namespace Miteria.Ortak;

/// <summary>İstemci→sunucu: tek isim alan bir arkadaş işlemi.</summary>
public sealed class ArkadasIslemiMesaji : Mesaj
{
    public ArkadasIslemTuru Islem;
    public string Ad = "";

    public override MesajTuru Tur => MesajTuru.ArkadasIslemi;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)Islem); y.Dizgi(Ad ?? ""); }
    public static ArkadasIslemiMesaji Oku(PaketOkuyucu o) => new()
    { Islem = (ArkadasIslemTuru)o.U8(), Ad = o.Dizgi(64) };
}

/// <summary>Sunucu→istemci: arkadaş listesi (en çok 255 satır).</summary>
public sealed class ArkadasDurumuMesaji : Mesaj
{
    public readonly List<ArkadasSatiri> Satirlar = [];

    public override MesajTuru Tur => MesajTuru.ArkadasDurumu;

    protected override void Alanlar(PaketYazici y)
    {
        // The row count is a single byte, so it is capped at 255, and the loop stops at the same
        // bound. With 300 rows, 255 are written and the last 45 are dropped, which keeps the count
        // and the rows in agreement.
        y.U8((byte)Math.Min(255, Satirlar.Count));
        for (int i = 0; i < Satirlar.Count && i < 255; i++)
        {
            var s = Satirlar[i];
            y.Dizgi(s.Ad ?? ""); y.Dizgi(s.Klan ?? ""); y.U8((byte)s.Durum); y.Bool(s.Cevrimici);
            y.U8(s.Seviye); y.U8(s.Taraf); y.I32(s.HaritaNo);
        }
    }

    public static ArkadasDurumuMesaji Oku(PaketOkuyucu o)
    {
        var m = new ArkadasDurumuMesaji();
        // The count is one byte, so at most 255 rows come back. Klan is read with a smaller number
        // (16) than Ad (64).
        int n = o.U8();
        for (int i = 0; i < n; i++)
        {
            m.Satirlar.Add(new ArkadasSatiri
            {
                Ad = o.Dizgi(64), Klan = o.Dizgi(16), Durum = (ArkadasDurum)o.U8(),
                Cevrimici = o.Bool(), Seviye = o.U8(), Taraf = o.U8(), HaritaNo = o.I32(),
            });
        }
        return m;
    }
}

/// <summary>İstemci→sunucu: bir oyuncuyu engelle / engelden çıkar.</summary>
public sealed class EngelIslemiMesaji : Mesaj
{
    public EngelIslemTuru Islem;
    public string Ad = "";

    public override MesajTuru Tur => MesajTuru.EngelIslemi;

    protected override void Alanlar(PaketYazici y) { y.U8((byte)Islem); y.Dizgi(Ad ?? ""); }
    public static EngelIslemiMesaji Oku(PaketOkuyucu o) => new()
    { Islem = (EngelIslemTuru)o.U8(), Ad = o.Dizgi(64) };
}

/// <summary>İstemci→sunucu: bir oyuncuyu şikâyet et (isteğe bağlı ileti ile).</summary>
public sealed class SikayetMesaji : Mesaj
{
    public string Ad = "";
    public SikayetNedeni Neden;
    public string Aciklama = "";
    public long IletiZamanMs;
    public string IletiMetni = "";

    public override MesajTuru Tur => MesajTuru.Sikayet;

    protected override void Alanlar(PaketYazici y)
    {
        y.Dizgi(Ad ?? ""); y.U8((byte)Neden); y.Dizgi(Aciklama ?? ""); y.I64(IletiZamanMs); y.Dizgi(IletiMetni ?? "");
    }

    public static SikayetMesaji Oku(PaketOkuyucu o) => new()
    {
        Ad = o.Dizgi(64), Neden = (SikayetNedeni)o.U8(), Aciklama = o.Dizgi(1024),
        IletiZamanMs = o.I64(), IletiMetni = o.Dizgi(1024),
    };
}
