/*
 * Tests purchases through the Google market module, calling its private response handler and error
 * parser by reflection, and through the controller's purchase calls with the stores set up by the
 * host. It checks that a purchase grants only once, that error texts map to codes, that an
 * async-busy error retries consumption, and that failed purchases leave nothing paid.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	static HH_InAppsMarketErrorCodes Code(GoogleMarketModule module, string error)
	{
		// The private parser's result is unboxed as int, then cast to the error code enum.
		return (HH_InAppsMarketErrorCodes)(int)typeof(GoogleMarketModule).GetMethod("ParseErrorMessage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { error });
	}

	static void Answer(GoogleMarketModule module, string productId, bool result, string error)
	{
		// The trailing 0 is passed as ProcessResponse's fourth argument.
		typeof(GoogleMarketModule).GetMethod("ProcessResponse", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { productId, result, error, 0 });
	}

	[Fact]
	public void APaidPurchaseGrantsOnceWhenTheStoreAnswersAgain()
	{
		Play.Start();
		GoogleMarketModule google = (GoogleMarketModule)HH_InAppsController.Instance.marketModule;
		int granted = 0;
		// The same paid answer arrives twice for one purchase, and the grant callback runs once.
		HH_InAppsController.Instance.PurchaseConsumable(HH_InAppsProductType.hc_buy_collectors, (product, id) => granted++);
		Answer(google, "hc_buy_collectors", true, null);
		Answer(google, "hc_buy_collectors", true, null);
		Assert.Equal(1, granted);
	}

	[Fact]
	public void AnAsyncErrorOnARestoringConsumptionRetriesIt()
	{
		Play.Start();
		GoogleMarketModule google = (GoogleMarketModule)HH_InAppsController.Instance.marketModule;
		string error = null;
		google.OnPurchaseUnknownError += text => error = text;
		// A busy-async error makes the module retry the consumption; the retry's own error is what
		// reaches the listener after a second.
		Answer(google, "hc_buy_collectors", false, "Can't start async operation (consume) because another async operation(refresh inventory) is in progress.");
		Play.Do("wait 1");
		Assert.Equal("Error consuming hc_buy_collectors (response: 8:Item not owned)", error);
	}

	[Fact]
	public void AnErrorTextFromTheStoreGivesItsResponseCode()
	{
		Play.Start();
		GoogleMarketModule google = (GoogleMarketModule)HH_InAppsController.Instance.marketModule;
		// The code comes from the number after "response:", and text without one gives
		// UnknownError.
		Assert.Equal(HH_InAppsMarketErrorCodes.ResultItemAllreadyOwned, Code(google, "Unable to buy item (response: 7:Item Already Owned)"));
		Assert.Equal(HH_InAppsMarketErrorCodes.UserCanceled, Code(google, "User canceled. (response: -1005:User cancelled)"));
		Assert.Equal(HH_InAppsMarketErrorCodes.UnknownError, Code(google, "Billing service unavailable"));
	}

	[Fact]
	public void AGooglePurchaseEndsUnpaidWithTheStoresMessageAndAnotherCanStart()
	{
		Play.Start();
		Play.NewProfile();
		MarketModule google = HH_InAppsController.Instance.marketModule;
		string error = null;
		bool paid = false;
		google.OnPurchaseUnknownError += text => error = text;
		HH_InAppsController.Instance.PurchaseConsumable(HH_InAppsProductType.hc_buy_collectors, (product, id) => paid = true);
		Play.Do("wait 1");
		// The first purchase ends with the store's message. A second purchase can start and also
		// ends in an error, with nothing paid and location 1 not bought.
		Assert.Equal("Unable to buy item (response: 4:Item Unavailable)", error);

		error = null;
		HH_InAppsController.Instance.PurchaseConsumable(HH_InAppsProductType.hc_buy_collectors, (product, id) => paid = true);
		Play.Do("wait 1");
		Assert.NotNull(error);
		Assert.False(paid);
		Assert.False(HH_ProfileController.Instance.CurrentProfile.IsLocationBought(1));
	}

	[Fact]
	public void AnAmazonPurchaseThroughTheEditorModuleEndsUnpaid()
	{
		Play.ResetStatics();
		Scenes.RegisterAll();
		// The game scene is rebuilt with the Amazon flag set before loading; the controller still
		// uses the editor module.
		EngineDriver.RegisterScene("Game", () => { GameScene.Build(); GameObject.Find("HH_InAppsController").GetComponent<HH_InAppsController>()._amazonStore = true; });
		EngineDriver.LoadScene("Game");
		EngineDriver.Run(1f);
		Play.NewProfile();
		Assert.IsType<EditorMarketModule>(HH_InAppsController.Instance.marketModule);

		Play.Do("click btn_play", "wait 1", "click Pack_CE", "wait 1");
		// The CE pack stays unbought and Mexico stays locked.
		Assert.False(HH_UILevelSelect.Packs[1].Bought);
		Assert.True(Play.Active("Mexico/locked"));
	}
}
