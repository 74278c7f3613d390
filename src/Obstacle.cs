/*
 * Sets up one obstacle on Awake. Its bobbing animation starts at a random phase so obstacles don't
 * move in sync. With autoSetGraphics, the look is taken from the current level's data for this
 * type: kept, swapped for a mesh and the level material, or replaced by a spawned prefab copy.
 * Dynamic rigidbodies are then registered in the parent track piece's endPoints.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{

    public Type type;
    public bool autoSetGraphics = false;

    [Header("Components")]
    public Rigidbody body;
    public Animator anim;
    public MeshFilter filter;
    public MeshRenderer rend;
    [HideInNormalInspector]
    public TrackPiece parentTrack;

    [Header("Collision")]
    public bool pushPawnsOnCollision = true;
    [HideInNormalInspector]
    public float pushForce = 50;

    private LevelData.ObstacleData obstacleData;

    public enum Type {
        Barrel, BigBouy, Pole, Net, SmallTriangleBouy, SmallRoundBouy
    }

    void Awake()
    {
        if (anim) {
            anim.Play ("Bob", 0, Random.value);
        }

        if (autoSetGraphics) {
            switch (type) {
                case Type.Barrel:
                    obstacleData = The.world.currentlevel.obstacles.barrel;
                    break;
                case Type.BigBouy:
                    obstacleData = The.world.currentlevel.obstacles.bigBouy;
                    break;
                case Type.Pole:
                    obstacleData = The.world.currentlevel.obstacles.pole;
                    break;
                case Type.Net:
                    obstacleData = The.world.currentlevel.obstacles.net;
                    break;
                case Type.SmallTriangleBouy:
                    obstacleData = The.world.currentlevel.obstacles.smallBouy1;
                    break;
                case Type.SmallRoundBouy:
                    obstacleData = The.world.currentlevel.obstacles.smallBouy2;
                    break;
            }

            // The level data decides the replacement mode.
            switch (obstacleData.replaceType) {
                case LevelData.ObstacleData.ReplaceType.KeepOriginal:

                    break;
                case LevelData.ObstacleData.ReplaceType.Mesh:
                    if (obstacleData.mesh) {
                        filter.sharedMesh = obstacleData.mesh;
                        rend.material = The.world.currentlevel.obstacleMaterial;
                    }
                    break;
                case LevelData.ObstacleData.ReplaceType.Prefab:
                    if (obstacleData.prefab) {
                        // A prefab with autoSetGraphics would run this same replacement again in
                        // its own Awake, so such prefabs are refused with an error.
                        if (obstacleData.prefab.autoSetGraphics) {
                            Debug.LogError (gameObject.name + " can't spawn " + obstacleData.prefab.name + ", because autoSetGraphics is set to True on it. Please disable it");
                        } else {
                            // The copy takes this object's local position, rotation and scale
                            // under the same parent, and the original is hidden. The rest of this
                            // Awake still runs for the hidden original.
                            Transform p = Instantiate<Obstacle> (obstacleData.prefab, transform.parent).transform;
                            p.localPosition = transform.localPosition;
                            p.localRotation = transform.localRotation;
                            p.localScale = transform.localScale;
                            gameObject.SetActive (false);
                        }
                    }
                    break;
            }
        }

        // Kinematic bodies are treated as having no body, so they are never added to the track's
        // endPoints.
        if (body && body.isKinematic) {
            body = null;
        }

        if (body) {
            parentTrack = transform.GetComponentInParent<TrackPiece> ();
            if (parentTrack) {
                parentTrack.endPoints.Add (body.transform);
            }
        }

    }
}
