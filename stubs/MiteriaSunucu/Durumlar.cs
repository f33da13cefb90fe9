// Stand-in for the Miteria game server: the status replies, each built from the pilot's state,
// the world and Ortak's content (Icerik, Akin, GalaksiAyari …).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class Durumlar
{
    private readonly Oyun _o;
    public Durumlar(Oyun o) { _o = o; }

    /// <summary>Hangar JSON as Unity's JsonUtility reads it: public fields, no properties.</summary>
    public static readonly JsonSerializerOptions JsonAyari = new() { IncludeFields = true, IgnoreReadOnlyProperties = true };

    public HangarDurumuMesaji HangarDurumu(Pilot p) =>
        new() { Json = JsonSerializer.Serialize(p.Hangar, JsonAyari), AktifGemi = p.AktifGemi };

    public MuhimmatDurumuMesaji MuhimmatDurumu(Pilot p)
    {
        var h = p.Hangar;
        var m = new MuhimmatDurumuMesaji
        {
            OtoRoket = h.Uye(_o.Simdi) && !h.OtoRoketKapali,
            SeciliLazer = h.SeciliLazer, SeciliRoket = h.SeciliRoket, SeciliMayin = h.SeciliMayin,
        };
        foreach (var s in h.Muhimmatlar) m.Stok.Add(new MuhimmatStogu { No = s.No, Adet = s.Adet });
        return m;
    }

    public OyuncuBilgisiMesaji OyuncuBilgisi(Pilot p) => new()
    {
        Seviye = (byte)p.Seviye, Deneyim = p.Deneyim, Kredi = p.Kredi, Onur = p.Onur, SezonPuani = p.SezonPuani,
    };

    public HesapDurumuMesaji HesapDurumu(Pilot p) => new() { Eposta = p.Eposta, Dogru = p.EpostaDogru };

    public SosyalDurumuMesaji SosyalDurumu(Pilot p) => new()
    {
        ParolaVar = p.ParolaOzeti != null,
        Google = p.GoogleKimlik != null, GoogleEposta = p.GoogleEposta ?? "",
        Apple = p.AppleKimlik != null, AppleEposta = p.AppleEposta ?? "",
    };

    public EngelDurumuMesaji EngelDurumu(Pilot p)
    {
        var m = new EngelDurumuMesaji();
        m.Adlar.AddRange(p.Engellenenler.OrderBy(a => a, StringComparer.OrdinalIgnoreCase));
        return m;
    }

    public UlcaDurumuMesaji UlcaDurumu(Pilot p) => new()
    {
        Olay = UlcaOlayi.Durum, Kredi = p.Hangar.UlcaKredi,
        Zegronit = p.Hangar.UlcaMaden[0], Kuvarsit = p.Hangar.UlcaMaden[1], Plazmit = p.Hangar.UlcaMaden[2],
    };

    /// <summary>
    /// The live content in chunks: keys and values from Icerik.Alanlar, at most 255 keys and about
    /// 12 KB per frame (the client reads a frame into 16 KB).
    /// </summary>
    public List<IcerikMesaji> IcerikParcalari()
    {
        var anlik = Icerik.Simdi;
        var parcalar = new List<IcerikMesaji>();
        IcerikMesaji m = null;
        int bayt = 0;
        foreach (var alan in Icerik.Alanlar)
        {
            int boy = 2 + Encoding.UTF8.GetByteCount(alan.Anahtar) + 8;
            if (m == null || m.Anahtarlar.Count >= 255 || bayt + boy > 12000)
            {
                m = new IcerikMesaji { Surum = anlik.Surum, Parca = parcalar.Count };
                parcalar.Add(m);
                bayt = 11;
            }
            m.Anahtarlar.Add(alan.Anahtar);
            m.Degerler.Add(alan.Deger(anlik));
            bayt += boy;
        }
        foreach (var p in parcalar) p.ToplamParca = parcalar.Count;
        return parcalar;
    }

    /// <summary>Who is on which sector right now; no side holds the Kut or the Otağ here.</summary>
    public GalaksiDurumuMesaji GalaksiDurumu()
    {
        var g = Icerik.Simdi.Galaksi;
        var m = new GalaksiDurumuMesaji { KutYuzde = (int)Math.Round(g.KutYuzde) };
        foreach (var h in HaritaTanimi.Hepsi)
        {
            if (h.No > 255) continue;
            int n = _o.Haritalar.TryGetValue(h.No, out var o) ? o.Pilotlar.Count(p => p.Cevrimici) : 0;
            m.Sektorler.Add(new SektorDolulugu { No = (byte)h.No, Oyuncu = (ushort)n, Sinir = (ushort)h.OyuncuSiniri, Sira = 0 });
        }
        return m;
    }

    /// <summary>The weekly Karanlık Akını window from Akin.SonrakiBaslangic.</summary>
    public bool AkinAcik(long simdiMs, out long baslangic, out long bitis)
    {
        var simdi = DateTimeOffset.FromUnixTimeMilliseconds(simdiMs).UtcDateTime;
        var b = DateTime.SpecifyKind(Akin.SonrakiBaslangic(simdi), DateTimeKind.Utc);
        baslangic = new DateTimeOffset(b).ToUnixTimeMilliseconds();
        bitis = baslangic + Akin.SureDk * 60_000L;
        return simdiMs >= baslangic && simdiMs < bitis;
    }

    public EtkinlikDurumuMesaji EtkinlikDurumu()
    {
        bool acik = AkinAcik(_o.Simdi, out long b, out long e);
        return new EtkinlikDurumuMesaji { Aktif = acik, Ad = Akin.Ad, Aciklama = Akin.Aciklama, BaslangicUnixMs = b, BitisUnixMs = e };
    }

    public EtkinlikListesiMesaji EtkinlikListesi()
    {
        bool acik = AkinAcik(_o.Simdi, out long b, out long e);
        var c = Icerik.Simdi.Carpan;
        ushort Y(double x) => (ushort)Math.Clamp(Math.Round(x * 100), 0, ushort.MaxValue);
        var m = new EtkinlikListesiMesaji();
        // The raid pays ×1,5 on the current sectors (Akin.Aciklama) on top of the general multipliers.
        m.Etkinlikler.Add(new ZamanliEtkinlik
        {
            Aktif = acik, Ad = Akin.Ad, BaslangicUnixMs = b, BitisUnixMs = e,
            Deneyim = Y(c.Deneyim * 1.5), Kredi = Y(c.Kredi * 1.5), Onur = Y(c.Onur * 1.5), Ganimet = Y(c.Ganimet), Maden = Y(c.Maden),
        });
        return m;
    }
}
