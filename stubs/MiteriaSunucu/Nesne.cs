// Stand-in for the Miteria game server: what lives on a map (ships, NPCs, rocks, boxes, mines) and
// one live map instance built from its HaritaTanimi.
using System;
using System.Collections.Generic;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class Nesne
{
    public int Id;
    public NesneTuru Tur;
    public ushort Sinif;                // ship class / NPC no / (ushort)Maden / ammunition no
    public byte Taraf, Seviye;
    public string Ad = "";
    public int Govde, MaxGovde, Kalkan, MaxKalkan;
    public HareketDurumu Hareket;
    public int Hiz;

    public Pilot Pilot;                 // player ships
    public NpcTuru Npc;                 // NPCs
    public Maden Maden;                 // rocks

    // where it was spawned (NPCs, rocks, loose boxes come back inside this circle)
    public int DogumX, DogumY, DogumR;
    public bool Serbest;                // a loose box that belongs to the map (not a drop)

    public int Hedef;
    public bool Saldiriyor;
    public long SonAtisMs, SonHasarMs, SonHareketMs, SonDusunceMs;
    public int BagX, BagY;              // where an NPC started its chase
    public long YanmaBitisMs, SonYanmaMs; public int YanmaSaniyede;
    public long YavasBitisMs; public int YavasYuzde;
    public long KilitEngeliMs;          // nobody can lock on before this
    public long KacinmaBitisMs;         // rockets miss before this (Itki)
    public double YonX = 1, YonY;
    public bool Kirli;                  // hull or shield changed since the last DurumToplu
    public double KalkanArtik, GovdeArtik; // fractions of regeneration not yet added
    public long GezintiMs;              // an idle NPC wanders again after this
    public Pilot Yakan;                 // who set it burning

    // boxes
    public long KutuKredi; public int[] KutuMaden = new int[3]; public int KutuCakmak; public long BitisMs;
    // mines
    public Pilot Sahip; public MuhimmatTanimi Muhimmat; public long KurulmaMs;
    // rift waves
    public bool YarikNpc;

    public bool Gemi => Tur == NesneTuru.Oyuncu || Tur == NesneTuru.Npc;

    public void Konum(long t, out double x, out double y) => Hareket.Konum(t, out x, out y);

    public double Uzaklik(Nesne o, long t)
    {
        Konum(t, out double x, out double y);
        o.Konum(t, out double ox, out double oy);
        return Math.Sqrt((x - ox) * (x - ox) + (y - oy) * (y - oy));
    }

    public double Uzaklik(double px, double py, long t)
    {
        Konum(t, out double x, out double y);
        return Math.Sqrt((x - px) * (x - px) + (y - py) * (y - py));
    }

    public int EtkinHiz(long t) => YavasBitisMs > t ? Math.Max(60, Hiz * (100 - YavasYuzde) / 100) : Hiz;

    public NesneDogduMesaji Dogdu(long simdi)
    {
        var m = new NesneDogduMesaji
        {
            Id = Id, NesneTuru = Tur, Sinif = Sinif, Taraf = Taraf, Seviye = Seviye, Ad = Ad ?? "",
            Govde = Govde, MaxGovde = MaxGovde, Kalkan = Kalkan, MaxKalkan = MaxKalkan, Hareket = Hareket,
        };
        if (Pilot != null)
        {
            var h = Pilot.Hangar;
            m.KlanEtiketi = Pilot.KlanEtiketi;
            m.Eslikci = (byte)Math.Min(h.Eslikciler.Count, GemiSinifi.Bul(Sinif).Eslikci);
            m.Dizilim = h.Dizilim;
            m.Boya = h.Boya; m.LazerRengi = h.LazerRengi; m.IzRengi = h.IzRengi;
            m.Oncu = h.Uye(simdi);
        }
        return m;
    }
}

public sealed class HaritaOrnegi
{
    public readonly HaritaTanimi Tanim;
    public int No => Tanim.No;
    public readonly Dictionary<int, Nesne> Nesneler = new();
    public readonly List<Pilot> Pilotlar = new();
    private readonly List<(long Zaman, Action Is)> _bekleyenler = new();
    public YarikOrnegi Yarik;
    public long SonTikMs;

    public HaritaOrnegi(HaritaTanimi t) { Tanim = t; }

    public Nesne Bul(int id) => id != 0 && Nesneler.TryGetValue(id, out var n) ? n : null;

    /// <summary>Runs an action at a later tick (respawns, rocket hits).</summary>
    public void Zamanla(long zaman, Action a) => _bekleyenler.Add((zaman, a));

    public void ZamaniGelenleri(long t)
    {
        if (_bekleyenler.Count == 0) return;
        var gelen = _bekleyenler.FindAll(b => b.Zaman <= t);
        if (gelen.Count == 0) return;
        _bekleyenler.RemoveAll(b => b.Zaman <= t);
        foreach (var b in gelen) b.Is();
    }

    public bool GuvenliBolge(double x, double y) =>
        Tanim.IstasyonVar && (x - Tanim.IstasyonX) * (x - Tanim.IstasyonX) + (y - Tanim.IstasyonY) * (y - Tanim.IstasyonY)
            <= (double)Savas.GuvenliBolgeYaricapi * Savas.GuvenliBolgeYaricapi;
}

/// <summary>A running rift: its tier, wave, shared lives and the pilots that opened it.</summary>
public sealed class YarikOrnegi
{
    public YarikTanimi Tanim;
    public int Dalga;                   // 1-based; ToplamDalga is the boss
    public int Can = YarikTanimi.CanHakki;
    public YarikSonucu Sonuc;
    public long SonrakiDalgaMs;
    public readonly List<Pilot> Katilanlar = new();
}
