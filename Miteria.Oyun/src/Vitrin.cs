/*
 * Sets up a preview scene with no interface, either in Start or in the cover scene built by
 * KapakKur. Start places six player ships, six NPCs, three rocks and a cargo crate near a point
 * offset from the station, then aims the follow camera. The -bak argument either replaces them
 * with the cover scene or frames the largest planet, station or gate object in the scene. Update
 * runs the cover scene's firing loop when _dev is set. Otherwise it ticks the preview models, with
 * an optional explosion cycle. With -video, the cover scene writes a fixed-rate PNG sequence and
 * then quits.
 */
using System.Collections.Generic;
using Miteria.Ortak;
using UnityEngine;

namespace Miteria.Oyun
{
    /// Inceleme vitrini: gemi, NPC ve maden modellerinin onizlemesi; istege bagli
    /// kapak sahnesi ve kare kare video kaydi.
    public sealed class Vitrin : MonoBehaviour
    {
        /// <summary>
        /// Every view that Update ticks each frame. In cover mode it holds the attackers followed
        /// by the targets.
        /// </summary>
        GemiGorunumu[] _gemiler;
        GemiGorunumu[] _saldiranlar;
        GemiGorunumu[] _hedefler;
        GemiGorunumu _dev;
        /// <summary>
        /// Time of the next cover-scene shot. It is compared against game time or real time, as
        /// chosen in KapakGuncelle.
        /// </summary>
        float _sonrakiAtis;
        /// <summary>
        /// Running shot counter. It picks the attacker in rotation, the occasional side target, and
        /// the missile and explosion beats.
        /// </summary>
        int _atisSira;        string _videoDizin;
        int _videoKare;
        int _videoKareSayisi;
        /// <summary>
        /// Camera distance when recording starts; the zoom during recording is scaled from it.
        /// </summary>
        float _videoUzak0;
        int _patlamaSira;
        /// <summary>
        /// The first -patlama explosion waits until 4 seconds of real time have passed.
        /// </summary>
        float _sonrakiPatlama = 4;

