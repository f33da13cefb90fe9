// Stand-in for the Miteria game server: the state it keeps in memory for pilots, groups and clans.
using System;
using System.Collections.Generic;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class Pilot
{
    public int Id;                      // also the id of the pilot's ship object
    public string Ad;
    public byte Taraf;
    public string ParolaTuzu, ParolaOzeti; // null: the pilot has no password (social sign-in only)
    public string Eposta = "";
    public bool EpostaDogru;
    public string GoogleKimlik, GoogleEposta = "", AppleKimlik, AppleEposta = "";
    public readonly HashSet<string> Belirtecler = new();

    public Hangar Hangar = Hangar.Baslangic();
    public ushort AktifGemi = 1;
    public long Deneyim, Kredi = Savas.BaslangicKredisi, Onur, SezonPuani;
    public int SezonNo;

    // where the pilot is (kept while offline)
    public int HaritaNo;
    public int X, Y;

    public Baglanti Baglanti;
    public bool Cevrimici => Baglanti != null;
    public HaritaOrnegi Harita;         // null while offline
    public Nesne Gemi;                  // the ship object while on a map
    public long DogusMs;                // > 0: dead, comes back at this time
    public GemiDegerleri Degerler;      // GemiDegerleri.Hesapla of the active ship

    public readonly HashSet<string> Engellenenler = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<int, ArkadasDurum> Arkadaslar = new();
    public Klan Klan;
    public KlanRolu KlanRolu;
    public Grup Grup;
    public Grup DavetEdenGrup; public string GrupDavetcisi;
    public Klan DavetEdenKlan;
    public readonly HashSet<string> KullanilanKuponlar = new(StringComparer.OrdinalIgnoreCase);
    public readonly HashSet<int> GorulenSektorler = new();

    // combat timers
    public readonly long[] YetenekHazirMs = new long[8];
    public long RoketHazirMs, MayinHazirMs;
    public long OnarimBitisMs;
    public int KazilanKaya;
    public long KazmaBitisMs;

    public int Seviye => SeviyeEgrisi.Seviye(Deneyim, out _, out _);
    public bool Uye(long simdi) => Hangar.Uye(simdi);
    public string KlanEtiketi => Klan?.Etiket ?? "";
}

public sealed class Grup
{
    public readonly List<Pilot> Uyeler = new();
    public Pilot Lider => Uyeler.Count > 0 ? Uyeler[0] : null;
}

public sealed class Klan
{
    public string Etiket, Ad;
    public readonly List<Pilot> Uyeler = new();
}
