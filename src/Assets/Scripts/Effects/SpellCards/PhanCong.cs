/*
 * A spell that adds 5 attack power to its owner when the combat state is not Attack and neither
 * spell holder holds a card. PerformEffect shows the popup for 1.63 seconds, then applies the
 * power to the side chosen by cardData.isPlayer.
 */
using System.Threading.Tasks;
using UnityEngine;

public class PhanCong : SpellCard
{
    protected override bool PassCondition()
    {
        if (CombatManager.Instance.GetState() == CombatManager.State.Attack)
        {
            return false;
        }

        CardHolder playerSpell = CardHolderManager.Instance.playerSpellCardHolder;
        CardHolder opponentSpell = CardHolderManager.Instance.opponentSpellCardHolder;
        // Both holders must be empty; one card on either side blocks the spell.
        if (playerSpell.Cards().Count > 0)
        {
            return false;
        }

        if (opponentSpell.Cards().Count > 0)
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "Phải ở trong trạng thái Phòng thủ và không có lá phép trên bàn đấu"
        });
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform())
        {
            return;
        }

        await base.PerformEffect();

        SkillPopupCanvas.Instance.ShowNormal(this);
        await Task.Delay(1630);
        SkillPopupCanvas.Instance.Hide();

        if (cardData.isPlayer)
        {
            CombatManager.Instance.playerPower.ChangePower(5);
        }
        else
        {
            CombatManager.Instance.opponentPower.ChangePower(5);
        }
    }
}
