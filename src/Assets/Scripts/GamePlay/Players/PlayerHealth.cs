/*
 * Holds a player's health and status effects, and animates health changes. On each Draw phase from
 * TurnManager it clears protection, bleeds 1, ticks regeneration and counts down the spell lock.
 * ChangeHealth shows a coloured floating delta and sets health at once. It then eases the
 * displayed number toward the new value over 2 s and clears the delta after 1.25 s. When the
 * object named Player_Health drops to 0 or below, the loss result is shown and reported to the
 * server.
 */
#region

using System.Collections;
using DG.Tweening;
using EditorAttributes;
using TMPro;
using UnityEngine;

#endregion

public class PlayerHealth : MonoBehaviour
{
    //Member
    public int health;
    public bool isProtected;
    [SerializeField] [Space] private TextMeshProUGUI currentHealth;
    [SerializeField] private TextMeshProUGUI changedHealth;
    private RectTransform changedHealthTransform;

    public bool isBleeding;
    public int bleedAmount;

    public bool isRegenerating;
    public int roundsRemainingForRegen;

    public bool canPlaySpell;
    public int spellDisabledRounds;

    private Vector2 initChangedHealthPosition = new Vector2(45, -10);

    public int virtualHealth;

    private void Awake()
    {
        changedHealth.text = "";
        changedHealthTransform = changedHealth.GetComponent<RectTransform>();
    }

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += HandleNewRound;
        // With the counter at 3, regeneration heals on the third Draw. For example, 3 becomes 2,
        // then 1, then 0, which heals 2 and resets the counter to 3.
        roundsRemainingForRegen = 3;
    }

    private void HandleNewRound(Phase phase)
    {
        if (phase != Phase.Draw)
            return;

        isProtected = false;

        if (isBleeding)
            Bleed();
        if (isRegenerating)
            Regen();

        // The counter keeps going below zero, and canPlaySpell is only set to true in this class.
        spellDisabledRounds--;
        if (spellDisabledRounds <= 0)
            canPlaySpell = true;
    }

    public void ChangeHealth(int value)
    {
        // A zero change is skipped, so no "0" is shown and no reset is scheduled.
        if (value == 0) return;
        InitChangedHealth(value);
        StartCoroutine(HealthCoroutine(value));
        // Invoke finds Reset by its name string, so renaming that method silently stops the delta
        // from clearing.
        Invoke("Reset", 1.25f);
     }

    private IEnumerator HealthCoroutine(int value)
    {
        float shownHealth = health;
        var targetHealth = health + value;
        // Health changes right away, so other code sees the new value before the animation ends.
        health = health + value;
        // The opponent's health object has another name, so only the local player's defeat
        // triggers this.
        if (health <= 0 && this.name == "Player_Health")
        {
            UIManager.Instance.ShowResult(false);
            yield return NakamaServer.Instance.ServerRPC_ShowResult();
        }
        
        var step = 0.0f;
        while (step < 2.0f)
        {
            step += Time.deltaTime;
            // For example, health 10 with value -3: each frame moves the shown value toward 7 by
            // step/2 of the gap. Lerp clamps t at 1, so the frame where step passes 2 lands
            // exactly on 7.
            shownHealth = Mathf.Lerp(shownHealth, targetHealth, step / 2.0f);
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, rather
            // than truncating.
            currentHealth.text = System.Convert.ToInt32(shownHealth).ToString();
            yield return null;
        }

    }

    private void InitChangedHealth(int value) //lên hay xuống, hiện màu, chữ
    {
        changedHealthTransform.anchoredPosition = initChangedHealthPosition;
        // The colour starts at alpha 0 so the fade below can bring it in: green for a gain, red
        // for a loss.
        changedHealth.color = (value > 0) ? new Color32(182, 253, 63, 0) : new Color32(253, 74, 63, 0);
        changedHealth.DOFade(1, 0.15f).SetEase(Ease.OutExpo);
        changedHealth.text = $"{value}";
        changedHealthTransform.DOAnchorPosY(-1.90f, 0.5f).SetEase(Ease.OutExpo);
    }

    private void Reset()
    {
        changedHealth.text = "";
        // The position nudge is overwritten anyway by InitChangedHealth on the next change.
        changedHealth.DOFade(0, 0.25f).OnComplete(() => changedHealthTransform.anchoredPosition += Vector2.up * -1f);
    }

    private void Bleed()
    {
        ChangeHealth(-1);
    }

    private void Regen()
    {
        roundsRemainingForRegen--;
        if (roundsRemainingForRegen > 0) return;
        ChangeHealth(2);
        roundsRemainingForRegen = 3;
    }
}
