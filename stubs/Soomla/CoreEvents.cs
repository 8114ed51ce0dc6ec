// Stand-in for Soomla's CoreEvents: the core's start-up call; there are no core events to wire here.
namespace Soomla
{
	public class CoreEvents
	{
		public static void Initialize()
		{
			System.Console.WriteLine("[Soomla] core initialized");
		}
	}
}
