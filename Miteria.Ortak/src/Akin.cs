/*
 * Holds fixed values for a weekly event and computes its next Saturday 17:00 start.
 */
using System;

namespace Miteria.Ortak;

public static class Akin
{
    public const string Ad = "Karanlık Akını";
    public const string Aciklama =
        "Akıntı sektörlerine sürü iniyor · ödüller ×1,5 · sezon puanı ×2";
    public const string EskiAciklama =
        "X-2 sektörlerine sürü iniyor · ödüller ×1,5 · sezon puanı ×2";
    public const int SureDk = 60;
    public const int DalgaArasiSn = 90;

    /// <summary>Bir sonraki Cumartesi 17:00 UTC başlangıcını döndürür.</summary>
    public static DateTime SonrakiBaslangic(DateTime utc)
    {
        var gun = utc.Date;
        // Eight days always include a later Saturday. The first Saturday whose start plus SureDk
        // minutes is still after utc wins, so Saturday 17:30 gives that day's 17:00 and Saturday
        // 18:10 gives the next Saturday.
        for (int g = 0; g < 8; g++)
        {
            var aday = gun.AddDays(g);
            if (aday.DayOfWeek != DayOfWeek.Saturday) continue;
            var baslangic = aday.AddHours(17);
            // Hâlâ bu pencerenin içindeyiz.
            if (baslangic.AddMinutes(SureDk) > utc) return baslangic;
        }
        return gun.AddDays(7).AddHours(17);
    }

    public static readonly int[] Haritalar = HaritaTanimi.Akintilar;
}
