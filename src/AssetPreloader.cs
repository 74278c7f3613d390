/*
 * On the first enable of any instance, copies every non-null prefab under a new "Prefabs" child,
 * then disables, destroys or restores each copy according to disposeType; a static flag limits
 * this to once per run.
 */
using UnityEngine;

public class AssetPreloader : MonoBehaviour
{
    public GameObject[] prefabs;
    public DisposeType disposeType;
    /// <summary>
    /// Static, so it is shared by every AssetPreloader; once it is true, later instances skip
    /// loading and are never kept across scene loads.
    /// </summary>
    public static bool assetsLoaded;

    private void OnEnable()
    {
        if (!assetsLoaded)
        {
            GameObject parent = new GameObject("Prefabs");
            parent.transform.SetParent(this.transform);
            foreach (var prefab in prefabs)
            {
                if (prefab != null)
                {
                    // Read from the prefab before copying, so KeepOriginalState can restore the
                    // prefab's own active flag on the copy.
                    var activeSelf = prefab.activeSelf;
                    var obj = Rennotra.Misc.GO.Instantiate(prefab, t => t.SetActive(false));
                    obj.transform.SetParent(parent.transform);
                    switch (disposeType)
                    {
                        case DisposeType.Disable:
                            obj.SetActive(false);
                            break;
                        case DisposeType.Destroy:
                            Destroy(obj);
                            break;
                        case DisposeType.KeepOriginalState:
                            obj.SetActive(activeSelf);
                            break;
                        default:
                            break;
                    }
                }
            }

            // The copies are children of this object, so they survive scene loads with it.
            DontDestroyOnLoad(this.gameObject);
            assetsLoaded = true;
        }
    }

    public enum DisposeType
    {
        Disable,
        Destroy,
        KeepOriginalState
    }
}
