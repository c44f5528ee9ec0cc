/*
 * Goal overlay that writes the match clock and the scorer as one line, for example "01:35 -
 * scorer".
 */
using DG.Tweening;
using Pixelplacement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OverlayGoal : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_goalDetailsText;

    public void ShowOverlay(string minute, string playerName)
    {
        m_goalDetailsText.text = string.Format("{0} - {1}", minute, playerName);
    }
}
