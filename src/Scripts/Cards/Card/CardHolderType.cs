/// <summary>
/// Names the places that hold cards: a number holder, a spell holder or the graveyard.
/// </summary>
public enum CardHolderType
{
    Num,
    Spell,
    Graveyard
}
