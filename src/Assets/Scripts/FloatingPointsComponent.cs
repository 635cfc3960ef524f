/*
 * Lifts and fades a text label: only objects with IsClone set move up by scroll units per second
 * and lose alpha at 1/duration per second.
 */
using UnityEngine;

public class FloatingPointsComponent : MonoBehaviour
{
    
	public Color color = Color.white;
	public float scroll = .05f;
	public float duration = 1.5f;
	public float alpha = 4;
	public bool IsClone;
	public Font font;
	public string text;
	private GUIText ownGuiText;


	// Use this for initialization
	void Start ()
    {

        ownGuiText = GetComponent<GUIText>();
		ownGuiText.material.color = color;
		// Start resets alpha to 1 whatever the inspector holds; with duration 1.5, alpha reaches
		// 0.1 after 1.35 s and the object is destroyed.
		alpha = 1;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(IsClone)
		{
			if(alpha > .1f)
			{
				this.transform.position = this.transform.position + Vector3.up * scroll * Time.deltaTime;
				alpha -= Time.deltaTime /duration;
				ownGuiText.material.color = Color.Lerp(ownGuiText.material.color,Color.clear,Time.deltaTime/duration);
			}else
			{
				Destroy(gameObject);
			}
		}	
	}
}
