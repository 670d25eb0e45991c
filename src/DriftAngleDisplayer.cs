/*
 * Draws two arrows from the airplane: a blue drift-angle arrow and a green wind-correction-angle
 * arrow, with values that arrive as comma-separated packets through processUpdatePacket. Each
 * frame, Update calls UpdateDisplay, which saves any change to the public showDriftAngle toggle in
 * PlayerPrefs and hides both arrows when display is off or neither arrow is shown. Otherwise it
 * recomputes lengths and widths from the current viewing camera and then sets and redraws both
 * arrows. Awake builds the arrows, and Start attaches them to the airplane controller's transform,
 * so that controller must exist by Start.
 */
using UnityEngine;
using System;
using System.Globalization;
using EvdaVan.MobileSnapSHOT;

public class DriftAngleDisplayer : MonoBehaviour {

	public Color32 angleColor;
	public Color32 wcaColor;
	
	public double angle;
	public double wca;
	
	public enum Choice {None, Angle, Wca};
	
	public Arrow angleArrow;
	public Arrow wcaArrow;
	
	public float angleShaftScreenRatio;
	public float angleHeadScreenRatio;
	public float wcaShaftScreenRatio;
	public float wcaHeadScreenRatio;
	
	public float angleShaftLength;
	public float angleHeadLength;
	public float wcaShaftLength;
	public float wcaHeadLength;
	
	public bool lengthsUpdated;
	
	public float anglePixelWidth;
	public float wcaPixelWidth;
	public float anglePixelWidthInTpCamera;
	public float wcaPixelWidthInTpCamera;
	
	public float angleWidth;
	public float wcaWidth;
	
	public Vector3 angleStartPosition;
	public Vector3 wcaStartPosition;
	
	public bool wcaHeadingPositionGivenByServer;
	public Vector3 wcaHeadPosition;
	

	/// <summary>
	/// The last saved value; showDriftAngle is the public copy, and UpdateDisplay compares the two
	/// to detect a change to save.
	/// </summary>
	private bool _showDriftAngle;
	private string showDriftAngleKey;
	public bool showDriftAngle;
	
	public bool aboveHeading;

	private double tanValue;
	private double oldFieldOfView;

	public void deleteShowSetting()
	{
		PlayerPrefs.DeleteKey(showDriftAngleKey);
	}
	
	public void resetShowSetting()
	{
		// Deleting the key before reloading sets both fields back to the default, true.
		deleteShowSetting();
		getShowSetting();
	}
	
	public void saveShowSetting()
	{
		// Concatenating a bool gives "True" or "False", which Boolean.Parse in getShowSetting
		// reads back.
		PlayerPrefs.SetString(this.showDriftAngleKey, ""+this._showDriftAngle);
	}
	
	public void getShowSetting()
	{
		// When no key is stored, the default "True" means the arrows are shown.
		this._showDriftAngle = Boolean.Parse(PlayerPrefs.GetString(this.showDriftAngleKey,"True"));
		showDriftAngle = this._showDriftAngle;
	}

	// Use this for initialization
	void Awake () {
		this.initializeFields ();
	}
	
	private void initializeFields()
	{
		// The key must be set before getShowSetting reads it.
		this.showDriftAngleKey = "DriftAngleDisplayerShow";
		getShowSetting();
		
		angleColor = new Color32(0,0,255,255);
		wcaColor = new Color32(0,192,0,255);
		
		angleShaftScreenRatio = 0.5f; 	// indicated length = gunsight distance
										// to indicated distance at edge of screen  
		angleHeadScreenRatio = 0.05f; 	// head length as ratio to indicated distance 
		// The green shaft is two thirds of the blue one, for example 0.5 * 2/3 ≈ 0.333, and its
		// head is a tenth of that, ≈ 0.0333.
		wcaShaftScreenRatio =  angleShaftScreenRatio * 2.0f/3.0f; 
		wcaHeadScreenRatio = wcaShaftScreenRatio * 0.1f;
		
		anglePixelWidth = 4;	// horizontal distance from shaft to shaft, not including head
		wcaPixelWidth = 4;
		// These wider pixel widths are used only for perspective cameras in
		// updateLengthsAndWidths.
		anglePixelWidthInTpCamera = 10;
		wcaPixelWidthInTpCamera = 10;
		
		angleHeadLength = 0.0f;
		angleShaftLength = 0.0f;
		wcaHeadLength = 0.0f;
		wcaShaftLength = 0.0f;
		
		angleArrow = new Arrow("Drift Angle (blue)", angleColor);
		wcaArrow = new Arrow("Drift Wind Correction Angle (green)", wcaColor);
		
		lengthsUpdated = true;
		
		wcaHeadingPositionGivenByServer = false;
		
		aboveHeading = true;
		
		
	}
	
	// Use this for initialization
	void Start () {
		// Both arrows follow the airplane controller's transform from here on.
		angleArrow.attachTo(ConfigurationFilesLoader.AirplaneController_Instance.transform);
		wcaArrow.attachTo (ConfigurationFilesLoader.AirplaneController_Instance.transform);
	}
		
