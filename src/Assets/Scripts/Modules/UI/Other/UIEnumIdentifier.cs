/*
 * Names each UI window with one enum member, and the members take implicit integer values counting
 * up from 0 in declaration order.
 */
using Ui;
using UnityEngine;

namespace Ui
{
	public enum UIEnumIdentifier
	{
		/// <summary>
		/// Value 0, so a default-initialized UIEnumIdentifier holds UIWorldMapWindow; UIHudWindow
		/// is 7, and reordering or removing members renumbers everything after.
		/// </summary>
		UIWorldMapWindow,
		UIDefeatedWindow,
		UIWorldMapLevelDetailWindow,
		UIWorldMapTravelWindow,
		UIWorldMapCantFastTravelWindow,
		UIMainMenuWindow,
		UILoadingWindow,
		UIHudWindow,
		UIPlayerSheetWindow,
		UIPauseWindow,
		UISplashWindow,
		UITutorialWindow,
		UIVictoryWindow,
		deprecated_UI3dIconsWindow,
		UIKiPowersDescriptionWindow,
		UIDebugWindow,
		UICutsceneWindow,
		UIItemDescriptionWindow,
		UIShopWindow,
		UIStoreWindow,
		UINotifyWindow,
		UICreditsWindow,
		UIPlayerStorageWindow,
		UIDailyRewardsWindow,
		UIArenaMenuWindow,
		UINewVersionAvailableWindow,
		UIPreObbDownloaderWindow,
		UISkillsDescriptionWindow,
		UIWorldMapUnlockLevelWindow,
		UIWorldMapEnoughKeyWindow,
		UIShopUpgradeWindow,
		UIWorldMapLevelBlockedWindow,
		UIOptionsWindow
	}
}
