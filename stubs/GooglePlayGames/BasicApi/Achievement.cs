// Stand-in for Google Play Games' BasicApi.Achievement: a snapshot of one achievement of the signed-in user.
namespace GooglePlayGames.BasicApi
{
	public class Achievement
	{
		public bool IsUnlocked { get; private set; }
		public int CurrentSteps { get; private set; }
		public int TotalSteps { get; private set; }

		internal Achievement(bool isUnlocked, int currentSteps, int totalSteps)
		{
			IsUnlocked = isUnlocked;
			CurrentSteps = currentSteps;
			TotalSteps = totalSteps;
		}
	}
}
