/*
 * Moves this object along a list of waypoints, turning smoothly toward the current target while it
 * moves forward at Speed. Within Accuracy of the target, it advances to the next waypoint,
 * wrapping to 0 when IsLooping is set or stopping at the last one. waypointIndex must be a valid
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointsScript : MonoBehaviour 
{
	
	public float Speed = 5.0F;
	public float RotationSpeed = 2.0F;
	public float Accuracy = 5.0F;
	public int waypointIndex;//modify the variable to choose the waypoint when game starts
	public List<GameObject> Waypoints;
	public bool IsLooping;
	private Transform  _vehicleTransform;
	
	// Use this for initialization
	void Start () 
	{
		_vehicleTransform = this.transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Waypoints.Count == 0)
		{
			return;
		}
		if(Vector3.Distance(_vehicleTransform.position, Waypoints[waypointIndex].transform.position) < this.Accuracy)
		{
			if(IsLooping)
			{
				waypointIndex++;
				if(waypointIndex > Waypoints.Count - 1)
				{
					waypointIndex = 0;
				}
			}
			else
			{
				if(waypointIndex < Waypoints.Count - 1)
				{
					waypointIndex++;
				}
			}
		}
		
		Vector3 rotationVector = Waypoints[waypointIndex].transform.position  - _vehicleTransform.position;
		// Each frame the rotation moves RotationSpeed * deltaTime of the way toward the target;
		// for example, 2 * 0.02 gives 4%.
		_vehicleTransform.rotation = Quaternion.Slerp(_vehicleTransform.rotation, Quaternion.LookRotation(rotationVector), RotationSpeed * Time.deltaTime);
		// Translate moves along local z, that is forward, by 0.1 units at Speed 5 and a deltaTime
		// of 0.02.
		_vehicleTransform.Translate(0, 0, Time.deltaTime * this.Speed);
	}
}
