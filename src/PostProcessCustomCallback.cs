using System;
using UnityEngine;


/// <summary>
/// Lets gameplay objects draw into the camera's post-process pass: UberPostProcess calls Invoke
/// from its OnRenderImage with the source and destination textures.
/// </summary>
public static class PostProcessCustomCallback
{
    private static Action<RenderTexture, RenderTexture> listeners;

    /// <summary> High quality post-processing (the collapse effect then uses a white background) </summary>
    public static bool HD { get; }


    public static void AddListener(Action<RenderTexture, RenderTexture> listener)
    {
        listeners += listener;
    }

    /// <summary> Removing a listener that is not added does nothing </summary>
    public static void RemoveListener(Action<RenderTexture, RenderTexture> listener)
    {
        listeners -= listener;
    }

    public static void Invoke(RenderTexture source, RenderTexture destination)
    {
        if (listeners != null)
        {
            listeners(source, destination);
        }
    }
}
