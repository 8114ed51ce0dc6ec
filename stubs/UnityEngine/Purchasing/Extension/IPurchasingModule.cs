// Stand-in for Unity IAP's UnityEngine.Purchasing.Extension.IPurchasingModule: what ConfigurationBuilder.Instance takes.
namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}
