/// <summary>
/// Tracks an in-progress score in memory and saves the latest and best scores in the player profile
/// under keys made from id. higherBetter flips every comparison, so when it is false a lower score
/// counts as better. Reset(true) stores the temporary score as latest, and also as the record when
/// no record exists yet or the score matches or beats it; the temporary score then returns to zero.
/// SetTempScore with onlyIfBetter ignores values that do not reach the current one.
/// </summary>
public class Score
{
	bool higherBetter;

	string keyLatestScore;
	string keyRecordScore;

	public Score(string id, bool higherBetter = true)
	{
		this.higherBetter = higherBetter;

		keyLatestScore = "KEY_LATEST_SCORE_" + id;
		keyRecordScore = "KEY_RECORD_SCORE_" + id;
	}

	public double Record
	{
		get { return PlayerProfile.GetDouble(keyRecordScore, 0); }
	}

	public double Latest
	{
		get { return PlayerProfile.GetDouble(keyLatestScore, 0); }
	}

	public double TempScore	{ get; private set; }
	
	
	public void Inc(double amount)
	{
		SetTempScore(TempScore + amount);
	}

	public void Dec(double amount)
	{
		SetTempScore(TempScore - amount);
	}

	public void Reset(bool save)
	{
		if(save)
		{
			PlayerProfile.SaveDouble(keyLatestScore, TempScore);

			double record = PlayerProfile.GetDouble(keyRecordScore, -1);
			if(record == -1 || HasTempReached(record))
			{
				PlayerProfile.SaveDouble(keyRecordScore, TempScore);
			}
		}

		SetTempScore(0);
	}

	public bool HasTempReached(double scoreVal)
	{
		return HasScoreReached(TempScore, scoreVal);
	}

	public void SetTempScore(double score)
	{
		SetTempScore(score, false);
	}

	public void SetTempScore(double score, bool onlyIfBetter)
	{
		if(onlyIfBetter && !HasScoreReached(score, TempScore)) return;

		TempScore = score;
	}
	
	bool HasScoreReached(double score1, double score2)
	{
		return higherBetter ? score1 >= score2 : score1 <= score2;
	}
}
