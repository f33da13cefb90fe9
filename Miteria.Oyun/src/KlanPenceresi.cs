/*
 * Builds a full-screen clan window with UI Toolkit and keeps it in step with the clan state held
 * by OyunYoneticisi. The constructor creates the dimmed backdrop, the panel and its header once.
 * Each Guncelle call shows or hides the window and derives a signature string from the clan data.
 * It rebuilds the content area only when that signature changes, choosing between a loading
 * message, an empty state, a founding form or the member list. Every clan action button hands its
 * inputs to o.KlanIslemi.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;
namespace Miteria.Oyun
{
    public sealed class KlanPenceresi
    {
        private readonly VisualElement _kok;
        private readonly VisualElement _icerik;
        /// <summary>
        /// Signature of the content last drawn into _icerik; setting it to null forces the next
        /// Guncelle to rebuild even if nothing else changed.
        /// </summary>
        private string _imza;
        private TextField _etiket;
        private TextField _ad;
        private TextField _davetAd;
        /// <summary>
        /// True when the player asked for the founding form rather than the empty state; cleared
        /// when the window hides or a clan exists.
        /// </summary>
        private bool _formAcik;
        public KlanPenceresi(VisualElement ust)
        {
            _kok = Arayuz.Kutu("tam");
            _kok.style.backgroundColor = new Color(0.0f, 0.01f, 0.03f, 0.86f);
            _kok.style.alignItems = Align.Center;
            _kok.style.justifyContent = Justify.Center;
            // Lets the backdrop itself be picked by pointer events over the whole area it covers,
            // not only the panel.
            _kok.pickingMode = PickingMode.Position;
            Canlandirma.PencereYap(_kok);
            ust.Add(_kok);
            VisualElement panel = Arayuz.Kutu("panel", "panel-ust-cizgi");
            panel.pickingMode = PickingMode.Position;
            panel.style.width = 900;
            panel.style.minHeight = 560;
            panel.style.backgroundColor = new Color(0.02f, 0.045f, 0.085f, 1f);
            VisualElement baslik = Arayuz.Kutu("satir");
            Label h = Arayuz.Yazi("KLAN", "yazi-buyuk");
            h.style.fontSize = 38;
            h.style.letterSpacing = 6;
            Arayuz.Baslik(h);
            baslik.Add(h);
            baslik.Add(Arayuz.Kutu("bosluk"));
            // Only clears the open flag; the window actually hides on the next Guncelle.
            Button kapat = new Button(() => OyunYoneticisi.O.KlanAcik = false) { text = "KAPAT  [Esc]" };
            kapat.AddToClassList("dugme-ikincil");
            kapat.style.width = 160;
            baslik.Add(kapat);
            panel.Add(baslik);
            _icerik = Arayuz.Kutu();
            _icerik.style.marginTop = 14;
            panel.Add(_icerik);
            _kok.Add(panel);
        }
        /// <summary>
        /// Secondary buttons get a compact height of 34 and font size 16; primary buttons keep
        /// whatever the "dugme-ana" class gives them.
        /// </summary>
        private static Button Dugme(string metin, Action e, bool ana = false)
        {
            Button b = new Button(e) { text = metin };
            b.AddToClassList(ana ? "dugme-ana" : "dugme-ikincil");
            if (!ana)
            {
                b.style.height = 34;
                b.style.fontSize = 16;
            }
            return b;
        }
        public void Guncelle(OyunYoneticisi o)
        {
            // The window shows only while the clan flag is set and the game is on the in-game
            // screen.
            bool acik = o.KlanAcik && o.Ekran == Ekran.Oyunda;
            _kok.style.display = acik ? DisplayStyle.Flex : DisplayStyle.None;
            if (!acik)
            {
                // Resetting here makes a reopened window start from the empty state and rebuild
                // from scratch instead of reusing the old form.
                if (_formAcik)
                {
                    _formAcik = false;
                    _imza = null;
                }
                return;
            }
            KlanDurumuMesaji k = o.Klan;
            if (k != null)
                _formAcik = false;
            // For a clan tagged "AB" with one member, the string is the tag, then the player's
            // role, then each member's name, role, online flag and level joined by commas. A
            // change in any of these produces a new string and triggers a rebuild.
            string imza =
                !o.KlanBilgisiGeldi ? "bekle" :
                k == null ? (_formAcik ? "form" : "yok") :
                k.Etiket + k.Rolum + string.Join(",", k.Uyeler.ConvertAll(u => u.Ad + u.Rol + u.Cevrimici + u.Seviye));
            // Skipping an unchanged signature matters because a rebuild creates new text fields,
            // which would discard whatever the player had typed.
            if (imza == _imza)
                return;
            _imza = imza;
            _icerik.Clear();
            if (!o.KlanBilgisiGeldi)
            {
                _icerik.Add(Durumlar.Yukleniyor("Klan bilgisi yükleniyor…", 5));
                return;
            }
            if (k == null && !_formAcik)
            {
                // "KLAN KUR" only sets the flag; the signature then becomes "form" and the next
                // Guncelle draws the form. "KLANLARA BAK" goes to the rankings and preselects the
                // clan tab.
                _icerik.Add(Durumlar.Bos(SimgeTuru.Filo, Gorsel.Altin, "BİR KLANDA DEĞİLSİN", "Klan: ortak etiket, klan sohbeti ve klan sıralaması. Kendi klanını kur ya da bir klanın liderinden davet iste.",
                    "KLAN KUR", () => { _formAcik = true; }, "KLANLARA BAK", () => { o.SiralamayaGit(); SiralamaPenceresi.AcilacakTur = (int)SiralamaTuru.Klan; }));
                return;
            }
            if (k == null)
            {
                KurmaFormu(o);
                return;
            }
            Uyeler(o, k);
        }
        /// <summary>
        /// Clearing the signature makes sure the form is drawn even when the signature would
        /// otherwise match.
        /// </summary>
        public void FormuAc()
        {
            _formAcik = true;
            _imza = null;
        }
        private void KurmaFormu(OyunYoneticisi o)
        {
            _icerik.Add(Arayuz.Yazi("Bir klanda değilsin. Bir klandan davet al ya da kendi klanını kur.", "yazi-orta"));
            _icerik.Add(Arayuz.Yazi("KLAN ETİKETİ (2-4 harf, adının önünde görünür)", "alan-baslik"));
            // The fields are kept in members so the button's callback reads their values at click
            // time. Only the four-character maximum is enforced here.
            _etiket = new TextField { maxLength = 4 };
            _etiket.AddToClassList("alan");
            _icerik.Add(_etiket);
            _icerik.Add(Arayuz.Yazi("KLAN ADI", "alan-baslik"));
            _ad = new TextField { maxLength = 24 };
            _ad.AddToClassList("alan");
            _icerik.Add(_ad);
            Button kur = Dugme("KLANI KUR  ·  " + Arayuz.Sayi(Sosyal.KlanBedeli) + " KREDİ", () => o.KlanIslemi(KlanIslemTuru.Kur, _etiket.value, _ad.value), true);
            _icerik.Add(kur);
            _icerik.Add(Arayuz.Yazi("Klan sohbeti, ortak etiket ve klan sıralaması; üye en çok " + Sosyal.KlanEnCok + ".", "yazi-mini"));
        }
        private void Uyeler(OyunYoneticisi o, KlanDurumuMesaji k)
        {
            Label ad = Arayuz.Yazi("[" + k.Etiket + "]  " + k.Ad, "yazi-buyuk");
            ad.style.color = new Color(1f, 0.85f, 0.45f);
            Arayuz.Baslik(ad);
            _icerik.Add(ad);
            _icerik.Add(Arayuz.Yazi("Rolün: " + Sosyal.RolAdi(k.Rolum) + "   ·   Üye: " + k.Uyeler.Count + " / " + Sosyal.KlanEnCok, "yazi-kucuk"));
            // Any role other than plain member gets the invite row.
            if (k.Rolum != KlanRolu.Uye)
            {
                VisualElement davet = Arayuz.Kutu("satir");
                davet.style.marginTop = 10;
                _davetAd = new TextField { maxLength = Kurallar.AdEnCok };
                _davetAd.AddToClassList("alan");
                _davetAd.style.flexGrow = 1;
                davet.Add(_davetAd);
                Button d = Dugme("DAVET ET", () => o.KlanIslemi(KlanIslemTuru.Davet, _davetAd.value, ""), false);
                d.style.width = 160;
                d.style.height = 50;
                d.style.marginLeft = 8;
                davet.Add(d);
                _icerik.Add(davet);
            }
            _icerik.Add(Arayuz.Yazi("ÜYELER", "alan-baslik"));
            ScrollView liste = new ScrollView();
            liste.style.maxHeight = 300;
            foreach (KlanUyesi u in k.Uyeler)
            {
                // These per-member locals are what the button callbacks below capture.
                KlanUyesi uye = u;
                VisualElement s = Arayuz.Kutu("satir");
                s.style.marginBottom = 4;
                Label nokta = Arayuz.Yazi(uye.Cevrimici ? "●" : "○", "yazi-kucuk");
                nokta.style.color = uye.Cevrimici ? new Color(0.4f, 1f, 0.5f) : new Color(0.5f, 0.55f, 0.6f);
                nokta.style.width = 24;
                s.Add(nokta);
                Label an = Arayuz.Yazi(uye.Ad, "yazi-orta");
                an.style.width = 260;
                s.Add(an);
                s.Add(Arayuz.Yazi(Sosyal.RolAdi(uye.Rol) + (uye.Cevrimici ? "   ·   Sv " + uye.Seviye : ""), "yazi-kucuk"));
                s.Add(Arayuz.Kutu("bosluk"));
                string uad = uye.Ad;
                // Only the leader sees promote/demote and kick buttons, and never on a leader's
                // row. The toggle's label depends on rank: an officer's row offers "ÜYE YAP",
                // anyone else's "SUBAY YAP".
                if (k.Rolum == KlanRolu.Lider && uye.Rol != KlanRolu.Lider)
                {
                    s.Add(Dugme(uye.Rol == KlanRolu.Subay ? "ÜYE YAP" : "SUBAY YAP", () => o.KlanIslemi(KlanIslemTuru.Terfi, uad, "")));
                    Button at = Dugme("ÇIKAR", () => o.KlanIslemi(KlanIslemTuru.At, uad, ""));
                    at.style.marginLeft = 6;
                    s.Add(at);
                }
                liste.Add(s);
            }
            _icerik.Add(liste);
            // With a single member the label reads as disbanding the clan, but the same Ayril
            // request is sent either way.
            Button ayril = Dugme(k.Uyeler.Count == 1 ? "KLANI DAĞIT" : "KLANDAN AYRIL", () => o.KlanIslemi(KlanIslemTuru.Ayril, "", ""));
            ayril.style.marginTop = 14;
            ayril.style.width = 220;
            _icerik.Add(ayril);
        }
    }
}
