using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;
using Miteria.Oyun;
using UnityEngine.UIElements;
using Xunit;

namespace Miteria.Tests;

/// <summary>The world layer: name tags over ships, damage numbers from a real attack, the gate prompt.</summary>
[Collection("Oyun")]
public class DunyaKatmaniTestleri(SunucuOrtami ortam)
{
    /// <summary>The texts the world layer shows now (hidden elements and their children left out).</summary>
    static List<string> Dunyada(OyunYoneticisi o)
    {
        var l = new List<string>();
        o.Arayuz.DunyaKatmani.Query<Label>().ForEach(y =>
        {
            for (VisualElement e = y; e != null; e = e.hierarchy.parent) if (e.resolvedStyle.display == DisplayStyle.None) return;
            l.Add(y.text);
        });
        return l;
    }

    /// <summary>Puts the pilot's ship or the nearest unhurt NPC at x,y as the server moves things, and tells the map.</summary>
    int Koy(string ad, bool npc, int x, int y) => OyunOrtami.Sunucuda(ortam.S, s =>
    {
        var p = s.PilotBul(ad); var h = p.Harita; long t = s.Simdi;
        var n = npc ? h.Nesneler.Values.Where(k => k.Tur == NesneTuru.Npc && k.Govde == k.MaxGovde && k.Hedef == 0)
            .OrderBy(k => k.Uzaklik(x, y, t)).First() : p.Gemi;
        n.Hareket = HareketDurumu.Duran(x, y, t);
        n.GezintiMs = long.MaxValue;
        s.HaritayaGonder(h, new NesneHareketMesaji { Id = n.Id, Hareket = n.Hareket });
        return n.Id;
    });

    [Fact]
    public void GemiAdiHasarSayisiVeGecitUyarisiDunyaKatmanindaGorunur()
    {
        const string ad = "DunyaPilotu";
        var o = OyunOrtami.Gir(ortam.S, ad, "-taraf", "3");
        Tuslar.Sifirla();
        var k = OyunOrtami.Konsol;
        var (x, y) = OyunOrtami.Sunucuda(ortam.S, s => { s.PilotBul(ad).Gemi.Konum(s.Simdi, out double px, out double py); return ((int)px, (int)py); });

        // An NPC beside the ship shows its name over it, before anything locks on it; the setting takes it away.
        int npc = Koy(ad, true, x + 400, y - 200);
        Assert.True(OyunOrtami.Bekle(() => o.Bul(npc) != null && Dunyada(o).Contains(o.Bul(npc).Ad)), string.Join(" | ", Dunyada(o)));
        string npcAdi = o.Bul(npc).Ad;
        Assert.Contains(ad, Dunyada(o));
        k.Calistir("tikla AYARLAR");
        k.Calistir("sec \"Gemi adlarını göster\" kapalı");
        k.Calistir("tus Escape");
        Assert.DoesNotContain(npcAdi, Dunyada(o));
        k.Calistir("tikla AYARLAR");
        k.Calistir("sec \"Gemi adlarını göster\" açık");
        k.Calistir("tus Escape");
        Assert.Contains(npcAdi, Dunyada(o));

        // Tab locks the nearest enemy, Space attacks: each hit on it rises as a number over it.
        var vuruslar = new List<string>();
        o.HasarAldi += (g, hasar, bayrak, kalkanli) =>
        { if (g.Id == npc && hasar > 0) vuruslar.Add(Arayuz.Sayi(hasar) + ((bayrak & AtisBayragi.ArkaAci) != 0 ? "!" : "")); };
        k.Calistir("tus Tab");
        Assert.True(OyunOrtami.Bekle(() => o.KilitHedef == npc));
        k.Calistir("tus Space");
        Assert.True(OyunOrtami.Bekle(() => vuruslar.Count > 0 && Dunyada(o).Contains(vuruslar[^1]), 6f), string.Join(" | ", Dunyada(o)));
        k.Calistir("tus Space");

        // At a gate the prompt names where it leads and the key that jumps.
        var kapi = o.Harita.Kapilar[0];
        string beklenen = "GEÇİT → " + Metin.Buyuk(HaritaTanimi.Bul(kapi.HedefHarita).Ad) + " · J";
        Assert.DoesNotContain(beklenen, Dunyada(o));
        Koy(ad, false, kapi.X + 150, kapi.Y);
        Assert.True(OyunOrtami.Bekle(() => Dunyada(o).Contains(beklenen)), string.Join(" | ", Dunyada(o)));
    }
}
