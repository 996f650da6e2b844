namespace adsystem {

/// <summary>
/// Save state codes of the native layer, cast from its int; none is named on the C# side.
/// </summary>
public enum ESaveState {
}

}