        void Start()
        {
            var o = OyunYoneticisi.O;
            // Hides the whole UI root so only the models show.
            o.Arayuz.Kok.style.display = UnityEngine.UIElements.DisplayStyle.None;
            var kok = new GameObject("Vitrin").transform;
            var h = o.Harita;
            // Scene origin, 2600 units east and 1200 units south of the station.
            int ox = h.IstasyonX + 2600, oy = h.IstasyonY - 1200;
            var l = new List<GemiGorunumu>();
            for (int i = 0; i < 6; i++)
            {
                // Side cycles through 1 to 4 as the index moves through 0 to 5.
                var t = (byte)(i % 4 + 1);
                var m = new NesneDogduMesaji { Id = 1000 + i, NesneTuru = NesneTuru.Oyuncu,
                    Sinif = (ushort)(i + 1), Taraf = t, Seviye = 1, Ad = GemiSinifi.Bul(i + 1).Ad,
                    Govde = 1, MaxGovde = 1, Eslikci = GemiSinifi.Bul(i + 1).Eslikci, Dizilim = (byte)(i % 4) };
                // Ships sit 900 apart, symmetric about ox: i=0 gives ox-2250 and i=5 gives
                // ox+2250.
                m.Hareket = HareketDurumu.Duran(ox + (i - 2) * 900 - 450, oy, 0);
                l.Add(GemiGorunumu.Olustur(m, false, kok));
            }
            for (int i = 0; i < 6; i++)
            {
                // Takes the first six NPC kinds, so NpcTuru.Hepsi needs at least six entries.
                var tur = NpcTuru.Hepsi[i];
                var m = new NesneDogduMesaji { Id = 2000 + i, NesneTuru = NesneTuru.Npc, Sinif = tur.No,
                    Taraf = 9, Seviye = tur.Seviye, Ad = tur.Ad, Govde = 1, MaxGovde = 1 };
                // The last NPC stands apart at ox+3200. The others start at ox-2700 (i=0) and step
                // by 1000.
                int x = i == 5 ? ox + 3200 : ox + (i - 2) * 1000 - 700;
                m.Hareket = HareketDurumu.Duran(x, oy + (i == 5 ? 900 : 1100), 0);
                l.Add(GemiGorunumu.Olustur(m, false, kok));
            }
            for (int i = 0; i < 4; i++)
            {
                // The first three are rocks whose class and name come from ore index i; the fourth
                // is a crate of class 1.
                var m = new NesneDogduMesaji { Id = 3000 + i, NesneTuru = i < 3 ? NesneTuru.Kaya : NesneTuru.Kutu,
                    Sinif = (ushort)(i < 3 ? i : 1), Ad = i < 3 ? Atolye.MadenAdi((Maden)i) : "Kargo kutusu", Govde = 1, MaxGovde = 1 };
                m.Hareket = HareketDurumu.Duran(ox - 2600 + i * 500, oy - 900, 0);
                l.Add(GemiGorunumu.Olustur(m, false, kok));
            }
            _gemiler = l.ToArray();
            o.Takip.Serbest(Donusum.Dunyaya(ox, oy + 600));
            o.Takip.Uzaklik = 58;
            o.Takip.Yakinlas(1.6f);
            // A brief white light flash at the origin.
            Efektler.O.IsikPatlat(Donusum.Dunyaya(ox, oy), Color.white, 0.010f, 1, 0.1f);
            var bak = Komut.Deger("-bak", "");
            // In cover mode the preview models are hidden and the return skips the framing below;
            // they still stay in _gemiler.
            if (bak == "kapak") { foreach (var v in l) v.gameObject.SetActive(false); KapakKur(kok, ox, oy); return; }
            var ad = bak == "gezegen" ? "Gezegen" : bak == "istasyon" ? "Istasyon" : bak == "kapi" ? "Kapi" : null;
            if (ad != null)
            {
                // Sahnedeki en buyuk eslesen nesne.
                Transform bu = null;
                // Keeps the largest active transform with that name, judged by lossyScale.x.
                foreach (var x in Object.FindObjectsByType<Transform>(FindObjectsInactive.Exclude))
                    if (x.name == ad && (bu == null || x.lossyScale.x > bu.lossyScale.x)) bu = x;
                if (bu != null)
                {
                    var merkez = new Vector3(bu.position.x, 0, bu.position.z);
                    // The object's depth below the plane is used as a distance.
                    float yaricap = -bu.position.y;
                    float rad = o.Takip.Egim * Mathf.Deg2Rad;
                    // Moves the focus point back along z by depth times the cotangent of the
                    // camera tilt, so the tilted view lands on the object. For example, at 45
                    // degrees and y=-10, z drops by 10.
                    merkez.z -= yaricap * Mathf.Cos(rad) / Mathf.Sin(rad);
                    o.Takip.Serbest(merkez);
                    o.Takip.Uzaklik = ad == "Gezegen" ? 85 : 40;
                    o.Takip.Yakinlas(ad == "Gezegen" ? 10 : -0.6f);
                    // Hides the preview models, but Update still ticks them.
                    foreach (var v in l) v.gameObject.SetActive(false);
                }
            }
        }

        GemiGorunumu Koy(Transform kok, int id, NesneTuru tur, ushort sinif, byte taraf,
            string ad, int x, int y, ushort boya = 0, ushort lazer = 0, ushort iz = 0)
        {
            var m = new NesneDogduMesaji { Id = id, NesneTuru = tur, Sinif = sinif, Taraf = taraf,
                Seviye = 30, Ad = ad, Govde = 1, MaxGovde = 1, Boya = boya, LazerRengi = lazer, IzRengi = iz };
            // Player ships get their class's escort and formation 2.
            if (tur == NesneTuru.Oyuncu) { m.Eslikci = GemiSinifi.Bul(sinif).Eslikci; m.Dizilim = 2; }
            m.Hareket = HareketDurumu.Duran(x, y, 0);
            return GemiGorunumu.Olustur(m, false, kok);
        }

