using System;
using Velvofen;

/// <summary>
/// A spell whose cast waits for a target; the event argument tells whether the cast was canceled.
/// </summary>
public interface ITargetedSpell
{
    event Action<bool> OnCastStateChange;
    SkillButton SkillButton { set; }
}
