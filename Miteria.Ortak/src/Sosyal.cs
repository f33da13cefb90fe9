/*
 * Holds size limits and input checks for groups, clans, friends, messages, block lists and
 * reports, plus display names for report reasons, clan roles and chat channels. Each method is a
 * standalone check or switch with no shared state.
 */
namespace Miteria.Ortak
{
    /// <summary>
    /// Sosyal katman (parti/arkadaş) sınır ve doğrulama sabitleri — sunucu da istemci de bunu kullanır.
    /// </summary>
    public static class Sosyal
    {
        public const int GrupEnCok = 6;
        public const int KlanEnCok = 50;
        public const int ArkadasEnCok = 100;
        public const long KlanBedeli = 250000;
        public const int MesajEnUzun = 200;
        public const int EngelEnCok = 200;        // engel listesi tavanı
        public const int SikayetAciklamaEnUzun = 300;

        public static bool SikayetNedeniGecerli(SikayetNedeni n)
        {
            // Relies on the values from Kufur to Diger being contiguous; any number in that range
            // passes, even one without a named member.
            return n >= SikayetNedeni.Kufur && n <= SikayetNedeni.Diger;
        }

        public static string SikayetNedenAdi(SikayetNedeni n)
        {
            // Diger and any unlisted value share the default text.
            switch (n)
            {
                case SikayetNedeni.Kufur:     return "Küfür / hakaret";
                case SikayetNedeni.Spam:      return "Spam";
                case SikayetNedeni.Hile:      return "Hile / bot";
                case SikayetNedeni.UygunsuzAd: return "Uygunsuz ad";
                default:                      return "Diğer";
            }
        }

        /// <summary>Klan etiketi: 2–4 harf/rakam.</summary>
        public static bool KlanEtiketiGecerli(string e)
        {
            // Unlike KlanAdiGecerli, the tag is not trimmed, so a space at either end fails.
            // char.IsLetterOrDigit also accepts non-ASCII letters such as Turkish ones.
            if (e == null || e.Length < 2 || e.Length > 4) return false;
            foreach (var c in e)
                if (!char.IsLetterOrDigit(c)) return false;
            return true;
        }

        /// <summary>Klan adı: 3–24 karakter, harf/rakam/boşluk/“-”/“_”.</summary>
        public static bool KlanAdiGecerli(string a)
        {
            if (a == null) return false;
            // Only the local copy is trimmed; the caller's string keeps its spaces. A name of ab
            // with spaces around it trims to length 2 and fails.
            a = a.Trim();
            if (a.Length < 3 || a.Length > 24) return false;
            foreach (var c in a)
                if (!char.IsLetterOrDigit(c) && c != ' ' && c != '-' && c != '_') return false;
            return true;
        }

        public static string RolAdi(KlanRolu r)
        {
            switch (r)
            {
                case KlanRolu.Lider: return "Lider";
                case KlanRolu.Subay: return "Subay";
                // Any role other than Lider and Subay shows as Üye.
                default:             return "Üye";
            }
        }

        /// <summary>Sohbet kanalı için kullanıcıya gösterilecek ad.</summary>
        public static string KanalAdi(Kanal k)
        {
            switch (k)
            {
                case Kanal.Genel:  return "Genel";
                case Kanal.Taraf:  return "Taraf";
                case Kanal.Harita: return "Sektör";
                case Kanal.Grup:   return "Grup";
                case Kanal.Klan:   return "Klan";
                case Kanal.Ozel:   return "Özel";
                // Any value not listed above shows as Sistem.
                default:           return "Sistem";
            }
        }
    }
}
