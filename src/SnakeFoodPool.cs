using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of snake food pieces, as ColorQuadPool pools tiles: index = sceneArea + cell, layer 1 of
/// the slither food message.
/// </summary>
public class SnakeFoodPool : MonoBehaviour
{
    [SerializeField]
    private GameObject snakeFoodPrefab;

    private int sceneArea;
    private Vector3 offset = new Vector3(0.5f, 0.5f, 1f);
    private List<SnakeFood> foodPool = new List<SnakeFood>();
    private Dictionary<int, SnakeFood> activeFoods = new Dictionary<int, SnakeFood>();

    /// <summary>
    /// foods holds two blocks of size bytes; block 1 is the snake food, 8 cells a byte, most
    /// significant bit first. The whole state is rebuilt.
    /// </summary>
    public void UpdateSnakeFoods(byte[] foods, int size)
    {
        Clear();
        sceneArea = (int)Config.sceneSizeX * (int)Config.sceneSizeY;

        List<int> indexes = new List<int>();
        for (int i = size; i < 2 * size && i < foods.Length; i++)
        {
            for (int bit = 0; bit < 8; bit++)
            {
                if ((foods[i] & (0x80 >> bit)) != 0)
                {
                    indexes.Add(sceneArea + (i - size) * 8 + bit);
                }
            }
        }
        SetSnakeFoods(indexes.ToArray());
    }

    /// <summary>
    /// Indexes below sceneArea are grid food and are skipped.
    /// </summary>
    public void SetSnakeFoods(int[] foodIndexes)
    {
        foreach (int index in foodIndexes)
        {
            if (index < sceneArea || index >= 2 * sceneArea || activeFoods.ContainsKey(index))
            {
                continue;
            }

            SnakeFood food = GetInactiveSnakeFood();
            int cell = index - sceneArea;
            food.SetLocalPosition(new Vector3(cell % Config.sceneSizeX, Mathf.Floor(cell / Config.sceneSizeX), 0f) + offset);
            food.gameObject.SetActive(true);
            activeFoods[index] = food;
        }
    }

    public void RemoveSnakeFoods(int[] foodIndexes)
    {
        foreach (int index in foodIndexes)
        {
            SnakeFood food;
            if (activeFoods.TryGetValue(index, out food))
            {
                food.gameObject.SetActive(false);
                activeFoods.Remove(index);
            }
        }
    }

    public void Clear()
    {
        foreach (SnakeFood food in foodPool)
        {
            food.gameObject.SetActive(false);
        }
        activeFoods.Clear();
    }

    private SnakeFood GetInactiveSnakeFood()
    {
        foreach (SnakeFood food in foodPool)
        {
            if (!food.gameObject.activeSelf)
            {
                return food;
            }
        }

        GameObject go = Instantiate(snakeFoodPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        SnakeFood snakeFood = go.GetComponent<SnakeFood>();
        snakeFood.SetParent(transform);
        go.SetActive(false);
        foodPool.Add(snakeFood);
        return snakeFood;
    }
}
