/*
 * Base class for spells. Subclasses supply the type, whether the effect is negative, and the cast
 * sound. A subclass's Cast override adds its effect and then calls base.Cast, which plays the
 * sound and raises the Started event. Static helpers build upgrade description strings and track
 * spell types in a bitmask.
 */
using System;
using UnityEngine;

public abstract class Spell : MonoBehaviour
{
    /// <summary>
    /// Number of upgrade levels; upgrade arrays hold MAX_UPGRADES entries per level and
    /// MAX_UPGRADES + 1 per-level totals.
    /// </summary>
    public const int MAX_UPGRADES = 5;

    [Serializable]
    public class SharedSpellProfile
    {
        [SerializeField] private SoundClip castSFX;
        public SoundClip CastSFX { get { return castSFX; } }
    }


    public abstract SpellType Type { get; }
    public abstract bool IsNegativeEffect { get; }

    [SerializeField] private Sprite icon;
    [SerializeField, MultilineAttribute] private string buffDescription = "Buff description";

    public Sprite Icon { get { return icon; } }
    public string BuffDescription { get { return buffDescription; } }

    public virtual void Cast(bool isSkill, int skillLevel = 0)
    {
        PlayCastSFX();
        EventRelay.FireOnSpellEffectChanged(this, isSkill, SpellState.Started, null);
    }

    /// <summary>
    /// Throws unless a subclass overrides it.
    /// </summary>
    public virtual void GetSkillUpgradeDescriptions(out string[] descriptions, out string[] upgradedDescriptions, out string baseUpgradeDescription, string blockSeparator)
    {
        throw new NotImplementedException("GetSkillUpgradeDescriptions() for this spell is not implemented");
    }

    protected abstract void PlayCastSFX();

    /// <summary>
    /// 1 gives an empty ending, as in "1 second"; 2.5 gives "s", as in "2.5 seconds".
    /// </summary>
    protected static string SEnding(float value)
    {
        return Mathf.Approximately(value, 1f) ? string.Empty : "s";
    }

    /// <summary>
    /// durationOnLevel must hold MAX_UPGRADES + 1 values with the base at index 0;
    /// durationIncPerLevel must hold MAX_UPGRADES.
    /// </summary>
    protected static void GetSkillUpgradeDurationDescriptions(out string[] descriptions, out string[] upgradedDescriptions, out string baseUpgradeDescription, string blockSeparator, float[] durationIncPerLevel, float[] durationOnLevel,
        string descriptionTemplate = "+{0:0.#} second{1}",
        string upgradedDescriptionTemplate = "{0:0.#} second{1}")
    {
        descriptions = new string[MAX_UPGRADES];
        upgradedDescriptions = new string[MAX_UPGRADES];

        baseUpgradeDescription = string.Format(upgradedDescriptionTemplate,
            durationOnLevel[0], SEnding(durationOnLevel[0]));

        // Entry i pairs increment i with the level total at i + 1. For example, totals {5, 6} and
        // increment 1 give "+1 second" and "6 seconds".
        for (int i = 0; i < MAX_UPGRADES; i++)
        {
            descriptions[i] = string.Format(descriptionTemplate,
                durationIncPerLevel[i], SEnding(durationIncPerLevel[i]));
            upgradedDescriptions[i] = string.Format(upgradedDescriptionTemplate,
                durationOnLevel[i + 1], SEnding(durationOnLevel[i + 1]));
        }
    }

	// Returns if added
	public static bool AddSpellToMask(SpellType type, ref int spellsMask)
	{
		// Each SpellType value owns bit 1 << value; for example, value 3 uses bit 8.
		int typeMask = 1 << (int)type;

		// This is true only when the bit was clear before; the mask gets the bit either way.
		bool wasAdded = (typeMask & spellsMask) == 0;
		spellsMask |= typeMask;

		return wasAdded;
	}
}
