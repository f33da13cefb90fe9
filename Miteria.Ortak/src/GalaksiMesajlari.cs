/*
 * Defines four server-to-client messages: the Kut and Otağ state with sector occupancy, the Ulça
 * cargo, the queue place in a full sector, and a shutdown notice with a retry delay. In each
 * message, Alanlar writes the fields through PaketYazici and the static Oku reads them back with
 * PaketOkuyucu in the same order. Neither side writes a field name or a length for the fixed
 * fields, so the two methods must always change together.
 */
using System;
using System.Collections.Generic;

namespace Miteria.Ortak;

/// <summary>Sunucu→istemci: sunucu kapanıyor; istemci bu süre sonra yeniden bağlanmayı dener.</summary>
public sealed class SunucuKapaniyorMesaji : Mesaj
{
    public int YenidenDeneMs;

    public override MesajTuru Tur => MesajTuru.SunucuKapaniyor;

    protected override void Alanlar(PaketYazici y) { y.I32(YenidenDeneMs); }
    public static SunucuKapaniyorMesaji Oku(PaketOkuyucu o) => new() { YenidenDeneMs = o.I32() };
}

/// <summary>Sunucu→istemci: Kut'un ve Otağ'ın sahibi, sektörlerin doluluğu (en çok 255 sektör).</summary>
public sealed class GalaksiDurumuMesaji : Mesaj
{
    public byte KutTaraf;
    public long KutBitisUnixMs;
    public int KutYuzde;
    public byte OtagTaraf;
    /// <summary>Capture progress, 0–100.</summary>
    public int OtagIlerleme;
    public bool OtagCekismeli;
    /// <summary>While in the future, the Otağ stays locked to the Kut side.</summary>
    public long OtagAcilisUnixMs;
    public readonly List<SektorDolulugu> Sektorler = [];

    public override MesajTuru Tur => MesajTuru.GalaksiDurumu;

    protected override void Alanlar(PaketYazici y)
    {
        // The fixed header is 34 bytes: 1 + 8 + 4, then 1 + 4 + 1 + 8.
        y.U8(KutTaraf); y.I64(KutBitisUnixMs); y.I32(KutYuzde);
        y.U8(OtagTaraf); y.I32(OtagIlerleme); y.Bool(OtagCekismeli); y.I64(OtagAcilisUnixMs);
        // The count byte and the loop share the 255 bound, so the reader finds as many rows as the
        // count says. For example, 300 sectors are sent as 255 rows, and the rest are dropped.
        y.U8((byte)Math.Min(255, Sektorler.Count));
        for (int i = 0; i < Sektorler.Count && i < 255; i++)
        {
            var s = Sektorler[i];
            // Each row is 7 bytes: one U8 and three U16.
            y.U8(s.No); y.U16(s.Oyuncu); y.U16(s.Sinir); y.U16(s.Sira);
        }
    }

    public static GalaksiDurumuMesaji Oku(PaketOkuyucu o)
    {
        // Object initializer members are assigned in textual order, so the reads run in the same
        // order as the writes in Alanlar.
        var m = new GalaksiDurumuMesaji
        {
            KutTaraf = o.U8(), KutBitisUnixMs = o.I64(), KutYuzde = o.I32(),
            OtagTaraf = o.U8(), OtagIlerleme = o.I32(), OtagCekismeli = o.Bool(), OtagAcilisUnixMs = o.I64(),
        };
        // If the frame holds fewer than n × 7 bytes after the header, the reader throws
        // PaketHatasi partway through.
        int n = o.U8();
        for (int i = 0; i < n; i++)
            m.Sektorler.Add(new SektorDolulugu { No = o.U8(), Oyuncu = o.U16(), Sinir = o.U16(), Sira = o.U16() });
        return m;
    }
}

/// <summary>Sunucu→istemci: ulçadaki (taşınan, henüz kesinleşmemiş) kredi ve maden.</summary>
public sealed class UlcaDurumuMesaji : Mesaj
{
    public UlcaOlayi Olay;
    public long Kredi;
    public int Zegronit;
    public int Kuvarsit;
    public int Plazmit;

    public override MesajTuru Tur => MesajTuru.UlcaDurumu;

    protected override void Alanlar(PaketYazici y)
    { y.U8((byte)Olay); y.I64(Kredi); y.I32(Zegronit); y.I32(Kuvarsit); y.I32(Plazmit); }

    public static UlcaDurumuMesaji Oku(PaketOkuyucu o) => new()
    { Olay = (UlcaOlayi)o.U8(), Kredi = o.I64(), Zegronit = o.I32(), Kuvarsit = o.I32(), Plazmit = o.I32() };
}

/// <summary>Sunucu→istemci: dolu bir sektörün sırasındaki yer; Sira 0 sıra yok demektir.</summary>
public sealed class SiraDurumuMesaji : Mesaj
{
    public int HaritaNo;
    public int Sira;
    public int Toplam;

    public override MesajTuru Tur => MesajTuru.SiraDurumu;

    /// <summary>
    /// The frame is always 12 bytes: three little-endian I32 values.
    /// </summary>
    protected override void Alanlar(PaketYazici y) { y.I32(HaritaNo); y.I32(Sira); y.I32(Toplam); }
    public static SiraDurumuMesaji Oku(PaketOkuyucu o) => new() { HaritaNo = o.I32(), Sira = o.I32(), Toplam = o.I32() };
}
