/*
 * A negative spell that adds a timed effect. While at least one effect is active, its collection
 * switches the map to grayscale and lowers a volume scale slot.
 */
using System;
using UnityEngine;

public class SpellColorblind : Spell
{
    public const int VOLUME_SCALE_SLOT = 1;

	public override SpellType Type { get { return SpellType.Colorblind; } }
	public override bool IsNegativeEffect { get { return true; } }

	[Serializable]
	public class SharedColorblindProfile : SharedSpellProfile
	{
		[SerializeField]
		private float volumeScale = 0.7f;
		public float VolumeScale { get { return volumeScale; } }
	}


	public class SpellColorblindEffectCollection : SpellEffectCollection
	{
		bool wasActive;


		protected override void RecalculateTotalEffect()
		{
			base.RecalculateTotalEffect();

			// This acts only when the effect switches between none and some active, so stacked
			// casts do not re-apply it.
			bool isEffectActive = effects.InUse > 0;
			if (wasActive == isEffectActive)
				return;

			GameManager.MapManager.SetGrayscaleFactor(isEffectActive ? 1f : 0f, false);
			// Slot 1 is set to the profile's scale (0.7 by default) while the effect is active and
			// reset to 1 afterwards.
			SharedManager.SetVolumeScaleSlot(VOLUME_SCALE_SLOT, isEffectActive ? GameManager.SpellManager.SharedColorblindProfile.VolumeScale : 1f, true);
			wasActive = isEffectActive;
		}
	}

	// duration
	[SerializeField] private float duration = 5f;
    
    public override void Cast(bool isSkill, int skillLevel = 0)
    {
        // The effect is added before base.Cast raises the Started event.
        GameManager.SpellManager.SpellColorblindEffectCollection.AddEffect(duration, this, isSkill);

        base.Cast(isSkill, skillLevel);
    }

    protected override void PlayCastSFX()
    {
        GameManager.SpellManager.SharedColorblindProfile.CastSFX.Play();
    }
}
