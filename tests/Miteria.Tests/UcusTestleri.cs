using System;
using System.Linq;
using Miteria.Ortak;
using Miteria.Oyun;
using Miteria.Sunucu;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Miteria.Tests;

/// <summary>Flight and combat and gates with the galaxy map, played with the pointer and keys against the in-process server.</summary>
[Collection("Oyun")]
public class UcusTestleri(SunucuOrtami ortam)
{
    static string Ekran => OyunOrtami.Konsol.Ekran();
    static string Tus(string tus) => OyunOrtami.Konsol.Calistir("tus " + tus);
    static void Bekle(float saniye) => OyunOrtami.Konsol.Ilerlet(saniye);

    OyunYoneticisi Gir(string ad)
    {
        // A side of its own, so the server's least-crowded pick for other tests' pilots stays where it was.
        return OyunOrtami.Gir(ortam.S, ad, "-taraf", "4");
    }

    T Sunucuda<T>(string ad, Func<Pilot, Miteria.Sunucu.Oyun, T> f) => OyunOrtami.Sunucuda(ortam.S, s => f(s.PilotBul(ad), s));
    bool SunucudaBekle(string ad, Func<Pilot, bool> kosul, float saniye = 5f) => OyunOrtami.Bekle(() => Sunucuda(ad, (p, _) => kosul(p)), saniye);

    /// <summary>Where the pilot's ship is now on the server, in map units.</summary>
    static (double x, double y) Konum(Pilot p, Miteria.Sunucu.Oyun s)
    {
        p.Gemi.Konum(s.Simdi, out double x, out double y);
        return (x, y);
    }

    /// <summary>Left button down and up at a screen point (pixels, origin bottom-left).</summary>
    static void Tikla(Vector2 ekran)
    {
        EngineHost.SetPointerPosition(ekran);
        EngineHost.SetMouseButton(0, true);
        Bekle(1f / 30f);
        EngineHost.SetMouseButton(0, false);
        Bekle(1f / 30f);
    }

    /// <summary>Clicks where the camera shows the object.</summary>
    static void Tikla(OyunYoneticisi o, int id) => Tikla((Vector2)o.Kamera.WorldToScreenPoint(o.Bul(id).transform.position));

    /// <summary>
    /// Puts the nearest object of the kind standing dx,dy map units from the pilot's ship, as the server moves it
    /// (saves flying to it). Every pilot starts at the same spot on the shared map, so each test uses its own offsets.
    /// </summary>
    int Yaklastir(string ad, NesneTuru tur, int dx, int dy) => Sunucuda(ad, (p, s) =>
    {
        var h = p.Harita; long t = s.Simdi;
        p.Gemi.Konum(t, out double x, out double y);
        // One that earlier tests on this shared map left unhurt.
        var n = h.Nesneler.Values.Where(k => k.Tur == tur && k.Govde == k.MaxGovde && k.Hedef == 0).OrderBy(k => k.Uzaklik(x, y, t)).First();
        n.Hareket = HareketDurumu.Duran((int)x + dx, (int)y + dy, t);
        n.GezintiMs = long.MaxValue;
        s.HaritayaGonder(h, new NesneHareketMesaji { Id = n.Id, Hareket = n.Hareket });
        return n.Id;
    });

    /// <summary>Where the game's click ray meets the flight plane, in map units.</summary>
    static (int x, int y) HaritaNoktasi(OyunYoneticisi o, Vector2 ekran)
    {
        var r = o.Kamera.ScreenPointToRay(ekran);
        Donusum.Haritaya(r.origin + r.direction * (-r.origin.y / r.direction.y), out int x, out int y);
        return (x, y);
    }

    [Fact]
    public void TiklayincaUcarBasiliTutuncaYonVerirTekerlekYakinlastirir()
    {
        var o = Gir("UcusTikla");
        var hedef = new Vector2(1300, 700);
        var (hx, hy) = HaritaNoktasi(o, hedef);
        Tikla(hedef);
        Assert.True(SunucudaBekle("UcusTikla", p => Math.Abs(p.Gemi.Hareket.HedefX - hx) + Math.Abs(p.Gemi.Hareket.HedefY - hy) < 40));

        // Held for more than 0.18 s: steering, the server gets a point 40 scene units (4000 map units) out along the pointer's direction.
        EngineHost.SetPointerPosition(new Vector2(1700, 540));
        EngineHost.SetMouseButton(0, true);
        Bekle(0.5f);
        Assert.True(o.YonKipi);
        Assert.True(OyunOrtami.Bekle(() => Sunucuda("UcusTikla", (p, s) => p.Gemi.Hareket.HedefX > Konum(p, s).x + 3000)));
        EngineHost.SetMouseButton(0, false);
        Bekle(0.1f);
        Assert.False(o.YonKipi);

        // The wheel: one step up comes 5 units closer, two steps down go 5 further than at the start.
        float uzaklik = o.Takip.Uzaklik;
        EngineHost.Scroll(new Vector2(0, 1));
        Bekle(1f);
        Assert.InRange(o.Takip.Uzaklik, uzaklik - 5.2f, uzaklik - 4.8f);
        EngineHost.Scroll(new Vector2(0, -1)); Bekle(0.05f);
        EngineHost.Scroll(new Vector2(0, -1));
        Bekle(1f);
        Assert.InRange(o.Takip.Uzaklik, uzaklik + 4.8f, uzaklik + 5.2f);
    }

