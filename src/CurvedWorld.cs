/*
 * Publishes curvature as the global _WorldCurvature shader value in play mode, and zero in the
 * editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CurvedWorld : MonoBehaviour {

    public float curvature = 0.0003f;

    void Awake()
    {
        if (Application.isPlaying) {
            Shader.SetGlobalFloat("_WorldCurvature", curvature);
        } else {
            Shader.SetGlobalFloat("_WorldCurvature", 0);
        }
    }
}
