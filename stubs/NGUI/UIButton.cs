// Stand-in for NGUI: UIButton, runs its onClick delegates when it receives OnClick; holds its sprite name.
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string normalSprite { get; set; }

	private void OnClick()
	{
		if (enabled)
			EventDelegate.Execute(onClick);
	}
}