    [Fact]
    public void HedefeKilitlenirSaldirirOtoUyelikleAcilir()
    {
        var o = Gir("UcusHedef");
        int npc = Yaklastir("UcusHedef", NesneTuru.Npc, 500, -300);
        Bekle(0.3f);
        Tikla(o, npc);
        OyunOrtami.Gor("KİLİTLİ");
        Assert.Equal(npc, o.KilitHedef);
        Assert.Contains(o.Bul(npc).Ad, Ekran);
        Tikla(o, npc);                          // the locked target again: attack
        OyunOrtami.Gor("SALDIRIYORSUN");
        Assert.True(OyunOrtami.Bekle(() => o.Bul(npc).Govde + o.Bul(npc).Kalkan < o.Bul(npc).MaxGovde + o.Bul(npc).MaxKalkan));
        Tus("Space");
        OyunOrtami.Gor("KİLİTLİ");
        Assert.False(Sunucuda("UcusHedef", (p, _) => p.Gemi.Saldiriyor));
        Tus("Escape");
        Assert.True(OyunOrtami.Bekle(() => o.KilitHedef == 0));
        Assert.False(o.AyarlarAcik);

        // Tab: the nearest enemy; without membership OTO does not attack.
        Tus("Tab");
        Assert.True(OyunOrtami.Bekle(() => o.KilitHedef == npc));
        Bekle(0.3f);
        Assert.False(o.Saldiriyor);
        Tus("Escape");

        // With Öncü membership OTO attacks on lock and fires rockets by itself.
        Sunucuda("UcusHedef", (p, s) => { p.Hangar.UyelikBitisMs = s.Simdi + 3_600_000; s.Gonder(p, s.Durum.HangarDurumu(p)); return 0; });
        Assert.True(OyunOrtami.Bekle(() => o.Uye && o.KilitHedef == 0));
        Tus("Tab");
        OyunOrtami.Gor("SALDIRIYORSUN");
        Assert.True(SunucudaBekle("UcusHedef", p => Cephane.Adet(p.Hangar, 23) < Icerik.Simdi.MuhimmatAyar.BaslangicSapan));

        // The settings switch turns OTO (and the server's auto rockets) off.
        OyunOrtami.Konsol.Calistir("tikla AYARLAR");
        OyunOrtami.Konsol.Calistir("sec \"OTO: düşmana dokununca saldır, roketler otomatik\" kapalı");
        Assert.True(SunucudaBekle("UcusHedef", p => p.Hangar.OtoRoketKapali));
    }

    [Fact]
    public void KisayolTuslariBesYetenegiKullanir()
    {
        var o = Gir("UcusYetenek");
        Yaklastir("UcusYetenek", NesneTuru.Npc, 700, 400);
        Sunucuda("UcusYetenek", (p, s) => { p.Gemi.Kalkan = 0; p.Gemi.SonHasarMs = s.Simdi; p.Gemi.Kirli = true; return 0; });
        string kalkan = " / " + Arayuz.Sayi(o.Benim.MaxKalkan);
        OyunOrtami.Gor("KALKAN 0" + kalkan);
        Tus("Tab");                             // the salvo needs a target
        Assert.True(OyunOrtami.Bekle(() => o.KilitHedef != 0));
        var yetenekler = new[] { Yetenek.Itki, Yetenek.KalkanDalgasi, Yetenek.OnarimSurusu, Yetenek.FuzeSalvosu, Yetenek.Emp };
        for (int i = 0; i < yetenekler.Length; i++)            // key n runs slot n's skill, and only that one
        {
            Tus("Digit" + (i + 1));
            Assert.True(SunucudaBekle("UcusYetenek", p => p.YetenekHazirMs[(int)yetenekler[i]] > 0));
            Assert.True(Sunucuda("UcusYetenek", (p, _) => yetenekler.Skip(i + 1).All(y => p.YetenekHazirMs[(int)y] == 0)));
        }
        Assert.True(OyunOrtami.Bekle(() => yetenekler.All(y => o.YetenekHazirMs[(int)y] > o.SunucuMs)));
        OyunOrtami.Gor("KALKAN " + Arayuz.Sayi((int)Math.Round(o.Benim.MaxKalkan * Dunya.KalkanDalgasiOrani)) + kalkan);   // the shield wave
        Assert.Equal(Icerik.Simdi.MuhimmatAyar.BaslangicSapan - 3, Sunucuda("UcusYetenek", (p, _) => Cephane.Adet(p.Hangar, 23)));
    }

