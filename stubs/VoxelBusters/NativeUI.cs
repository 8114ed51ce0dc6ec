// Stand-in for VoxelBusters' native UI service: an alert dialog is printed and stays open until the host answers it (NPBinding.Answer).
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	public class NativeUI
	{
		public delegate void AlertDialogCompletion(string buttonPressed);

		class Dialog
		{
			internal string[] buttons;
			internal AlertDialogCompletion onCompletion;
		}

		readonly List<Dialog> m_Open = new List<Dialog>();

		internal NativeUI()
		{
		}

		public void ShowAlertDialogWithSingleButton(string title, string message, string button, AlertDialogCompletion onCompletion)
		{
			show(title, message, new[] { button }, onCompletion);
		}

		public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, AlertDialogCompletion onCompletion)
		{
			show(title, message, buttons, onCompletion);
		}

		void show(string title, string message, string[] buttons, AlertDialogCompletion onCompletion)
		{
			m_Open.Add(new Dialog { buttons = buttons, onCompletion = onCompletion });
			Console.WriteLine("[NPBinding] dialog \"" + oneLine(title) + "\": " + oneLine(message) + " [" + string.Join("] [", buttons) + "]");
		}

		internal bool answer(string label)
		{
			if (m_Open.Count == 0)
				return false;
			Dialog dialog = m_Open[m_Open.Count - 1];
			if (Array.IndexOf(dialog.buttons, label) < 0)
				return false;
			m_Open.RemoveAt(m_Open.Count - 1);
			if (dialog.onCompletion != null)
				dialog.onCompletion(label);
			return true;
		}

		static string oneLine(string s)
		{
			return s == null ? "" : s.Replace("\n", " | ");
		}
	}
}
