/*
 * Shows a one-time tutorial board: setContent fills the title and text labels, setShow toggles
 * them with the sprite, and clicked hides the board and marks it finished.
 */
using UnityEngine;

public class TutorialBoardController : MonoBehaviour {
	
	
   	private UISprite sprite;
	private UILabel title;
	private UILabel text;
	public bool showing;
	public bool finish;
	// Use this for initialization
	void Start () {
		sprite = GetComponent<UISprite>();
		// Labels are found scene-wide by the names Title and Text, not under this object.
		title = GameObject.Find("Title").GetComponent<UILabel>();
		text = GameObject.Find("Text").GetComponent<UILabel>();		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void setContent(string title, string text)
	{
		this.title.text = title;
		this.text.text = text;
	}
	
	public void setShow(bool t)
	{
		sprite.enabled = t;	
		title.enabled = t;
		text.enabled = t;
		this.showing = t;
	}
	
	public bool isFinish()
	{
		return finish;
	}
	
	public void clicked()
	{
		if(showing && !isFinish())
		{
			setShow(false);
			finish = true;
		}
	}
}
