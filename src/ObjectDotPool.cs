/*
 * Creates dotAmount inactive dot objects under this GameObject and hands them out in two ways.
 * GetDot(id) returns a dot by index and adds another dotAmount dots when the index is past the
 * end. GetDot(type, id) returns the first inactive dot and adds one more when willGrow is set.
 * size is kept one past the highest index known to be in use, so loops can stop there. ReturnDot
 * strips effect children, deactivates the dot, parks it at (-10,-10,0) and recomputes size.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectDotPool : MonoBehaviour {

	public List<ObjectDot> DotsPool { get { return dotsPool; } }

	public GameObject dotPrefab;
	public int dotAmount = 128;
	public int size;

	public bool willGrow = true;

	List<ObjectDot> dotsPool;
	Vector3 whereDotIsWhenNotActive = new Vector3( -10, -10, 0 );

	// Use this for initialization
	void Awake() {
		dotsPool = new List<ObjectDot>();

		for( int i = 0; i < dotAmount; i++ ) {
			CreateDot();
		}

		// size starts at 0 because no dot is in use yet, even though dotAmount dots exist.
		size = 0;
	}

    public ObjectDot GetDot(int id)
    {
        // For example, id 5 with size 3 raises size to 6.
        if (id > size - 1) {
            size = id + 1;
        }

        if(id < dotsPool.Count) {
            return dotsPool[id];
        }

		// Adds one batch of dotAmount dots, e.g. growing the list from 128 to 256, before
		// indexing.
		for( int i = 0; i < dotAmount; i++) {
			CreateDot();
		}

		return dotsPool[id];
    }

	/// <summary>
	/// The dot it returns is still inactive and parked off-screen; the caller activates it. size is
	/// not changed here.
	/// </summary>
	public ObjectDot GetDot( NewDotData.DotType type, int id ) {
		foreach( var dot in dotsPool ) {
			if( !dot.gameObject.activeInHierarchy ) {
				dot.gameObject.transform.position = whereDotIsWhenNotActive;
                dot.Type = type;
				return dot;
			}
		}

		if( willGrow ) {
			CreateDot();
			ObjectDot newDot = dotsPool[ dotsPool.Count - 1 ];
			newDot.gameObject.transform.position = whereDotIsWhenNotActive;
			newDot.Type = type;
			return newDot;
		}

		return null;
	}

	public void ReturnDot( ObjectDot dot ) {
		int index = dotsPool.IndexOf( dot );

		if( index != -1 ) {
			DeleteAllEffects(dot);
			dotsPool[index].gameObject.SetActive( false );
			dotsPool[index].gameObject.transform.position = whereDotIsWhenNotActive;
			dotsPool[index].gameObject.transform.rotation = Quaternion.identity;

			// Scans from the end for the last active dot, so size shrinks to just past it; with no
			// active dot left, size becomes 0.
			for( int j = dotsPool.Count - 1; j >= 0; j-- ) {
				if( dotsPool[ j ].gameObject.activeInHierarchy ) {
					size = j + 1;
					return;
				}
			}

			size = 0;

		}
	}

	void DeleteAllEffects(ObjectDot dot){


	    Transform[] children = dot.gameObject.GetComponentsInChildren<Transform>();
	
	    if (children == null || children.Length == 0)
	        return;

	    foreach (Transform child in children) {
	        // Objects named "Shape" or "ShapeObjectWithoutControllsIntegrated(Clone)" are kept;
	        // every other transform returned is destroyed, which removes attached particle
	        // effects.
	        if (child != null && child.gameObject != null && child.gameObject.name != "Shape" && ! child.gameObject.name.Equals("ShapeObjectWithoutControllsIntegrated(Clone)")) {
	            Destroy(child.gameObject);
	        }

	    }
	}

    /// <summary>
    /// Returns the Parent of the first dot whose Id matches, or null when no dot matches.
    /// </summary>
    public PlayerDot GetPlayerDot(int dotID) {
        foreach(var objectDot in dotsPool ) {
            if(objectDot.Id == dotID) {
                return objectDot.Parent;
            }
        }

        return null;
    }

	/// <summary>
	/// Only deactivates dots; their positions and types are left as they are.
	/// </summary>
	public void Clear() {
		if( dotsPool != null ) {
			foreach( var dot in dotsPool ) {
				if( dot != null && dot.gameObject != null ) {
					dot.gameObject.SetActive( false );
				}
			}
		}

		size = 0;
	}
	
	void CreateDot() {
		GameObject dotObject = Instantiate( dotPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
		dotObject.transform.parent = gameObject.transform;
		var poolDot = dotObject.GetComponent<ObjectDot>();
		dotsPool.Add( poolDot );
		dotObject.SetActive( false );
	}
}
