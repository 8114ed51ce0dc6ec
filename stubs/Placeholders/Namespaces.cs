// Stand-in for the DOTween, HOTween and Lanlavio.Mobile namespaces: imported by the game, no member used.
namespace DG.Tweening
{
	internal class NamespacePlaceholder
	{
	}
}

namespace Holoville.HOTween
{
	internal class NamespacePlaceholder
	{
	}
}

namespace Lanlavio.Mobile
{
	internal class NamespacePlaceholder
	{
	}
}
