/*
 * Builds each account's daily task list from level, day number and account id, and produces the
 * display text and rewards for each task. The basic Sec adds one NPC task and two others. The
 * arena overload starts from that list and may overwrite some of its slots with arena tasks.
 * EskiyeUyarla swaps untaken version 2 tasks back to tasks drawn from the basic list. Tuning
 * values are read from Icerik.Simdi.Gorev on each call, and Gun and YenilenmeyeKalan both count
 * days at UTC+3.
 */
using System;
using System.Collections.Generic;

namespace Miteria.Ortak
{
    /// <summary>Görev sistemi. Ayarlar Icerik.Simdi üzerinden okunur.</summary>
    public static class Gorevler
    {
        /// <summary>
        /// Matches the size of the basic list: Sec adds one NPC task and then exactly two more,
        /// since at least two options are always in its pool.
        /// </summary>
        public const int GunlukAdet = 3;
        /// <summary>
        /// Below this level the arena overload of Sec returns the basic list unchanged.
        /// </summary>
        public const int MeydanSeviyesi = 20;
        public const long GorevPuani = 250;
        public const long PilotPuani = 150;

        /// <summary>
        /// Days since a fixed start day, counted at UTC+3; the cast cuts the fraction toward zero,
        /// so a time up to one day before the start also gives 0.
        /// </summary>
        public static int Gun(DateTime utc)
            => (int)(utc.AddHours(3) - new DateTime(2026, 1, 1)).TotalDays;

        public static TimeSpan YenilenmeyeKalan(DateTime utc)
        {
            DateTime i = utc.AddHours(3);
            // Time left until the next midnight at UTC+3, when Gun moves on; e.g. 20:30 UTC is
            // 23:30 local, leaving 30 minutes.
            return i.Date.AddDays(1) - i;
        }

        public static string Metin(Gorev g)
        {
            switch ((GorevTuru)g.Tur)
            {
                case GorevTuru.NpcDusur:
                    // Hedef holds the NPC type id; an id that NpcTuru.Bul does not find falls back
                    // to a generic name.
                    NpcTuru tur = NpcTuru.Bul(g.Hedef);
                    return g.Gereken + " " + (tur != null ? tur.Ad : "Karanlık gemisi") + " düşür";
                case GorevTuru.KayaKaz:
                    // For ore tasks Hedef holds the Maden value, narrowed to a byte before the
                    // cast.
                    return g.Gereken + " " + Atolye.MadenAdi((Maden)(byte)g.Hedef) + " kayası kaz";
                case GorevTuru.KutuTopla:
                    return g.Gereken + " kargo kutusu topla";
                case GorevTuru.PilotDusur:
                    return g.Gereken + " düşman pilot düşür";
                case GorevTuru.UlcaKesinlestir:
                    // Here Gereken is a credit amount, so it is formatted with Kultur.Sayi instead
                    // of printed raw.
                    return Kultur.Sayi(g.Gereken) + " kredilik Ulca kesinleştir";
                case GorevTuru.OtagTut:
                    return "Otağ çemberinde " + g.Gereken + " saniye dur";
                case GorevTuru.MeydanKaz:
                    return "Er meydanında " + g.Gereken + " kaya kaz";
                case GorevTuru.MeydanPilot:
                    return "Er meydanında " + g.Gereken + " düşman pilot düşür";
                default:
                    return "?";
            }
        }

        /// <summary>Sürüm 2 tür kimlikleri.</summary>
        public static bool YeniTur(byte tur) => tur > (byte)GorevTuru.PilotDusur;

        /// <summary>Görev Sürüm 2 türünden ya da Er meydanı NPC'sini düşürme görevi mi?</summary>
        public static bool MeydanGorevi(Gorev g)
            => YeniTur(g.Tur) || (g.Tur == (byte)GorevTuru.NpcDusur && g.Hedef >= 107);

        /// <summary>Er meydanı setinde Kızıl Elma düşmanının ve zor görevlerin açıldığı seviye.</summary>
        public const int KizilelmaSeviyesi = 25;

