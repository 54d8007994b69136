/*
 * Maps head dot ids to Snake components, reusing pooled snakes before instantiating snakePrefab
 * under this object. UpdateSnake gets or creates the snake for a message and applies it.
 * ReturnSnake clears the snake, deactivates it and puts it back in the pool.
 * GetActiveSnakesSortByMass lists the live snakes, heaviest first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps one Snake per head dot, made from snakePrefab and returned to a pool when the snake dies.
/// </summary>
public class SnakesManager : MonoBehaviour
{
    [SerializeField] private GameObject snakePrefab;

    private Dictionary<int, Snake> activeSnakes = new Dictionary<int, Snake>();
    private List<Snake> snakePool = new List<Snake>();

    /// <summary>
    /// A refresh builds the whole tail; the other commands move an existing snake by one node.
    /// </summary>
    public void UpdateSnake(SnakeData data)
    {
        // GetSnake never returns null, so a move command for an unknown head still takes a fresh
        // or pooled snake and then edits its tail.
        Snake snake = GetSnake(data.headDotId);

        switch (data.type)
        {
            case SnakeData.SnakeCommandType.REFRESH:
                snake.Create(data.headDotId, data.nodes);
                break;
            case SnakeData.SnakeCommandType.REMOVE_LAST_NODE:
                snake.RemoveLastNodeFromTail(data.headDotId);
                break;
            case SnakeData.SnakeCommandType.INSERT_FIRST_NODE:
                snake.InsertFirstNodeToTail(data.headDotId, data.firstNode);
                break;
        }
        // After Create, whose Clear zeroes them.
        snake.Mass = data.mass;
        snake.Velocity = data.velocity;
    }

    public void UpdateLocalSnake(int headDotId)
    {
        Snake snake;
        // The HeadId check runs the local update only while the snake still belongs to this head.
        if (activeSnakes.TryGetValue(headDotId, out snake) && snake.HeadId == headDotId)
        {
            snake.UpdateLocalSnake();
        }
    }

    public void ReturnSnake(int headDotId)
    {
        Snake snake;
        if (activeSnakes.TryGetValue(headDotId, out snake))
        {
            activeSnakes.Remove(headDotId);
            snake.Clear();
            snake.gameObject.SetActive(false);
            snakePool.Add(snake);
        }
        // The id is removed from the dead list even when no active snake was found.
        Snake.deadSnakes.Remove(headDotId);
    }

    public List<Snake> GetActiveSnakesSortByMass()
    {
        // Snakes with no head, or whose head has no parent, are left out of the list.
        return activeSnakes.Values.Where(s => s.Head != null && s.Head.Parent != null).OrderByDescending(s => s.Mass).ToList();
    }

    private Snake GetSnake(int headDotId)
    {
        Snake snake;
        if (activeSnakes.TryGetValue(headDotId, out snake))
        {
            return snake;
        }

        if (snakePool.Count > 0)
        {
            // Taking from the end means RemoveAt shifts no elements.
            snake = snakePool[snakePool.Count - 1];
            snakePool.RemoveAt(snakePool.Count - 1);
        }
        else
        {
            GameObject go = Instantiate(snakePrefab);
            go.transform.SetParent(transform);
            snake = go.GetComponent<Snake>();
        }
        snake.gameObject.SetActive(true);
        // Add cannot hit a duplicate key, because the lookup above returned early for an id
        // already present.
        activeSnakes.Add(headDotId, snake);
        return snake;
    }
}
