/*
 * Exposes a loading screen's progress slider and its two text labels through read-only properties
 * so other code can drive them. It updates nothing itself.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_loadingPercentText;

    [SerializeField]
    private TextMeshProUGUI m_loadingText;

    [SerializeField]
    private Slider m_slider;

    public Slider Slider
    {
        get
        {
            return m_slider;
        }
    }

    public TextMeshProUGUI LoadingText
    {
        get
        {
            return m_loadingText;
        }
    }

    public TextMeshProUGUI LoadingPercentText
    {
        get
        {
            return m_loadingPercentText;
        }
    }

    // Use this for initialization
    void Start()
    {
    }
}
