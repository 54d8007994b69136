using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label and the lockit id whose text it shows.
/// </summary>
[System.Serializable]
public class LabelInfo
{
    public string name;
    public Text text;
}
