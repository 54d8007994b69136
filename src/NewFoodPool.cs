/*
 * Shows food on a grid of cells as pooled GameObjects, driven by a server bitmap. UpdateFoods
 * turns the bitmap into cell ids, hides all food and places one object per set bit. SetNewFoods
 * adds single cells, and MoveFoodToPosition lets eaten food fly to a dot before it hides.
 * activeFoods maps each cell id to its shown object; the pool starts at 128 objects and only
 * grows, by powers of two. Cell ids become positions through Config.sceneSizeX and sceneSizeY.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewFoodPool : MonoBehaviour {

	[SerializeField]
	private GameObject foodPrefab;

	[SerializeField]
	private GameObject appearProjectile;

	[SerializeField]
	private GameObject disappearProjectile;

	/// <summary>
	/// Current pool size; stays a power of two because EnlargePool only ever assigns powers of two.
	/// </summary>
	private int foodAmount = 128;
	/// <summary>
	/// Cell count of the scene, set by UpdateFoods; until then it is 0 and SetNewFoods skips every
	/// id.
	/// </summary>
	private int sceneArea;
	
	private Vector3 offset = new Vector3(0.5f, 0.5f, 1);	
	private Vector3 tempPos = Vector3.zero;

	private List<ObjectFood> foodPool = new List<ObjectFood>();
	private Dictionary<int, ObjectFood> activeFoods = new Dictionary<int, ObjectFood>();

	private void Awake() {
		for (int i = 0; i < foodAmount; i++) {
			foodPool.Add(CreateFoodObject());
		}
	}

	private ObjectFood CreateFoodObject() {		
		GameObject food = Instantiate(foodPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		food.transform.SetParent(gameObject.transform);
		food.SetActive(false);
		// Each pooled object gets a random colour once and keeps it across reuse.
		food.GetComponent<Renderer>().material.color = new Color(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f));
		return food.GetComponent<ObjectFood>();
	}

	public void UpdateFoods(byte[] foodsPos, int size) {
		
		sceneArea = (int) Config.sceneSizeX * (int) Config.sceneSizeY;

		int bitsInByte = 8;
		int[] bits = new int[bitsInByte];
		List<int> decodedFood = new List<int>();
		for (int i = 0; i < size; i++) {
			for (int j = 0; j < bitsInByte; j++) {
				// Bits are read most significant first: byte 0x81 at index 0 yields cells 0 and 7,
				// and 0x40 at index 1 yields cell 9.
				bits[bitsInByte - 1 - j] = (foodsPos[i] & 1 << j) != 0 ? 1 : 0;
			}

			for (int j = 0; j < bitsInByte; j++) {
				decodedFood.Add(bits[j]);
			}
		}

		int foodId = 0;
		List<int> foodIds = new List<int>();
		// The cell id is the bit's position in the decoded stream, that is byte index times 8 plus
		// bit offset.
		for (int i = 0; i < decodedFood.Count; i++) {
			if (decodedFood[i] == 1) {
				foodIds.Add(foodId);
			}
			foodId++;
		}

		// Grows the pool before placing, so GetInactiveFoodObject rarely has to grow inside the
		// loop.
		EnlargePool(foodIds.Count);

		// All food is hidden first, as the bitmap is a full snapshot, not a change list; food still
		// flying to a cell ends its flight here, so its object can be reused.
		StopAllCoroutines();
		for (int i = 0; i < foodPool.Count; i++) {
			foodPool[i].gameObject.SetActive(false);
		}

		activeFoods.Clear();
		for (int i = 0; i < foodIds.Count; i++) { 
			foodId = foodIds[i];
			ObjectFood food = GetInactiveFoodObject();
			if (food != null) {
				food.transform.localPosition = ConvertIndexToPosition(foodId);
				food.gameObject.SetActive(true);
				activeFoods[foodId] = food;
			}
		}
	}

	private void EnlargePool(int count) {
		// Rounds up to a power of two: 200 gives log2 of 7.64, ceiling 8, so 256 objects; 100
		// gives 128, so nothing changes; 0 gives 0.
		int newSize = (int) Mathf.Pow(2.0f, Mathf.Ceil(Mathf.Log(count, 2.0f)));
		if (newSize > foodAmount) {
			for (int i = foodAmount; i < newSize; i++) {
				foodPool.Add(CreateFoodObject());
			}
			foodAmount = newSize;
		}
	}

	private ObjectFood GetInactiveFoodObject() {
		int oldAmount = foodAmount;
		for (int i = 0; i < foodAmount; i++) {
			if (!foodPool[i].gameObject.activeSelf) {
				return foodPool[i];
			}
		}
		// With every object active the pool doubles, e.g. from 128 to 256, and the first new
		// object, at the old size, is returned.
		EnlargePool(foodAmount * 2);
		return oldAmount < foodAmount ? foodPool[oldAmount] : null;
	}
	
	private Vector3 ConvertIndexToPosition(int index) {
		// Row-major: with sceneSizeX 100, id 250 is column 50, row 2; offset then moves it to the
		// cell centre (50.5, 2.5) at z 1, and x and y are jittered by up to 0.125.
		tempPos.x = index % Config.sceneSizeX;		
		tempPos.y = Mathf.Floor(index / Config.sceneSizeX);		
		tempPos.z = 0;
        Vector3 randomOffset = Vector3.zero;
        randomOffset.x = UnityEngine.Random.Range(-offset.x * 0.25f, offset.x * 0.25f);
        randomOffset.y = UnityEngine.Random.Range(-offset.y * 0.25f, offset.y * 0.25f);
        return tempPos + offset - randomOffset;
	}	

	public void MoveFoodToPosition(int dotID, int foodID) {
		ObjectDot player = GameManager.GM.dots.GetDot(dotID);

		ObjectFood food;
		if (activeFoods.TryGetValue(foodID, out food)) {
			var foodObj = food.gameObject;
			var dot = player.gameObject;
			dot.SetActive(true);
			StartCoroutine(FlyTheFood(dot, foodObj, foodID));
			// Eaten food leaves the map at once, so new food given the same index keeps its entry.
			activeFoods.Remove(foodID);
		}
	}
	
	private IEnumerator FlyTheFood(GameObject target, GameObject food, int foodID) {
		float startTime = Time.time;
		float journeyLength = Vector3.Distance(food.transform.position, target.transform.position);

		// Stops within 0.7 units of the dot or after 3 seconds. Each step lerps from the current
		// position by a fraction that grows by 0.3 per second divided by the starting distance, so
		// the food speeds up as it closes in.
		while (Vector3.Distance(target.transform.position, food.transform.position) > 0.7f && Time.time - startTime < 3) {
			yield return new WaitForSeconds(0.01f);
			float distCovered = (Time.time - startTime) * 0.3f;
			float fracJourney = distCovered / journeyLength;
			food.transform.position = Vector3.Lerp(food.transform.position, target.transform.position, fracJourney);
		}

		food.SetActive(false);
	}

	public void SetNewFoods(int[] newFoods) {
		int foodId;
		for (int i = 0; i < newFoods.Length; i++) {
			foodId = newFoods[i];
			// Ids outside the scene area recorded by the last UpdateFoods are ignored.
			if (foodId >= sceneArea) continue;
			ObjectFood food = GetInactiveFoodObject();
			if (food != null) {
				food.transform.localPosition = ConvertIndexToPosition(foodId);
				food.gameObject.SetActive(true);
				activeFoods[foodId] = food;
			}
		}
	}

	public void Clear() {
		// Hides every pooled object and forgets all cell mappings, leaving the pool size as it is.
		if (foodPool != null) {
			foreach (var food in foodPool) {
				if (food != null && food.gameObject != null) {
					food.gameObject.SetActive(false);
				}
			}
			
			if (activeFoods != null) {
				activeFoods.Clear();
			}
		}
	}

}
