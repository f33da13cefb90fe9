using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Miteria.Ortak;
using G = Miteria.Oyun.Arayuz;

namespace Miteria.Oyun
{
/// Harita değişiminde siyah bir perde: ekran kararır, yeni harita açılır, ardından perde çekilir.
public sealed class Gecis
{
public Gecis(VisualElement ust)
{
_perde = G.Kutu("tam");
_perde.style.backgroundColor = new Color(0f, 0.005f, 0.015f, 1f);
_perde.pickingMode = PickingMode.Ignore;
ust.Add(_perde);
// Each map change restarts the curtain; the starting value of -10 keeps it hidden before the first
// change.
OyunYoneticisi.O.HaritaDegisti += h => _zaman = Time.unscaledTime;
}
public void Guncelle()
{
float t = Time.unscaledTime - _zaman;
// 0-0.05 sn tam örtü, sonra 0.7 sn'de açılır.
float o = t < 0.05f ? 1f : Mathf.Clamp01(1f - (t - 0.05f) / 0.7f);
_perde.style.opacity = o;
// Fully hidden near zero so the curtain costs no drawing once it has cleared.
_perde.style.display = o > 0.01f ? DisplayStyle.Flex : DisplayStyle.None;
}
readonly VisualElement _perde;
float _zaman = -10f;
}
}
