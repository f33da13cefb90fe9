/*
 * Keeps the current interface language and turns Turkish source text into it. Baslat picks a code
 * from the system language, the saved preference or the -dil option and passes it to Ayarla.
 * Ayarla loads and caches one Cevirmen per code from Resources and raises Degisti when the code
 * changes. Cevir then goes through the active table; Turkish has no table, so its text is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    // Oyun içi dil seçimi: seçili dilin çeviri tablosu Resources/Dil altından yüklenir,
    // Türkçe metinler ekranda gösterilmeden önce çevrilir.
    public static class Dil
    {
        public const string CeviriYok = "ceviri-yok";

        public sealed class Bilgi
        {
            public readonly string Kod;
            public readonly string Ad;
            public readonly bool Karmasik;
            public readonly bool SagdanSola;

            public Bilgi(string kod, string ad, bool karmasik = false, bool sagdanSola = false)
            {
                Kod = kod;
                Ad = ad;
                Karmasik = karmasik;
                SagdanSola = sagdanSola;
            }
        }

        /// <summary>
        /// Codes listed here are the only ones Ayarla accepts; Karmasik marks languages that
        /// MetinUreticisiUygula gives the advanced text generator.
        /// </summary>
        public static readonly Bilgi[] Diller = {
            new Bilgi("tr", "Türkçe"),
            new Bilgi("en", "English"),
            new Bilgi("es", "Español"),
            new Bilgi("pt", "Português (Brasil)"),
            new Bilgi("fr", "Français"),
            new Bilgi("de", "Deutsch"),
            new Bilgi("it", "Italiano"),
            new Bilgi("pl", "Polski"),
            new Bilgi("ru", "Русский", true),
            new Bilgi("ar", "العربية", true, true),
            new Bilgi("hi", "हिन्दी", true),
            new Bilgi("id", "Bahasa Indonesia"),
            new Bilgi("vi", "Tiếng Việt", true),
            new Bilgi("ja", "日本語", true),
            new Bilgi("ko", "한국어", true),
            new Bilgi("zh", "简体中文", true),
        };

        public static string Kod { get; private set; } = "tr";
        public static bool Turkce { get { return Kod == "tr"; } }
        public static Bilgi Secili { get { return BilgiAl(Kod); } }
        public static event Action Degisti;

        /// <summary>
        /// Linear search; an unknown code yields the first entry, Turkish, which is why Ayarla
        /// compares the returned code to detect unknown input.
        /// </summary>
        public static Bilgi BilgiAl(string kod)
        {
            foreach (Bilgi b in Diller)
            {
                if (b.Kod == kod) { return b; }
            }
            return Diller[0];
        }

        private static readonly Dictionary<string, Cevirmen> _tablolar = new Dictionary<string, Cevirmen>();
        private static Cevirmen _etkin;

        /// <summary>
        /// Belarusian and Ukrainian map to Russian, all Chinese variants to simplified Chinese, and
        /// any other language, English included, to "en".
        /// </summary>
        public static string SistemDili()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Turkish: return "tr";
                case SystemLanguage.Spanish: return "es";
                case SystemLanguage.Portuguese: return "pt";
                case SystemLanguage.French: return "fr";
                case SystemLanguage.German: return "de";
                case SystemLanguage.Italian: return "it";
                case SystemLanguage.Polish: return "pl";
                case SystemLanguage.Russian:
                case SystemLanguage.Belarusian:
                case SystemLanguage.Ukrainian: return "ru";
                case SystemLanguage.Arabic: return "ar";
                case SystemLanguage.Hindi: return "hi";
                case SystemLanguage.Indonesian: return "id";
                case SystemLanguage.Vietnamese: return "vi";
                case SystemLanguage.Japanese: return "ja";
                case SystemLanguage.Korean: return "ko";
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional: return "zh";
                default: return "en";
            }
        }

        /// <summary>
        /// Priority from low to high: system language, the saved "zg.dil" preference, then the -dil
        /// command option, with "tr" passed to Komut.Deger as its fallback. Nothing is saved here,
        /// so a detected or command-line language does not overwrite the preference.
        /// </summary>
        public static void Baslat()
        {
            string kod = PlayerPrefs.GetString("zg.dil", "");
            if (kod == "") { kod = SistemDili(); }
            if (Komut.Var("-dil")) { kod = Komut.Deger("-dil", "tr"); }
            Ayarla(kod, false);
        }

        public static void Ayarla(string kod, bool kaydet = true)
        {
            // Empty or unlisted codes fall back to English, not Turkish.
            if (string.IsNullOrEmpty(kod) || BilgiAl(kod).Kod != kod) { kod = "en"; }
            Cevirmen t = null;
            // Tables are loaded once per code and kept; a missing asset gives an empty table that
            // is cached too, so the warning appears only once per code.
            if (kod != "tr" && !_tablolar.TryGetValue(kod, out t))
            {
                TextAsset asset = Resources.Load<TextAsset>("Dil/" + kod);
                t = new Cevirmen(asset != null ? asset.text : "");
                if (asset == null)
                {
                    Debug.LogWarning("[Miteria] Dil/" + kod + " tablosu yok");
                }
                _tablolar[kod] = t;
            }
            // Compared before Kod is overwritten; Degisti fires only on a real change, though the
            // preference is saved either way.
            bool degisti = Kod != kod;
            Kod = kod;
            _etkin = t;
            if (kaydet)
            {
                PlayerPrefs.SetString("zg.dil", kod);
                PlayerPrefs.Save();
            }
            if (degisti && Degisti != null) { Degisti(); }
        }

        public static string Cevir(string tr)
        {
            return _etkin != null ? _etkin.Cevir(tr) : tr;
        }

        // Karmaşık yazılı dillerde gelişmiş metin üreticisi kullanılır.
        public static void MetinUreticisiUygula(VisualElement kok)
        {
            if (kok == null) { return; }
            kok.style.unityTextGenerator = Secili.Karmasik ? TextGeneratorType.Advanced : TextGeneratorType.Standard;
        }

        public static DropdownField SecimKutusu()
        {
            List<string> adlar = new List<string>();
            foreach (Bilgi b in Diller)
            {
                adlar.Add(b.Ad);
            }
            // Array.IndexOf finds the entry by reference, which works because Secili returns the
            // instance stored in Diller.
            DropdownField alan = new DropdownField(adlar, Array.IndexOf(Diller, Secili));
            alan.AddToClassList(CeviriYok);
            alan.RegisterValueChangedCallback(e =>
            {
                // The chosen display name maps back to its code through its index, since adlar is
                // built in the same order as Diller.
                int i = adlar.IndexOf(e.newValue);
                if (i >= 0) { Ayarla(Diller[i].Kod); }
            });
            // SetValueWithoutNotify keeps the field in step with language changes made elsewhere
            // without calling Ayarla again; the handler stays subscribed to the static event.
            Degisti += () => alan.SetValueWithoutNotify(Secili.Ad);
            return alan;
        }
    }
}