    [Fact]
    public void MuhimmatTuslariVeSeridiLazerRoketMayin()
    {
        var o = Gir("UcusMuhimmat");
        int sapan = Icerik.Simdi.MuhimmatAyar.BaslangicSapan, kapan = Icerik.Simdi.MuhimmatAyar.BaslangicKapan;
        Tus("Q");                               // Çakmak → Yıldırım (the next laser ammunition in stock)
        Assert.True(SunucudaBekle("UcusMuhimmat", p => p.Hangar.SeciliLazer == 5));
        OyunOrtami.Gor("YILDIRIM");
        Tus("W");                               // no target
        OyunOrtami.Gor("Roket için saldırılabilir bir hedefe kilitlen.");
        Yaklastir("UcusMuhimmat", NesneTuru.Npc, -700, 400);
        Tus("Tab");
        Assert.True(OyunOrtami.Bekle(() => o.KilitHedef != 0));
        Tus("W");
        Assert.True(SunucudaBekle("UcusMuhimmat", p => Cephane.Adet(p.Hangar, 23) == sapan - 1));
        Assert.True(OyunOrtami.Bekle(() => o.MuhimmatAdet(23) == sapan - 1));
        Sunucuda("UcusMuhimmat", (p, s) => { Cephane.Ayarla(p.Hangar, 24, 50); s.Gonder(p, s.Durum.MuhimmatDurumu(p)); return 0; });
        Assert.True(OyunOrtami.Bekle(() => o.MuhimmatAdet(24) == 50));
        Tus("R");                               // Temren in stock but above the level
        OyunOrtami.Gor("Temren için 6. seviye gerekir.");
        Assert.Equal(23, o.SeciliMuhimmat(MuhimmatTuru.Roket));
        Tus("E");                               // at the station
        OyunOrtami.Gor("Güvenli bölgeye mayın bırakılmaz.");

        // A long press on the laser strip opens its list; key 1 picks the first row (Çakmak).
        var serit = UIHost.Roots.Select(r => r.Q("hud-lazer")).First(e => e != null);
        var dokunus = new Touch { fingerId = 0, position = serit.worldBound.center, phase = UnityEngine.TouchPhase.Began };
        using (var e = PointerDownEvent.GetPooled(dokunus)) { e.target = serit; serit.SendEvent(e); }
        Bekle(0.6f);
        dokunus.phase = UnityEngine.TouchPhase.Ended;
        using (var e = PointerUpEvent.GetPooled(dokunus)) { e.target = serit; serit.SendEvent(e); }
        Assert.True(AcilirMenu.Acik);
        Assert.Contains("LAZER MÜHİMMATI", Ekran);
        Tus("Digit1");
        Assert.True(SunucudaBekle("UcusMuhimmat", p => p.Hangar.SeciliLazer == 1));
        Assert.False(AcilirMenu.Acik);

        // Out of the safe zone (1200 from the station) the mine is dropped where the ship is.
        Tikla(new Vector2(1900, 540));
        Assert.True(OyunOrtami.Bekle(() => Sunucuda("UcusMuhimmat", (p, s) => !p.Harita.GuvenliBolge(Konum(p, s).x, Konum(p, s).y)), 6));
        Tus("E");
        Assert.True(SunucudaBekle("UcusMuhimmat", p => Cephane.Adet(p.Hangar, 41) == kapan - 1));
        Assert.True(OyunOrtami.Bekle(() => o.Gemiler.Values.Any(g => g.Mayin)));
    }

