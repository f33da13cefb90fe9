/*
 * Builds two absolutely placed UI Toolkit elements under the given parent: a party box with a
 * leave button and member rows, and a centred invite prompt with accept and reject buttons. On
 * each Guncelle call the party box is shown only while o.Grup is non-null. Its rows are rebuilt
 * only when a signature over the shown fields changes, and they are trimmed through SatirKirpici
 * when the box runs into the chat panel. The prompt shows for 60 unscaled seconds after
 * o.DavetZamani while o.BekleyenDavet exists, and its visibility is copied into the static
 * DavetGorunur. All buttons only forward to OyunYoneticisi.O.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Grup üyeleri kutusu ve gelen grup ya da klan davetinin teklif penceresi.</summary>
    public sealed class GrupPaneli
    {
        /// <summary>Davet teklifi şu an ekranda mı.</summary>
        public static bool DavetGorunur { get; private set; }

        private readonly VisualElement _kok;
        private readonly VisualElement _liste;
        private readonly VisualElement _davet;
        private readonly Label _davetYazi;
        private readonly VisualElement _sohbet;
        /// <summary>
        /// Wraps the row list inside _kok; Guncelle hands it the measured overlap with the chat
        /// panel on every update in which a group exists.
        /// </summary>
        private readonly SatirKirpici _kirpici;

        /// <summary>
        /// Both boxes are added to ust. The sohbet argument may be null, because Guncelle checks
        /// _sohbet for null before measuring it.
        /// </summary>
        public GrupPaneli(VisualElement ust, VisualElement sohbet)
        {
            _sohbet = sohbet;
            _kok = Arayuz.Kutu("panel");
            _kok.pickingMode = PickingMode.Position;
            _kok.style.position = Position.Absolute;
            _kok.style.left = 20;
            // DokunmatikPanel.Acik is read once here, so a later change to it does not move the
            // box.
            _kok.style.top = DokunmatikPanel.Acik ? 360 : 250;
            _kok.style.width = 300;
            _kok.style.paddingTop = 6;
            _kok.style.paddingBottom = 6;

            VisualElement baslik = Arayuz.Kutu("satir");
            baslik.Add(Arayuz.Yazi("GRUP", "alan-baslik"));
            baslik.Add(Arayuz.Kutu("bosluk"));
            // Leaving sends GrupIslemTuru.Ayril with an empty string as its second argument.
            Button cik = new Button(() => OyunYoneticisi.O.GrupIslemi(GrupIslemTuru.Ayril, ""));
            cik.text = "AYRIL";
            cik.AddToClassList("dugme-ikincil");
            cik.style.height = 26;
            cik.style.fontSize = 14;
            baslik.Add(cik);
            _kok.Add(baslik);

            _liste = Arayuz.Kutu();
            _kok.Add(_liste);
            _kirpici = new SatirKirpici(_liste, _kok);
            _kirpici.Fazla.tooltip = "Grubun öteki üyeleri: grup sohbetinde ve haritada";

            ust.Add(_kok);

            // Davet teklifi
            _davet = Arayuz.Kutu("panel", "panel-ust-cizgi");
            _davet.pickingMode = PickingMode.Position;
            _davet.style.position = Position.Absolute;
            // A left edge at 50% plus a margin of minus half the width centres the box: with width
            // 520, marginLeft -260 puts its middle on the screen's middle.
            _davet.style.top = 210;
            _davet.style.left = Length.Percent(50);
            _davet.style.width = 520;
            _davet.style.marginLeft = -260;

            // The text stays empty until Guncelle fills it in for a pending invite.
            _davetYazi = Arayuz.Yazi("", "yazi-orta", "ortala");
            _davetYazi.style.whiteSpace = WhiteSpace.Normal;
            _davet.Add(_davetYazi);

            VisualElement satir = Arayuz.Kutu("satir");
            satir.style.marginTop = 8;
            Button kabul = new Button(() => OyunYoneticisi.O.DavetiYanitla(true));
            kabul.text = "KABUL ET";
            kabul.AddToClassList("dugme-ikincil");
            kabul.style.flexGrow = 1;
            kabul.style.height = 40;
            kabul.style.backgroundColor = new Color(0.12f, 0.55f, 0.3f, 0.95f);
            kabul.style.color = Color.white;
            Button red = new Button(() => OyunYoneticisi.O.DavetiYanitla(false));
            red.text = "REDDET";
            red.AddToClassList("dugme-ikincil");
            red.style.flexGrow = 1;
            red.style.height = 40;
            red.style.marginLeft = 8;
            satir.Add(kabul);
            satir.Add(red);
            _davet.Add(satir);

            ust.Add(_davet);
        }

        /// <summary>
        /// Starts at -1 so the first update rebuilds the rows, unless the computed signature
        /// happens to be exactly -1. It is not reset when the group disappears, so rows that come
        /// back unchanged are reused.
        /// </summary>
        private int _imza = -1;

        public void Guncelle(OyunYoneticisi o)
        {
            GrupDurumuMesaji grup = o.Grup;
            _kok.style.display = grup != null ? DisplayStyle.Flex : DisplayStyle.None;
            if (grup != null)
            {
                // A cheap hash of what the rows show (count, hull, shield, map, name, level, leader
                // and side), so rows are rebuilt only when these change. A hash collision would
                // leave stale rows.
                int imza = grup.Uyeler.Count * 7 + o.BenimTaraf;
                foreach (GrupUyesi u in grup.Uyeler)
                    imza = imza * 31 + u.GovdeYuzde * 7 + u.KalkanYuzde + u.HaritaNo * 131 + (u.Ad ?? "").GetHashCode()
                           + u.Seviye * 1009 + (u.Lider ? 17 : 0);
                if (imza != _imza)
                {
                    _imza = imza;
                    // All old rows are dropped, and every member is added again in the order of
                    // grup.Uyeler.
                    _liste.Clear();
                    foreach (GrupUyesi u in grup.Uyeler)
                    {
                        VisualElement satir = Arayuz.Kutu();
                        satir.style.marginTop = 6;
                        VisualElement ust = Arayuz.Kutu("satir");
                        Label ad = Arayuz.Yazi((u.Lider ? "★ " : "") + u.Ad, "yazi-kucuk");
                        // Only the local pilot's own row is white. Every other member gets the
                        // local player's side colour (o.BenimTaraf), not a side of their own.
                        ad.style.color = u.Ad == o.PilotAdi ? Color.white : Renkler.Taraf(o.BenimTaraf);
                        ust.Add(ad);
                        ust.Add(Arayuz.Kutu("bosluk"));
                        // If HaritaTanimi.Bul returns null, the row shows "—" in place of a map
                        // code.
                        HaritaTanimi h = HaritaTanimi.Bul(u.HaritaNo);
                        ust.Add(Arayuz.Yazi((h != null ? h.Kod : "—") + "  Sv " + u.Seviye, "yazi-mini"));
                        satir.Add(ust);
                        // Üyenin gövde ve kalkan çubukları.
                        Arayuz.Cubuk govde = new Arayuz.Cubuk("dolgu-govde", false, "cubuk-ince");
                        // Percentages become fractions: GovdeYuzde 75 sets the bar to 0.75.
                        govde.Ayarla(u.GovdeYuzde / 100f);
                        Arayuz.Cubuk kalkan = new Arayuz.Cubuk("dolgu-kalkan", false, "cubuk-ince");
                        kalkan.Ayarla(u.KalkanYuzde / 100f);
                        kalkan.Dis.style.marginTop = 2;
                        satir.Add(govde.Dis);
                        satir.Add(kalkan.Dis);
                        _liste.Add(satir);
                    }
                }

                // Grup kutusu sohbet panelinin üstüne taşarsa fazla satırlar kırpılır.
                if (_sohbet != null && _sohbet.resolvedStyle.display != DisplayStyle.None && _sohbet.worldBound.height > 0f && _kok.worldBound.height > 0f)
                {
                    // A positive y means the box bottom reaches into an 8-pixel gap above the chat
                    // top. With _kok.yMax 600 and chat yMin 580, y = 600 - 572 = 28. The overlap
                    // goes in as the first argument and negated as the second. If the chat is
                    // null, hidden or not yet laid out, the else branch passes 0 and 10000
                    // instead.
                    float y = _kok.worldBound.yMax - (_sohbet.worldBound.yMin - 8f);
                    _kirpici.Uygula(y, -y);
                }
                else
                    _kirpici.Uygula(0f, 10000f);
            }

            DavetMesaji b = o.BekleyenDavet;
            // Unscaled time keeps the 60-second window running when Time.timeScale changes. With
            // DavetZamani 100, the prompt shows until 160. Hiding it here does not clear
            // o.BekleyenDavet.
            bool goster = b != null && Time.unscaledTime - o.DavetZamani < 60f;
            _davet.style.display = goster ? DisplayStyle.Flex : DisplayStyle.None;
            // Static and shared by every instance, so the most recent Guncelle call decides its
            // value.
            DavetGorunur = goster;
            if (goster)
            {
                // Any invite type other than Grup uses the clan wording with b.Ek.
                string metin = b.DavetTuru == DavetTuru.Grup
                    ? $"{b.Gonderen} seni grubuna davet ediyor."
                    : $"{b.Gonderen} seni {b.Ek} klanına davet ediyor.";
                // Assigning only on change avoids writing the same string to the label on every
                // update.
                if (_davetYazi.text != metin) _davetYazi.text = metin;
            }
        }
    }
}
