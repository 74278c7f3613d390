/*
 * Its mesh is empty, so it draws nothing yet still receives UI raycasts.
 */
namespace UnityEngine.UI
{
    public class EmptyUIRect : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
