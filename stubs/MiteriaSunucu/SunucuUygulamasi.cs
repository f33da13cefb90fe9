// Stand-in for the Miteria game server: the listener (Kestrel on 127.0.0.1), the WebSocket link
// at Protokol.Yol (one binary frame = one message) and the few HTTP addresses the client uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Miteria.Ortak;

namespace Miteria.Sunucu;

/// <summary>
/// The server stand-in as one object: start it on a port (0 = any free port), reach its state
/// through <see cref="Oyun"/> (take <c>Oyun.Kilit</c> while reading), stop it.
/// </summary>
public sealed class SunucuUygulamasi : IAsyncDisposable
{
    public SunucuAyarlari Ayarlar { get; }
    public Oyun Oyun { get; }
    public int Port { get; private set; }
    public string Adres => "ws://127.0.0.1:" + Port + Protokol.Yol;
    public string HttpAdresi => "http://127.0.0.1:" + Port;

    private WebApplication _app;
    private CancellationTokenSource _durdur;
    private Task _tik;
    private readonly List<Task> _baglantilar = new();

    public SunucuUygulamasi(SunucuAyarlari ayarlar = null)
    {
        Ayarlar = ayarlar ?? new SunucuAyarlari();
        Oyun = new Oyun(Ayarlar);
    }

