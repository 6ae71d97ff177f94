// Working replacement of the camera-shake asset (the asset itself is third-party and not shipped):
// the component on the camera sets Instance; ShakeOnce moves the camera's local position with a
// random shake that fades in, fades out and comes back to rest, through the project's own
// CameraShakeState phases.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        class Shake
        {
            public float magnitude, fadeIn, fadeOut, fade;
            public CameraShakeState state;
        }

        readonly List<Shake> shakes = new List<Shake>();
        Vector3 rest;

        /// <summary>The phase of the newest shake, Inactive when none is running.</summary>
        public CameraShakeState State => shakes.Count == 0 ? CameraShakeState.Inactive : shakes[shakes.Count - 1].state;

        void Awake()
        {
            Instance = this;
            rest = transform.localPosition;
        }

        /// <summary>One shake that fades in over fadeInTime, then out over fadeOutTime.</summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            if (shakes.Count == 0) rest = transform.localPosition;
            shakes.Add(new Shake { magnitude = magnitude, fadeIn = fadeInTime, fadeOut = fadeOutTime,
                state = fadeInTime > 0f ? CameraShakeState.FadingIn : CameraShakeState.FadingOut, fade = fadeInTime > 0f ? 0f : 1f });
        }

        void Update()
        {
            if (shakes.Count == 0) return;
            Vector3 offset = Vector3.zero;
            for (int i = shakes.Count - 1; i >= 0; i--)
            {
                Shake s = shakes[i];
                if (s.state == CameraShakeState.FadingIn)
                {
                    s.fade += Time.deltaTime / s.fadeIn;
                    if (s.fade >= 1f) { s.fade = 1f; s.state = CameraShakeState.FadingOut; }
                }
                else if (s.state == CameraShakeState.FadingOut)
                {
                    s.fade -= s.fadeOut > 0f ? Time.deltaTime / s.fadeOut : 1f;
                    if (s.fade <= 0f) { s.fade = 0f; s.state = CameraShakeState.Inactive; }
                }
                if (s.state == CameraShakeState.Inactive) { shakes.RemoveAt(i); continue; }
                offset += Random.insideUnitSphere * (s.magnitude * s.fade * 0.1f);
            }
            transform.localPosition = rest + offset;
            if (shakes.Count == 0) transform.localPosition = rest;
        }
    }
}
