/*
 * Every frame lays the listed cards along a curve centred on this transform: x spreads evenly over
 * curveWidth and y is the curve value times curveHeight.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandTest : MonoBehaviour
{
    [SerializeField] private AnimationCurve positionCurve;

    [SerializeField] private float curveWidth = 10f;

    [SerializeField] private float curveHeight = 2f;

    [SerializeField] private List<GameObject> cards;

    void Update()
    {
        PositionCardsAlongCurve();
    }

    public void PositionCardsAlongCurve()
    {
        if (cards.Count == 0) return;
        for (int i = 0; i < cards.Count; i++)
        {
            // Three cards get 0, 0.5 and 1, giving x offsets of -5, 0 and +5 for width 10; a lone
            // card gets 0.5 and sits centred.
            float normalizedPosition = cards.Count > 1 ? (float)i / (cards.Count - 1) : 0.5f;

            float height = positionCurve.Evaluate(normalizedPosition);

            Vector3 newPosition = transform.position;
            newPosition.x = transform.position.x + normalizedPosition * curveWidth - curveWidth / 2;
            newPosition.y = transform.position.y + height * curveHeight;

            cards[i].transform.position = newPosition;
        }
    }
}
