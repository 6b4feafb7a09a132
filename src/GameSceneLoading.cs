using UnityEngine;

/// <summary>
/// Adds no behaviour of its own; all scene wiring comes from UnityScene.
/// </summary>
public class GameSceneLoading : UnityScene
{
	public GameSceneLoading()
	{
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