        /// <summary>
        /// Same inputs and content give the same list, since each Random here is seeded only from
        /// gun and hesapId, and level only changes which branches run.
        /// </summary>
        public static List<Gorev> Sec(int seviye, int gun, long hesapId, bool meydan)
        {
            List<Gorev> s = Sec(seviye, gun, hesapId);
            if (!meydan || seviye < MeydanSeviyesi) return s;
            GorevAyari ay = Icerik.Simdi.Gorev;
            // The seed mixes gun and hesapId differently from the basic Sec, so these draws run
            // apart from the ones that built s.
            Random r = new Random(gun * 104729 + (int)hesapId * 7919 + 71);
            // Half the time slot 0, the basic NPC task, becomes an arena NPC task: target 108
            // needs level 25 and a second coin flip, otherwise 107, and 0 to 2 is added to the
            // configured count.
            if (r.Next(2) == 0)
            {
                bool koncolos = seviye >= KizilelmaSeviyesi && r.Next(2) == 0;
                s[0] = Yeni(ay, GorevTuru.NpcDusur, koncolos ? (ushort)108 : (ushort)107,
                    (koncolos ? ay.KoncolosAdet : ay.AlbastiAdet) + r.Next(0, 3), seviye, koncolos ? ay.MeydanAgirlik[5] : ay.MeydanAgirlik[4]);
            }
            List<GorevTuru> kalan = new List<GorevTuru> { GorevTuru.MeydanKaz, GorevTuru.MeydanPilot };
            if (seviye >= KizilelmaSeviyesi) { kalan.Add(GorevTuru.UlcaKesinlestir); kalan.Add(GorevTuru.OtagTut); }
            // One arena task, or two with a chance of one in three.
            int say = 1 + (r.Next(3) == 0 ? 1 : 0);
            // The s.Count > 1 + i check keeps this loop off slot 0, so with the three-item basic
            // list it fills slot 2 first, then slot 1.
            for (int i = 0; i < say && kalan.Count > 0 && s.Count > 1 + i; i++)
            {
                GorevTuru tur = kalan[r.Next(kalan.Count)];
                kalan.Remove(tur);
                // Only MeydanKaz gets a random extra of 0 to 2; the last branch covers OtagTut.
                int h = tur == GorevTuru.MeydanPilot ? ay.MeydanPilot : tur == GorevTuru.MeydanKaz ? ay.MeydanKaya + r.Next(0, 3) : tur == GorevTuru.UlcaKesinlestir ? ay.UlcaKredi : ay.OtagSaniye;
                // The arena weight table is indexed by type id minus 5.
                s[s.Count - 1 - i] = Yeni(ay, tur, 0, h, seviye, ay.MeydanAgirlik[(byte)tur - 5]);
            }
            return s;
        }

        /// <summary>Alınmamış Sürüm 2 görevlerini, listedekilerle çakışmayan eski tür
        /// bir görevle değiştirir; değişiklik olduysa true döner.</summary>
        public static bool EskiyeUyarla(List<Gorev> liste, int seviye, int gun, long hesapId, bool galaksi)
        {
            bool d = false;
            List<Gorev> aday = null;
            for (int i = 0; i < liste.Count; i++)
            {
                Gorev g = liste[i];
                // Skips taken tasks and basic ones; version 2 types are always replaced, NPC tasks
                // with target 107 or above only when galaksi is false.
                if ((!YeniTur(g.Tur) && !(!galaksi && g.Tur == (byte)GorevTuru.NpcDusur && g.Hedef >= 107)) || g.Alindi) continue;
                // The basic list is built once, and only when a replacement is first needed.
                if (aday == null) aday = Sec(seviye, gun, hesapId);
                Gorev y = null;
                for (int k = 0; k < aday.Count && y == null; k++)
                {
                    // The search starts at offset i, so slot i tries candidate i first.
                    Gorev a = aday[(i + k) % aday.Count];
                    bool cakisir = false;
                    // A candidate is rejected if any other task in the list, earlier replacements
                    // included, has the same type and target; if every candidate collides, the
                    // task stays as it was.
                    foreach (Gorev b in liste) if (!ReferenceEquals(b, g) && b.Tur == a.Tur && b.Hedef == a.Hedef) { cakisir = true; break; }
                    if (!cakisir) y = a;
                }
                if (y != null) { liste[i] = y; d = true; }
            }
            return d;
        }

