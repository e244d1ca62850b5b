/*
 * Moves the scene camera with eased tweens between fixed player and opponent views, zooms it along
 * z, shakes it, and can snap it to a neutral pose. It exposes the camera's tilt through a static
 * accessor that is filled in Start.
 */
using DG.Tweening;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public static CameraMovement Instance { get; private set; }
    [SerializeField] float moveDuration;
    static Transform cameraTransform;
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        MoveToPlayerPerspective();
        // CameraTiltX reads this static, so it is usable only after Start has run.
        cameraTransform = transform;
    }

    #region Animation
    public void ShakeScreen(float strength, float dur)
    {
        transform.DOShakePosition(dur, strength, 20);
    }

    public void MoveScreenOut()
    {
        // Only local z changes, to -0.7, keeping x and y; MoveScreenIn returns z to 0.
        transform.DOLocalMove(new Vector3(transform.localPosition.x, transform.localPosition.y, -0.7f), moveDuration).SetEase(Ease.OutExpo);
    }

    public void MoveScreenIn()
    {
        transform.DOLocalMove(new Vector3(transform.localPosition.x, transform.localPosition.y, 0f), moveDuration).SetEase(Ease.OutExpo);
    }
    #endregion

    public static int CameraTiltX()
    {
        // Unity reports euler angles in the range 0 to 360, so a tilt of -10 degrees reads back as
        // 350.
        return (int)cameraTransform.localEulerAngles.x;
    }

    public void MoveToPlayerPerspective()
    {
        transform.DOLocalMove(new Vector3(0f, -2.2f, 0), moveDuration).SetEase(Ease.OutExpo);
        transform.DOLocalRotate(new Vector3(-10f, 0f, 0), moveDuration).SetEase(Ease.OutExpo);
    }

    public void MoveToOpponentPerspective()
    {
        transform.DOLocalMove(new Vector3(0f, -1.9f, 0f), moveDuration).SetEase(Ease.OutExpo);
        transform.DOLocalRotate(new Vector3(-10f, 0f, 0), moveDuration).SetEase(Ease.OutExpo);
    }

    public void MoveToNeutralPerspective()
    {
        // Sets position and rotation at once, with no tween.
        transform.localPosition = Vector3.forward * 3;
        transform.localEulerAngles = Vector3.zero;
    }

}
