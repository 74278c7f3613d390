/*
 * Exposes the object hit by a pointer's last raycast, which StandaloneInputModule keeps in
 * protected pointer data, and defaults to the left mouse button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class StandaloneInputModuleV2 : StandaloneInputModule
{
    public GameObject GameObjectUnderPointer(int pointerId)
    {
		var lastPointer = GetLastPointerEventData(pointerId);
		// There is no event data for a pointer that has not been seen yet, so this returns null.
		if (lastPointer != null)
			return lastPointer.pointerCurrentRaycast.gameObject;
		else
			return null;
    }

    public GameObject GameObjectUnderPointer()
    {
        return GameObjectUnderPointer(kMouseLeftId);
    }
}
