/*
 * Holds one side's attack power and shows it as text, resetting it to 0 at each Draw phase.
 * ChangePower adds a signed amount and refreshes the text.
 */
using TMPro;
using UnityEngine;

public class PowerNumber : MonoBehaviour
{
    public int power;

    private TextMeshProUGUI powerText;

    private void Awake()
    {
        powerText = GetComponent<TextMeshProUGUI>();
        powerText.text = "0";
    }

    private void Start()
    {
        // Subscribes in Start, after Awake has found the text component that the handler writes
        // to.
        TurnManager.Instance.OnPhaseChanged += ResetAttackPower;
    }

    private void ResetAttackPower(Phase phase)
    {
        if(phase != Phase.Draw)
        {
            return;
        }

        power = 0;
        powerText.text = "0";
    }

    public void ChangePower(int value)
    {
        power += value;
        powerText.text = string.Format("{0}", power);
    }

    public int Power()
    {
        return power;
    }
}
