using UnityEngine;

/// <summary>
/// Only tints the field in the inspector.
/// </summary>
public class ColorBackground : PropertyAttribute
{
    public enum ColorType
    {
        GUI,
        DebugOnly
    }

    public ColorType colorType;

    public ColorBackground(ColorType colorType)
    {
        this.colorType = colorType;
    }
}