    [Fact]
    public void KayaKazilirKutuToplanir()
    {
        var o = Gir("UcusMaden");
        int kaya = Yaklastir("UcusMaden", NesneTuru.Kaya, 800, -600);
        Bekle(0.2f);
        // The lock is confirmed frames after the click, as over a real network.
        lock (ortam.S.Oyun.Kilit) Tikla(o, kaya);   // flies to within reach, then mines
        Assert.True(OyunOrtami.Bekle(() => o.KazilanKaya == kaya, 4));
        // A dropped link stops the mining on the server; after reconnecting the client holds no rock.
        Sunucuda("UcusMaden", (p, _) => { p.Baglanti.Kapat(); return 0; });
        OyunOrtami.Gor("Yeniden bağlandın", 5);
        Assert.Equal(0, o.KazilanKaya);
        Assert.True(OyunOrtami.Bekle(() => o.Bul(kaya) != null));
        Tikla(o, kaya);
        Assert.True(OyunOrtami.Bekle(() => o.KazilanKaya == kaya, 4));
        Assert.True(OyunOrtami.Bekle(() => o.Bul(kaya) == null, 5));
        int adet = Sunucuda("UcusMaden", (p, _) => p.Hangar.Madenler[(int)Maden.Zegronit]);
        Assert.True(adet > 0);
        OyunOrtami.Gor("+" + adet + " Zegronit");

        long kredi = o.Bilgi.Kredi;
        int kutu = Yaklastir("UcusMaden", NesneTuru.Kutu, -700, -500);
        Bekle(0.2f);
        Tikla(o, kutu);                         // flies onto the box
        Assert.True(OyunOrtami.Bekle(() => o.Bul(kutu) == null, 4));
        OyunOrtami.Gor("Kargo kutusu: +");
        Assert.True(OyunOrtami.Bekle(() => o.Bilgi.Kredi > kredi));
    }

    [Fact]
    public void GemiDuserVeIstasyondaYenidenDogar()
    {
        var o = Gir("UcusOlum");
        Tikla(new Vector2(1500, 540));          // away from the station
        Bekle(1f);
        string katil = Sunucuda("UcusOlum", (p, s) =>
        {
            var npc = p.Harita.Nesneler.Values.First(n => n.Tur == NesneTuru.Npc);
            p.Gemi.Govde = 0;
            s.Dunya.Oldur(p.Harita, p.Gemi, npc, null, s.Simdi);
            p.DogusMs = s.Simdi + 1500;         // the server's 5 s, shortened
            return npc.Ad;
        });
        OyunOrtami.Gor("GEMİN DÜŞTÜ");
        Assert.Contains("Yeniden doğuşa", Ekran);
        Assert.Contains(katil + " seni düşürdü.", Ekran);
        Assert.True(o.Olu);
        Tus("Digit2");                          // skills do nothing while dead
        Assert.True(OyunOrtami.Bekle(() => !o.Olu && o.Benim != null, 4));
        Assert.DoesNotContain("GEMİN DÜŞTÜ", Ekran);
        OyunOrtami.Gor("GÖVDE " + Arayuz.Sayi(o.Benim.MaxGovde) + " / " + Arayuz.Sayi(o.Benim.MaxGovde));
        Assert.Equal(0, o.YetenekHazirMs[(int)Yetenek.KalkanDalgasi]);
        Assert.Equal(Sunucuda("UcusOlum", (p, s) => (p.Harita.Tanim.IstasyonX + 300.0, (double)p.Harita.Tanim.IstasyonY)), Sunucuda("UcusOlum", Konum));
    }

    [Fact]
    public void GalaksiHaritasiRotaCizerGecideUcarJIleAtlar()
    {
        var o = Gir("UcusGecit");
        var ev = o.Harita;
        var kapi = ev.Kapilar.Single();          // the home sector's one gate
        var komsu = HaritaTanimi.Bul(kapi.HedefHarita);
        Tus("M");
        OyunOrtami.Gor("GALAKSİ HARİTASI");
        OyunOrtami.Konsol.Calistir("tikla " + komsu.Kod);
        OyunOrtami.Gor(ev.Ad + "  →  " + komsu.Ad);
        Assert.Contains("ROTA · 1 atlama", Ekran);
        Assert.Contains("Pilot ", Ekran);       // the sector's pilot count from the server's galaxy state
        OyunOrtami.Konsol.Calistir("tikla GEÇİDE UÇ");
        Assert.False(o.HaritaAcik);
        Assert.Equal(komsu.No, o.RotaHedef);
        Assert.True(SunucudaBekle("UcusGecit", p => p.Gemi.Hareket.HedefX == kapi.X && p.Gemi.Hareket.HedefY == kapi.Y));
        OyunOrtami.Gor("ROTA · " + Metin.Buyuk(komsu.Ad) + " · SONRAKİ GEÇİT: " + Metin.Buyuk(komsu.Ad));
        Tus("J");
        OyunOrtami.Gor("Yakında geçit yok; geçide yaklaş.");

        // At the neighbour's level and at the gate (placed there instead of a 35 s flight): J jumps.
        Sunucuda("UcusGecit", (p, s) =>
        {
            p.Deneyim = Enumerable.Range(1, komsu.MinSeviye - 1).Sum(n => SeviyeEgrisi.Gerekli(n));
            s.Gonder(p, s.Durum.OyuncuBilgisi(p));
            s.Dunya.HaritayaGir(p, p.Harita, kapi.X - 200, kapi.Y);
            return 0;
        });
        Assert.True(OyunOrtami.Bekle(() => o.Bilgi.Seviye == komsu.MinSeviye && o.Benim != null && o.Benim.transform.position.x > kapi.X / 100f - 3));
        Tus("J");
        Assert.True(OyunOrtami.Bekle(() => o.Harita.No == komsu.No));
        OyunOrtami.Gor(Metin.Buyuk(komsu.Ad));
        Assert.Equal(komsu.No, Sunucuda("UcusGecit", (p, _) => p.HaritaNo));
        Assert.True(OyunOrtami.Bekle(() => !Ekran.Contains("SONRAKİ GEÇİT")));   // the route's end
        Tus("M");
        OyunOrtami.Konsol.Calistir("tikla ROTAYI KALDIR");
        Assert.Equal(0, o.RotaHedef);
        Assert.DoesNotContain("ROTAYI KALDIR", Ekran);

        // The server's content raises the home sector to level 27: its label on the map follows.
        try
        {
            Sunucuda("UcusGecit", (p, s) =>
            {
                foreach (var parca in s.Durum.IcerikParcalari())
                {
                    int i = parca.Anahtarlar.IndexOf("sektor." + ev.No + ".seviye");
                    if (i >= 0) parca.Degerler[i] = 27;
                    parca.Surum++;
                    s.Gonder(p, parca);
                }
                return 0;
            });
            OyunOrtami.Gor("27+");
        }
        finally { Icerik.Uygula(null); }
    }

}

