/*
 * Builds a bottom-left chat panel with one tab per channel in Sekmeler, a scrolling list of
 * message labels and a text field. Guncelle appends labels only for messages in o.Sohbetler that
 * come after _sonBakilan and pass Goster, then keeps at most 80 labels. Switching tab or a change
 * in the blocked-player count clears the list, so the next pass reads every message again. Enter
 * sends the field's text on the selected tab's channel. Name lines open the player menu or prefill
 * a private-message prefix through Odaklan. The panel fades out after a quiet spell and fades back
 * on hover, focus or a new message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Sohbet kanalları, beş sekmeli. Oyuncu adına sağ tıklamak ya da basılı tutmak
    /// oyuncu menüsünü açar; sol tık özel mesaj önekiyle yazı alanına odaklanır.</summary>
    public sealed class SohbetPaneli
    {
        /// <summary>
        /// The array order is the tab order. Ozel and Sistem have no tab; Goster shows them under
        /// every tab.
        /// </summary>
        private static readonly Kanal[] Sekmeler =
        {
            Kanal.Genel, Kanal.Taraf, Kanal.Klan, Kanal.Grup, Kanal.Harita,
        };

        private readonly VisualElement _kok;
        private readonly ScrollView    _liste;
        private readonly TextField     _alan;
        /// <summary>
        /// The selected tab; it is also the channel that Enter sends on.
        /// </summary>
        private Kanal _kanal = Kanal.Genel;
        /// <summary>
        /// The last message of o.Sohbetler that has been checked, so each update adds only the new
        /// ones after it. A position would not do: the list drops its oldest lines past 200.
        /// </summary>
        private SohbetMesaji _sonBakilan;
        private readonly VisualElement _sekmeSatiri;
        private readonly Dictionary<Kanal, Button> _sekmeler = new Dictionary<Kanal, Button>();
        /// <summary>
        /// _yenidenCiz starts true so the first Guncelle clears the list and reads every message.
        /// </summary>
        private bool _ustunde, _odakli, _yenidenCiz = true;
        /// <summary>
        /// Starting far in the past makes the panel idle at once: durgun is over 8 on the first
        /// update, so without hover or focus it fades from full visibility.
        /// </summary>
        private float _sonIleti = -100f;
        private float _gorunurluk = 1f;
        /// <summary>
        /// -1 never equals a real count, so the first update always sets _yenidenCiz.
        /// </summary>
        private int _engelSayisi = -1;

        public VisualElement Kok => _kok;

        public SohbetPaneli(VisualElement ust)
        {
            _kok = Arayuz.Kutu("panel");
            _kok.pickingMode = PickingMode.Position;
            _kok.style.position = Position.Absolute;
            _kok.style.left = 20;
            _kok.style.bottom = 20;
            _kok.style.width = 520;
            _kok.style.height = 250;
            _kok.style.paddingTop = 6;
            _kok.style.paddingBottom = 6;
            _kok.style.backgroundColor = new Color(0.02f, 0.04f, 0.08f, 0.62f);
            ust.Add(_kok);

            // The tab row is kept in a field because Guncelle fades its opacity.
            VisualElement sekmeSatiri = _sekmeSatiri = Arayuz.Kutu("satir");
            _kok.RegisterCallback<PointerEnterEvent>(_ => _ustunde = true);
            _kok.RegisterCallback<PointerLeaveEvent>(_ => _ustunde = false);
            foreach (Kanal k in Sekmeler)
            {
                Kanal kanal = k;
                // The loop value is copied into kanal so each closure keeps its own channel.
                // Choosing a tab makes the next Guncelle rebuild the list for that channel.
                Button d = new Button(() => { _kanal = kanal; _yenidenCiz = true; });
                d.text = Metin.Buyuk(Sosyal.KanalAdi(k));
                d.AddToClassList("dugme-ikincil");
                d.style.flexGrow = 1;
                d.style.height = 28;
                d.style.fontSize = 14;
                d.style.marginLeft = 1;
                d.style.marginRight = 1;
                sekmeSatiri.Add(d);
                _sekmeler[k] = d;
            }
            _kok.Add(sekmeSatiri);

            _liste = new ScrollView();
            _liste.style.flexGrow = 1;
            _liste.style.marginTop = 4;
            _kok.Add(_liste);

            _alan = new TextField();
            // Input is capped at Sosyal.MesajEnUzun characters.
            _alan.maxLength = Sosyal.MesajEnUzun;
            _alan.AddToClassList("alan");
            _alan.style.height = 36;
            _alan.style.fontSize = 18;
            // Registered in the trickle-down phase so it runs before bubble-phase handlers.
            // StopPropagation keeps Enter and Escape from reaching handlers further along.
            _alan.RegisterCallback<KeyDownEvent>(e =>
            {
                if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter)
                {
                    OyunYoneticisi o = OyunYoneticisi.O;
                    // Whitespace-only text is not sent, but the field is still cleared and
                    // unfocused.
                    if (!string.IsNullOrWhiteSpace(_alan.value)) o.SohbetGonder(_kanal, _alan.value);
                    _alan.SetValueWithoutNotify("");
                    _alan.Blur();
                    e.StopPropagation();
                }
                else if (e.keyCode == KeyCode.Escape)
                {
                    _alan.Blur();
                    e.StopPropagation();
                }
            }, TrickleDown.TrickleDown);
            _alan.RegisterCallback<FocusInEvent>(_ => _odakli = true);
            _alan.RegisterCallback<FocusOutEvent>(_ => _odakli = false);
            _kok.Add(_alan);
        }

        /// <summary>Yazı alanına odaklanır. Önek verilirse alan onunla dolar ve imleç
        /// sona konur.</summary>
        public void Odaklan(string onEk = null)
        {
            // SelectRange with the same start and end places the cursor after the prefix with
            // nothing selected, so typing continues after it.
            _alan.Focus();
            if (onEk != null)
            {
                _alan.value = onEk;
                _alan.SelectRange(onEk.Length, onEk.Length);
            }
        }

        /// <summary>
        /// Genel, and any channel not listed, uses the pale default colour.
        /// </summary>
        internal static Color KanalRengi(Kanal k)
        {
            switch (k)
            {
                case Kanal.Taraf:   return new Color(0.5f, 0.85f, 1f);
                case Kanal.Klan:    return new Color(0.75f, 0.9f, 0.7f);
                case Kanal.Grup:    return new Color(0.5f, 1f, 0.75f);
                case Kanal.Harita: return new Color(1f, 0.82f, 0.45f);
                case Kanal.Ozel:    return new Color(1f, 0.6f, 0.95f);
                case Kanal.Sistem:  return new Color(1f, 0.7f, 0.5f);
                default:            return new Color(0.85f, 0.9f, 0.95f);
            }
        }

        /// <summary>
        /// Worked cases: on the Klan tab, Klan, Ozel and Sistem messages show. On the Genel tab
        /// every channel shows. A blocked sender is hidden on every tab, except in Sistem messages.
        /// </summary>
        private bool Goster(SohbetMesaji m, OyunYoneticisi o)
        {
            // Engelli oyuncunun mesajı gösterilmez; sistem mesajları gizlenmez.
            if (m.Kanal != Kanal.Sistem && o.Engelli(m.Gonderen)) return false;
            return m.Kanal == _kanal
                || m.Kanal == Kanal.Ozel
                || m.Kanal == Kanal.Sistem
                || _kanal == Kanal.Genel;
        }

        /// <summary>Satıra sağ tık ya da basılı tutma oyuncu menüsünü (engelle, şikâyet et,
        /// özel mesaj) açar; sol tık özel mesaj önekiyle yazı alanına odaklanır.</summary>
        private void MenuBagla(Label l, SohbetMesaji ileti)
        {
            // These locals are captured per label, so each line has its own long-press state
            // shared by the callbacks below.
            string gonderen = ileti.Gonderen;
            bool uzunBasildi = false;
            Vector2 basKonum = Vector2.zero;
            IVisualElementScheduledItem zamanlayici = null;

            l.RegisterCallback<PointerDownEvent>(e =>
            {
                if (e.button == (int)MouseButton.RightMouse)
                {
                    OyunYoneticisi.O.Arayuz.OyuncuMenusuAc(gonderen, e.position, ileti);
                    e.StopPropagation();
                    return;
                }
                // Only the left button starts a long press. Any earlier timer is paused first, so
                // at most one is pending per label.
                if (e.button != (int)MouseButton.LeftMouse) return;
                uzunBasildi = false;
                basKonum = e.position;
                zamanlayici?.Pause();
                zamanlayici = l.schedule.Execute(() =>
                {
                    uzunBasildi = true;
                    OyunYoneticisi.O.Arayuz.OyuncuMenusuAc(gonderen, basKonum, ileti);
                }).StartingIn(550);
            });

            // 144 is 12 pixels squared: moving more than 12 pixels from the press point cancels
            // the pending long press.
            l.RegisterCallback<PointerMoveEvent>(e =>
            {
                // Parmak kaydırmaya çevrilince uzun basma iptal.
                if (zamanlayici != null && ((Vector2)e.position - basKonum).sqrMagnitude > 144f)
                    zamanlayici.Pause();
            });
            // Release, leaving the label or a cancelled pointer all stop the timer before its 550
            // ms elapse.
            l.RegisterCallback<PointerUpEvent>(_ => zamanlayici?.Pause());
            l.RegisterCallback<PointerLeaveEvent>(_ => zamanlayici?.Pause());
            l.RegisterCallback<PointerCancelEvent>(_ => zamanlayici?.Pause());
            // Uzun basmanın ardından gelen tık yutulur; sıradan sol tık özel mesaj önekini yazar.
            l.RegisterCallback<ClickEvent>(e =>
            {
                // The flag is cleared here, so only the single click after a long press is
                // swallowed.
                if (uzunBasildi) { uzunBasildi = false; return; }
                if (e.button == (int)MouseButton.LeftMouse) Odaklan($"/f {gonderen} ");
            });
            l.tooltip = $"Tıkla: {gonderen} adlı pilota özel mesaj · sağ tık ya da basılı tut: engelle, şikâyet et";
        }

        public void Guncelle(OyunYoneticisi o)
        {
            // The selected tab is repainted in its highlight colours on every update; the others
            // get the dim style.
            foreach (KeyValuePair<Kanal, Button> sekme in _sekmeler)
            {
                bool aktif = sekme.Key == _kanal;
                sekme.Value.style.backgroundColor =
                    aktif ? new Color(0.12f, 0.42f, 0.72f, 0.9f) : new Color(1, 1, 1, 0.04f);
                sekme.Value.style.color = aktif ? Color.white : new Color(0.6f, 0.7f, 0.8f);
            }
            // Only the count is compared, and a change forces a full rebuild so Goster re-filters
            // every message against the current block list.
            if (o.Engellenenler.Count != _engelSayisi)
            {
                _engelSayisi = o.Engellenenler.Count;
                _yenidenCiz = true;
            }

            if (_yenidenCiz)
            {
                // Clearing _sonBakilan makes the lookup below miss, so reading starts again from
                // the first message.
                _liste.Clear();
                _sonBakilan = null;
                _yenidenCiz = false;
            }
            // If the last checked message is no longer in the list (cleared, or trimmed away with
            // everything older), it is read from the start. No Clear happens here, so old labels stay.
            int sira = o.Sohbetler.LastIndexOf(_sonBakilan) + 1;
            bool yeni = false;
            // Reads from the index after the last checked message to the end of o.Sohbetler.
            for (; sira < o.Sohbetler.Count; sira++)
            {
                SohbetMesaji ileti = o.Sohbetler[sira];
                // The marker also advances past messages that Goster hides, so they are not
                // checked again until the next rebuild.
                _sonBakilan = ileti;
                if (Goster(ileti, o))
                {
                    // PickingMode.Position lets the label receive the pointer events that
                    // MenuBagla registers.
                    Label l = new Label { pickingMode = PickingMode.Position };
                    l.style.whiteSpace = WhiteSpace.Normal;
                    l.style.fontSize = 17;
                    l.style.color = KanalRengi(ileti.Kanal);
                    // Sistem mesajında kanal etiketi yerine yalnız bir imleç var.
                    string kanal = ileti.Kanal == Kanal.Sistem
                        ? "• " : "[" + Dil.Cevir(Sosyal.KanalAdi(ileti.Kanal)) + "] ";
                    // Worked example: a Grup message from "Ay" with clan tag "ABC" reads
                    // "[<translated Grup name>] [ABC] Ay: text". A private message sent by the
                    // pilot with Alici "Su" shows "Pilot → Su: ".
                    string ad = ileti.Kanal == Kanal.Sistem ? ""
                        : (string.IsNullOrEmpty(ileti.KlanEtiketi)
                            ? "" : $"[{ileti.KlanEtiketi}] ") + ileti.Gonderen
                          + (ileti.Kanal == Kanal.Ozel && !string.IsNullOrEmpty(ileti.Alici)
                             && ileti.Gonderen == o.PilotAdi
                                ? " → " + ileti.Alici : "") + ": ";
                    l.text = kanal + ad + ileti.Metin;
                    // Oyuncu yazısı çevrilmesin diye işaretlenir.
                    if (ileti.Kanal != Kanal.Sistem)
                        l.AddToClassList("ceviri-yok");
                    // Sistem mesajları ve pilotun kendi mesajları menü açmaz.
                    if (ileti.Kanal != Kanal.Sistem && ileti.Gonderen != o.PilotAdi)
                        MenuBagla(l, ileti);
                    // After the loop, the oldest labels above 80 are removed from the top of the
                    // list.
                    _liste.Add(l);
                    yeni = true;
                }
            }
            while (_liste.childCount > 80) _liste.RemoveAt(0);
            if (yeni)
            {
                _sonIleti = Time.unscaledTime;
                // Scheduled so the scroll happens on a later scheduler pass rather than during
                // this update; a float.MaxValue offset asks for the very bottom.
                _liste.schedule.Execute(() => _liste.scrollOffset = new Vector2(0, float.MaxValue));
            }

            // Panel yeni mesajdan sonra, fare üstündeyken ya da yazarken görünür;
            // sonra yavaşça solar.
            float durgun = Time.unscaledTime - _sonIleti;
            // Fully visible while hovered, focused, or within 8 seconds of the last new message.
            // For example, 9 seconds after a message with no hover, the target is 0.
            float hedef = _ustunde || _odakli || durgun < 8f ? 1f : 0f;
            // Fading in moves at 6 per second (0 to 1 in about 0.17 s); fading out moves at 1.5
            // per second (about 0.67 s).
            _gorunurluk = Mathf.MoveTowards(_gorunurluk, hedef,
                                            Time.unscaledDeltaTime * (hedef > _gorunurluk ? 6f : 1.5f));
            float g = _gorunurluk;
            _kok.style.backgroundColor = new Color(0.02f, 0.04f, 0.08f, 0.62f * g);
            _kok.style.borderTopColor = _kok.style.borderLeftColor
                = _kok.style.borderRightColor = _kok.style.borderBottomColor
                = new Color(0.43f, 0.7f, 1f, 0.3f * g);
            _sekmeSatiri.style.opacity = g;
            // The text field never drops below 0.25 opacity, so it stays findable.
            _alan.style.opacity = Mathf.Max(g, 0.25f);
            // At g = 1 the list is opaque. At g = 0 it stays at 0.8 while the last message is
            // under 40 seconds old, then drops to 0.3.
            _liste.style.opacity = Mathf.Lerp(durgun < 40f ? 0.8f : 0.3f, 1f, g);
        }
    }
}
