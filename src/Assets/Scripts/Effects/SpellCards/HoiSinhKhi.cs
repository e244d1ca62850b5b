/*
 * A spell that adds 10 attack power to its owner when the local player defended in each of the
 * three rounds before the current one. PassCondition checks roundData at currentRound - 1, - 2 and
 * - 3. PerformEffect shows the popup for 1.25 seconds before applying the power.
 */
using System.Threading.Tasks;

public class HoiSinhKhi : SpellCard
{
    protected override bool PassCondition()
    {
        int roundNumber = RoundManager.Instance.currentRound;
        // Below round 3 the index currentRound - 3 would be negative, so rounds 0 to 2 fail here.
        if (roundNumber < 3)
        {
            return false;
        }

        bool lastRoundDefense = !RoundManager.Instance.roundData[roundNumber - 1].playerRound.attack;
        bool secondLastRoundDefense = !RoundManager.Instance.roundData[roundNumber-2].playerRound.attack;
        bool thirdLastRoundDefense = !RoundManager.Instance.roundData[roundNumber - 3].playerRound.attack;

        if (!lastRoundDefense || !secondLastRoundDefense || !thirdLastRoundDefense)
        {
            return false;
        }

        return true;
    }

    protected override void ShowNotification()
    {
        NotificationText.Instance.ShowNormal(new Notification()
        {
            description = "3 vòng trước ngươi phải ở trong trạng thái Phòng thủ"
        });
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform())
        {
            return;
        }

        await base.PerformEffect();

        SkillPopupCanvas.Instance.ShowNormal(this);
        await Task.Delay(1250);
        SkillPopupCanvas.Instance.Hide();

        Gain10PowerIfLast3RoundsDefense();
    }

    private void Gain10PowerIfLast3RoundsDefense()
    {
        if(cardData.isPlayer)
        {
            CombatManager.Instance.playerPower.ChangePower(10);
            return;
        }

        CombatManager.Instance.opponentPower.ChangePower(10);
    }
}
