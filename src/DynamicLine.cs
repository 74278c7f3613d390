/*
 * Copies the assigned transforms' world positions into the attached LineRenderer, resizing it
 * first when their count differs.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer)), ExecuteInEditMode()]
public class DynamicLine : MonoBehaviour
{
    internal LineRenderer line;
    [Reorderable] public Transform[] points;

    private void Awake()
    {
        if (!line) line = GetComponent<LineRenderer>();
    }

    void OnWillRenderObject()
    {
        // With fewer than two transforms, the line keeps its last count and positions.
        if (points != null && points.Length > 1)
        {
            if (line.positionCount != points.Length)
            {
                line.positionCount = points.Length;
            }
            UpdatePoints();
        }
    }

    private void UpdatePoints()
    {
        if (line.positionCount != points.Length)
            return;
        if (!line)
            return;

        var arrLength = line.positionCount;
        var posArr = new Vector3[arrLength];

        for (var i = 0; i < arrLength; i++)
        {
            // An empty slot keeps the array's default, so that vertex sits at the world origin.
            if (points[i] != null)
                posArr[i] = points[i].position;
        }
        line.SetPositions(posArr);
    }

    void OnValidate()
    {
        // Also fetched when Inspector edits trigger validation.
        if (!line) line = GetComponent<LineRenderer>();
    }
}
