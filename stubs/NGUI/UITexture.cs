// Stand-in for NGUI: UITexture, a widget showing a whole texture.
public class UITexture : UIBasicSprite
{
}
