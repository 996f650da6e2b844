/// <summary>
/// Google billing's response numbers, as they appear in the store's error texts
/// "... (response: N:Description)".
/// </summary>
public enum HH_InAppsMarketErrorCodes
{
	BillingUnavailable = 3,
	ResultError = 6,
	ResultItemAllreadyOwned = 7,
	BadResponce = -1002,
	UserCanceled = -1005,
	UnknownError = -1008
}
