// Stand-in for the Miteria game server: chat, groups, clans, friends, block list, reports and the
// season ranking, with Ortak's Sosyal limits and rules. Feedback the client shows in chat goes as
// a Sistem chat line; block and report results as IslemSonucu (the client echoes those in chat).
using System;
using System.Collections.Generic;
using System.Linq;
using Miteria.Ortak;

namespace Miteria.Sunucu;

public sealed class SosyalIsler
{
    private readonly Oyun _o;
    public SosyalIsler(Oyun o) { _o = o; }

    // ---------- chat ----------
    public void Sohbet(Pilot p, SohbetGonderMesaji m)
    {
        string metin = (m.Metin ?? "").Trim();
        if (metin.Length == 0) return;
        if (metin.Length > Sosyal.MesajEnUzun) metin = metin.Substring(0, Sosyal.MesajEnUzun);
        if (metin.StartsWith("/gm", StringComparison.OrdinalIgnoreCase)) { _o.Sistem(p, "Bu sunucuda GM komutu yok."); return; }
        var msg = new SohbetMesaji { Kanal = m.Kanal, Gonderen = p.Ad, KlanEtiketi = p.KlanEtiketi, Metin = metin, Taraf = p.Taraf, ZamanMs = _o.Simdi };
        IEnumerable<Pilot> alicilar;
        switch (m.Kanal)
        {
            case Kanal.Genel: alicilar = _o.Cevrimiciler; break;
            case Kanal.Taraf: alicilar = _o.Cevrimiciler.Where(a => a.Taraf == p.Taraf); break;
            case Kanal.Harita: alicilar = p.Harita?.Pilotlar ?? new List<Pilot> { p }; break;
            case Kanal.Grup:
                if (p.Grup == null) { _o.Sistem(p, "Bir grupta değilsin."); return; }
                alicilar = p.Grup.Uyeler; break;
            case Kanal.Klan:
                if (p.Klan == null) { _o.Sistem(p, "Bir klanda değilsin."); return; }
                alicilar = p.Klan.Uyeler; break;
            case Kanal.Ozel:
            {
                var hedef = _o.PilotBul(m.Hedef);
                if (hedef == null || !hedef.Cevrimici) { _o.Sistem(p, (m.Hedef ?? "") + " çevrimiçi değil."); return; }
                msg.Alici = hedef.Ad;
                alicilar = hedef == p ? new[] { p } : new[] { hedef, p };
                break;
            }
            default: return;
        }
        foreach (var a in alicilar.ToList())
            if (a == p || !a.Engellenenler.Contains(p.Ad)) _o.Gonder(a, msg);
    }

    // ---------- groups ----------
    public GrupDurumuMesaji GrupDurumu(Grup g)
    {
        var m = new GrupDurumuMesaji();
        if (g == null) return m;
        foreach (var u in g.Uyeler)
        {
            var n = u.Gemi;
            bool gorunur = u.Cevrimici && u.Harita != null && n != null && u.DogusMs == 0;
            m.Uyeler.Add(new GrupUyesi
            {
                Ad = u.Ad, GemiId = gorunur ? n.Id : 0, HaritaNo = u.Cevrimici && u.Harita != null ? u.Harita.No : 0, Seviye = (byte)u.Seviye,
                GovdeYuzde = (byte)(gorunur && n.MaxGovde > 0 ? n.Govde * 100 / n.MaxGovde : 0),
                KalkanYuzde = (byte)(gorunur && n.MaxKalkan > 0 ? n.Kalkan * 100 / n.MaxKalkan : 0),
                Lider = u == g.Lider,
            });
        }
        return m;
    }

    private void GrupYenile(Grup g)
    {
        var m = GrupDurumu(g);
        foreach (var u in g.Uyeler) _o.Gonder(u, m);
    }

    /// <summary>Once a second: members see each other's hull, shield and sector.</summary>
    public void GruplariYenile()
    {
        foreach (var g in _o.Cevrimiciler.Select(p => p.Grup).Where(g => g != null).Distinct().ToList()) GrupYenile(g);
    }

    private void GruptanCik(Pilot p)
    {
        var g = p.Grup;
        if (g == null) return;
        g.Uyeler.Remove(p);
        p.Grup = null;
        _o.Gonder(p, new GrupDurumuMesaji());
        if (g.Uyeler.Count == 1)
        {
            var son = g.Uyeler[0];
            g.Uyeler.Clear();
            son.Grup = null;
            _o.Gonder(son, new GrupDurumuMesaji());
            _o.Sistem(son, "Grup dağıldı.");
        }
        else GrupYenile(g);
    }

