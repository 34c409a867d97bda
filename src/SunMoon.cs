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
        // Scaled by the frame's time, so the speed is degrees a second whatever the frame rate.
        transform.Rotate(Vector3.up * roatationSpeed * Time.deltaTime);
	}
}
