/*
 * Tells the player's controls whether the pointer is over the UI, so a tap on a button does not
 * also steer the boat. It asks the current EventSystem's StandaloneInputModuleV2 what lies under
 * the mouse and under each touch.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class TouchControls
{
    public static bool IsPointerBlocked()
    {
        EventSystem eventSystem = EventSystem.current;
        if (!eventSystem)
        {
            return false;
        }
        StandaloneInputModuleV2 inputModule = eventSystem.GetComponent<StandaloneInputModuleV2>();
        if (!inputModule)
        {
            return false;
        }

        if (inputModule.GameObjectUnderPointer() != null)
        {
            return true;
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (inputModule.GameObjectUnderPointer(Input.GetTouch(i).fingerId) != null)
            {
                return true;
            }
        }
        return false;
    }
}
