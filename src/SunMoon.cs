using UnityEngine;

public class SunMoon : MonoBehaviour
{
    public Material skybox;
    public float roatationSpeed = 2;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
        // Rotation is applied per frame rather than scaled by time, so the speed depends on frame
        // rate.
        transform.Rotate(Vector3.up * roatationSpeed);
	}
}
