/*
 * Spreads one value across three progress bars, each covering 10 units and filled in order. For
 * example, 25 gives bar 1 and bar 2 full and bar 3 at 0.5; anything above 30 fills all three.
 */
using UnityEngine;

public class UIIntensityBars : MonoBehaviour {

	[SerializeField]
	private UIProgressBar intensitybar1;
	[SerializeField]
	private UIProgressBar intensitybar2;
	[SerializeField]
	private UIProgressBar intensitybar3;

	public void SetIntensityBarValue(float currentValue) {

		// At or below 10 only bar 1 shows, at value/10; 7 gives 0.7. Lower bounds are not clamped.
		if (currentValue <= 10 ) {
			// only show first bar, value goes from 0.0 to 1.0 
			intensitybar1.gameObject.SetActive(true);
			intensitybar1.value = currentValue/10;

			// turn off other bar
			intensitybar2.gameObject.SetActive(false);
			intensitybar3.gameObject.SetActive(false);
		}

		else if (currentValue <= 20) {
			// show bars 1 and 2
			intensitybar1.gameObject.SetActive(true);
			intensitybar1.value = 1;
			intensitybar2.gameObject.SetActive(true);
			intensitybar2.value = (currentValue - 10)/10;

			// bar 3 is off
			intensitybar3.gameObject.SetActive(false);
		}

		else if (currentValue <= 30) {
			// turn on bars 1, 2, and 3
			intensitybar1.gameObject.SetActive(true);
			intensitybar1.value = 1;
			intensitybar2.gameObject.SetActive(true);
			intensitybar2.value = 1;
			intensitybar3.gameObject.SetActive(true);
			intensitybar3.value = (currentValue - 20)/10;
		}

		else {
			intensitybar1.gameObject.SetActive(true);
			intensitybar1.value = 1;
			intensitybar2.gameObject.SetActive(true);
			intensitybar2.value = 1;
			intensitybar3.gameObject.SetActive(true);
			intensitybar3.value = 1;
		}
	}
}
