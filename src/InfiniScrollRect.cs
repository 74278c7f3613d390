/*
 * Lays out this object's RectTransform children in an endless line along one axis, driven by a
 * scroll offset and a speed that advance every physics step. FixedUpdate first lays out the
 * elements through AdjustElements. That method places each element at its list slot plus
 * scrollValue, applies the curve effects, and rotates the list order when an element passes half
 * the list's length, shifting scrollValue by one spacing so nothing visibly jumps. The same
 * FixedUpdate then moves the list: a drag sets scrollValue from the pointer, otherwise speed
 * decays with damping while a snapping force pulls the nearest element to the origin.
 * ScrollToElement jumps to a target, then eases an extra offset back to zero and blocks input
 * meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rennotra.Math;

/// <summary>
/// Pointer down only starts a grab; the drag and its release are then polled from Input in
/// FixedUpdate, not taken from drag events.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class InfiniScrollRect : MonoBehaviour, IPointerDownHandler
{
    public bool interactable = true;

    [Header("Scrolling")]
    public ScrollType scrollType;
    /// <summary>
    /// Fraction of speed removed per second while free; at 2 and a 0.02s step, each step removes 4%
    /// of the speed.
    /// </summary>
    public float scrollDamping = 2f;
    public float spacing = 100f;
    /// <summary>
    /// Speed below which the list counts as resting; when snapping is on, the closest element must
    /// also be within half a spacing of the origin.
    /// </summary>
    public float restingThereshold = 50f;
    public float scrollingSensitivity = 1f;
    /// <summary>
    /// Turns the per-step pointer delta into the speed the list keeps after release.
    /// </summary>
    public float slidingFactor = 100f;
    public bool scrollingAnimation = false;
    /// <summary>
    /// Added to every element's position; the spin coroutine eases it from spinDistance down to 0.
    /// </summary>
    public float scrollingAnimOffset = 0f;

    [Header("Features")]
    public bool moveToClosestElement = true;
    [Range(0.01f, 0.5f)]
    public float moveToClosestPower = 0.02f;
    public float moveToClosestDamping = 1f;
    /// <summary>
    /// Acceleration per second that carries the list on to the next element once the closest one is
    /// more than 20% of a spacing past the origin in the direction of motion.
    /// </summary>
    public float moveToNextPower = 1000f;
    /// <summary>
    /// Span of distance from the origin, centred on it, that is mapped onto the 0..1 input of every
    /// transform and colour curve.
    /// </summary>
    public float transformationDistance = 300f;

    public TransformFeatures transforming = new TransformFeatures();
    public ColoringFeatures coloring = new ColoringFeatures();

    [Header("Animation")]
    public AnimationCurve scrollingAnimCurve = Curves.CreateSmoothCurve();

    public Sounds sounds = new Sounds();
    public ScrollVibrations vibration = new ScrollVibrations();
    [Header("Feedback")]
    public bool mute;
    [Range(0, 1)]
    public float audioSpatialBlend;

    [Serializable]
    public class TransformFeatures
    {
        [Header("Position")]
        public bool usePosition;
        public AnimationCurve positionCurve;
        public float positionCurveHeight = 100f;
        [Header("Rotation")]
        public bool useRotation;
        public AnimationCurve rotationCurve;
        public float rotationCurveHeight = 90f;
        [Header("Scaling")]
        public bool useScaling;
        public AnimationCurve scalingCurve;
        public float scalingCurveHeight = 1f;
    }

    [Serializable]
    public class ColoringFeatures
    {
        public ColorType coloringType;
        public bool colorElements;
        public AnimationCurve curve;
        public Color centerColor = Color.white;
        public Color farColor = new Color(1, 1, 1, 0);
        public enum ColorType
        {
            Image,
            CanvasGroup
        }
    }

    // Data system

    internal List<ListElement> listElements = new List<ListElement>();
    /// <summary>
    /// baseIndex is the element's position when it was added and stays fixed while looping rotates
    /// the list, so index-based jumps use it instead of list position.
    /// </summary>
    public class ListElement
    {
        public GameObject gameObject;
        public RectTransform rectTransform;
        public Vector2 position;
        public int baseIndex;
        public Image image;
        public CanvasGroup canvasGroup;
    }

    [Serializable]
    public class Sounds
    {
        public AudioSource audioSource;
        public AudioClip scroll;
        public AudioClip start;
        public AudioClip stop;
        public AudioClip grab;
        public AudioClip release;
    }
    [Serializable]  
    public class ScrollVibrations
    {
        /// <summary>
        /// 0 turns haptics off; 1 to 3 are passed on as impact value onScroll - 1.
        /// </summary>
        [Range(0, 3)]
        public int onScroll;
    }

    /// <summary>
    /// Offset of list slot 0 along the scroll axis; looping changes it by one spacing at a time.
    /// </summary>
    internal float scrollValue;
    internal float scrollSpeed;
    internal bool resting = true;
    internal float listWidth;

    public enum ScrollType
    {
        Horizontal,
        Vertical
    }

    internal RectTransform rectTransform;

    private bool touching;
    private Vector2 oldTouchPos;
    private Vector2 touchPos;
    private Vector2 touchDelta;

    internal bool grabbed = false;
    /// <summary>
    /// Dragging is absolute, not incremental: scrollValue = preGrabScrollValue + (pointer -
    /// origGrabPos) * sensitivity. Looping also shifts preGrabScrollValue, so a drag continues
    /// smoothly across a wrap.
    /// </summary>
    internal Vector2 origGrabPos;
    private float preGrabScrollValue = 0;
    internal ListElement closestElement;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
        // Builds from children only when nothing was added before Start, so elements added by code
        // are kept.
        if (listElements.Count == 0)
            BuildList();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Drops momentum so the list does not keep spinning when the app resumes.
        scrollSpeed = 0f;
    }

    /// <summary>
    /// Layout runs before movement. Loop sound and haptics fire only while the speed is above 0.5,
    /// so settling into place stays silent.
    /// </summary>
    void FixedUpdate()
    {
        // Element control

        AdjustElements(Mathf.Abs(scrollSpeed) > 0.5f);

        // Scrolling

        if (!scrollingAnimation && Time.fixedDeltaTime < 0.035f)
        {
            // Manual scrolling runs only outside the spin animation and while the fixed step is
            // under 0.035s; otherwise the list holds still apart from snapping.
            if (grabbed && interactable)
            {
                Vector2 mousePos = Input.mousePosition;
                var sensitivity = scrollingSensitivity;

                touchPos = Input.mousePosition;

                // On the first step of a grab, oldTouchPos is set to the current pointer so the
                // first delta is zero.
                if (!touching)
                {
                    oldTouchPos = touchPos;
                    touching = true;
                }

                if (touching)
                {
                    float aspectRatio = (float)Screen.width / (float)Screen.height;
                    // Example: a 10px move on a 1080x1920 screen (aspect 0.5625) with a 0.02s step
                    // gives 0.1125, which becomes a speed of 11.25 at slidingFactor 100.
                    touchDelta = (touchPos - oldTouchPos) * aspectRatio * Time.fixedDeltaTime;
                    oldTouchPos = touchPos;

                    switch (scrollType)
                    {
                        case (ScrollType.Horizontal):
                            scrollValue = preGrabScrollValue + (mousePos.x - origGrabPos.x) * sensitivity;
                            scrollSpeed = touchDelta.x * slidingFactor;
                            break;
                        case (ScrollType.Vertical):
                            scrollValue = preGrabScrollValue + (mousePos.y - origGrabPos.y) * sensitivity;
                            scrollSpeed = touchDelta.y * slidingFactor;
                            break;
                        default:
                            break;
                    }
                }

                // Release is found by polling whether the mouse button is still held (its up event
                // lasts one frame, which may run no physics step); the speed from the last drag step
                // is kept as momentum.
                if (!Input.GetMouseButton(0))
                    Release();
            }

            else
            {
                // Free motion: the position advances by the speed, and the speed shrinks in
                // proportion to itself each step.
                scrollValue += scrollSpeed * Time.fixedDeltaTime;
                scrollSpeed -= scrollSpeed * scrollDamping * Time.fixedDeltaTime;
            }
        }

        // Update resting detection
        closestElement = GetClosestElement();
        if(closestElement != null)
        {
            // Snapping may still be moving the list, so resting also requires the closest element
            // to sit within half a spacing of the origin.
            if (moveToClosestElement)
                resting = Mathf.Abs(closestElement.rectTransform.anchoredPosition.magnitude) < spacing * 0.5f && Mathf.Abs(scrollSpeed) < restingThereshold;
            else
                resting = Mathf.Abs(scrollSpeed) < restingThereshold;
        }
    }

    // Element control

    public void AdjustElements(bool useResponse = true)
    {
        // Recomputed on every layout, so adding or removing elements changes the wrap bounds at
        // once.
        listWidth = listElements.Count * spacing;
        for (int i = 0; i < listElements.Count; i++)
        {
            ListElement element = listElements[i];
            if (!element.gameObject)
            {
                RemoveElement(element);
                // The next element has moved down into this index.
                i--;
                continue;
            }

            Vector2 newPosition = element.rectTransform.anchoredPosition;

            switch (scrollType)
            {
                case (ScrollType.Horizontal):
                    // Example: spacing 100, scrollValue -30 and no animation offset put the
                    // element in slot 2 at x = 170.
                    newPosition.x = (i * spacing) + scrollValue + scrollingAnimOffset;
                    // The effects write the cross-axis coordinate, using the scroll-axis position
                    // as their input.
                    ElementEffects(ref newPosition.y, newPosition.x, element);
                    break;

                case (ScrollType.Vertical):
                    newPosition.y = (i * spacing) + scrollValue + scrollingAnimOffset;
                    ElementEffects(ref newPosition.x, newPosition.y, element);
                    break;
            }

            element.rectTransform.anchoredPosition = newPosition;

            var halfWidth = (listWidth * 0.5f);

            switch (scrollType)
            {
                case (ScrollType.Horizontal):
                    // Example: 5 elements at spacing 100 give a half width of 250. An element
                    // reaching 260 moves to the front and scrollValue drops by 100, so on the next
                    // layout it sits at 260 - 500 = -240 while the others stay where they were.
                    if (element.rectTransform.anchoredPosition.x > halfWidth)
                        LoopForwards(useResponse);
                    else if (element.rectTransform.anchoredPosition.x < -halfWidth)
                        LoopBackwards(useResponse);
                    break;

                case (ScrollType.Vertical):
                    if (element.rectTransform.anchoredPosition.y > halfWidth)
                        LoopForwards(useResponse);
                    else if (element.rectTransform.anchoredPosition.y < -halfWidth)
                        LoopBackwards(useResponse);
                    break;
            }
        }

        // Snapping acts only when the list is free: not dragged and not in the spin animation.
        if (moveToClosestElement && !scrollingAnimation && !grabbed && closestElement != null && closestElement.rectTransform)
        {
            float refPos = scrollType == ScrollType.Vertical
                ? closestElement.rectTransform.anchoredPosition.y
                : closestElement.rectTransform.anchoredPosition.x;
            // Spring strength falls linearly from spacing * moveToClosestPower at the origin to
            // zero one spacing away.
            float power = Mathf.Max(0, spacing - Mathf.Abs(refPos)) * moveToClosestPower;

            // When the closest element is more than 20% of a spacing past the origin and still
            // moving away, the list is pushed on toward the next element; otherwise the speed is
            // damped.
            if (scrollSpeed > 0f && refPos > spacing * 0.2f)
                scrollSpeed += moveToNextPower * Time.fixedDeltaTime;
            else if (scrollSpeed < 0f && refPos < -spacing * 0.2f)
                scrollSpeed -= moveToNextPower * Time.fixedDeltaTime;
            else
                scrollSpeed -= scrollSpeed * moveToClosestDamping * Time.fixedDeltaTime;

            // Pulls toward the origin: with spacing 100, refPos 30 and power 0.02, the strength is
            // 70 * 0.02 = 1.4, so a 0.02s step removes 30 * 1.4 * 0.02 = 0.84 from the speed.
            scrollSpeed -= refPos * power * Time.fixedDeltaTime;
        }
    }

    void ElementEffects(ref float newPos, float refPos, ListElement element)
    {
        // Maps the distance onto curve input centred on 0.5: with a distance of 300, positions
        // -150, 0 and 150 give 0, 0.5 and 1; positions beyond that fall outside 0..1.
        float curvePos = ((transformationDistance * 0.5f) + refPos) / transformationDistance;
        if(transforming.usePosition)
            newPos = transforming.positionCurve.Evaluate(curvePos) * transforming.positionCurveHeight;
        if (transforming.useRotation)
            element.rectTransform.rotation = Quaternion.Euler(0, 0, transforming.rotationCurve.Evaluate(curvePos) * transforming.rotationCurveHeight);
        if (transforming.useScaling)
            element.rectTransform.localScale = Vector3.one * transforming.scalingCurve.Evaluate(curvePos) * transforming.scalingCurveHeight;

        if (coloring.colorElements)
        {
            switch (coloring.coloringType)
            {
                case ColoringFeatures.ColorType.Image:
                    if (element.image)
                        element.image.color = Color.Lerp(coloring.farColor, coloring.centerColor, coloring.curve.Evaluate(curvePos));
                    break;
                case ColoringFeatures.ColorType.CanvasGroup:
                    if (element.canvasGroup)
                        element.canvasGroup.alpha = Mathf.Lerp(coloring.farColor.a, coloring.centerColor.a, coloring.curve.Evaluate(curvePos));
                    break;
            }
        }
    }

    void LoopForwards(bool useResponse) // Move from back to front
    {
        // Moves the last element to the front; lowering scrollValue by one spacing keeps every
        // other element where it was.
        ReorderElement(listElements.Count - 1, 0);
        scrollValue -= spacing;
        preGrabScrollValue -= spacing;
        if(useResponse)
            LoopResponse();
    }

    void LoopBackwards(bool useResponse) // Move from front to back
    {
        // Passing Count as the target puts the first element at the end, because ReorderElement
        // lowers the target by one after the removal.
        ReorderElement(0, listElements.Count);
        scrollValue += spacing;
        preGrabScrollValue += spacing;
        if(useResponse)
            LoopResponse();
    }

    public virtual void LoopResponse() // Can be overridden for special behavior when looping
    {
        if (sounds.scroll)
            PlaySound(sounds.scroll);

        if(vibration.onScroll > 0)
            Vibration.Impact((IosTapticFeedback.ImpactFeedback)(vibration.onScroll - 1));
    }

    void PlaySound(AudioClip clip)
    {
        if (sounds.audioSource)
        {
            // A single source is reused, so a new clip cuts off the one playing.
            sounds.audioSource.clip = clip;
            sounds.audioSource.Play();
        }
        else
        {
            Audio.PlayClipAt(clip, transform.position, 1f, audioSpatialBlend, true);
        }
    }

    void ReorderElement(int oldIndex, int newIndex)
    {
        var element = listElements[oldIndex];
        listElements.RemoveAt(oldIndex);

        // Removing the element shifts later indices down by one, so a later target is moved back
        // to match.
        if (newIndex > oldIndex)
            newIndex--;

        listElements.Insert(newIndex, element);
    }

    public void BuildList()
    {
        listElements.Clear();

        foreach (Transform child in transform)
        {
            if (child == transform) continue;
            // Only children with a RectTransform become elements, in hierarchy order, with
            // baseIndex 0..n-1.
            if (child.GetComponent<RectTransform>())
                AddElement(child.GetComponent<RectTransform>());
        }
    }

    public void RemoveAllElements()
    {
        // Clear list
        foreach(ListElement listElement in listElements)
        {
            // Destroyed objects are removed in the same call, whatever Unity's deferred Destroy
            // does with them later.
            if (listElement.gameObject)
                Destroy(listElement.gameObject);
        }

        listElements.Clear();
    }

    // Add

    /// <summary>
    /// Will immediately append target element at the end of the list
    /// </summary>
    public void AddElement(RectTransform newRect)
    {
        // baseIndex is the count at the time of adding; after removals a new element can share a
        // baseIndex with an existing one, and lookups return whichever comes first in the current
        // order.
        ListElement listElement = new ListElement
        {
            rectTransform = newRect,
            gameObject = newRect.gameObject,
            image = newRect.GetComponent<Image>(),
            canvasGroup = newRect.GetComponent<CanvasGroup>(),
            baseIndex = listElements.Count
        };

        listElements.Add(listElement);
    }

    // Remove

    /// <summary>
    /// Will immediately remove existing object reference in list
    /// </summary>
    public void RemoveElement(GameObject targetRect)
    {
        // Stops right after removing, so only the first match goes and the enumeration is not
        // continued over the changed list.
        foreach(ListElement element in listElements)
        {
            if (element.gameObject == targetRect)
            {
                listElements.Remove(element);
                break;
            }
        }
    }

    public void RemoveElement(int targetIndex)
    {
        listElements.RemoveAt(targetIndex);
    }

    public void RemoveElement(ListElement targetElement)
    {
        listElements.Remove(targetElement);
    }

    // Jump

    /// <summary>
    /// Get element with lowest distance to pivot
    /// </summary>
    public ListElement GetClosestElement()
    {
        // Ties keep the earlier element in the current order; returns null when the list is empty
        // or every element is destroyed.
        ListElement refElement = null;
        var dist = Mathf.Infinity;

        switch (scrollType)
        {
            case (ScrollType.Horizontal):
                foreach (ListElement element in listElements)
                {
                    if (!element.gameObject || !element.rectTransform)
                        continue;

                    var dif = Mathf.Abs(element.rectTransform.anchoredPosition.x);
                    if (dif < dist)
                    {
                        refElement = element;
                        dist = dif;
                    }
                }
                break;

            case (ScrollType.Vertical):
                foreach (ListElement element in listElements)
                {
                    if (!element.gameObject || !element.rectTransform)
                        continue;

                    var dif = Mathf.Abs(element.rectTransform.anchoredPosition.y);
                    if (dif < dist)
                    {
                        refElement = element;
                        dist = dif;
                    }
                }
                break;
        }

        return refElement;
    }

    ListElement GetElementByBaseIndex(int targetIndex)
    {
        ListElement targetElement = null;

        foreach (ListElement element in listElements)
        {
            if (element.baseIndex == targetIndex)
            {
                targetElement = element;
                break;
            }
        }

        // Null when no element has this baseIndex; JumpToElement then does nothing.
        return targetElement;
    }

    public ListElement GetElement(GameObject targetGO)
    {
        ListElement targetElement = null;

        foreach (ListElement element in listElements)
        {
            if (element.gameObject == targetGO)
            {
                targetElement = element;
                break;
            }
        }

        return targetElement;
    }

    public void JumpToElement(int targetIndex)
    {
        JumpToElement(GetElementByBaseIndex(targetIndex));
    }

    /// <summary>
    /// Subtracts the element's current offset, so the next layout places it at the origin plus any
    /// animation offset; positions themselves change only on that layout.
    /// </summary>
    public void JumpToElement(ListElement targetElement)
    {
        if (targetElement == null)
            return;

        switch (scrollType)
        {
            case (ScrollType.Horizontal):
                scrollValue -= targetElement.rectTransform.anchoredPosition.x;
                break;
            case (ScrollType.Vertical):
                scrollValue -= targetElement.rectTransform.anchoredPosition.y;
                break;
        }

        scrollSpeed = 0f;
    }

    public void ScrollToElement(int targetIndex, float spinDuration, float spinDistance = 1000f, float delay = 0f)
    {
        if (scrollingAnimation) return;
        StartCoroutine(ScrollToElementCoroutine(targetIndex, spinDuration, spinDistance, delay));
    }

    IEnumerator ScrollToElementCoroutine(int targetIndex, float spinDuration, float spinDistance, float delay)
    {
        // Set before the wait, so a second call meanwhile is refused; a grab held now is let go,
        // since the spin blocks input.
        scrollingAnimation = true;
        Release();
        yield return new WaitForSeconds(0.1f);

        scrollSpeed = 0f;
        JumpToElement(targetIndex);
        // Starting the offset at spinDistance makes the target appear that far away and then slide
        // into the centre.
        scrollingAnimOffset = spinDistance;

        if(delay > 0f)
            yield return new WaitForSeconds(delay);

        float t = 0f;
        while(t < 1f)
        {
            // Advances by one fixed step per physics tick: a 2s duration at 0.02s takes 100 ticks,
            // and a zero duration ends after one tick.
            t += 1f * Time.fixedDeltaTime / spinDuration;
            // A curve value of 0 gives the full spinDistance, and 1 gives none.
            scrollingAnimOffset = Mathf.Lerp(spinDistance, 0, scrollingAnimCurve.Evaluate(t));
            yield return new WaitForFixedUpdate();
        }

        // Resets exactly to 0 so a curve that ends short of 1 leaves no offset.
        scrollingAnimOffset = 0f;
        scrollingAnimation = false;
    }

    // Events

    public void SpinList(float val)
    {
        // Sets the speed directly; positive values move elements toward the positive end of the
        // axis, and snapping takes over as it decays.
        scrollSpeed = val;
    }

    void Grab(Vector2 grabPos)
    {
        // A grab is ignored while one is already held, while the list is not interactable, or
        // during the spin animation.
        if (grabbed || !interactable || scrollingAnimation)
            return;

        origGrabPos = grabPos;
        // Records the scroll offset at the grab so the drag moves relative to where the list was.
        preGrabScrollValue = scrollValue;
        scrollSpeed = 0f;

        grabbed = true;
    }

    void Release()
    {
        if (!grabbed)
            return;

        grabbed = false;
        touching = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!interactable || scrollingAnimation)
            return;

        // Uses Input.mousePosition instead of eventData, matching the polling in FixedUpdate so
        // the drag starts with no offset.
        Grab(Input.mousePosition);
    }
}
