/*
 * A track segment that deactivates once its end is behind the camera. As the camera nears its
 * start, it raises the detail holder from below along a curve, then marks the segment's meshes
 * static and stops adjusting.
 */
using UnityEngine;

public class TrackSegment : MonoBehaviour
{
	public float detailMinHeight = -7.0f;
	public float farDistance = 180f;
	public float nearDistance = 110f;

	public Transform startPoint;
	public Transform endPoint;
	public Transform detailHolder;
	private bool detailsRisen = false;

	void LateUpdate()
	{
		//destroy
		if(endPoint && endPoint.position.z < The.gameCamera.transform.position.z) {
			gameObject.SetActive(false);
		}

		//detail raising
		if(startPoint && detailHolder && !detailsRisen) {
			float fromDist = startPoint.position.z - farDistance;
			float toDist = startPoint.position.z - nearDistance;

			float playerPos = The.gameCamera.transform.position.z;

			if(fromDist < playerPos) {
				// The amount is 1 when the camera is farDistance before the start and 0 at
				// nearDistance. With start z 300 the range runs from 120 to 190, so camera z 155
				// gives 0.5 and a height of curve(0.5) times detailMinHeight.
				float amount = Mathf.InverseLerp(toDist, fromDist, playerPos);
				float desHeight = The.world.objectAppearCurve.Evaluate(amount) * detailMinHeight;
				detailHolder.localPosition = new Vector3(0f,0f, desHeight);
				detailHolder.gameObject.SetActive(true);

				if(amount <= 0) {
					detailsRisen = true;

					foreach(MeshRenderer rend in transform.GetComponentsInChildren<MeshRenderer>()) {
						rend.gameObject.isStatic = true;
					}
				}
			} else {
				detailHolder.gameObject.SetActive(false);
			}
		}
	}
}