    public void Grup(Pilot p, GrupIslemTuru islem, string ad)
    {
        switch (islem)
        {
            case GrupIslemTuru.Davet:
            {
                var h = _o.PilotBul(ad);
                string neden = h == null ? (ad ?? "") + " adında bir pilot yok."
                    : h == p ? "Kendini davet edemezsin."
                    : !h.Cevrimici ? h.Ad + " çevrimiçi değil."
                    : h.Grup != null ? h.Ad + " zaten bir grupta."
                    : h.Taraf != p.Taraf ? "Grup yalnız aynı taraftan pilotlarla kurulur."
                    : h.Engellenenler.Contains(p.Ad) ? h.Ad + " davetini almıyor."
                    : p.Grup != null && p.Grup.Lider != p ? "Yalnız grup lideri davet eder."
                    : p.Grup != null && p.Grup.Uyeler.Count >= Sosyal.GrupEnCok ? "Grup dolu (" + Sosyal.GrupEnCok + ")."
                    : null;
                if (neden != null) { _o.Sistem(p, neden); return; }
                if (p.Grup == null) { p.Grup = new Grup(); p.Grup.Uyeler.Add(p); GrupYenile(p.Grup); }
                h.DavetEdenGrup = p.Grup; h.GrupDavetcisi = p.Ad;
                _o.Gonder(h, new DavetMesaji { DavetTuru = DavetTuru.Grup, Gonderen = p.Ad, Ek = "" });
                _o.Sistem(p, h.Ad + " gruba davet edildi.");
                return;
            }
            case GrupIslemTuru.Kabul:
            {
                var g = p.DavetEdenGrup;
                p.DavetEdenGrup = null;
                if (g == null) { _o.Sistem(p, "Bekleyen bir grup davetin yok."); return; }
                if (g.Uyeler.Count == 0) { _o.Sistem(p, "O grup dağılmış."); return; }
                if (g.Uyeler.Count >= Sosyal.GrupEnCok) { _o.Sistem(p, "Grup dolu."); return; }
                if (p.Grup == g) return;
                GruptanCik(p);
                g.Uyeler.Add(p);
                p.Grup = g;
                GrupYenile(g);
                foreach (var u in g.Uyeler) if (u != p) _o.Sistem(u, p.Ad + " gruba katıldı.");
                return;
            }
            case GrupIslemTuru.Reddet:
            {
                var davetci = _o.PilotBul(p.GrupDavetcisi);
                p.DavetEdenGrup = null;
                if (davetci != null) _o.Sistem(davetci, p.Ad + " grup davetini reddetti.");
                return;
            }
            case GrupIslemTuru.Ayril:
                if (p.Grup == null) { _o.Sistem(p, "Bir grupta değilsin."); return; }
                foreach (var u in p.Grup.Uyeler) if (u != p) _o.Sistem(u, p.Ad + " gruptan ayrıldı.");
                GruptanCik(p);
                return;
            case GrupIslemTuru.At:
            {
                var h = _o.PilotBul(ad);
                if (p.Grup == null || p.Grup.Lider != p) { _o.Sistem(p, "Yalnız grup lideri çıkarır."); return; }
                if (h == null || h == p || h.Grup != p.Grup) { _o.Sistem(p, (ad ?? "") + " grubunda değil."); return; }
                GruptanCik(h);
                _o.Sistem(h, "Gruptan çıkarıldın.");
                return;
            }
        }
    }

    // ---------- clans ----------
    public KlanDurumuMesaji KlanDurumu(Pilot p)
    {
        var m = new KlanDurumuMesaji();
        var k = p.Klan;
        if (k == null) return m;
        m.Etiket = k.Etiket; m.Ad = k.Ad; m.Rolum = p.KlanRolu;
        foreach (var u in k.Uyeler.OrderByDescending(u => u.KlanRolu).ThenBy(u => u.Ad, StringComparer.OrdinalIgnoreCase))
            m.Uyeler.Add(new KlanUyesi { Ad = u.Ad, Rol = u.KlanRolu, Cevrimici = u.Cevrimici, Seviye = (byte)u.Seviye });
        return m;
    }

    private void KlanYenile(Klan k) { foreach (var u in k.Uyeler) _o.Gonder(u, KlanDurumu(u)); }

