using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Leaderboard {
    private string name;
    private string recordId;
    private string publishedRecordId;

    private long lastRecord;
    private long lastPublishedRecord;
    private ILeaderboard board;

    private bool reporting;
    private bool isLoading;

    #region interface properties
    public bool IsLoading { get { return isLoading; } }
    public long Record { get { return lastRecord; } }
    public bool ScoresFetched { get; private set; } 
    #endregion

    public Leaderboard(string name, string id) {
        this.name = name;
        this.recordId = "leaderB_" + id;
        this.publishedRecordId = "leaderB_pub_" + id;
        this.lastRecord = long.Parse(PlayerProfile.GetString(this.recordId, "-1"));
        this.lastPublishedRecord = long.Parse(PlayerProfile.GetString(this.publishedRecordId, "-1"));
        ScoresFetched = false;
        board = Social.CreateLeaderboard();
        board.id = id;
    }

    public bool TryFetchScores() {
        if (IsLoading || reporting || ScoresFetched || !Social.localUser.authenticated) return false;

#if DEBUG_IMPORTANT
        Logger.LogImportantFormat(null, false, "Started leaderboard {0} score fetch", name);
#endif
        isLoading = true;
        board.range = new Range(1, 1);
        board.LoadScores((bool success) => {
            if (success) {
                if (board.localUserScore != null)
                    SaveLastReportedScore(board.localUserScore.value);
                if (lastRecord < lastPublishedRecord)
                    lastRecord = lastPublishedRecord;
                ScoresFetched = true;
            }
            isLoading = false;
#if DEBUG_IMPORTANT
            Logger.LogImportantFormat(null, false, "Leaderboard {0} score fetch complete. Status: {1}", name, success);
#endif
        });
        return true;
    }

    public void PushScore(long score, bool tryPostToGameCenter) {
        if (score > lastRecord) {
            lastRecord = score;
            PlayerProfile.SaveString(recordId, score.ToString());

            if(tryPostToGameCenter)
                TryPostToGameCenter();
        }
    }

    public void TryPostToGameCenter() {
        if (!reporting && !IsLoading && Social.localUser.authenticated && lastRecord > lastPublishedRecord) {
            var scoreToReport = lastRecord;
            reporting = true;
            Social.ReportScore(scoreToReport, board.id, (bool success) => {
                reporting = false;
                if (success) {
                    SaveLastReportedScore(scoreToReport);
#if DEBUG_IMPORTANT
                    Logger.LogImportantFormat(null, false, "Posted score {0} to leaderboard {1} ({2})", scoreToReport,  name, board.id);
#endif
                } else {
#if DEBUG_IMPORTANT
                    Logger.LogImportantFormat(null, false, "Error posting score to leaderboard {0} ({1})", name, board.id);
#endif
                }
            });
        }
    }

    private void SaveLastReportedScore(long value) {
        lastPublishedRecord = value;
        PlayerProfile.SaveString(publishedRecordId, value.ToString());
    }
}
