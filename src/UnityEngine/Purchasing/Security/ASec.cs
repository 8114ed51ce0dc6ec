/*
 * Holds no data: GetData always returns null.
 */
namespace UnityEngine.Purchasing.Security
{
	public class ASec
	{
	public ASec()
	{
	}

	public static byte[] GetData(){
		return null;}
	}
}