/// <summary>The rules flight and combat rest on, on a server state of its own whose clock the test moves (no timer, no socket).</summary>
public class UcusKurallariTestleri
{
    sealed class Sahne
    {
        public long Saat = 1_700_000_000_000;
        public readonly Miteria.Sunucu.Oyun O;
        public Sahne() { O = new Miteria.Sunucu.Oyun(new SunucuAyarlari { Port = 0, TikMs = 0, Sessiz = true, Saat = () => Saat }); }

        /// <summary>A new pilot signed in on a link that only queues what the server sends.</summary>
        public (Pilot p, Baglanti b) Pilot(string ad, byte taraf = 1)
        {
            var b = new Baglanti(null, "deneme");
            O.Isle(b, new KayitMesaji { Surum = Protokol.Surum, Ad = ad, Parola = "gizli123", Taraf = taraf });
            b.Al();
            return (O.PilotBul(ad), b);
        }

        public void Ilerle(int ms) { for (int i = 0; i < ms; i += 100) { Saat += 100; O.Tik(Saat); } }

        public (double x, double y) Konum(Nesne n) { n.Konum(Saat, out double x, out double y); return (x, y); }

        /// <summary>Stands the object of the kind nearest to the pilot at x,y (and keeps it from wandering off).</summary>
        public Nesne Koy(Pilot p, NesneTuru tur, int x, int y)
        {
            var h = p.Harita;
            var n = h.Nesneler.Values.Where(k => k.Tur == tur).OrderBy(k => k.Uzaklik(p.Gemi, Saat)).First();
            n.Hareket = HareketDurumu.Duran(x, y, Saat);
            n.GezintiMs = long.MaxValue;
            return n;
        }
    }

    static string Bildirim(System.Collections.Generic.List<Mesaj> l) => string.Join(" | ", l.OfType<BildirimMesaji>().Select(b => b.Metin));

    /// <summary>Runs ticks until the pilot's ship fires; what came meanwhile.</summary>
    static System.Collections.Generic.List<Mesaj> Atisa(Sahne s, Pilot p, Baglanti b, AtisTuru tur, int enCok = 2000)
    {
        var l = new System.Collections.Generic.List<Mesaj>();
        for (int t = 0; t < enCok && !l.OfType<AtisMesaji>().Any(a => a.Saldiran == p.Id && a.AtisTuru == tur && a.Hasar >= 0); t += 100)
        { s.Ilerle(100); l.AddRange(b.Al()); }
        return l;
    }


