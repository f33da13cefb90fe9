// Stand-in for the Miteria game server: rifts (YarikTanimi). A private copy of the rift map, its
// waves, the boss, shared lives, the reward and the way home.
using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed partial class Dunya
{
    // ---------- rifts ----------
    /// <summary>Opens a rift of that tier for the pilot and the group members beside them; null or the reason it can't.</summary>
    public string YarikAc(Pilot p, int kademe)
    {
        var y = YarikTanimi.Bul(kademe);
        if (y == null) return "Böyle bir yarık yok.";
        if (p.Seviye < y.Seviye) return y.Ad + " için " + y.Seviye + ". seviye gerekir.";
        if (!Istasyonda(p)) return "Yarık istasyonun yanında açılır; istasyona dön.";
        if (p.Hangar.Anahtarlar[kademe - 1] <= 0) return y.Ad + " anahtarın yok.";
        var tanim = HaritaTanimi.Bul(y.HaritaNo);
        if (tanim == null) return "Yarık haritası yok.";
        p.Hangar.Anahtarlar[kademe - 1]--;
        long t = _o.Simdi;
        var h = new HaritaOrnegi(tanim) { SonTikMs = t, Yarik = new YarikOrnegi { Tanim = y, SonrakiDalgaMs = t + 3000 } };
        _o.Yariklar.Add(h);
        var giden = new List<Pilot> { p };
        if (p.Grup != null)
            giden.AddRange(p.Grup.Uyeler.Where(u => u != p && u.Cevrimici && u.Harita == p.Harita && u.DogusMs == 0));
        for (int i = 0; i < giden.Count; i++)
        {
            h.Yarik.Katilanlar.Add(giden[i]);
            HaritayaGir(giden[i], h, 1800, 4000 + i * 150);
        }
        _o.Yaz("yarık açıldı: " + y.Ad + " · " + string.Join(", ", giden.Select(g => g.Ad)));
        return null;
    }

    /// <summary>Back to the home station from a rift; false when the pilot is not in one.</summary>
    public bool YariktanCik(Pilot p)
    {
        if (p.Harita?.Yarik == null) return false;
        EvKonumu(p, out var ev, out int x, out int y);
        if (p.DogusMs > 0) { p.DogusMs = 0; GemiyiKur(p, true); }
        HaritayaGir(p, ev, x, y);
        return true;
    }

    public YarikDurumuMesaji YarikDurumu(HaritaOrnegi h)
    {
        var y = h.Yarik;
        return new YarikDurumuMesaji
        {
            Kademe = y.Tanim.Kademe, Dalga = (byte)y.Dalga, ToplamDalga = (byte)y.Tanim.ToplamDalga, Can = (byte)Math.Max(0, y.Can),
            Kalan = (byte)Math.Min(255, h.Nesneler.Values.Count(n => n.YarikNpc)), Sonuc = y.Sonuc, SonrakiDalgaMs = y.SonrakiDalgaMs,
        };
    }

    private void YarikTik(HaritaOrnegi h, long t)
    {
        var y = h.Yarik;
        if (y.Sonuc != YarikSonucu.Suruyor) return;
        if (y.SonrakiDalgaMs > 0)
        {
            if (t < y.SonrakiDalgaMs) return;
            y.SonrakiDalgaMs = 0;
            y.Dalga++;
            if (y.Dalga <= y.Tanim.Dalgalar.Length)
                foreach (var no in y.Tanim.Dalgalar[y.Dalga - 1])
                {
                    var tur = NpcTuru.Bul(no);
                    if (tur != null) Ekle(h, NpcOlustur(h, tur, 8000, 4000, 2500, true));
                }
            else
            {
                var tur = NpcTuru.Bul(y.Tanim.Patron);
                var patron = NpcOlustur(h, tur, 9000, 4000, 300, true);
                patron.MaxGovde = patron.Govde = Math.Max(1, (int)(tur.Govde * y.Tanim.PatronCani));
                patron.MaxKalkan = patron.Kalkan = (int)(tur.Kalkan * y.Tanim.PatronCani);
                Ekle(h, patron);
            }
            _o.HaritayaGonder(h, YarikDurumu(h));
            return;
        }
        if (h.Nesneler.Values.Any(n => n.YarikNpc)) return;
        if (y.Dalga >= y.Tanim.ToplamDalga) { YarikBitti(h, YarikSonucu.Kazanildi, t); return; }
        y.SonrakiDalgaMs = t + y.Tanim.DalgaArasiMs;
        _o.HaritayaGonder(h, YarikDurumu(h));
    }

    private void YarikBitti(HaritaOrnegi h, YarikSonucu sonuc, long t)
    {
        var y = h.Yarik;
        y.Sonuc = sonuc;
        y.SonrakiDalgaMs = 0;
        if (sonuc == YarikSonucu.Kazanildi)
            foreach (var p in y.Katilanlar.Where(k => k.Harita == h).ToList()) _o.Ilerleme.YarikKazanildi(p, y.Tanim);
        else
            foreach (var n in h.Nesneler.Values.Where(n => n.YarikNpc).ToList()) Kaldir(h, n);
        _o.HaritayaGonder(h, YarikDurumu(h));
        if (sonuc == YarikSonucu.Kaybedildi)
            h.Zamanla(t + 3000, () => { foreach (var p in h.Pilotlar.ToList()) YariktanCik(p); });
    }
}
