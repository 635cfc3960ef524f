using UnityEngine;

public class EnemyAreaComponent : MonoBehaviour {
	

/// <summary>
/// The x.
/// </summary>
	[SerializeField]
	private float x = 0.66f;
	/// <summary>
	/// The y.
	/// </summary>
	[SerializeField]
	private float y = 0.34f;
	/// <summary>
	/// The size.
	/// </summary>
	[SerializeField]
	private float size = 0.25f;
/// <summary>
/// The lower y.
/// </summary>
	[SerializeField]
	private float lowerY = 0.591f;
	/// <summary>
	/// The size lower y.
	/// </summary>
	[SerializeField]
	private float sizeLowerY = 0.2f;
	/// <summary>
	/// The upper y.
	/// </summary>
	[SerializeField]
	private float upperY = 0.24f;
	/// <summary>
	/// The size upper y.
	/// </summary>
	[SerializeField]
	private float sizeUpperY  = 0.099f;
	[SerializeField]
	private bool showArea  = true;
	private Texture2D upperTexture;
	private Texture2D mainTexture;
	private Texture2D lowerTexture;

	/// <summary>
	/// Builds a tinted 1x1 texture on the first call and keeps it in the given field. Later calls
	/// reuse it.
	/// </summary>
	private static Texture2D getTexture(ref Texture2D cached, Color color){
		if (cached == null){
			cached = new Texture2D(1, 1);
			cached.SetPixel(0, 0, color);
			cached.Apply();
		}
		return cached;
	}
/// <summary>
/// Raises the GU event.
/// </summary>
	void OnGUI () {
		// Drawn only in debug builds and only while showArea is set.
		if (Debug.isDebugBuild && showArea){
		    Texture2D texture = getTexture(ref upperTexture, new Color(0.2f, 0.5f, 0.2f, 0.2f));
	        // All boxes share one skin background, so it is replaced before each box to give that
	        // box its own tint.
	        GUI.skin.box.normal.background = texture; 
	        GUI.Box(this.getUpperRect(), GUIContent.none);

			
			texture = getTexture(ref mainTexture, new Color(0.3f, 0.2f, 0.3f, 0.2f));
	        GUI.skin.box.normal.background = texture; 
	        GUI.Box(this.getMainRect(), GUIContent.none);


			texture = getTexture(ref lowerTexture, new Color(0.4f, 0.7f, 0.4f, 0.2f));
	        GUI.skin.box.normal.background = texture; 
	        GUI.Box(this.getLowerRect(), GUIContent.none);
		}
	}
/// <summary>
/// Gets the main rect.
/// </summary>
/// <returns>The main rect.</returns>
	public Rect getMainRect(){
		// x scales with screen width, but y and the side length scale with height, so the box
		// stays square on any aspect ratio. On 1920x1080 this gives a 270x270 box at (1267, 367).
		return new Rect(x*Screen.width, y*Screen.height, size*Screen.height, size*Screen.height);
	}
/// <summary>
/// Gets the upper rect.
/// </summary>
/// <returns>The upper rect.</returns>
	public Rect getUpperRect(){
		return new Rect(x*Screen.width, upperY*Screen.height, size*Screen.height, sizeUpperY*Screen.height);
	}
/// <summary>
/// Gets the lower rect.
/// </summary>
/// <returns>The lower rect.</returns>
	public Rect getLowerRect(){
		return new Rect(x*Screen.width, lowerY*Screen.height, size*Screen.height, sizeLowerY*Screen.height);                                            
	}
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void initialize(){
		// Pulls the box left on wider screens. Each call scales x again, so this must run only
		// once.
		if(Camera.main.aspect>=1.7){
			x = x*0.96f;
		}
		else if(Camera.main.aspect>=1.5){
			x = x*0.985f;
		}
	}
	
}