    [Fact]
    public void GecitUzaktaSeviyeAltindaVeYabanciSektordeGeriCevirir()
    {
        var s = new Sahne();
        var (p, b) = s.Pilot("Gecici");
        var kapi = p.Harita.Tanim.Kapilar.Single(k => k.HedefHarita == 2);
        s.O.Isle(b, new KapiAtlaMesaji());                       // at the station, 16 000 from the gate
        Assert.Equal("Yakında geçit yok; geçide yaklaş.", Bildirim(b.Al()));
        s.O.Dunya.HaritayaGir(p, p.Harita, kapi.X - Dunya.KapiMenzili - 20, kapi.Y);
        b.Al();
        s.O.Isle(b, new KapiAtlaMesaji());                       // just outside the gate's reach
        Assert.Equal("Yakında geçit yok; geçide yaklaş.", Bildirim(b.Al()));
        s.O.Dunya.HaritayaGir(p, p.Harita, kapi.X - Dunya.KapiMenzili + 20, kapi.Y);
        b.Al();
        s.O.Isle(b, new KapiAtlaMesaji());                       // level 1, Bozkır Akıntısı needs 4
        Assert.Equal("Bozkır Akıntısı için 4. seviye gerekir.", Bildirim(b.Al()));
        Assert.Equal(1, p.HaritaNo);
        p.Deneyim = OyunOrtami.SeviyeDeneyimi(4);
        s.O.Isle(b, new KapiAtlaMesaji());
        var l = b.Al();
        Assert.Equal(2, l.OfType<HaritaYukleMesaji>().Single().HaritaNo);
        Assert.Equal((2, kapi.HedefX, kapi.HedefY), (p.HaritaNo, p.X, p.Y));

        // A pilot of another side, in Kurt Geçidi (a war zone of side 1): Bozkır Akıntısı is side 1's inner sector.
        var (d, db) = s.Pilot("Yabanci", 2);
        d.Deneyim = OyunOrtami.SeviyeDeneyimi(10);
        var kurt = s.O.Dunya.HaritaAl(3);
        var donus = kurt.Tanim.Kapilar.Single(k => k.HedefHarita == 2);
        s.O.Dunya.HaritayaGir(d, kurt, donus.X + 100, donus.Y);
        db.Al();
        s.O.Isle(db, new KapiAtlaMesaji());
        Assert.Equal("Bozkır Akıntısı Gökbörü Birliği sektörü; oraya geçemezsin.", Bildirim(db.Al()));
        Assert.Equal(3, d.HaritaNo);
    }

    [Fact]
    public void LazerHasariGeminDegerlerindenMuhimmatBitinceCakmagaSonraYedekIsinaDuser()
    {
        var s = new Sahne();
        var (p, b) = s.Pilot("Lazerci");
        var (x, y) = s.Konum(p.Gemi);
        var npc = s.Koy(p, NesneTuru.Npc, (int)x + 600, (int)y);
        int hasar = GemiDegerleri.Hesapla(p.Hangar, p.AktifGemi, p.Taraf).LazerHasari;
        Cephane.Ayarla(p.Hangar, 5, 1);                          // one Yıldırım left (×2)
        Cephane.Ayarla(p.Hangar, 1, 1);                          // and one Çakmak
        p.Hangar.SeciliLazer = 5;
        s.O.Isle(b, new HedefSecMesaji { Id = npc.Id });
        s.O.Isle(b, new SaldirMesaji { Acik = true });
        b.Al();

        int govde = npc.Govde, kalkan = npc.Kalkan;
        var atis = Atisa(s, p, b, AtisTuru.Lazer).OfType<AtisMesaji>().Single(a => a.Saldiran == p.Id);
        Assert.Equal((int)Math.Round(hasar * 2.0), atis.Hasar);
        int kalkana = (int)Math.Round(atis.Hasar * Savas.KalkanEmme);    // the shield takes 80 %, the hull the rest
        Assert.Equal((kalkan - kalkana, govde - (atis.Hasar - kalkana)), (npc.Kalkan, npc.Govde));
        Assert.Equal(0, Cephane.Adet(p.Hangar, 5));

        var l = Atisa(s, p, b, AtisTuru.Lazer);                  // Yıldırım is out: Çakmak is selected and fires its last one
        Assert.Contains("Yıldırım bitti; Çakmak seçildi.", Bildirim(l));
        Assert.Contains("Çakmak bitti; yedek ışınla ateş ediyorsun.", Bildirim(l));
        Assert.Equal(hasar, l.OfType<AtisMesaji>().Single(a => a.Saldiran == p.Id).Hasar);
        Assert.Equal(1, p.Hangar.SeciliLazer);

        l = Atisa(s, p, b, AtisTuru.Lazer);                      // nothing left: the backup beam at a quarter
        Assert.Equal((int)Math.Round(hasar * Icerik.Simdi.Tempo.YedekIsinCarpani), l.OfType<AtisMesaji>().Single(a => a.Saldiran == p.Id).Hasar);

        // A member fires at half the interval.
        long son = s.Saat;
        p.Hangar.UyelikBitisMs = s.Saat + 3_600_000;
        Atisa(s, p, b, AtisTuru.Lazer);
        Assert.Equal(Icerik.Simdi.Tempo.AralikMs(true, p.Degerler.AtisAralikCarpani), s.Saat - son);
        Assert.True(s.Saat - son < Icerik.Simdi.Tempo.AralikMs(false, p.Degerler.AtisAralikCarpani));
    }

