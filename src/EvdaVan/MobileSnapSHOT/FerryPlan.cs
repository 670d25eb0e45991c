/*
 * Holds one ferry plan's outline points and metadata and builds its scene objects: a Vectrosity
 * border line, a 2D list label, a 3D pin with a text label and, for the current plan only, a
 * crosshair and five concentric circles. initializeDisplay must run first. It takes settings and
 * parent transforms from the shared FerryPlanLoader, gives the plan the next layer from a static
 * counter, closes the outline and creates everything in a fixed order. The public Set, Update and
 * Enable methods then restyle or move those objects. Calling them before initializeDisplay, or
 * running the crosshair and circle updates on a plan that is not current, finds those fields
 * unset.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
	[ System.Serializable ]
	public class FerryPlan
	{
		public List < Vector3 > positions = new List < Vector3 >();
		public string projectName;
		public int projectNumber;
		public string fpName;
		public int fpNumber;
		private int fpDisplayNumber;
		public string displayName;
		public bool isCurrent;
		public Vector3 center;

		private FerryPlanLoader _ferryPlanLoader;
		private List < Vector3 > positionOffsets = new List < Vector3 >();
		private List < Vector3 > topPositionOffsets = new List < Vector3 >();
		private int segments = 60;

		public VectorLine borderPoints;
		public VectorLine crossLine1;
		public VectorLine crossLine2;
		public List < VectorLine > concentricCircles;
		public VectorLine plane;

		public GameObject fp2DLabel; // FerryPlan 
		public GameObject fp3DLabel; // FerryPlan
		public GameObject FerryPin;
		public GameObject fp3DPin;
		private GameObject fp3DPinBase;
		private GameObject fp3DPinNumber;
		private GameObject fp3DPinBackground;
		private TweenScale fp3DPinTweenScale;
		private TextMesh fp3DTextMesh;
		private Color fp3DLabelColor;
		private FerryLabelScript fpLabelScript;
		private FerryLabel3DScript fpLabel3DScript;
		private int layer;
		/// <summary>
		/// Shared by every FerryPlan. Each initializeDisplay call takes the current value and then
		/// increments it, so plans get layers 0, 1, 2 in the order they are initialized.
		/// </summary>
		private static int currentLayer = 0;
		private BBox boundingBox;

		public float PlanSize;

		/// <summary>
		/// Zero-based view of the number shown in the labels and on the pin. Setting fpIndex to 0
		/// stores 1, which gives a displayName of "1. " plus fpName. It must be set before
		/// initializeDisplay, which bakes the number into the label texts.
		/// </summary>
		public int fpIndex { get { return fpDisplayNumber - 1; } set { fpDisplayNumber = value + 1; } }
		public FerryLabelScript FerryScript { get { return fpLabelScript; } }
		public FerryLabel3DScript Ferry3DScript { get { return fpLabel3DScript; } }
		public BBox BoundingBox { get { return boundingBox; } }

		public override string ToString()
		{
			return "Ferry Plan: " + projectName + ": " + projectNumber + ":" + fpName + ":" + fpNumber + ": isCurrent? " + isCurrent + " center: " + center.toStringExt();
		}

		private List < Vector3 > GetOffsetPositions()
		{
			List < Vector3 > newPositions = positions;

			for( int i = 0 ; i < positions.Count ; i++ )
			{
				newPositions[ i ] *= ( layer * _ferryPlanLoader.PlanPositionOffset );
			}

			return newPositions;
		}

		private void initBoundingBox()
		{
			// Includes the closing point that initializeDisplay appended; it only repeats the
			// first point, so the box is unchanged by it. Uses the raw positions, so the box
			// ignores the layer lift.
			for( int p = 0; p < positions.Count; p++ )
			{
				boundingBox.CheckMinMax( positions[ p ] );
			}
		}

		private void initializeBorderPoints()
		{
			// Draws the offset outline, not the raw positions, so the outline is lifted to its
			// plan's layer.
			borderPoints = new VectorLine( string.Empty, positionOffsets.ToArray() , Color.black, null, 1.0f, LineType.Continuous, Joins.None );
			borderPoints.name = "Border Points for fp: " + fpName;
			borderPoints.vectorObject.SetParent( _ferryPlanLoader.parentBorders );
			borderPoints.joins = Joins.Weld;
			borderPoints.lineWidth = _ferryPlanLoader.BorderWidth;
			borderPoints.vectorObject.setColor( Color.black );
			borderPoints.Draw3D();
		}

		private void initializePlane()
		{
			Color riggerYellow = new Color32( System.Convert.ToByte( 255 ), System.Convert.ToByte( 255 ), System.Convert.ToByte( 177 ), System.Convert.ToByte( 255 ) );
		}

		private void initializeCrosshair()
		{
			// The crosshair centre sits CrosshairOffset above the plan centre. Each line spans 2 ×
			// CrosshairScale, running from +scale to −scale along its axis.
			Vector3 pointOffset = new Vector3( center.x, center.y + _ferryPlanLoader.CrosshairOffset, center.z );
			// Line 1 runs along the right axis and line 2 along the forward axis, as in UpdateFerryPlan.
			crossLine1 = new VectorLine( string.Empty, new Vector3[] { ( pointOffset + Vector3.right * _ferryPlanLoader.CrosshairScale ), ( pointOffset - Vector3.right * _ferryPlanLoader.CrosshairScale ) }, Color.cyan, null, 1.0f, LineType.Continuous, Joins.None );
			crossLine2 = new VectorLine( string.Empty, new Vector3[] { ( pointOffset + Vector3.forward * _ferryPlanLoader.CrosshairScale ), ( pointOffset - Vector3.forward * _ferryPlanLoader.CrosshairScale ) }, Color.cyan, null, 1.0f, LineType.Continuous, Joins.None );
			crossLine1.name = "Cross Line 1 for fp: " + fpName;
			crossLine2.name = "Cross Line 2 for fp: " + fpName;
			crossLine1.vectorObject.SetParent( _ferryPlanLoader.parentCrosshairLines );
			crossLine2.vectorObject.SetParent( _ferryPlanLoader.parentCrosshairLines );
			crossLine1.vectorObject.setColor( Color.cyan );
			crossLine2.vectorObject.setColor( Color.cyan );
			crossLine1.Draw3D();
			crossLine2.Draw3D();
		}

		private void initalizeConcentricCircles()
		{
			concentricCircles = new List < VectorLine >();
			Vector3 pointOffset = new Vector3( center.x, center.y + _ferryPlanLoader.CrosshairOffset, center.z );

			// Builds five rings of 60 points each, with radii of CircleRadius times 1 to 5; a
			// CircleRadius of 2 gives rings of 2, 4, 6, 8 and 10.
			for( int i = 0 ; i < 5 ; i++ )
			{
				VectorLine concentricCircle = new VectorLine( "Cocentric Circle", new Vector3[segments], Color.cyan, null, _ferryPlanLoader.CrosshairWidth );
				concentricCircle.vectorObject.SetParent( _ferryPlanLoader.parentCocentricCircles );
				concentricCircle.vectorObject.ResetLocalPosition();
				concentricCircle.MakeCircle( pointOffset, ( _ferryPlanLoader.CircleRadius ) * ( i + 1 ) );
				concentricCircle.lineWidth = _ferryPlanLoader.CrosshairWidth;
				concentricCircle.name = "Circle # " + i + " for fp: " + fpName;
				concentricCircle.vectorObject.setColor( Color.cyan );
				concentricCircle.Draw3D();
				concentricCircles.Add( concentricCircle );
			}
		}

		private void intialize2DLabel()
		{
			fp2DLabel = UnityEngine.Object.Instantiate( _ferryPlanLoader.Ferry2DLabelPrefab, Vector3.zero, Quaternion.identity );
			fp2DLabel.SetParent( _ferryPlanLoader.parent2DLabels );
			// displayName is set here and then read by initialize3DPin for the pin text and the
			// background width, so this method has to run before it.
			displayName = ( fpDisplayNumber ) + ". " + fpName;
			fp2DLabel.SetUILabelText( displayName );
			fpLabelScript = fp2DLabel.GetComponent < FerryLabelScript >();
		}

		private void initialize3DPin()
		{
			fp3DPin = UnityEngine.Object.Instantiate( _ferryPlanLoader.Ferry3DPinPrefab, Vector3.zero, Quaternion.identity );
			fp3DPin.SetParent( _ferryPlanLoader.parent3DPins );
			fp3DPin.transform.ResetTransform();
			fp3DPin.SetPosition( center );
			fp3DPinBase = fp3DPin.FindChildTransform( "Ferry Pin Base" ).gameObject;
			fp3DPinNumber = fp3DPin.FindChildTransform( "Ferry Pin Number" ).gameObject;
			fp3DLabel = fp3DPin.FindChildTransform( "Ferry 3D Label" ).gameObject;
			fp3DPinNumber.GetComponent < TextMesh >().text = ( fpDisplayNumber ).ToString();
			fp3DPinBackground = fp3DPin.FindChildTransform( "Background" ).gameObject;
			// Called only after the base and background children have been found, since it colours
			// both of them.
			Set3DPinColor( Color.grey, 1.0f );
			// The background widens with the name. With 10 characters, a current x scale of 1 and
			// a Pin3DBGOffset of 0.5, the new x scale is 10 × 0.5 × 1 + 0.5 = 5.5.
			fp3DPinBackground.SetLocalScaleX( ( displayName.Length * 0.5f * fp3DPinBackground.transform.localScale.x + _ferryPlanLoader.Pin3DBGOffset ) );
			fp3DTextMesh = fp3DLabel.GetComponent < TextMesh >();
			fp3DTextMesh.text = displayName;
			fp3DLabelColor = Color.white;
			fpLabel3DScript = fp3DLabel.GetComponent < FerryLabel3DScript >();
			fp3DPinTweenScale = fp3DPin.GetComponent < TweenScale >();
		}

		public void Set2DLabel( float ypos )
		{
			// Clears the label's transform before placing it, so only the given y survives. The
			// background and the line are then stretched to the 2D label panel's width, and the
			// background's height follows the label's.
			fp2DLabel.transform.ResetTransform();
			fp2DLabel.transform.SetLocalPositionY( ypos );
			float width = _ferryPlanLoader.parent2DLabels.GetComponent < UIPanel >().width;
			UISprite labelBg = fp2DLabel.FindChildUISprite( "Background" );
			labelBg.SetDimensions( ( int ) width, fp2DLabel.GetUILabelComponent().height );
			UISprite lineBg = fp2DLabel.FindChildUISprite( "Line" );
			lineBg.width = ( int ) width;
			if( isCurrent )
				fpLabelScript.SetCurrentColor();
		}

		public void Set3DLabelColor( Color color )
		{
			fp3DTextMesh.color = color;
		}

		private void Set3DPin( float scale, Vector3 position )
		{
			// Restarting the tween from the pin's current scale lets a new target interrupt a
			// running animation without a jump. x and y go to the given scale while z stays 1.
			// Position and rotation are set at once, not animated.
			fp3DPinTweenScale.from = fp3DPin.transform.localScale;
			fp3DPinTweenScale.to = new Vector3( scale, scale, 1f );
			fp3DPinTweenScale.ResetToBeginning();
			fp3DPinTweenScale.PlayForward();
			fp3DPin.SetPosition( position );
			fp3DPin.SetRotation( Quaternion.Euler( _ferryPlanLoader.Pin3DRotOffset ) );
		}

		private void Set3DPinColor( Color color, float alpha )
		{
			// The current plan's pin is always red, whatever colour the caller passes.
			if( isCurrent ) color = Color.red;
			fp3DPinBase.GetComponent < Renderer >().material.color = color;
			fp3DPinBackground.GetComponent < Renderer >().material.color = color;
			fp3DPinBase.GetComponent < Renderer >().material.SetAlpha( alpha );
			fp3DPinBackground.GetComponent < Renderer >().material.SetAlpha( alpha );
		}

		public void SetSelected3DPin()
		{
			// Selected and normal pins get the same colour and alpha; they differ only in whether
			// the 3D label and its background are shown.
			Set3DPinColor( Color.grey, 1.0f );
			Enable3DPinLabel( true );
		}

		public void SetNormal3DPin()
		{
			Set3DPinColor( Color.grey, 1.0f );
			Enable3DPinLabel( false );
		}

		private void Enable3DPinLabel( bool enable )
		{
			fp3DLabel.SetActive( enable );
			fp3DPinBackground.SetActive( enable );
		}

		public void SetBorderWidth( float width )
		{
			borderPoints.lineWidth = width;
			borderPoints.Draw3D();
		}

		public void SetBorderColor( Color color )
		{
			borderPoints.vectorObject.setColor( color );
			borderPoints.Draw3D();
		}

		public void UpdateFerryPlan()
		{
			// The crosshair lines are rebuilt around the loader's GetCrosshairOffset point, while
			// the circles below are centred on this plan's centre raised by CrosshairOffset. Only
			// the current plan has these lines and circles, so this method is meant for that plan.
			crossLine1.points3 = new Vector3[] { ( _ferryPlanLoader.GetCrosshairOffset() + Vector3.right * _ferryPlanLoader.CrosshairScale ), ( _ferryPlanLoader.GetCrosshairOffset() - Vector3.right * _ferryPlanLoader.CrosshairScale ) };
			crossLine2.points3 = new Vector3[] { ( _ferryPlanLoader.GetCrosshairOffset() + Vector3.forward * _ferryPlanLoader.CrosshairScale ), ( _ferryPlanLoader.GetCrosshairOffset() - Vector3.forward * _ferryPlanLoader.CrosshairScale ) };
			crossLine1.lineWidth = _ferryPlanLoader.CrosshairWidth;
			crossLine2.lineWidth = _ferryPlanLoader.CrosshairWidth;
			Vector3 pointOffset = new Vector3( center.x, center.y + _ferryPlanLoader.CrosshairOffset, center.z );

			for( int i = 0 ; i < concentricCircles.Count ; i++ )
			{
				concentricCircles[ i ].MakeCircle( pointOffset, ( Vector3.up ), _ferryPlanLoader.CircleRadius * ( i + 1 ) );
				// MakeCircle is given Vector3.up as the circle's normal, so each ring lies flat
				// until the x rotation from CircleRotation tilts it.
				concentricCircles[ i ].vectorObject.transform.SetLocalEulerX( _ferryPlanLoader.CircleRotation );
				concentricCircles[ i ].lineWidth = _ferryPlanLoader.CrosshairWidth;
				concentricCircles[ i ].Draw3D();
			}
			crossLine1.Draw3D();
			crossLine2.Draw3D();
			borderPoints.Draw3D();
		}

		public void UpdateFerryPlan2()
        {
			// Redraws only the border, leaving the crosshair and circles as they are.
			borderPoints.Draw3D();
		}

		public void Update2DLabel( Vector3 scale )
		{
			fp2DLabel.SetLocalScale( scale );
		}

		public void Update3DPin( float scale, Vector3 offset )
		{
			// The pin is placed at the plan centre plus the offset, not at the offset alone.
			Set3DPin( scale, center + offset );
		}

		private void SetPlanOffsetPositions()
		{
			// Builds a fresh list on every call, so earlier offsets are dropped. For example, a
			// PlanPositionOffset of 0.1 on layer 3 raises every point's y by 0.3.
			positionOffsets = new List < Vector3 >();
			for( int i = 0 ; i < positions.Count ; i++ )
			{
				// Every point of the plan is lifted by PlanPositionOffset times the plan's layer, so
				// each plan's outline lies flat at its own height.
				positionOffsets.Add( new Vector3( positions[ i ].x, positions[ i ].y + _ferryPlanLoader.PlanPositionOffset * layer, positions[ i ].z ) );
			}
		}

		public void EnableBorder( bool enable )
		{
			borderPoints.active = enable;
		}

		public void EnablePlane( bool enable )
		{
		}

		public void initializeDisplay()
		{
			_ferryPlanLoader = ConfigurationFilesLoader.FerryPlanLoader_Instance;
			layer = currentLayer++;
			boundingBox = new BBox();

			// Appending the first point closes the outline into a loop for the border line. This
			// needs at least one position, and each further call appends one more duplicate.
			positions.Add( positions[ 0 ] );
			SetPlanOffsetPositions();

			initializeBorderPoints();

			initializePlane();
			intialize2DLabel();
			initialize3DPin();

			// Only the current plan gets a crosshair and circles, which is why UpdateFerryPlan
			// relies on isCurrent having been true here.
			if( isCurrent )
			{
				initializeCrosshair();
				initalizeConcentricCircles();
			}
			initBoundingBox();
			// PlanSize comes from the box built just above over the raw positions.
			PlanSize = boundingBox.GetWidthDepthSize();
		}
	}
}
