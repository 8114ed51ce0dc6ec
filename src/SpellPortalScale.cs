/*
 * Negative spell: a cast adds a timed width factor to SpellManager's shared collection, and the
 * nested collection applies the aggregated factor to all portals through PortalManager.
 */
using UnityEngine;
using Holoville.HOTween;
using DG.Tweening;

public class SpellPortalScale : Spell
{
    [SerializeField] private float duration = 5;
    /// <summary>
    /// The factor contributed by each cast; 0.7 is passed on to the collection as is.
    /// </summary>
    [SerializeField] private float scaleFactor = 0.7f;

    public override SpellType Type
    {
        get { return SpellType.PortalScale; }
    }
	
	public override bool IsNegativeEffect
	{
		get { return true; }
	}

    public override void Cast(bool isSkill, int skillLevel = 0)
    {
        GameManager.SpellManager.SpellPortalScaleEffectCollection.AddEffect(duration, scaleFactor, this, isSkill);

        base.Cast(isSkill, skillLevel);
    }
	
	protected override void PlayCastSFX()
	{
		GameManager.SpellManager.SharedPortalScaleProfile.CastSFX.Play();
	}

    public class SpellPortalScaleEffectCollection : SpellEffectCollectionFloat
    {
        public SpellPortalScaleEffectCollection(AggregationType type, float noEffectValue) : base(type, noEffectValue) { }

        /// <summary>
        /// Receives the combined factor of every active scale effect.
        /// </summary>
        protected override void ApplyTotalEffect(float value)
        {
            GameManager.PortalManager.SetPortalsWidthScale(value);
        }
    }
}
