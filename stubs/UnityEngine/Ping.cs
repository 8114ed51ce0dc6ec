// Stand-in for UnityEngine.Ping: pings the given address for real (System.Net.NetworkInformation.Ping on a background task).
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		private volatile bool m_Done;
		private volatile int m_Time = -1;

		public Ping(string address)
		{
			this.ip = address;
			Task.Run(() =>
			{
				try
				{
					using (var p = new System.Net.NetworkInformation.Ping())
					{
						var reply = p.Send(address, 4000);
						if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
						{
							m_Time = (int)reply.RoundtripTime;
							m_Done = true;
						}
					}
				}
				catch (System.Exception) { }
			});
		}

		public string ip { get; private set; }

		/// <summary>True once a reply came; a ping that fails never completes, as on devices.</summary>
		public bool isDone { get { return m_Done; } }

		/// <summary>Round-trip time in ms; -1 until a reply came (and when none does).</summary>
		public int time { get { return m_Time; } }
	}
}