    [Fact]
    public void RoketVeMayinHedefMenzilBeklemeStokVeGuvenliBolgeyeBakar()
    {
        var s = new Sahne();
        var (p, b) = s.Pilot("Roketci");
        var (x, y) = s.Konum(p.Gemi);
        var roketAt = new MuhimmatKullanMesaji { Islem = MuhimmatIslemTuru.RoketAt };
        var sapan = MuhimmatTanimi.Bul(23);
        s.O.Isle(b, roketAt);
        Assert.Equal("Roket için saldırılabilir bir hedefe kilitlen.", Bildirim(b.Al()));
        var npc = s.Koy(p, NesneTuru.Npc, (int)x + Savas.FuzeMenzili + 100, (int)y);
        s.O.Isle(b, new HedefSecMesaji { Id = npc.Id });
        s.O.Isle(b, roketAt);
        Assert.Equal("Hedef roket menzilinin dışında.", Bildirim(b.Al()));

        npc.Hareket = HareketDurumu.Duran((int)x + 1000, (int)y, s.Saat);
        int kalkan = npc.Kalkan, govde = npc.Govde;
        s.O.Isle(b, roketAt);
        s.O.Isle(b, roketAt);                                    // at once again
        var l = b.Al();
        Assert.Equal(-1, l.OfType<AtisMesaji>().Single().Hasar);  // in flight
        Assert.Equal("Roket henüz hazır değil.", Bildirim(l));
        Assert.Equal(Icerik.Simdi.MuhimmatAyar.BaslangicSapan - 1, Cephane.Adet(p.Hangar, 23));
        s.Ilerle(sapan.UcusMs);
        var vurus = b.Al().OfType<AtisMesaji>().Single();
        Assert.Equal(sapan.Hasar, vurus.Hasar);
        Assert.Equal(kalkan + govde - sapan.Hasar, npc.Kalkan + npc.Govde);
        Cephane.Ayarla(p.Hangar, 23, 0);
        s.Ilerle(sapan.BeklemeMs);
        s.O.Isle(b, roketAt);
        Assert.Equal("Roketin kalmadı. Mağazadan al.", Bildirim(b.Al()));

        var mayinBirak = new MuhimmatKullanMesaji { Islem = MuhimmatIslemTuru.MayinBirak };
        s.O.Isle(b, mayinBirak);                                 // at the station
        Assert.Equal("Güvenli bölgeye mayın bırakılmaz.", Bildirim(b.Al()));
        var h = p.Harita.Tanim;
        s.O.Dunya.HaritayaGir(p, p.Harita, h.IstasyonX + Savas.GuvenliBolgeYaricapi + 800, h.IstasyonY);
        s.O.Isle(b, mayinBirak);
        s.O.Isle(b, mayinBirak);
        Assert.Equal("Mayın henüz hazır değil.", Bildirim(b.Al()));
        Assert.Equal(Icerik.Simdi.MuhimmatAyar.BaslangicKapan - 1, Cephane.Adet(p.Hangar, 41));
        var mayin = p.Harita.Nesneler.Values.Single(n => n.Tur == NesneTuru.Mayin);
        var kurban = s.Koy(p, NesneTuru.Npc, h.IstasyonX + Savas.GuvenliBolgeYaricapi + 800, h.IstasyonY + 300);
        s.Ilerle(Dunya.MayinKurulmaMs + 200);                    // armed after 1.5 s, then it goes off under the NPC
        l = b.Al();
        Assert.Contains(l.OfType<AtisMesaji>(), a => a.Saldiran == mayin.Id && a.Hedef == kurban.Id && a.Hasar == MuhimmatTanimi.Bul(41).Hasar);
        Assert.Contains(l.OfType<OlduMesaji>(), o => o.Id == kurban.Id);
        Assert.DoesNotContain(mayin.Id, p.Harita.Nesneler.Keys);
    }

