// Stand-in for the reorderable-list inspector attribute: [Reorderable] and [ReorderableAttribute]
// both name this class. It only affects the editor, so it does nothing here.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ReorderableAttribute : Attribute
{
}
