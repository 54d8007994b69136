/*
 * Plain data holder pairing an item id and category with timeToEnd.
 */
using UnityEngine;

public class StashItem
{
    public string id;
    public float timeToEnd;
    public string category;
}
