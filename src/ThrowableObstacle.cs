/*
 * An obstacle that can be thrown. Throw frees its rigidbody and launches it. Each physics step
 * afterwards checks whether it has reached the water, then stops it, leaves it floating upright,
 * splashes and attaches it to whatever it landed on.
 */
using UnityEngine;

public class ThrowableObstacle : Obstacle
{
    [Header ("Sounds")]
    public AudioGroup splashSounds;
    public AudioGroup throwSounds;

    bool thrown;

    void FixedUpdate()
    {
        RaycastHit hitInfo;
        // The ray starts 100 units above and is 100 long, so it only hits water at or above the
        // obstacle's current height. In other words, it fires once the object has come down to the
        // surface.
        if (thrown && Physics.Raycast (transform.position + new Vector3(0, 100, 0), Vector3.down, out hitInfo, 100, The.gameLogic.waterLayer)) {
            thrown = false;

            if (body) {
                body.angularVelocity = Vector3.zero;
                body.velocity = Vector3.zero;
                // Only vertical movement and tilting are frozen, so the landed obstacle can still
                // drift in x and z and spin about y.
                body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            }
            
            Instantiate<GameEffect> (The.resources.effects.waterSplashBig, hitInfo.point, Quaternion.identity);

            TrackPieceCollider trackPieceCollider = hitInfo.collider.GetComponent<TrackPieceCollider> ();
            // Parenting to the track piece that owns the collider, or else the hit collider, makes
            // the obstacle move along with the surface it landed on.
            if (trackPieceCollider && trackPieceCollider.owner) {
                transform.SetParent (trackPieceCollider.owner.transform);
            } else {
                transform.SetParent (hitInfo.collider.transform);
            }

            // The splash sound plays only when the landing is ahead of the camera.
            if (transform.position.z > The.gameCamera.transform.position.z) {
                GameSound sound = Audio.PlayClipAt (splashSounds, transform.position);
                if (sound) {
                    sound.source.maxDistance = 40;
                    sound.source.minDistance = 5;
                }
            }
        }
    }

    public void Throw (Vector3 vel, Vector3 angVel) {
        // Objects without a body cannot be thrown and are ignored.
        if (!body) {
            return;
        }

        thrown = true;

        body.constraints = RigidbodyConstraints.None;

        body.velocity = vel;
        // The angular velocity cap is raised to 20 before the spin is applied, so larger spins are
        // not cut to the default limit.
        body.maxAngularVelocity = 20;
        body.angularVelocity = angVel;

        GameSound sound = Audio.PlayClipAt (throwSounds, transform.position);
        if (sound) {
            sound.source.maxDistance = 40;
            sound.source.minDistance = 5;
        }
    }
}
