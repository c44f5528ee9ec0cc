/*
 * Writes the final score into the label, using the label's current text as the format string.
 */
using TMPro;
using UnityEngine;

public class OverlayGameOver : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_finalScore;

    public void ShowOverlay(int finalscore)
    {
        m_finalScore.text = string.Format(m_finalScore.text, finalscore);
    }
}
