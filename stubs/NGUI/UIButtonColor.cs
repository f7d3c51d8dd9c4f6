// Stand-in for NGUI: UIButtonColor, holds the button's default tint.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color defaultColor { get; set; }
}
