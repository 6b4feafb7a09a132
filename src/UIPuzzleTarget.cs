using UnityEngine;

public class UIPuzzleTarget : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Push()
	{
		// The force is applied 10 units below the pivot along local up, so the push both drives
		// the target forward and tips it.
		Vector3 force = transform.forward * 1000f;
		Vector3 point = transform.position - 10f * transform.up;
		this.GetComponent<Rigidbody>().AddForceAtPosition(force, point,ForceMode.Acceleration);
	}
}
