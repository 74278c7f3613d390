/*
 * Runs once in Awake, rewriting only the uvRect width, so later screen size changes are not picked
 * up.
 */
using UnityEngine;
using UnityEngine.UI;

// Adjusts the uvRect of a RawImage so that the tiled texture keeps square tiles on non-square screens.
// The horizontal repetition count is derived from the vertical one and the screen's aspect ratio, rounded to a whole number.

[RequireComponent(typeof(RawImage))]
public class ImageTiler : MonoBehaviour
{
    // Private variables to hold the component as a variable.
    private RawImage image;

    private void Awake()
    {
        // Set the variable
        image = GetComponent<RawImage>();

        float aspectRatio = (float) Screen.height / (float) Screen.width;
        Rect temp = image.uvRect;
        // Dividing by height/width multiplies by width/height: with uvRect height 1 on a 1920x1080
        // landscape screen, 1 / 0.5625 ≈ 1.78, which rounds to 2 horizontal repeats.
        temp.width = Mathf.Round(temp.height / aspectRatio);
        image.uvRect = new Rect(temp);
    }
}
