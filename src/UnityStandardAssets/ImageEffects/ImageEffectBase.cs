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
            // Hidden and not saved, so it must be destroyed by hand, as OnDestroy does.
            material.hideFlags = HideFlags.HideAndDontSave;

            Init();
        }

        /// <summary>
        /// The material is created only in Awake, so it lives until the component is destroyed and
        /// a disabled effect finds it again when enabled.
        /// </summary>
        protected virtual void OnDestroy() {
            if (material) {
                DestroyImmediate(material);
            }
        }
    }
}
