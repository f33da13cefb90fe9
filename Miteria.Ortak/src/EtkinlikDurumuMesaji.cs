/*
 * Carries an event's active flag, name, description and start and end times as Unix milliseconds.
 * Oku reads them in the order Alanlar writes them, with the name at limit 64 and the description
 * at 256.
 */
namespace Miteria.Ortak;

/// <summary>Sunucu→istemci: etkinlik durumu (ad, açıklama, başlangıç/bitiş zamanı).</summary>
public sealed class EtkinlikDurumuMesaji : Mesaj
{
    public bool Aktif;
    public string Ad = "";
    public string Aciklama = "";
    public long BaslangicUnixMs;
    public long BitisUnixMs;

    public override MesajTuru Tur => MesajTuru.EtkinlikDurumu;

    protected override void Alanlar(PaketYazici y)
    {
        y.Bool(Aktif); y.Dizgi(Ad); y.Dizgi(Aciklama); y.I64(BaslangicUnixMs); y.I64(BitisUnixMs);
    }

    public static EtkinlikDurumuMesaji Oku(PaketOkuyucu o) => new()
    {
        Aktif = o.Bool(), Ad = o.Dizgi(64), Aciklama = o.Dizgi(256),
        BaslangicUnixMs = o.I64(), BitisUnixMs = o.I64(),
    };
}
