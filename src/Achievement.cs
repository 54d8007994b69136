using UnityEngine;

/// <summary>
/// An achievement by its server name; time is the unlock time in Unix milliseconds, 0 while locked.
/// </summary>
public class Achievement
{
    public string name;
    public float time;
}
