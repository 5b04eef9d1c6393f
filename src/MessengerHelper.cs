/*
 * Keeps its object across scenes and clears Messenger on every scene load.
 */
using UnityEngine;
using Messages; 

public sealed class MessengerHelper : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void OnLevelWasLoaded(int unused)
	{
		Messenger.Cleanup();
	}
}
