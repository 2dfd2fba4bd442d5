/*
 * Tilts a card by drag deltas and eases it back toward the local rotation recorded in Start every
 * frame, unless the card belongs to the rival.
 */
using UnityEngine;

public class CardDragController : MonoBehaviour 
{
	public float dragRotationSpeed = 25f;
	private Vector3 initRotation;
	bool isRival = false;

	public void SetRotationMomentum(Vector2 delta)
	{
		// Vertical drag tilts about X (negated) and horizontal about Z; a delta of (0.1, 0) at
		// speed 25 rotates 2.5 degrees about Z.
		Vector3 rot = new Vector3( delta.y * -dragRotationSpeed, 0, delta.x * dragRotationSpeed);
		transform.Rotate(rot,Space.Self);
	}

	void Start() {
		initRotation = transform.localRotation.eulerAngles;

		if(GetComponentInParent<CardController>().who == E_CardWho.RIVAL) { isRival = true; }
		else if(GetComponentInParent<CardController>().GetRow() == E_Row.RIVAL_HAND) { isRival = true; }
	}

	void Update()
	{
		if(!isRival) {
			// A factor of deltaTime*10 closes about a sixth of the gap per frame at 60 fps.
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(initRotation), Time.deltaTime*10f);
		}
	}
}
