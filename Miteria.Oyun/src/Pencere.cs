using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>
    /// Modal/pencere fabrikası — "kabartma panel + altın başlık + Kapat"
    /// kabuğu; modallar aynı kabuktan kurulur.
    /// </summary>
    public static class Pencere
    {
        /// <summary>Paneldeki ilk "satir" sınıflı çocuğun hemen sonrasındaki index;
        /// böyle bir çocuk yoksa çocuk sayısı.</summary>
        public static int BaslikSonrasi(VisualElement panel)
        {
            // For a panel built by Kur this returns 1, the index after the title row. Rows with
            // the "satir" class inserted later do not change it.
            for (int i = 0; i < panel.childCount; i++)
                if (panel[i].ClassListContains("satir")) return i + 1;
            return panel.childCount;
        }

        /// <summary>
        /// Tam ekranı örten karartmalı, başlık bantlı modal. İçeriği doldurmak için
        /// dönen "icerik" elementine ekleme yap.
        /// </summary>
        public static VisualElement Kur(VisualElement ust, string baslik, float genislik, Action kapat, out VisualElement icerik)
        {
            var kok = Arayuz.Kutu("tam");
            kok.style.backgroundColor = new Color(0, 0.01f, 0.03f, 0.86f);
            kok.style.alignItems = Align.Center;
            // Position picking on the full-screen dim layer catches clicks, so they don't reach
            // the UI underneath while the modal is open.
            kok.style.justifyContent = Justify.Center; kok.pickingMode = PickingMode.Position;
            Canlandirma.PencereYap(kok);
            ust.Add(kok);

            var panel = Arayuz.Kutu("panel", "panel-ust-cizgi");
            panel.pickingMode = PickingMode.Position;
            panel.style.width = genislik;
            panel.style.backgroundColor = new Color(0.02f, 0.045f, 0.085f, 1.0f);
            Motif.KoseSusle(panel, Gorsel.Saydam(Motif.Altin, 0.8f), 20);

            var baslikSatir = Arayuz.Kutu("satir");
            baslikSatir.style.marginBottom = 2;
            var t = Arayuz.Yazi(baslik, "yazi-buyuk");
            t.style.fontSize = 36; t.style.letterSpacing = 5;
            Arayuz.Baslik(t);
            baslikSatir.Add(t);
            baslikSatir.Add(Arayuz.Kutu("bosluk"));
            // kapat only runs the caller's callback; the caller decides how the window hides.
            var kapatDugme = new Button(kapat) { text = "KAPAT  [Esc]" };
            kapatDugme.AddToClassList("dugme-ikincil");
            kapatDugme.style.width = 160;
            baslikSatir.Add(kapatDugme);
            panel.Add(baslikSatir);
            panel.Add(Motif.Ayrac(Gorsel.Saydam(Motif.Altin, 0.75f), 12f));

            // alt içerik
            icerik = Arayuz.Kutu();
            panel.Add(icerik);

            kok.Add(panel);
            return kok;
        }
    }
}
