/*
 * Serializable sprite and tint pair that copies both onto a SpriteRenderer or a UI Image and
 * returns that target; IsSet checks only the sprite, not the tint.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class TintedSprite
{
    [SerializeField] private Sprite sprite;
    [SerializeField] private Color tint = Color.white;

    public bool IsSet { get { return sprite != null; } }

    public SpriteRenderer ApplyToSpriteRenderer(SpriteRenderer sr)
    {
        sr.sprite = sprite;
        sr.color = tint;
        return sr;
    }

    public Image ApplyToImage(Image img)
    {
        img.sprite = sprite;
        img.color = tint;
        return img;
    }
}
