/*
 * Play replaces the current scene by loading the scene named Level2.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {
	public void Play()
	{
		Application.LoadLevel("Level2");
	}
}
