// Stand-in for VoxelBusters' NativePlugins.Internal and NativePlugins.UI namespaces: imported by the game, no member used.
namespace VoxelBusters.NativePlugins.Internal
{
	internal class NamespacePlaceholder
	{
	}
}

namespace VoxelBusters.NativePlugins.UI
{
	internal class NamespacePlaceholder
	{
	}
}
