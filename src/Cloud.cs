/*
 * Gives each cloud one random mesh from randomMeshes on Awake, and keeps the assigned mesh when
 * the array is empty or null.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {

    public MeshFilter filter;
    public Mesh[] randomMeshes;
    [HideInNormalInspector]
    public bool shown;
    [HideInNormalInspector]
    public bool killed;

    void     Awake() {
        if (randomMeshes != null && randomMeshes.Length > 0) {
            filter.sharedMesh = randomMeshes[Random.Range(0, randomMeshes.Length)];
        }
    }

}
