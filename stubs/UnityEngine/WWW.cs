// Stand-in for UnityEngine.WWW: there is no network, so every request is finished with an error.
namespace UnityEngine
{
	public class WWW
	{
		public WWW(string url)
		{
			error = "Cannot connect to destination host: " + url;
		}

		public string error { get; private set; }
		public string text { get { return string.Empty; } }
	}
}
