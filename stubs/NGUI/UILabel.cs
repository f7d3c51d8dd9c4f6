// Stand-in for NGUI: UILabel, holds the text and alignment it is given (the host's `show` prints the text).
public class UILabel : UIWidget
{
	public string text { get; set; }

	public NGUIText.Alignment alignment { get; set; }
}
