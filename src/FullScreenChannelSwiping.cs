using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent (typeof (ChannelSwiping))]
public class FullScreenChannelSwiping : MonoBehaviour {
	enum DragDirection {
		NoDirection,
		Vertical,
		Horizontal
	};
	[SerializeField]
	private GameObject mainGroup;
	[SerializeField]
	private GameObject militaryGroup;

	private ChannelSwiping swiping;

	private Vector2 touchStart; // The position of the finger when it first contacted the surface.

	private DragDirection dragDirection;
	private float sin45;

	private bool swipingEnabled;

	private void Start () {
		// About 0.707. This is the dot-product bound for a 45° split between vertical and
		// horizontal.
		sin45 = Ralrenix.CircleCalculation.SinForDegree(45);

	swiping = GetComponent<ChannelSwiping>();

		// Swiping is ignored until loading has finished.
		Game_Manager.I.LoadingFinished += AddCanvasGroups;
		Game_Manager.I.LoadingFinished += EnableSwiping;
	}

	private void OnDestroy () {
		// Game_Manager may already be gone during teardown.
		if (Game_Manager.I == null)
			return;
		Game_Manager.I.LoadingFinished -= AddCanvasGroups;
		Game_Manager.I.LoadingFinished -= EnableSwiping;
	}

	private void EnableSwiping () {
		swipingEnabled = true;
	}

	private void AddCanvasGroups () {
		CanvasGroup group = mainGroup.GetComponent<CanvasGroup> ();
		if (group == null) {
			group = mainGroup.AddComponent<CanvasGroup> ();

		}
		// interactable false keeps Unity UI from clicking directly. blocksRaycasts true keeps the
		// buttons hit by RaycastAll, so HandleUp decides the click.
		group.interactable = false;
		group.blocksRaycasts = true;
		group.ignoreParentGroups = false;

		group = militaryGroup.GetComponent<CanvasGroup> ();
		if (group == null) {
			group = militaryGroup.AddComponent<CanvasGroup> ();

		}
		group.interactable = false;
		group.blocksRaycasts = true;
		group.ignoreParentGroups = false;
	}

	void Update () {
		if (!swipingEnabled)
			return;
		// if there are options being shown: not able to swipe
		if (Data_Options.I != null && Data_Options.I.IsActive)
			return;

		// if paywall is shown: not able to swipe
		if (PaywallManager.I != null && PaywallManager.I.Visible)
			return;

		// Multi-touch is ignored. Stationary and Canceled phases fall through unhandled.
		if (Input.touchCount != 1)
			return;

		HandleTouch ();
	}

	void HandleTouch() {

		Touch touch = Input.GetTouch (0);

		switch (touch.phase) {
			case TouchPhase.Began:
				HandleDown (touch.position);
				break;
			case TouchPhase.Moved:
				HandleMove (touch.position);
				break;
			case TouchPhase.Ended:
				HandleUp (touch.position);
				break;
		}
	}

	void HandleDown (Vector2 cursorPosition) {
		touchStart = cursorPosition;
		dragDirection = DragDirection.NoDirection;
	}

	void HandleUp (Vector2 cursorPosition) {
		float xDif = touchStart.x - cursorPosition.x;
		// Positive for leftward swipes. 540 px left on a 1080 px screen gives 0.5.
		float percentage = (xDif / Screen.width);

		if (dragDirection == DragDirection.NoDirection) {
			// SEND CLICK TO CHOICE BUTTONS
			PointerEventData pointerData = new PointerEventData (EventSystem.current) { position = cursorPosition };

			List<RaycastResult> results = new List<RaycastResult> ();

			EventSystem.current.RaycastAll (pointerData, results);
			foreach (RaycastResult element in results) { // EVERY HIT
				CanvasGroup _group = element.gameObject.GetComponentInParent<CanvasGroup> ();
				// Only hits inside a non-interactable CanvasGroup, as set up in AddCanvasGroups,
				// are considered.
				if (_group == null || _group.interactable) { // GET TOP-LEVEL CANVASGROUP
					continue;
				}

				Button btn = element.gameObject.GetComponentInChildren<Button> ();
				if (btn != null) {
					if (!btn.interactable) { // BUTTON FOUND - IS IT INTERACTABLE?
						continue;
					}

					// BUTTON IS CLICKABLE: REFUSE WRONG HITZ
					if (btn.transform != element.gameObject.transform && btn.transform.parent != element.gameObject.transform) { // IF THE hit.objetc.transform is not the BUTTON and not the ButtonHolder the object is false. Saves from clicking on secret ralrenix button. nice for testing :D
						continue;
					}

					btn.onClick.Invoke(); // finally : CLICK
					// At most one button is clicked per tap.
					break;
				}
			}
			return;
		}
		else if (dragDirection == DragDirection.Vertical) {
			return;
		}
		else {
			swiping.SwitchChannel (percentage);

		}

	}

	void HandleMove (Vector2 cursorPosition) {
		if (dragDirection == DragDirection.Horizontal) {
			float alpha = 0;
			if (swiping.onMainChannel) {
				// On main, a 1000 px screen with a start at 800 and current x at 300 gives
				// (1000-800+300)/1000 = 0.5. On military, alpha starts at 0 and rises when
				// dragging right.
				alpha = (Screen.width - touchStart.x + cursorPosition.x) / Screen.width;
			}
			else {
				alpha = (cursorPosition.x - touchStart.x) / Screen.width;
			}
			swiping.UpdateChannelDrag (alpha);
			return;
		}
		else if (dragDirection != DragDirection.NoDirection) {
			return;
		}
		// The direction is locked only after the EventSystem drag threshold is passed. Until then
		// the touch still counts as a tap.
		if (Vector2.Distance (touchStart, cursorPosition) < EventSystem.current.pixelDragThreshold)
			return;

		Vector2 dragVector = (cursorPosition - touchStart).normalized;
		float dot = Vector2.Dot (Vector2.up, dragVector);
		dot = Mathf.Abs (dot);

		// Within 45° of vertical counts as vertical. Exactly 45° counts as horizontal.
		dragDirection = dot > sin45 ? DragDirection.Vertical : DragDirection.Horizontal; // Check if the Direction is Horizontal or Vertical

	}

}
