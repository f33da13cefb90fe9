/*
 * Keeps the player's key binding for each action. A binding is read from PlayerPrefs on first use,
 * falls back to the default in Liste, and is then held in an in-memory dictionary. Ata and Sifirla
 * write through to both the dictionary and PlayerPrefs, save, and then raise Degisti. Basildi and
 * BasilanTus poll the current keyboard each frame, and Ad turns a key into the uppercase label
 * that Ipucu appends to button text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace Miteria.Oyun
{
    /// <summary>
    /// Oyuncunun tuşlarını değiştirebildiği tek yer. Düzenleme ekranında da
    /// çalışan oyunda da bundan okunur — iki yerde ayrı ayrı sabit tutmak,
    /// ayarda değişen bir tuşun oyuna yansımaması demektir.
    /// </summary>
    public static class Tuslar
    {
        /// <summary>
        /// Raised only after Ata or Sifirla have saved, never on reads through Al.
        /// </summary>
        public static event Action Degisti;

        /// <summary>Eylem, Türkçe ad ve varsayılan tuş.</summary>
        public static readonly (Eylem, string, Key)[] Liste = {
            (Eylem.Saldiri,            "Saldırıyı aç / kapat",    Key.Space),
            (Eylem.EnYakinHedef,       "En yakın düşmanı seç",    Key.Tab),
            (Eylem.KapiAtla,           "Geçitten atla",           Key.J),
            (Eylem.Yetenek1,           "Kısayol 1",               Key.Digit1),
            (Eylem.Yetenek2,           "Kısayol 2",               Key.Digit2),
            (Eylem.Yetenek3,           "Kısayol 3",               Key.Digit3),
            (Eylem.Yetenek4,           "Kısayol 4",               Key.Digit4),
            (Eylem.Yetenek5,           "Kısayol 5",               Key.Digit5),
            (Eylem.MuhimmatDegistir,   "Lazer mühimmatını değiştir", Key.Q),
            (Eylem.RoketAt,            "Roket ateşle",            Key.W),
            (Eylem.MayinBirak,         "Mayın bırak",             Key.E),
            (Eylem.RoketDegistir,      "Roketi değiştir",         Key.R),
            (Eylem.Hangar,             "Hangar",                  Key.H),
            (Eylem.Gorevler,           "Günlük görevler",         Key.G),
            (Eylem.Klan,               "Klan",                    Key.K),
            (Eylem.Arkadaslar,         "Arkadaşlar",              Key.F),
            (Eylem.Harita,             "Galaksi haritası",        Key.M),
            (Eylem.Siralama,           "Sıralama",                Key.L),
            (Eylem.Magaza,             "Mağaza",                  Key.P),
        };

        /// <summary>
        /// Does a linear search over Liste. An action not listed there gets Key.None, which Basildi
        /// treats as never pressed.
        /// </summary>
        private static Key Varsayilan(Eylem e)
        {
            foreach (var (ee, _, k) in Liste) if (ee == e) return k;
            return Key.None;
        }

        public static Key Al(Eylem e)
        {
            if (_onbellek.TryGetValue(e, out var k)) return k;
            // The preference key uses the enum member name, for example zg.tus.Saldiri, so
            // renaming a member makes its saved binding fall back to the default.
            k = (Key)PlayerPrefs.GetInt("zg.tus." + e, (int)Varsayilan(e));
            _onbellek[e] = k;
            return k;
        }

        /// <summary>Atama. Aynı tuş iki eyleme birden düşerse takas edilir — boş kalan tuş oyuncuyu şaşırtıyordu.</summary>
        public static void Ata(Eylem e, Key k)
        {
            // The old key is read before any write so it can be handed to the conflicting action.
            // For example, with Saldiri on Space and EnYakinHedef on Tab, Ata(Saldiri, Tab) moves
            // EnYakinHedef to Space and then puts Saldiri on Tab.
            var eski = Al(e);
            // Stops at the first other action holding k, so at most one swap happens per call.
            foreach (var (ee, _, _) in Liste)
                if (ee != e && Al(ee) == k) { Yaz(ee, eski); break; }
            Yaz(e, k);
            PlayerPrefs.Save();
            Degisti?.Invoke();
        }

        /// <summary>
        /// Updates the cache and PlayerPrefs together so Al agrees with the stored value. The
        /// callers are the ones that call PlayerPrefs.Save.
        /// </summary>
        private static void Yaz(Eylem e, Key k)
        {
            _onbellek[e] = k;
            PlayerPrefs.SetInt("zg.tus." + e, (int)k);
        }

        public static void Sifirla()
        {
            foreach (var (e, _, k) in Liste) Yaz(e, k);
            PlayerPrefs.Save();
            Degisti?.Invoke();
        }

        /// <summary>Bu karede basıldı mı. Eylem atanmamışsa (None) hiç basılmamış sayılır.</summary>
        public static bool Basildi(Eylem e)
        {
            var kb = Keyboard.current;
            var k = Al(e);
            if (kb == null || k == Key.None) return false;
            // Indexing the keyboard with a key it cannot look up may throw, and that case counts
            // as not pressed.
            try { return kb[k].wasPressedThisFrame; } catch { return false; }
        }

        /// <summary>Tuşun okunaklı adı: "BOŞLUK", "TAB", "1".</summary>
        public static string Ad(Key k)
        {
            switch (k)
            {
                case Key.Space:      return "BOŞLUK";
                case Key.Tab:        return "TAB";
                case Key.LeftCtrl: case Key.RightCtrl:   return "CTRL";
                case Key.LeftShift: case Key.RightShift: return "SHIFT";
                case Key.LeftAlt: case Key.RightAlt:     return "ALT";
                case Key.None:       return "—";
            }
            var kb = Keyboard.current;
            try
            {
                // Uses the keyboard's own display name when there is one, uppercased with Turkish
                // casing so that i becomes İ.
                var ctrl = kb?[k];
                if (ctrl != null && !string.IsNullOrEmpty(ctrl.displayName))
                    return ctrl.displayName.ToUpper(new System.Globalization.CultureInfo("tr-TR"));
            }
            catch { }
            // When there is no keyboard or no display name, this uses the enum name with Digit
            // removed, so Digit3 gives 3.
            return k.ToString().Replace("Digit", "");
        }

        public static string Ad(Eylem e) => Ad(Al(e));

        /// <summary>Düğme etiketine eklenen "[X]". Dokunmatikte tuş yok; ipucu da yok.</summary>
        public static string Ipucu(Eylem e)
        {
            return DokunmatikPanel.Acik ? "" : "  [" + Ad(e) + "]";
        }

        /// <summary>Tuş atama kipindeyken tıklanan tuş, değiştirilmekte olan eyleme atanır.</summary>
        public static bool Yakalaniyor;

        /// <summary>Bu karede basılan herhangi bir tuş. Ayar ekranı için.</summary>
        public static Key BasilanTus()
        {
            var kb = Keyboard.current;
            if (kb == null) return Key.None;
            // If several keys go down in the same frame, only the first one in allKeys order is
            // returned.
            foreach (var k in kb.allKeys) if (k != null && k.wasPressedThisFrame) return k.keyCode;
            return Key.None;
        }

        /// <summary>
        /// Filled lazily by Al and kept in step by Yaz. Once an action is cached, later PlayerPrefs
        /// changes made outside this class are not seen by Al.
        /// </summary>
        private static readonly Dictionary<Eylem, Key> _onbellek = new Dictionary<Eylem, Key>();
    }
}
