/*
 * Makes an object lag behind its parent's rotation, easing toward it each physics step at a rate
 * set by stiffness.
 */
using UnityEngine;

public class JiggleObject : MonoBehaviour
{

    public float stiffness = 15f;

    Quaternion rotation;

    // Start is called before the first frame update
    void Start()
    {
        rotation = transform.rotation;
    }

    void FixedUpdate()
    {
        rotation = Quaternion.Lerp (rotation, transform.parent.rotation, stiffness * Time.deltaTime);
        transform.rotation = rotation;
    }
}
