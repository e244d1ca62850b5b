/*
 * A spell that, once the first round is over, adds to its owner's attack power the power the
 * opponent had in the most recent round where the opponent attacked. PassCondition finds that
 * round and stores its index in round. PerformEffect shows the popup for 1.25 seconds and then
 * copies the power. Only the owner's copy, where cardData.isPlayer is true, changes power and
 * sends the change to the server.
 */
using System.Threading.Tasks;
using UnityEngine;

public class GuongPhanChieu : SpellCard
{
    /// <summary>
    /// Index into roundData, set by the most recent PassCondition call; it is -1 when no round had
    /// an opponent attack.
    /// </summary>
    private int round;

    protected override bool PassCondition()
    {
        if (RoundManager.Instance.currentRound == 0)
        {
            return false;
        }

        round = -1;
        // Scans from the newest round backwards so the latest attack wins; opponent attacks in
        // rounds 0 and 2 give round = 2.
        for (int i = RoundManager.Instance.roundData.Count - 1; i >= 0; i--)
        {
            if(RoundManager.Instance.roundData[i].opponentRound.attack)
            {
                round = i;
                break;
            }
        }

        if (round < 0)
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "Chỉ dùng được khi đã qua vòng 1"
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
        await Task.Delay(1250);
        SkillPopupCanvas.Instance.Hide();
        CopyAttackPowerFromPreviousRound();
    }

    private async void CopyAttackPowerFromPreviousRound()
    {
        if (cardData.isPlayer)
        {
            // Uses the round index stored by PassCondition rather than searching again.
            int power = RoundManager.Instance.roundData[round].opponentRound.power;
            CombatManager.Instance.playerPower.ChangePower(power);

            ChangedPowerValue changedPowerValue = new ChangedPowerValue
            {
               changedPlayerPowerValue = power,
               changedOpponentPowerValue = 0
            };

            await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(changedPowerValue);
        }
    }
}
