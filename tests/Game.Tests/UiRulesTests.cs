/*
 * These tests run the game through the Play helper, which starts it, creates a profile and replays
 * scripted steps such as "wait 1" or "click btn_info_ok", and then check the state of the UI,
 * profile and store singletons. They cover screen changes during window animations, how popups
 * finish, bought packs, free levels, queued congratulation offers and where an upgrade popup is
 * placed.
 */
using UnityEngine;
using Xunit;

public class UiRulesTests : GameTest
{
	[Fact]
	public void AStateChangeWaitsForTheAnimatingWindowsToEnd()
	{
		Play.Start();
		Play.NewProfile();
		HH_UIController ui = HH_UIController.Instance;
		ui.CurrentState = HH_UIScreenState.AccountsPopUp;
		// While a window is still animating from the first change, this second assignment is
		// ignored, so the state stays AccountsPopUp.
		ui.CurrentState = HH_UIScreenState.InfoPopUp;
		Assert.NotEmpty(HH_UIAnimatingWindow.windows);
		Assert.Equal(HH_UIScreenState.AccountsPopUp, ui.CurrentState);

		// Once the animation ends, the list of windows is empty and the same assignment takes
		// effect.
		Play.Do("wait 1");
		Assert.Empty(HH_UIAnimatingWindow.windows);
		ui.CurrentState = HH_UIScreenState.InfoPopUp;
		Assert.Equal(HH_UIScreenState.InfoPopUp, ui.CurrentState);
	}

	[Fact]
	public void APopupFinishesTrueOnlyThroughItsConfirmButton()
	{
		Play.Start();
		Play.NewProfile();
		// Null means the popup has not finished yet, so the later asserts can tell a false result
		// from no callback at all.
		bool? result = null;
		HH_UIController.Instance.ShowPopUp(HH_UIScreenState.InfoPopUp).OnFinish += success => result = success;
		Play.Do("wait 1", "click btn_info_ok", "wait 1");
		Assert.True(result);

		result = null;
		HH_UIController.Instance.ShowPopUp(HH_UIScreenState.InfoPopUp);
		Play.Do("wait 1");
		// Closing with the back button finishes the popup with false and returns to MainMenu.
		HH_UIController.Instance.SimulateBackButton();
		Play.Do("wait 1");
		Assert.False(result);
		Assert.Equal(HH_UIScreenState.MainMenu, HH_UIController.Instance.CurrentState);
	}

	[Fact]
	public void APackIsBoughtWithTheGameInTheProfileOrInTheStore()
	{
		Play.Start();
		Play.NewProfile();
		HH_UILocationPack[] packs = HH_UILevelSelect.Packs;
		Assert.True(packs[0].Bought);
		Assert.False(packs[1].Bought);

		// The store flag on product 0 is enough to mark pack 1 as bought; the profile purchase
		// below is enough on its own after the flag is cleared.
		HH_InAppsController.Instance.inAppsInfo.currentPlatform.products[0].PurchasedInStore = true;
		Assert.True(packs[1].Bought);
		HH_InAppsController.Instance.inAppsInfo.currentPlatform.products[0].PurchasedInStore = false;
		HH_ProfileController.Instance.CurrentProfile.BuyLocation(1, true);
		Assert.True(packs[1].Bought);
	}

	[Fact]
	public void TheFirstThirteenLevelsAreFreeAndTheNextOnesOnlyOnceGranted()
	{
		Play.Start();
		// Index 12 is free even with the flag false, while index 13 is locked even with it true.
		Assert.True(HH_UIFreeLevelButton.IsFree(12, false));
		Assert.False(HH_UIFreeLevelButton.IsFree(13, true));

		// The grant covers only level 13 with the flag true, so the same level with false and
		// level 14 stay locked.
		HH_UIFreeLevelButton.Activate(13, true);
		Assert.True(HH_UIFreeLevelButton.IsFree(13, true));
		Assert.False(HH_UIFreeLevelButton.IsFree(13, false));
		Assert.False(HH_UIFreeLevelButton.IsFree(14, true));
	}

	[Fact]
	public void TwoWaitingCongratulationOffersAreShownOneAtATime()
	{
		Play.Start();
		Play.NewProfile();
		HH_Profile profile = HH_ProfileController.Instance.CurrentProfile;
		// A value of 1 marks each offer as waiting; after both offers have been shown, each value
		// is 2.
		profile.congratulationsAShowState = 1;
		profile.congratulationsBShowState = 1;
		HH_UIController.Instance.ShowWaitedMessage();
		Play.Do("wait 1");
		Assert.Equal(HH_UIScreenState.OfferCongratulationsAPopUp, HH_UIController.Instance.CurrentState);

		// Declining offer A lets the next ShowWaitedMessage call show B instead of A again.
		Play.Do("click btn_offer_a_no", "wait 1");
		HH_UIController.Instance.ShowWaitedMessage();
		Play.Do("wait 1");
		Assert.Equal(HH_UIScreenState.OfferCongratulationsBPopUp, HH_UIController.Instance.CurrentState);
		Assert.Equal(new[] { 2, 2 }, new[] { profile.congratulationsAShowState, profile.congratulationsBShowState });
	}

	[Fact]
	public void AnUpgradesLabelOpensOntoItsPopUpPlaceUnderAScaledButton()
	{
		Play.Start();
		// The scene is changed before play reaches it, so the bed upgrade is scaled by 2 and its
		// Coins_L label is moved off its default spot.
		EngineDriver.RegisterScene("Australia", () =>
		{
			LocationScene.Build();
			Transform upgrade = GameObject.FindGameObjectWithTag("Location").transform.Find("Upgrades/BedUpgrade");
			upgrade.localScale = new Vector3(2, 2, 1);
			upgrade.Find("Coins_L").localPosition = new Vector3(30, 10, 0);
		});
		Play.NewProfile();
		HH_ProfileController.Instance.CurrentProfile.IsCanBuyFirstUpgrade = true;
		Play.Do("click btn_play", "wait 1", "click Level_1", "wait 6", "click btn_continue", "wait 2", "click BedUpgrade", "wait 1");
		Transform bed = GameObject.Find("BedUpgrade").transform;
		// The world positions must match, so the popup's Coins land on the label even under the
		// doubled scale.
		Assert.Equal(bed.Find("Coins_L").position, bed.Find("Coins").position);
	}
}
