/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class MeltaLorEventController : MonoBehaviour
{
	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
