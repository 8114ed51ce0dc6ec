// Stand-in for Unity IAP's Obfuscator: decodes nothing and hands the bytes back unchanged.
namespace UnityEngine.Purchasing.Security
{
	public static class Obfuscator
	{
		public static byte[] DeObfuscate(byte[] data, int[] order, int key)
		{
			return data;
		}
	}
}
