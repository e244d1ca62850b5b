/*
 * Subscribes BeginSpellPhase to TurnManager's phase-change event when the scene starts.
 */
using UnityEngine;

public class SpellPhaseManager : MonoBehaviour
{
    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += BeginSpellPhase;
    }

    private void BeginSpellPhase(Phase phase)
    {
    }
}
