// Stand-in for Prime31's GoEaseType: the ease curves the game names (GoKitHelpers maps each to its function).
namespace Prime31.GoKitLite
{
	public enum GoEaseType
	{
		Linear,
		SineIn,
		SineOut,
		SineInOut,
		QuartIn,
		ElasticOut
	}
}
