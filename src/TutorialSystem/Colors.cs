namespace TutorialSystem
{
	/// <summary>
	/// Portal colours named in the tutorial texts.
	/// </summary>
	public enum Colors
	{
		Red,
		Green,
		Blue
	}
}
