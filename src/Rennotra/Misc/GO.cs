/*
 * Clones a GameObject or Component so that caller setup runs on the copy before its Awake and
 * OnEnable. The source is deactivated while it is copied, so the copy is born inactive. After the
 * callback, the source gets its active state back and the copy is given that same state, which
 * wakes it.
 */
using System;
using UnityEngine;

namespace Rennotra.Misc {

    public static class GO {

        public static T Instantiate<T>(T unityObject, Action<T> beforeAwake = null) where T : UnityEngine.Object {
            // Work with GameObject or with its Component - it's the same thing
            var go = unityObject as GameObject;
            var com = unityObject as Component;
            // A Component is cloned along with its GameObject, and that GameObject's active flag
            // is the one toggled.
            if (go == null && com != null) go = com.gameObject;

            // Remember the Activity state of GameObject
            bool init_go_activity = false;

            // Temporarily deactivate a GameObject (to prevent Awake and OnEnable calls on new component)
            if (go != null) {
                init_go_activity = go.activeSelf;
                go.SetActive(false);
            }

            // Instantiate a copy
            var new_obj = UnityEngine.Object.Instantiate(unityObject);
            if (new_obj == null) throw new Exception("Failed to instantiate Object " + unityObject);

            // Call user action, if exist
            if (beforeAwake != null) beforeAwake.Invoke(new_obj);

            // Restore Activity state
            if (go != null) go.SetActive(init_go_activity);

            // Here we repeat getting go and com - some another case if user change it in beforeAwake Action:
            go = new_obj as GameObject;
            // Read from the copy, since activating the copy is what fires its Awake.
            com = new_obj as Component;
            if (go == null && com != null) go = com.gameObject;

            // Enable new Instance, if it's GameObject
            if (go != null) go.SetActive(init_go_activity);

            // Return new instance
            return new_obj;
        }
    }
}
