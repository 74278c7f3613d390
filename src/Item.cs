/*
 * Base pickup checked on every physics step. The player coming within radius triggers Collect, the
 * mesh swaps by distance from the camera, and the object destroys itself once it falls behind the
 * camera. Subclasses override Collect to add their rewards.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public GameEffect collectEffect;
    public Transform graphicsHolder;
    public float radius = 1;

    public MeshFilter filter;
    public Mesh lowDetailMesh;
    public Mesh highDetailMesh;

    internal bool distanceCollecting = false;
    internal DetailMode detailMode = DetailMode.High;

    private void FixedUpdate()
    {
        if (!distanceCollecting && Vector3.Distance(transform.position, The.player.transform.position) < radius)
        {
            Collect();
        }

        if (filter && lowDetailMesh && highDetailMesh)
        {
            // Beyond 32 units ahead of the camera the low detail mesh is used.
            if (transform.position.z > The.gameCamera.transform.position.z + 32)
                SwitchDetailMode(DetailMode.Low);
            else
                SwitchDetailMode(DetailMode.High);
        }

        if (transform.position.z < The.gameCamera.transform.position.z)
            Destroy(gameObject);
    }

    internal void SwitchDetailMode(DetailMode targetMode)
    {
        // Returns early when a mesh is missing or the mode is unchanged, so sharedMesh is assigned
        // only on an actual switch.
        if (!filter || !lowDetailMesh || !highDetailMesh || targetMode == detailMode)
            return;

        detailMode = targetMode;
        switch (detailMode)
        {
            case DetailMode.High:
                filter.sharedMesh = highDetailMesh;
                break;
            case DetailMode.Low:
                filter.sharedMesh = lowDetailMesh;
                break;
        }
    }

    public virtual void Collect()
    {
        Vector3 effectPos = transform.position;
        Quaternion effectRot = transform.rotation;

        // The effect spawns at the graphics holder's pose when one is set, otherwise at the item's
        // own.
        if (graphicsHolder)
        {
            effectPos = graphicsHolder.position;
            effectRot = graphicsHolder.rotation;
        }

        if (collectEffect)
            Instantiate(collectEffect, effectPos, effectRot);

        Destroy(gameObject);
    }
}
