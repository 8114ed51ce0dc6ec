/*
 * Lets a UI element be dragged by the pointer and dropped onto objects implementing IDragReceiver.
 * Starting a drag records the element's position and pointer offset and turns off raycasting on
 * its graphics so hovered objects underneath are seen. Ending a drag offers the object to hovered
 * receivers in order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;


[DisallowMultipleComponent]
public class UIItemDragger : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

	[SerializeField]
	bool restorePositionOnSuccess = true;

	RectTransform tr;
	Graphic[] graphics;
	Vector3 originalPosition;
	Vector2 dragOffset;
	float originalZValue;

	public event Action<UIItemDragger> OnDragStarted;



	void Awake() {
		tr = (RectTransform)transform;
		// Inactive children are included so their raycasting is switched too.
		graphics = GetComponentsInChildren<Graphic>(true);
	}

	void OnDestroy() {
		OnDragStarted = null;
	}

	void SetGraphicsRaycasting(bool on) {
		for (int i = 0; i < graphics.Length; i++) {
			graphics[i].raycastTarget = on;
		}
	}



	// ================================================================================== //

	public void OnBeginDrag(PointerEventData ped) {
		originalPosition = tr.localPosition;
		originalZValue = tr.position.z;
		// Keeping this offset stops the element from jumping so its pivot sits under the pointer.
		dragOffset = ped.position - (Vector2)tr.position;

		SetGraphicsRaycasting(false);
		
		if (OnDragStarted != null) {
			OnDragStarted(this);
		}
	}

	public void OnDrag(PointerEventData ped) {
		Vector3 pos = ped.position - dragOffset;
		// Only x and y follow the pointer; z keeps its value from the drag start.
		pos.z = originalZValue;
		tr.position = pos;
	}

	public void OnEndDrag(PointerEventData ped) {
		SetGraphicsRaycasting(true);

		int length = ped.hovered.Count;
		IDragReceiver receiver = null;
		for (int i = 0; i < length; i++) {
			receiver = ped.hovered[i].GetComponent<IDragReceiver>();
			if (receiver != null) {
				// The first receiver that accepts ends the search; the position is restored only
				// if restorePositionOnSuccess is set.
				if (receiver.Push(gameObject)) {
					if (restorePositionOnSuccess) {
						tr.localPosition = originalPosition;
					}
					return;
				}
			}
		}

		//restore position
		tr.localPosition = originalPosition;
	}

	void OnEnable() {
		SetGraphicsRaycasting(true);
	}
	
}