    /// <summary>Starts listening; returns the real port.</summary>
    public async Task<int> BaslatAsync()
    {
        _durdur = new CancellationTokenSource();
        var b = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
        b.Logging.ClearProviders();
        // Signals are the host program's business (Program.Main), not the in-process server's.
        b.Services.AddSingleton<IHostLifetime, SessizOmur>();
        b.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, Ayarlar.Port));
        _app = b.Build();
        _app.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromSeconds(30) });
        _app.Map(Protokol.Yol, OyunBaglantisi);
        _app.MapGet("/saglik", () =>
        {
            int n; lock (Oyun.Kilit) n = Oyun.CevrimiciSayisi;
            return Results.Json(new { tamam = true, cevrimici = n, surum = (int)Protokol.Surum });
        });
        _app.MapGet("/surum.json", () => GuncellemeDosyasi("surum.json"));
        _app.MapGet("/{dosya}", (string dosya) => GuncellemeDosyasi(dosya));
        _app.MapPost("/istemci/hata", HataRaporu);
        await _app.StartAsync();
        var adres = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        Port = new Uri(adres).Port;
        if (Ayarlar.TikMs > 0) _tik = Task.Run(TikDongusu);
        Oyun.Yaz("Miteria sunucu vekili dinliyor: " + Adres + "  (sağlık: " + HttpAdresi + "/saglik)");
        return Port;
    }

    /// <summary>Stops; with KapanisBildir set, everyone gets SunucuKapaniyor first.</summary>
    public async Task DurdurAsync()
    {
        if (_app == null) return;
        if (Ayarlar.KapanisBildir)
        {
            lock (Oyun.Kilit) Oyun.HerkeseGonder(new SunucuKapaniyorMesaji { YenidenDeneMs = Ayarlar.YenidenDeneMs });
            await Task.Delay(300);
        }
        lock (Oyun.Kilit) foreach (var bg in Oyun.Baglantilar.ToList()) bg.Kapat();
        _durdur.Cancel();
        Task[] bekle; lock (_baglantilar) bekle = _baglantilar.ToArray();
        await Task.WhenAny(Task.WhenAll(bekle), Task.Delay(2000));
        if (_tik != null) await _tik;
        await _app.StopAsync();
        await _app.DisposeAsync();
        _app = null;
        Oyun.Yaz("Miteria sunucu vekili durdu.");
    }

    public async ValueTask DisposeAsync() => await DurdurAsync();

    private async Task TikDongusu()
    {
        using var t = new PeriodicTimer(TimeSpan.FromMilliseconds(Ayarlar.TikMs));
        try
        {
            while (await t.WaitForNextTickAsync(_durdur.Token))
                lock (Oyun.Kilit)
                {
                    try { Oyun.Tik(Oyun.Simdi); }
                    catch (Exception e) { Oyun.Yaz("tik hatası: " + e); }
                }
        }
        catch (OperationCanceledException) { }
    }

    private async Task OyunBaglantisi(HttpContext c)
    {
        if (!c.WebSockets.IsWebSocketRequest) { c.Response.StatusCode = 400; return; }
        using var ws = await c.WebSockets.AcceptWebSocketAsync();
        var bg = new Baglanti(ws, c.Connection.RemoteIpAddress + ":" + c.Connection.RemotePort);
        var gorev = bg.Calis(Oyun, _durdur.Token);
        lock (_baglantilar) _baglantilar.Add(gorev);
        await gorev;
        lock (_baglantilar) _baglantilar.Remove(gorev);
    }

    private IResult GuncellemeDosyasi(string dosya)
    {
        string klasor = Ayarlar.GuncellemeKlasoru;
        if (string.IsNullOrEmpty(klasor) || !Directory.Exists(klasor)) return Results.NotFound();
        string surum = Path.Combine(klasor, "surum.json");
        if (!File.Exists(surum)) return Results.NotFound();
        if (dosya == "surum.json") return Results.File(Path.GetFullPath(surum), "application/json");
        // Only the package files that surum.json names are served.
        try
        {
            using var d = JsonDocument.Parse(File.ReadAllText(surum));
            foreach (var alan in new[] { "windows", "linux" })
                if (d.RootElement.TryGetProperty(alan, out var v) && v.ValueKind == JsonValueKind.String && v.GetString() == dosya
                    && Path.GetFileName(dosya) == dosya && File.Exists(Path.Combine(klasor, dosya)))
                    return Results.File(Path.GetFullPath(Path.Combine(klasor, dosya)), "application/octet-stream");
        }
        catch (JsonException) { }
        return Results.NotFound();
    }

    private async Task HataRaporu(HttpContext c)
    {
        var ms = new MemoryStream();
        var tampon = new byte[8192];
        int n;
        while ((n = await c.Request.Body.ReadAsync(tampon)) > 0 && ms.Length < 256 * 1024) ms.Write(tampon, 0, n);
        string govde = Encoding.UTF8.GetString(ms.ToArray());
        string satir;
        try
        {
            using var d = JsonDocument.Parse(govde);
            string A(string ad) => d.RootElement.TryGetProperty(ad, out var v) ? v.ToString() : "";
            satir = "[istemci hatası] " + A("tur") + " · pilot " + A("pilot") + " · sürüm " + A("surum") + " · " + A("isletim")
                + "\n  " + A("mesaj") + (A("iz").Length > 0 ? "\n  " + A("iz").Replace("\n", "\n  ") : "");
        }
        catch (JsonException) { satir = "[istemci hatası] (JSON değil) " + govde; }
        Oyun.Yaz(satir);
        lock (Oyun.Kilit) Oyun.HataRaporlari.Add(govde);
        await c.Response.WriteAsJsonAsync(new { tamam = true });
    }
}

/// <summary>A host lifetime that takes no signals.</summary>
internal sealed class SessizOmur : IHostLifetime
{
    /// <summary>
    /// WaitForStartAsync hooks nothing here, unlike ASP.NET Core's default ConsoleLifetime, which
    /// sets up Ctrl+C and SIGTERM handlers there that stop the whole application.
    /// </summary>
    public Task WaitForStartAsync(CancellationToken c) => Task.CompletedTask;
    public Task StopAsync(CancellationToken c) => Task.CompletedTask;
}

