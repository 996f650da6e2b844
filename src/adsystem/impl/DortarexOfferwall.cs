/*
 * Defines an offerwall ad record and an offerwall that lists none. GetAdCount returns 0 and
 * GetAdByIndex returns null for any index, so a loop bounded by the count never asks for an ad.
 */
using System;

namespace adsystem.impl {

/// <summary>
/// The fields are internal, so only code in the same assembly can fill them. Each getter returns
/// its field as stored, and each stays null or default until set.
/// </summary>
public sealed class DortarexOfferwallAd {
	internal string gameTitle;
	internal string gameDescription;
	internal string texturePath;
	internal ETextureTypes textureType;
	internal Uri link;
	
	public DortarexOfferwallAd() { }
	
	public string GetTitle() { return gameTitle; }
	public string GetDescription() { return gameDescription; }
	public string GetPath() { return texturePath; }
	public ETextureTypes GetTextureType() { return textureType; }
	public Uri GetLink() { return link; }
}

public sealed class DortarexOfferwall {
	public DortarexOfferwall(Communicator communicator, IDortarexOfferwall iDortarexOfferwall, Parameters parameters) { }
	public void Release() {}
	
	public DortarexOfferwallAd GetAdByIndex(int index) { return null; }
	public int GetAdCount() { return 0; }
	
	public void RefreshAdsList() {}
}

}
