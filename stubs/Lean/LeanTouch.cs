// Stand-in for Lean Touch: LeanTouch, turns the engine's pointer presses into OnFingerDown.
using System;
using UnityEngine;

namespace Lean
{
	public class LeanTouch : MonoBehaviour
	{
		public static event Action<LeanFinger> OnFingerDown;

		private void Update()
		{
			if (!Input.GetMouseButtonDown(0))
				return;
			LeanFinger finger = new LeanFinger();
			finger.ScreenPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if (OnFingerDown != null)
				OnFingerDown(finger);
		}

		// The finger events outlive a boot in one process (tests); they end with the touch component.
		private void OnDestroy()
		{
			OnFingerDown = null;
		}
	}
}
