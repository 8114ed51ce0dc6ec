using UnityEngine;
using UnityStandardAssets.ImageEffects;


/// <summary>
/// The camera's post-process pass: the greyscale blend of Grayscale, followed by whatever
/// PostProcessCustomCallback listeners draw (the portal collapse). Starts in full colour.
/// </summary>
[AddComponentMenu("Image Effects/Uber Post Process")]
public class UberPostProcess : Grayscale, IGreyscaleEffectProvider
{
    private int propLerpFactorId;


    protected override void Init()
    {
        base.Init();

        propLerpFactorId = Shader.PropertyToID("_LerpFactor");
        LerpFactor = 0;
    }

    /// <param name="factor"> 0 is full colour, 1 full grey; eases may overshoot this range </param>
    public void SetGreyscaleFactor(float factor)
    {
        LerpFactor = factor;
    }

    // Called by camera to apply image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetFloat(propLerpFactorId, LerpFactor);

        Graphics.Blit(source, destination, material);

        PostProcessCustomCallback.Invoke(source, destination);
    }
}
