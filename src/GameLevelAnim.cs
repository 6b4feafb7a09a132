using UnityEngine;

public class GameLevelAnim : MonoBehaviour
{
	public GameObject Gold;
	public GameObject Diamond;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
