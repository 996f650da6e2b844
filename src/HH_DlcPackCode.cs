/// <summary>
/// Downloadable content of a location pack; the name is the bundle file name. None needs no bundle.
/// </summary>
public enum HH_DlcPackCode
{
	None,
	CE
}
