using Cards;
using DG.Tweening;
using Unity.VisualScripting.FullSerializer;
using UnityEngine;

public class ManifestManager : MonoBehaviour
{
}
[System.Serializable]
public class ManifestData
{
   
}
