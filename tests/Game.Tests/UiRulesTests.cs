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
		ui.CurrentState = HH_UIScreenState.InfoPopUp;
		Assert.NotEmpty(HH_UIAnimatingWindow.windows);
		Assert.Equal(HH_UIScreenState.AccountsPopUp, ui.CurrentState);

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
		bool? result = null;
		HH_UIController.Instance.ShowPopUp(HH_UIScreenState.InfoPopUp).OnFinish += success => result = success;
		Play.Do("wait 1", "click btn_info_ok", "wait 1");
		Assert.True(result);

		result = null;
		HH_UIController.Instance.ShowPopUp(HH_UIScreenState.InfoPopUp);
		Play.Do("wait 1");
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
		Assert.True(HH_UIFreeLevelButton.IsFree(12, false));
		Assert.False(HH_UIFreeLevelButton.IsFree(13, true));

		HH_UIFreeLevelButton.Activate(13, true);
		Assert.True(HH_UIFreeLevelButton.IsFree(13, true));
		Assert.False(HH_UIFreeLevelButton.IsFree(13, false));
		Assert.False(HH_UIFreeLevelButton.IsFree(14, true));
	}
}
