// Stand-in for Lean Touch: LeanFinger, one finger (the engine's pointer) and where it is on screen.
using UnityEngine;

namespace Lean
{
	public class LeanFinger
	{
		public Vector2 ScreenPosition;

		// Lean Touch tests this against the uGUI event system; the game's UI is NGUI, which uGUI never sees.
		public bool IsOverGui
		{
			get { return false; }
		}
	}
}
