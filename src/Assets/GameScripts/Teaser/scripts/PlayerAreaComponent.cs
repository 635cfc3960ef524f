using UnityEngine;

public class PlayerAreaComponent : MonoBehaviour {
	

/// <summary>
/// The x.
/// </summary>
	public float x = 0.15f;
	/// <summary>
	/// The y.
	/// </summary>
	public float y = 0.38f;
	/// <summary>
	/// The size.
	/// </summary>
	public float size = 0.45f;
	private Texture2D texture;
/// <summary>
/// Raises the GU event.
/// </summary>
	void OnGUI () {
		if (Debug.isDebugBuild) {
			
			if (texture == null) {
				texture = new Texture2D (1, 1);
				texture.SetPixel (0, 0, new Color (0.1f, 0.5f, 0.1f, 0.2f));
				texture.Apply ();
			}
			GUI.skin.box.normal.background = texture;
			GUI.Box (this.getMainRect (), GUIContent.none);
		}
	}

	/// <summary>
	/// Textures created in code are not freed along with the component, so this one is destroyed
	/// here.
	/// </summary>
	void OnDestroy () {
		if (texture != null) {
			Destroy (texture);
		}
	}
/// <summary>
/// Gets the main rect.
/// </summary>
/// <returns>The main rect.</returns>
	public Rect getMainRect(){
		return new Rect(x*Screen.width, y*Screen.height, size*Screen.height, size*Screen.height);
	}
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void initialize(){
		if(Camera.main.aspect>=1.7){
			// Moves the box right on wider screens. At 16:9, x goes from 0.15 to 0.1995. Each call
			// scales again, so call it once.
			x = x*1.33f;
		}
		else if(Camera.main.aspect>=1.5){
			x = x*1.18f;
		}
	}
	
}
