/*
 * Registers itself as The.background, giving access to its camera and sky gradient sprite.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    public Camera cam;
    public SpriteRenderer skyGradient;


    void Awake() {
        The.background = this;
    }
}