        public static List<Gorev> Sec(int seviye, int gun, long hesapId)
        {
            Random r = new Random(gun * 7919 + (int)hesapId * 104729);
            List<Gorev> liste = new List<Gorev>();
            GorevAyari ay = Icerik.Simdi.Gorev;

            // 1) Her zaman bir NPC DÜŞÜR
            ushort hedefNpc = (ushort)(seviye < 5 ? 101 : seviye < 10 ? 102
                : seviye < 16 ? 103 : seviye < 22 ? 104 : 105);
            // NpcAdet is indexed by target minus 101; e.g. level 14 gives target 103, so
            // NpcAdet[2] plus 0 to 3 kills.
            int adet = ay.NpcAdet[hedefNpc - 101];
            liste.Add(Yeni(ay, GorevTuru.NpcDusur, hedefNpc, adet + r.Next(0, 4), seviye));

            // 2) Kalan iki görev rastgele
            List<GorevTuru> secenekler = new List<GorevTuru> { GorevTuru.KayaKaz, GorevTuru.KutuTopla };
            // Pilot tasks join the pool from level 12.
            if (seviye >= 12) secenekler.Add(GorevTuru.PilotDusur);
            for (int i = 0; i < 2 && secenekler.Count > 0; i++)
            {
                GorevTuru t = secenekler[r.Next(secenekler.Count)];
                secenekler.Remove(t);
                switch (t)
                {
                    case GorevTuru.KayaKaz:
                        // Zegronit below level 10, Kuvarsit from 10, Plazmit from 18.
                        ushort m = seviye >= 18 ? (ushort)Maden.Plazmit
                            : (seviye >= 10 ? (ushort)Maden.Kuvarsit : (ushort)Maden.Zegronit);
                        liste.Add(Yeni(ay, t, m, 4 + r.Next(0, 3), seviye));
                        break;
                    case GorevTuru.KutuTopla:
                        liste.Add(Yeni(ay, t, 0, 3 + r.Next(0, 2), seviye));
                        break;
                    case GorevTuru.PilotDusur:
                        liste.Add(Yeni(ay, t, 0, 2, seviye));
                        break;
                }
            }
            return liste;
        }

        /// <param name="agirlik">Negatifse türün kendi tablo katsayısı kullanılır.</param>
        private static Gorev Yeni(GorevAyari ay, GorevTuru tur, ushort hedef, int adet, int seviye, double agirlik = -1)
        {
            // The default weight table is indexed by type id minus 1.
            if (agirlik < 0) agirlik = ay.Agirlik[(byte)tur - 1];
            Gorev g = new Gorev { Tur = (byte)tur, Hedef = hedef, Gereken = adet };
            // Credits grow linearly with level and experience with level to the power 1.35; e.g.
            // at level 10 and weight 1 experience is about 22.4 times DeneyimKatsayi, and both
            // casts drop fractions.
            g.OdulKredi = (long)(ay.KrediKatsayi * seviye * agirlik);
            g.OdulDeneyim = (long)(Math.Pow(seviye, 1.35) * ay.DeneyimKatsayi * agirlik);
            // Three ore amounts unlocked by level: level 10 gives {20, 5, 0}, level 20 gives {30,
            // 10, 5}.
            g.OdulMaden = new int[] { 10 + seviye,
                seviye >= 10 ? seviye / 2 : 0, seviye >= 18 ? seviye / 4 : 0 };
            return g;
        }

        /// <summary>
        /// E.g. a level 5 NPC is worth 20 points.
        /// </summary>
        public static long NpcPuani(NpcTuru t) => 10L + 2L * t.Seviye;
    }
}
