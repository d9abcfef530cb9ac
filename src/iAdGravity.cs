using UnityEngine;

/// <summary>
/// Two placement values: TOP is 0 and BOTTOM is 1.
/// </summary>
public enum iAdGravity { TOP = 0, BOTTOM = 1 }
