/*
 * A counter spell that costs its owner 5 health and kills the newest card in the chain.
 * PassCondition requires a non-empty chain whose last entry belongs to the opponent, and more than
 * 5 local player health. PerformEffect shows the popup for 1.63 seconds, subtracts the health and
 * then destroys the last chain card.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PhaTuTran : SpellCard
{
    protected override bool PassCondition()
    {
        // Checked before indexing the last element, which an empty list would not have.
        if(ChainManager.Instance.cardEffectsList.Count == 0) {
            return false;
        }

        List<Card> cardEffects = ChainManager.Instance.cardEffectsList;
        if (cardEffects[cardEffects.Count - 1].cardData.isPlayer)
        {
            return false;
        }

        if (HealthManager.Instance.playerHealth.health <= 5)
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "Ngươi phải có trên 5 máu và cần có hiệu ứng của đối thủ để ngăn chặn"
        });
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) { 
            return; 
        }
        
        await base.PerformEffect();

        SkillPopupCanvas.Instance.ShowNormal(this);
        await Task.Delay(1630);
        SkillPopupCanvas.Instance.Hide();

        MinusHealth();
        DisableOpponentsEffect();
    }

    private void MinusHealth()
    {
        if (cardData.isPlayer)
        {
            HealthManager.Instance.playerHealth.ChangeHealth(-5);
            return;
        }

        HealthManager.Instance.opponentHealth.ChangeHealth(-5);
    }

    private async void DisableOpponentsEffect()
    {
        // The chain is read again after the delay, so this acts on whichever card is last at that
        // moment.
        List<Card> cardEffects = ChainManager.Instance.cardEffectsList;
        // A card that is already dead is left alone, so Die is not called on it a second time.
        if (cardEffects[cardEffects.Count - 1].isDead)
        {
            return;
        }

        await cardEffects[cardEffects.Count - 1].Die();
    }

    public bool IsTargetValid(Card card)
    {
        return true;
    }
}