    private void KlandanCik(Pilot p)
    {
        var k = p.Klan;
        if (k == null) return;
        bool liderdi = p.KlanRolu == KlanRolu.Lider;
        k.Uyeler.Remove(p);
        p.Klan = null; p.KlanRolu = KlanRolu.Uye;
        _o.Gonder(p, KlanDurumu(p));
        _o.Dunya.GemiGuncelle(p);
        if (k.Uyeler.Count == 0) { _o.Klanlar.Remove(k); return; }
        if (liderdi)
        {
            var yeni = k.Uyeler.OrderByDescending(u => u.KlanRolu).First();
            yeni.KlanRolu = KlanRolu.Lider;
            _o.Sistem(yeni, "Artık [" + k.Etiket + "] klanının liderisin.");
        }
        KlanYenile(k);
    }

    public void Klan(Pilot p, KlanIslemTuru islem, string a, string b)
    {
        a = (a ?? "").Trim(); b = (b ?? "").Trim();
        var k = p.Klan;
        switch (islem)
        {
            case KlanIslemTuru.Bilgi: _o.Gonder(p, KlanDurumu(p)); return;
            case KlanIslemTuru.Kur:
            {
                string neden = k != null ? "Zaten bir klandasın."
                    : !Sosyal.KlanEtiketiGecerli(a) ? "Klan etiketi 2-4 harf ya da rakam olmalı."
                    : !Sosyal.KlanAdiGecerli(b) ? "Klan adı 3-24 karakter olmalı: harf, rakam, boşluk, - ya da _."
                    : _o.Klanlar.Any(x => x.Etiket == a.Buyuk()) ? "[" + a.Buyuk() + "] etiketi alınmış."
                    : _o.Klanlar.Any(x => x.Ad.Equals(b, StringComparison.OrdinalIgnoreCase)) ? b + " adı alınmış."
                    : p.Kredi < Sosyal.KlanBedeli ? "Klan kurmak " + Kultur.Sayi(Sosyal.KlanBedeli) + " kredi ister."
                    : null;
                if (neden != null) { _o.Sistem(p, neden); _o.Gonder(p, KlanDurumu(p)); return; }
                p.Kredi -= Sosyal.KlanBedeli;
                k = new Klan { Etiket = a.Buyuk(), Ad = b };
                k.Uyeler.Add(p);
                _o.Klanlar.Add(k);
                p.Klan = k; p.KlanRolu = KlanRolu.Lider;
                _o.Gonder(p, KlanDurumu(p));
                _o.Gonder(p, _o.Durum.OyuncuBilgisi(p));
                _o.Dunya.GemiGuncelle(p);
                _o.Sistem(p, "[" + k.Etiket + "] " + k.Ad + " kuruldu: -" + Kultur.Sayi(Sosyal.KlanBedeli) + " kredi.");
                return;
            }
            case KlanIslemTuru.Davet:
            {
                var h = _o.PilotBul(a);
                string neden = k == null ? "Bir klanda değilsin."
                    : p.KlanRolu < KlanRolu.Subay ? "Yalnız lider ve subaylar davet eder."
                    : h == null ? a + " adında bir pilot yok."
                    : !h.Cevrimici ? h.Ad + " çevrimiçi değil."
                    : h.Klan != null ? h.Ad + " zaten bir klanda."
                    : h.Engellenenler.Contains(p.Ad) ? h.Ad + " davetini almıyor."
                    : k.Uyeler.Count >= Sosyal.KlanEnCok ? "Klan dolu (" + Sosyal.KlanEnCok + ")."
                    : null;
                if (neden != null) { _o.Sistem(p, neden); return; }
                h.DavetEdenKlan = k;
                _o.Gonder(h, new DavetMesaji { DavetTuru = DavetTuru.Klan, Gonderen = p.Ad, Ek = k.Etiket });
                _o.Sistem(p, h.Ad + " [" + k.Etiket + "] klanına davet edildi.");
                return;
            }
            case KlanIslemTuru.Kabul:
            {
                var d = p.DavetEdenKlan;
                p.DavetEdenKlan = null;
                string neden = d == null || !_o.Klanlar.Contains(d) ? "Bekleyen bir klan davetin yok."
                    : k != null ? "Zaten bir klandasın."
                    : d.Uyeler.Count >= Sosyal.KlanEnCok ? "Klan dolu." : null;
                if (neden != null) { _o.Sistem(p, neden); return; }
                d.Uyeler.Add(p);
                p.Klan = d; p.KlanRolu = KlanRolu.Uye;
                KlanYenile(d);
                _o.Dunya.GemiGuncelle(p);
                foreach (var u in d.Uyeler) _o.Sistem(u, p.Ad + " [" + d.Etiket + "] klanına katıldı.");
                return;
            }
            case KlanIslemTuru.Reddet: p.DavetEdenKlan = null; return;
            case KlanIslemTuru.Ayril:
                if (k == null) { _o.Sistem(p, "Bir klanda değilsin."); return; }
                foreach (var u in k.Uyeler) if (u != p) _o.Sistem(u, p.Ad + " klandan ayrıldı.");
                KlandanCik(p);
                _o.Sistem(p, k.Uyeler.Count == 0 ? "[" + k.Etiket + "] dağıtıldı." : "[" + k.Etiket + "] klanından ayrıldın.");
                return;
            case KlanIslemTuru.At:
            {
                var h = _o.PilotBul(a);
                if (k == null || h == null || h == p || h.Klan != k) { _o.Sistem(p, a + " klanında değil."); return; }
                if (p.KlanRolu <= h.KlanRolu || p.KlanRolu < KlanRolu.Subay) { _o.Sistem(p, h.Ad + " pilotunu çıkaramazsın."); return; }
                KlandanCik(h);
                _o.Sistem(h, "[" + k.Etiket + "] klanından çıkarıldın.");
                _o.Sistem(p, h.Ad + " klandan çıkarıldı.");
                return;
            }
            case KlanIslemTuru.Terfi:
            {
                var h = _o.PilotBul(a);
                if (k == null || p.KlanRolu != KlanRolu.Lider) { _o.Sistem(p, "Yalnız lider rol verir."); return; }
                if (h == null || h == p || h.Klan != k) { _o.Sistem(p, a + " klanında değil."); return; }
                h.KlanRolu = h.KlanRolu == KlanRolu.Subay ? KlanRolu.Uye : KlanRolu.Subay;
                KlanYenile(k);
                _o.Sistem(h, "Klandaki rolün: " + Sosyal.RolAdi(h.KlanRolu) + ".");
                return;
            }
        }
    }

