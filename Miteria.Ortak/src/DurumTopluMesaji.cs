/*
 * Sends many entity states in one message: a 16-bit count followed by fixed 12-byte records of Id,
 * Govde and Kalkan.
 */
using System.Collections.Generic;

namespace Miteria.Ortak;

/// <summary>Sunucu→istemci: toplu varlık durumları.</summary>
public sealed class DurumTopluMesaji : Mesaj
{
    public readonly List<DurumKaydi> Kayitlar = [];

    public override MesajTuru Tur => MesajTuru.DurumToplu;

    protected override void Alanlar(PaketYazici y)
    {
        y.U16((ushort)Kayitlar.Count);
        foreach (var k in Kayitlar)
        { y.I32(k.Id); y.I32(k.Govde); y.I32(k.Kalkan); }
    }

    public static DurumTopluMesaji Oku(PaketOkuyucu o)
    {
        var m = new DurumTopluMesaji();
        // The count is unsigned 16-bit, so at most 65535. Each record is three 4-byte ints, so the
        // check below needs n*12 bytes: 1000 records need 12000, and 65535 need 786420, well
        // inside int range.
        int n = o.U16();
        // kalan bayt saçmaysa sahte sayıyla devasa liste tahsis edilmesin
        if (n * 12 > o.Kalan)
        {
            throw new PaketHatasi("durum sayısı tutarsız");
        }
        for (int i = 0; i < n; i++)
        { m.Kayitlar.Add(new DurumKaydi(o.I32(), o.I32(), o.I32())); }
        return m;
    }
}
