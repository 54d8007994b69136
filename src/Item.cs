using UnityEngine;

/// <summary>
/// A shop item as the master server sends it.
/// </summary>
public class Item
{
    public string id;
    public int price;
    public string category;
    public string type;
}
