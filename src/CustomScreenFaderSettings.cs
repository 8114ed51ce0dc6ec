using UnityEngine;

/// <summary>
/// Backup storage for gameplay settings, if some were setup during editor iteration.
/// </summary>
public class CustomScreenFaderSettings : MonoBehaviour {

	/// <summary>
	/// Set in the inspector. Other code only reads it through Settings.
	/// </summary>
	[SerializeField]
	private ScreenFader.ScreenFaderSettings settings;

	/// <summary>
	/// Gameplay settings to copy from.
	/// </summary>
	public ScreenFader.ScreenFaderSettings Settings {
		get {
			return settings;
		}
	}
}
