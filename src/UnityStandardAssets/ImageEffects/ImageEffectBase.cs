using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("")]
    public class ImageEffectBase : MonoBehaviour {
        [SerializeField]
        private Shader shader;

        protected Material material;

        protected virtual void Init() { }

        void Awake() {
            if (!SystemInfo.supportsImageEffects || !shader || !shader.isSupported) {
                enabled = false;
                return;
            }
            
            material = new Material(shader);
            // Hidden and not saved, so it must be destroyed by hand, as OnDisable does.
            material.hideFlags = HideFlags.HideAndDontSave;

            Init();
        }

        /// <summary>
        /// The material is created only in Awake, so after a disable and re-enable it is gone and
        /// not rebuilt.
        /// </summary>
        protected virtual void OnDisable() {
            if (material) {
                DestroyImmediate(material);
            }
        }
    }
}
