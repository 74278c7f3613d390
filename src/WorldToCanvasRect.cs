/*
 * Moves this UI element onto the canvas position of a world point or a transform every LateUpdate,
 * in edit mode too. It can clamp the result.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class WorldToCanvasRect : MonoBehaviour
{
    #region Classes

    public enum FollowType
    {
        Transform, Vector3
    }

    #endregion

    // Basic Info
    public FollowType followType;
    public RectTransform canvasRect;
    public Transform transformTarget;
    public Vector3 vectorTarget;
    public RectTransform rect;

    public bool clamp;

    public virtual void LateUpdate()
    {
        Refresh();
    }

    public void Refresh()
    {
        rect = (RectTransform)transform;
        // If no canvas is assigned, it falls back to the parent canvas found by the helper.
        if (!canvasRect) canvasRect = (RectTransform)Rennotra.UI.UI.GetParentCanvas(transform).transform;
        if (!rect || !canvasRect)
            return;


        if (followType == FollowType.Transform && transformTarget)

        {
            // Transform mode copies the target position into vectorTarget; with no target, the
            // last stored point is used.
            vectorTarget = transformTarget.position;
        }

        Vector2 pos = Rennotra.UI.UI.WorldToCanvas(rect, vectorTarget, canvasRect, clamp);
        rect.anchoredPosition = pos;
    }
}
