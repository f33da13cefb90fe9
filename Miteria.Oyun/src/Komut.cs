using System;

namespace Miteria.Oyun
{
    /// <summary>
    /// Komut satırı okuyucusu; argümanlar bir kez alınıp saklanır.
    /// </summary>
    public static class Komut
    {
        private static string[] _arg;

        /// <summary>
        /// Arguments are read once on first use and cached for the rest of the run.
        /// </summary>
        private static string[] Arg => _arg ?? (_arg = Environment.GetCommandLineArgs());

        public static bool Var(string ad)
        {
            // Matching is exact and case-sensitive.
            return Array.IndexOf(Arg, ad) >= 0;
        }

        /// <summary>"-anahtar değer" biçimindeki değeri döndürür; yoksa `varsayilan`.</summary>
        public static string Deger(string ad, string varsayilan = null)
        {
            int i = Array.IndexOf(Arg, ad);
            // A flag given as the last argument has no value, so the default is returned.
            return (i >= 0 && i + 1 < Arg.Length) ? Arg[i + 1] : varsayilan;
        }
    }
}
