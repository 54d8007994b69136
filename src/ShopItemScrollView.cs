/*
 * Keeps shop slots under one content object: AddItem reparents a slot, resets its scale to one and
 * records it, while RemoveAll only empties that record.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemScrollView : MonoBehaviour
{
    public GameObject content;

    [HideInInspector]
    public List<GameObject> slotList;

    void Awake()
    {
        slotList = new List<GameObject>();
    }

    public void AddItem(GameObject itemSlot)
    {
        itemSlot.transform.SetParent(content.transform);
        itemSlot.transform.localScale = Vector3.one;
        slotList.Add(itemSlot);
    }

    public void RemoveAll()
    {
        slotList.Clear();
    }
}
