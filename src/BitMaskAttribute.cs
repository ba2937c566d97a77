using System;
using UnityEngine;

/// <summary>
/// Marks a flags enum field to be edited as a bit mask of the given enum type in the Inspector.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
    public Type propertyType;

    public BitMaskAttribute(Type propertyType)
    {
        this.propertyType = propertyType;
    }
}
