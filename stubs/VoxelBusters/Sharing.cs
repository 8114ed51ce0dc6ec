// Stand-in for VoxelBusters' sharing service: a share view is printed and closes at the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eShareOptions
	{
		FB
	}

	public enum eShareResult
	{
		CLOSED
	}

	/// <summary>What Sharing.ShowView presents.</summary>
	public abstract class ShareView
	{
		public string URL { get; set; }

		internal abstract string describe();
	}

	public class FBShareComposer : ShareView
	{
		internal override string describe()
		{
			return "Facebook composer, URL " + URL;
		}
	}

	public class ShareSheet : ShareView
	{
		Texture2D m_Image;

		public string Text { get; set; }
		public eShareOptions[] ExcludedShareOptions { get; set; }

		public void AttachImage(Texture2D texture)
		{
			m_Image = texture;
		}

		internal override string describe()
		{
			string excluded = ExcludedShareOptions == null ? "" : string.Join(", ", Array.ConvertAll(ExcludedShareOptions, o => o.ToString()));
			return "share sheet, text \"" + Text + "\", URL " + URL + (m_Image != null ? ", image attached" : "") + ", excluded: " + excluded;
		}
	}

	public class Sharing
	{
		public delegate void SharingCompletion(eShareResult result);

		List<SharingCompletion> m_Shown = new List<SharingCompletion>();

		internal Sharing()
		{
		}

		/// <summary>No Facebook app here.</summary>
		public bool IsFBShareServiceAvailable()
		{
			return false;
		}

		public void ShowView(ShareView view, SharingCompletion onCompletion)
		{
			Console.WriteLine("[NPBinding] " + view.describe());
			m_Shown.Add(onCompletion);
		}

		internal void completeShownViews()
		{
			if (m_Shown.Count == 0)
				return;
			List<SharingCompletion> shown = m_Shown;
			m_Shown = new List<SharingCompletion>();
			foreach (SharingCompletion onCompletion in shown)
			{
				Console.WriteLine("[NPBinding] share view closed");
				if (onCompletion != null)
					onCompletion(eShareResult.CLOSED);
			}
		}
	}
}
