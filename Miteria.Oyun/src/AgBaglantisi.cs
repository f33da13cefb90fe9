/*
 * Wraps a ClientWebSocket in a connection object whose fields the game reads from its own thread.
 * Baglan starts a background task that connects within eight seconds. It then runs a writer loop
 * that drains a bounded outgoing queue and a reader loop that decodes each binary frame into a
 * Mesaj queued on Gelenler. Every failure path ends in Kop, which records a reason in Hata, sets
 * Durum to Koptu and cancels the shared token so both loops stop. Reconnecting is left to the
 * caller.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Miteria.Ortak;
using Debug = UnityEngine.Debug;

namespace Miteria.Oyun
{
    /// <summary>
    /// WebSocket üzeri Miteria istemcisi.
    /// Otomatik yeniden bağlanma yok; yeniden bağlanmayı çağıran yapar.
    /// </summary>
    public sealed class AgBaglantisi : IDisposable
    {
        public volatile BaglantiDurumu Durum;
        public volatile string? Hata;

        /// <summary>
        /// ZamanAsimi and Sessiz carry the same text, so the UI cannot tell a connect timeout from
        /// a silent connection.
        /// </summary>
        public const string ZamanAsimi = "Sunucu yanıt vermedi.";
        public const string Ulasilamadi = "Sunucuya ulaşılamadı. İnternet bağlantını denetle.";
        public const string Kesildi = "Bağlantı kesildi.";
        public const string SunucuKapatti = "Sunucu bağlantıyı kapattı.";
        public const string BozukVeri = "Sunucudan anlaşılmayan veri geldi. Oyunu güncellemen gerekebilir.";
        public const string CokYavas = "Bağlantı çok yavaş; iletiler gönderilemedi.";
        public const string Sessiz = "Sunucu yanıt vermedi.";

        /// <summary>Yanıt gelmemesi kopma sayılır.</summary>
        public void SessizKop()
        {
            Debug.LogWarning("[Miteria] bağlantı sessiz kaldı; koptu sayılıyor");
            Kop(Sessiz);
        }

        private readonly ClientWebSocket _soket = new();
        private readonly CancellationTokenSource _iptal = new();
        /// <summary>
        /// Capacity is 1024 packets. Once full, TryAdd in Gonder fails at once and the connection
        /// is dropped with CokYavas instead of blocking the caller.
        /// </summary>
        private readonly BlockingCollection<byte[]> _giden = new(new ConcurrentQueue<byte[]>(), 1024);
        private readonly Stopwatch _saat = Stopwatch.StartNew();

        public readonly ConcurrentQueue<Mesaj> Gelenler = new();

        public volatile bool HicBaglanmadi = true;
        /// <summary>
        /// Updated with Interlocked by the background loops while other threads may read them.
        /// </summary>
        public long GelenBayt, GidenBayt, GelenSayisi;
        /// <summary>
        /// Milliseconds since this instance was constructed.
        /// </summary>
        public long YerelMs => _saat.ElapsedMilliseconds;

        public void Baglan(Uri adres)
        {
            Durum = BaglantiDurumu.Baglaniyor;
            Task.Run(async () =>
            {
                try
                {
                    // The linked source lets both Kop and the 8000 ms limit abort the connect.
                    using (var zaman = CancellationTokenSource.CreateLinkedTokenSource(_iptal.Token))
                    {
                        zaman.CancelAfter(8000);
                        await _soket.ConnectAsync(adres, zaman.Token);
                    }
                    // Set before Bagli so any later failure is reported as Kesildi rather than as
                    // a connect error.
                    HicBaglanmadi = false;
                    Durum = BaglantiDurumu.Bagli;
                    // The writer runs on its own task while this task reads. When reading ends,
                    // Kop has already cancelled the token, so awaiting the writer does not hang.
                    var yazici = Task.Run(YazmaDongusu);
                    await OkumaDongusu();
                    await yazici;
                }
                catch (OperationCanceledException)
                {
                    // A timeout or cancellation before the first connect gives ZamanAsimi. One
                    // after it gives Kesildi.
                    Kop(HicBaglanmadi ? ZamanAsimi : Kesildi);
                }
                catch (Exception e)
                {
                    Gunluk("bağlantı hatası (" + adres.Host + ")", e);
                    Kop(HicBaglanmadi ? Ulasilamadi : Kesildi);
                }
            });
        }

        public void Gonder(Mesaj m)
        {
            // Messages sent while still Baglaniyor are queued and go out once the writer starts.
            // In other states they are dropped silently.
            if (Durum != BaglantiDurumu.Bagli && Durum != BaglantiDurumu.Baglaniyor) return;
            if (!_giden.TryAdd(m.Paketle())) Kop(CokYavas);
        }

        private async Task YazmaDongusu()
        {
            try
            {
                // The enumerable throws OperationCanceledException on cancel, which the empty
                // catch below treats as a normal stop.
                foreach (var veri in _giden.GetConsumingEnumerable(_iptal.Token))
                {
                    await _soket.SendAsync(new ArraySegment<byte>(veri), WebSocketMessageType.Binary, true, _iptal.Token);
                    Interlocked.Add(ref GidenBayt, veri.Length);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Gunluk("gönderim hatası", e);
                Kop(Kesildi);
            }
        }

        private static void Gunluk(string baslik, Exception e)
        {
            var sb = new StringBuilder();
            // Walks the InnerException chain, appending " ← Type: message" for each level.
            for (Exception? x = e; x != null; x = x.InnerException)
                sb.Append(" ← ").Append(x.GetType().Name).Append(": ").Append(x.Message);
            Debug.LogWarning("[Miteria] " + baslik + sb);
        }

        private async Task OkumaDongusu()
        {
            // A message larger than 16384 bytes arrives with EndOfMessage false and is rejected as
            // BozukVeri below.
            var tampon = new byte[16384];
            while (_soket.State == WebSocketState.Open && !_iptal.IsCancellationRequested)
            {
                var r = await _soket.ReceiveAsync(new ArraySegment<byte>(tampon), _iptal.Token);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    // Sunucu kapatma çerçevesi yolluyor; karşılık çerçevesini kısa bir
                    // süre sınırıyla gönderip bağlantıyı kapalı sayıyoruz.
                    try
                    {
                        // Allows 500 ms for the reply close frame. Any failure there is ignored
                        // because the connection is ending anyway.
                        using var sure = new CancellationTokenSource(500);
                        await _soket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", sure.Token);
                    }
                    catch { }
                    Kop(SunucuKapatti);
                    return;
                }
                if (!r.EndOfMessage) { Kop(BozukVeri); return; }
                Interlocked.Add(ref GelenBayt, r.Count);
                Interlocked.Increment(ref GelenSayisi);
                Mesaj m;
                try { m = Mesaj.Coz(tampon, r.Count); }
                catch (PaketHatasi e)
                {
                    Debug.LogWarning("[Miteria] bozuk paket: " + e.Message);
                    Kop(BozukVeri);
                    return;
                }
                Gelenler.Enqueue(m);
            }
            // Reached when the socket leaves Open or the token is cancelled. If Kop already ran,
            // this call changes nothing.
            Kop(Kesildi);
        }

        private void Kop(string neden)
        {
            // The first reason wins, and later calls return without overwriting Hata.
            if (Durum == BaglantiDurumu.Koptu) return;
            Hata = neden;
            Durum = BaglantiDurumu.Koptu;
            _iptal.Cancel();
        }

        public void Dispose()
        {
            try
            {
                // Waits up to 300 ms for the close frame before marking the connection dropped and
                // disposing the socket.
                if (_soket.State == WebSocketState.Open)
                    _soket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(300);
            }
            catch { }
            Kop(Kesildi);
            _soket.Dispose();
        }
    }
}
