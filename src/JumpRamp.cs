/*
 * Launches each pawn that uses the ramp upward, once only, with a vertical speed scaled from its
 * current speed. Size-based push values come from the mesh bounds. The ramp destroys itself once
 * its end point falls behind the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpRamp : MonoBehaviour
{
    public Transform direction;
    public Transform endPoint;
    [HideInInspector]
    public float pushMultiplier = 1;
    public float width = 3;
    public static float jumpBoostMultiplier = 1;
    private List<Pawn> pawnsUsed = new List<Pawn> ();
    public Color arrowColor = Color.white;

    bool coinsGenerated;

    [Header ("Arrows")]
    public MeshRenderer[] arrows;

    void Start () {
        // Both values come from the renderer bounds at Start, overriding anything set in the
        // inspector; pushMultiplier is half the ramp's height.
        pushMultiplier = GetComponent<MeshRenderer> ().bounds.size.y / 2;
        width = GetComponent<MeshRenderer> ().bounds.size.x;
    }

    void Update()
    {
        // The ramp is only removed after the tutorial, once endPoint is behind the camera's z.
        if (endPoint && Var.tutorialCompleted && endPoint.position.z < The.gameCamera.transform.position.z) {
            Destroy (gameObject);
        }

        if (arrows.Length > 0) {
            foreach (MeshRenderer arrow in arrows) {
                arrow.material.SetColor ("_ColorMult", arrowColor);
            }
        }
    }

    public void Use (Pawn pawn) {

        // pawnsUsed ensures each pawn is launched at most once by this ramp.
        if (pawnsUsed.Contains(pawn)) {
            return;
        }

        pawnsUsed.Add (pawn);

        float distance = 1f;
        if (pawn is PlayerControl) {
            // Only the player's launch weakens off-center: 1 at the center, down to 0.3 at 40% of
            // the width. For example, width 5 with an offset of 1 gives 1/2 = 0.5, so the lerp
            // yields 0.65.
            distance = Mathf.Lerp (1, 0.3f, Mathf.Clamp01(Mathf.Abs (transform.position.x - pawn.transform.position.x) / (0.4f * width)));
        }
        float vel = pawn.body.velocity.magnitude;
        Vector3 direction = this.direction.rotation * new Vector3 (0, 0, 1);
        direction.y *= transform.localScale.z;
        direction.z *= transform.localScale.x;
        // The final launch speed is the pawn's current speed times the ramp height factor, the
        // centering factor and the global jumpBoostMultiplier.
        direction = direction.normalized * vel * pushMultiplier * distance * jumpBoostMultiplier;
        pawn.rampJump = true;
        GameSound sound = Audio.PlayClipAt (The.resources.sounds.jumpRamp, pawn.transform.position);
        if (sound) {
            sound.source.minDistance = 5;
        }
        if (pawn is PlayerControl) {
            // The player keeps its horizontal velocity and only its vertical speed is replaced;
            // other pawns also lose their sideways x speed.
            pawn.body.velocity = new Vector3 (pawn.body.velocity.x, direction.y, pawn.body.velocity.z);
            // The challenge counter grows only while Var.currentBoss is null, while the total
            // always counts.
            if (Var.currentBoss == null) {
                Var.rampJumps++;
            }
            Var.rampJumpsTotal++;
            Debug.Log ("Total" + direction + " Vel mag: " + vel + " push multiplier: " + pushMultiplier + " distance to center: " + distance + " jump boost: " + jumpBoostMultiplier);
        } else {
            pawn.body.velocity = new Vector3 (0, direction.y, pawn.body.velocity.z);
        }
    }

    private void OnDrawGizmos () {
        Gizmos.color = Color.cyan;
        Gizmos.DrawCube (transform.position, new Vector3 (width * transform.lossyScale.y, 0.2f, 0.2f));
    }

}
