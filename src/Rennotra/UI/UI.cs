/*
 * Static UI state and helpers for placing an overlay over a world position on a canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rennotra.UI
{
    public class UI
    {
        public static bool interactive = true;
        public static Canvas mainCanvas;

        public static Canvas GetParentCanvas(Transform trans)
        {
            // Searches down from the hierarchy root, so it returns the first Canvas found there,
            // which need not be the nearest parent.
            return trans.root.GetComponentInChildren<Canvas>();
        }
        
        public static Vector2 WorldToCanvas(RectTransform rect, Transform target, RectTransform canvasRect, bool clampInView = false) {
		    return WorldToCanvas(rect, target.position, canvasRect, clampInView);
	    }
	    
	    public static Vector2 WorldToCanvas(RectTransform rect, Vector3 target, RectTransform canvasRect, bool clampInView = false)  {
		    var sizeDelta = rect.sizeDelta * 0.5f;
		    var screenPoint = Camera.main.WorldToViewportPoint(target);
		    var canvasY = canvasRect.sizeDelta.y;
		    var canvasX = canvasRect.sizeDelta.x;

		    // Viewport 0 to 1 is rescaled to canvas units measured from the centre: on a 1080 by
		    // 1920 canvas, viewport (1, 1) becomes (540, 960).
		    var mobileUIVector = new Vector2
			    (screenPoint.x * canvasX - canvasX * 0.5f,
			     screenPoint.y * canvasY - canvasY * 0.5f);

		    if (clampInView)
		    {
			    // Clamping keeps the whole rect inside the canvas: a rect 100 wide stops at x 490
			    // on that canvas.
			    mobileUIVector.x = Mathf.Clamp(mobileUIVector.x, -canvasX * .5f + sizeDelta.x, canvasX * .5f - sizeDelta.x);
			    mobileUIVector.y = Mathf.Clamp(mobileUIVector.y, -canvasY * .5f + sizeDelta.y, canvasY * .5f - sizeDelta.y);
		    }

		    return mobileUIVector;
	    }
    }
}
