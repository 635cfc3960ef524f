/*
 * Fades every material of this object's renderer toward alpha 0.3 while isClear is raised, and
 * back to opaque once it drops. Awake caches each material's colour and shader. Update swaps in a
 * legacy transparent shader, and Reset with TweenFade runs the tween. The cached shaders come back
 * once the fade back has finished.
 */
using UnityEngine;

/// <summary>
/// Component responsible for making a wall tranparent when it is between the Player and the Camera
/// </summary>
public class ObjectHideComponent : MonoBehaviour {
	public const float MAX = 1.0f;

	private float to;
	private float from;
	private float time;
	[HideInInspector]
	public bool isClear;

	private bool isChanged;
	private bool hasStarted;

	private float amount;
	private bool swapShader;
	private Shader transparentShader;
	private Shader currentShader;

	private Color elementColor;
	private Color[] elementsColor;
	private Color[] allColors;

	//To accommodate multiple materials
	private Shader[] currentShaders;
	private Material[] myMaterials;
	
	void Awake() {
        // Save all colors to an array
        Renderer auxRenderer = GetComponent<Renderer>();
        allColors = new Color[auxRenderer.materials.Length];
	    currentShaders = new Shader[auxRenderer.materials.Length];
	    myMaterials = auxRenderer.materials;

	    for (int i = 0; i < myMaterials.Length; i++)
	    {
	        if (myMaterials[i].HasProperty("_Color"))
	        {
	            allColors[i] = myMaterials[i].GetColor("_Color");
	            // The colour is kept fully opaque; TweenFade changes only its alpha, so the
	            // original RGB survives every fade.
	            allColors[i].a = 1f;
	            currentShaders[i] = auxRenderer.materials[i].shader;
	        }
	        else
	        {
	            Debug.LogWarning("[ObjectHideComponent] _Color property is not set on the material of the renderer " + GetComponent<Renderer>().name, this);
	        }
	    }

	    transparentShader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
	}
	
	void Update() {
		if (isClear && !isChanged) {
			for (int i = 0; i < myMaterials.Length; i++)
			{
                myMaterials[i].shader = transparentShader;
			}
			// The fade starts from the first material's current alpha, so an interrupted fade
			// resumes where it stood.
			Reset(myMaterials[0].color.a, 0.3f);
			isChanged = true;
			hasStarted = true;
		}

		if (!isClear && isChanged) {
			Reset(myMaterials[0].color.a, 1f);
			isChanged = false;
		}

		if (time < 1f && hasStarted)
		{
			time += amount * Time.deltaTime;
			swapShader = false;

			TweenFade();
		}
		else if (!isChanged && !isClear && hasStarted && !swapShader)
		{
		    for (int i = 0; i < myMaterials.Length; i++)
		    {
		        myMaterials[i].shader = currentShaders[i];
            }
		    swapShader = true;
		}

		// The flag is cleared every frame, so a caller must set isClear again each frame to keep
		// the object see-through.
		isClear = false;
	}

	public void Reset(float from, float to){
		// amount is how fast time runs from 0 to 1, so a fade lasts 0.125 / |to - from| seconds:
		// from 1 to 0.3 gives amount 5.6, about 0.18 s.
		amount = Mathf.Abs((to - from) / 0.125f);
		this.to = to;
		this.from = from;
		time = 0.0f;
	}

	private void TweenFade(){
		float alpha = Mathf.Lerp(from, to, time);
		elementColor.a = alpha;

	    for (int i = 0; i < myMaterials.Length; i++)
	    {
	        allColors[i].a = alpha;
            myMaterials[i].SetColor("_Color", allColors[i]);
        }
	}
}
