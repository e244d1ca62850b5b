/*
 * Eases the image colour toward red on this client's turn and toward black otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnIndicator : MonoBehaviour
{
    Image image;

    [SerializeField] Color32 red;
    [SerializeField] Color32 black;

    private void Awake()
    {
        image = GetComponent<Image>();  
    }

    private void Update()
    {
        if (TurnManager.Instance.IsMyTurn())
        {
            // With Time.deltaTime as the factor, each frame at 60 fps moves about 1/60 of the
            // remaining gap.
            image.color = Color.Lerp(image.color, red, Time.deltaTime);
        }
        else
        {
            image.color = Color.Lerp(image.color, black, Time.deltaTime);
        }
    }
}
