// Stand-in for the Miteria game server (the real server is not part of this project).
//
//   dotnet run --project stubs/MiteriaSunucu [-- options]
//
// Listens on 127.0.0.1 only: WebSocket at ws://127.0.0.1:<port>/oyun (one binary frame = one
// message), GET /saglik, GET /surum.json (+ the packages it names), POST /istemci/hata.
// State is kept in memory only. Ctrl+C stops it.
//
// Settings (command-line option, else environment variable, else default):
//   --port N               MITERIA_PORT            5300 (Protokol.VarsayilanPort); 0 = any free port
//   --kapanis-bildir       MITERIA_KAPANIS_BILDIR  off; 1 = send SunucuKapaniyor to everyone on Ctrl+C
//   --yeniden-dene-ms N    MITERIA_YENIDEN_DENE_MS 5000; the wait that notice tells the clients
//   --guncelleme DIR       MITERIA_GUNCELLEME      none; folder with surum.json and its packages (none: /surum.json is 404)
//   --kuponlar SPEC        MITERIA_KUPONLAR        none; "KOD=kredi:10000,kristal:50;KOD2=..." or a file of such lines
//                                                  (kinds: kredi kristal deneyim onur zegronit kuvarsit plazmit anahtar cakmak)
//   --odeme-adresi URL     MITERIA_ODEME_ADRESI    https://odeme.miteria.example/siparis; where web orders point
//   --tik-ms N             MITERIA_TIK_MS          100; the world tick
//   --tohum N              MITERIA_TOHUM           1; seed of the world's random numbers
//   --sessiz               MITERIA_SESSIZ          off; 1 = print nothing
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Miteria.Sunucu;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        var ayarlar = SunucuAyarlari.Oku(args);
        var sunucu = new SunucuUygulamasi(ayarlar);
        try { await sunucu.BaslatAsync(); }
        catch (Exception e)
        {
            Console.Error.WriteLine("Sunucu başlatılamadı: " + e.Message);
            return 1;
        }
        // Ctrl+C (SIGINT) and SIGTERM both stop it cleanly (the notice first, when set).
        var bitti = new TaskCompletionSource();
        void Dur(PosixSignalContext c) { c.Cancel = true; bitti.TrySetResult(); }
        using var kesme = PosixSignalRegistration.Create(PosixSignal.SIGINT, Dur);
        using var sonlandir = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Dur);
        await bitti.Task;
        await sunucu.DurdurAsync();
        return 0;
    }
}
