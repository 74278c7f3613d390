/*
 * Builds fresh two-key preset curves spanning time 0 to 1, and each call returns a new instance.
 */
using UnityEngine;

namespace Rennotra.Math {
    public static class Curves {
        public static AnimationCurve CreateStraightCurve() {
            AnimationCurve animCurve = new AnimationCurve();
            // Constant value 1 at every time.
            animCurve.AddKey(new Keyframe(0f, 1f));
            animCurve.AddKey(new Keyframe(1f, 1f));
            return animCurve;
        }
        public static AnimationCurve CreateLinearCurve() {
            // Tan of 45 degrees is 1, so both keys slope 1 and the value equals the time.
            var cof = Mathf.Tan(45f * Mathf.Deg2Rad);
            AnimationCurve animCurve = new AnimationCurve();
            animCurve.AddKey(new Keyframe(0f, 0f, cof, cof));
            animCurve.AddKey(new Keyframe(1f, 1f, cof, cof));
            return animCurve;
        }
        public static AnimationCurve CreateSmoothCurve() {
            AnimationCurve animCurve = new AnimationCurve();
            // Zero tangents flatten both ends, easing in and out.
            animCurve.AddKey(new Keyframe(0f, 0f, 0f, 0f));
            animCurve.AddKey(new Keyframe(1f, 1f, 0f, 0f));
            return animCurve;
        }
    }
}
