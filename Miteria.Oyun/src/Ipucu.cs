/*
 * Shows one shared Label as a tooltip. Each frame, Guncelle chooses what it shows in priority
 * order: the Deneme text, then a timed message set through static Goster, then descriptions of
 * elements registered in Aciklamalar (mouse only), then the full text of elements in Kesikler.
 * Other code fills these static collections, and the instance reads them. Every show and hide goes
 * through the private Goster and Gizle, which place the box inside the root's margins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
/// Kesik yazının üstünde fare bekleyince ya da parmak basılı kalınca tamamını asılı bir
/// kutuda gösterir; açıklaması kayıtlı öğelerin üstüne fareyle gelince açıklamayı gösterir.
public sealed class Ipucu
{
/// <summary>
/// While this is non-null, its text is shown centred at 40% of the root's height, overriding every
/// other source.
/// </summary>
public static string Deneme;
static string _zorla;
static Vector2 _zorlaNokta;
static float _zorlaBitis = -1f;
UnityEngine.UIElements.VisualElement _aciklamaAday;
float _aciklamaZamani;
/// <summary>
/// The message stays at a fixed panel point until unscaled time passes sure seconds after this
/// call.
/// </summary>
public static void Goster(string metin, Vector2 panelNoktasi, float sure)
{ _zorla = metin; _zorlaNokta = panelNoktasi; _zorlaBitis = Time.unscaledTime + sure; }
public static readonly HashSet<TextElement> Kesikler = new();
public static readonly Dictionary<VisualElement, Func<string>> Aciklamalar = new();
public VisualElement Kutu => _kutu;

readonly VisualElement _kok;
readonly Label _kutu;
TextElement _aday, _gosterilen;
bool _denemeAcik;
/// <summary>
/// _birakma is the time after which a shown tooltip may hide once the pointer leaves: 1.6 s after a
/// touch, 0.15 s after a mouse.
/// </summary>
float _adayZamani, _birakma = -1f;
Vector2 _basisNoktasi;

public Ipucu(VisualElement kok)
{
_kok = kok;
_kutu = new Label { pickingMode = PickingMode.Ignore, name = "z-ipucu" };
_kutu.AddToClassList("z-ipucu");
_kutu.AddToClassList("ceviri-yok");
_kutu.style.display = DisplayStyle.None;
kok.Add(_kutu);
}

public void Guncelle(IPanel panel)
{
if (panel == null) return;
if (Deneme != null) { _denemeAcik = true; Goster(Deneme, new Vector2(_kok.layout.width * 0.5f, _kok.layout.height * 0.4f)); return; }
if (_denemeAcik) { _denemeAcik = false; Gizle(); }
if (_zorlaBitis > 0f)
{
if (Time.unscaledTime < _zorlaBitis) { Goster(_zorla, _zorlaNokta); return; }
_zorlaBitis = -1f;
Gizle();
}
Pointer p = Pointer.current;
if (p == null) { Gizle(); return; }
// Touch counts only while pressed, and the mouse counts only when no touch is pressed; with
// neither, a shown tooltip lingers until _birakma.
bool dokunma = Touchscreen.current != null && Touchscreen.current.primaryTouch.press.isPressed;
bool fare = Mouse.current != null && !dokunma;
if (!dokunma && !fare)
{
if (_gosterilen != null && Time.unscaledTime > _birakma) Gizle();
_aday = null;
return;
}
Vector2 sp = p.position.ReadValue();
// Input System screen positions have y growing upward, so y is flipped before conversion to panel
// coordinates.
Vector2 pos = RuntimePanelUtils.ScreenToPanel(panel, new Vector2(sp.x, Screen.height - sp.y));
if (fare && Aciklamalar.Count > 0)
{
VisualElement bulunan = null;
// Dictionary order decides between overlapping elements: the first one that is displayed, contains
// the pointer and passes Gorunur wins.
foreach (KeyValuePair<VisualElement, Func<string>> kv in Aciklamalar)
{
VisualElement e = kv.Key;
if (e.panel == null || e.resolvedStyle.display == DisplayStyle.None) continue;
if (!e.worldBound.Contains(pos)) continue;
if (!Gorunur(e)) continue;
bulunan = e; break;
}
if (bulunan != null)
{
if (bulunan != _aciklamaAday) { _aciklamaAday = bulunan; _aciklamaZamani = Time.unscaledTime; }
// The description appears after the pointer has stayed over the same element for 0.35 s.
if (Time.unscaledTime - _aciklamaZamani >= 0.35f)
{
Goster(Aciklamalar[bulunan](), new Vector2(bulunan.worldBound.center.x, bulunan.worldBound.yMin));
_gosterilen = null; _birakma = Time.unscaledTime + 0.15f;
return;
}
}
else if (_aciklamaAday != null) { _aciklamaAday = null; Gizle(); }
}
TextElement hedef = null;
if (Kesikler.Count > 0)
foreach (TextElement e in Kesikler)
{
// Nearly transparent elements (opacity under 0.05) are skipped.
if (e.panel == null || e.resolvedStyle.display == DisplayStyle.None || e.resolvedStyle.opacity < 0.05f) continue;
Rect r = e.worldBound;
if (r.width <= 0f || !r.Contains(pos) || !Gorunur(e)) continue;
hedef = e; break;
}
if (hedef == null) { _aday = null; if (_gosterilen != null && Time.unscaledTime > _birakma) Gizle(); return; }
if (!ReferenceEquals(hedef, _aday))
{
_aday = hedef;
_adayZamani = Time.unscaledTime;
_basisNoktasi = pos;
}
// During touch, moving more than 18 px (compared squared, 324) restarts the delay, so dragging
// does not open a tooltip.
if (dokunma && (pos - _basisNoktasi).sqrMagnitude > 18f * 18f) { _adayZamani = Time.unscaledTime; _basisNoktasi = pos; }
float gecikme = dokunma ? 0.45f : 0.35f;
if (Time.unscaledTime - _adayZamani < gecikme) return;
_gosterilen = hedef;
_birakma = Time.unscaledTime + (dokunma ? 1.6f : 0.15f);
Goster(hedef.text, pos);
}

/// <summary>
/// An element counts as visible only if no ancestor is hidden and every enclosing ScrollView's
/// viewport contains the element's centre.
/// </summary>
static bool Gorunur(VisualElement e)
{
Vector2 m = e.worldBound.center;
for (VisualElement p = e.hierarchy.parent; p != null; p = p.hierarchy.parent)
{
if (p.resolvedStyle.display == DisplayStyle.None || p.resolvedStyle.visibility == Visibility.Hidden) return false;
if (p is ScrollView sw && !sw.contentViewport.worldBound.Contains(m)) return false;
}
return true;
}

void Goster(string metin, Vector2 panelNoktasi)
{
if (string.IsNullOrEmpty(metin)) { Gizle(); return; }
if (_kutu.text != metin) _kutu.text = metin;
if (_kutu.style.display != DisplayStyle.Flex)
{
_kutu.style.display = DisplayStyle.Flex;
_kutu.BringToFront();
}
// Layout size comes from the last layout pass, so the 60×24 minimum stands in before the box has
// been measured.
float gx = Mathf.Max(60f, _kutu.layout.width), gy = Mathf.Max(24f, _kutu.layout.height);
float sw = _kok.layout.width, sh = _kok.layout.height;
Vector2 hedef = _kok.WorldToLocal(panelNoktasi);
// Centred on the point and kept 8 px plus the safe-area inset from each side; for example, with
// sw=400, gx=100 and point x=30, the left edge is -20 and clamps to 8+Sol.
float x = Mathf.Clamp(hedef.x - gx * 0.5f, 8f + GuvenliAlan.Sol, Mathf.Max(8f, sw - gx - 8f - GuvenliAlan.Sag));
float y = hedef.y - gy - 22f;
// Placed 22 px above the point; if that crosses the top margin, it flips to 30 px below, capped at
// sh-gy-8.
if (y < 8f + GuvenliAlan.Ust) y = Mathf.Min(sh - gy - 8f, hedef.y + 30f);
_kutu.style.left = x;
_kutu.style.top = y;
}

void Gizle()
{
_gosterilen = null;
if (_kutu.style.display != DisplayStyle.None) _kutu.style.display = DisplayStyle.None;
}
}
}
