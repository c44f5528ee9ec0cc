/*
 * A publish and subscribe hub keyed by message type, kept across scene loads. Handlers are stored
 * under the simple name of their message type. Broadcast queues delivery for the next Update,
 * while BroadcastImmediate calls the handlers at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage (AttributeTargets.Field)]
class MeltaLorServiceAttribute : Attribute
{
}

public class MeltaLorMessageService : PMMonoSingleton<MeltaLorMessageService>
{
	IDictionary<string,List<object> > m_dictionary = new Dictionary<string, List<object> >();
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public void Subscribe<T>(Action<T> action)
	{
		// Find the name of the type we're using as the key
		string key=typeof(T).Name;

		// The same handler can be added more than once, and each copy is called.
		if(m_dictionary.ContainsKey(key) == true)
		{
			m_dictionary[key].Add (action);
		}
		else
		{
			// New
			m_dictionary[key]=new List<object>();
			m_dictionary[key].Add (action);
		}
	}

	public void Unsubscribe<T>(Action<T> action)
	{
		string key=typeof(T).Name;

		if(m_dictionary.ContainsKey(key) == true)
		{
			List<object> o = m_dictionary[key];

			// Removes only the first matching handler.
			for (int i = 0; i < o.Count; i++)
			{
				Action<T> a = (Action<T>)o[i];

				if(action == a)
				{
					o.RemoveAt(i);
					break;
				}
			}
		}
	}

	void BroadcastInternal<T>(T param)
	{
		string key=typeof(T).Name;

		if(m_dictionary.ContainsKey(key))
		{
			List<object> objects=m_dictionary[key];

			for (int i = 0; i < objects.Count; i++)
			{
				Action<T> action = (Action<T>)objects[i];
				action(param);
			}
		}
	}

	// Use this if you want to broadcast from certain places (i.e. AWake, Start, etc... to ensure everything is initialised first)
	public void BroadcastImmediate<T>(T param)
	{
		BroadcastInternal (param);
	}

	// Default Broadcast
	public void Broadcast<T>(T param)
	{
		m_list.Add(()=>{BroadcastInternal (param);});
	}

	public void Update()
	{
		// Works on a copy and clears the queue first, so broadcasts made by handlers run on the
		// next frame.
		Action[] executeList=new Action[m_list.Count];

		m_list.CopyTo (executeList,0);
		m_list.Clear ();

		foreach (var item in executeList) 
		{
			item();
		}
	}

	private IList<Action> m_list = new List<Action>();
}
