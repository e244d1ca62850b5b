/*
 * Shakes this object's position briefly whenever the play scene manager raises its shake event.
 */
#region

using DG.Tweening;
using UnityEngine;

#endregion

public class Shakeable : MonoBehaviour
{
    private void Start()
    {
        PlaySceneManager.Instance.OnShake += Shake;
    }

    private void Shake(object sender, System.EventArgs e)
    {
        transform.DOShakePosition(0.15f, 10f, 20, 90, false, true);
    }
}
