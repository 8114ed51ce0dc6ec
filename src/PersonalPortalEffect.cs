using System;
using UnityEngine;
using Prime31.GoKitLite;

/// <summary>
/// Pooled circle placed by the Personal Portal skill: for its duration it collects every enemy
/// inside it, then reports Finished with itself as custom data and returns to the pool.
/// </summary>
public class PersonalPortalEffect : MonoBehaviour
{
    private Collider2D[] collidersCache = new Collider2D[20];
    private Spell sourceSpell;
    private bool isSkill;
    private Vector2 position;
    private float radius;
    private int collisionMask;
    private bool addEnergy;
    private Vector3 initialScale;

    private Action<Transform, float> dOnEffectUpdate;
    private Action<Transform> dOnEffectComplete;

    /// <summary> Enemies collected by the current (or last finished) effect </summary>
    public int UnitsCollected { get; private set; }

    private void Awake()
    {
        initialScale = transform.localScale;

        dOnEffectUpdate = OnEffectUpdate;
        dOnEffectComplete = OnEffectComplete;
    }

    public PersonalPortalEffect Reset(Spell sourceSpell, bool isSkill, Vector2 position, float duration, float radius,
        int collisionMask, bool addEnergy)
    {
        this.sourceSpell = sourceSpell;
        this.isSkill = isSkill;
        this.position = position;
        this.radius = radius;
        this.collisionMask = collisionMask;
        this.addEnergy = addEnergy;
        UnitsCollected = 0;

        transform.position = position;
        // The prefab circle is drawn with a radius of one unit.
        transform.localScale = initialScale * radius;

        GoKitLite.instance.customAction(transform, duration, dOnEffectUpdate)
            .setCompletionHandler(dOnEffectComplete);

        return this;
    }

    private void OnEffectUpdate(Transform transf, float t)
    {
        int resultsCount = Physics2D.OverlapCircleNonAlloc(position, radius, collidersCache, collisionMask);
        for (int i = 0; i < resultsCount; i++)
        {
            EnemyBehaviour enemy = collidersCache[i].GetComponent<EnemyBehaviour>();
            // Enemies already fading out (and ghosts) are refused, so each one is counted once.
            if (enemy.CollectWithSpell(new EnemyBehaviour.CollectionWithSpellParams(
                EnemyPoolingReason.Collected | EnemyPoolingReason.WithSpell, addEnergy)))
            {
                UnitsCollected++;
                GameManager.SpellManager.SharedPersonalPortalProfile.EnemyCollisionSFX.Play();
            }
        }
    }

    private void OnEffectComplete(Transform transf)
    {
        EventRelay.FireOnSpellEffectChanged(sourceSpell, isSkill, SpellState.Finished, this);
        sourceSpell = null;
        GameManager.SpellManager.SharedPersonalPortalProfile.ReturnEffect(this);
    }
}
