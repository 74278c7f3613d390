/*
 * Inspector attribute for a serialized field that the game sets from code: the field stays
 * serialized, but belongs out of the normal inspector (the debug inspector still shows it).
 */
using UnityEngine;

public class HideInNormalInspectorAttribute : PropertyAttribute
{
}
