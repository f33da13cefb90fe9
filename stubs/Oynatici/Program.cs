// Does the host's part in Unity's place: loads the game's script assembly, calls its
// [RuntimeInitializeOnLoadMethod] methods as Unity does at start, then runs its frames at about
// 30 a second and reads one command a line from standard input (see Konsol).
// Command-line arguments reach the game unchanged (e.g. -sunucu ws://127.0.0.1:5300/oyun -dil en).
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Miteria.Oynatici
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var konsol = new Konsol();
            EngineHost.UrlOpened += adres => Konsol.AdresAcildi(adres, Console.WriteLine);
            EngineHost.RunStartup(Assembly.Load("Miteria.Oyun"));

            var komutlar = new BlockingCollection<string>();
            var okuyucu = new Thread(() =>
            {
                string satir;
                while ((satir = Console.ReadLine()) != null) komutlar.Add(satir);
                komutlar.CompleteAdding();
            }) { IsBackground = true };
            okuyucu.Start();

            konsol.Ilerlet(1f);
            Console.WriteLine(konsol.Ekran());
            while (!konsol.Bitti)
            {
                if (komutlar.TryTake(out string komut))
                {
                    string cikti = konsol.Calistir(komut);
                    if (cikti.Length > 0) Console.WriteLine(cikti);
                }
                else if (komutlar.IsCompleted) konsol.Calistir("cik");
                else konsol.Ilerlet(Konsol.KareSuresi);
            }
            return 0;
        }
    }
}
