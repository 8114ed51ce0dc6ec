/*
 * Drives one pooled time-collapse wave. Reset turns on the full-screen shader effect and starts a
 * GoKitLite custom action that, after the cast delay, feeds an eased t from 0 to 1 over the
 * expansion time. Each update grows the radius to MaxEfectRadius * t around the world origin and
 * collects enemies the circle reaches, skipping those that were already inside on earlier updates.
 * On completion it fires the finished event, hides the effect and pushes itself back to the pool.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Prime31.GoKitLite;
using DG.Tweening;

public class SpellTimeCollapseWave : MonoBehaviour
{
    private ITimeCollapseShaderEffect effect;
    private float previousRadius;
    private SpellTimeCollapse.SpellTimeCollapseWaveParams waveParams;
    private bool isSkill;

    private Action<Transform, float> dOnExpansionUpdate;
    private Action<Transform> dOnExpansionComplete;

    public float CurrentRadius { get; private set; }
    /// <summary>
    /// A wave counts as pooled while its GameObject is inactive.
    /// </summary>
    public bool IsPooled { get { return !gameObject.activeSelf; } }

    private void Awake()
    {
        CacheEffect();

        dOnExpansionUpdate = OnExpansionUpdate;
        dOnExpansionComplete = OnExpansionComplete;
    }

    private void CacheEffect()
    {
        // The component is cast to the interface, so the FullScreenShaderEffect found here must
        // implement ITimeCollapseShaderEffect.
        effect = GetComponent<FullScreenShaderEffect>() as ITimeCollapseShaderEffect;
        effect.SetMaxRadius(GameManager.SpellManager.SharedTimeCollapseProfile.MaxEfectRadius);
        effect.SetActive(false);
    }

    public void Reset(SpellTimeCollapse.SpellTimeCollapseWaveParams waveParams, bool isSkill, float castDelay, float expansionTime)
    {
        effect.SetActive(true);
        // Starting from 0 makes the first update test every collider inside the radius.
        previousRadius = 0;
        this.waveParams = waveParams;
        this.isSkill = isSkill;

        Prime31.GoKitLite.GoKitLite.instance.customAction(waveParams.ParentTransform, expansionTime, dOnExpansionUpdate)
            .setDelay( castDelay)
            .setEaseFunction(waveParams.ExpansionEasingFunc)
            .setCompletionHandler(dOnExpansionComplete);
    }

    private void OnExpansionUpdate(Transform transf, float t)
    {
        float radius = GameManager.SpellManager.SharedTimeCollapseProfile.MaxEfectRadius * t;
        // Enemies whose current and previous distances both lie within previousRadius -
        // EnemyRadius were passed on earlier updates. The comparison uses squares to avoid a
        // square root. For example, a previousRadius of 5 and an EnemyRadius of 0.5 give 4.5,
        // squared 20.25.
        float passedRadiusSqr = previousRadius - EnemyBehaviour.EnemyRadius;
        passedRadiusSqr *= passedRadiusSqr;
        effect.SetEffectTime(t);
        CurrentRadius = radius;
        
        Collider2D[] cCache = waveParams.collidersCache;
        int resultsCount = Physics2D.OverlapCircleNonAlloc(Vector2.zero, radius, cCache,
                                                           waveParams.CollisionMask);
        for (int i = 0; i < resultsCount; i++)
        {
            EnemyBehaviour enemy = cCache[i].GetComponent<EnemyBehaviour>();
            if (enemy.State == EnemyState.Teleporting ||
                (enemy.DistanceToCentreSqr < passedRadiusSqr && enemy.OldDistanceSqr < passedRadiusSqr))
            {
                continue;
            }
            // The reason flags are combined into one value, and the returned bool decides whether
            // the collision sound plays.
            bool playCollisionSFX = enemy.CollectWithSpell(new EnemyBehaviour.CollectionWithSpellParams(
                                                            EnemyPoolingReason.Collected | EnemyPoolingReason.WithSpell | EnemyPoolingReason.WithTimeCollapse, waveParams.AddsEnergy));
            if (playCollisionSFX)
            {
                GameManager.SpellManager.SharedTimeCollapseProfile.EnemyCollisionSFX.Play();
            }
        }

        previousRadius = radius;
    }

    private void OnExpansionComplete(Transform transf)
    {
        EventRelay.FireOnSpellEffectChanged(waveParams.Spell, isSkill, SpellState.Finished, null);
        // Cleared only after the event, which still reads waveParams.Spell.
        waveParams = null;
        effect.SetActive(false);
        GameManager.SpellManager.SharedTimeCollapseProfile.PushWave(this);
    }
}
