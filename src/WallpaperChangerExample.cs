/*
 * Shows a scaled-up button that sets the wallpaper to test.jpg from streaming assets and prints
 * its path.
 */
using UnityEngine;
using System.IO;

public class WallpaperChangerExample : MonoBehaviour 
{
	string debug_output = "(debug output)";

	void OnGUI()
	{
		// Scales all GUI drawing by 4 so the controls are readable.
		GUI.matrix = Matrix4x4.TRS( Vector3.one, Quaternion.identity, Vector3.one * 4 );

		if( GUILayout.Button("Set test wallpaper") )
		{
			string wallpaper_path = Path.Combine( Application.streamingAssetsPath , "test.jpg" );
			debug_output = wallpaper_path;
			WallpaperController.Set( wallpaper_path );
		}
		GUILayout.Space( 50 );
		GUILayout.Label( debug_output );
	}
}
