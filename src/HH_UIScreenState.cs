/// <summary>
/// UI screens and popups. Each value names a child of HH_UIController; a value whose name holds
/// "PopUp" is shown over the current screen.
/// </summary>
public enum HH_UIScreenState
{
	Null,
	MainMenu,
	LevelSelectPopUp,
	HUD,
	Zuma_HUD,
	Pause,
	LevelEnd,
	ZumaLevelEnd,
	ZumaTutorial,
	UpgradeScreen,
	AccountsPopUp,
	SettingsPopUp,
	LanguagesPopUp,
	InfoPopUp,
	ExitPopUp,
	UnlockPopUp,
	NotEnoughCoinsPopUp,
	DownloadDLCPopUp,
	OfferCEPopUp,
	OfferSEPopUp,
	OfferCongratulationsAPopUp,
	OfferCongratulationsBPopUp,
	OfferExtrasPopUp,
	ExtrasPopUp,
	PreportraitBuyPackOffer,
	PumpkinBuyPackOffer,
	CreateProfilePopUp,
	DeleteProfilePopUp
}
