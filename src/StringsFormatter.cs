/*
 * Replaces placeholder tokens in text. The static pass swaps the title tokens for the application
 * product name, with or without spaces. The dynamic pass swaps the score token for the player's
 * latest default score.
 */
using UnityEngine;
using System;

public class StringsFormatter : Singleton<StringsFormatter>
{
    public const string GAME_TITLE = "{game_title}";
    public const string GAME_TITLE_NO_SPACE = "{game_title_ns}";

    public const string SCORE_CURRENT = "{score_current}";

    public static string ApplyStaticFormat(string pattern)
    {
        // "{game_title}" does not occur inside "{game_title_ns}", so replacing it first leaves the
        // no-space token intact.
        return pattern.Replace(GAME_TITLE, Application.productName)
            .Replace(GAME_TITLE_NO_SPACE, Application.productName.Replace(" ", string.Empty));
    }

    public static string ApplyDynamicFormat(string pattern)
    {
        return pattern.Replace(SCORE_CURRENT, PlayerProfile.DefaultScoreLatestLong.ToString());
    }
}
