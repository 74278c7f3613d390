/*
 * Static random helpers: chance rolls and signs from Unity's shared generator, points inside
 * boxes, and seeded lists of distinct integers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rennotra.Math {
    public class Rand {
        public static bool Bool(float trueChance = 0.5f)
        {
            return UnityEngine.Random.value < trueChance;
        }
        public static Vector3 RandomInsideTransform(Transform trans)
        {
            // A unit cube around the local origin, so the transform's scale sets its real size.
            var insideVec = RandomInsideBox(Vector3.one);
            return trans.TransformPoint(insideVec);
        }
        public static Vector3 RandomInsideBox(Vector3 size)
        {
            return new Vector3(
            UnityEngine.Random.Range(-size.x, size.x),
            UnityEngine.Random.Range(-size.y, size.y),
            UnityEngine.Random.Range(-size.z, size.z)) * 0.5f;
        }
        public static Vector3 RandomInsideBox(Vector3 size, Quaternion rot)
        {
            var insideVec = RandomInsideBox(size);
            return rot*insideVec;
        }
        public static List<int> GetRandomIndexes(int count, int max, int min = 0, int seed = 0)
        {
            // The default seed 0 repeats the same sequence on every call.
            var rnd = new System.Random(seed);

            if (count > System.Math.Abs(max - min))
            {
                return null;
            }

            List<int> randomInts = new List<int>();

            int addedCount = 0;

            do
            {

                // Max is excluded, so min 0 and max 5 draw 0 to 4, and repeats are skipped without
                // being counted.
                var indexToTarget = rnd.Next(min, max);

                if (randomInts.Contains(indexToTarget)) continue;

                randomInts.Add(indexToTarget);

                addedCount++;

            } while (addedCount < count);



            return randomInts;
        }
        public static int MinusOrPlusOne()
        {
            return UnityEngine.Random.value > 0.5f ? -1 : 1;
        }
    }
}