    // ---------- friends ----------
    public ArkadasDurumuMesaji ArkadasDurumu(Pilot p)
    {
        var m = new ArkadasDurumuMesaji();
        foreach (var (id, durum) in p.Arkadaslar)
        {
            var a = _o.PilotBul(id);
            if (a == null) continue;
            m.Satirlar.Add(new ArkadasSatiri
            {
                Ad = a.Ad, Klan = a.KlanEtiketi, Durum = durum, Cevrimici = a.Cevrimici, Seviye = (byte)a.Seviye, Taraf = a.Taraf,
                HaritaNo = a.Cevrimici && a.Harita != null ? a.Harita.No : 0,
            });
        }
        // Incoming requests first, then friends, then requests sent; by name within each.
        int Sira(ArkadasDurum d) => d == ArkadasDurum.Gelen ? 0 : d == ArkadasDurum.Arkadas ? 1 : 2;
        m.Satirlar.Sort((x, y) => Sira(x.Durum) != Sira(y.Durum) ? Sira(x.Durum) - Sira(y.Durum) : string.Compare(x.Ad, y.Ad, StringComparison.OrdinalIgnoreCase));
        return m;
    }

    public void Arkadas(Pilot p, ArkadasIslemTuru islem, string ad)
    {
        var h = _o.PilotBul(ad);
        void Ikisine() { _o.Gonder(p, ArkadasDurumu(p)); if (h != null) _o.Gonder(h, ArkadasDurumu(h)); }
        switch (islem)
        {
            case ArkadasIslemTuru.Liste: _o.Gonder(p, ArkadasDurumu(p)); return;
            case ArkadasIslemTuru.Ekle:
            {
                string neden = h == null ? (ad ?? "") + " adında bir pilot yok."
                    : h == p ? "Kendini ekleyemezsin."
                    : p.Arkadaslar.TryGetValue(h.Id, out var d) && d != ArkadasDurum.Gelen ? (d == ArkadasDurum.Arkadas ? h.Ad + " zaten arkadaşın." : h.Ad + " pilotuna istek gönderilmiş.")
                    : p.Arkadaslar.Count >= Sosyal.ArkadasEnCok ? "Arkadaş listen dolu (" + Sosyal.ArkadasEnCok + ")."
                    : h.Engellenenler.Contains(p.Ad) ? h.Ad + " istek almıyor."
                    : null;
                if (neden != null) { _o.Sistem(p, neden); _o.Gonder(p, ArkadasDurumu(p)); return; }
                if (p.Arkadaslar.TryGetValue(h.Id, out var gelen) && gelen == ArkadasDurum.Gelen)
                {
                    p.Arkadaslar[h.Id] = ArkadasDurum.Arkadas; h.Arkadaslar[p.Id] = ArkadasDurum.Arkadas;
                    _o.Sistem(h, p.Ad + " artık arkadaşın.");
                }
                else
                {
                    p.Arkadaslar[h.Id] = ArkadasDurum.Giden; h.Arkadaslar[p.Id] = ArkadasDurum.Gelen;
                    _o.Sistem(h, p.Ad + " sana arkadaşlık isteği gönderdi.");
                }
                Ikisine();
                return;
            }
            case ArkadasIslemTuru.Kabul:
                if (h == null || !p.Arkadaslar.TryGetValue(h.Id, out var k) || k != ArkadasDurum.Gelen)
                { _o.Sistem(p, (ad ?? "") + " pilotundan bekleyen istek yok."); _o.Gonder(p, ArkadasDurumu(p)); return; }
                p.Arkadaslar[h.Id] = ArkadasDurum.Arkadas; h.Arkadaslar[p.Id] = ArkadasDurum.Arkadas;
                _o.Sistem(h, p.Ad + " arkadaşlık isteğini kabul etti.");
                Ikisine();
                return;
            case ArkadasIslemTuru.Reddet:
            case ArkadasIslemTuru.Sil:
                if (h == null || !p.Arkadaslar.ContainsKey(h.Id)) { _o.Gonder(p, ArkadasDurumu(p)); return; }
                p.Arkadaslar.Remove(h.Id); h.Arkadaslar.Remove(p.Id);
                Ikisine();
                return;
        }
    }

