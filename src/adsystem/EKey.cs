namespace adsystem {

/// <summary>
/// Keys of module parameters; no key is named on the C# side.
/// </summary>
public enum EKey {
}

}
