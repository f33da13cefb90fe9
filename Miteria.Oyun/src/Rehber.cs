/*
 * Shows a five-step onboarding panel while playing, using PC or touch texts according to
 * DokunmatikPanel.Acik each time Adimlar is read. Guncelle runs each frame with the game manager:
 * it decides visibility, places the panel under the top HUD, checks the current step's completion
 * condition and advances. _sira is -1 before start, 0..4 during a step and equal to the step count
 * once finished. Finishing stores "zg.rehber_bitti"=1 in PlayerPrefs, and Sifirla clears it.
 * AltKenar publishes the panel's bottom edge.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Miteria.Ortak;
using G = Miteria.Oyun.Arayuz;

namespace Miteria.Oyun
{
public sealed class Rehber
{
/// <summary>
/// Both arrays hold five steps with the same titles in the same order, so a change of input mode
/// keeps _sira pointing at the same step.
/// </summary>
static string[][] Adimlar => DokunmatikPanel.Acik ? AdimlarDokunmatik : AdimlarPc;
public static void Sifirla() { PlayerPrefs.SetInt("zg.rehber_bitti", 0); PlayerPrefs.Save(); }
static readonly string[][] AdimlarPc = {
new[] { "UÇUŞ", "Uzayda bir noktaya sol tıkla: gemin oraya uçar. Basılı tutup fareyi çevir: gemi durmadan o yöne uçar." },
new[] { "İLK AV", "Kıyıda dolaşan pembe ışıklı Kıvılcım'lardan birine tıkla, sonra yeniden tıkla ya da Boşluk'a bas: lazerlerin ateşlenir." },
new[] { "YETENEKLER", "1-5 tuşları yeteneklerin: İtki, Kalkan Dalgası, Onarım, Füze Salvosu, EMP. Birini dene. Q lazer mühimmatını değiştirir, W roket atar, E mayın bırakır.\nMühimmat düğmesini basılı tut ya da sağ tıkla: bütün çeşitler açılır.\nÖncü Üyelikte lazerler 2 kat sık ateşler; OTO açıkken düşmana dokunman yeter." },
new[] { "HANGAR", "H tuşu hangarı açar: donanım tak, mühimmat seç, atölyede yükselt. Yeni gemi, donanım ve mühimmat mağazada (P). Hangarı bir kez aç ve bak." },
new[] { "GÖREVLER", "G tuşu günlük görevlerini ve başarımlarını gösterir; bitirince ödülünü al. F ile arkadaş ekle. İyi uçuşlar, pilot!" },
};
static readonly string[][] AdimlarDokunmatik = {
new[] { "UÇUŞ", "Uzayda bir noktaya dokun: gemin oraya uçar. Parmağını basılı tutup çevir: gemi durmadan o yöne uçar. İki parmakla yakınlaş." },
new[] { "İLK AV", "Kıyıda dolaşan pembe ışıklı Kıvılcım'lardan birine dokun, sonra yeniden dokun ya da alttaki nişangâh düğmesine bas: lazerlerin ateşlenir." },
new[] { "YETENEKLER", "Alttaki 1-5 düğmeleri yeteneklerin: İtki, Kalkan Dalgası, Onarım, Füze Salvosu, EMP. Birini dene. Üstlerindeki şerit mühimmatın: lazer mühimmatı, roket ve mayın.\nMühimmat düğmesini basılı tut ya da sağ tıkla: bütün çeşitler açılır.\nÖncü Üyelikte lazerler 2 kat sık ateşler; OTO açıkken düşmana dokunman yeter." },
new[] { "HANGAR", "Sağdaki HANGAR düğmesi: donanım tak, mühimmat seç, atölyede yükselt. Yeni gemi, donanım ve mühimmat MAĞAZA düğmesinde. Hangarı bir kez aç ve bak." },
new[] { "GÖREVLER", "GÖREVLER düğmesi seferini, günlük görevlerini ve başarımlarını gösterir; bitirince ödülünü al. İyi uçuşlar, pilot!" },
};
readonly VisualElement _kok;
readonly Label _baslik, _metin, _adim;
/// <summary>
/// Set to the step count after finishing or closing, which hides the panel.
/// </summary>
int _sira = -1;
float _adimZamani;
public static float AltKenar { get; private set; }
public Rehber(VisualElement ust)
{
_kok = G.Kutu("panel", "panel-ust-cizgi");
_kok.pickingMode = PickingMode.Position;
_kok.style.position = Position.Absolute;
_kok.style.top = 112;
_kok.style.left = new StyleLength(new Length(50f, LengthUnit.Percent));
_kok.style.width = 620;
// Centred by left 50% plus a negative margin of half the 620 px width.
_kok.style.marginLeft = -310;
_kok.style.borderTopColor = new Color(1f, 0.8f, 0.35f);
var satir = G.Kutu("satir");
_baslik = G.Yazi("", "yazi-deger", "yazi-altin");
satir.Add(_baslik);
satir.Add(G.Kutu("bosluk"));
_adim = G.Yazi("", "yazi-mini");
satir.Add(_adim);
var x = new Button(Bitir) { text = "REHBERİ KAPAT" };
x.AddToClassList("dugme-ikincil");
x.style.height = 26;
x.style.fontSize = 13;
x.style.marginLeft = 10;
satir.Add(x);
_kok.Add(satir);
_metin = G.Yazi("", "yazi-orta");
_metin.style.whiteSpace = WhiteSpace.Normal;
_metin.style.marginTop = 4;
_kok.Add(_metin);
ust.Add(_kok);
}
/// <summary>
/// Used by the close button and after the last step; the flag keeps aktif false on later frames
/// until Sifirla clears it.
/// </summary>
void Bitir() { _sira = Adimlar.Length; PlayerPrefs.SetInt("zg.rehber_bitti", 1); PlayerPrefs.Save(); }
void Ilerle()
{
_sira++;
_adimZamani = Time.unscaledTime;
Ses.O.Cal("bildirim", 0.4f);
if (_sira >= Adimlar.Length) Bitir();
}
public void Guncelle(OyunYoneticisi o)
{
// Ne zaman: oyuna girişten sonra, rehber henüz bitmemişken.
bool aktif = o.Ekran == Ekran.Oyunda
 && PlayerPrefs.GetInt("zg.rehber_bitti", 0) == 0
 && !Komut.Var("-otomatik");
// The tutorial starts at step 0 on the first frame it becomes eligible, and again when Sifirla
// (Settings) clears the saved flag after it was closed or finished.
if (aktif && (_sira < 0 || _sira >= Adimlar.Length)) { _sira = 0; _adimZamani = Time.unscaledTime; }
// An open window hides the panel without resetting the step timer, unlike the banner case below.
aktif &= _sira >= 0 && _sira < Adimlar.Length && !o.PencereAcik;
// Duyuru afişi ya da grup daveti görünürken rehber gizlenir ve adımın süresi yeniden başlar.
bool band = aktif && (OyunHud.AfisGorunur || GrupPaneli.DavetGorunur);
if (band) _adimZamani = Time.unscaledTime;
aktif &= !band;
_kok.style.display = aktif ? DisplayStyle.Flex : DisplayStyle.None;
// Üst menünün alt kenarının altına yerleşir.
float hedef = Mathf.Max(112f, OyunHud.HedefAlt + 8f);
// Writes top only when it differs by more than 0.5 px, which avoids a style write every frame.
if (Mathf.Abs(_kok.resolvedStyle.top - hedef) > 0.5f) _kok.style.top = hedef;
// Zero while the panel is hidden or not yet laid out.
AltKenar = aktif && _kok.layout.height > 0f ? _kok.layout.yMax : 0f;
if (_sira < 0 || _sira >= Adimlar.Length) return;
bool yapildi = false;
switch (_sira)
{
case 0: yapildi = o.Benim != null && o.Benim.Hareketli; break; // uçuş gerçekleşti
case 1: yapildi = o.Saldiriyor; break; // saldırı gerçekleşti
// The step is done when any of skills 1..5 has a ready time later than the current server time.
case 2: for (int k = 1; k <= 5; k++) yapildi |= o.YetenekHazirMs[k] > o.SunucuMs; break; // bekleme geri sayımında
case 3: yapildi = o.HangarAcik; break; // hangar açıldı
case 4: yapildi = o.GorevAcik || Time.unscaledTime - _adimZamani > 25f; break; // görev paneli ya da süre doldu
}
// A step must have been shown for over 1.2 s before it can advance, so a ship already moving does
// not skip step 0 instantly; step 4 also completes on its own after 25 s.
if (yapildi && Time.unscaledTime - _adimZamani > 1.2f) { Ilerle(); return; }
// Texts are rewritten only when the step's title changes; for example, index 2 shows "3 / 5".
if (_baslik.text != Adimlar[_sira][0])
{
_baslik.text = Adimlar[_sira][0];
_metin.text = Adimlar[_sira][1];
_adim.text = (_sira + 1) + " / " + Adimlar.Length;
}
// Fades in over a third of a second from the step's start; a banner resets _adimZamani, so the
// panel fades in again afterwards.
_kok.style.opacity = Mathf.Clamp01((Time.unscaledTime - _adimZamani) * 3f);
}
}
}
