/*
 * Hero card whose active skill stuns the hero on the other side of combat. After the stun check
 * and the base activation, it adds a "stunned" debuff to that hero's debuff list and shows a popup
 * over it. It then sends the visual result to the other client. The activation condition always
 * passes, and the inspector button runs the stun directly for testing.
 */
using System.Threading.Tasks;
using Nakama;
using UnityEngine;
using EditorAttributes;

public class AnLacTru : HeroCard
{
    #region Test

    [ButtonField("StunInCombatOpponentHeroCardFor3Rounds", "", 18)]
    [SerializeField] private Void stun;
    #endregion

    protected override bool PassCondition()
    {
        return true;
    }

    public async override Task PerformEffect()
    {
        // Check for stun
        if (CanPerform() == false) return;

        // Standard procedure
        await base.PerformEffect();

        StunInCombatOpponentHeroCardFor3Rounds();

        // Send the result to other client
        await ShowVisual_SendToServer();
    }

    private void StunInCombatOpponentHeroCardFor3Rounds()
    {
        // Define debuff
        Debuff stun = new Debuff
        {
            conditionName = "stunned",
            free = false,
            //-1 vi bat dau vong nay la --
            roundsRemaining = 3 + 1
        };

        // Add debuff
        HeroCard opponentHeroCard = cardData.isPlayer ?
            CombatManager.Instance.GetOpponentHeroCard() : CombatManager.Instance.GetPlayerHeroCard();

        // The opposing hero is picked relative to this card's side, so a player-owned copy stuns
        // the opponent's hero and an opponent-owned copy stuns the player's. The debuff starts
        // with 4 rounds remaining.
        opponentHeroCard.cardData.cardDebuffList.Add(stun);

        // Spawn power to show that it works
        SpawnAttackPowerPopup data = new SpawnAttackPowerPopup
        {
            isPlayer = cardData.isPlayer,
            text = "Stunned",
            position = VectorStringSerializer.SerializeVector3(opponentHeroCard.slot.parent.anchoredPosition)
        };

        PlaySceneManager.Instance.SpawnAttackPowerPopup(data);
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }
}
