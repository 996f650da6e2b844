/// <summary>
/// Its only member, hc_buy_collectors, is also the enum's default value.
/// </summary>
public enum HH_InAppsProductType
{
	hc_buy_collectors
}
