/// <summary>
/// The store a set of in-app products is sold in; NoStore stands for the first platform entry.
/// </summary>
public enum HH_Store
{
	NoStore,
	Google,
	Amazon
}
