/*
 * Enumerates menu sound kinds, with None as the zero default.
 */
using UnityEngine;

public enum MenuTypeForSounds
{
    None,
    Click,
    /// <summary>
    /// MAX equals 2, the number of entries before it.
    /// </summary>
    MAX
};
