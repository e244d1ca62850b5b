using UnityEngine;

public class Graveyard : MonoBehaviour
{
    /// <summary>
    /// Static, so with several graveyards the one whose Start runs last decides it.
    /// </summary>
    public static bool IsPlayer;

    public static Transform Transform;

    // Start is called before the first frame update
    void Start()
    {
        // The side is chosen by exact GameObject name.
        if (name == "Graveyard (Player)") IsPlayer = true;
        else IsPlayer = false;
    }
}
