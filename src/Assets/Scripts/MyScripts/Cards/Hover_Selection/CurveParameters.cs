/*
 * Asset holding a position curve and a rotation curve plus their scaling weights, creatable from
 * the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CurveParameters", menuName = "Hand Curve Parameters")]
public class CurveParameters : ScriptableObject
{
    public AnimationCurve positioning;
    public AnimationCurve rotation;
    public float positioningInfluence = .1f;
    public float rotationInfluence = 10f;
}
