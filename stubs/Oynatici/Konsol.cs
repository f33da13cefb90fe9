// Does the host's part in Unity's place: runs the game's frames, shows its visible UI as text and
// acts on it from typed commands (ekran, tikla, sagtikla, bastut, yaz, sec, tus, fare, bas, birak,
// tekerlek, bekle, cik). It also stands in for Unity's view of the scene: the screen's text lists
// what of the world a click can reach, at its screen point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace Miteria.Oynatici
{
    public sealed class Konsol
    {
        public const float KareSuresi = 1f / 30f;
        static readonly CultureInfo Tr = CultureInfo.GetCultureInfo("tr-TR");

        /// <summary>True once `cik` ran or the game called Application.Quit.</summary>
        public bool Bitti => _cikti || EngineHost.QuitRequested;
        bool _cikti;

        /// <summary>Runs the game's frames for this long at a steady rate, in real time, so the network keeps pace.</summary>
        public void Ilerlet(float saniye)
        {
            int n = Math.Max(1, (int)Math.Round(saniye / KareSuresi));
            for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
            {
                EngineHost.Frame(KareSuresi);
                Thread.Sleep((int)(KareSuresi * 1000));
            }
        }

        /// <summary>One command line; returns what the host prints for it.</summary>
        public string Calistir(string satir)
        {
            var p = Parcala(satir);
            if (p.Count == 0) return "";
            string komut = p[0].ToLowerInvariant(), a1 = p.Count > 1 ? p[1] : "", geri = p.Count > 2 ? string.Join(" ", p.Skip(2)) : "";
            switch (komut)
            {
                case "ekran": return Ekran();
                case "bekle":
                    if (!float.TryParse(a1, NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) return "bekle: saniye gerekir";
                    Ilerlet(s);
                    return "";
                case "cik":
                    Application.Quit();
                    EngineHost.Frame(KareSuresi);
                    _cikti = true;
                    return "";
                case "tikla":
                {
                    string metin = p.Count > 1 ? string.Join(" ", p.Skip(1)) : "";
                    var e = Bul(metin);
                    if (e == null) return "yok: \"" + metin + "\" ekranda tıklanabilir değil";
                    UIHost.Click(e);
                    return Sonra();
                }
                case "sagtikla":
                case "bastut":
                {
                    // bastut: the last word may be the seconds to hold (default 1).
                    float sure = 1f;
                    if (komut == "bastut" && p.Count > 2 && float.TryParse(p[p.Count - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float t)) { sure = t; p.RemoveAt(p.Count - 1); }
                    string metin = string.Join(" ", p.Skip(1));
                    var e = Bul(metin);
                    if (e == null) return "yok: \"" + metin + "\" ekranda tıklanabilir değil";
                    if (komut == "sagtikla") { UIHost.Click(e, 1); return Sonra(); }
                    UIHost.Press(e);
                    Ilerlet(sure);
                    UIHost.Release(e);
                    return Sonra();
                }
                case "fare":
                case "bas":
                {
                    if (!(p.Count == 3 && float.TryParse(a1, NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))) return komut + ": x y gerekir";
                    EngineHost.SetPointerPosition(new Vector2(x, y));
                    EngineHost.SetMouseButton(0, true);
                    if (komut == "bas") return Sonra();
                    Ilerlet(KareSuresi);
                    EngineHost.SetMouseButton(0, false);
                    return Sonra();
                }
                case "birak":
                    EngineHost.SetMouseButton(0, false);
                    return Sonra();
                case "tekerlek":
                {
                    if (!int.TryParse(a1, out int n) || n == 0) return "tekerlek: adım sayısı gerekir (+ yaklaşır, - uzaklaşır)";
                    // One step a frame, as a wheel turns.
                    for (int i = 0; i < Math.Abs(n); i++) { EngineHost.Scroll(new Vector2(0, Math.Sign(n))); Ilerlet(KareSuresi); }
                    return Sonra();
                }
                case "yaz":
                {
                    if (!(Alan(a1, x => x is TextField) is TextField f)) return "yok: \"" + a1 + "\" adlı metin alanı";
                    UIHost.Type(f, geri);
                    return Sonra();
                }
                case "sec":
                    return Sec(a1, geri);
                case "tus":
                {
                    if (!Enum.TryParse(a1, true, out Key k) || k == Key.None) return "yok: \"" + a1 + "\" diye bir tuş";
                    // As in the engine, the game's Update sees the key first, while the element that
                    // had focus when it was pressed still has it; then that element gets the UI event.
                    var hedef = UIHost.Focused ?? UIHost.Roots.FirstOrDefault();
                    EngineHost.PressKey(k);
                    Ilerlet(KareSuresi);
                    var kod = k == Key.Enter ? KeyCode.Return : k == Key.NumpadEnter ? KeyCode.KeypadEnter
                        : Enum.TryParse(a1, true, out KeyCode c) ? c : (KeyCode?)null;
                    if (kod.HasValue) UIHost.KeyDown(kod.Value, hedef);
                    return Sonra();
                }
                default:
                    return "komutlar: ekran | tikla <yazı> | sagtikla <yazı> | bastut <yazı> [sn] | yaz <alan> <yazı> | sec <alan> <seçim> | tus <Tuş>"
                        + " | fare <x> <y> | bas <x> <y> | birak | tekerlek <adım> | bekle <sn> | cik";
            }
        }

        string Sec(string ad, string secim)
        {
            var e = Alan(ad, x => x is DropdownField || x is Toggle || x is RadioButtonGroup || x is Slider);
            switch (e)
            {
                case DropdownField d:
                    var c = d.choices?.FirstOrDefault(x => Esit(x, secim)) ?? d.choices?.FirstOrDefault(x => Icerir(x, secim));
                    if (c == null) return "yok: \"" + secim + "\" seçeneği (" + string.Join(", ", d.choices ?? new List<string>()) + ")";
                    UIHost.Choose(d, c);
                    return Sonra();
                case Toggle t:
                    bool acik = !(secim.Length > 0 && "kapalı kapali hayır hayir 0 false off".Split(' ').Contains(secim.ToLower(Tr)));
                    t.value = acik;
                    return Sonra();
                case RadioButtonGroup r:
                    var secenekler = r.choices?.ToList() ?? new List<string>();
                    int i = secenekler.FindIndex(x => Esit(x, secim));
                    if (i < 0) i = Dugmeler(r).FindIndex(x => Esit(x, secim));
                    if (i < 0) return "yok: \"" + secim + "\" seçeneği (" + string.Join(", ", secenekler) + ")";
                    r.value = i;
                    return Sonra();
                case Slider sl:
                    if (!float.TryParse(secim.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return "sec: sayı gerekir";
                    sl.value = v;
                    return Sonra();
            }
            return "yok: \"" + ad + "\" adlı seçim alanı";
        }

        string Sonra()
        {
            Ilerlet(0.3f);
            return Ekran();
        }

        // ---- the screen as text ----

        sealed class Satir { public VisualElement Oge; public string Metin; public int Derinlik; }

        List<Satir> Satirlar()
        {
            var l = new List<Satir>();
            foreach (var kok in UIHost.Roots) Gez(kok, 0, l);
            return l;
        }

        static void Gez(VisualElement e, int d, List<Satir> l)
        {
            if (e.resolvedStyle.display == DisplayStyle.None || e.resolvedStyle.visibility == Visibility.Hidden) return;
            string m = Metin(e);
            if (m != null) l.Add(new Satir { Oge = e, Metin = m, Derinlik = d });
            // Controls are shown as one line; their inner parts are not listed.
            if (e is Button || e is TextField || e is Toggle || e is DropdownField || e is RadioButtonGroup || e is Slider) return;
            for (int i = 0; i < e.hierarchy.childCount; i++) Gez(e.hierarchy[i], d + 1, l);
        }

        static string Metin(VisualElement e)
        {
            string kapali = e.enabledInHierarchy ? "" : " (kapalı)";
            switch (e)
            {
                case Button b: return "[" + DugmeYazisi(b) + "]" + kapali;
                case TextField f:
                    string v = f.value ?? "";
                    if (f.isPasswordField) v = new string('*', v.Length);
                    return (string.IsNullOrEmpty(f.label) ? "" : f.label + ": ") + "[" + Tek(v) + "_]" + kapali;
                case Toggle t: return (t.value ? "[x] " : "[ ] ") + Tek(string.IsNullOrEmpty(t.text) ? t.label : t.text) + kapali;
                case DropdownField d: return (string.IsNullOrEmpty(d.label) ? "" : d.label + ": ") + "<" + Tek(d.Q<TextElement>(className: "unity-base-popup-field__text")?.text ?? d.value) + " ▾>" + kapali;
                case RadioButtonGroup r:
                    return r.label + ": " + string.Join(" ", Dugmeler(r).Select((x, i) => (i == r.value ? "(•) " : "( ) ") + x)) + kapali;
                case Slider s: return (string.IsNullOrEmpty(s.label) ? "" : s.label + ": ") + s.value.ToString("0.00", CultureInfo.InvariantCulture) + kapali;
                case TextElement t: return string.IsNullOrWhiteSpace(t.text) ? null : Tek(t.text);
            }
            return null;
        }

        /// <summary>The texts a radio group shows on its buttons (its choices as written on screen).</summary>
        static List<string> Dugmeler(RadioButtonGroup r)
        {
            var l = new List<string>();
            r.Query<RadioButton>().ForEach(b => l.Add(Tek(b.text)));
            return l;
        }

        /// <summary>A button's own text, or the texts of the labels inside it (icon buttons, tabs).</summary>
        static string DugmeYazisi(Button b)
        {
            if (!string.IsNullOrWhiteSpace(b.text)) return Tek(b.text);
            var l = new List<string>();
            void Topla(VisualElement e)
            {
                for (int i = 0; i < e.hierarchy.childCount; i++)
                {
                    var c = e.hierarchy[i];
                    if (c.resolvedStyle.display == DisplayStyle.None) continue;
                    if (c is TextElement t && !string.IsNullOrWhiteSpace(t.text)) l.Add(Tek(t.text));
                    Topla(c);
                }
            }
            Topla(b);
            return string.Join(" ", l);
        }

        static string Tek(string s) => (s ?? "").Replace("\r", "").Replace('\n', ' ').Trim();

        public string Ekran()
        {
            var sb = new StringBuilder();
            var l = Satirlar();
            int en = l.Count == 0 ? 0 : l.Min(x => x.Derinlik);
            foreach (var s in l) sb.Append(' ', 2 * Math.Min(12, s.Derinlik - en)).AppendLine(s.Metin);
            foreach (var d in Dunya()) sb.AppendLine(d);
            sb.Append("----");
            return sb.ToString();
        }

        /// <summary>
        /// Unity's view of the scene, as text: each object a click can reach (an enabled collider in
        /// front of the camera and on screen) by its name, at its screen point (pixels, origin
        /// bottom-left, as `fare x y` takes it).
        /// </summary>
        static IEnumerable<string> Dunya()
        {
            var kamera = Camera.main;
            if (kamera == null) yield break;
            foreach (var c in UnityEngine.Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
            {
                Vector3 n = kamera.WorldToScreenPoint(c.transform.position);
                if (!c.enabled || n.z <= 0 || n.x < 0 || n.y < 0 || n.x > Screen.width || n.y > Screen.height) continue;
                yield return "~ " + c.name + " @ " + (int)n.x + " " + (int)n.y;
            }
        }

        // ---- finding what a command names ----

        static string Yazi(VisualElement e) => e is Button b ? DugmeYazisi(b) : e is TextElement t && !(e is TextField) ? Tek(t.text) : e is Toggle g ? Tek(g.text ?? g.label) : null;
        static bool Esit(string a, string b) => string.Compare(Tek(a), Tek(b), Tr, CompareOptions.IgnoreCase) == 0;
        static bool Icerir(string a, string b) => b.Length > 0 && Tr.CompareInfo.IndexOf(Tek(a), Tek(b), CompareOptions.IgnoreCase) >= 0;

        VisualElement Bul(string metin)
        {
            var l = Satirlar().Where(s => s.Oge.enabledInHierarchy && Yazi(s.Oge) != null).Select(s => s.Oge).ToList();
            return Ustteki(l.Where(e => e is Button && Esit(Yazi(e), metin)))
                ?? Ustteki(l.Where(e => Esit(Yazi(e), metin)))
                ?? Ustteki(l.Where(e => e is Button && Icerir(Yazi(e), metin)))
                ?? Ustteki(l.Where(e => Icerir(Yazi(e), metin)));
        }

        /// <summary>
        /// Of several elements, the one drawn on top: a later one covers an earlier one when, below
        /// where their branches part, it lies inside a box that catches the pointer (a window's
        /// backdrop, a form laid over another); otherwise the first on screen.
        /// </summary>
        static VisualElement Ustteki(IEnumerable<VisualElement> adaylar)
        {
            VisualElement en = null;
            foreach (var e in adaylar)
            {
                if (en == null) { en = e; continue; }
                for (var a = e.hierarchy.parent; a != null && !a.Contains(en); a = a.hierarchy.parent)
                    if (a.pickingMode == PickingMode.Position) { en = e; break; }
            }
            return en;
        }

        /// <summary>
        /// A field by its order among such fields on screen (1, 2 …), by its own label, or by the
        /// text shown just before it.
        /// </summary>
        VisualElement Alan(string ad, Func<VisualElement, bool> tur)
        {
            var l = Satirlar();
            var alanlar = l.Where(s => tur(s.Oge) && s.Oge.enabledInHierarchy).ToList();
            if (int.TryParse(ad, out int n)) return n >= 1 && n <= alanlar.Count ? alanlar[n - 1].Oge : null;
            return Ustteki(alanlar.Where(s =>
            {
                string kendi = s.Oge is BaseField<string> bs ? bs.label : s.Oge is Toggle t ? t.text ?? t.label
                    : s.Oge is BaseField<int> bi ? bi.label : s.Oge is BaseField<float> bf ? bf.label : null;
                if (!string.IsNullOrEmpty(kendi) && (Esit(kendi, ad) || Icerir(kendi, ad))) return true;
                int i = l.IndexOf(s);
                var once = i > 0 ? l[i - 1] : null;
                return once != null && Yazi(once.Oge) != null && Icerir(Yazi(once.Oge), ad);
            }).Select(s => s.Oge));
        }

        static List<string> Parcala(string satir)
        {
            var l = new List<string>();
            var sb = new StringBuilder();
            bool tirnak = false;
            foreach (char c in satir ?? "")
            {
                if (c == '"') { tirnak = !tirnak; continue; }
                if (char.IsWhiteSpace(c) && !tirnak) { if (sb.Length > 0) { l.Add(sb.ToString()); sb.Clear(); } continue; }
                sb.Append(c);
            }
            if (sb.Length > 0) l.Add(sb.ToString());
            return l;
        }

        // ---- the browser ----

        /// <summary>
        /// Application.OpenURL: the address is printed (the host's browser). A sign-in request whose
        /// return address is on this machine is answered as the provider would after the person picks
        /// an account: the return address gets that state and a code naming the account given by
        /// MITERIA_GIRIS_HESABI (default "deneme.pilot").
        /// </summary>
        public static void AdresAcildi(string adres, Action<string> yaz)
        {
            yaz("[tarayıcı] " + adres);
            string donus = Parametre(adres, "redirect_uri"), durum = Parametre(adres, "state");
            if (donus == null || durum == null) return;
            if (!(donus.StartsWith("http://127.0.0.1") || donus.StartsWith("http://localhost"))) return;
            string hesap = Environment.GetEnvironmentVariable("MITERIA_GIRIS_HESABI") ?? "deneme.pilot";
            string cagri = donus + (donus.Contains('?') ? "&" : "?") + "state=" + Uri.EscapeDataString(durum) + "&code=" + Uri.EscapeDataString(hesap);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { using var h = new HttpClient(); h.GetAsync(cagri).Wait(10000); }
                catch (Exception e) { Console.Error.WriteLine("[giriş] " + e.Message); }
            });
        }

        static string Parametre(string adres, string ad)
        {
            int i = adres.IndexOf('?');
            if (i < 0) return null;
            foreach (var parca in adres.Substring(i + 1).Split('&'))
            {
                int e = parca.IndexOf('=');
                if (e > 0 && parca.Substring(0, e) == ad) return Uri.UnescapeDataString(parca.Substring(e + 1));
            }
            return null;
        }
    }
}
