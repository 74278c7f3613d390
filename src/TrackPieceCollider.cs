/*
 * Lets a collider object point back at its TrackPiece; the editor's Reset fills in the link.
 */
using UnityEngine;

public class TrackPieceCollider : MonoBehaviour {
	public TrackPiece owner;

	void Reset () {
		owner = GetComponentInParent<TrackPiece>();
	}
}
