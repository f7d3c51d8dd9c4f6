// Stand-in for NGUI: UIWidget, the base of labels and sprites; holds its pivot.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		Center,
	}

	public Pivot pivot { get; set; }
}
