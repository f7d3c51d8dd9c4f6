// Stand-in for the Unity engine: TextAsset (a Resources text file).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }

		internal TextAsset(string text)
		{
			this.text = text;
		}
	}
}
