/*
 * Builds a three-tab quest window for campaign steps, daily quests and achievements, and redraws
 * it from the hangar state each time Guncelle runs. The constructor creates the frame, the tab row
 * and a footer label, and can preselect a tab from the "-pencere" command value. Guncelle hides
 * the window unless quests are open during play, shows a loading state until a hangar exists, then
 * hands off to the selected tab. Each tab builds a signature string from the data it shows and
 * rebuilds its content only when that string differs from _imza, so clearing _imza forces a
 * redraw. Reward buttons send hangar operations back through the game manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// Görev penceresi: SEFER, GÜNLÜK GÖREVLER ve BAŞARIMLAR sekmeleri.
    /// </summary>
    public sealed class GorevPenceresi
    {
        /// <summary>
        /// _icerik is the body that every tab clears and refills; the tab row and footer live in
        /// its parent, so they survive those clears.
        /// </summary>
        readonly VisualElement _kok, _icerik;
        /// <summary>
        /// Footer line below the body, rewritten by whichever tab is drawing: a countdown,
        /// achievement totals or campaign totals.
        /// </summary>
        readonly Label _kalan;
        /// <summary>
        /// Signature of the content last drawn; null forces a rebuild, and "bekle" marks the
        /// loading placeholder.
        /// </summary>
        string _imza;
        readonly Button[] _sekmeler = new Button[3];
        /// <summary>
        /// -1 means no tab chosen yet; Guncelle picks a default the first time a hangar is
        /// available.
        /// </summary>
        int _sekme = -1;

        public GorevPenceresi(VisualElement ust)
        {
            // The close callback only clears GorevAcik; the window is actually hidden by the next
            // Guncelle call.
            _kok = Pencere.Kur(ust, "GÖREVLER", 980, () => { OyunYoneticisi.O.GorevAcik = false; }, out _icerik);
            var sekme = Arayuz.Kutu("satir");
            sekme.style.marginBottom = 10;
            string[] ad = { "SEFER", "GÜNLÜK GÖREVLER", "BAŞARIMLAR" };
            for (int i = 0; i < 3; i++)
            {
                // Copies the loop variable so each click handler keeps its own index instead of
                // the shared loop counter.
                int n = i;
                // Clearing _imza makes the next Guncelle rebuild the chosen tab even when its data
                // has not changed.
                Button dugme = new Button(() => { _sekme = n; _imza = null; }) { text = ad[i] };
                dugme.AddToClassList("dugme-ikincil");
                dugme.style.flexGrow = 1; dugme.style.height = 42; dugme.style.fontSize = 18;
                sekme.Add(dugme);
                _sekmeler[i] = dugme;
            }
            // The tab row goes into the body's parent just after the title, so clearing _icerik
            // never removes it.
            _icerik.parent.Insert(Pencere.BaslikSonrasi(_icerik.parent), sekme);
            // Only these three values preselect a tab; any other value leaves _sekme at -1 for the
            // default choice.
            string sekmeIstegi = Komut.Deger("-pencere");
            if (sekmeIstegi == "basarim") _sekme = 2;
            else if (sekmeIstegi == "sefer") _sekme = 0;
            else if (sekmeIstegi == "gorev") _sekme = 1;
            _kalan = Arayuz.Yazi("", "yazi-kucuk");
            _kalan.style.marginTop = 10;
            _icerik.parent.Add(_kalan);
        }

        /// <summary>
        /// No range check: a negative value lets Guncelle pick the default tab, and any value other
        /// than 0 or 2 shows daily quests.
        /// </summary>
        public void SekmeSec(int n)
        {
            _sekme = n;
            _imza = null;
        }

        public void Guncelle(OyunYoneticisi o)
        {
            // The window is visible only when quests are open and the screen is in play.
            bool acik = o.GorevAcik && o.Ekran == Ekran.Oyunda;
            _kok.style.display = acik ? DisplayStyle.Flex : DisplayStyle.None;
            if (!acik) return;
            if (o.Hangar == null)
            {
                // The "bekle" check keeps the loading placeholder from being rebuilt on every call
                // while the hangar is still null.
                if (_imza != "bekle") { _imza = "bekle"; _icerik.Clear(); _icerik.Add(Durumlar.Yukleniyor("Görevler yükleniyor…")); }
                return;
            }
            Hangar h = o.Hangar;
            // The default tab is the campaign while steps remain, otherwise daily quests; with 10
            // steps and SeferAdim 10 it opens on daily quests.
            if (_sekme < 0) _sekme = h.SeferAdim < Sefer.Adimlar.Length ? 0 : 1;
            Canlandirma.Sekme(_icerik, _sekme);
            // Tab highlight colours are reapplied on every visible call, whether or not the
            // content is rebuilt.
            for (int i = 0; i < 3; i++)
            {
                bool secili = _sekme == i;
                _sekmeler[i].style.backgroundColor = secili ? new Color(0.12f, 0.42f, 0.72f, 0.95f) : new Color(1, 1, 1, 0.05f);
                _sekmeler[i].style.color = secili ? Color.white : new Color(0.65f, 0.75f, 0.85f);
            }
            if (_sekme == 2) { BasarimlariGoster(h); return; }
            if (_sekme == 0) { SeferiGoster(o, h); return; }
            // The countdown is refreshed on every call, apart from the signature check, and
            // assigned only when the text changes; 5 h 3 m 9 s left prints "05:03:09".
            TimeSpan kalan = Gorevler.YenilenmeyeKalan(DateTime.UtcNow);
            string altMetin = $"Yeni görevlere kalan: {(int)kalan.TotalHours:00}:{kalan.Minutes:00}:{kalan.Seconds:00} (TR saatiyle 00:00'da yenilenir)";
            if (_kalan.text != altMetin) _kalan.text = altMetin;
            // The signature covers each quest's progress, requirement and claimed flag; two quests
            // give for example "g|3/5False|5/5True".
            string imza = "g|" + string.Join("|", h.Gorevler.ConvertAll(g => g.Ilerleme + "/" + g.Gereken + g.Alindi));
            if (imza == _imza) return;
            _imza = imza;
            _icerik.Clear();
            // With no quests a placeholder is shown whose button switches to the campaign tab; the
            // loop below then adds nothing.
            if (h.Gorevler.Count == 0)
            {
                _icerik.Add(Durumlar.Bos(SimgeTuru.Hedefleme, Gorsel.Camgobegi, "BUGÜNÜN GÖREVLERİ HAZIRLANIYOR", "Günlük görevler TR saatiyle 00:00'da yenilenir. O zamana kadar seferine devam et.", "SEFERE GİT", () => { _sekme = 0; _imza = null; }));
            }
            for (int i = 0; i < h.Gorevler.Count; i++)
            {
                Gorev g = h.Gorevler[i];
                VisualElement kart = Arayuz.Kutu("panel");
                kart.style.marginBottom = 10;
                // A finished but unclaimed quest gets a brighter card.
                kart.style.backgroundColor = new Color(1, 1, 1, g.Bitti && !g.Alindi ? 0.07f : 0.03f);
                VisualElement ust = Arayuz.Kutu("satir");
                Label metin = Arayuz.Yazi(Gorevler.Metin(g), "yazi-orta");
                metin.style.color = g.Alindi ? new Color(0.55f, 0.65f, 0.7f) : Color.white;
                ust.Add(metin);
                ust.Add(Arayuz.Kutu("bosluk"));
                ust.Add(Arayuz.Yazi(g.Ilerleme + " / " + g.Gereken, "yazi-deger"));
                kart.Add(ust);
                Arayuz.Cubuk cubuk = new Arayuz.Cubuk("dolgu-deneyim");
                cubuk.Dis.style.marginTop = 6;
                // Max(1, …) keeps a zero requirement from dividing by zero.
                cubuk.Ayarla((float)g.Ilerleme / Mathf.Max(1, g.Gereken));
                kart.Add(cubuk.Dis);
                VisualElement alt = Arayuz.Kutu("satir");
                alt.style.marginTop = 6;
                string odulM = "Ödül: " + Arayuz.Sayi(g.OdulKredi) + " kredi · " + Arayuz.Sayi(g.OdulDeneyim) + " deneyim";
                // Mine rewards are read from indices 0 to 2, cast to Maden; only positive amounts
                // are listed.
                for (int m = 0; m < 3; m++)
                    if (g.OdulMaden[m] > 0) odulM += " · " + g.OdulMaden[m] + " " + Atolye.MadenAdi((Maden)m);
                odulM += " · " + Gorevler.GorevPuani + " sezon puanı";
                Label odul = Arayuz.Yazi(odulM, "yazi-mini", "yazi-altin");
                odul.style.flexShrink = 1f;
                odul.style.whiteSpace = WhiteSpace.Normal;
                alt.Add(odul);
                alt.Add(Arayuz.Kutu("bosluk"));
                int sira = i;
                // The quest's list index is sent as the operation's first argument.
                Button dugme = new Button(() => o.HangarIslemi(HangarIslemTuru.GorevOdulu, sira, 0, 0)) { text = g.Alindi ? "ALINDI" : "ÖDÜLÜ AL" };
                dugme.AddToClassList("dugme-ikincil");
                dugme.style.width = 170; dugme.style.height = 38;
                if (g.Bitti && !g.Alindi) { dugme.style.backgroundColor = new Color(0.75f, 0.5f, 0.1f, 0.95f); dugme.style.color = Color.white; }
                // The button is enabled only for a finished quest whose reward has not been
                // claimed.
                dugme.SetEnabled(g.Bitti && !g.Alindi);
                alt.Add(dugme);
                kart.Add(alt);
                _icerik.Add(kart);
            }
        }

        /// <summary>Her başarım zincirinin açılan son basamağını ya da sıradaki basamağını ilerlemesiyle gösterir.</summary>
        void BasarimlariGoster(Hangar h)
        {
            // A null counter array or unlocked list is read as all zeros and as empty.
            long[] say = h.Sayaclar ?? new long[Basarimlar.SayacAdedi];
            List<ushort> acik = h.AcilanBasarimlar ?? new List<ushort>();
            // The signature uses every counter value and the number of unlocked achievements.
            string imza = "b|" + string.Join(",", say) + "|" + acik.Count;
            if (imza == _imza) return;
            _imza = imza;
            int toplam = Basarimlar.Hepsi.Length, kazanc = 0;
            // Adds up the crystal reward of every unlocked achievement for the footer.
            foreach (var b in Basarimlar.Hepsi) if (acik.Contains(b.No)) kazanc += b.Kristal;
            _kalan.text = "Açılan: " + acik.Count + " / " + toplam + " · başarımlardan kazanılan " + Arayuz.Sayi(kazanc) + " Kristal. Ödül, eşik geçildiği an kendiliğinden verilir.";
            _icerik.Clear();
            var kayan = new ScrollView();
            kayan.style.height = 540;
            for (int i = 0; i < Basarimlar.Hepsi.Length; i++)
            {
                var b = Basarimlar.Hepsi[i];
                // Achievements form chains by No / 100, and son marks the last entry of a chain
                // when chain members sit next to each other; for 101, 102, 103, 201, entry 103 is
                // last because 201 / 100 differs.
                bool son = i + 1 >= Basarimlar.Hepsi.Length || Basarimlar.Hepsi[i + 1].No / 100 != b.No / 100;
                bool tamam = acik.Contains(b.No);
                // Unlocked tiers are skipped unless they end their chain, so a finished chain
                // shows only its final tier.
                if (tamam && !son) continue;
                // A locked tier is skipped when the tier before it in the same chain is also
                // locked; with only 101 unlocked, 102 is shown and 103 is skipped.
                if (!tamam && i > 0 && Basarimlar.Hepsi[i - 1].No / 100 == b.No / 100 && !acik.Contains(Basarimlar.Hepsi[i - 1].No)) continue;
                // A counter index past the end of the array reads as 0.
                long o = say.Length > (int)b.Sayac ? say[(int)b.Sayac] : 0L;
                int basamak = 0, basamakAcik = 0;
                // Scans the whole list to count this chain's tiers and how many are unlocked, for
                // the "x/y basamak" label.
                foreach (var x in Basarimlar.Hepsi) if (x.No / 100 == b.No / 100) { basamak++; if (acik.Contains(x.No)) basamakAcik++; }
                var kutu = Arayuz.Kutu("panel");
                kutu.style.marginBottom = 8; kutu.style.paddingTop = 8; kutu.style.paddingBottom = 8;
                kutu.style.backgroundColor = new Color(1, 1, 1, tamam ? 0.06f : 0.03f);
                var ust = Arayuz.Kutu("satir");
                Label ad = Arayuz.Yazi((tamam ? "✓ " : "") + b.Ad, "yazi-orta");
                ad.style.color = tamam ? new Color(1, 0.85f, 0.4f) : Color.white;
                ust.Add(ad);
                Label sira = Arayuz.Yazi(basamakAcik + "/" + basamak + " basamak", "yazi-mini");
                sira.style.color = new Color(0.55f, 0.65f, 0.75f); sira.style.marginLeft = 12;
                ust.Add(sira);
                ust.Add(Arayuz.Kutu("bosluk"));
                // The shown count is clamped to the target, so overshooting counters still read
                // like "50 / 50".
                ust.Add(Arayuz.Yazi(tamam ? "TAMAM" : Arayuz.Sayi(Math.Min(o, b.Hedef)) + " / " + Arayuz.Sayi(b.Hedef), "yazi-deger"));
                kutu.Add(ust);
                var cubuk = new Arayuz.Cubuk("dolgu-deneyim");
                cubuk.Dis.style.marginTop = 5;
                // An unlocked tier always shows a full bar.
                cubuk.Ayarla(tamam ? 1f : (float)o / Math.Max(1L, b.Hedef));
                kutu.Add(cubuk.Dis);
                Label odul = Arayuz.Yazi(b.Aciklama + "  ·  Ödül: " + b.Kristal + " Kristal" + (b.Kredi > 0 ? " + " + Arayuz.Sayi(b.Kredi) + " kredi" : ""), "yazi-mini", "yazi-altin");
                odul.style.marginTop = 4;
                kutu.Add(odul);
                kayan.Add(kutu);
            }
            _icerik.Add(kayan);
        }

        /// <summary>Sefer sekmesi: sıradaki adımın hikâyesi, hedefi, ilerlemesi ve ödülü; altında bütün adımların şeridi.</summary>
        void SeferiGoster(OyunYoneticisi o, Hangar h)
        {
            // The player's side is part of the signature because the goal text below depends on
            // it.
            string imza = "s|" + h.SeferAdim + "|" + h.SeferIlerleme + "|" + o.BenimTaraf;
            if (imza == _imza) return;
            _imza = imza;
            int adetAdim = Sefer.Adimlar.Length;
            // Min keeps the completed count from going past the total once every step is done.
            _kalan.text = "Sefer: " + Mathf.Min(h.SeferAdim, adetAdim) + " / " + adetAdim + " adım tamam · her adım kredi, deneyim ve çoğu zaman Kristal verir.";
            _icerik.Clear();
            SeferAdimi a = Sefer.Adim(h.SeferAdim);
            // A null step is treated as the end of the campaign and shows only the completion
            // text.
            if (a == null)
            {
                Label bitis = Arayuz.Yazi("SEFER TAMAMLANDI", "yazi-buyuk");
                bitis.style.color = new Color(1f, 0.85f, 0.4f); Arayuz.Baslik(bitis);
                _icerik.Add(bitis);
                Label anlat = Arayuz.Yazi("Bütün adımları bitirdin. Artık günlük görevler, yarıklar, Karanlık Akını ve sezon sıralaması seni bekliyor.", "yazi-orta");
                anlat.style.whiteSpace = WhiteSpace.Normal;
                _icerik.Add(anlat);
                return;
            }
            // The reward becomes claimable once progress reaches the step's requirement.
            bool hazir = h.SeferIlerleme >= a.Gereken;
            VisualElement kart = Arayuz.Kutu("panel");
            kart.style.backgroundColor = new Color(1, 0.8f, 0.4f, hazir ? 0.09f : 0.04f);
            kart.style.borderTopColor = new Color(1, 0.75f, 0.35f);
            VisualElement ust2 = Arayuz.Kutu("satir");
            Label sira = Arayuz.Yazi("ADIM " + (h.SeferAdim + 1) + " / " + adetAdim, "yazi-mini");
            sira.style.color = new Color(1, 0.78f, 0.45f);
            ust2.Add(sira);
            kart.Add(ust2);
            Label baslik = Arayuz.Yazi(a.Baslik, "yazi-buyuk");
            Arayuz.Baslik(baslik);
            kart.Add(baslik);
            Label hikaye = Arayuz.Yazi(a.Hikaye, "yazi-orta");
            hikaye.style.whiteSpace = WhiteSpace.Normal;
            hikaye.style.color = new Color(0.78f, 0.85f, 0.93f);
            hikaye.style.marginTop = 6; hikaye.style.marginBottom = 12;
            kart.Add(hikaye);
            VisualElement gorev = Arayuz.Kutu("satir");
            gorev.Add(Arayuz.Yazi("HEDEF · " + Sefer.Hedef(a, o.BenimTaraf), "yazi-orta"));
            gorev.Add(Arayuz.Kutu("bosluk"));
            gorev.Add(Arayuz.Yazi(Mathf.Min(h.SeferIlerleme, a.Gereken) + " / " + a.Gereken, "yazi-deger"));
            kart.Add(gorev);
            Arayuz.Cubuk cubuk = new Arayuz.Cubuk("dolgu-deneyim");
            cubuk.Dis.style.marginTop = 6;
            cubuk.Ayarla((float)h.SeferIlerleme / Mathf.Max(1, a.Gereken));
            kart.Add(cubuk.Dis);
            VisualElement alt = Arayuz.Kutu("satir");
            alt.style.marginTop = 10;
            Label odul = Arayuz.Yazi("Ödül: " + Arayuz.Sayi(a.Kredi) + " kredi" + (a.Deneyim > 0 ? " · " + Arayuz.Sayi(a.Deneyim) + " deneyim" : "") + (a.Kristal > 0 ? " · " + a.Kristal + " Kristal" : ""), "yazi-kucuk", "yazi-altin");
            odul.style.flexShrink = 1f;
            alt.Add(odul);
            alt.Add(Arayuz.Kutu("bosluk"));
            // The campaign reward takes no index; only the operation type matters here.
            Button dugme = new Button(() => o.HangarIslemi(HangarIslemTuru.SeferOdulu,  0, 0, 0)) { text = hazir ? "ÖDÜLÜ AL" : "SÜRÜYOR" };
            dugme.AddToClassList("dugme-ikincil");
            dugme.style.width = 170; dugme.style.height = 40;
            if (hazir) { dugme.style.backgroundColor = new Color(0.75f, 0.5f, 0.1f, 0.95f); dugme.style.color = Color.white; }
            dugme.SetEnabled(hazir);
            alt.Add(dugme);
            kart.Add(alt);
            _icerik.Add(kart);
            VisualElement hat = Arayuz.Kutu("satir");
            hat.style.marginTop = 14;
            hat.style.flexWrap = Wrap.Wrap;
            // One segment per step: earlier steps in full colour, the current one half
            // transparent, later ones faint; tooltips show titles up to the current step and
            // "Kilitli" after it.
            for (int i = 0; i < adetAdim; i++)
            {
                VisualElement nokta = Arayuz.Kutu();
                nokta.style.width = 44; nokta.style.height = 8;
                nokta.style.marginRight = 6; nokta.style.marginBottom = 6;
                nokta.style.backgroundColor = i < h.SeferAdim ? new Color(1, 0.75f, 0.35f) : (i == h.SeferAdim ? new Color(1, 0.75f, 0.35f, 0.45f) : new Color(1, 1, 1, 0.08f));
                nokta.tooltip = (i <= h.SeferAdim ? Sefer.Adimlar[i].Baslik : "Kilitli");
                hat.Add(nokta);
            }
            _icerik.Add(hat);
            // The next step's title is shown only when there is a step after the current one.
            if (h.SeferAdim + 1 < adetAdim)
            {
                Label sirada = Arayuz.Yazi("Sıradaki: " + Sefer.Adimlar[h.SeferAdim + 1].Baslik, "yazi-mini");
                sirada.style.color = new Color(0.55f, 0.65f, 0.75f);
                _icerik.Add(sirada);
            }
        }
    }
}
