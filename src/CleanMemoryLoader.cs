/*
 * Adds LoadingScene on top of the current scene when this object wakes.
 */
using UnityEngine;

public class CleanMemoryLoader : MonoBehaviour 
{
	void Awake()
    {
        Application.LoadLevelAdditive("LoadingScene");
    }
}
