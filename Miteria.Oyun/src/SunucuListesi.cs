using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Miteria.Oyun
{
    /// <summary>
    /// Oyuncunun seçebildiği sunucular. Liste uzak bir JSON'dan gelir — böylece hem
    /// kapasite büyütülünce hem de yeni bölge açılınca oyunu yeniden indirtmek gerekmez.
    /// Listede anlamadığı alanı yok sayacak kadar kibar: eski bir oyun yeni sunucuyu
    /// atlamalı, çökmemeli.
    /// </summary>
    public static class SunucuListesi
    {
        /// <summary>Uzak liste. Bulunamazsa gömülü liste kullanılır.</summary>
        public const string ListeAdresi = "https://oyun-sunucu.example/sunucular.json";

        /// <summary>Listede yenisi/değişen varsa.</summary>
        public static event Action Degisti;

        public static Sunucu Secili
        {
            get
            {
                // An unknown or missing saved id falls back to the first listed server, and to the
                // built-in entry when the list is empty, so this getter never returns null.
                string kimlik = PlayerPrefs.GetString("zg.sunucuKimlik", "");
                foreach (var s in Sunucular) if (s.kimlik == kimlik) return s;
                return Sunucular.Count > 0 ? Sunucular[0] : Gomulu[0];
            }
        }

        public static void Sec(Sunucu s)
        {
            // Only the id is saved, not the address, so a later list with a new address for the
            // same id is picked up on the next read.
            PlayerPrefs.SetString("zg.sunucuKimlik", s.kimlik);
            PlayerPrefs.Save();
            if (OyunYoneticisi.O != null) OyunYoneticisi.O.SunucuAdresi = s.adres;
            Degisti?.Invoke();
        }

        public static void Yenile(MonoBehaviour sahip)
        {
            // A refresh already in flight is ignored rather than queued, so one list download and
            // one set of health checks run at a time.
            if (_yukleniyor || sahip == null) return;
            sahip.StartCoroutine(Calis(sahip));
        }

        private static IEnumerator Calis(MonoBehaviour sahip)
        {
            _yukleniyor = true;
            // The 6 second timeout limits how long the list refresh can wait before falling back
            // to the current entries.
            using var r = UnityWebRequest.Get(ListeAdresi);
            r.timeout = 6;
            yield return r.SendWebRequest();
            // On network or parse failure the current list is kept unchanged, so players keep the
            // built-in or last good servers.
            if (r.result == UnityWebRequest.Result.Success)
            {
                Liste geldi = null;
                try { geldi = UnityEngine.JsonUtility.FromJson<Liste>(r.downloadHandler.text); }
                catch { }
                if (geldi != null && geldi.sunucular != null && geldi.sunucular.Length > 0)
                {
                    // The old entries are cleared only after a non-empty list has parsed; entries
                    // without an id or address are then dropped, and if none survive the built-in
                    // list is restored.
                    Sunucular.Clear();
                    foreach (var s in geldi.sunucular)
                        if (s != null && !string.IsNullOrEmpty(s.kimlik) && !string.IsNullOrEmpty(s.adres))
                            Sunucular.Add(s);
                    if (Sunucular.Count == 0) Sunucular.AddRange(Gomulu); // boş liste = internet yok sayılır
                }
            }
            // Every server is marked as being checked before the event fires, so the UI never
            // shows a stale up or down state while checks run.
            foreach (var s in Sunucular) s.Durum = Durum.Yoklaniyor;
            Degisti?.Invoke();

            // Seçili sunucu (yoksa listedeki ilk), adres elle verilmemişse — tüm akış şimdi ona bağlanmalı.
            // Bu olmadan oyuncu hiçbir zaman farklı bir bölgeye giremezdi.
            if (OyunYoneticisi.O != null && !Komut.Var("-sunucu"))
                OyunYoneticisi.O.SunucuAdresi = Secili.adres;

            // A copy is iterated because a later refresh may clear and refill the shared list
            // while these checks are still running.
            foreach (var s in new List<Sunucu>(Sunucular))
                sahip.StartCoroutine(Yokla(s));
            // The flag is cleared once the checks have started, not when they finish, so a new
            // refresh may overlap probes that are still running.
            _yukleniyor = false;
        }

        private static readonly Sunucu[] Gomulu =
        {
            new Sunucu{kimlik="miteria-1", ad="Miteria-1", bolge="Avrupa",
                       adres="wss://oyun-sunucu.example/oyun", saglik="https://oyun-sunucu.example/saglik"},
        };
        public static readonly List<Sunucu> Sunucular = new List<Sunucu>(Gomulu);
        private static bool _yukleniyor;

        private static IEnumerator Yokla(Sunucu s)
        {
            // Sağlık adresi yoksa yoklama yapılmaz; sunucu açık sayılır.
            if (string.IsNullOrEmpty(s.saglik)) { s.Durum = Durum.Acik; yield break; }
            // Delay is real wall time that includes the full request and any timeout, so a failed
            // probe can report about 6000 ms.
            float t0 = Time.realtimeSinceStartup;
            using var r = UnityWebRequest.Get(s.saglik);
            r.timeout = 6;
            yield return r.SendWebRequest();
            s.GecikmeMs = Mathf.RoundToInt((Time.realtimeSinceStartup - t0) * 1000f);
            Saglik yanit = null;
            if (r.result == UnityWebRequest.Result.Success)
            {
                try { yanit = UnityEngine.JsonUtility.FromJson<Saglik>(r.downloadHandler.text); }
                catch { }
            }
            // A server counts as up only if the health reply parses and reports tamam; a timeout,
            // HTTP error or bad JSON all mark it down.
            s.Durum = (yanit != null && yanit.tamam) ? Durum.Acik : Durum.Kapali;
            s.Cevrimici = yanit != null ? yanit.cevrimici : 0;
            Degisti?.Invoke();
        }

        [Serializable]
        public sealed class Sunucu
        {
            public string kimlik;        // kayıtta seçili sunucu olarak yazılan değer
            public string ad;            // "Miteria-1"
            public string bolge;         // "Avrupa", "Orta Doğu"…
            public string adres;         // wss://…
            public string saglik;        // http(s)://…/saglik — listede bu alan yoksa yoklama atlanır

            /// <summary>
            /// These runtime-only fields are skipped by JsonUtility, so health results are never
            /// read from or written to the list JSON.
            /// </summary>
            [NonSerialized] public Durum Durum;
            [NonSerialized] public int Cevrimici;
            [NonSerialized] public int GecikmeMs;
        }
        public enum Durum { Yoklaniyor, Acik, Kapali }
        [Serializable] private sealed class Liste { public Sunucu[] sunucular; }
        [Serializable] private sealed class Saglik { public bool tamam; public int cevrimici; public int surum; }
    }
}
