/*
 * Loads a ship model by name from Resources: the first mesh under Modeller plus a companion _bilgi
 * text asset parsed as JSON. The result is cached per name. A miss is cached as null as well, so a
 * missing model logs its warning only once.
 */
namespace Miteria.Oyun
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Modeller klasöründen mesh'i ve yanındaki _bilgi JSON'unu (boyutlar, namlu ağızları) yükleyip önbelleğe
    /// alır. Bulunamayan model için null önbelleğe alınır.
    /// </summary>
    public static class ModelKutuphanesi
    {
        /// <summary>
        /// JsonUtility fills these fields by matching names in the _bilgi text.
        /// </summary>
        [System.Serializable]
        private sealed class Json
        {
            /// <summary>
            /// Muzzle positions stored flat as x, y, z triples.
            /// </summary>
            public float[] agizlarDuz;
            public float uzunluk;
            public float genislik;
            public float burun;
        }

        private static readonly Dictionary<string, ModelBilgisi> _onbellek = new Dictionary<string, ModelBilgisi>();

        public static ModelBilgisi Al(string ad)
        {
            // Cached null entries return here too, without reloading.
            if (_onbellek.TryGetValue(ad, out var b)) return b;
            var meshler = Resources.LoadAll<Mesh>("Modeller/" + ad);
            var metin = Resources.Load<TextAsset>("Modeller/" + ad + "_bilgi");
            if (meshler == null || meshler.Length == 0 || metin == null) { Debug.LogWarning("[Miteria] model bulunamadı: " + ad); _onbellek[ad] = null; return null; }
            var j = JsonUtility.FromJson<Json>(metin.text);
            // Only the first mesh found under the path is used.
            b = new ModelBilgisi { Mesh = meshler[0], Uzunluk = j.uzunluk, Genislik = j.genislik, Burun = j.burun };
            // Integer division drops leftover values: 7 floats give 2 muzzles.
            int az = j.agizlarDuz != null ? j.agizlarDuz.Length / 3 : 0;
            b.Agizlar = new Vector3[az];
            for (int i = 0; i < az; i++) b.Agizlar[i] = new Vector3(j.agizlarDuz[i * 3], j.agizlarDuz[i * 3 + 1], j.agizlarDuz[i * 3 + 2]);
            _onbellek[ad] = b;
            return b;
        }
    }

    public sealed class ModelBilgisi
    {
        public Mesh Mesh;
        public Vector3[] Agizlar;
        public float Uzunluk, Genislik, Burun;
    }
}
