/*
 * Parses a fixed comma-separated list of numbers into flat points (x, 0, z) when the component
 * wakes, checks them, and scales them so the largest x becomes 1. The numbers are read in pairs, x
 * first and then z. A point set with any negative x, or with no negative z, logs an error and is
 * left unscaled. Otherwise x and z are multiplied by the same factor, so the shape keeps its
 * proportions.
 */
using UnityEngine;
using System;

public class AirplaneGenerator : MonoBehaviour 
{
	
	

	private string modelName;
	private bool modelNameChanged;
	/// <summary>
	/// Holds the single comma that parsePointString splits on.
	/// </summary>
	private char[] charSeparators;
	
	
	private string pointsString;
	
	private bool pointsUpdate;
	
	private float pixelSize;
	
	
	/// <summary>
	/// Filled by parsePointString; y is 0 in every point, so the shape lies in the XZ plane.
	/// </summary>
	private Vector3[] points;
	
	public GameObject airplaneGo;
	
	
	// Use this for initialization
	void Awake () {
		
		modelNameChanged = false;
		pointsUpdate = false;
		// The separators must be assigned before parsePointString runs, because the split reads
		// them.
		charSeparators = new char[]{','};
		
		// The trailing comma leaves an empty token, which the split in parsePointString drops.
		pointsString = "0,0,23,2,18,11,11,19,5,29,3,43,9,50,16,53,25,51,31,47,37,36,40,23,37,7,24,1,36,6,38,1,37,6,43,9,53,12,61,14,67,15,73,13,76,8,76,3,76,1,76,9,73,14,67,16,57,41,36,64,18,91,6,116,1,135,6,122,11,112,22,90,34,73,39,66,59,45,70,18,74,12,72,14,67,43,82,53,119,81,136,100,146,119,142,107,130,88,116,76,89,53,71,41,74,15,73,13,75,11,72,41,71,61,71,89,72,120,78,136,89,140,94,136,101,103,105,60,106,29,104,15,95,3,85,1,78,1,80,33,80,103,76,129,83,94,84,80,92,132,84,71,98,86,84,66,84,46,80,1,94,3,104,14,128,47,150,21,167,18,182,20,194,30,200,38,195,28,182,17,167,14,148,16,127,41,99,4,96,1,104,10,113,10,116,7,116,1,115,9,122,12,127,12,131,11,132,5,132,1,132,7,133,11,141,12,146,11,147,7,147,1,147,8,150,11,157,10,161,8,162,5,163,1,162,6,167,9,172,8,174,5,174,1,174,6,179,8,185,7,188,5,189,1,189,1,189,-1,188,-5,185,-7,179,-8,174,-6,174,-1,174,-5,172,-8,167,-9,162,-6,163,-1,162,-5,161,-8,157,-10,150,-11,147,-8,147,-1,147,-7,146,-11,141,-12,133,-11,132,-7,132,-1,132,-5,131,-11,127,-12,122,-12,115,-9,116,-1,116,-7,113,-10,104,-10,96,-1,99,-4,127,-41,148,-16,167,-14,182,-17,195,-28,200,-38,194,-30,182,-20,167,-18,150,-21,128,-47,104,-14,94,-3,80,-1,84,-46,84,-66,98,-86,84,-71,92,-132,84,-80,83,-94,76,-129,80,-103,80,-33,78,-1,85,-1,95,-3,104,-15,106,-29,105,-60,101,-103,94,-136,89,-140,78,-136,72,-120,71,-89,71,-61,72,-41,75,-11,73,-13,74,-15,71,-41,89,-53,116,-76,130,-88,142,-107,146,-119,136,-100,119,-81,82,-53,67,-43,72,-14,74,-12,70,-18,59,-45,39,-66,34,-73,22,-90,11,-112,6,-122,1,-135,6,-116,18,-91,36,-64,57,-41,67,-16,73,-14,76,-9,76,-1,76,-3,76,-8,73,-13,67,-15,61,-14,53,-12,43,-9,37,-6,38,-1,36,-6,24,-1,37,-7,40,-23,37,-36,31,-47,25,-51,16,-53,9,-50,3,-43,5,-29,11,-19,18,-11,23,-2,";
		
		parsePointString();
		
	}
	
	public string ModelName
	{
		get {return this.modelName;}
		set {this.modelName = value;}
		
	}

	
	void parsePointString()
	{
		
		String[] stringPoints;
		
		int i;
		int j;
		Boolean foundNegativeZ = false;
		Boolean foundNegativeX = false;
		
		
		// RemoveEmptyEntries discards empty tokens, such as the one after the final comma.
		stringPoints = pointsString.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
		// One point for each pair of tokens; for example, 8 tokens give 4 points.
		points = new Vector3[stringPoints.Length / 2];
		
		// Only x is used; starting at Single.MinValue makes the first point's x replace it.
		Vector3 bounds = new Vector3(Single.MinValue, 0, Single.MinValue);
		
		for (i=0; i<stringPoints.Length; i+=2)
		{
			
			j  = i/2;
			// Token i is x and token i+1 is z, so tokens 2 and 3 become point 1.
			points[j] = new Vector3(Single.Parse(stringPoints[i]), 0, Single.Parse(stringPoints[i+1]));
			
			if (points[j].z < 0)
			{
				foundNegativeZ = true;
			}
			if (points[j].x < 0)
			{
				foundNegativeX = true;
			}
			
			
		}
		
		// Both checks run only after every point is parsed; an early return leaves the points
		// unscaled.
		if (foundNegativeX)
		{
			Debug.LogError("Invalide airplane shape format; negative x values not allowed.  ");
			return;			
		}
		
		if (!foundNegativeZ)
		{
			Debug.LogError("Invalide airplane shape format; negative z values not found.  ");
			return;			
		}
		
		for (j = 0; j < points.Length; j++)
		{
			if (points[j].x > bounds.x )
			{
				bounds.x = points[j].x;
			}
		}
		Vector3 scale = new Vector3();
		
		// For example, if the largest x is 200, the factor is 0.005 and the point (100, -50)
		// becomes (0.5, -0.25).
		scale.x = 1.0f / bounds.x;
		
		for (j = 0; j < points.Length; j++)
		{
			points[j].x *= scale.x;
			// z uses the x factor as well, so the shape is not stretched.
			points[j].z *= scale.x;
		}
	}

	void generateAirplaneGo ()
	{
		
		
	}


	// Use this for initialization
	void Start () {
		
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		
	}
}
