// Stand-in for UnityEngine.Resources: text files next to the program, blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".xml", ".bytes", "" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string extension in textExtensions)
				{
					string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
					if (File.Exists(file))
						return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
			}
			// A path with no asset gives a blank, named placeholder for prefabs, textures,
			// materials and audio clips here, while Unity's Resources.Load returns null.
			asset = Placeholder(Path.GetFileName(path), systemTypeInstance);
			if (asset != null)
				assets[path] = asset;
			return asset;
		}

		static Object Placeholder(string name, Type type)
		{
			if (type == typeof(GameObject))
				return EngineDriver.CreatePrefab(name, go => { });
			if (type == typeof(Texture))
				type = typeof(Texture2D);
			if (type != typeof(Texture2D) && type != typeof(Material) && type != typeof(AudioClip))
				return null;
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}
