/// <summary>
/// A collection of timed spell effects that SpellManager updates and interrupts.
/// </summary>
public interface ISpellEffectCollection
{
    void Update();
    void InterruptAllEffects();
}
