/*
 * Scene-level singleton that spawns attack power popups and shakes the camera. Awake caches the
 * CameraMovement on the main camera, which must exist by then. ShakeScreen also raises OnShake for
 * listeners before shaking, and the inspector button calls it for testing.
 */
using System;
using UnityEngine;
using EditorAttributes;

public class PlaySceneManager : MonoBehaviour
{
    public static PlaySceneManager Instance { get; private set; }
    private CameraMovement cameraMovement;

    #region Events
    public event EventHandler OnShake;
    #endregion

    #region Prefabs
    public AttackPowerPopup attackPowerPopup;
    #endregion

    #region Canvases & Managers
    [Header("Canvases & Managers")]
    public DiceRollingCanvas diceRollingCanvas;
    public ChainManager chainManager;
    #endregion

    #region Test
    [ButtonField("ShakeScreen", "", 18)]
    [SerializeField] private EditorAttributes.Void shake;
    #endregion

    void Awake()
    {
        Instance = this;
        cameraMovement = Camera.main.GetComponent<CameraMovement>();
    }

    /// <summary>
    /// Every popup also gives a camera shake with smaller arguments than ShakeScreen's. The popup
    /// is parented under UIManager's transform and filled from the data by Spawn.
    /// </summary>
    public void SpawnAttackPowerPopup(SpawnAttackPowerPopup data)
    {
        cameraMovement.ShakeScreen(0.1f, 0.125f);
        AttackPowerPopup popup = Instantiate(attackPowerPopup, UIManager.Instance.transform);
        popup.Spawn(data);
    }

    public void ShakeScreen()
    {
        OnShake?.Invoke(this, EventArgs.Empty);
        Camera.main.GetComponent<CameraMovement>().ShakeScreen(0.125f, 0.2f);
    }
}
