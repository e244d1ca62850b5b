/*
 * Hero card with a main skill that raises its side's power and a sub skill that adds a point of
 * virtual health shown on the card. CardHolderManager decides which skill is available, checking
 * the main skill first, and the result is sent to the other client afterwards.
 * TakeDamageOnVirtualHealth is the public way to spend that health.
 */
using System.Threading.Tasks;
using UnityEngine;
using EditorAttributes;

public class KhuongLangThan : HeroCard
{
    [ButtonField("GainAttackPower", "", 18)]
    [SerializeField] private Void gain;
    /// <summary>
    /// Extra life points, raised by the sub skill and lowered by TakeDamageOnVirtualHealth, with
    /// the card's sub text kept in step.
    /// </summary>
    public int virtualHealth;

    protected override bool PassCondition()
    {
        return true;
    }

    public async override Task PerformEffect()
    {
        // Check whether to Perform or not
        if (CanPerform() == false) return;

        // If sucessfully perform, execute this part of code
        await base.PerformEffect();
        if (cardData.isPlayer)
        {
            if (CardHolderManager.Instance.PlayerCanUseMainSkill())
            {
                await GainAttackPower();
            }
            else if (CardHolderManager.Instance.PlayerCanUseSubSkill())
            {
                EnhanceOneLifePoint();
            }
        }
        else
        {
            if (CardHolderManager.Instance.OpponentCanUseMainSkill())
            {
                await GainAttackPower();
            }
            else if (CardHolderManager.Instance.OpponentCanUseSubSkill())
            {
                EnhanceOneLifePoint();
            }
        }

        // Send the result to other client
        await ShowVisual_SendToServer();
    }

    /// <summary>
    /// Passes the side's current power as the change, so with a power of 4, ChangePower receives 4.
    /// It then waits 500 ms.
    /// </summary>
    private async Task GainAttackPower()
    {
        if (cardData.isPlayer)
        {
            int addPoint = CombatManager.Instance.playerPower.Power();

            CombatManager.Instance.playerPower.ChangePower(addPoint);
        }
        else
        {
            int addPoint = CombatManager.Instance.opponentPower.Power();

            CombatManager.Instance.opponentPower.ChangePower(addPoint);
        }

        await Task.Delay(500);
    }

    private void EnhanceOneLifePoint()
    {
        Debug.Log("Khuong Lang Than gain 1 virtual health", this.gameObject);
        virtualHealth++;
        slot.cardVisual.CardSprite().ShowSubText(virtualHealth);
    }

    /// <summary>
    /// Lowers the count by one and refreshes the sub text. Callers decide whether any points
    /// remain.
    /// </summary>
    public void TakeDamageOnVirtualHealth()
    {
        virtualHealth--;
        slot.cardVisual.CardSprite().ShowSubText(virtualHealth);
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }
}
