/*
 * A grayscale image effect on a camera. Each rendered frame, it passes LerpFactor to the shader's
 * _LerpFactor and blits the source through the material that ImageEffectBase created. LerpFactor
 * is held between 0 and 1 in the inspector.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Color Adjustments/Grayscale")]
    public class Grayscale : ImageEffectBase {
        int propLerpFactorId;

        [Range(0f, 1f)]
        public float LerpFactor = 1;

        protected override void Init() {
            // Runs from the base Awake only once the material exists, and caches the property id
            // so each frame avoids a string lookup.
            propLerpFactorId = Shader.PropertyToID("_LerpFactor");
        }

        // Called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination) {
            material.SetFloat(propLerpFactorId, LerpFactor);

            Graphics.Blit(source, destination, material);
        }
    }
}
