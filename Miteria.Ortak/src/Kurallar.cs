/*
 * Holds shared limits and input checks for names, passwords and email addresses, plus a casing
 * helper and two plain data holders for store items. The checks are pure functions of their
 * argument with no shared state, so they can be called in any order.
 */
using System;
using System.Text;

namespace Miteria.Ortak
{
    public static class Kurallar
    {
        public const int AdEnAz = 3;
        public const int AdEnCok = 16;
        public const int BaslangicHizi = 480;
        public const int GorusYaricapi = 3200;
        public const int GorusPayi = 300;
        public const int HareketIstegiSaniyede = 12;
        public const int ParolaEnAz = 6;
        public const int ParolaEnCok = 64;

        public static bool EpostaGecerli(string e)
        {
            if (string.IsNullOrEmpty(e) || e.Length < 6 || e.Length > 120 || e.IndexOf(' ') >= 0) return false;
            int at = e.IndexOf('@');
            if (at < 1 || at != e.LastIndexOf('@')) return false;
            int nokta = e.LastIndexOf('.');
            return nokta > at + 1 && nokta < e.Length - 2;
        }

        public static bool ParolaGecerli(string p)
        {
            return p != null && p.Length >= ParolaEnAz && p.Length <= ParolaEnCok;
        }

        public static bool AdGecerli(string ad)
        {
            // char.IsLetterOrDigit accepts any Unicode letter, so Turkish letters pass; underscore
            // is the only other character allowed.
            if (ad == null || ad.Length < AdEnAz || ad.Length > AdEnCok) return false;
            foreach (char c in ad)
                if (!char.IsLetterOrDigit(c) && c != '_') return false;
            return true;
        }
    }

    public static class Metin
    {
        /// <summary>
        /// Applies Turkish casing: 'i' becomes dotted 'İ' instead of the invariant 'I', and dotless
        /// 'ı' becomes 'I'. Every other character goes through invariant uppercasing, so the result
        /// does not depend on the current culture. Null or empty input is returned as-is.
        /// </summary>
        public static string Buyuk(this string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == 'i') sb.Append('İ');
                else if (c == 'ı') sb.Append('I');
                else sb.Append(char.ToUpperInvariant(c));
            }
            return sb.ToString();
        }
    }

    public sealed class KristalPaketi
    {
        public byte No;
        public int Kristal;
        public int Bonus;
        public int FiyatKurus;
        public string Etiket;
        /// <summary>
        /// Derived from the pack number, so No 3 gives "miteria_kristal_3".
        /// </summary>
        public string MagazaKimligi { get { return "miteria_kristal_" + No; } }
    }

    public sealed class MagazaUrunu
    {
        public ushort No;
        public MagazaTuru Tur;
        public string Ad;
        public string Aciklama;
        public int Kristal;
        public int SureSaat;
        public byte Alt;
        public long Miktar;
        public uint Renk;
        public uint Ton;

        /// <summary>
        /// MemberwiseClone makes a shallow copy in which each field is copied as-is, so assigning a
        /// field on the copy leaves the original unchanged.
        /// </summary>
        public MagazaUrunu Kopya()
        {
            return (MagazaUrunu)MemberwiseClone();
        }
    }
}
