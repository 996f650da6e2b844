namespace adsystem {

/// <summary>
/// Image formats of offerwall textures; none is named on the C# side.
/// </summary>
public enum ETextureTypes {
}

}
