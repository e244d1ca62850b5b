/*
 * Sets the window to 1920×1080 windowed mode when this object awakes.
 */
using UnityEngine;


public class LobbySceneManager : MonoBehaviour
{
    private void Awake()
    {
        Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
    }
}
