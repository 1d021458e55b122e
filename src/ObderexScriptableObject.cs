/*
 * Empty ScriptableObject subclass; declares no fields or behaviour.
 */
using UnityEngine;

public class ObderexScriptableObject : ScriptableObject
{
}
