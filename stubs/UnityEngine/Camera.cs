// Stand-in for the Unity engine: Camera (Camera.main and a fixed plain projection).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The one projection: the camera looks along world +z from its position (its rotation is ignored),
		// orthographic, 100 screen pixels per world unit, the camera's position at the centre of the screen,
		// screen/viewport z = distance along +z from the camera.
		private const float PixelsPerUnit = 100f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in World.LiveObjects())
				{
					if (go.tag != "MainCamera")
						continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(Screen.width / 2f + (position.x - c.x) * PixelsPerUnit, Screen.height / 2f + (position.y - c.y) * PixelsPerUnit, position.z - c.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray();
		}

		private Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x - Screen.width / 2f) / PixelsPerUnit, c.y + (s.y - Screen.height / 2f) / PixelsPerUnit, c.z + s.z);
		}
	}
}
