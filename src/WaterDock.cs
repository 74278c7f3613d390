/*
 * Destroys the dock once it is more than 5 units behind the camera along z.
 */
using UnityEngine;

public class WaterDock : MonoBehaviour {
	void LateUpdate () {
		if(transform.position.z + 5f < The.gameCamera.transform.position.z) {
			Destroy(gameObject);
		}
	}
}
