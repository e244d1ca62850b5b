/*
 * Persistent singleton holding both players' PlayerHealth and forwarding health changes to them;
 * callers such as CombatManager pass negative values as damage.
 */
using UnityEngine;

public class HealthManager : MonoBehaviour
{
    public PlayerHealth playerHealth;
    public PlayerHealth opponentHealth;

    public static HealthManager Instance { get; private set; }

    private void Awake()
    {
        // Unparented first because DontDestroyOnLoad only keeps root objects.
        transform.SetParent(null);
        DontDestroyOnLoad(this);

        Instance = this;
    }

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += HandleNewRound;
    }

    private void HandleNewRound(Phase phase)
    {
    }

    public void ChangePlayersHealth(int value)
    {
        playerHealth.ChangeHealth(value);
    
    }

    public void ChangeOpponentHealth(int value)
    {
        opponentHealth.ChangeHealth(value);

    }

    public int GetPlayersHealth() => playerHealth.health;
    public int GetOpponentsHealth() => opponentHealth.health;

    private void Bleed()
    {
    }

}
