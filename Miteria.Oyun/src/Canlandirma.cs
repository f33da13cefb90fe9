/*
 * Animates UI windows and elements, driven by a per-frame call to Guncelle with the screen layer.
 * Windows are children of that layer that carry the class; callers open or close them only by
 * setting style.display, and Guncelle compares that with the last state it saw to start a
 * fade-and-slide. While a window is closing, Guncelle forces its display back to Flex until the
 * fade ends. A separate list of timed transitions handles tab slide-ins and one-shot pulses. When
 * reduced motion is on, window animations stop and their styles are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
/// Menüler ve pencereler yumuşak açılır/kapanır; sekme ve başarı geçişi akıcıdır.
/// Kapanırken yeniden açılan pencere kaldığı yerden geri döner.
/// Hareketi azaltma (ayar veya -hareketyok) her şeyi anında yapar.
public static class Canlandirma
{
public const string PencereSinifi = "z-canli";
public const float AcilisSure = 0.17f;
public const float KapanisSure = 0.13f;
public const float SekmeSure = 0.15f;

/// <summary>
/// Read once per frame in Guncelle; Sekme and Nabiz also check it, so no new transitions start
/// while it is true.
/// </summary>
public static bool Azalt => Ayarlar.HareketAzalt || Komut.Var("-hareketyok");

/// <summary>
/// Mantik is the last display state requested (Flex means open); Kip is 0 idle, 1 opening, 2
/// closing; T is progress 0..1 through the current phase.
/// </summary>
sealed class Pencere { public bool Mantik; public byte Kip; public float T; }
static readonly Dictionary<VisualElement, Pencere> _pencereler = new();
/// <summary>
/// Ease-out cubic, 1-(1-t)^3: t=0.5 gives 1-0.125 = 0.875, so most of the motion happens early.
/// </summary>
static float Yumusat(float t)
{
t = Mathf.Clamp01(t);
float k = 1f - t;
return 1f - k * k * k;
}


/// Ekran katmanındaki bir kökü açılış/kapanış canlandırmasına bağlar.
public static void PencereYap(VisualElement kok) => kok.AddToClassList(PencereSinifi);

static readonly List<Gecis> _gecisler = new();
/// <summary>
/// Tur 0 is a tab slide and 1 is a pulse; Bas is the unscaled start time; Guc is the pulse's extra
/// scale.
/// </summary>
struct Gecis { public VisualElement E; public float Bas, Sure; public byte Tur; public float Guc; }


static readonly Dictionary<VisualElement, int> _sekmeler = new(); // içerik -> sekme
/// Sekme içeriğinin yerini aldığı an: solgunluk ve yana kayma sıfıra gider.
public static void Sekme(VisualElement icerik, int sekme)
{
// A repeat call with the same tab does nothing; the first call for a content only records its tab,
// so the initial display is not animated.
if (_sekmeler.TryGetValue(icerik, out int onceki) && onceki == sekme) return;
bool ilk = !_sekmeler.ContainsKey(icerik);
_sekmeler[icerik] = sekme;
if (ilk || Azalt) return;
Baslat(icerik, 0, SekmeSure, 1);
}

/// Kazanılan başarı veya görev: öğe bir kez şişip söner.
public static void Nabiz(VisualElement e, float guc = 0.16f, float sure = 0.3f)
{
if (e == null || Azalt) return;
Baslat(e, 1, sure, guc);
}


/// Her kare çağrılır.
public static void Guncelle(VisualElement ekranKatmani)
{
// Clamped so a long frame hitch advances an opening by at most 0.05/0.17, about 29%, instead of
// jumping to the end.
float dt = Mathf.Min(Time.unscaledDeltaTime, 0.05f);
bool azalt = Azalt;
int n = ekranKatmani.hierarchy.childCount;
for (int i = 0; i < n; i++)
{
VisualElement e = ekranKatmani.hierarchy[i];
if (!e.ClassListContains(PencereSinifi)) continue;
if (!_pencereler.TryGetValue(e, out Pencere d)) _pencereler[e] = d = new Pencere();
bool mantik = e.style.display == DisplayStyle.Flex;
if (azalt)
{
if (d.Kip != 0) { Sifirla(e); d.Kip = 0; }
d.Mantik = mantik;
continue;
}
// Reopened while closing: T becomes 1-T, so a close at T=0.3 resumes opening at T=0.7.
if (d.Kip == 2 && mantik)
{
d.Kip = 1; d.T = Mathf.Clamp01(1f - d.T); d.Mantik = true;
}
else if (d.Kip == 2)
{
d.T += dt / KapanisSure;
if (d.T >= 1f) { d.Kip = 0; d.Mantik = false; Sifirla(e); continue; }
// The caller has already set None, so Flex is reapplied each frame until T reaches 1.
e.style.display = DisplayStyle.Flex;
Uygula(e, 1f - Yumusat(d.T));
continue;
}
if (mantik && !d.Mantik) { d.Kip = 1; d.T = 0f; }
else if (!mantik && d.Mantik)
{
d.Kip = 2; d.T = 0f; d.Mantik = false; // kapanış süresince görünür kalır
e.style.display = DisplayStyle.Flex; Uygula(e, 1f);
continue;
}
d.Mantik = mantik;
if (d.Kip == 1)
{
d.T += dt / AcilisSure;
if (d.T >= 1f) { d.Kip = 0; Sifirla(e); }
else Uygula(e, Yumusat(d.T));
}
}
// Walks backwards so RemoveAt(i) does not skip the next entry.
for (int i = _gecisler.Count - 1; i >= 0; i--)
{
Gecis g = _gecisler[i];
float gt = (Time.unscaledTime - g.Bas) / g.Sure;
if (g.E.panel == null || gt >= 1f)
{
g.E.style.translate = StyleKeyword.Null; g.E.style.scale = StyleKeyword.Null;
if (g.Tur == 0) g.E.style.opacity = StyleKeyword.Null;
_gecisler.RemoveAt(i);
continue;
}
if (g.Tur == 0)
{
float u = Yumusat(gt);
// Opacity rises from 0.15 to 1 while the content slides in from 22 px to the right.
g.E.style.opacity = SekmeSure + (1f - SekmeSure) * u;
g.E.style.translate = new Translate((1f - u) * 22f, 0);
}
else
{
float s = 1f + g.Guc * Mathf.Sin(Mathf.Clamp01(gt) * Mathf.PI);
g.E.style.scale = new Scale(new Vector3(s, s, 1f));
}
}
}
static void Baslat(VisualElement e, byte tur, float sure, float guc)
{
// Starting the same kind again on an element replaces the old entry, so at most one of each kind
// runs per element.
for (int i = _gecisler.Count - 1; i >= 0; i--)
if (ReferenceEquals(_gecisler[i].E, e) && _gecisler[i].Tur == tur) _gecisler.RemoveAt(i);
_gecisler.Add(new Gecis { E = e, Bas = Time.unscaledTime, Sure = sure, Tur = tur, Guc = guc });
}

static void Sifirla(VisualElement c)
{
c.style.opacity = StyleKeyword.Null;
int n = c.hierarchy.childCount;
for (int i = 0; i < n; i++)
{
VisualElement e = c.hierarchy[i];
e.style.translate = StyleKeyword.Null;
e.style.scale = StyleKeyword.Null;
}
}

/// <summary>
/// At e=0 the children sit 18 px lower at scale 0.972 and the window has opacity 0; at e=1 the
/// offset is 0, the scale is 1 and opacity is full.
/// </summary>
static void Uygula(VisualElement c, float e)
{
c.style.opacity = e;
int n = c.hierarchy.childCount;
float kay = (1f - e) * 18f;
float olcek = 0.972f + 0.028f * e;
for (int i = 0; i < n; i++)
{
VisualElement k = c.hierarchy[i];
k.style.translate = new Translate(0, kay);
k.style.scale = new Scale(new Vector3(olcek, olcek, 1f));
}
}
}
}
