/*
 * When the object wakes, builds a 1 by 1 quad mesh for a shader effect, passing the same 0 to 1
 * range for both UV arguments, and keeps the material the Utility helper returns.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class BlackHoleEffect : MonoBehaviour {
    private Material mat;

    private void Awake() {
        Vector2 uvs = new Vector2(0, 1);
        mat = Utility.GenerateMeshAndPrepareRendererForQuadShaderEffect(gameObject, 1, 1, true, uvs, uvs);
    }
}
