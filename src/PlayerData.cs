/*
 * Defines a Unity asset, created from the editor's asset menu, that holds one player
 * configuration: its type, available skin materials, movement speeds and energy and boost
 * settings. Values are set in the inspector and only stored here, with no checks such as starting
 * energy staying within the maximum.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "PlayerConfig/DefaultSettings", order = 1)]
public class PlayerData : ScriptableObject
{

    [Tooltip("The player types can be assigned to players for varying configs")]
    public PlayerType m_playerType;
    [Tooltip("Different skins the player can be")]
    public Material[] m_playerSkins;
    [Tooltip("Default speed of the player")]
    public float m_defaultSpeed;
    [Tooltip("Speed of the player with the ball")]
    public float m_speedWithCrown;
    [Tooltip("How much the player every frame")]
    public float m_energyGain;
    [Tooltip("The decay of energy over time")]
    public float m_energyDecay;
    [Tooltip("The default max energy the player can have")]
    public float m_maxEnergy;
    [Tooltip("The starting energy of the player")]
    public float m_startingEnergy;
    [Tooltip("The cost of boosting")]
    public float m_boostEnergyCost;
    [Tooltip("How much to boost a player")]
    public float m_boostPower;

    [System.Serializable]
    public enum PlayerType
    {
        /// <summary>
        /// Default is the enum's zero value, so a freshly created asset starts with it.
        /// </summary>
        Default,
        Defender,
        Midfield,
        Striker
    }
}
