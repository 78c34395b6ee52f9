using System;

/// <summary>
/// Marks a field to be carried along when a component is copied; no behaviour of its own.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class CopyComponentAttribute : Attribute {
}
