/*
 * Fits a camera's pixel viewport to this RectTransform every LateUpdate, in edit mode too. It
 * scales the anchored position and size by the canvas scale factor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICameraRect : MonoBehaviour
{
    public Camera _camera;
    Canvas canvas;

    void LateUpdate()
    {
        // `&&` binds tighter than `||`, so this passes whenever the parent is a RectTransform; the
        // check below guards the camera.
        if (_camera && transform is RectTransform && transform.parent != null || transform.parent is RectTransform)
        {
            if (!canvas) canvas = GetComponentInParent<Canvas>();

            float ppf = 1;

            if (canvas && _camera != null && _camera.gameObject.activeInHierarchy)
            {
                ppf = canvas.scaleFactor;
                RectTransform r = (RectTransform)transform;
                RectTransform canvasRect = (RectTransform)canvas.transform;

                float x = r.anchoredPosition.x * ppf;
                float y = r.anchoredPosition.y * ppf;

                Vector2 uiSize = new Vector2(r.sizeDelta.x * ppf, r.sizeDelta.y * ppf);

                // Takes the bottom-left corner as the anchored position minus half the size plus
                // anchorMin times the canvas size. For example, canvas width 1920, anchorMin.x
                // 0.5, x 0 and width 400 give 760.
                var pixelP = new Vector2(x - (uiSize.x * .5f) + (canvasRect.sizeDelta.x * r.anchorMin.x * ppf),
                                        y - (uiSize.y * .5f) + (canvasRect.sizeDelta.y * r.anchorMin.y * ppf));

                _camera.pixelRect = new Rect(pixelP, uiSize);
            }
        }
    }
}
