/*
 * Fades in a level-reached panel with a title. It then either shows one description and fades out
 * after a 3.5 custom update, or, from a repeating GameManager custom update, shows one description
 * line per tick as floating text over the player before fading and destroying the panel.
 */
using UnityEngine;
using System;

public class UIReachedLevelController : MonoBehaviour {
	public UILabel title;
	public  UILabel description;
	TweenAlpha tweenAlpha;
	private string id;
	
	
	void  Awake ()
	{
		tweenAlpha = GetComponent<TweenAlpha>();	
		// Unique id for the repeating update, so the update can delete itself.
		id = Guid.NewGuid().ToString();
	}
	
	
	
	//Use this if you want to show a label
	public void show(string title, string description)
	{
		this.title.text = title;
		this.description.gameObject.SetActive(true);
		this.description.text = description;
		
		tweenAlpha.PlayForward();
		
		GameManager.createCustomUpdate(3.5f, delegate(string id) {
			tweenAlpha.PlayReverse();
		}, false);
		
	}
	
	public void show(string title, string[] description)
	{
		
		this.title.text = title;
		if(tweenAlpha != null)
		{
			tweenAlpha.PlayForward();
		}
		else
		{
		  tweenAlpha = GetComponent<TweenAlpha>();	
		  tweenAlpha.PlayForward();	
		}
		this.description.gameObject.SetActive(false);
		
		int count = 0;
		
		
		GameManager.createCustomUpdate(1, delegate(string anotherId) {
			
			// The delegate captures count, so each tick shows the next line; with three lines the
			// panel closes on the fourth tick.
			if(count < description.Length)
			{
				HudManager.Instance.CreateFloatingText(PlayerController.Instance.gameObject,  description[count], HudManager.FloatingTextType.DamegeText,  0, false);
				count++;
			}
			else
			{
				if(tweenAlpha != null)
				{
					tweenAlpha.PlayReverse();	
				}
				
				if(this.gameObject != null)
				{
				  Destroy(this.gameObject);	
				}
			    GameManager.deleteCustomUpdate(id, true);
			}
		}, true, id);
	}
	
	public string getCustomUpdateId()
	{
		return id;
	}
	
}
