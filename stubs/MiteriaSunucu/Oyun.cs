// Stand-in for the Miteria game server: the whole game state in memory and the dispatch of each
// decoded request to the small class that answers it. Every call here runs under Kilit.
using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class Oyun
{
    public readonly object Kilit = new();
    public readonly SunucuAyarlari Ayarlar;
    public readonly Random Rnd;

    /// <summary>Every pilot ever created, by name (case-insensitive).</summary>
    public readonly Dictionary<string, Pilot> Pilotlar = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>Live instances of the ordinary maps, made on first entry.</summary>
    public readonly Dictionary<int, HaritaOrnegi> Haritalar = new();
    /// <summary>Open rift instances (each its own copy of map 100 + tier).</summary>
    public readonly List<HaritaOrnegi> Yariklar = new();
    public readonly List<Klan> Klanlar = new();
    public readonly List<Baglanti> Baglantilar = new();
    public readonly List<string> Sikayetler = new();
    public readonly List<string> HataRaporlari = new();
    public readonly List<string> Siparisler = new();

    public readonly Hesaplar Hesap;
    public readonly Dunya Dunya;
    public readonly Ilerleme Ilerleme;
    public readonly HangarIsleri HangarIs;
    public readonly SosyalIsler SosyalIs;
    public readonly MagazaIsleri MagazaIs;
    public readonly Durumlar Durum;

    private int _sonPilotId;
    private int _sonNesneId = 1_000_000;
    private long _sonSaniyelik;
    private bool? _akinAcik;

    public Oyun(SunucuAyarlari ayarlar)
    {
        Ayarlar = ayarlar;
        Rnd = new Random(ayarlar.Tohum);
        Hesap = new Hesaplar(this);
        Dunya = new Dunya(this);
        Ilerleme = new Ilerleme(this);
        HangarIs = new HangarIsleri(this);
        SosyalIs = new SosyalIsler(this);
        MagazaIs = new MagazaIsleri(this);
        Durum = new Durumlar(this);
    }

    public long Simdi => Ayarlar.Saat();
    public int CevrimiciSayisi => Pilotlar.Values.Count(p => p.Cevrimici);
    public IEnumerable<Pilot> Cevrimiciler => Pilotlar.Values.Where(p => p.Cevrimici);
    public int YeniPilotId() => ++_sonPilotId;
    public int YeniNesneId() => ++_sonNesneId;

    public Pilot PilotBul(string ad) => ad != null && Pilotlar.TryGetValue(ad.Trim(), out var p) ? p : null;
    public Pilot PilotBul(int id) => Pilotlar.Values.FirstOrDefault(p => p.Id == id);

    public void Yaz(string satir)
    {
        if (Ayarlar.Gunluk != null) Ayarlar.Gunluk(satir);
        else if (!Ayarlar.Sessiz) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + satir);
    }

    // ---------- sending ----------
    public void Gonder(Pilot p, Mesaj m) => p?.Baglanti?.Gonder(m);
    public void HerkeseGonder(Mesaj m) { foreach (var b in Baglantilar) if (b.Pilot != null) b.Gonder(m); }
    public void HaritayaGonder(HaritaOrnegi h, Mesaj m, Pilot haric = null)
    {
        if (h == null) return;
        foreach (var p in h.Pilotlar) if (p != haric) Gonder(p, m);
    }
    public void Sonuc(Pilot p, bool basarili, string metin) => Gonder(p, new IslemSonucuMesaji { Basarili = basarili, Metin = metin });
    public void Bildir(Pilot p, BildirimTuru t, string metin) => Gonder(p, new BildirimMesaji { BildirimTuru = t, Metin = metin });
    public void Sistem(Pilot p, string metin) =>
        Gonder(p, new SohbetMesaji { Kanal = Kanal.Sistem, Gonderen = "", Metin = metin, ZamanMs = Simdi });

    // ---------- requests ----------
    public void Isle(Baglanti b, Mesaj m)
    {
        switch (m)
        {
            case PingMesaji ping: b.Gonder(new PongMesaji { IstemciMs = ping.IstemciMs, SunucuMs = Simdi }); return;
            case GirisMesaji g: Hesap.Giris(b, g); return;
            case KayitMesaji k: Hesap.Kayit(b, k); return;
            case SosyalGirisMesaji sg: Hesap.SosyalGiris(b, sg); return;
            case SosyalKayitMesaji sk: Hesap.SosyalKayit(b, sk); return;
        }
        var p = b.Pilot;
        if (p == null) return;              // everything else needs a signed-in pilot
        switch (m)
        {
            case HareketEtMesaji h: Dunya.HareketEt(p, h.X, h.Y); break;
            case HedefSecMesaji hs: Dunya.HedefSec(p, hs.Id); break;
            case SaldirMesaji s: Dunya.Saldir(p, s.Acik); break;
            case YetenekKullanMesaji y: Dunya.YetenekKullan(p, y.No); break;
            case KapiAtlaMesaji: Dunya.KapiAtla(p); break;
            case MuhimmatKullanMesaji mk: Dunya.MuhimmatKullan(p, mk.Islem, mk.No); break;
            case HangarIstegiMesaji: Gonder(p, Durum.HangarDurumu(p)); break;
            case HangarIslemiMesaji hi: HangarIs.Isle(p, hi); break;
            case HesapIslemiMesaji hes: Hesap.HesapIslemi(p, hes); break;
            case SohbetGonderMesaji sg: SosyalIs.Sohbet(p, sg); break;
            case GrupIslemiMesaji gi: SosyalIs.Grup(p, gi.Islem, gi.Ad); break;
            case KlanIslemiMesaji ki: SosyalIs.Klan(p, ki.Islem, ki.A, ki.B); break;
            case ArkadasIslemiMesaji ai: SosyalIs.Arkadas(p, ai.Islem, ai.Ad); break;
            case EngelIslemiMesaji ei: SosyalIs.Engel(p, ei.Islem, ei.Ad); break;
            case SikayetMesaji sm: SosyalIs.Sikayet(p, sm); break;
            case SiralamaIstegiMesaji si: Gonder(p, SosyalIs.Siralama(p, si.SiralamaTuru)); break;
            case KuponKullanMesaji ku: MagazaIs.Kupon(p, ku.Kod); break;
            case SiparisOlusturMesaji so: MagazaIs.Siparis(p, so.Paket); break;
            case MagazaMakbuzMesaji mm: MagazaIs.Makbuz(p, mm); break;
            // Messages only a server sends are ignored when a client sends them.
        }
    }

    // ---------- signing in and out ----------
    /// <summary>Binds a signed-in pilot to the link and puts the ship on its map.</summary>
    public void OturumAc(Baglanti b, Pilot p, string belirtec)
    {
        if (p.Baglanti != null && p.Baglanti != b)
        {
            // Signed in again elsewhere: the old link is told why and closed.
            var eski = p.Baglanti;
            Cik(p);
            eski.Gonder(new GirisYanitiMesaji { Hata = GirisHatasi.BaskaYerdenGirildi, Ad = p.Ad });
            eski.Pilot = null;
            eski.Kapat();
        }
        if (b.Pilot != null && b.Pilot != p) Cik(b.Pilot);
        b.Pilot = p;
        p.Baglanti = b;
        b.Gonder(new GirisYanitiMesaji
        {
            Hata = GirisHatasi.Yok, BenimId = p.Id, Taraf = p.Taraf, SunucuMs = Simdi, Ad = p.Ad, Belirtec = belirtec,
        });
        Ilerleme.GunlukYenile(p);
        Ilerleme.SezonYenile(p);
        Dunya.DunyayaGir(p);
        Gonder(p, Durum.OyuncuBilgisi(p));
        SosyalIs.DurumDegisti(p);
        Yaz("giriş: " + p.Ad + " (" + b.Uzak + ")");
    }

    /// <summary>The link closed.</summary>
    public void Koptu(Baglanti b)
    {
        var p = b.Pilot;
        if (p == null || p.Baglanti != b) return;
        Cik(p);
        b.Pilot = null;
        Yaz("çıkış: " + p.Ad);
    }

    private void Cik(Pilot p)
    {
        Dunya.DunyadanCik(p);
        p.Baglanti = null;
        SosyalIs.DurumDegisti(p);
    }

    /// <summary>Removes a pilot for good (account deleted).</summary>
    public void PilotuSil(Pilot p)
    {
        var b = p.Baglanti;
        if (b != null) { Cik(p); b.Gonder(new GirisYanitiMesaji { Hata = GirisHatasi.HesapYok, Ad = p.Ad }); b.Pilot = null; b.Kapat(); }
        SosyalIs.Unut(p);
        Pilotlar.Remove(p.Ad);
    }

    // ---------- the world tick ----------
    public void Tik(long simdi)
    {
        Dunya.Tik(simdi);
        if (simdi - _sonSaniyelik >= 1000)
        {
            bool onSaniye = simdi / 10000 != _sonSaniyelik / 10000;
            _sonSaniyelik = simdi;
            SosyalIs.GruplariYenile();
            foreach (var p in Cevrimiciler.ToList())
                if (Ilerleme.GunlukYenile(p)) Gonder(p, Durum.HangarDurumu(p));
            if (onSaniye) HerkeseGonder(Durum.GalaksiDurumu());
            bool akin = Durum.AkinAcik(simdi, out _, out _);
            if (_akinAcik.HasValue && _akinAcik != akin) { HerkeseGonder(Durum.EtkinlikDurumu()); HerkeseGonder(Durum.EtkinlikListesi()); }
            _akinAcik = akin;
        }
    }
}
