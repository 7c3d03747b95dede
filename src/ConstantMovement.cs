using UnityEngine;

public class ConstantMovement : MonoBehaviour 
{
	
	public Vector3 velocity = Vector3.zero;
	
	// Update is called once per frame
	void Update () 
	{
		// Scaled by frame time, so velocity is in units per second.
		gameObject.transform.position += ( velocity * Time.deltaTime );
	}
	
}
