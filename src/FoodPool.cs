/*
 * Keeps a pool of food pieces parented under this object and lays them out on a grid from a
 * bitmask that arrives as bytes, one bit per cell. OnUpdateFoods decodes the mask, hides every
 * piece, grows the pool if needed, then places one piece per set bit. indexFoodDataArray maps each
 * occupied cell index to its piece, and OnFoodEaten and LocalFoodCollision both work through it.
 * Clear hides the pieces and empties that map.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FoodPool : MonoBehaviour {
	public GameObject foodPrefab;
	private List<ObjectFood> foodPoolAll = new List<ObjectFood>();
	/// <summary>
	/// Cell index to the piece shown there. OnUpdateFoods rebuilds it and OnFoodEaten moves entries
	/// to new keys.
	/// </summary>
	private Dictionary<int, ObjectFood> indexFoodDataArray = new Dictionary<int, ObjectFood> ();
	private List<int> indexFoodList;
	private Vector3 offsetPosition;
	/// <summary>
	/// Current pool size. Awake creates this many pieces, and EnlargeFoodPool only ever raises it.
	/// </summary>
	private int foodAmount = 128;
	private Vector3 cellPosition = Vector3.zero;


	private void Awake() {
		indexFoodList = new List<int>();
		offsetPosition = new Vector3(0.5f,0.5f,1);
		for (var i = 0; i < foodAmount; i++) {
			GameObject foodObject = Instantiate(foodPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			foodObject.transform.parent = gameObject.transform;
			foodObject.SetActive(false);
			Material mat = foodObject.GetComponent<Renderer>().material;
			// Each piece gets its own random colour on its own material.
			mat.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			ObjectFood food = foodObject.GetComponent<ObjectFood>();
			foodPoolAll.Add (food);
		}
	}

	private void EnlargeFoodPool(int count) {
		// Rounds count up to a power of two. For example, 200 gives log2 of about 7.64, which
		// rounds up to 8, so 256. A count of 100 gives 128, which is not above the default, so
		// nothing is added.
		int newFoodAmount = (int)Mathf.Pow(2, Mathf.Ceil(Mathf.Log(count, 2.0f)));
		if (newFoodAmount > foodAmount)
		{
			for (var i = foodAmount; i < newFoodAmount; i++) {
				GameObject foodObject = Instantiate(foodPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				foodObject.transform.parent = gameObject.transform;
				foodObject.SetActive(false);
				Material mat = foodObject.GetComponent<Renderer>().material;
				mat.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
				ObjectFood food = foodObject.GetComponent<ObjectFood>();
				foodPoolAll.Add (food);
			}
			foodAmount = newFoodAmount;
		}

	}

	private ObjectFood SetActiveObjectFood(Vector3 position) {
		// Returns the first inactive piece in pool order, or null when every piece is active.
		foreach (var objectFood in foodPoolAll) {
			if (!objectFood.gameObject.activeSelf)
			{
				objectFood.gameObject.SetActive(true);
				objectFood.transform.localPosition = position;
				return objectFood;
			}
		}
		return null;
	}

	public void LocalFoodCollision(ObjectDot objectDot) {
		foreach (KeyValuePair<int, ObjectFood> entry in indexFoodDataArray)
		{
			if (ObjectDotUtils.FoodCollision(objectDot, entry.Value))
			{
				// The piece is moved far off to the left, not deactivated, so it stays active and
				// keeps its entry in the map.
				entry.Value.transform.localPosition += Vector3.left * 10000f;
			}
		}
	}

	public void OnFoodEaten(int indexOldFoodPos, int indexNewFoodPos) {
		// If the old cell holds no piece, only a warning is logged and the map is left unchanged.
		if (indexFoodDataArray.ContainsKey(indexOldFoodPos))
		{
			ObjectFood objectFood = indexFoodDataArray[indexOldFoodPos];
			objectFood.transform.localPosition = PosToVector3(IndexToPos(indexNewFoodPos));
			indexFoodDataArray.Remove(indexOldFoodPos);
			indexFoodDataArray[indexNewFoodPos] = objectFood;
		}
		else
		{
			Logger.LogWarning("No food Pos: " + indexOldFoodPos);
		}
	}

	public void OnUpdateFoods(byte[] base64) {
		List<int> foodPositions = ConvertBase64ToList (base64);
		// Every piece is hidden first so SetActiveObjectFood can hand them out again from the
		// start of the pool.
		foreach (var objectFood in foodPoolAll) {
			objectFood.gameObject.SetActive(false);
		}
		indexFoodDataArray.Clear ();
		indexFoodList.Clear ();
		int i = 0;
		foreach (int bit in foodPositions)
		{
			// A bit's position in the decoded list is its cell index.
			if (bit == 1)
			{
				indexFoodList.Add(i);
			}
			i += 1;
		}

		// Must run before pieces are placed, or SetActiveObjectFood would run out of inactive
		// pieces and return null.
		EnlargeFoodPool (indexFoodList.Count);


		foreach (int position in indexFoodList)
		{
			indexFoodDataArray.Add(position, SetActiveObjectFood(PosToVector3(IndexToPos(position))));
		}
	}

	private int[] IndexToPos(int index) {
		// Cell index runs row by row: with sceneSizeX 100, index 250 is x 50, y 2.
		return new int[2]{ index % (int)Config.sceneSizeX, (int)Mathf.Floor(index / Config.sceneSizeX) };
	}

	/// <summary>
	/// Reuses the shared field cellPosition, so the result is only valid until the next call.
	/// </summary>
	private Vector3 PosToVector3(int[] pos) {
		cellPosition.x = pos [0];
		cellPosition.y = pos [1];
		cellPosition.z = 0;
		// The offset puts the piece in the middle of its cell and sets z to 1. For example, cell
		// (50, 2) becomes (50.5, 2.5, 1).
		return cellPosition + offsetPosition;
	}

	public static List<int> ConvertBase64ToList(byte[] base64)
    {
        List<int> list = new List<int>();

        foreach (byte b in base64)
        {
            int[] bitArray = new int[8];

            for (int bitIndex = 0; bitIndex < 8; bitIndex++)
            {
                // Bits are stored most significant first, so a byte of 1 gives seven zeros and
                // then a one.
                bitArray[bitArray.Length - 1 - bitIndex] = (b & (1 << bitIndex)) != 0 ? 1 : 0;
            }
            foreach (int bit in bitArray)
            {
                list.Add(bit);
            }
        }
        return list;
    }

    /// <summary>
    /// Hides the pieces and empties the map but leaves indexFoodList as it is.
    /// </summary>
    public void Clear()
    {
				if (foodPoolAll != null) {
			foreach (var objectFood in foodPoolAll) {
				if (objectFood != null && objectFood.gameObject != null) {
					objectFood.gameObject.SetActive (false);
				}
			}
			if (indexFoodDataArray != null) {
				indexFoodDataArray.Clear ();
			}
		}
    }

}
