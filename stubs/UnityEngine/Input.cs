// Stand-in for the Unity engine: Input (the host's taps and key presses, one frame each).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private enum Phase
		{
			None,
			Down,
			Up
		}

		private static Phase phase;
		private static bool tapPending;
		private static Collider pendingCollider;
		private static Vector3 pendingPosition;
		internal static Collider pointerCollider;
		private static Vector3 pointer;
		private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition => pointer;

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && phase == Phase.Down;
		}

		// A key press from the host is down, held and released within one frame.
		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keys.Contains(key);
		}

		internal static void Reset()
		{
			phase = Phase.None;
			tapPending = false;
			pendingCollider = null;
			pointerCollider = null;
			pendingPosition = pointer = Vector3.zero;
			pendingKeys.Clear();
			keys.Clear();
		}

		internal static void Tap(Collider collider, Vector3 screenPoint)
		{
			tapPending = true;
			pendingCollider = collider;
			pendingPosition = screenPoint;
		}

		internal static void Key(KeyCode key)
		{
			pendingKeys.Add(key);
		}

		internal static void BeginFrame()
		{
			if (tapPending)
			{
				tapPending = false;
				phase = Phase.Down;
				pointerCollider = pendingCollider;
				pointer = pendingPosition;
			}
			keys.UnionWith(pendingKeys);
			pendingKeys.Clear();
		}

		// Finger down one frame, up the next; after that the pointer is on nothing.
		internal static void EndFrame()
		{
			if (phase == Phase.Down)
				phase = Phase.Up;
			else if (phase == Phase.Up)
			{
				phase = Phase.None;
				pointerCollider = null;
			}
			keys.Clear();
		}
	}
}