    // ---------- block list and reports ----------
    public void Engel(Pilot p, EngelIslemTuru islem, string ad)
    {
        ad = (ad ?? "").Trim();
        var d = _o.Durum;
        switch (islem)
        {
            case EngelIslemTuru.Liste: _o.Gonder(p, d.EngelDurumu(p)); return;
            case EngelIslemTuru.Ekle:
            {
                var h = _o.PilotBul(ad);
                string neden = h == null ? ad + " adında bir pilot yok." : h == p ? "Kendini engelleyemezsin."
                    : p.Engellenenler.Contains(h.Ad) ? h.Ad + " zaten engelli."
                    : p.Engellenenler.Count >= Sosyal.EngelEnCok ? "Engel listen dolu (" + Sosyal.EngelEnCok + ")." : null;
                if (neden != null) { _o.Gonder(p, d.EngelDurumu(p)); _o.Sonuc(p, false, neden); return; }
                p.Engellenenler.Add(h.Ad);
                // Blocking ends a friendship or a pending request, both ways.
                if (p.Arkadaslar.Remove(h.Id) | h.Arkadaslar.Remove(p.Id)) { _o.Gonder(p, ArkadasDurumu(p)); _o.Gonder(h, ArkadasDurumu(h)); }
                _o.Gonder(p, d.EngelDurumu(p));
                _o.Sonuc(p, true, h.Ad + " engellendi; iletilerini ve davetlerini görmeyeceksin.");
                return;
            }
            case EngelIslemTuru.Kaldir:
                if (!p.Engellenenler.Remove(ad)) { _o.Gonder(p, d.EngelDurumu(p)); _o.Sonuc(p, false, ad + " engelli değil."); return; }
                _o.Gonder(p, d.EngelDurumu(p));
                _o.Sonuc(p, true, ad + " engeli kaldırıldı.");
                return;
        }
    }

    public void Sikayet(Pilot p, SikayetMesaji m)
    {
        var h = _o.PilotBul(m.Ad);
        if (h == null || h == p) { _o.Sonuc(p, false, "Şikâyet edilecek pilot bulunamadı."); return; }
        if (!Sosyal.SikayetNedeniGecerli(m.Neden)) { _o.Sonuc(p, false, "Bir şikâyet nedeni seç."); return; }
        string aciklama = (m.Aciklama ?? "").Trim();
        if (aciklama.Length > Sosyal.SikayetAciklamaEnUzun) aciklama = aciklama.Substring(0, Sosyal.SikayetAciklamaEnUzun);
        string satir = "[şikâyet] " + p.Ad + " → " + h.Ad + " · " + Sosyal.SikayetNedenAdi(m.Neden)
            + (aciklama.Length > 0 ? " · " + aciklama : "")
            + (string.IsNullOrEmpty(m.IletiMetni) ? "" : " · ileti (" + m.IletiZamanMs + "): " + m.IletiMetni);
        _o.Sikayetler.Add(satir);
        _o.Yaz(satir);
        _o.Sonuc(p, true, h.Ad + " hakkındaki şikâyetin alındı. Teşekkürler.");
    }