    [Fact]
    public void YeteneklerBeklemeyeUyarEtkileriniVerir()
    {
        var s = new Sahne();
        var (p, b) = s.Pilot("Yetenekli");
        var n = p.Gemi;
        var (x, y) = s.Konum(n);
        s.O.Isle(b, new HareketEtMesaji { X = (int)x + 3000, Y = (int)y });
        s.Ilerle(100);
        var (x0, _) = s.Konum(n);
        s.O.Isle(b, new YetenekKullanMesaji { No = Yetenek.Itki });         // a jump of 480 along the heading
        Assert.Equal(x0 + Savas.ItkiMesafesi, s.Konum(n).x, 1.0);
        long hazir = s.Saat + YetenekTanimi.Bul(Yetenek.Itki).BeklemeMs;
        Assert.Equal(hazir, b.Al().OfType<YetenekDurumuMesaji>().Single().HazirMs);
        var (x1, _) = s.Konum(n);
        s.O.Isle(b, new YetenekKullanMesaji { No = Yetenek.Itki });         // still cooling down: the same ready time, no jump
        Assert.Equal(hazir, b.Al().OfType<YetenekDurumuMesaji>().Single().HazirMs);
        Assert.Equal(x1, s.Konum(n).x, 1.0);

        n.Kalkan = 100; n.SonHasarMs = s.Saat;
        s.O.Isle(b, new YetenekKullanMesaji { No = Yetenek.KalkanDalgasi });
        Assert.Equal(100 + (int)Math.Round(n.MaxKalkan * Dunya.KalkanDalgasiOrani), n.Kalkan);
        n.Govde = 1000;
        s.O.Isle(b, new YetenekKullanMesaji { No = Yetenek.OnarimSurusu });  // 6 % of the hull a second
        s.Ilerle(1000);
        Assert.Equal(1000 + (int)Math.Round(n.MaxGovde * Dunya.OnarimSurusuSaniyede), n.Govde);
        s.O.Isle(b, new YetenekKullanMesaji { No = Yetenek.FuzeSalvosu });   // no target: nothing fired, no cooldown
        Assert.Equal(0, p.YetenekHazirMs[(int)Yetenek.FuzeSalvosu]);
        b.Al();

        // EMP: whoever is locked on the pilot lets go and cannot lock again for a while.
        var (a, ab) = s.Pilot("Kilitci");
        s.O.Dunya.HaritayaGir(a, p.Harita, (int)s.Konum(n).x + 300, (int)y);
        s.O.Isle(ab, new HedefSecMesaji { Id = n.Id });
        Assert.Equal(n.Id, a.Gemi.Hedef);
        ab.Al();
        s.O.Isle(b, new YetenekKullanMesaji { No = Yetenek.Emp });
        Assert.Equal(0, a.Gemi.Hedef);
        Assert.Equal(0, ab.Al().OfType<KilitDurumuMesaji>().Last().HedefId);
        s.O.Isle(ab, new HedefSecMesaji { Id = n.Id });
        Assert.Equal(0, a.Gemi.Hedef);
        s.Ilerle(Savas.EmpKilitEngeliMs);
        s.O.Isle(ab, new HedefSecMesaji { Id = n.Id });
        Assert.Equal(n.Id, a.Gemi.Hedef);
    }

    [Fact]
    public void KazmaVeKutuMenzildeBaslarUzaklasincaKesilir()
    {
        var s = new Sahne();
        var (p, b) = s.Pilot("Madenci");
        var (x, y) = s.Konum(p.Gemi);
        var kaya = s.Koy(p, NesneTuru.Kaya, (int)x + Dunya.KazmaMenzili + 50, (int)y);
        s.O.Isle(b, new HedefSecMesaji { Id = kaya.Id });
        s.O.Isle(b, new SaldirMesaji { Acik = true });
        s.Ilerle(300);
        Assert.Empty(b.Al().OfType<MadenKazmaMesaji>());         // out of reach: nothing starts
        kaya.Hareket = HareketDurumu.Duran((int)x + 300, (int)y, s.Saat);
        s.Ilerle(100);
        var kazma = b.Al().OfType<MadenKazmaMesaji>().Single();
        Assert.Equal((kaya.Id, s.Saat + Icerik.Simdi.Maden.KazmaMs), (kazma.KayaId, kazma.BitisMs));
        kaya.Hareket = HareketDurumu.Duran((int)x + Dunya.KazmaMenzili + 250, (int)y, s.Saat);
        s.Ilerle(100);
        Assert.Equal(0, b.Al().OfType<MadenKazmaMesaji>().Single().KayaId);   // drifted out: cut off
        kaya.Hareket = HareketDurumu.Duran((int)x + 300, (int)y, s.Saat);
        s.Ilerle(Icerik.Simdi.Maden.KazmaMs + 200);
        var ay = Icerik.Simdi.Maden;
        int m = (int)kaya.Maden;
        Assert.InRange(p.Hangar.Madenler[m], ay.EnAz[m], ay.EnCok[m]);
        Assert.DoesNotContain(kaya.Id, p.Harita.Nesneler.Keys);

        long kredi = p.Kredi;
        var kutu = s.Koy(p, NesneTuru.Kutu, (int)x + Dunya.KutuAlmaMenzili + 50, (int)y);
        s.Ilerle(200);
        Assert.Contains(kutu.Id, p.Harita.Nesneler.Keys);        // just out of reach
        kutu.Hareket = HareketDurumu.Duran((int)x + Dunya.KutuAlmaMenzili - 50, (int)y, s.Saat);
        s.Ilerle(100);
        Assert.DoesNotContain(kutu.Id, p.Harita.Nesneler.Keys);
        Assert.Equal(kredi + kutu.KutuKredi, p.Kredi);
    }
}
