/*
 * Drives a progress bar from a 0 to 1 value, either through the Image's fillAmount or by moving
 * the fill rect's max edge inside its holder. SetValue stores a changed value and calls Refresh,
 * which picks the mode; startOffset and endOffset trim the empty and full ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rennotra.UI
{
    [ExecuteInEditMode]
    public class FillBar : MonoBehaviour
    {
        [Range(0,1)]
        public float value;
        public Type fillType;
        public Direction direction;
        public float startOffset;
        public float endOffset;
        
        [Header("Transforms")]
        public RectTransform holderRect;
        public Image fillImage;

        public void Update()
        {
        }

        public void SetValue(float newValue)
        {
            // Skips Refresh when the value is unchanged, so repeated identical calls leave the
            // image untouched.
            if (value == newValue)
            {
                return;
            }
            value = newValue;
            Refresh();
        }
        
        public void Refresh()
        {
            if (!holderRect)
            {
                // Falls back to this object's own RectTransform when no holder is assigned.
                holderRect = (RectTransform) transform;            
            }

            if (!holderRect || !fillImage)
            {
                return;
            }
            
            switch (fillType)
            {
                case Type.Fill:
                    // Example: startOffset 0.1, endOffset 0.2 and value 0.5 give a fillAmount of
                    // 0.45.
                    fillImage.fillAmount = Mathf.Lerp(startOffset, (1.0f - endOffset), value);
                    break;
                case Type.RectOffset:
                    Vector2 oldOffset = fillImage.rectTransform.offsetMax;
                    if (direction == Direction.Horizontal)
                    {
                        // Only offsetMax moves, so the min edge stays put; with width 200, no
                        // offsets and value 0.25, the right edge sits 150 units in.
                        fillImage.rectTransform.offsetMax = new Vector2(Mathf.Lerp(-holderRect.rect.width + startOffset, -endOffset, value), oldOffset.y);
                    }
                    else
                    {
                        fillImage.rectTransform.offsetMax = new Vector2(oldOffset.x, Mathf.Lerp(-holderRect.rect.height + startOffset, -endOffset, value));
                    }
                
                    break;
            }
        }

        private void Reset()
        {
            holderRect = (RectTransform) transform;
        }
        
        public enum Type
        {
            Fill,
            RectOffset
        }

        public enum Direction
        {
            Horizontal,
            Vertical,
        }
    }
}