        /// Kapak sahnesi: uc avci bir dev ve yardimci hedeflere ates eder.
        void KapakKur(Transform kok, int ox, int oy)
        {
            var o = OyunYoneticisi.O;
            _saldiranlar = new[]
            {
                Koy(kok, 5001, NesneTuru.Oyuncu, 6, 1, "Simurg", ox, oy, 104, 203, 302),
                Koy(kok, 5002, NesneTuru.Oyuncu, 4, 1, "Kartal", ox - 820, oy + 260, 0, 203, 0),
                Koy(kok, 5003, NesneTuru.Oyuncu, 5, 1, "Toygar", ox + 420, oy + 520, 0, 203, 0),
            };
            // The giant is also the first entry of _hedefler, and firing logic relies on index 0
            // being it.
            _dev = Koy(kok, 5100, NesneTuru.Npc, 106, 9, "Kara Rahim", ox + 2500, oy - 1500);
            _hedefler = new[] { _dev,
                Koy(kok, 5101, NesneTuru.Npc, 103, 9, "Diken", ox + 1350, oy - 700),
                Koy(kok, 5102, NesneTuru.Npc, 104, 9, "Yutucu", ox + 2100, oy - 300),
                Koy(kok, 5103, NesneTuru.Npc, 102, 9, "Sürüngen", ox + 900, oy - 1500),
                Koy(kok, 5104, NesneTuru.Npc, 102, 9, "Sürüngen", ox + 3100, oy - 650) };
            // Attackers come first, then the targets, so KapakGuncelle ticks all of them.
            var tum = new List<GemiGorunumu>(_saldiranlar); tum.AddRange(_hedefler);
            _gemiler = tum.ToArray();
            // Avcilar devi, hedefler ilk avciyi gozetler: hicbiri arkasi donuk durmaz.
            foreach (var s in _saldiranlar)
                s.transform.rotation = Quaternion.LookRotation(Duz(_dev.transform.position - s.transform.position));
            foreach (var h in _hedefler)
                if (h != _dev) h.transform.rotation = Quaternion.LookRotation(Duz(_saldiranlar[0].transform.position - h.transform.position));
            // -kx/-ky kamera merkezini kaydirir.
            var merkez = Donusum.Dunyaya(ox + 950 + int.Parse(Komut.Deger("-kx", "0")),
                                         oy - 380 + int.Parse(Komut.Deger("-ky", "0")));
            o.Takip.Serbest(merkez);
            // The invariant culture makes "52.5" parse the same under any locale.
            o.Takip.Uzaklik = float.Parse(Komut.Deger("-uzaklik", "52"),
                System.Globalization.CultureInfo.InvariantCulture);
            o.Takip.Yakinlas(0.6f);
            // The first shot fires once the clock reaches 1 second.
            _sonrakiAtis = 1;
            // Runs after the distance is set, so the recording zoom starts from the -uzaklik
            // value.
            VideoBaslat();
        }

        static Vector3 Duz(Vector3 v)
        {
            // A near-zero vector falls back to forward, because LookRotation needs a non-zero
            // direction.
            v.y = 0; return v.sqrMagnitude < 0.0001f ? Vector3.forward : v;
        }

        /// -video verilmisse kareler bu dizine saniyede 30 kare olarak yazilir.
        void VideoBaslat()
        {
            _videoDizin = Komut.Deger("-video", "");
            if (string.IsNullOrEmpty(_videoDizin)) return;
            System.IO.Directory.CreateDirectory(_videoDizin);
            // captureFramerate fixes Time.deltaTime at 1/30, so game time advances exactly one
            // frame step per captured image.
            Time.captureFramerate = 30;
            // Duration in seconds is turned into a frame count; for example, 10 gives 300 frames.
            _videoKareSayisi = Mathf.RoundToInt(30 * float.Parse(Komut.Deger("-videosure", "10"),
                System.Globalization.CultureInfo.InvariantCulture));
            _videoUzak0 = OyunYoneticisi.O.Takip.Uzaklik;
        }

        /// Kamerayi kayit boyunca yavasca yaklastirip her kareyi PNG olarak kaydeder.
        void VideoKare()
        {
            // Skips the first 60 frames so the scene settles before capture.
            if (string.IsNullOrEmpty(_videoDizin) || Time.frameCount < 60) return;
            // Quits once all requested frames are written.
            if (_videoKare >= _videoKareSayisi) { Application.Quit(); return; }
            // t runs from 0 to 1 across the frames; the Max guards a count of 1.
            float t = _videoKare / (float)Mathf.Max(1, _videoKareSayisi - 1);
            // Eases the distance from 1.18 to 0.92 times the start distance; for example, 52 goes
            // from 61.36 to 47.84.
            OyunYoneticisi.O.Takip.Uzaklik = Mathf.Lerp(_videoUzak0 * 1.18f, _videoUzak0 * 0.92f,
                Mathf.SmoothStep(0, 1, t));
            // Frames are named v0000.png, v0001.png, and so on.
            ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(_videoDizin,
                "v" + _videoKare.ToString("0000") + ".png"));
            _videoKare++;
        }

