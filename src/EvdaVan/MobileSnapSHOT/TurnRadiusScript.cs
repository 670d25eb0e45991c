/*
 * Draws two turn-radius circles, one on each side of the airplane, with labels beside them showing
 * true airspeed and bank prefixed "R" and "L". Start finds the labels and their parts and builds
 * the two Vectrosity lines. Each frame, Update hides everything while GPS is inactive; otherwise
 * it records camera changes and shows or hides the circles from ResetRadiusCircles and the
 * track-up state. It then recomputes the radius, rebuilds or redraws the circles only when the
 * radius or camera view changed, and moves, scales and relabels the labels. The user offset
 * RadiusOffset, clamped by the increase and decrease methods, is added to the radius.
 */
using UnityEngine;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
	public class TurnRadiusScript : MonoBehaviour
	{
		public GameObject TurnRadiusParent;
		private Transform parentTransform;
	
		public GameObject radiusLabel1;
		private Transform label1Transform;
		private MeshRenderer label1Background;
		/// <summary>
		/// Converts a received turn radius to world units; a received 3000 with no offset gives 3.
		/// </summary>
		public float RadiusScaler = 0.001f;
		public float RadiusValue = 3f;
		public float RadiusMin = 0.17371f;
	
		public GameObject radiusLabel2;
		private Transform label2Transform;
		private MeshRenderer label2Background;
	
		/// <summary>
		/// Background colours are copied once, on the first label update, and this flag then stays
		/// true.
		/// </summary>
		private bool IsLabelBGSet = false;
		
		public int Segments = 60;
		public float LineWidth = 1;
		/// <summary>
		/// Set by UpdateBasedOnCameraZoom to force the circles to redraw.
		/// </summary>
		private bool turnCircleWidthChanged = false;
	
		private VectorLine turnradiusCircle1;
		private Transform circle1Transform;
		private VectorLine turnradiusCircle2;
		private Transform circle2Transform;
		private VectorLine testCircle;
	
		private TextMesh radiusLabelTextMesh1;
		private TextMesh radiusLabelTextMesh2;
	
		/// <summary>
		/// Acts as the show flag for the circles; demo mode forces it true every frame.
		/// </summary>
		public bool ResetRadiusCircles;
		public float TASValue;
		public float BankValue;
	
		public Vector3 origin1;
		public Vector3 origin2;
		public float circlesForwardOffset = 0f;
	
		public float labelForwardOffset = 0f;
		public float labelRightOffset;
		public int labelWidth;
		public int labelHeight;
		public float labelScale = 1f;
		public float labelScaler = 0.001f;
		public float labelScaleMax = 1f;
		public float labelMaxScaler = 0.175f;
		public float labelRadiusOffset = 1f;
		public float labelRotationOffsetY = 180f;
		public Vector3 labelRotation;
		
		public GameObject TurnRadiusCirclesParent;
	
		public float RadiusOffset = 0f;
		public float RadiusAmount = 0.25f;
		public float RadiusOffsetMin = -3f;
		public float RadiusOffsetMax = 3f;
		
		/// <summary>
		/// Last camera state and radius, compared each frame to skip needless redraws.
		/// </summary>
		private float previousCameraAspect;
		private float previousCameraOrthoSize;
		private Camera previousCamera = null;
		private bool previousIsTrackup = false;
		
		private Vector3 previousOrigin1;
		private Vector3 previousOrigin2;
		private float previousRadiusValue;
		
	
		void Start()
		{
			turnCircleWidthChanged = false;
			//Find references
			if (ConfigurationFilesLoader.IsDemoMode)
			{
				// In demo mode these references are looked up by name, replacing any values
				// assigned in the inspector.
				TurnRadiusParent = GameObject.Find("Turn Radius Parent");
				//Labels
				radiusLabel1 = GameObject.Find("Radius Label 1").transform.FindChild("Radius Label").gameObject;
				radiusLabel2 = GameObject.Find("Radius Label 2").transform.FindChild("Radius Label").gameObject;
			}
			//Set size of label backgrounds
			GameObject.Find("Turn Radius Parent/Radius Label 1/Radius Label/Background.ODCObj").gameObject.GetComponent<MeshFilter>().mesh = null;
			// The labels must each have a child named "Background" with a MeshRenderer.
			label1Background = radiusLabel1.transform.FindChild("Background").GetComponent<MeshRenderer>();
			label2Background = radiusLabel2.transform.FindChild("Background").GetComponent<MeshRenderer>();
	
			//Set TextMesh
			radiusLabelTextMesh1 = radiusLabel1.GetComponent<TextMesh>();
			radiusLabelTextMesh2 = radiusLabel2.GetComponent<TextMesh>();
	
			// Runs after the lookups because it reads TurnRadiusParent and both labels.
			SetTurnRadius();
		}
	
		void SetTurnRadius()
		{
			//Make vectrosity lines and then instantiate them
			Vector3[] linePoints = new Vector3[Segments * 2];
	
			turnradiusCircle1 = new VectorLine("TurnRadius 1", linePoints, ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial, LineWidth, LineType.Continuous, Joins.Weld);
			turnradiusCircle1.vectorObject.GetComponent<Renderer>().material.color = RenderHelper.GetColor32(custom_colors.GREEN_4,255);
			// Parenting under TurnRadiusCirclesParent makes the circles move with that object; it
			// must be assigned before Start.
			turnradiusCircle1.vectorObject.transform.parent = TurnRadiusCirclesParent.transform;
	
			turnradiusCircle2 = new VectorLine("TurnRadius 2", linePoints, ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial, LineWidth, LineType.Continuous, Joins.Weld);
			turnradiusCircle2.vectorObject.GetComponent<Renderer>().material.color = RenderHelper.GetColor32(custom_colors.GREEN_4,255);
			turnradiusCircle2.vectorObject.transform.parent = TurnRadiusCirclesParent.transform;
	
			// Both circles are built around this object's position at Start and are offset
			// sideways later through their local positions.
			origin1 = transform.position;
			origin2 = transform.position;
	
			//Find transforms
			parentTransform = TurnRadiusParent.transform;
	
			label1Transform = radiusLabel1.transform;
			label2Transform = radiusLabel2.transform;
	
			circle1Transform = turnradiusCircle1.vectorObject.transform;
			circle2Transform = turnradiusCircle2.vectorObject.transform;
		}
	
		void Update()
		{
			// While GPS is inactive, no radius or label update runs.
			if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive)
			{
				HideTurnRadius();
				return;
			}
			
			// Runs before the show and hide choice so that camera changes are flagged for
			// UpdateCircles this frame.
			UpdateBasedOnCameraZoom();
			
			if (!ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode)
			{
				if (ResetRadiusCircles)
				{
					ShowTurnRadius();
				}
				else
				{
					HideTurnRadius();
				}
			}
			else
			{
				// In track-up mode the circles are also hidden while TVMode is 5 or 6.
				if (ResetRadiusCircles && ConfigurationFilesLoader.TrackupView_Instance.TVMode != 5 && ConfigurationFilesLoader.TrackupView_Instance.TVMode != 6)
				{
					ShowTurnRadius();
				}
				else
				{
					HideTurnRadius();
				}
			}
			
			// Runs even while the circles are hidden, so the radius and labels stay current.
			UpdateTurnRadiusCircles();
			TASValue = ConfigurationFilesLoader.StatusPanel_Instance.TASValue;
			BankValue = ConfigurationFilesLoader.StatusPanel_Instance.BankValue;
		}

		private void UpdateBasedOnCameraZoom()
		{
			Camera curCamera = ConfigurationFilesLoader.CameraController_Instance.VectorLineCamera;
	    	// The early return happens only for an unchanged orthographic view; perspective
	    	// cameras always set the flag, so their circles redraw every frame.
	    	if (curCamera.orthographic && ((curCamera == this.previousCamera) && (this.previousIsTrackup == ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup) && (this.previousCameraOrthoSize == curCamera.orthographicSize) && (this.previousCameraAspect == curCamera.aspect)))
			{
				return;
			}
			
			this.previousCameraAspect = curCamera.aspect;
			this.previousCameraOrthoSize = curCamera.orthographicSize;
			this.previousCamera = curCamera;
			this.previousIsTrackup = ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup;
			
			this.turnCircleWidthChanged = true;
		}

		private void UpdateTurnRadiusCircles()
		{
			if (ConfigurationFilesLoader.IsDemoMode)
			{
				// Demo mode replaces the received radius with the demo radius plus the offset, and
				// fixes the status values at TAS 140 and bank 21.
				ConfigurationFilesLoader.AirplaneController_Instance.ReceivedTurnRadius = ConfigurationFilesLoader.DemoManager_Instance.DemoTurnRadius + RadiusOffset;
				ConfigurationFilesLoader.StatusPanel_Instance.TASValue = 140;
				ConfigurationFilesLoader.StatusPanel_Instance.BankValue = 21;
				ResetRadiusCircles = true;
			}
	
			UpdateCircles();
			UpdateTasAndBank();
		}
	
		private void UpdateCircles()
		{
			// A received radius of zero falls back to the distance from the airplane to the status
			// panel's turn centre.
			if (ConfigurationFilesLoader.AirplaneController_Instance.ReceivedTurnRadius == 0)
			{
				Vector3 myLocation = ConfigurationFilesLoader.AirplaneController_Instance.MyTransform.position;
				Vector3 turnCenter = new Vector3(ConfigurationFilesLoader.StatusPanel_Instance.TurnRadiusCenterPoint1.x, myLocation.y, ConfigurationFilesLoader.StatusPanel_Instance.TurnRadiusCenterPoint1.z);
				
				// The radius is the distance to the turn centre. For example, 3 units away gives 3
				// before RadiusOffset is added.
				float magnitude = Mathf.Abs((myLocation - turnCenter).magnitude);
				
				// For example, the airplane at (0, y, 0) and a centre at (3, y, 4) give 5, or 5.25
				// with an offset of 0.25; this branch does not apply RadiusScaler.
				RadiusValue = magnitude + RadiusOffset;
				// A centre at exactly x = 0 and z = 0 counts as no centre, so the radius is 0.
				if (turnCenter.x.Equals(0f) && (turnCenter.z.Equals(0f)))
				{
					RadiusValue = 0f;
				}
			}
			else
			{
				// For example, a received 2000 with offset 0 and scaler 0.001 gives 2.
				RadiusValue = (ConfigurationFilesLoader.AirplaneController_Instance.ReceivedTurnRadius + RadiusOffset) * RadiusScaler;
			}
			
			parentTransform.position = transform.position;
			// The parent follows this object's position and takes the airplane's local rotation,
			// so the labels placed from it turn with the airplane.
			parentTransform.localEulerAngles = ConfigurationFilesLoader.AirplaneController_Instance.MyTransform.localEulerAngles;
	
			//Update vectrosity settings
			turnradiusCircle1.lineWidth = LineWidth;
			turnradiusCircle2.lineWidth = LineWidth;
			
			// Points are rebuilt only when the radius changes; a camera change alone just redraws
			// the existing lines.
			if (this.RadiusValue != this.previousRadiusValue || this.turnCircleWidthChanged)
			{
				if (this.RadiusValue != this.previousRadiusValue)
				{
					turnradiusCircle1.MakeCircle(origin1, Vector3.up, RadiusValue);
					turnradiusCircle2.MakeCircle(origin2, Vector3.up, RadiusValue);
				}
				turnradiusCircle1.Draw3D();
				turnradiusCircle2.Draw3D();
					
				this.previousOrigin1 = this.origin1;
				this.previousOrigin2 = this.origin2;
				this.previousRadiusValue = this.RadiusValue;
				turnCircleWidthChanged = false;
			
			}
			//Move circle transforms
			circle1Transform.localPosition = new Vector3(RadiusValue, 0, circlesForwardOffset);
			circle2Transform.localPosition = new Vector3(-RadiusValue, 0, circlesForwardOffset);
		}
	
		private void UpdateTasAndBank()
		{
			//Scale radius label
			labelScaleMax = RadiusValue * labelMaxScaler;
			// Labels grow with camera distance but are capped by the radius; with radius 2 the cap
			// is 0.35, so a distance of 200 gives 0.2, while 500 gives 0.5, clamped to 0.35.
			labelScale = Mathf.Clamp(ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance() * labelScaler, 0, labelScaleMax);
			label1Transform.localScale = new Vector3(labelScale, labelScale, labelScale);
			label2Transform.localScale = new Vector3(labelScale, labelScale, labelScale);
	
			//Get Y rotation of plane depending if Trackup is active
			float turnValueY = -ConfigurationFilesLoader.AirplaneController_Instance.transform.localEulerAngles.y;
			if (ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode)
			{
				turnValueY = -ConfigurationFilesLoader.AirplaneController_Instance.transform.localEulerAngles.y + ConfigurationFilesLoader.AirplaneController_Instance.TrackupObjectTransform.localEulerAngles.y;
			}
	
			//Update local rotation of labels
			labelRotation = new Vector3(labelRotation.x, turnValueY, labelRotation.z);
			labelRightOffset = -(RadiusValue * labelRadiusOffset);
	
			//Right
			label1Transform.localEulerAngles = labelRotation;
			// labelRightOffset is negative, so subtracting it puts label 1 on the parent's right;
			// with radius 2 and labelRadiusOffset 1, that is 2 units right, and label 2 is 2 units
			// left.
			label1Transform.position = parentTransform.position - (parentTransform.right * labelRightOffset);
	
			//Left
			label2Transform.localEulerAngles = labelRotation;
			label2Transform.position = parentTransform.position + (parentTransform.right * labelRightOffset);
	
			//Update TAS and Bank text
			radiusLabelTextMesh1.text = "R " + ConfigurationFilesLoader.StatusPanel_Instance.TASValue + '/' + ConfigurationFilesLoader.StatusPanel_Instance.BankValue;
			radiusLabelTextMesh2.text = "L " + ConfigurationFilesLoader.StatusPanel_Instance.TASValue + '/' + ConfigurationFilesLoader.StatusPanel_Instance.BankValue;
	
			if (!IsLabelBGSet)
			{
				// Both backgrounds take the colour of the object tagged "Ground", which must exist
				// on the first update.
				SetLabelBackground(radiusLabel1);
				SetLabelBackground(radiusLabel2);
				IsLabelBGSet = !IsLabelBGSet;
			}
		}
	
		private void EnableRadiusLabels(bool enable)
		{
			radiusLabel1.GetComponent<Renderer>().enabled = enable;
			label1Background.enabled = enable;
	
			radiusLabel2.GetComponent<Renderer>().enabled = enable;
			label2Background.enabled = enable;
	
		}
	
		public void ShowTurnRadius()
		{
			// Changes state only if a circle is inactive, so the labels are not re-enabled every
			// frame; hiding always sets every part off.
			if (!turnradiusCircle1.active || !turnradiusCircle2.active)
			{
				turnradiusCircle1.active = true;
				turnradiusCircle2.active = true;
				EnableRadiusLabels(true);
			}
		}
	
		public void HideTurnRadius()
		{
			turnradiusCircle1.active = false;
			turnradiusCircle2.active = false;
			EnableRadiusLabels(false);
		}
	
		public void IncreaseRadiusCircleSize()
		{
			if (!ConfigurationFilesLoader.IsDemoMode)
			{
				// For example, an offset of 2.9 plus 0.25 gives 3.15, which is clamped to 3. Demo
				// mode uses the demo manager's step and limits instead.
				RadiusOffset += RadiusAmount;
				if (RadiusOffset > RadiusOffsetMax)
				{
					RadiusOffset = RadiusOffsetMax;
				}	
			}
			else
			{
				RadiusOffset += ConfigurationFilesLoader.DemoManager_Instance.DemoTurnRadiusOffset;
				if (RadiusOffset > ConfigurationFilesLoader.DemoManager_Instance.DemoTurnOffsetMax)
				{
					RadiusOffset = ConfigurationFilesLoader.DemoManager_Instance.DemoTurnOffsetMax;
				}
			}
		}
	
		public void DecreaseRadiusCircleSize()
		{
			if (!ConfigurationFilesLoader.IsDemoMode)
			{
				// The lower limit is RadiusOffsetMin, -3 by default; demo mode uses the demo
				// manager's step and minimum.
				RadiusOffset -= RadiusAmount;
				if (RadiusOffset < RadiusOffsetMin)
				{
					RadiusOffset = RadiusOffsetMin;
				}
			}
			else
			{
				RadiusOffset -= ConfigurationFilesLoader.DemoManager_Instance.DemoTurnRadiusOffset;
				if (RadiusOffset < ConfigurationFilesLoader.DemoManager_Instance.DemoTurnOffsetMin)
				{
					RadiusOffset = ConfigurationFilesLoader.DemoManager_Instance.DemoTurnOffsetMin;
				}
			}
		}
	
		private void SetLabelBackground(GameObject radiusLabel)
		{
			radiusLabel.transform.FindChild("Background").GetComponent<MeshRenderer>().material.color = GameObject.FindGameObjectWithTag("Ground").GetComponent<MeshRenderer>().material.color;
		}
	
		public void RemoveRadiusCircles()
		{
		}
	}
}
