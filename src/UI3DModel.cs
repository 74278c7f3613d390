/*
 * Fades 3D mesh renderers with the UI after each frame's updates. It multiplies the alpha of every
 * listed canvas group, skipping null ones, and writes the product into each renderer's _Visibility
 * property.
 */
using UnityEngine;

public class UI3DModel : MonoBehaviour
{
    public CanvasGroup[] canvasGroups;
    public MeshRenderer[] renderers;

    private void LateUpdate()
    {
        if (canvasGroups != null && canvasGroups.Length > 0)
        {
            // For example, group alphas of 0.5 and 0.8 give 0.4.
            var alpha = 1f;

            foreach (var canvasGroup in canvasGroups)
            {
                if (canvasGroup != null)
                {
                    alpha *= canvasGroup.alpha;
                }
            }
 
            foreach (var rend in renderers)
            {
                if (rend != null)
                {
                    rend.material.SetFloat("_Visibility", alpha);
                }
            }
        }
    }
}
