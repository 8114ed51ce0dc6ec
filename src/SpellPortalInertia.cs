/*
 * Negative spell: a cast adds a timed inertia value to SpellManager's shared effect collection,
 * and the nested collection passes the aggregated total to PortalManager.
 */
using UnityEngine;
using Holoville.HOTween;
using DG.Tweening;

public class SpellPortalInertia : Spell
{
    [SerializeField] private float duration = 5;
    /// <summary>
    /// The value handed to the collection on each cast, limited to 0..1 in the inspector.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float inertia = 0.95f;

    public override SpellType Type
    {
        get { return SpellType.PortalInertia; }
    }

    public override bool IsNegativeEffect
    {
        get { return true; }
    }

    public override void Cast(bool isSkill, int skillLevel = 0)
    {
        // Overlapping casts are combined according to the collection's AggregationType before
        // ApplyTotalEffect runs.
        GameManager.SpellManager.SpellPortalInertiaEffectCollection.AddEffect(duration, inertia, this, isSkill);

        base.Cast(isSkill, skillLevel);
    }
	
	protected override void PlayCastSFX()
	{
		GameManager.SpellManager.SharedPortalInertiaProfile.CastSFX.Play();
	}

    public class SpellPortalInertiaEffectCollection : SpellEffectCollectionFloat
    {
        public SpellPortalInertiaEffectCollection(AggregationType type, float noEffectValue) : base(type, noEffectValue) { }

        /// <summary>
        /// Receives the combined value of all active inertia effects.
        /// </summary>
        protected override void ApplyTotalEffect(float value)
        {
            GameManager.PortalManager.SetInertiaEffectParams(value);
        }
    }
}
