/*
 * Draws text anchored to world positions on a UI Toolkit overlay: ship names, rising damage
 * numbers, chat speech above the sender, the nearby-gate prompt and a mining progress bar. The
 * constructor builds a full-size root plus the gate label and mining bar. HasarGeldi and
 * SohbetGeldi add labels as events arrive. Each call to Guncelle first expires old labels, then
 * places every visible one through Koy. Koy reads the screen size that Guncelle stores, so it is
 * only meaningful after Guncelle has run for the frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>
    /// Dünya katmanındaki yazılar: gemi adları, hasar sayıları, yakındaki geçidin uyarısı, kazılan
    /// kayanın çubuğu ve sektör sohbetinde konuşanın sözü. Her biri dünyadaki noktasının üstüne
    /// <see cref="Arayuz.DunyadanPanele"/> ile konur; <see cref="OyunHud"/> her kare yeniler.
    /// </summary>
    public sealed class DunyaEtiketleri
    {
        /// <summary>
        /// Widths are in panel units; Koy subtracts half of each one to centre the element on its
        /// point.
        /// </summary>
        const float AdGenislik = 240f, SozGenislik = 320f, HasarGenislik = 120f, KazmaGenislik = 90f;
        /// <summary>
        /// Lifetimes are in seconds of Time.unscaledTime, so time scale does not stretch them.
        /// </summary>
        const float HasarOmru = 1.1f, SozOmru = 6f;

        readonly Arayuz _arayuz;
        readonly VisualElement _kok;
        /// <summary>
        /// Keyed by ship Id; an entry is removed when its ship leaves or the name setting is off.
        /// </summary>
        readonly Dictionary<int, Label> _adlar = new Dictionary<int, Label>();
        /// <summary>
        /// The hit position is captured when the label is made, so the number stays where the hit
        /// landed even if the ship moves on.
        /// </summary>
        readonly List<(Label yazi, Vector3 nokta, float baslangic)> _hasarlar = new List<(Label, Vector3, float)>();
        /// <summary>
        /// Keyed by sender name, so a new line from the same sender reuses that label and restarts
        /// its expiry.
        /// </summary>
        readonly Dictionary<string, (Label yazi, float bitis)> _sozler = new Dictionary<string, (Label, float)>();
        /// <summary>
        /// Scratch lists, reused every frame, collect keys first, because removing from a
        /// dictionary during its foreach would throw.
        /// </summary>
        readonly List<int> _gidenler = new List<int>();
        readonly List<string> _bitenler = new List<string>();
        readonly Label _kapi;
        readonly Arayuz.Cubuk _kazma;
        /// <summary>
        /// Id of the rock whose colour the bar currently shows; the fill is recoloured only when
        /// this changes.
        /// </summary>
        int _kazilan;
        /// <summary>
        /// Screen size in panel coordinates, refreshed by Guncelle and used by Koy as the visible
        /// bounds.
        /// </summary>
        Vector2 _ekran;

        public DunyaEtiketleri(Arayuz arayuz)
        {
            _arayuz = arayuz;
            _kok = Arayuz.Kutu("tam");
            _kok.name = "dunya-etiketleri";
            _kok.style.position = Position.Absolute;
            // Stretched over the whole layer so that absolute left/top values are relative to the
            // full panel.
            _kok.style.left = 0; _kok.style.top = 0; _kok.style.right = 0; _kok.style.bottom = 0;
            arayuz.DunyaKatmani.Add(_kok);
            _kapi = Etiket("yazi-kucuk", Gorsel.Camgobegi, AdGenislik);
            _kapi.name = "dunya-kapi";
            _kapi.RemoveFromClassList("ceviri-yok");
            _kazma = new Arayuz.Cubuk("dolgu-deneyim", false, "cubuk-ince");
            _kazma.Dis.name = "dunya-kazma";
            _kazma.Dis.style.position = Position.Absolute;
            _kazma.Dis.style.width = KazmaGenislik;
            // Hidden until a rock is being mined.
            _kazma.Dis.style.display = DisplayStyle.None;
            _kok.Add(_kazma.Dis);
        }

        Label Etiket(string sinif, Color renk, float genislik)
        {
            // Starts empty and hidden; Koy shows the label once its point is on screen.
            Label l = Arayuz.Yazi("", sinif, "ortala", "ceviri-yok");
            l.style.position = Position.Absolute;
            l.style.width = genislik;
            l.style.color = renk;
            l.style.display = DisplayStyle.None;
            _kok.Add(l);
            return l;
        }

        /// <summary>Öğeyi dünyadaki noktanın üstünde ortalar; nokta ekranın dışındaysa ya da kameranın arkasındaysa gizler.</summary>
        void Koy(VisualElement e, Vector3 dunya, Camera kamera, float genislik, float yukari)
        {
            // The point counts as visible only if it projects and lies within 0…_ekran on both
            // axes. For example, p = (2000, 500) on a 1920 × 1080 panel is hidden.
            bool gorun = _arayuz.DunyadanPanele(dunya, kamera, out Vector2 p) && p.x >= 0f && p.y >= 0f && p.x <= _ekran.x && p.y <= _ekran.y;
            OyunHud.Goster(e, gorun);
            if (!gorun) return;
            Vector2 yer = _kok.WorldToLocal(p);
            e.style.left = yer.x - genislik * 0.5f;
            // Panel y grows downward, so this puts the top edge yukari units above the point.
            e.style.top = yer.y - yukari;
        }

        /// <summary>Vurulan geminin üstünde kısa süre yükselen hasar sayısı; kalkana gelen kalkan renginde, arkadan vuruş "!" ile.</summary>
        public void HasarGeldi(GemiGorunumu hedef, int hasar, byte bayrak, bool kalkanli)
        {
            bool kacindi = (bayrak & AtisBayragi.Kacindi) != 0;
            // A dodge is shown as KAÇINDI even at zero damage; any other zero or negative hit
            // shows nothing.
            if (!Ayarlar.HasarSayilari || hedef == null || (hasar <= 0 && !kacindi)) return;
            bool arka = (bayrak & AtisBayragi.ArkaAci) != 0;
            // Back-angle hits use the larger text class. Colour goes by priority: shield colour
            // for a shielded hit, then danger colour for your own ship, then the normal text
            // colour.
            Label l = Etiket(arka ? "yazi-deger" : "yazi-kucuk",
                kalkanli ? Gorsel.TurRengi(EsyaTuru.Kalkan) : hedef.Ben ? Gorsel.Tehlike : Gorsel.Yazi, HasarGenislik);
            l.text = kacindi ? "KAÇINDI" : Arayuz.Sayi(hasar) + (arka ? "!" : "");
            _hasarlar.Add((l, hedef.transform.position, Time.unscaledTime));
            // Keeps at most 30 numbers by dropping the oldest from both the panel and the list.
            if (_hasarlar.Count > 30) { _hasarlar[0].yazi.RemoveFromHierarchy(); _hasarlar.RemoveAt(0); }
        }

        /// <summary>Sektör kanalındaki ileti, gönderenin gemisinin üstünde bir süre kalır (engellenenlerinki gösterilmez).</summary>
        public void SohbetGeldi(SohbetMesaji m)
        {
            OyunYoneticisi o = OyunYoneticisi.O;
            // Only sector-channel lines are shown, and blocked senders are skipped.
            if (m.Kanal != Kanal.Harita || o == null || o.Engelli(m.Gonderen)) return;
            Label l = _sozler.TryGetValue(m.Gonderen, out var eski) ? eski.yazi : Etiket("yazi-kucuk", SohbetPaneli.KanalRengi(Kanal.Harita), SozGenislik);
            l.style.overflow = Overflow.Hidden;
            l.style.textOverflow = TextOverflow.Ellipsis;
            l.text = m.Metin;
            _sozler[m.Gonderen] = (l, Time.unscaledTime + SozOmru);
        }

        public void Guncelle(OyunYoneticisi o, bool gorun)
        {
            float simdi = Time.unscaledTime;
            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = _hasarlar.Count - 1; i >= 0; i--)
                if (simdi - _hasarlar[i].baslangic > HasarOmru) { _hasarlar[i].yazi.RemoveFromHierarchy(); _hasarlar.RemoveAt(i); }
            _bitenler.Clear();
            foreach (var s in _sozler) if (simdi > s.Value.bitis) _bitenler.Add(s.Key);
            foreach (string ad in _bitenler) { _sozler[ad].yazi.RemoveFromHierarchy(); _sozler.Remove(ad); }

            Camera kamera = o.Kamera;
            // Expiry above runs even while hidden, so labels do not pile up without a camera or
            // panel.
            gorun = gorun && kamera != null && _arayuz.Panel != null;
            OyunHud.Goster(_kok, gorun);
            if (!gorun) return;
            Vector3 yukari = kamera.transform.up;
            _ekran = RuntimePanelUtils.ScreenToPanel(_arayuz.Panel, new Vector2(Screen.width, Screen.height));

            // Gemi adları (klan etiketiyle), ayar açıksa; gemisi gidenin adı da kalkar.
            bool adlar = Ayarlar.GemiAdlari;
            foreach (GemiGorunumu g in o.Gemiler.Values)
            {
                // Non-ship objects never get a name, and with the setting off no name is made.
                if (!g.Gemi || !adlar) continue;
                if (!_adlar.TryGetValue(g.Id, out Label l))
                    _adlar[g.Id] = l = Etiket("yazi-mini", g.Ben ? Renkler.Ben : g.Npc ? Renkler.Karanlik : o.DusmanMi(g) ? Renkler.Uyari : Renkler.Taraf(g.Taraf), AdGenislik);
                // A clan tag, when present, is prefixed as "[TAG] Name".
                HangarEkrani.Yaz(l, (g.KlanEtiketi.Length > 0 ? "[" + g.KlanEtiketi + "] " : "") + g.Ad);
                Koy(l, g.transform.position + yukari * (1.4f * g.Boy), kamera, AdGenislik, 20f);
            }
            _gidenler.Clear();
            // With the setting off every name goes; otherwise only names whose ship has left.
            foreach (var a in _adlar) if (!adlar || !o.Gemiler.ContainsKey(a.Key)) _gidenler.Add(a.Key);
            foreach (int id in _gidenler) { _adlar[id].RemoveFromHierarchy(); _adlar.Remove(id); }

            // Konuşanın sözü adının üstünde durur.
            foreach (var s in _sozler)
            {
                GemiGorunumu g = null;
                // Finds the first player ship whose Ad equals the sender name.
                foreach (GemiGorunumu a in o.Gemiler.Values) if (a.Tur == NesneTuru.Oyuncu && a.Ad == s.Key) { g = a; break; }
                // While the sender's ship is absent, the speech is hidden but kept until it
                // expires.
                if (g == null) OyunHud.Goster(s.Value.yazi, false);
                else Koy(s.Value.yazi, g.transform.position + yukari * (1.4f * g.Boy), kamera, SozGenislik, 40f);
            }

            // Hasar sayıları vuruş noktasından yükselir.
            foreach (var h in _hasarlar)
                Koy(h.yazi, h.nokta, kamera, HasarGenislik, 14f + (simdi - h.baslangic) / HasarOmru * 50f);

            // Yakındaki geçit: atlama tuşuyla birlikte.
            KapiTanimi? kapi = o.Olu ? null : o.YakinKapi();
            if (kapi != null)
            {
                HaritaTanimi hedef = HaritaTanimi.Bul(kapi.Value.HedefHarita);
                HangarEkrani.Yaz(_kapi, "GEÇİT" + (hedef != null ? " → " + Metin.Buyuk(hedef.Ad) : "")
                    + (DokunmatikPanel.Acik ? "" : " · " + Tuslar.Ad(Eylem.KapiAtla)));
                Koy(_kapi, Donusum.Dunyaya(kapi.Value.X, kapi.Value.Y) + yukari * 3f, kamera, AdGenislik, 20f);
            }
            else OyunHud.Goster(_kapi, false);

            // Kazılan kayanın üstünde kazmanın ilerleyişi (sunucunun başlangıç–bitiş anları arasında).
            GemiGorunumu kaya = o.KazilanKaya != 0 ? o.Bul(o.KazilanKaya) : null;
            // Requires the end after the start, which also keeps the division below from dividing
            // by zero.
            if (kaya != null && o.KazmaBitisMs > o.KazmaBaslangicMs)
            {
                if (_kazilan != kaya.Id) { _kazilan = kaya.Id; _kazma.Dolgu.style.backgroundColor = GemiGorunumu.MadenRengi(kaya.Sinif); }
                // Fraction of the mining time elapsed on the server clock. For example, with a
                // start of 1000, an end of 3000 and a server time of 2000, the bar is set to 0.5.
                _kazma.Ayarla((float)(o.SunucuMs - o.KazmaBaslangicMs) / (o.KazmaBitisMs - o.KazmaBaslangicMs));
                Koy(_kazma.Dis, kaya.transform.position + yukari * (1.4f * kaya.Boy), kamera, KazmaGenislik, 8f);
            }
            else OyunHud.Goster(_kazma.Dis, false);
        }
    }
}