	public void updateLengthsAndWidths()
	{
		
		float shaftLength; 
		float fullHeight; 
		float fullWidth;
		
		float shift;
		
		shift = ConfigurationFilesLoader.AirplaneController_Instance.HeadingLineOffset.y;
		
		// Both arrows start at the airplane, just above (or below) its heading line.
		angleStartPosition = ConfigurationFilesLoader.AirplaneController_Instance.AirplaneModelTransform.position;
		wcaStartPosition = angleStartPosition;
		
		// In both branches the green arrow sits 0.01 higher than the blue one, so the two never
		// share a height.
		if (aboveHeading)
		{
			wcaStartPosition.y += shift + 0.02f;
			angleStartPosition.y += shift + 0.01f;
		}
		else
		{
			wcaStartPosition.y += shift - 0.01f;
			angleStartPosition.y += shift - 0.02f;

		}
		
		Camera curCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera ();
		if (curCamera.orthographic)
		{
			
			// orthographicSize is half the visible height; with size 5 and aspect 1.6 the view is
			// 10 by 16, so the shaft base is 10, the blue shaft 5 with a 0.5 head, and the green
			// shaft ≈3.33 with a head of ≈0.33.
			fullHeight = 2.0f*curCamera.orthographicSize;
			fullWidth = 2.0f * curCamera.orthographicSize * curCamera.aspect;
			
			shaftLength = Mathf.Min (fullHeight, fullWidth);
				
			angleShaftLength = angleShaftScreenRatio * shaftLength;
			angleHeadLength = angleHeadScreenRatio * shaftLength;
			wcaShaftLength = wcaShaftScreenRatio * shaftLength;
			wcaHeadLength = wcaHeadScreenRatio * shaftLength;
			
			// This converts pixels to world units; for example, 4 px on an 800 px screen showing
			// 16 units gives 0.08.
			angleWidth = (anglePixelWidth/Screen.width)*fullWidth;
			wcaWidth = (wcaPixelWidth/Screen.width)*fullWidth;
	
		}
		else
		{
			// For perspective cameras only the widths change, and the lengths keep the values last
			// computed. The start point is projected to the screen, and points half the pixel
			// width to its left and right are mapped back at the same depth; the square root of
			// the extension's result becomes the world width there.
			Vector3 point = curCamera.WorldToScreenPoint(this.angleStartPosition);
			
			Vector3 start = point;
			Vector3 end = point;
			
			start.x -= this.anglePixelWidthInTpCamera / 2.0f;
			end.x += this.anglePixelWidthInTpCamera / 2.0f;

			Vector3 startWorld = curCamera.ScreenToWorldPoint(start);
			Vector3 endWorld = curCamera.ScreenToWorldPoint(end);
			
			this.angleWidth = (float) Math.Sqrt(startWorld.squaredDistanceToInXandZ(endWorld));

			point = curCamera.WorldToScreenPoint(this.wcaStartPosition);
			
			start = point;
			end = point;
			
			start.x -= this.wcaPixelWidthInTpCamera / 2.0f;
			end.x += this.wcaPixelWidthInTpCamera / 2.0f;
			
			startWorld = curCamera.ScreenToWorldPoint(start);
			endWorld = curCamera.ScreenToWorldPoint(end);
			
			this.wcaWidth = (float) Math.Sqrt(startWorld.squaredDistanceToInXandZ(endWorld));
			
		}
	}
	
	public void processUpdatePacket(String header, String data)
	{
		char[] delimiters = {','};
				
		// The expected data is angle, wca, a count, and two more tokens when the count is nonzero;
		// for example, "10.5,-4.25,0" gives angle 10.5, wca -4.25 and no position.
		String[] tokens = data.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
		
		// InvariantCulture makes '.' the decimal separator whatever the device locale.
		double azimuth = Double.Parse(tokens[0], CultureInfo.InvariantCulture);
		double wca = Double.Parse(tokens[1], CultureInfo.InvariantCulture);
		int numTokens = Int32.Parse(tokens[2]);
		Boolean hasPosition;
		
		Vector3 position = new Vector3();
		
		// Any nonzero count means a position is present, and only tokens 3 and 4 are read for it.
		hasPosition = (numTokens != 0);
		
		
		if (hasPosition)
		{
			position = Position.NormlizedToVector3(tokens[3], tokens[4]);
			
		}
		
		this.angle = azimuth;
		this.wca = wca;
		this.wcaHeadingPositionGivenByServer = hasPosition;
		// Without a position, wcaHeadPosition keeps its old value, but the cleared flag stops
		// UpdateDisplay from using it.
		if (this.wcaHeadingPositionGivenByServer)
		{
			this.wcaHeadPosition = position;
		}
		
	}

	public void UpdateDisplay()
	{
		// A change to the public toggle, for example from the inspector, is saved right away.
		if (this.showDriftAngle != this._showDriftAngle)
		{
			this._showDriftAngle = this.showDriftAngle;
			this.saveShowSetting();
		}
		
		// Turning display off clears both shown flags, so the check below hides the arrows.
		if (!this._showDriftAngle)
		{
			this.wcaArrow.shown = false;
			this.angleArrow.shown = false;
		}
		
		// If even one arrow is shown, both are recomputed and redrawn below.
		if (!this.wcaArrow.shown && !this.angleArrow.shown)
		{
			
			this.wcaArrow.hideDisplay();
			this.angleArrow.hideDisplay();
			return;
		}
		
		
		// Recomputed every frame so the arrows follow camera zoom, aspect and airplane position.
		updateLengthsAndWidths();
		lengthsUpdated = false;
		
		angleArrow.SetWdith(angleWidth);
		wcaArrow.SetWdith(wcaWidth);
		
		angleArrow.Set(angleStartPosition, angle, angleShaftLength, angleHeadLength);
		if (!wcaHeadingPositionGivenByServer)
		{
			
			wcaArrow.Set (wcaStartPosition, wca, wcaShaftLength, wcaHeadLength);
		}
		else
		{
			
			// The server's head point is moved to the start height so the green arrow stays level;
			// this overload takes an end point instead of an angle and length.
			wcaHeadPosition.y = wcaStartPosition.y;
			wcaArrow.Set (wcaStartPosition, wcaHeadPosition, wcaHeadLength);
		}
		
		
		wcaArrow.updateDisplay();
		angleArrow.updateDisplay();		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		UpdateDisplay();
		

	}
}