        void KapakGuncelle()
        {
            VideoKare();
            foreach (var n in _gemiler) n.Guncelle(0, Time.deltaTime);
            // The giant spins at 6 degrees per second of game time.
            _dev.transform.rotation = Quaternion.Euler(0, Time.time * 6, 0);
            // When recording, game time follows the fixed capture rate, so shots stay in step with
            // frames; otherwise real time is used.
            float t = !string.IsNullOrEmpty(_videoDizin) ? Time.time : Time.realtimeSinceStartup;
            if (t < _sonrakiAtis) return;
            // At most one shot every 0.07 seconds.
            _sonrakiAtis = t + 0.07f;
            var s = _saldiranlar[_atisSira % _saldiranlar.Length];
            // Her dorduncu atis yardimci hedeflerden birine gider.
            var hedef = _atisSira % 4 == 3 ? _hedefler[1 + (_atisSira / 4) % (_hedefler.Length - 1)] : _dev;
            // The counter rises before the missile and explosion checks, so those test the count
            // after this shot.
            _atisSira++;
            var renk = s.LazerRenk;
            // The aim point is scattered, more widely on the large giant.
            var dogru = hedef.transform.position + Random.insideUnitSphere *
                (hedef == _dev ? 1.6f : 0.4f);
            // The beam starts 1.2 units ahead of the attacker. On impact the callback adds sparks
            // facing back toward the shooter and a light flash.
            Efektler.O.LazerAt(s.transform.position + s.transform.forward * 1.2f, dogru, renk, 0.22f, hedef.transform,
                p => { Efektler.O.Kivilcimlar(p, (s.transform.position - p).normalized, renk, 6, 9f, 1f); Efektler.O.IsikPatlat(p, renk, 0.6f, 3f, 0.12f); }, 0f);
            // Every ninth shot also launches a missile at the giant.
            if (_atisSira % 9 == 0)
                Efektler.O.FuzeAt(s.transform, _dev.transform, new Color(1, 0.6f, 0.25f), 0.9f, _atisSira);
            if (_atisSira % 23 == 0)
            {
                // Every 23rd shot sets off a dark explosion on a side target; count 23 picks index
                // 2.
                var y = _hedefler[1 + (_atisSira / 23) % (_hedefler.Length - 1)];
                Efektler.O.Patlama(y.transform.position + Random.insideUnitSphere * 0.5f, 1, Renkler.Karanlik);
            }
        }

        void Update()
        {
            // _dev is only set in cover mode, so this branch runs just for the cover scene.
            if (_dev != null) { KapakGuncelle(); return; }
            // With -patlama, one explosion every 2 seconds of real time.
            if (Komut.Var("-patlama") && Time.realtimeSinceStartup >= _sonrakiPatlama && _gemiler.Length != 0)
            {
                _sonrakiPatlama += 2;
                // Indices (6+n)%12 start with the NPCs at 6 to 11 and then wrap to the players at
                // 0 to 5; rocks and the crate are never picked.
                var s = _gemiler[(6 + _patlamaSira++) % 12];
                // NPCs explode at their size, at least 0.8, in a dark color; player ships use size
                // 1.2 and their own color.
                Efektler.O.Patlama(s.transform.position, s.Npc ? Mathf.Max(0.8f, s.Boy) : 1.2f, s.Npc ? Renkler.Karanlik : s.Renk);
                Debug.Log("[Miteria] patlama " + s.Ad + " t=" + Time.realtimeSinceStartup.ToString("0.00") +
                          " konum=" + s.transform.position);
            }
            foreach (var g in _gemiler) g.Guncelle(0, Time.deltaTime);
            foreach (var g in _gemiler)
                if (g.Gemi) g.transform.rotation = Quaternion.Euler(0, 180 + Mathf.Sin(Time.time * 0.3f) * 20, 0);
        }
    }
}
