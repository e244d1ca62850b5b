/*
 * Tracks whether the local player and the opponent have finished the current phase. Local
 * completion is sent to the server and recorded afterwards, while the opponent flags are set from
 * outside. ResetRequirement clears both, as TurnManager does on every phase change.
 */
using UnityEngine;

public class PhaseTransitionController : MonoBehaviour
{
    public bool playerCompletePhase = false;
    public bool opponentCompletePhase = false;

    public async void CompletePhaseRequirements(Phase phase, string requirements)
    {
        // Ignores a completion for a phase that has already passed, such as a late Draw
        // completion.
        if (phase != TurnManager.Instance.currentPhase)
            return;

        if (playerCompletePhase && opponentCompletePhase)
        {
            Debug.Log("Ready to move to next phase");

            return;
        }

        await NakamaServer.Instance.ServerRPC_CompletePhaseRequirements(true);

        // Set only after the server call returns.
        playerCompletePhase = true;
    }

    public async void UndoCompletePhaseRequirements()
    {
        playerCompletePhase = false;

        await NakamaServer.Instance.ServerRPC_CompletePhaseRequirements(false);
    }

    public void OpponentCompletePhaseRequirements()
    {
        opponentCompletePhase = true;
    }

    public void OpponentUndoCompletePhaseRequirements()
    {
        opponentCompletePhase = false;
    }

    public void ResetRequirement()
    {
        opponentCompletePhase = false;
        playerCompletePhase = false;
    }

    public bool ArePhaseRequirementsCompleted()
    {
        if (playerCompletePhase && opponentCompletePhase)
        {
            Debug.Log("Phase requirements are completed");

            return true;
        }

        return false;
    }
}
