/*
 * Translates Turkish display text through a tab-separated table that the constructor parses once
 * into exact entries, placeholder patterns, fragments and one combined fragment regex. Cevir
 * normalises number punctuation and serves repeats from a cache. Multi-line text without an exact
 * entry is translated line by line. Satir then tries, in order: an exact hit, trimming of bullet
 * marks, the first matching pattern, splitting on " · ", a trailing parenthesis, and finally
 * replacing known fragments inside the text. Most of these steps call Satir again on the pieces,
 * and text that nothing matches comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Miteria.Oyun
{
    // Sekmeyle ayrılmış "Türkçe<TAB>çeviri" tablosundan metin çevirisi: tam eşleşmeler,
    // {n} yer tutuculu kalıplar ve metin içinde değiştirilen parçalar.
    public sealed class Cevirmen
    {
        /// <summary>
        /// Exact keys; the first row for a key wins and later duplicates are ignored.
        /// </summary>
        private readonly Dictionary<string, string> _tam;
        /// <summary>
        /// Sorted in the constructor so that patterns with more literal text are tried first.
        /// </summary>
        private readonly List<Kalip> _kaliplar;
        private readonly Dictionary<string, string> _parcalar;
        /// <summary>
        /// Alternation of all fragments, longest first; stays null when the table yields no
        /// fragments, and Satir then skips the replacement step.
        /// </summary>
        private readonly Regex _parcaRe;
        /// <summary>
        /// Keyed by the untranslated input; cleared entirely once it grows past 6000 entries.
        /// </summary>
        private readonly Dictionary<string, string> _onbellek;

        private static readonly string[] Ayirici = { " \u00b7 " };

        private struct Kalip
        {
            public Regex Re;
            public string Sablon;
            public string Ipucu;
        }

        public Cevirmen(string tablo)
        {
            _tam = new Dictionary<string, string>(StringComparer.Ordinal);
            _kaliplar = new List<Kalip>();
            _parcalar = new Dictionary<string, string>(StringComparer.Ordinal);
            _onbellek = new Dictionary<string, string>(StringComparer.Ordinal);
            // Collects fragment keys while parsing; at the end it is sorted and turned into
            // _parcaRe.
            List<string> parcalar = new List<string>();
            foreach (string sh in tablo.Split('\n'))
            {
                string sr = sh.TrimEnd('\r');
                if (sr.Length == 0 || sr[0] == '#') { continue; }
                int tb = sr.IndexOf('\t');
                // Lines without a tab, or with the tab first (an empty key), are skipped.
                if (tb <= 0) { continue; }
                // Number punctuation in keys is normalised because Cevir applies the same Sayilar
                // step to incoming text before any lookup.
                string tr = Sayilar(sr.Substring(0, tb).Replace("\\n", "\n"));
                string en = sr.Substring(tb + 1).Trim().Replace("\\n", "\n");
                // "+ " rows are fragments only; both the row and its Turkish uppercase form are
                // learned, so a row "+ kılıç" / "sword" also adds "KILIÇ" → "SWORD".
                if (tr.StartsWith("+ "))
                {
                    tr = Kirp(tr.Substring(2));
                    en = Kirp(en);
                    ParcaEkle(tr, en, parcalar);
                    ParcaEkle(Buyuk(tr), BuyukEn(en), parcalar);
                }
                else if (tr.Contains("{0}"))
                {
                    // A row counts as a pattern only if it contains "{0}"; rows using only {1} and
                    // up fall through to exact entries.
                    _kaliplar.Add(new Kalip { Re = KalipRegex(tr), Sablon = en, Ipucu = EnUzunSabit(tr) });
                }
                else
                {
                    if (!_tam.ContainsKey(tr)) { _tam[tr] = en; }
                    string bk = Buyuk(tr);
                    if (bk != tr && !_tam.ContainsKey(bk))
                    {
                        _tam[bk] = BuyukEn(en);
                    }
                }
            }
            // List.Sort is not stable, so patterns with equal literal length have no fixed order.
            _kaliplar.Sort((x, y) => SabitUzunluk(y.Re).CompareTo(SabitUzunluk(x.Re)));
            // Dictionaries are copied before iterating because ParcaEkle can add to _tam and
            // _parcalar, which would break enumeration of the live dictionary.
            foreach (KeyValuePair<string, string> kv in new List<KeyValuePair<string, string>>(_parcalar))
            {
                Bolumle(kv.Key, kv.Value, parcalar);
            }
            foreach (KeyValuePair<string, string> kv in new List<KeyValuePair<string, string>>(_tam))
            {
                Bolumle(kv.Key, kv.Value, parcalar);
            }
            // Exact entries of four or more characters on a single line also act as fragments, so
            // they are found inside longer text.
            foreach (KeyValuePair<string, string> kv in new List<KeyValuePair<string, string>>(_tam))
            {
                if (kv.Key.Length >= 4 && kv.Key.IndexOf('\n') < 0)
                {
                    ParcaEkle(kv.Key, kv.Value, parcalar);
                }
            }
            // Longest first, because regex alternation takes the first alternative that matches;
            // "altın sandık" must be tried before "altın".
            parcalar.Sort((a, b) => b.Length.CompareTo(a.Length));
            if (parcalar.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string p in parcalar)
                {
                    if (sb.Length > 0) { sb.Append('|'); }
                    sb.Append(Regex.Escape(p));
                }
                // A fragment matches only when it is not preceded by a letter or digit, not
                // followed by a letter, and not followed by a hyphen and digit, so parts of words
                // are left alone.
                _parcaRe = new Regex(@"(?<![\p{L}\p{N}])(?:" + sb + @")(?![\p{L}])(?!-\d)",
                    RegexOptions.Compiled);
            }
        }

        /// <summary>
        /// Trims spaces and middle dots at both ends, so "· kılıç ·" becomes "kılıç".
        /// </summary>
        private static string Kirp(string s) { return s.Trim().Trim('\u00b7').Trim(); }

        // Sayıyla başlayan parçalar tam eşleşme olarak eklenir.
        private void ParcaEkle(string tr, string en, List<string> liste)
        {
            // Empty keys and keys already registered are ignored, so the earliest source wins.
            if (tr.Length == 0 || _parcalar.ContainsKey(tr)) { return; }
            if (char.IsDigit(tr[0]))
            {
                if (!_tam.ContainsKey(tr))
                {
                    _tam[tr] = en;
                }
                return;
            }
            _parcalar[tr] = en;
            liste.Add(tr);
        }

        // "·" ile birleşik kayıtların parçalarını, iki tarafta parça sayısı eşitse ayrı ayrı öğren.
        private void Bolumle(string tr, string en, List<string> liste)
        {
            if (tr.IndexOf('\u00b7') < 0) { return; }
            string[] trParcalar = tr.Split('\u00b7');
            string[] enParcalar = en.Split('\u00b7');
            if (trParcalar.Length != enParcalar.Length) { return; }
            for (int k = 0; k < trParcalar.Length; k++)
            {
                string p = trParcalar[k].Trim();
                string e = enParcalar[k].Trim();
                // Parts under three characters, with an empty translation, or containing a
                // placeholder brace are not learned.
                if (p.Length >= 3 && e.Length > 0 && p.IndexOf('{') < 0)
                {
                    ParcaEkle(p, e, liste);
                }
            }
        }

        // Çeviri tarafı için büyük harf: 'ı' ve 'i' → 'I'.
        private static string BuyukEn(string s)
        {
            char[] ch = s.ToCharArray();
            for (int i = 0; i < ch.Length; i++)
            {
                ch[i] = ch[i] == '\u0131' || ch[i] == 'i' ? 'I' : char.ToUpperInvariant(ch[i]);
            }
            return new string(ch);
        }

        // Türkçe büyük harf: 'i' → 'İ', 'ı' → 'I'.
        public static string Buyuk(string s)
        {
            char[] ch = s.ToCharArray();
            for (int i = 0; i < ch.Length; i++)
            {
                // Other characters use invariant uppercasing, so the result does not depend on the
                // device culture.
                ch[i] = ch[i] == 'i' ? '\u0130' : ch[i] == '\u0131' ? 'I' : char.ToUpperInvariant(ch[i]);
            }
            return new string(ch);
        }

        /// <summary>
        /// Length of the pattern's regex text with each placeholder group removed, which
        /// approximates how much literal text it requires; escapes and the anchors count too.
        /// </summary>
        private static int SabitUzunluk(Regex re)
        {
            return Regex.Replace(re.ToString(), @"\(\?<p\d>.*?\)\+\?\)", "").Length;
        }

        /// <summary>
        /// Returns the longest literal run between {n} placeholders, keeping the first on ties;
        /// "{0} altın kazandın" gives " altın kazandın". Satir uses it as a cheap substring check
        /// before running the regex.
        /// </summary>
        private static string EnUzunSabit(string kalip)
        {
            string uzun = "";
            foreach (string s in Regex.Split(kalip, @"\{\d\}"))
            {
                if (s.Length > uzun.Length) { uzun = s; }
            }
            return uzun;
        }

        // Türkçe sayı noktalaması (1.000,5) tablo anahtarlarıyla eşleşmek için çevrilir (1,000.5).
        private static readonly Regex Sayi = new Regex(@"\d{1,3}(?:\.\d{3})+(?:,\d+)?|\d+,\d+", RegexOptions.Compiled);

        /// <summary>
        /// "3,5 saniye" becomes "3.5 saniye" and "1.000 altın" becomes "1,000 altın", while "1.5"
        /// stays as is because the dot is not followed by three digits.
        /// </summary>
        private static string Sayilar(string s)
        {
            if (s.IndexOf('.') < 0 && s.IndexOf(',') < 0) { return s; }
            return Sayi.Replace(s, m =>
            {
                char[] c = m.Value.ToCharArray();
                for (int i = 0; i < c.Length; i++)
                {
                    c[i] = c[i] == '.' ? ',' : c[i] == ',' ? '.' : c[i];
                }
                return new string(c);
            });
        }

        /// <summary>
        /// Builds an anchored regex in which each single-digit placeholder {d} becomes a lazy named
        /// group pd that cannot cross a " · " separator; Singleline lets groups span newlines. From
        /// the first "{" that is not such a placeholder, the rest of the key is matched literally.
        /// </summary>
        private static Regex KalipRegex(string kalip)
        {
            StringBuilder sb = new StringBuilder("^");
            int i = 0;
            while (i < kalip.Length)
            {
                int k = kalip.IndexOf('{', i);
                if (k < 0 || k + 2 >= kalip.Length || kalip[k + 2] != '}' || !char.IsDigit(kalip[k + 1]))
                {
                    sb.Append(Regex.Escape(kalip.Substring(i)));
                    break;
                }
                sb.Append(Regex.Escape(kalip.Substring(i, k - i)));
                sb.Append("(?<p").Append(kalip[k + 1]).Append(">(?:(?! \u00b7 ).)+?)");
                i = k + 3;
            }
            sb.Append('$');
            return new Regex(sb.ToString(), RegexOptions.Compiled | RegexOptions.Singleline);
        }

        public string Cevir(string tr)
        {
            if (string.IsNullOrEmpty(tr)) { return tr; }
            string hafiza;
            if (_onbellek.TryGetValue(tr, out hafiza)) { return hafiza; }
            string son;
            // A multi-line string that has its own exact entry is translated whole; otherwise each
            // line goes through Satir separately.
            if (tr.IndexOf('\n') >= 0 && !_tam.ContainsKey(Sayilar(tr)))
            {
                string[] parcalar = tr.Split('\n');
                for (int i = 0; i < parcalar.Length; i++)
                {
                    parcalar[i] = Satir(Sayilar(parcalar[i]));
                }
                son = string.Join("\n", parcalar);
            }
            else
            {
                son = Satir(Sayilar(tr));
            }
            if (_onbellek.Count > 6000) { _onbellek.Clear(); }
            _onbellek[tr] = son;
            return son;
        }

        private string Satir(string tr)
        {
            if (tr.Length == 0) { return tr; }
            string hizli;
            if (_tam.TryGetValue(tr, out hizli)) { return hizli; }
            int bas = 0, son = tr.Length;
            // Leading whitespace and bullet marks, and trailing whitespace or middle dots, are cut
            // off; the core is translated and the marks are put back unchanged, so "• Kılıç"
            // translates "Kılıç" and keeps "• ".
            while (bas < son && (char.IsWhiteSpace(tr[bas]) || tr[bas] == '\u2022' || tr[bas] == '\u2605'
                || tr[bas] == '\u2713' || tr[bas] == '\u00b7' || tr[bas] == '\u25cf' || tr[bas] == '\u25c6'))
            {
                bas++;
            }
            while (son > bas && (char.IsWhiteSpace(tr[son - 1]) || tr[son - 1] == '\u00b7'))
            {
                son--;
            }
            if (bas > 0 || son < tr.Length)
            {
                // Text made only of such marks is returned as it is.
                if (son <= bas) { return tr; }
                return tr.Substring(0, bas) + Satir(tr.Substring(bas, son - bas)) + tr.Substring(son);
            }
            // The first pattern whose hint occurs and whose regex matches decides the result;
            // captured values are translated themselves before being put into the template.
            foreach (Kalip k in _kaliplar)
            {
                if (k.Ipucu.Length > 0
                    && tr.IndexOf(k.Ipucu, StringComparison.Ordinal) < 0)
                {
                    continue;
                }
                Match m = k.Re.Match(tr);
                if (!m.Success) { continue; }
                string cikis = k.Sablon;
                // Groups p0 to p9 are checked; a template slot whose group did not capture stays
                // as written.
                for (int g = 0; g <= 9; g++)
                {
                    Group pg = m.Groups["p" + g];
                    if (pg.Success)
                    {
                        cikis = cikis.Replace("{" + g + "}", Satir(pg.Value));
                    }
                }
                return cikis;
            }
            // IndexOf > 0 means the separator is not at the very start; each item between " · "
            // separators is translated on its own.
            if (tr.IndexOf(" \u00b7 ", StringComparison.Ordinal) > 0)
            {
                string[] liste = tr.Split(Ayirici, StringSplitOptions.None);
                for (int i = 0; i < liste.Length; i++)
                {
                    liste[i] = Satir(liste[i]);
                }
                return string.Join(" \u00b7 ", liste);
            }
            // For text ending in " (...)", the inner part is translated first; only if that
            // changes it is the prefix translated separately, otherwise the whole text falls
            // through to fragment replacement.
            int pd = tr.LastIndexOf(" (", StringComparison.Ordinal);
            if (pd > 0 && tr[tr.Length - 1] == ')')
            {
                string icerik = tr.Substring(pd + 2, tr.Length - pd - 3);
                string ceviri = Satir(icerik);
                if (!ReferenceEquals(ceviri, icerik) && ceviri != icerik)
                {
                    return Satir(tr.Substring(0, pd)) + " (" + ceviri + ")";
                }
            }
            if (_parcaRe != null)
            {
                // The lookup cannot miss, because every alternative in _parcaRe is an escaped key
                // of _parcalar and matching is case-sensitive.
                tr = _parcaRe.Replace(tr, x => _parcalar[x.Value]);
            }
            return tr;
        }
    }
}
