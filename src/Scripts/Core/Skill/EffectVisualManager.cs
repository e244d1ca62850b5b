/*
 * Scene singleton that other code can reach through Instance once Awake has run.
 */
using UnityEngine;

public class EffectVisualManager : MonoBehaviour
{
    public static EffectVisualManager Instance { get; private set; }
    
    public void SpawnAttackPowerPopup()
    {
        
    }
    
    private void Awake()
    {
        Instance = this;
    }

}
