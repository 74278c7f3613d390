/*
 * Reports whether a layer mask includes a layer: setting that layer's bit must leave the mask
 * unchanged.
 */
using UnityEngine;

public static class UnityExtensions
{
    public static bool Contains(this LayerMask mask, int layer)
    {
        return mask == (mask | (1 << layer));
    }
}
