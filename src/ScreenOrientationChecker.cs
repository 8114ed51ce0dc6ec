/*
 * Checks the screen every frame and fires EventRelay's orientation event when the orientation, the
 * width or the height differs from the last values seen.
 */
using UnityEngine;


public class ScreenOrientationChecker : Singleton<ScreenOrientationChecker>
{
	/// <summary>
	/// Starts as Landscape whatever the real screen is, so a portrait screen fires the event on the
	/// first Update.
	/// </summary>
	SimpleScreenOrientation oldScreenOrientation = SimpleScreenOrientation.Landscape;
	int						oldScreenWidth = Screen.width;
	int						oldScreenHeight = Screen.height;

	public static SimpleScreenOrientation CurrentScreenOrientation
	{
		// The comparison is strict, so a square screen counts as Portrait.
		get { return Screen.width > Screen.height ? SimpleScreenOrientation.Landscape : SimpleScreenOrientation.Portrait; }
	}

	public static float ScreenAspect
	{
		get { return (float)Screen.width / Screen.height; }
	}


	void Update()
	{
		SimpleScreenOrientation newScreenOrientation = CurrentScreenOrientation;
		int newWidth = Screen.width, newHeight = Screen.height;

		// A resize that keeps the same orientation still fires the event, passing the unchanged
		// orientation.
		if(newScreenOrientation != oldScreenOrientation || newWidth != oldScreenWidth || newHeight !=  oldScreenHeight)
		{
			EventRelay.FireOnScreenOrientationChanged(newScreenOrientation);
			oldScreenOrientation = newScreenOrientation;
			oldScreenWidth = newWidth;
			oldScreenHeight = newHeight;
		}
	}
}
