/*
 * Declares a second set of card enums in the Cards namespace, together with global interfaces for
 * choosing targets, holding hunt marks, freeing from debuffs and discarding, all of which work on
 * the Card type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JALDALIX;
using JALDALIX.Duel;
using Cards;

namespace Cards
{
    public enum Element { Fire, Water, Earth, Tree, Metal }
    public enum Trait { Dragon, Human, Demon, Fairy }
    public enum CardType { Champion, Spell, Num }
    public enum SpellType
    {
        Burst,
        Setup,
        Special,
        Counter,
        Continuous
    }
}

/// <summary>
/// This Phase is separate from JALDALIX.Phase; it has SpellCard and Effect steps in place of
/// EffectCard and Setup.
/// </summary>
public enum Phase { Draw, PreCombat, NumberCard, SpellCard, Effect, CombatCalculation }

public interface ITarget
{
    List<Card> target { get; set; }
    int targetCount { get; set; }
    void StartChoosingTarget();
    Task ChooseTarget(Card card);
    void ClientRPC_ChooseTarget(Card card);
    bool IsTargetValid(Card card);
}

public interface IHuntedHandler
{
    int huntMarkCount { get; set; }
    void GetHunted();
}

public interface IDebuff
{
    bool FreeFromDebuff();
}

public interface IDiscard
{
    void StartDiscarding();
    void StopDiscarding();
    void EndDiscarding();
}
