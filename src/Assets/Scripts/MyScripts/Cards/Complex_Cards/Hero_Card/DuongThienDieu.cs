/*
 * Hero card whose active skill works in two stages across uses. The first activation sets
 * attackPower to 0 and hands the card to TurnManager's combat-calculation effects. From then on,
 * each change to the CombatCalculation phase sets attackPower from the multiplier, and each combat
 * phase adds it to this side's power unless that side is defending. The second activation sets the
 * multiplier to 2, which ChauPhongMa and HoaLongKhuyen also read.
 */
using UnityEngine;
using System.Threading.Tasks;

public class DuongThienDieu : HeroCard
{
    public int attackPower;
    public bool isTriggeredFirstTime;
    public bool isTriggeredSecondTime;

    /// <summary>
    /// Stays 1 until the second activation, then becomes 2. It is both this card's per-round power
    /// and the scale that other heroes look up.
    /// </summary>
    public int fireHeroPowerMultiplier = 1;

    protected override void Start()
    {
        base.Start();
        TurnManager.Instance.OnPhaseChanged += IncreaseAttackPowerByOneEachRound;
    }

    /// <summary>
    /// Sets attackPower to the multiplier rather than adding to it, so the value stays 1, or 2
    /// after the second activation. It ignores other phases, a defending side and the time before
    /// the first activation.
    /// </summary>
    private void IncreaseAttackPowerByOneEachRound(Phase phase)
    {
        if (isTriggeredFirstTime == false)
        {
            return;
        }

        if ((cardData.isPlayer ? CombatManager.Instance.GetState() : CombatManager.Instance.GetOpponentState()) == CombatManager.State.Defense)
        {
            return;
        }

        if (phase != Phase.CombatCalculation)
        {
            return;
        }

        attackPower = fireHeroPowerMultiplier;
        slot.cardVisual.CardSprite().ShowSubText(attackPower);
    }

    /// <summary>
    /// Adds attackPower to the owning side and shows a popup at this card's slot, then waits 850 ms
    /// so the caller's next step follows the popup. Before the first activation, or while the side
    /// is defending, it returns at once.
    /// </summary>
    override public async Task UseAbilityOnCombatPhase()
    {
        if (isTriggeredFirstTime == false)
        {
            return;
        }

        if ((cardData.isPlayer ? CombatManager.Instance.GetState() : CombatManager.Instance.GetOpponentState()) == CombatManager.State.Defense)
        {
            return;
        }

        if (cardData.isPlayer)
        {
            CombatManager.Instance.playerPower.ChangePower(attackPower);
        }
        else
        {
            CombatManager.Instance.opponentPower.ChangePower(attackPower);
        }

        // Spawn power to show that it works
        SpawnAttackPowerPopup data = new SpawnAttackPowerPopup
        {
            isPlayer = true,
            text = string.Format("+{0}", attackPower),
            position = VectorStringSerializer.SerializeVector3(slot.parent.anchoredPosition)
        };

        PlaySceneManager.Instance.SpawnAttackPowerPopup(data);

        await Task.Delay(850);
    }

    protected override bool PassCondition()
    {
        return true;
    }

    #region Passive_Skill
    public override void GetTargeted(Card source)
    {

    }

    public override Task Die()
    {
        return base.Die();
    }
    #endregion

    #region Active_Skill
    /// <summary>
    /// A third or later activation only runs the base procedure, since both stages are already
    /// used.
    /// </summary>
    override public async Task PerformEffect()
    {
        if (CanPerform() == false) return;
        await base.PerformEffect();

        if (isTriggeredFirstTime == false)
        {
            IncreaseDamage();
        }
        else if (isTriggeredFirstTime == true && isTriggeredSecondTime == false)
        {
            DoubleTheEffectOfFireHero();
        }
    }

    private void IncreaseDamage()
    {
        attackPower = 0;
        isTriggeredFirstTime = true;

        TurnManager.Instance.GetOnCombatCalculationPhaseEffects(this);
    }

    private void DoubleTheEffectOfFireHero()
    {
        isTriggeredSecondTime = true;

        fireHeroPowerMultiplier = 2;
    }
    #endregion
}