/// <summary>One client link: decoded frames go to <see cref="Oyun.Isle"/>, replies queue up here.</summary>
public sealed class Baglanti
{
    public const int EnBuyukCerceve = 64 * 1024;
    private readonly WebSocket _ws;
    private readonly Channel<byte[]> _giden = Channel.CreateUnbounded<byte[]>();
    private WebSocketCloseStatus _kapanis = WebSocketCloseStatus.NormalClosure;
    private string _neden = "";
    public readonly string Uzak;
    public Pilot Pilot;
    /// <summary>How many messages were queued on this link.</summary>
    public long GidenSayisi;

    public Baglanti(WebSocket ws, string uzak) { _ws = ws; Uzak = uzak; }

    public void Gonder(Mesaj m)
    {
        if (_giden.Writer.TryWrite(m.Paketle())) Interlocked.Increment(ref GidenSayisi);
    }

    /// <summary>
    /// Takes and decodes the replies still queued. Meant for a link that is not running (made with
    /// a null WebSocket by a test that calls Oyun.Isle itself).
    /// </summary>
    public List<Mesaj> Al()
    {
        var l = new List<Mesaj>();
        while (_giden.Reader.TryRead(out var v)) l.Add(Mesaj.Coz(v, v.Length));
        return l;
    }

    /// <summary>Sends what is queued, then closes the link.</summary>
    public void Kapat() => _giden.Writer.TryComplete();

    private void Hata(WebSocketCloseStatus s, string neden)
    {
        _kapanis = s;
        _neden = neden.Length > 100 ? neden.Substring(0, 100) : neden;
    }

    internal async Task Calis(Oyun oyun, CancellationToken iptal)
    {
        lock (oyun.Kilit) oyun.Baglantilar.Add(this);
        var yazici = Task.Run(() => Yaz(iptal));
        try
        {
            var tampon = new byte[EnBuyukCerceve];
            bool dur = false;
            while (!dur && _ws.State == WebSocketState.Open && !iptal.IsCancellationRequested)
            {
                int dolu = 0;
                WebSocketReceiveResult r = null;
                while (true)
                {
                    if (dolu == tampon.Length) { Hata(WebSocketCloseStatus.MessageTooBig, "çerçeve çok büyük"); dur = true; break; }
                    r = await _ws.ReceiveAsync(new ArraySegment<byte>(tampon, dolu, tampon.Length - dolu), iptal);
                    dolu += r.Count;
                    if (r.EndOfMessage || r.MessageType == WebSocketMessageType.Close) break;
                }
                if (dur) break;
                if (r.MessageType == WebSocketMessageType.Close) break;
                if (r.MessageType != WebSocketMessageType.Binary) { Hata(WebSocketCloseStatus.InvalidMessageType, "ikili çerçeve bekleniyor"); break; }
                Mesaj m;
                try { m = Mesaj.Coz(tampon, dolu); }
                catch (PaketHatasi e) { Hata(WebSocketCloseStatus.InvalidPayloadData, e.Message); oyun.Yaz("bozuk çerçeve (" + Uzak + "): " + e.Message); break; }
                lock (oyun.Kilit)
                {
                    try { oyun.Isle(this, m); }
                    catch (Exception e) { oyun.Yaz("işleme hatası (" + m.Tur + "): " + e); }
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (WebSocketException) { }
        lock (oyun.Kilit) { oyun.Koptu(this); oyun.Baglantilar.Remove(this); }
        _giden.Writer.TryComplete();
        await yazici;
    }

    private async Task Yaz(CancellationToken iptal)
    {
        try
        {
            await foreach (var veri in _giden.Reader.ReadAllAsync(iptal))
                await _ws.SendAsync(new ArraySegment<byte>(veri), WebSocketMessageType.Binary, true, iptal);
            if (_ws.State == WebSocketState.Open || _ws.State == WebSocketState.CloseReceived)
            {
                using var sure = new CancellationTokenSource(1000);
                await _ws.CloseOutputAsync(_kapanis, _neden, sure.Token);
            }
        }
        catch (OperationCanceledException) { }
        catch (WebSocketException) { }
        catch (ObjectDisposedException) { }
    }
}
