// Stand-in for the DOTween package (DG.Tweening), which cannot be had here: only the camera shake that
// GameManager calls, run by the stand-in's frame loop.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShakeExtensions
    {
        /// <summary>
        /// For duration seconds, turns the camera by random angles within strength, about vibrato times a
        /// second, fading out when asked; then puts the rotation back.
        /// </summary>
        public static void DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            Transform transform = target.transform;
            Vector3 rest = transform.localEulerAngles;
            float elapsed = 0f, nextShake = 0f;
            Engine.tweens.Add(dt =>
            {
                elapsed += dt;
                if (elapsed >= duration)
                {
                    transform.localEulerAngles = rest;
                    return false;
                }
                if (elapsed >= nextShake)
                {
                    nextShake += 1f / vibrato;
                    float scale = fadeOut ? 1f - elapsed / duration : 1f;
                    transform.localEulerAngles = rest + new Vector3(strength.x * Random.Range(-1f, 1f), strength.y * Random.Range(-1f, 1f), strength.z * Random.Range(-1f, 1f)) * scale;
                }
                return true;
            });
        }
    }
}
