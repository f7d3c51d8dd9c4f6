// Stand-in for NGUI: UIScrollView; Scroll moves the centred item one step (towards the first item for a positive delta).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UICenterOnChild centerOnChild;

	// Set while the pointer drags the list; the host only taps and clicks, so it never drags.
	public bool isDragging { get; }

	public void Scroll(float delta)
	{
		if (centerOnChild != null && delta != 0f)
			centerOnChild.Step(delta > 0f ? -1 : 1);
	}
}
