// Stand-in for the Miteria game server: coupons (from a setting), web orders for Magaza.Paketler
// and store receipts. Billing stands in as always unpaid: nothing here ever adds crystals for money.
using System;
using System.Collections.Generic;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class MagazaIsleri
{
    private readonly Oyun _o;
    private Dictionary<string, List<(string Tur, long Miktar)>> _kuponlar;
    private int _sonSiparis;

    public MagazaIsleri(Oyun o) { _o = o; }

    private Dictionary<string, List<(string Tur, long Miktar)>> Kuponlar => _kuponlar ??= _o.Ayarlar.KuponTablosu();

    /// <summary>Kinds: kredi, kristal, deneyim, onur, zegronit, kuvarsit, plazmit, anahtar (Alfa), cakmak.</summary>
    public void Kupon(Pilot p, string kod)
    {
        kod = (kod ?? "").Trim();
        if (!Kuponlar.TryGetValue(kod, out var oduller)) { _o.Sonuc(p, false, "Geçersiz kupon kodu."); return; }
        if (p.KullanilanKuponlar.Contains(kod)) { _o.Sonuc(p, false, "Bu kuponu kullandın."); return; }
        p.KullanilanKuponlar.Add(kod);
        var h = p.Hangar;
        var parca = new List<string>();
        long deneyim = 0, kredi = 0, onur = 0;
        foreach (var (tur, miktar) in oduller)
        {
            switch (tur)
            {
                case "kredi": kredi += miktar; parca.Add(Kultur.Sayi(miktar) + " kredi"); break;
                case "kristal": h.Kristal += miktar; parca.Add(Kultur.Sayi(miktar) + " Kristal"); break;
                case "deneyim": deneyim += miktar; parca.Add(Kultur.Sayi(miktar) + " deneyim"); break;
                case "onur": onur += miktar; parca.Add(Kultur.Sayi(miktar) + " onur"); break;
                case "zegronit": h.Madenler[0] += (int)miktar; parca.Add(miktar + " Zegronit"); break;
                case "kuvarsit": h.Madenler[1] += (int)miktar; parca.Add(miktar + " Kuvarsit"); break;
                case "plazmit": h.Madenler[2] += (int)miktar; parca.Add(miktar + " Plazmit"); break;
                case "anahtar": h.Anahtarlar[0] += (int)miktar; parca.Add(miktar + " Alfa anahtarı"); break;
                case "cakmak": Cephane.Ayarla(h, 1, Cephane.Adet(h, 1) + (int)miktar); parca.Add(Kultur.Sayi(miktar) + " Çakmak"); break;
            }
        }
        _o.Ilerleme.Kazan(p, deneyim, kredi, onur, 0);
        _o.Sonuc(p, true, "Kupon kullanıldı: " + (parca.Count > 0 ? string.Join(", ", parca) : "ödül yok") + ".");
        _o.Gonder(p, _o.Durum.HangarDurumu(p));
        _o.Gonder(p, _o.Durum.MuhimmatDurumu(p));
    }

    /// <summary>An https payment address for that package; paying is not rebuilt, so no crystals follow.</summary>
    public void Siparis(Pilot p, byte paket)
    {
        var k = Magaza.Paket(paket);
        if (k == null) { _o.Gonder(p, new SiparisYanitiMesaji { Basarili = false, Metin = "Böyle bir kristal paketi yok." }); return; }
        string adres = _o.Ayarlar.OdemeAdresi ?? "";
        if (!adres.StartsWith("https://")) { _o.Gonder(p, new SiparisYanitiMesaji { Basarili = false, Metin = "Web siparişi bu sunucuda kapalı." }); return; }
        string no = "S" + (++_sonSiparis).ToString("000000");
        bool ilk = (p.Hangar.IlkAlimlar & (1 << k.No)) == 0;
        string url = adres + (adres.Contains('?') ? "&" : "?") + "siparis=" + no + "&paket=" + k.No
            + "&urun=" + Uri.EscapeDataString(k.MagazaKimligi) + "&pilot=" + Uri.EscapeDataString(p.Ad);
        _o.Siparisler.Add(no + " " + p.Ad + " paket " + k.No);
        _o.Yaz("sipariş " + no + ": " + p.Ad + " · " + Magaza.PaketKristali(k, ilk) + " Kristal · " + Magaza.Fiyat(k.FiyatKurus) + " (ödeme alınmaz)");
        _o.Gonder(p, new SiparisYanitiMesaji
        {
            Basarili = true, Adres = url,
            Metin = Magaza.PaketKristali(k, ilk) + " Kristal · " + Magaza.Fiyat(k.FiyatKurus) + " · sipariş " + no,
        });
    }

    public void Makbuz(Pilot p, MagazaMakbuzMesaji m) =>
        _o.Gonder(p, new MakbuzYanitiMesaji
        {
            Makbuz = m.Makbuz ?? "", Durum = MakbuzDurumu.Kapali,
            Metin = "Mağaza ödemesi bu sunucuda doğrulanmıyor; Kristal eklenmedi.",
        });
}
