/*
 * Pairs an offer type with a store ID; its price is runtime-only.
 */
using System;

[Serializable]
public class HH_InAppsOfferProduct
{
	public BridgeOfferType type;
	public string productID;
	[NonSerialized]
	public string price;
}
