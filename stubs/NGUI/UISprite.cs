// Stand-in for NGUI: UISprite, a widget that draws a sprite (nothing is drawn here).
public class UISprite : UIWidget
{
}
