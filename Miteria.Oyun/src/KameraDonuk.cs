/*
 * Billboards the object: each LateUpdate copies the rotation of the game manager's camera, or of
 * Camera.main when there is no manager, and does nothing if neither exists.
 */
using UnityEngine;

namespace Miteria.Oyun
{
    // Nesneyi her karede oyun kamerasıyla aynı yönelimde tutar.
    public sealed class KameraDonuk : MonoBehaviour
    {
        private void LateUpdate()
        {
            OyunYoneticisi y = OyunYoneticisi.O;
            Camera c = y != null ? y.Kamera : Camera.main;
            if (c != null)
            {
                transform.rotation = c.transform.rotation;
            }
        }
    }
}
