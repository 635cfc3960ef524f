/*
 * Draws one row of a results list in one of two layouts: a progress row with counts, xp and a bar,
 * or a checkbox row with a title.
 */
using UnityEngine;

public class VictoryLineController : MonoBehaviour {
	
	
	[SerializeField]
	private GameObject percentageLine;
	[SerializeField]
	private GameObject	stateLine;
	
	[SerializeField]
	private GameObject toggleSelection;
	[SerializeField]
	private UILabel toggleTitle;
	
	[SerializeField]
	private UILabel percentageTitle;
	[SerializeField]
	private UILabel percentageValues;
	[SerializeField]
	private UILabel xpValue;
	[SerializeField]
	private UIProgressBar bar;

	
	public void drawPercentage(string title,int currentValue, int maxValue , int percentage, int xp){

		stateLine.SetActive(false);
		percentageLine.SetActive(true);
		percentageTitle.text = title;
		percentageValues.text = currentValue + "/"+maxValue;
		xpValue.text = xp+" xp";
		
		if(bar!=null){
			// Percentage is out of 100, so 75 gives a bar value of 0.75; the float cast stops
			// integer division from giving 0.
			bar.value = (float)percentage/100;
		}
	}
	
	public void drawState(string title, bool state){
		   percentageLine.SetActive(false);
		   stateLine.SetActive(true);
		   toggleSelection.SetActive(state);
		   toggleTitle.text = title;
	}
}
