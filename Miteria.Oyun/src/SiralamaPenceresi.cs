/*
 * Shows the season leaderboard in a modal built by Pencere.Kur, with three tabs that switch
 * between pilot, clan and side rankings. Guncelle is meant to run repeatedly with the game
 * manager: it hides the window unless the leaderboard is open in game, then asks the manager for
 * the current type at most every 15 seconds and redraws the table only when a new message object
 * for the selected type arrives. Until then a loading placeholder is shown. Tab buttons, TurSec
 * and the static AcilacakTur all change the type and reset the request timer.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// Sıralama panosu — pilot, klan ve taraf sıralamaları sekmeli bir tablo
    /// olarak gösterilir.
    /// </summary>
    public sealed class SiralamaPenceresi
    {
        private readonly VisualElement _kok;
        private readonly VisualElement _icerik;
        private readonly Label _ust;
        private SiralamaTuru _tur;
        private SiralamaMesaji _gosterilen;
        /// <summary>
        /// Type whose loading placeholder is currently shown; -1 means none, so the placeholder is
        /// built once per wait rather than every frame.
        /// </summary>
        private int _bekleyenTur = -1;
        /// <summary>
        /// Starting far in the past makes the first Guncelle send a request at once, since any
        /// unscaledTime minus -100 exceeds 15.
        /// </summary>
        private float _sonIstek = -100f;
        private readonly Button[] _sekmeler = new Button[3];

        public SiralamaPenceresi(VisualElement ust)
        {
            _kok = Pencere.Kur(ust, "SEZON SIRALAMASI", 980f, () => OyunYoneticisi.O.SiralamaAcik = false, out _icerik);

            var sekmeSat = Arayuz.Kutu("satir");
            string[] adlar = { "PİLOTLAR", "KLANLAR", "TARAFLAR" };
            for (int i = 0; i < 3; i++)
            {
                var tur = (SiralamaTuru)(byte)i;
                // Resetting the timer makes the next Guncelle request the new tab immediately
                // instead of waiting out the 15 seconds.
                var dugme = new Button(() => { _tur = tur; _sonIstek = -100f; }) { text = adlar[i] };
                dugme.AddToClassList("dugme-ikincil");
                dugme.style.flexGrow = 1;
                dugme.style.height = 42;
                dugme.style.fontSize = 18;
                sekmeSat.Add(dugme);
                _sekmeler[i] = dugme;
            }
            // The header row is the panel's first "satir" child at index 0, so the tabs go in at
            // index 1.
            _icerik.parent.Insert(Pencere.BaslikSonrasi(_icerik.parent), sekmeSat);

            _ust = Arayuz.Yazi("", "yazi-kucuk");
            _ust.style.marginTop = 8;
            _ust.style.marginBottom = 4;
            // The header is still the first "satir", so BaslikSonrasi returns 1 again and the info
            // label lands at 2, below the tabs and above the divider and content.
            _icerik.parent.Insert(Pencere.BaslikSonrasi(_icerik.parent) + 1, _ust);
        }

        public static int AcilacakTur = -1;

        public void TurSec(int n)
        {
            _tur = (SiralamaTuru)(byte)n;
            _sonIstek = -100f;
        }

        public void Guncelle(OyunYoneticisi o)
        {
            bool goster = o.SiralamaAcik && o.Ekran == Ekran.Oyunda;
            _kok.style.display = goster ? DisplayStyle.Flex : DisplayStyle.None;
            if (!goster) return;

            for (int i = 0; i < 3; i++)
            {
                bool aktif = (int)_tur == i;
                _sekmeler[i].style.backgroundColor = aktif ? new Color(0.12f, 0.42f, 0.72f, 0.95f) : new Color(1, 1, 1, 0.05f);
                _sekmeler[i].style.color = aktif ? Color.white : new Color(0.65f, 0.75f, 0.85f);
            }

            // İstek = 15 sn'de bir hafif yenileme.
            if (Time.unscaledTime - _sonIstek > 15f) { _sonIstek = Time.unscaledTime; o.SiralamaIste(_tur); }

            // Applied after the request check, so the old type may be requested this call; the
            // timer reset makes the next call request the new type.
            if (AcilacakTur >= 0) { _tur = (SiralamaTuru)(byte)AcilacakTur; AcilacakTur = -1; _sonIstek = -100f; }
            Canlandirma.Sekme(_icerik, (int)_tur);

            var s = o.Siralama;
            if (s == null || s.SiralamaTuru != _tur)
            {
                if (_bekleyenTur != (int)_tur)
                { _bekleyenTur = (int)_tur; _gosterilen = null; _icerik.Clear(); _icerik.Add(Durumlar.Yukleniyor("Sıralama yükleniyor…", 8)); }
                return;
            }
            if (ReferenceEquals(s, _gosterilen)) return;
            _gosterilen = s;
            _bekleyenTur = -1;

            // The cast truncates and the clamp hides a past end date, so 2.9 days left shows 2 and
            // -1.5 shows 0.
            int kalanGun = UnityEngine.Mathf.Max(0, (int)(Sezon.Bitis(s.SezonNo) - System.DateTime.UtcNow).TotalDays);
            _ust.text = $"Sezon {s.SezonNo} · bitişe {kalanGun} gün · sezon ödülleri görünümdür, güç vermez{(s.SiralamaTuru == SiralamaTuru.Pilot && s.BenimSiram > 0 ? $"   ·   SENİN SIRAN: {s.BenimSiram}" : "")}";

            _icerik.Clear();
            var kaydir = new ScrollView { style = { height = 520 } };
            for (int i = 0; i < s.Satirlar.Count; i++)
            {
                var r = s.Satirlar[i];
                var satir = Arayuz.Kutu("satir");
                satir.style.paddingTop = 4; satir.style.paddingBottom = 4;
                satir.style.backgroundColor = new Color(1, 1, 1, i % 2 == 0 ? 0.03f : 0f);

                var benim = s.SiralamaTuru == SiralamaTuru.Pilot && r.Ad == o.PilotAdi;
                // The rank shown is the row's position in the received list plus one.
                var sira = Arayuz.Yazi((i + 1).ToString(), "yazi-deger");
                sira.style.width = 60;
                sira.style.color = i == 0 ? new Color(1, 0.85f, 0.35f) : i == 1 ? new Color(0.85f, 0.88f, 0.92f) : i == 2 ? new Color(0.9f, 0.6f, 0.35f) : new Color(0.6f, 0.7f, 0.8f);
                satir.Add(sira);

                // On the clan board the name itself is bracketed; otherwise a non-empty clan tag
                // is prefixed.
                var isim = Arayuz.Yazi(s.SiralamaTuru == SiralamaTuru.Klan ? $"[{r.Ad}]" : (string.IsNullOrEmpty(r.Klan) ? "" : $"[{r.Klan}] ") + r.Ad, "yazi-orta");
                isim.style.width = 460;
                isim.style.color = benim ? Color.white : s.SiralamaTuru == SiralamaTuru.Klan ? new Color(1, 0.85f, 0.45f) : Renkler.Taraf(r.Taraf);
                satir.Add(isim);

                if (s.SiralamaTuru == SiralamaTuru.Pilot)
                    satir.Add(Arayuz.Yazi($"Sv {r.Seviye}", "yazi-kucuk"));
                satir.Add(Arayuz.Kutu("bosluk"));
                satir.Add(Arayuz.Yazi(Arayuz.Sayi(r.Puan), "yazi-deger", "yazi-altin"));
                kaydir.Add(satir);
            }
            if (s.Satirlar.Count == 0)
                kaydir.Add(Durumlar.Bos(SimgeTuru.Sezon, Gorsel.Altin,
                    "BU SEZONDA HENÜZ PUAN YOK",
                    "İlk sen ol: düşürdüğün her Karanlık, bitirdiğin her görev sezon puanı kazandırır.",
                    "GÖREVLERE GİT", () => o.GorevlereGit()));
            _icerik.Add(kaydir);
        }
    }
}
