/*
 * Renders a ship model off-screen into render textures for UI display: one large rotating preview
 * and a cache of small thumbnails keyed by class and side. Olustur puts the root 5000 units below
 * the world origin and builds a camera, model and point light that all work on layer 30. Goster
 * turns the large camera on or off and re-dresses its model only when class, side or paint
 * changes. Kucuk hands out thumbnail textures at once and queues them, and Update draws at most
 * one queued thumbnail per frame through a second camera built on first use. Giydir styles the
 * model for both paths.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Magaza/sahne gemi onizlemesi icin ozel kamera.
    /// Sahnenin 5000 birim altinda, kendi yuzeyine render eder; sonucu UI texture'iyla gosterir.</summary>
    public sealed class GemiOnizleme : MonoBehaviour
    {
        private Camera _kamera;
        private Transform _kok;
        private MeshRenderer _r;
        private MeshFilter _f;
        private ushort _sinif;
        private byte _taraf;
        /// <summary>
        /// Starts at ushort.MaxValue so the cache check in Goster does not skip the first call; the
        /// default paint argument is 0.
        /// </summary>
        private ushort _boya = ushort.MaxValue;
        /// <summary>
        /// Both cameras' culling masks and both lights' culling masks use this layer, and the model
        /// objects are placed on it.
        /// </summary>
        public const int Katman = 30;

        public RenderTexture Doku { get; private set; }

        /// <summary>
        /// Kur must run before the first Update, because Update and Goster read _kamera and only
        /// Kur assigns it.
        /// </summary>
        public static GemiOnizleme Olustur(Transform ebeveyn)
        {
            var kok = new GameObject("GemiOnizleme");
            kok.transform.SetParent(ebeveyn, false);
            kok.transform.position = new Vector3(0f, -5000f, 0f);
            var go = kok.AddComponent<GemiOnizleme>();
            go.Kur();
            return go;
        }

        private void Kur()
        {
            Doku = new RenderTexture(900, 640, 24, RenderTextureFormat.ARGB32);
            Doku.name = "GemiOnizleme";
            Doku.antiAliasing = 4;

            var km = new GameObject("OnizlemeKamerasi");
            km.transform.SetParent(transform, false);
            km.transform.localPosition = new Vector3(0f, 4.2f, -7.2f);
            km.transform.localRotation = Quaternion.Euler(28f, 0f, 0f);
            _kamera = km.AddComponent<Camera>();
            _kamera.cullingMask = 1 << Katman;
            _kamera.clearFlags = CameraClearFlags.SolidColor;
            // A fully transparent clear colour lets the UI behind the texture show around the
            // ship.
            _kamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
            _kamera.fieldOfView = 34f;
            _kamera.targetTexture = Doku;
            // Stays off until Goster opens it, so the preview costs nothing while hidden.
            _kamera.enabled = false;
            km.AddComponent<UniversalAdditionalCameraData>().renderPostProcessing = false;

            var g = new GameObject("Model");
            g.layer = Katman;
            g.transform.SetParent(transform, false);
            _kok = g.transform;
            _f = g.AddComponent<MeshFilter>();
            _r = g.AddComponent<MeshRenderer>();
            _r.sharedMaterial = Kaynak.Gemi;

            var ik = new GameObject("OnizlemeIsigi").AddComponent<Light>();
            ik.transform.SetParent(transform, false);
            ik.transform.localPosition = new Vector3(-3f, 5f, -3f);
            ik.type = LightType.Point;
            ik.range = 18f;
            ik.intensity = 6f;
            ik.color = new Color(0.8f, 0.9f, 1f);
            ik.cullingMask = 1 << Katman;
        }

        /// <summary>
        /// If the class or its model can't be found, it returns early and the previous mesh and
        /// colours stay in place.
        /// </summary>
        private static void Giydir(MeshFilter f, MeshRenderer r, Transform kok, ushort sinif, byte taraf, ushort boya)
        {
            var gs = GemiSinifi.Bul(sinif);
            if (gs == null) return;
            var m = ModelKutuphanesi.Al("Gemi" + gs.ModelNo);
            if (m == null) return;
            f.sharedMesh = m.Mesh;
            // Uzun eksen hedef uzunlugu tutacak sekilde olcele
            float hedef = 6.6f;
            float uzun = Mathf.Max(m.Uzunluk, m.Genislik);
            // Example: Uzunluk 11 and Genislik 3 give a scale of 6.6 / 11 = 0.6, so the longer
            // axis comes out at 6.6 units.
            kok.localScale = Vector3.one * (hedef / uzun);

            var pb = new MaterialPropertyBlock();
            // A paint value of 0 means no paint, and the side colour is used instead.
            var boyaUrun = (boya != 0) ? Magaza.Urun(boya) : null;
            var taban = boyaUrun != null ? GemiGorunumu.RgbRenk(boyaUrun.Renk) : Renkler.Taraf(taraf);
            // Premium styling needs both the Premium flag and a non-zero glow colour.
            var premium = gs.Premium && gs.Parlama != 0;
            var parlamaRenk = premium ? GemiGorunumu.RgbRenk(gs.Parlama) : taban;
            // For premium ships the base colour is blended 55% of the way toward the glow colour.
            pb.SetColor("_TarafRengi", premium ? Color.Lerp(taban, parlamaRenk, 0.55f) : taban);
            pb.SetFloat("_ParlamaGucu", premium ? 4.6f : 3f);
            pb.SetFloat("_KaplamaOlcek", premium ? 3.2f : 2.4f);
            pb.SetFloat("_Nabiz", premium ? 0.7f : 0f);
            pb.SetColor("_KenarRengi", premium ? parlamaRenk * 0.9f : Color.Lerp(new Color(0.35f, 0.55f, 0.9f), taban, 0.35f));
            pb.SetColor("_Ton", boyaUrun != null && boyaUrun.Ton != 0 ? GemiGorunumu.RgbRenk(boyaUrun.Ton) * 1.3f : Color.white);
            // The property block applies per renderer, so the shared Kaynak.Gemi material is not
            // changed.
            r.SetPropertyBlock(pb);
        }

        public void Goster(ushort sinif, byte taraf, bool acik, ushort boya = 0)
        {
            if (acik)
            {
                _kamera.enabled = true;
            }
            else
            {
                // If Tut was called earlier in this frame, closing does not switch the camera off.
                // In either case the model is not updated while closed.
                if (_sahip == 0) _kamera.enabled = false;
                return;
            }
            // When the same class, side and paint are requested again, the model is not rebuilt.
            if (sinif == _sinif && taraf == _taraf && boya == _boya) return;
            _sinif = sinif; _taraf = taraf; _boya = boya;
            Giydir(_f, _r, _kok, sinif, taraf, boya);
        }

        // --- Magaza kucuk gemi gorselleri ---
        private readonly System.Collections.Generic.Dictionary<int, RenderTexture> _kucukler = new System.Collections.Generic.Dictionary<int, RenderTexture>();
        private readonly System.Collections.Generic.Queue<int> _kuyruk = new System.Collections.Generic.Queue<int>();
        private Camera _kKamera;
        private Transform _kKok;
        private MeshFilter _kf;
        private MeshRenderer _kr;
        private int _kucukKare;
        /// <summary>
        /// Set to 1 by Tut and cleared in every LateUpdate, so it only holds during the current
        /// frame.
        /// </summary>
        private int _sahip;

        /// <summary>Bu kare onizleme tutulur (LateUpdate'te sifirlanir).</summary>
        public void Tut() { _sahip = 1; }

        /// <summary>440x300 kucuk gemi gorseli (RenderTexture). Ilk cagrida ilgili sinif/taraf
        /// cizilmek uzere kuyruga alinir.</summary>
        public UnityEngine.Texture Kucuk(ushort sinif, byte taraf)
        {
            // Packs the class into the low 16 bits and the side above them. For example, class 5
            // and side 2 give 5 | 131072 = 131077, and KucukleriIsle unpacks this key.
            int anah = sinif | (taraf << 16);
            if (!_kucukler.TryGetValue(anah, out var doku))
            {
                doku = new RenderTexture(440, 300, 24, RenderTextureFormat.ARGB32);
                doku.name = "GemiKucuk" + sinif;
                doku.antiAliasing = 4;
                _kucukler[anah] = doku;
                _kuyruk.Enqueue(anah);
            }
            else if (!doku.IsCreated() && !_kuyruk.Contains(anah))
                _kuyruk.Enqueue(anah);
            return doku;
        }

        private void KucukKur()
        {
            var kok = new GameObject("KucukSahne");
            kok.transform.SetParent(transform, false);
            // Moved 600 units along X, away from the large preview's model, because both cameras
            // render layer 30.
            kok.transform.localPosition = new Vector3(600f, 0f, 0f);
            var km = new GameObject("KucukKamera");
            km.transform.SetParent(kok.transform, false);
            km.transform.localPosition = new Vector3(0f, 4.6f, -7f);
            km.transform.localRotation = Quaternion.Euler(31f, 0f, 0f);
            _kKamera = km.AddComponent<Camera>();
            _kKamera.cullingMask = 1 << Katman;
            _kKamera.clearFlags = CameraClearFlags.SolidColor;
            _kKamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
            _kKamera.fieldOfView = 34f;
            _kKamera.enabled = false;
            km.AddComponent<UniversalAdditionalCameraData>().renderPostProcessing = false;

            var g = new GameObject("KucukModel");
            g.layer = Katman;
            g.transform.SetParent(kok.transform, false);
            // The thumbnail model keeps a fixed 38 degree turn instead of spinning.
            g.transform.localRotation = Quaternion.Euler(0f, 38f, 0f);
            _kKok = g.transform;
            _kf = g.AddComponent<MeshFilter>();
            _kr = g.AddComponent<MeshRenderer>();
            _kr.sharedMaterial = Kaynak.Gemi;

            var ik = new GameObject("KucukIsik").AddComponent<Light>();
            ik.transform.SetParent(kok.transform, false);
            ik.transform.localPosition = new Vector3(-3f, 5f, -3f);
            ik.type = LightType.Point;
            ik.range = 18f;
            ik.intensity = 6f;
            ik.color = new Color(0.8f, 0.9f, 1f);
            ik.cullingMask = 1 << Katman;
        }

        /// <summary>Kuyruktaki kucuk gemi gorsellerini sirayla cizer.</summary>
        private void KucukleriIsle()
        {
            // While the fallback camera is still rendering, it counts down frames. Once the count
            // reaches zero, the camera is switched off and detached so it stops drawing into the
            // finished texture.
            if (_kKamera != null && _kKamera.enabled)
            {
                if (--_kucukKare > 0) return;
                _kKamera.enabled = false;
                _kKamera.targetTexture = null;
            }
            if (_kuyruk.Count == 0) return;
            // The thumbnail rig is built only when the first thumbnail is actually drawn.
            if (_kKamera == null) KucukKur();
            int anah = _kuyruk.Dequeue();
            // Paint is always 0 here, so thumbnails show only class and side colours.
            Giydir(_kf, _kr, _kKok, (ushort)(anah & 0xFFFF), (byte)(anah >> 16), 0);
            var doku = _kucukler[anah];
            if (!doku.IsCreated()) doku.Create();
            var istek = new UniversalRenderPipeline.SingleCameraRequest { destination = doku };
            // If URP supports a single-camera render request, the thumbnail is drawn on demand.
            // Otherwise the camera is enabled with the texture as its target for a few frames.
            if (RenderPipeline.SupportsRenderRequest<UniversalRenderPipeline.SingleCameraRequest>(_kKamera, istek))
                RenderPipeline.SubmitRenderRequest<UniversalRenderPipeline.SingleCameraRequest>(_kKamera, istek);
            else
            {
                _kKamera.targetTexture = doku;
                _kKamera.enabled = true;
                _kucukKare = 3; // render tamamlanana kadar bu kamerayi acik birak
            }
        }

        private void LateUpdate() { _sahip = 0; } // onizleme yalniz o ekran acikken Tut ile korunur

        private void Update()
        {
            if (_kamera.enabled)
                _kok.localRotation = Quaternion.Euler(0f, Time.unscaledTime * 22f, 0f);
            KucukleriIsle();
        }
    }
}