    // ---------- ranking ----------
    public SiralamaMesaji Siralama(Pilot p, SiralamaTuru tur)
    {
        int sezon = Sezon.No(DateTimeOffset.FromUnixTimeMilliseconds(_o.Simdi).UtcDateTime);
        long Puan(Pilot x) => x.SezonNo == sezon ? x.SezonPuani : 0;
        var m = new SiralamaMesaji { SiralamaTuru = tur, SezonNo = sezon };
        switch (tur)
        {
            case SiralamaTuru.Pilot:
            {
                var l = _o.Pilotlar.Values.OrderByDescending(Puan).ThenByDescending(x => x.Deneyim).ThenBy(x => x.Id).ToList();
                m.BenimSiram = l.IndexOf(p) + 1;
                foreach (var x in l.Take(100))
                    m.Satirlar.Add(new SiralamaSatiri { Ad = x.Ad, Klan = x.KlanEtiketi, Taraf = x.Taraf, Seviye = (byte)x.Seviye, Puan = Puan(x) });
                break;
            }
            case SiralamaTuru.Klan:
            {
                var l = _o.Klanlar.OrderByDescending(k => k.Uyeler.Sum(Puan)).ThenBy(k => k.Etiket).ToList();
                m.BenimSiram = p.Klan == null ? 0 : l.IndexOf(p.Klan) + 1;
                foreach (var k in l.Take(100))
                {
                    var lider = k.Uyeler.FirstOrDefault(u => u.KlanRolu == KlanRolu.Lider) ?? k.Uyeler[0];
                    m.Satirlar.Add(new SiralamaSatiri
                    {
                        Ad = k.Etiket, Klan = k.Ad, Taraf = lider.Taraf, Seviye = (byte)Math.Round(k.Uyeler.Average(u => u.Seviye)), Puan = k.Uyeler.Sum(Puan),
                    });
                }
                break;
            }
            default:
            {
                var l = Enumerable.Range(1, Taraflar.Sayi).Select(t => (byte)t)
                    .Select(t => (Taraf: t, Puan: _o.Pilotlar.Values.Where(x => x.Taraf == t).Sum(Puan), Sayi: _o.Pilotlar.Values.Count(x => x.Taraf == t)))
                    .OrderByDescending(x => x.Puan).ThenBy(x => x.Taraf).ToList();
                m.BenimSiram = l.FindIndex(x => x.Taraf == p.Taraf) + 1;
                foreach (var x in l)
                    m.Satirlar.Add(new SiralamaSatiri { Ad = Taraflar.Ad(x.Taraf), Klan = "", Taraf = x.Taraf, Seviye = (byte)Math.Min(255, x.Sayi), Puan = x.Puan });
                break;
            }
        }
        return m;
    }

    // ---------- presence ----------
    /// <summary>A pilot came online or went away: friends, group and clan are told.</summary>
    public void DurumDegisti(Pilot p)
    {
        foreach (var id in p.Arkadaslar.Keys.ToList())
        {
            var a = _o.PilotBul(id);
            if (a != null && a.Cevrimici) _o.Gonder(a, ArkadasDurumu(a));
        }
        if (p.Grup != null) GrupYenile(p.Grup);
        if (p.Klan != null) KlanYenile(p.Klan);
    }

    /// <summary>The pilot is deleted: out of groups, clans, friend and block lists.</summary>
    public void Unut(Pilot p)
    {
        GruptanCik(p);
        if (p.Klan != null) KlandanCik(p);
        foreach (var id in p.Arkadaslar.Keys.ToList())
        {
            var a = _o.PilotBul(id);
            if (a == null) continue;
            a.Arkadaslar.Remove(p.Id);
            if (a.Cevrimici) _o.Gonder(a, ArkadasDurumu(a));
        }
        foreach (var x in _o.Pilotlar.Values) x.Engellenenler.Remove(p.Ad);
    }
}
