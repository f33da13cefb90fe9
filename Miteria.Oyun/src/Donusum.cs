using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>
    /// Sunucunun uzaydaki konumu ile Unity dünyasının konumu arasında tek yer.
    /// Başka hiçbir yerde bu çevirimi yapma: ölçek ya da işaret bir yere yazılırsa
    /// gemi ile mermi ayrı uzaylara düşer.
    /// </summary>
    public static class Donusum
    {
        /// <summary>Sahnede 1 birim = sunucuda 100 birim.</summary>
        public const float Olcek = 0.01f;

        public static Vector3 Dunyaya(double x, double y)
        {
            // Server y grows opposite to scene z; for example server (250, 100) maps to scene
            // (2.5, 0, -1).
            return new Vector3((float)(x * Olcek), 0f, (float)(-y * Olcek));
        }

        public static void Haritaya(Vector3 p, out int x, out int y)
        {
            // This is the inverse of Dunyaya, rounded to whole server units; scene (2.5, 0, -1)
            // gives back (250, 100). Scene height is dropped.
            x = Mathf.RoundToInt(p.x / Olcek);
            y = Mathf.RoundToInt(-p.z / Olcek);
        }
    }
}
