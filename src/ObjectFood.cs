/*
 * Unity component that only holds a public integer index named poolIndex.
 */
using UnityEngine;

public class ObjectFood : MonoBehaviour
{
    public int poolIndex;
}
