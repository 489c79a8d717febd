/*
 * Serializable data for one curse: type, duration, animation name and source.
 */
using UnityEngine;

[System.Serializable]
public class Curse
{
    // Curse data
    public CurseType curseType;
    public float duration;
    public string curseAnimName;

    [HideInInspector]
    public Entity source;
}
