/*
 * Each frame, moves every active, existing dot below the pool's size toward its LocalPos with
 * SmoothDamp. It spins the ball while the ball moves. When a non-ball dot comes within touching
 * distance of the ball, it plays a pitched explosion sound, at most once per second.
 * UpdatePositionFromPackage snaps a dot that is 10 or more units away from its target and smooths
 * it otherwise, then records the ball's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicsManager : MonoBehaviour {

	List<ObjectDot> dotPool;

	float ballRadius;

	Vector3 lastSoccerBallPos = Vector3.zero;

	bool ballMoveSoundCanBePlayed = true;

	void Awake() {
        // Keeps the pool's own list, so dots added later when the pool grows show up here;
        // GameManager.GM.dots must exist before this Awake runs.
        dotPool = GameManager.GM.dots.DotsPool;
	}
	
	// Update is called once per frame
	void Update () { 
		SimulateMovement();
	}

	public void UpdatePositionFromPackage( ObjectDot dot ) {

        if(CheckDot(dot)) {
		    dot.gameObject.transform.position = dot.LocalPos;
        } else {
            SmoothDampDotPos(dot);
        }

	    if(dot.Type == NewDotData.DotType.BALL) {
	        lastSoccerBallPos = dot.gameObject.transform.position;
	    }
	}
	
    private void SimulateMovement()
    {
		// Gather List size
		int size = GameManager.GM.dots.size;
		// Simulate!


		for( int i = 0; i < size; i++) {
			var dot = dotPool[i];
			if( !dot.gameObject.activeInHierarchy || !dot.Exists ) {
				continue;
			}
			
			UpdatePosition( dot );			

			if(dot.Type == NewDotData.DotType.BALL) {
			    // ballRadius is only refreshed while the ball is away from the last recorded ball
			    // position.
			    if (dot.transform.position != lastSoccerBallPos) {

			        ballRadius = dot.Radius;
					dot.transform.Rotate(Vector3.forward * 180 * Time.deltaTime, Space.World);
			    }

			}
			
			// Touch test: a distance up to ball radius plus dot radius, e.g. radii 1 and 0.5
			// trigger at 1.5 units.
			if(Vector3.Distance(dot.transform.position, lastSoccerBallPos) <= (ballRadius + dot.Radius) && dot.Type != NewDotData.DotType.BALL) {
				if(ballMoveSoundCanBePlayed && !GameManager.GM.playerSettings.muteSounds) {
					SoundManager.SM.PlaySoundSetPitch(SoundManager.Sound.EXPLOSION, Random.Range(2f, 3f));
					ballMoveSoundCanBePlayed = false;
					// BallCanBeMovedNow turns the sound back on one second later.
					Invoke("BallCanBeMovedNow", 1);
				}
			}
			
		}
    }

	void BallCanBeMovedNow() {
		ballMoveSoundCanBePlayed = true;
	}

	void UpdatePosition( ObjectDot dot ) {
        SmoothDampDotPos(dot);
	}

    void SmoothDampDotPos(ObjectDot dot) {
        if (!float.IsNaN(dot.LocalPos.x) && !float.IsNaN(dot.LocalPos.y)) {
            // The speed never drops below the speed for the minimum mass, so slow dots still reach
            // their target; the smooth time is 0.1 s.
            var speed = Mathf.Max(ObjectDotUtils.GetSpeedForMass(Config.dotMinMass),dot.LocalDir.magnitude);
            dot.transform.position = Vector2.SmoothDamp(dot.transform.position, dot.LocalPos, ref dot.refDir, 0.1f, speed);
        }
		Vector3 position = dot.transform.position;
		// Heavier dots get a more negative z, e.g. half the maximum mass gives -0.5.
		position.z = -(dot.Mass / Config.dotMaxMass);

		dot.transform.position = position;
    }

    public bool CheckDot(ObjectDot dot) {
		Vector2 localPos = dot.LocalPos;
		Vector2 myPos = dot.gameObject.transform.position;
		float magnitude = (localPos - myPos).magnitude;
        // A gap of 10 units or more counts as too far to smooth, so UpdatePositionFromPackage
        // snaps the dot.
        return magnitude >= 10;
    }
}
