using UnityEngine;

/// <summary>
/// A path node with its left and right offset points, all starting at zero.
/// </summary>
public class SnakePoint
{
    //Позиция
    public Vector3 node;

    //Левая точка смещения
    public Vector3 leftPoint;

    //правая точка смещения
    public Vector3 rightPoint;

    public SnakePoint()
    {
        node = Vector3.zero;
        leftPoint = Vector3.zero;
        rightPoint = Vector3.zero;
    }
}
