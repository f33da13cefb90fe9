// Stand-in for the Miteria game server: the world. Map instances from HaritaTanimi (gates, NPC
// spawns, rocks), the pilot's ship (GemiDegerleri), sign-in/out, movement, locking, attack on/off,
// gates, skills (YetenekTanimi) and ammunition use. Combat is in Dunya.Savas.cs, the tick (NPCs,
// mining, boxes, mines, regen) in Dunya.Tik.cs, rifts in Dunya.Yarik.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed partial class Dunya
{
    public const int KazmaMenzili = 500;
    public const int KutuAlmaMenzili = 200;
    public const int KapiMenzili = 500;
    public const int IstasyonMenzili = 1200;
    public const int KutuOmruMs = 120_000;
    public const int SerbestKutuAraMs = 30_000;
    public const int MayinKurulmaMs = 1500, MayinOmruMs = 90_000;
    public const double OnarimSurusuSaniyede = 0.06;    // 30 % over 5 s (YetenekTanimi text)
    public const int OnarimSurusuMs = 5000;
    public const double KalkanDalgasiOrani = 0.35;

    private readonly Oyun _o;
    public Dunya(Oyun o) { _o = o; }
    private Random Rnd => _o.Rnd;

    // ---------- maps ----------
    /// <summary>The live instance of an ordinary map, filled from its definition on first use.</summary>
    public HaritaOrnegi HaritaAl(int no)
    {
        if (_o.Haritalar.TryGetValue(no, out var h)) return h;
        var tanim = HaritaTanimi.Bul(no);
        if (tanim == null || tanim.Yarik) return null;
        h = new HaritaOrnegi(tanim) { SonTikMs = _o.Simdi };
        _o.Haritalar[no] = h;
        foreach (var d in tanim.Npcler)
        {
            var tur = NpcTuru.Bul(d.Tur);
            if (tur == null) continue;
            int adet = Math.Max(1, (int)Math.Round(d.Adet * tanim.Yogunluk));
            for (int i = 0; i < adet; i++) Ekle(h, NpcOlustur(h, tur, d.X, d.Y, d.Yaricap, false));
        }
        foreach (var k in tanim.Kayalar)
            for (int i = 0; i < k.Adet; i++) KayaDogur(h, k.Maden, k.X, k.Y, k.Yaricap);
        if (tanim.Npcler.Length > 0)
        {
            int kutu = (int)Math.Round(4 * tanim.KutuCarpani);
            for (int i = 0; i < kutu; i++) SerbestKutu(h, tanim.Genislik / 2, tanim.Yukseklik / 2, Math.Min(tanim.Genislik, tanim.Yukseklik) / 2);
        }
        return h;
    }

    private void RastgeleNokta(HaritaOrnegi h, int cx, int cy, int r, out int x, out int y)
    {
        double a = Rnd.NextDouble() * Math.PI * 2, u = Math.Sqrt(Rnd.NextDouble()) * r;
        x = Math.Clamp((int)(cx + Math.Cos(a) * u), 200, h.Tanim.Genislik - 200);
        y = Math.Clamp((int)(cy + Math.Sin(a) * u), 200, h.Tanim.Yukseklik - 200);
    }

    public void Ekle(HaritaOrnegi h, Nesne n)
    {
        n.Kirli = false;
        h.Nesneler[n.Id] = n;
        _o.HaritayaGonder(h, n.Dogdu(_o.Simdi));
    }

    public void Kaldir(HaritaOrnegi h, Nesne n)
    {
        if (!h.Nesneler.Remove(n.Id)) return;
        _o.HaritayaGonder(h, new NesneSilindiMesaji { Id = n.Id });
        KilitleriBirak(h, n.Id);
    }

    /// <summary>Everyone locked on id lets go (the object left, died or used EMP).</summary>
    private void KilitleriBirak(HaritaOrnegi h, int id)
    {
        foreach (var o in h.Nesneler.Values)
        {
            if (o.Hedef != id) continue;
            o.Hedef = 0; o.Saldiriyor = false;
            if (o.Pilot != null)
            {
                if (o.Pilot.KazilanKaya != 0) KazmaKes(o.Pilot);
                _o.Gonder(o.Pilot, new KilitDurumuMesaji { HedefId = 0, Saldiriyor = false });
            }
        }
    }

    public Nesne NpcOlustur(HaritaOrnegi h, NpcTuru tur, int cx, int cy, int r, bool yarik)
    {
        RastgeleNokta(h, cx, cy, r, out int x, out int y);
        long t = _o.Simdi;
        return new Nesne
        {
            Id = _o.YeniNesneId(), Tur = NesneTuru.Npc, Sinif = tur.No, Taraf = (byte)Taraf.Karanlik, Seviye = tur.Seviye,
            Ad = tur.Ad, Govde = tur.Govde, MaxGovde = tur.Govde, Kalkan = tur.Kalkan, MaxKalkan = tur.Kalkan, Hiz = tur.Hiz,
            Npc = tur, DogumX = cx, DogumY = cy, DogumR = r, Hareket = HareketDurumu.Duran(x, y, t), YarikNpc = yarik,
            GezintiMs = t + 2000 + Rnd.Next(8000),
        };
    }

    private void KayaDogur(HaritaOrnegi h, Maden m, int cx, int cy, int r)
    {
        RastgeleNokta(h, cx, cy, r, out int x, out int y);
        Ekle(h, new Nesne
        {
            Id = _o.YeniNesneId(), Tur = NesneTuru.Kaya, Sinif = (ushort)m, Maden = m, Ad = Atolye.MadenAdi(m) + " kayası",
            Govde = 1, MaxGovde = 1, DogumX = cx, DogumY = cy, DogumR = r, Hareket = HareketDurumu.Duran(x, y, _o.Simdi),
        });
    }

    private Nesne KutuDogur(HaritaOrnegi h, int x, int y, long kredi, int[] maden, int cakmak, long bitis)
    {
        var n = new Nesne
        {
            Id = _o.YeniNesneId(), Tur = NesneTuru.Kutu, Ad = "Kargo kutusu", Govde = 1, MaxGovde = 1,
            Hareket = HareketDurumu.Duran(x, y, _o.Simdi), KutuKredi = kredi, KutuMaden = maden, KutuCakmak = cakmak, BitisMs = bitis,
        };
        Ekle(h, n);
        return n;
    }

    /// <summary>A loose cargo box of the map: what the map's first NPC kind would drop as a box.</summary>
    private void SerbestKutu(HaritaOrnegi h, int cx, int cy, int r)
    {
        var tur = NpcTuru.Bul(h.Tanim.Npcler[0].Tur);
        var ay = Icerik.Simdi.Maden;
        RastgeleNokta(h, cx, cy, r, out int x, out int y);
        var n = KutuDogur(h, x, y, (long)(tur.Kredi * ay.KutuKrediOrani), tur.MadenDususu.Select(m => m * ay.KutuMadenCarpani).ToArray(),
            Icerik.Simdi.MuhimmatAyar.NpcCakmakTaban, 0);
        n.Serbest = true; n.DogumX = cx; n.DogumY = cy; n.DogumR = r;
    }

    private void EvKonumu(Pilot p, out HaritaOrnegi h, out int x, out int y)
    {
        h = HaritaAl(HaritaTanimi.EvHaritasi(p.Taraf));
        x = h.Tanim.IstasyonX + 300; y = h.Tanim.IstasyonY;
    }

    public bool Istasyonda(Pilot p)
    {
        var h = p.Harita; var n = p.Gemi;
        if (h == null || n == null || !h.Tanim.IstasyonVar || h.Yarik != null) return false;
        return n.Uzaklik(h.Tanim.IstasyonX, h.Tanim.IstasyonY, _o.Simdi) <= IstasyonMenzili;
    }

    // ---------- the pilot's ship ----------
    /// <summary>Ship values from GemiDegerleri.Hesapla; fills hull and shield when asked.</summary>
    public void GemiyiKur(Pilot p, bool doldur)
    {
        var n = p.Gemi ??= new Nesne { Id = p.Id, Tur = NesneTuru.Oyuncu, Pilot = p };
        p.Hangar.YuvalariUyar();
        var d = p.Degerler = GemiDegerleri.Hesapla(p.Hangar, p.AktifGemi, p.Taraf);
        n.Sinif = p.AktifGemi; n.Taraf = p.Taraf; n.Seviye = (byte)p.Seviye; n.Ad = p.Ad;
        n.MaxGovde = d.Govde; n.MaxKalkan = d.Kalkan; n.Hiz = d.Hiz;
        if (doldur) { n.Govde = n.MaxGovde; n.Kalkan = n.MaxKalkan; }
        n.Govde = Math.Clamp(n.Govde, 0, n.MaxGovde);
        n.Kalkan = Math.Clamp(n.Kalkan, 0, n.MaxKalkan);
    }

    /// <summary>After a hangar change: new values, the same path at the new speed, shown to the map.</summary>
    public void GemiGuncelle(Pilot p)
    {
        GemiyiKur(p, false);
        var h = p.Harita; var n = p.Gemi;
        if (h == null || !h.Nesneler.ContainsKey(n.Id)) return;
        long t = _o.Simdi;
        if (!n.Hareket.Bitti(t)) n.Hareket = n.Hareket.YeniHedef(n.Hareket.HedefX, n.Hareket.HedefY, n.EtkinHiz(t), t);
        _o.HaritayaGonder(h, n.Dogdu(t));
    }

    /// <summary>Sign-in: back where the pilot left (or home), hull and shield full.</summary>
    public void DunyayaGir(Pilot p)
    {
        p.DogusMs = 0;
        HaritaOrnegi h = null;
        int x = p.X, y = p.Y;
        var tanim = HaritaTanimi.Bul(p.HaritaNo);
        if (tanim != null && !tanim.Yarik && tanim.MinSeviye <= p.Seviye && (tanim.Taraf == 0 || tanim.Taraf == p.Taraf || tanim.PvP))
            h = HaritaAl(p.HaritaNo);
        if (h == null) EvKonumu(p, out h, out x, out y);
        GemiyiKur(p, true);
        HaritayaGir(p, h, x, y);
    }

    public void DunyadanCik(Pilot p)
    {
        var h = p.Harita;
        if (h == null) return;
        if (p.DogusMs > 0 || h.Yarik != null)
        {
            EvKonumu(p, out var ev, out int ex, out int ey);
            p.HaritaNo = ev.No; p.X = ex; p.Y = ey;
        }
        else
        {
            p.Gemi.Konum(_o.Simdi, out double x, out double y);
            p.HaritaNo = h.No; p.X = (int)x; p.Y = (int)y;
        }
        HaritadanCik(p);
        p.DogusMs = 0;
    }

    private void HaritadanCik(Pilot p)
    {
        var h = p.Harita;
        if (h == null) return;
        h.Pilotlar.Remove(p);
        if (p.Gemi != null) Kaldir(h, p.Gemi);
        if (p.KazilanKaya != 0) KazmaKes(p);
        p.Harita = null;
        if (h.Yarik != null)
        {
            h.Yarik.Katilanlar.Remove(p);
            if (h.Pilotlar.Count == 0) _o.Yariklar.Remove(h);
        }
    }

    /// <summary>Puts the ship on a map: HaritaYukle, then everything on it, and the ship to the others.</summary>
    public void HaritayaGir(Pilot p, HaritaOrnegi h, int x, int y)
    {
        long t = _o.Simdi;
        HaritadanCik(p);
        if (p.Gemi == null) GemiyiKur(p, true);
        var n = p.Gemi;
        x = Math.Clamp(x, 0, h.Tanim.Genislik); y = Math.Clamp(y, 0, h.Tanim.Yukseklik);
        n.Hareket = HareketDurumu.Duran(x, y, t);
        n.Hedef = 0; n.Saldiriyor = false; n.Kirli = false;
        n.Seviye = (byte)p.Seviye;
        p.Harita = h;
        if (h.Yarik == null) { p.HaritaNo = h.No; p.X = x; p.Y = y; }
        h.Pilotlar.Add(p);
        h.Nesneler[n.Id] = n;
        _o.Gonder(p, new HaritaYukleMesaji { HaritaNo = h.No });
        foreach (var o in h.Nesneler.Values) _o.Gonder(p, o.Dogdu(t));
        _o.HaritayaGonder(h, n.Dogdu(t), p);
        if (h.Yarik != null) _o.Gonder(p, YarikDurumu(h));
        else _o.Ilerleme.SektoreGirdi(p, h.No);
    }

    private void Dirilt(Pilot p)
    {
        p.DogusMs = 0;
        var h = p.Harita;
        GemiyiKur(p, true);
        if (h?.Yarik != null && h.Yarik.Sonuc == YarikSonucu.Suruyor && h.Yarik.Can > 0) { HaritayaGir(p, h, 1800, 4000); return; }
        if (h != null && h.Yarik == null && h.Tanim.IstasyonVar) { HaritayaGir(p, h, h.Tanim.IstasyonX + 300, h.Tanim.IstasyonY); return; }
        EvKonumu(p, out var ev, out int x, out int y);
        HaritayaGir(p, ev, x, y);
    }

    // ---------- requests ----------
    private bool Hazir(Pilot p, out HaritaOrnegi h, out Nesne n)
    {
        h = p.Harita; n = p.Gemi;
        return h != null && n != null && p.DogusMs == 0 && h.Nesneler.ContainsKey(n.Id);
    }

    private void HareketBaslat(HaritaOrnegi h, Nesne n, int x, int y, long t)
    {
        n.Konum(t, out double bx, out double by);
        double dx = x - bx, dy = y - by, d = Math.Sqrt(dx * dx + dy * dy);
        if (d > 1) { n.YonX = dx / d; n.YonY = dy / d; }
        n.Hareket = n.Hareket.YeniHedef(x, y, n.EtkinHiz(t), t);
        n.SonHareketMs = t;
        _o.HaritayaGonder(h, new NesneHareketMesaji { Id = n.Id, Hareket = n.Hareket });
    }

    public void HareketEt(Pilot p, int x, int y)
    {
        if (!Hazir(p, out var h, out var n)) return;
        HareketBaslat(h, n, Math.Clamp(x, 0, h.Tanim.Genislik), Math.Clamp(y, 0, h.Tanim.Yukseklik), _o.Simdi);
    }

    public void HedefSec(Pilot p, int id)
    {
        if (!Hazir(p, out var h, out var n)) return;
        var hedef = id == n.Id ? null : h.Bul(id);
        if (hedef == null || hedef.KilitEngeliMs > _o.Simdi)
        {
            if (p.KazilanKaya != 0) KazmaKes(p);
            n.Hedef = 0; n.Saldiriyor = false;
            _o.Gonder(p, new KilitDurumuMesaji { HedefId = 0, Saldiriyor = false });
            return;
        }
        if (n.Hedef != id) { if (p.KazilanKaya != 0) KazmaKes(p); n.Saldiriyor = false; }
        n.Hedef = id;
        _o.Gonder(p, new KilitDurumuMesaji { HedefId = id, Saldiriyor = n.Saldiriyor });
    }

    public void Saldir(Pilot p, bool acik)
    {
        if (!Hazir(p, out var h, out var n)) return;
        if (!acik)
        {
            n.Saldiriyor = false;
            if (p.KazilanKaya != 0) KazmaKes(p);
            _o.Gonder(p, new KilitDurumuMesaji { HedefId = n.Hedef, Saldiriyor = false });
            return;
        }
        var hedef = h.Bul(n.Hedef);
        if (hedef == null) { n.Hedef = 0; n.Saldiriyor = false; _o.Gonder(p, new KilitDurumuMesaji()); return; }
        if (!Saldirilabilir(h, p, hedef, _o.Simdi, out string neden))
        {
            n.Saldiriyor = false;
            _o.Gonder(p, new KilitDurumuMesaji { HedefId = n.Hedef, Saldiriyor = false });
            _o.Bildir(p, BildirimTuru.Uyari, neden);
            return;
        }
        n.Saldiriyor = true;
        _o.Gonder(p, new KilitDurumuMesaji { HedefId = n.Hedef, Saldiriyor = true });
    }

    /// <summary>NPCs and rocks always; a pilot only on a PvP map, of another side, outside the safe zone, both past the new-pilot level.</summary>
    public bool Saldirilabilir(HaritaOrnegi h, Pilot p, Nesne hedef, long t, out string neden)
    {
        neden = null;
        if (hedef.Tur == NesneTuru.Npc || hedef.Tur == NesneTuru.Kaya) return true;
        if (hedef.Tur != NesneTuru.Oyuncu || hedef.Pilot == null) { neden = "Buna saldırılamaz."; return false; }
        var o = hedef.Pilot;
        if (!h.Tanim.PvP) neden = "Bu sektörde pilotlar birbirine saldıramaz.";
        else if (o.Taraf == p.Taraf) neden = "Kendi tarafından bir pilota saldıramazsın.";
        else if (p.Grup != null && p.Grup == o.Grup) neden = "Grup arkadaşına saldıramazsın.";
        else if (p.Seviye < Savas.YeniOyuncuKorumaSeviyesi || o.Seviye < Savas.YeniOyuncuKorumaSeviyesi)
            neden = "Yeni pilot koruması: " + Savas.YeniOyuncuKorumaSeviyesi + ". seviyenin altındakiler pilot savaşına girmez.";
        else
        {
            p.Gemi.Konum(t, out double x, out double y);
            hedef.Konum(t, out double hx, out double hy);
            if (h.GuvenliBolge(x, y) || h.GuvenliBolge(hx, hy)) neden = "Güvenli bölgede saldırı yok.";
        }
        return neden == null;
    }

    public void KapiAtla(Pilot p)
    {
        if (!Hazir(p, out var h, out var n)) return;
        long t = _o.Simdi;
        n.Konum(t, out double x, out double y);
        KapiTanimi? en = null; double enD = double.MaxValue;
        foreach (var k in h.Tanim.Kapilar)
        {
            double d = Math.Sqrt((k.X - x) * (k.X - x) + (k.Y - y) * (k.Y - y));
            if (d <= KapiMenzili && d < enD) { en = k; enD = d; }
        }
        if (en == null) { _o.Bildir(p, BildirimTuru.Uyari, "Yakında geçit yok; geçide yaklaş."); return; }
        var kapi = en.Value;
        if (kapi.HedefHarita == 0) { YariktanCik(p); return; }
        var hedef = HaritaTanimi.Bul(kapi.HedefHarita);
        if (hedef == null) { _o.Bildir(p, BildirimTuru.Uyari, "Bu geçit kapalı."); return; }
        if (hedef.MinSeviye > p.Seviye)
        { _o.Bildir(p, BildirimTuru.Uyari, hedef.Ad + " için " + hedef.MinSeviye + ". seviye gerekir."); return; }
        if (hedef.Taraf != 0 && hedef.Taraf != p.Taraf && !hedef.PvP)
        { _o.Bildir(p, BildirimTuru.Uyari, hedef.Ad + " " + Taraflar.Ad(hedef.Taraf) + " sektörü; oraya geçemezsin."); return; }
        _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = EfektTuru.KapiAtlama, Kaynak = n.Id, X = (int)x, Y = (int)y });
        HaritayaGir(p, HaritaAl(kapi.HedefHarita), kapi.HedefX, kapi.HedefY);
    }

    public void YetenekKullan(Pilot p, Yetenek no)
    {
        var tanim = YetenekTanimi.Bul(no);
        if (tanim == null || (int)no >= p.YetenekHazirMs.Length || !Hazir(p, out var h, out var n)) return;
        long t = _o.Simdi;
        if (t < p.YetenekHazirMs[(int)no]) { _o.Gonder(p, new YetenekDurumuMesaji { No = no, HazirMs = p.YetenekHazirMs[(int)no] }); return; }
        var sinif = GemiSinifi.Bul(p.AktifGemi);
        n.Konum(t, out double x, out double y);
        EfektTuru efekt;
        switch (no)
        {
            case Yetenek.Itki:
            {
                int nx = Math.Clamp((int)(x + n.YonX * Savas.ItkiMesafesi), 0, h.Tanim.Genislik);
                int ny = Math.Clamp((int)(y + n.YonY * Savas.ItkiMesafesi), 0, h.Tanim.Yukseklik);
                bool gidiyordu = !n.Hareket.Bitti(t);
                var hedefX = n.Hareket.HedefX; var hedefY = n.Hareket.HedefY;
                n.Hareket = HareketDurumu.Duran(nx, ny, t);
                if (gidiyordu && Math.Abs(hedefX - nx) + Math.Abs(hedefY - ny) > Savas.ItkiMesafesi)
                    n.Hareket = n.Hareket.YeniHedef(hedefX, hedefY, n.EtkinHiz(t), t);
                n.KacinmaBitisMs = t + Savas.ItkiKacinmaMs;
                _o.HaritayaGonder(h, new NesneHareketMesaji { Id = n.Id, Hareket = n.Hareket });
                efekt = EfektTuru.Itki;
                break;
            }
            case Yetenek.KalkanDalgasi:
                n.Kalkan = Math.Min(n.MaxKalkan, n.Kalkan + (int)Math.Round(n.MaxKalkan * KalkanDalgasiOrani));
                n.Kirli = true;
                efekt = EfektTuru.KalkanDalgasi;
                break;
            case Yetenek.OnarimSurusu:
                p.OnarimBitisMs = t + OnarimSurusuMs;
                efekt = EfektTuru.Onarim;
                break;
            case Yetenek.FuzeSalvosu:
                if (!RoketAt(p, t, false, 3)) return;     // no cooldown when nothing was fired
                efekt = 0;
                break;
            case Yetenek.Emp:
                n.KilitEngeliMs = t + Savas.EmpKilitEngeliMs;
                KilitleriBirak(h, n.Id);
                efekt = EfektTuru.Emp;
                break;
            default: return;
        }
        int bekleme = no == Yetenek.Itki ? (int)(tanim.BeklemeMs * sinif.ItkiBeklemeCarpani) : tanim.BeklemeMs;
        p.YetenekHazirMs[(int)no] = t + bekleme;
        _o.Gonder(p, new YetenekDurumuMesaji { No = no, HazirMs = t + bekleme });
        if (efekt != 0) _o.HaritayaGonder(h, new EfektMesaji { EfektTuru = efekt, Kaynak = n.Id, X = (int)x, Y = (int)y });
    }

    public void MuhimmatKullan(Pilot p, MuhimmatIslemTuru islem, ushort no)
    {
        var hg = p.Hangar;
        long t = _o.Simdi;
        switch (islem)
        {
            case MuhimmatIslemTuru.Sec:
            {
                var m = MuhimmatTanimi.Bul(no);
                if (m == null) _o.Bildir(p, BildirimTuru.Uyari, "Böyle bir mühimmat yok.");
                else if (m.Seviye > p.Seviye) _o.Bildir(p, BildirimTuru.Uyari, m.Ad + " için " + m.Seviye + ". seviye gerekir.");
                else if (Cephane.Adet(hg, no) <= 0) _o.Bildir(p, BildirimTuru.Uyari, m.Ad + " kalmadı. Mağazadan al.");
                else if (m.Tur == MuhimmatTuru.Lazer) hg.SeciliLazer = no;
                else if (m.Tur == MuhimmatTuru.Roket) hg.SeciliRoket = no;
                else hg.SeciliMayin = no;
                break;
            }
            case MuhimmatIslemTuru.RoketAt: RoketAt(p, t, false, 1); return;
            case MuhimmatIslemTuru.MayinBirak: MayinBirak(p, t); return;
            case MuhimmatIslemTuru.OtoRoket:
                hg.OtoRoketKapali = no == 0;
                if (no != 0 && !hg.Uye(t)) _o.Bildir(p, BildirimTuru.Uyari, "Otomatik roket Öncü Üyelik ister.");
                break;
        }
        _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
    }
}
