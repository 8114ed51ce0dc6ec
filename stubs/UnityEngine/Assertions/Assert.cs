// Stand-in for the UnityEngine.Assertions namespace: imported by the code, no member used.
namespace UnityEngine.Assertions
{
	internal static class NamespacePlaceholder {}
}
