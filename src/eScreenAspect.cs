/*
 * Lists screen aspect ratios, with Undefined as the zero default.
 */
using UnityEngine;

public enum eScreenAspect
{
    Undefined,
    Aspect4x3,
    Aspect3x2,
    Aspect16x10,
    Aspect16x9
};
