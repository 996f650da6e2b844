/// <summary>
/// The discount offer the ad system has running; None when there is none.
/// </summary>
public enum BridgeOfferType
{
	None
}
