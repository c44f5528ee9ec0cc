/*
 * Tracks one brawler's energy: gained per second while moving and capped at the maximum, spent by
 * boosts, and overwritten by network sync on remote copies. SetParams must run first, because the
 * rates and the cap start at zero.
 */
using UnityEngine;

public class Energy : MonoBehaviour {

    public float CurrEnergy { get; internal set; }

    private float m_energyDecay;
    private float m_energyGain;
    private float m_maxEnergy;

	public void SetParams (PlayerData playerData)
    {
        m_energyDecay = playerData.m_energyDecay;
        m_energyGain = playerData.m_energyGain;
        m_maxEnergy = playerData.m_maxEnergy;
        CurrEnergy = playerData.m_startingEnergy;
    }
	
    public void SetEnergy(float energy)
    {
        CurrEnergy = energy;
    }

	public void AddEnergy ()
    {
        CurrEnergy += Time.deltaTime * m_energyGain;
        // With the value itself as the lower bound, this only caps it at m_maxEnergy.
        CurrEnergy = Mathf.Clamp (CurrEnergy, CurrEnergy, m_maxEnergy);
	}

	public void RemoveEnergy (float energyRemoved)
    {
        CurrEnergy -= energyRemoved;
	}

	public void DecayEnergy ()
    {
        CurrEnergy += Time.deltaTime * m_energyDecay;
	}

   
}
