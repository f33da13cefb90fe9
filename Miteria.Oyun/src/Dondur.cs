using UnityEngine;

namespace Miteria.Oyun
{
    // Nesneyi kendi ekseninde sabit hızla döndürür (derece/sn).
    public sealed class Dondur : MonoBehaviour
    {
        public Vector3 Hiz;

        private void Update()
        {
            // Uses frame time so the speed does not depend on frame rate; Space.Self spins about
            // the object's own axes.
            transform.Rotate(Hiz * Time.deltaTime, Space.Self);
        }
    }
}
