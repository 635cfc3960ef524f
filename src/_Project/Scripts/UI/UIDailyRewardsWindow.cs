/*
 * Shows a week of daily rewards, one UIDailyRewardsDay per day, with checks for counted days,
 * markers for today and tomorrow, and a collect button; clicks go to outside listeners through the
 * two actions.
 */
using UnityEngine;

namespace Ui{
	public class UIDailyRewardsWindow : UIBaseWindow {
		[SerializeField]
		private UIDailyRewardsDay[] days;

		[SerializeField]
		private UIButton buttonCollect;

		[SerializeField]
		private UISprite lastDayBg;

		[SerializeField]
		private UISprite lastDayShine;

		[SerializeField]
		[Header("Lastday Sprites Resize")]
		private Vector2 lastdayBgSize;

		public System.Action OnOutsideCollectButtonClicked;

		public System.Action<int> OnOutsideDayItemClicked;

		public override void Initialize(){
			DisableInteraction ();
			Panel.alpha = 0f;
			Deactivate ();
		}
		
		public override void Show(){
			Activate ();
			Panel.alpha = 1f;
			EnableInteraction ();

			ShowCollectButton ();
		}
		
		public override void Close(){
			DisableInteraction ();
			Panel.alpha = 0f;
			Deactivate ();
		}
		
		//Widget methods
		public void SetupWeekItems(Item[] items)
		{
			// items is read by day index, so it needs at least as many entries as days.
			for(int i = 0; i < days.Length; i++){
				days[i].SetupItemData(items[i]);
			}
		}

		public void SetDayChecks(int sequentialDaysCounter)
		{
			// Checks each day whose index is at most sequentialDaysCounter: a value of 2 checks
			// days 0, 1 and 2.
			for(int i = 0; i < days.Length; i++){
				CheckDay(i, i <= sequentialDaysCounter);
			}
		}

		public void CheckDay(int dayId, bool value)
		{
			days[dayId].SetCheck(value);
		}

		public void SetupTodayCursor(int today)
		{
			// Index 6, the seventh day, also resizes the last-day background to lastdayBgSize.
			if (today == 6) {
				lastDayBg.SetDimensions((int) lastdayBgSize.x, (int) lastdayBgSize.y);
			}

			days [today].SetToday (true);
		}

		public void SetupTomorrowCursor(int tomorrow)
		{
			// A tomorrow index of 7 or more falls past the week and marks no day.
			if (tomorrow < 7)
				days [tomorrow].SetTomorrow (true);
		}

		public void ShowCollectButton()
		{
			buttonCollect.gameObject.SetActive (true);
		}

		public void HideCollectButton()
		{
			buttonCollect.gameObject.SetActive (false);
		}

		public void OnCollectButtonClick()
		{
			// Collect clicks are forwarded only while interaction is enabled, while day clicks
			// below are always forwarded.
			if ((InteractionEnabled) && OnOutsideCollectButtonClicked != null) {
				OnOutsideCollectButtonClicked ();
			}
		}

		public void OnItemClick(int dayIndex)
		{
			if (OnOutsideDayItemClicked != null) {
				OnOutsideDayItemClicked (dayIndex);
			}
		}
	}
}
