// Stand-in for VoxelBusters' NPBinding: the native UI (alert dialogs) and sharing services, printed to the console.
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NPBinding : MonoBehaviour
{
	static NPBinding s_Instance;

	readonly NativeUI m_UI = new NativeUI();
	readonly Sharing m_Sharing = new Sharing();

	static NPBinding Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new GameObject("NPBinding").AddComponent<NPBinding>();
				DontDestroyOnLoad(s_Instance.gameObject);
			}
			return s_Instance;
		}
	}

	public static NativeUI UI
	{
		get { return Instance.m_UI; }
	}

	public static Sharing Sharing
	{
		get { return Instance.m_Sharing; }
	}

	/// <summary>
	/// Host and tests only: presses the button with this label on the newest open dialog, which
	/// closes and calls its callback with the label. False when no dialog is open or it has no such
	/// button.
	/// </summary>
	public static bool Answer(string label)
	{
		return s_Instance != null && s_Instance.m_UI.answer(label);
	}

	void Update()
	{
		m_Sharing.completeShownViews();
	}
}
