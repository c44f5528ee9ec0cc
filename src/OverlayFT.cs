/*
 * Full-time overlay that shows each team's goal count followed by its label, for example 3 becomes
 * "3 - Blue".
 */
using DG.Tweening;
using Pixelplacement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OverlayFT : Photon.PunBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_blueGoalsScored;

    [SerializeField]
    private TextMeshProUGUI m_redGoalsScored;
    
    public void Initialise(int blueGoals, int redGoals)
    {
        m_blueGoalsScored.text = string.Format("{0} - Blue", blueGoals.ToString());
        m_redGoalsScored.text  = string.Format("{0} - Red",  redGoals.ToString());
    }
}
