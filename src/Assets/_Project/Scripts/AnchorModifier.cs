/*
 * Re-anchors a RectTransform without visibly moving it. The static helper records world position,
 * rect size and anchored position, sets the new anchors, then rebuilds anchoredPosition and
 * sizeDelta. If the world position moved by more than 0.01, it restores it. ModifyAnchors
 * stretches its own object across the parent's full width and keeps the vertical anchors.
 */
using UnityEngine;

public class AnchorModifier : MonoBehaviour
{
    public static void SetAnchorsWithoutMoving(RectTransform rt, Vector2 minAnchor, Vector2 maxAnchor)
    {
        // Fix position bug
        Vector2 originalPosition = rt.position;

        Vector2 tempSize = rt.rect.size;
        Vector2 p_tempSize = rt.parent.GetComponent<RectTransform>().rect.size;

        Vector2 tempAnchored = rt.anchoredPosition;

        rt.anchorMin = minAnchor;
        rt.anchorMax = maxAnchor;

        Vector2 tempOffset = tempAnchored;
        // Shifts by half the anchor spread times the parent size; anchors 0 to 1 on an 800-wide
        // parent add 400 to x.
        tempOffset.x += (rt.anchorMax.x - rt.anchorMin.x) * p_tempSize.x / 2;
        tempOffset.y += (rt.anchorMax.y - rt.anchorMin.y) * p_tempSize.y / 2;
        rt.anchoredPosition = tempOffset;
        rt.sizeDelta = tempSize;

        if (Vector2.Distance(originalPosition, rt.position) > 0.01f)
        {
            rt.position = originalPosition;
        }
    }

    public void ModifyAnchors()
    {
        RectTransform rt_to_modify = GetComponent<RectTransform>();
        Vector2 newMinAnchor = new Vector2(0, rt_to_modify.anchorMin.y);
        Vector2 newMaxAnchor = new Vector2(1, rt_to_modify.anchorMax.y);
        SetAnchorsWithoutMoving(rt_to_modify, newMinAnchor, newMaxAnchor);
    }
}
