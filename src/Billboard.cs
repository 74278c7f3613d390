/*
 * Turns a GameObject toward the camera that is rendering, either by copying that camera's rotation
 * or by looking along the line from the camera to the object. Each Unity callback compares itself
 * with rotateOn and calls Rotate, so only the chosen moment rotates. Rotate then zeroes pitch and
 * fixes roll unless those are enabled, and it can place the object at a rotated offset from its
 * parent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
    public enum RotationType
    {
        CloneRotation,
        RotateTowards
    }
    public enum RotationMethod
    {
        WillRenderObject,
        LateUpdate,
        Update,
        Awake,
        Start,
        OnEnable,
    }

    public RotationType rotationType = RotationType.CloneRotation;
    public RotationMethod rotateOn = RotationMethod.LateUpdate;
    public bool rotatePitch = true;
    public bool rotateRoll = false;
    public float roll = 0;
    public bool rotateInEditMode = true;
    public Vector3 offset = Vector3.zero; // Offset position relative to the parent object if it has one.

    void OnEnable()
    {
        if (rotateOn == RotationMethod.OnEnable)
        {
            Rotate();
        }
    }

    void Awake()
    {
        if (rotateOn == RotationMethod.Awake)
        {
            Rotate();
        }
    }

    void Start()
    {
        if (rotateOn == RotationMethod.Start)
        {
            Rotate();
        }
    }

    void LateUpdate()
    {
        if(rotateOn == RotationMethod.LateUpdate)
        {
            Rotate();
        }
    }

    void Update()
    {
        if (rotateOn == RotationMethod.Update)
        {
            Rotate();
        }
    }

    void OnWillRenderObject()
    {
        // Outside play mode every render rotates the object regardless of rotateOn, so it turns
        // toward the Scene view camera in the editor.
        if (rotateOn == RotationMethod.WillRenderObject || !Application.isPlaying)
        {
            Rotate();
        }
    }

    void Rotate()
    {
        // Camera.current refers to the camera rendering at that moment. When there is none, the
        // transform is left unchanged.
        if (!Camera.current)
        {
            return;
        }
        Quaternion camRotation = Camera.current.transform.rotation;
        Vector3 camPosition = Camera.current.transform.position;

        switch (rotationType)
        {
            case (RotationType.CloneRotation):
                {
                    transform.rotation = camRotation;
                    break;
                }
            case (RotationType.RotateTowards):
                {
                    // Forward points from the camera to the object, along the view ray. Unlike
                    // CloneRotation, this makes each object's angle depend on its own position.
                    transform.rotation = Quaternion.LookRotation(transform.position - camPosition, Vector3.up);
                    break;
                }
        }

        Vector3 euler = transform.eulerAngles;
        if (!rotatePitch)
        {
            euler.x = 0;
        }
        if (!rotateRoll)
        {
            // Roll is set to the roll field rather than to 0, so roll acts as a fixed tilt in
            // degrees whenever rotateRoll is off.
            euler.z = roll;
        }
        transform.eulerAngles = euler;

        if(transform.parent && offset != Vector3.zero)
        {
            // The offset is applied in the billboard's own rotated axes and added to the parent's
            // position, so it turns with the billboard. A zero offset leaves the position
            // untouched.
            transform.position = transform.parent.position + transform.rotation * offset;
        }
    }
}
