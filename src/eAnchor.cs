/// <summary>
/// Enumerates anchor sides, with None as the zero default value.
/// </summary>
public enum eAnchor
{
    None,
    Left,
    Right,
    Top,
    Bottom,
};
