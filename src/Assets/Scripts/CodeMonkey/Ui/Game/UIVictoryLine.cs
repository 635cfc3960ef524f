/*
 * One row of the victory screen, shown in one of three forms: a checkbox, a progress bar with a
 * fraction, or a plain value. Each method turns on only the widgets its form uses, sets their text
 * and writes the row's XP. Widgets belonging to the other forms are left as they were.
 */
using UnityEngine;

namespace Ui
{
	public class UIVictoryLine : MonoBehaviour
	{
		[SerializeField]
		private UILabel nameLabel;
		
		[SerializeField]
		private UILabel partialXp;
		
		[SerializeField]
		private GameObject checkbox;
		
		[SerializeField]
		private GameObject checkMark;
		
		[SerializeField]
		private UISlider checkboxProgressBar;
		
		[SerializeField]
		private UILabel fraction;
		
		[SerializeField]
		private UISlider progressBar;

		public void AddStatisticLineCheckBoxOnLine(string name, bool isChecked, int xp)
		{
			this.nameLabel.gameObject.SetActive(true);
			this.nameLabel.text = name;
			
			this.checkbox.SetActive(true);
			if (isChecked)
			{
				this.checkMark.SetActive(true);
				// The checkbox bar is full when the row is checked and empty otherwise.
				this.checkboxProgressBar.value = 1.0f;
			}
			else
			{
				this.checkboxProgressBar.value = 0.0f;
			}
			this.checkboxProgressBar.gameObject.SetActive(true);
			
			this.partialXp.gameObject.SetActive(true);
			// "#,#0" groups thousands and always keeps one digit, so 12345 shows as "12,345" under
			// an English culture and 0 shows as "0".
			this.partialXp.text = xp.ToString("#,#0");
		}

		public void AddStatisticLineProgressBarOnLine(string name, float current, float max, int xp)
		{
			this.nameLabel.gameObject.SetActive(true);
			this.nameLabel.text = name;
			
			this.fraction.gameObject.SetActive(true);
			// For example, current 3 and max 5 shows "3/5" and fills the bar to 0.6.
			this.fraction.text = current + "/" + max;
			
			this.progressBar.gameObject.SetActive(true);
			this.progressBar.value = (float)(current) / (float)(max);
			
			this.partialXp.gameObject.SetActive(true);
			this.partialXp.text = xp.ToString("#,#0");
		}

		public void AddStatisticLineSimpleOnLine(string name, int value, int xp)
		{
			this.nameLabel.gameObject.SetActive(true);
			this.nameLabel.text = name;
			
			this.fraction.gameObject.SetActive(true);
			// Plain rows reuse the fraction label to show a single value.
			this.fraction.text = value.ToString();
			
			this.partialXp.gameObject.SetActive(true);
			this.partialXp.text = xp.ToString("#,#0");
		}
	}
}
