/*
 * Passes info messages to Unity's console through Debug.Log.
 */
using UnityEngine;

public class MeltaLorUnityLogService: MonoBehaviour, IMeltaLorLogService
{
	public void LogWarning(string text)
	{
	}

	public void LogError(string text)
	{
	}

	public void LogInfo(string text)
	{
        Debug.Log(text);
	}
}
