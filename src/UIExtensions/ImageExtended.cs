/*
 * Draws an Image as a slanted shape, moving mesh corners by skew. For Simple and Sliced types, the
 * mesh that the base class built is cleared and replaced by quads whose corners shift by ±skew.x
 * sideways and ±skew.y vertically. The Tiled and Filled methods return at once, so the base
 * class's unskewed mesh stays. The static scratch arrays are shared by all instances but are
 * filled and read within one sliced build.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIExtensions
{
    public class ImageExtended : Image
    {
        /// <summary>
        /// Four grid lines per axis for nine-slicing: padded outer edge, two border lines, far
        /// padded edge; the UV array holds outer, inner, inner, outer.
        /// </summary>
        private static readonly Vector2[] s_VertScratch = new Vector2[4];
        private static readonly Vector2[] s_UVScratch = new Vector2[4];

        /// <summary>
        /// Offset in local units: x slants the vertical edges, y slants the horizontal ones, and
        /// zero gives the plain rectangle.
        /// </summary>
        public Vector2 skew;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);

            switch (type)
            {
                case Type.Simple:
                    GenerateSimpleSprite(vh, preserveAspect);
                    break;
                case Type.Sliced:
                    GenerateSlicedSprite(vh);
                    break;
                case Type.Tiled:
                    GenerateTiledSprite(vh);
                    break;
                case Type.Filled:
                    GenerateFilledSprite(vh, preserveAspect);
                    break;
            }
        }

        private void GenerateSimpleSprite(VertexHelper vh, bool preserveAspect)
        {
            Rect pixelAdjustedRect = GetPixelAdjustedRect();
            Vector2 spriteSize = sprite != null ? sprite.rect.size : Vector2.zero;
            if (preserveAspect && spriteSize.x > 0f && spriteSize.y > 0f)
            {
                // Fits the sprite's aspect inside the rect, shrunk toward the pivot.
                float scale = Mathf.Min(pixelAdjustedRect.width / spriteSize.x, pixelAdjustedRect.height / spriteSize.y);
                pixelAdjustedRect = new Rect(pixelAdjustedRect.position + Vector2.Scale(pixelAdjustedRect.size - spriteSize * scale, rectTransform.pivot), spriteSize * scale);
            }

            Vector4 v = new Vector4(pixelAdjustedRect.x, pixelAdjustedRect.y, pixelAdjustedRect.x + pixelAdjustedRect.width, pixelAdjustedRect.y + pixelAdjustedRect.height);

            // The sprite's region of its texture (of its atlas when packed); the whole texture with no sprite.
            Vector4 uv = sprite != null ? UnityEngine.Sprites.DataUtility.GetOuterUV(sprite) : new Vector4(0f, 0f, 1f, 1f);

            Color32 color32 = color;
            vh.Clear();
            // Corners go bottom-left, top-left, top-right, bottom-right. Skew (5, 0) on a 100x50
            // rect at the origin puts the bottom edge at -5..95 and the top at 5..105, a
            // parallelogram leaning right; skew.y lowers the left edge and raises the right one
            // the same way.
            vh.AddVert(new Vector3(v.x - skew.x, v.y - skew.y), color32, new Vector2(uv.x, uv.y));
            vh.AddVert(new Vector3(v.x + skew.x, v.w - skew.y), color32, new Vector2(uv.x, uv.w));
            vh.AddVert(new Vector3(v.z + skew.x, v.w + skew.y), color32, new Vector2(uv.z, uv.w));
            vh.AddVert(new Vector3(v.z - skew.x, v.y + skew.y), color32, new Vector2(uv.z, uv.y));

            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        private void GenerateSlicedSprite(VertexHelper vh)
        {
            if (!hasBorder)
            {
                //No Border, fallback to Simple generation
                GenerateSimpleSprite(vh, false);
                return;
            }

            Vector4 outer, inner, padding, border;

            if (sprite != null)
            {
                outer = UnityEngine.Sprites.DataUtility.GetOuterUV(sprite);
                inner = UnityEngine.Sprites.DataUtility.GetInnerUV(sprite);
                padding = UnityEngine.Sprites.DataUtility.GetPadding(sprite);
                // Sprite borders and padding are in sprite pixels, ordered left, bottom, right,
                // top, and are divided by pixelsPerUnit below.
                border = sprite.border;
            }
            else
            {
                outer = Vector4.zero;
                inner = Vector4.zero;
                padding = Vector4.zero;
                border = Vector4.zero;
            }

            Rect rect = GetPixelAdjustedRect();
            Vector4 adjustedBorders = GetAdjustedBorders(border / pixelsPerUnit, rect);
            padding = padding / pixelsPerUnit;

            // Padding insets the outer corners and the adjusted borders place the inner lines, all
            // relative to the rect until the loop below adds its origin.
            s_VertScratch[0] = new Vector2(padding.x, padding.y);
            s_VertScratch[3] = new Vector2(rect.width - padding.z, rect.height - padding.w);

            s_VertScratch[1].x = adjustedBorders.x;
            s_VertScratch[1].y = adjustedBorders.y;

            s_VertScratch[2].x = rect.width - adjustedBorders.z;
            s_VertScratch[2].y = rect.height - adjustedBorders.w;

            for (int i = 0; i < 4; ++i)
            {
                s_VertScratch[i].x += rect.x;
                s_VertScratch[i].y += rect.y;
            }

            s_UVScratch[0] = new Vector2(outer.x, outer.y);
            s_UVScratch[1] = new Vector2(inner.x, inner.y);
            s_UVScratch[2] = new Vector2(inner.z, inner.w);
            s_UVScratch[3] = new Vector2(outer.z, outer.w);

            vh.Clear();

            for (int x = 0; x < 3; ++x)
            {
                int x2 = x + 1;

                for (int y = 0; y < 3; ++y)
                {
                    // With fillCenter off the middle cell is skipped, leaving a frame of eight
                    // quads.
                    if (!fillCenter && x == 1 && y == 1)
                        continue;

                    int y2 = y + 1;
                    Vector2 skewValue = Vector2.zero;
                    Vector2 targetVertex = Vector2.one;
                    // Bottom and top rows move sideways by -skew.x and +skew.x, and left and right
                    // columns move by -skew.y and +skew.y, without shearing. Only the middle row
                    // and middle column get a per-quad shear, which targetVertex selects. With
                    // skew.x = 5, the bottom row shifts left by 5 and the top row shifts right by
                    // 5. The middle row's lower corners move by -5 and its upper corners by +5, so
                    // its edges meet both rows and the corner borders keep their shape.
                    if (y == 0)
                    {
                        targetVertex.x = 0;
                        skewValue.x = -skew.x;
                    }
                    else if (y == 2)
                    {
                        targetVertex.x = 0;
                        skewValue.x = skew.x;
                    }

                    if (x == 0)
                    {
                        targetVertex.y = 0;
                        skewValue.y = -skew.y;
                    }
                    else if (x == 2)
                    {
                        targetVertex.y = 0;
                        skewValue.y = skew.y;
                    }

                    AddQuad(vh, new Vector2(s_VertScratch[x].x, s_VertScratch[y].y) + skewValue, new Vector2(s_VertScratch[x2].x, s_VertScratch[y2].y) + skewValue, color, new Vector2(s_UVScratch[x].x, s_UVScratch[y].y), new Vector2(s_UVScratch[x2].x, s_UVScratch[y2].y), new Vector2(skew.x * targetVertex.x, skew.y * targetVertex.y));
                }
            }
        }

        private void GenerateTiledSprite(VertexHelper vh)
        {
            return;
        }

        private void GenerateFilledSprite(VertexHelper vh, bool preserveAspect)
        {
            return;
        }

        private Vector4 GetAdjustedBorders(Vector4 border, Rect adjustedRect)
        {
            // Borders first scale by the pixel-adjusted size over the transform's size, skipped
            // when that size is zero; axis 0 adjusts x and z, axis 1 y and w.
            Rect rect = rectTransform.rect;

            for (int axis = 0; axis <= 1; axis++)
            {
                float combinedBorders;
                if (rect.size[axis] != 0)
                {
                    combinedBorders = adjustedRect.size[axis] / rect.size[axis];
                    border[axis] *= combinedBorders;
                    border[axis + 2] *= combinedBorders;
                }

                combinedBorders = border[axis] + border[axis + 2];
                // If both borders on an axis exceed its size they shrink by one factor: width 30
                // with borders 20 and 20 gives 0.75, so 15 and 15.
                if (adjustedRect.size[axis] < combinedBorders && combinedBorders != 0)
                {
                    combinedBorders = adjustedRect.size[axis] / combinedBorders;
                    border[axis] *= combinedBorders;
                    border[axis + 2] *= combinedBorders;
                }
            }

            return border;
        }

        static private void AddQuad(VertexHelper vh, Vector3[] quadPositions, Color32 color, Vector3[] quadUVs)
        {
            int startIndex = vh.currentVertCount;

            for (int i = 0; i < 4; ++i)
                vh.AddVert(quadPositions[i], color, quadUVs[i]);

            vh.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
            vh.AddTriangle(startIndex + 2, startIndex + 3, startIndex + 0);
        }

        static private void AddQuad(VertexHelper vh, Vector2 posMin, Vector2 posMax, Color32 color, Vector2 uvMin, Vector2 uvMax, Vector2 skew)
        {
            int startIndex = vh.currentVertCount;

            // Same corner order and skew pattern as the simple sprite, applied to one cell with
            // its own UV rectangle.
            vh.AddVert(new Vector3(posMin.x - skew.x, posMin.y - skew.y, 0), color, new Vector2(uvMin.x, uvMin.y));
            vh.AddVert(new Vector3(posMin.x + skew.x, posMax.y - skew.y, 0), color, new Vector2(uvMin.x, uvMax.y));
            vh.AddVert(new Vector3(posMax.x + skew.x, posMax.y + skew.y, 0), color, new Vector2(uvMax.x, uvMax.y));
            vh.AddVert(new Vector3(posMax.x - skew.x, posMin.y + skew.y, 0), color, new Vector2(uvMax.x, uvMin.y));

            vh.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
            vh.AddTriangle(startIndex + 2, startIndex + 3, startIndex + 0);
        }
    }
}
