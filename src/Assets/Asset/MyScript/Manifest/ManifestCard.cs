/*
 * Holds an Image reference; Initialize has an empty body.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Cards;

public class ManifestCard : MonoBehaviour
{
    [SerializeField] Image cardImage;
    public void Initialize()
    {
    }
}
