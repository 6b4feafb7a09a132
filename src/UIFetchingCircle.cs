/*
 * Turns the object about Z, lowering the angle by 100 degrees per second. It restarts from zero
 * rotation on each enable.
 */
using UnityEngine;


public class UIFetchingCircle : MonoBehaviour
{
    const float rotationSpeed = 100f;

    void Start()
    {

    }

    void Update()
    {
        this.transform.eulerAngles = new Vector3(0, 0, this.transform.eulerAngles.z - Time.deltaTime * rotationSpeed);
    }

    void OnEnable()
    {
        this.transform.eulerAngles = Vector3.zero;
    }
}
