// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest: no bundle can be had.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		AssetBundle()
		{
		}

		public static AssetBundle CreateFromFile(string path) { return null; }
		public Object Load(string name) { return null; }
		/// <summary>
		/// Done at once, asset null; the engine loads it.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(); }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest()
		{
		}

		public Object asset { get { return null; } }
	}
}
