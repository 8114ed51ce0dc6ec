using System;

namespace UnityEngine.Purchasing.Security
{
	public class GSec
	{
	public GSec()
	{
	}
	private static byte[] d = Convert.FromBase64String("PLACEHOLDERGOOGLEPLAYTANGLEDATA=");
	private static int[] o = new int[]{3,4,11,9,10,7,10,7,12,11,10,12,13,13,14};
	private static int k = 10 + StoreFront.JOKER;
	public static byte[] GetData()
	{
		// The key is k + 1 − JOKER, which is 11 if JOKER is unchanged since k was set.
		return Obfuscator.DeObfuscate(d, o, ((k + 1) - StoreFront.JOKER));
		}
	}
}
