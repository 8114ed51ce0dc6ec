namespace TutorialSystem
{
	/// <summary>
	/// Tutorial progress reported to analytics.
	/// </summary>
	public enum TutorialState
	{
		Started,
		Dropped,
		Completed
	}
}
