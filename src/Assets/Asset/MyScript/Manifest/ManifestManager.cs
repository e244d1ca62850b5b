/*
 * Declares an empty component and an empty serializable data class.
 */
using Cards;
using DG.Tweening;
using UnityEngine;

public class ManifestManager : MonoBehaviour
{
}
[System.Serializable]
public class ManifestData
{
   
}
