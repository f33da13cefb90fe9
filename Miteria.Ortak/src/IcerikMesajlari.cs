using System;
using System.Collections.Generic;

namespace Miteria.Ortak;

/// <summary>
/// Sunucu→istemci: içerik değerlerinin bir parçası. İstemci aynı Surum'un parçalarını toplar ve son
/// parçada Icerik.Kur ile uygular. Her parça en çok 255 anahtar taşır.
/// </summary>
public sealed class IcerikMesaji : Mesaj
{
    public int Surum;
    /// <summary>Zero-based index of this chunk among ToplamParca.</summary>
    public int Parca;
    public int ToplamParca;
    public readonly List<string> Anahtarlar = [];
    public readonly List<double> Degerler = [];

    public override MesajTuru Tur => MesajTuru.Icerik;

    protected override void Alanlar(PaketYazici y)
    {
        y.I32(Surum); y.U16((ushort)Parca); y.U16((ushort)ToplamParca);
        int n = Math.Min(255, Math.Min(Anahtarlar.Count, Degerler.Count));
        y.U8((byte)n);
        // A value travels as the 64 bits of the double, so it comes back exactly.
        for (int i = 0; i < n; i++) { y.Dizgi(Anahtarlar[i]); y.I64(BitConverter.DoubleToInt64Bits(Degerler[i])); }
    }

    public static IcerikMesaji Oku(PaketOkuyucu o)
    {
        var m = new IcerikMesaji { Surum = o.I32(), Parca = o.U16(), ToplamParca = o.U16() };
        int n = o.U8();
        for (int i = 0; i < n; i++) { m.Anahtarlar.Add(o.Dizgi(64)); m.Degerler.Add(BitConverter.Int64BitsToDouble(o.I64())); }
        return m;
    }
}

/// <summary>Zamanlı bir etkinlik; çarpanlar yüzde olarak (100 = ×1).</summary>
public struct ZamanliEtkinlik
{
    public bool Aktif;
    public string Ad;
    public long BaslangicUnixMs;
    public long BitisUnixMs;
    public ushort Deneyim, Kredi, Onur, Ganimet, Maden;
}

/// <summary>Sunucu→istemci: duyurulan zamanlı etkinlikler (en çok 255).</summary>
public sealed class EtkinlikListesiMesaji : Mesaj
{
    public readonly List<ZamanliEtkinlik> Etkinlikler = [];

    public override MesajTuru Tur => MesajTuru.EtkinlikListesi;

    protected override void Alanlar(PaketYazici y)
    {
        y.U8((byte)Math.Min(255, Etkinlikler.Count));
        for (int i = 0; i < Etkinlikler.Count && i < 255; i++)
        {
            var e = Etkinlikler[i];
            y.Bool(e.Aktif); y.Dizgi(e.Ad ?? ""); y.I64(e.BaslangicUnixMs); y.I64(e.BitisUnixMs);
            y.U16(e.Deneyim); y.U16(e.Kredi); y.U16(e.Onur); y.U16(e.Ganimet); y.U16(e.Maden);
        }
    }

    public static EtkinlikListesiMesaji Oku(PaketOkuyucu o)
    {
        var m = new EtkinlikListesiMesaji();
        int n = o.U8();
        for (int i = 0; i < n; i++)
            m.Etkinlikler.Add(new ZamanliEtkinlik
            {
                Aktif = o.Bool(), Ad = o.Dizgi(64), BaslangicUnixMs = o.I64(), BitisUnixMs = o.I64(),
                Deneyim = o.U16(), Kredi = o.U16(), Onur = o.U16(), Ganimet = o.U16(), Maden = o.U16(),
            });
        return m;
    }
}

/// <summary>Sunucu→istemci: engellenen pilotların adları (en çok 255).</summary>
public sealed class EngelDurumuMesaji : Mesaj
{
    public readonly List<string> Adlar = [];

    public override MesajTuru Tur => MesajTuru.EngelDurumu;

    protected override void Alanlar(PaketYazici y)
    {
        y.U8((byte)Math.Min(255, Adlar.Count));
        for (int i = 0; i < Adlar.Count && i < 255; i++) y.Dizgi(Adlar[i] ?? "");
    }

    public static EngelDurumuMesaji Oku(PaketOkuyucu o)
    {
        var m = new EngelDurumuMesaji();
        int n = o.U8();
        for (int i = 0; i < n; i++) m.Adlar.Add(o.Dizgi(64));
        return m;
    }
}
