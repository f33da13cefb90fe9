/*
 * Mirrors a UI layer for right-to-left languages. Guncelle is called repeatedly with the same
 * layer. When the wanted state changes, it toggles the class and languageDirection. While RTL is
 * on, it queries satir containers at most every 0.12 s and swaps the inline left/right margins of
 * each direct child not seen before. Because swapping twice restores the original, turning RTL off
 * swaps every attached child back and forgets them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    //  Sağdan sola dil: kök katmana .z-rtl sınıfı ve RTL dil yönü verilir; "satir" sınıflı kapların
    //  çocuklarında satır içi sol/sağ boşluklar yer değiştirir.
    public static class SagdanSola
    {
        public const string Sinif = "z-rtl";
        private static bool _etkin;
        private static float _sonTarama;
        private static System.Action<VisualElement> _satirIsle;
        private static readonly HashSet<VisualElement> _cevrilen = new HashSet<VisualElement>();
        private static readonly List<VisualElement> _olu = new List<VisualElement>();

        public static bool Etkin => _etkin;

        public static void Guncelle(VisualElement ekranKatmani)
        {
            // RTL follows the selected language unless Komut.Var reports the -rtlyok switch.
            bool simdi = Dil.Secili.SagdanSola && !Komut.Var("-rtlyok");
            if (simdi != _etkin)
            {
                _etkin = simdi;
                ekranKatmani.EnableInClassList(Sinif, simdi);
                ekranKatmani.languageDirection = simdi ? LanguageDirection.RTL : LanguageDirection.Inherit;
                //  Kapanınca çevrilen öğeleri geri çevir
                if (!simdi)
                {
                    foreach (VisualElement e in _cevrilen) if (e.panel != null) Cevir(e);
                    _cevrilen.Clear();
                }
                // Resetting the scan time forces a scan within this same call.
                _sonTarama = -10f;
            }
            if (!simdi || Time.unscaledTime - _sonTarama < 0.12f) return;
            _sonTarama = Time.unscaledTime;
            if (_satirIsle == null) _satirIsle = SatirIsle;
            //  Yalnız "satir" sınıflı kaplar taranır
            ekranKatmani.Query<VisualElement>(null, "satir").ForEach(_satirIsle);
            //  Küme büyüdükçe paneli kalmamış öğeler atılır
            if (_cevrilen.Count > 4000)
            {
                _olu.Clear();
                foreach (VisualElement e in _cevrilen) if (e.panel == null) _olu.Add(e);
                foreach (VisualElement e in _olu) _cevrilen.Remove(e);
            }
        }

        static void SatirIsle(VisualElement satir)
        {
            int n = satir.hierarchy.childCount;
            for (int i = 0; i < n; i++)
            {
                VisualElement e = satir.hierarchy[i];
                if (_cevrilen.Contains(e)) continue;
                _cevrilen.Add(e);
                Cevir(e);
            }
        }

        //  Satır içi sol/sağ boşluk değerlerini yer değiştirir; karşı tarafta değer yoksa temizlenir
        static void Cevir(VisualElement e)
        {
            StyleLength ml = e.style.marginLeft, mr = e.style.marginRight;
            // Keyword Undefined marks an inline value. A marginLeft of 8 px with no marginRight
            // becomes marginRight 8 px, and marginLeft is cleared.
            bool mlVar = ml.keyword == StyleKeyword.Undefined, mrVar = mr.keyword == StyleKeyword.Undefined;
            if (!mlVar && !mrVar) return;     //  ikisine de değer atanmamış
            e.style.marginLeft = mrVar ? mr : new StyleLength(StyleKeyword.Null);
            e.style.marginRight = mlVar ? ml : new StyleLength(StyleKeyword.Null);
        }
    }
}
