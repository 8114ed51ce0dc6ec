// Stand-in for UnityEngine.Ping: pings the address it is given for real (System.Net.NetworkInformation.Ping on a background task).
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		private volatile bool m_Done;

		public Ping(string address)
		{
			Task.Run(() =>
			{
				try
				{
					using (var p = new System.Net.NetworkInformation.Ping())
					{
						if (p.Send(address, 4000).Status == System.Net.NetworkInformation.IPStatus.Success)
							m_Done = true;
					}
				}
				catch (System.Exception) { }
			});
		}

		/// <summary>True once a reply came; a ping that fails never completes, as on devices.</summary>
		public bool isDone { get { return m_Done; } }
	}
}
