/*
 * Podium overlay for top-three finishers. It fills the score and the crown reward into labels
 * whose current text serves as their format strings.
 */
using TMPro;
using UnityEngine;

public class OverlayPodium : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_finalScore;

    [SerializeField]
    private TextMeshProUGUI m_rewardText;

    public void ShowOverlay(int finalscore, int crownsRewarded)
    {
        m_finalScore.text = string.Format(m_finalScore.text, finalscore);
        m_rewardText.text = string.Format(m_rewardText.text, crownsRewarded);
    }
}
