/*
 * Fills one leaderboard row with an ordinal rank, the name inside a colored rich-text span, and
 * the score.
 */
using TMPro;
using UnityEngine;

public class LeaderboardName : MonoBehaviour
{
    public TextMeshProUGUI m_playerPosition;
    public TextMeshProUGUI m_playerName;
    public TextMeshProUGUI m_playerScore;

    public void PopulateNameField(int playerPos, string playerName, int playerScore)
    {
        m_playerPosition.text = AddOrdinal(playerPos);
        m_playerName.text = string.Format("<color=#FFBE00> | {0}</color>", playerName);
        m_playerScore.text = playerScore.ToString();
    }

    private string AddOrdinal(int num)
    {
        // Zero and negative numbers are returned without a suffix.
        if (num <= 0) return num.ToString();

        // 11 to 13 take "th" whatever their last digit, so 112 becomes "112th" while 22 becomes
        // "22nd".
        switch (num % 100)
        {
            case 11:
            case 12:
            case 13:
                return num + "th";
        }

        switch (num % 10)
        {
            case 1:
                return num + "st";
            case 2:
                return num + "nd";
            case 3:
                return num + "rd";
            default:
                return num + "th";
        }
    }
}
