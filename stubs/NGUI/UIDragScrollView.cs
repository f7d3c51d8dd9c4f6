// Stand-in for NGUI: UIDragScrollView, holds the scroll view that drags on it move.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
