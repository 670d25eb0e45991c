/*
 * Holds one flight-plan strip: its ids, its inclusive run of photo indices into the shared
 * photoPositions list of ConfigurationFilesLoader.FlyPlanLoader_Instance, and the Unity objects
 * that draw it. Positions are read from that list through the planned first/last indices and the
 * displayed (current, possibly trimmed) first/last indices, then flattened to y = Height +
 * LegOffset.y so the strips of one leg lie in one plane. The Init methods build the Vectrosity
 * line, its shadow, the trigger collider, the preselect number and the trackup lines, and the
 * Display, Scale, Set and Enable methods later move, size, color and toggle them. Many methods
 * return early on the ConfigurationFilesLoader.UseNew… flags. The GetFlatCurrent… getters also
 * overwrite startPosition and endPosition, so any method calling them keeps those fields in step
 * with the displayed range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT{
	/// <summary>
	/// Serializable so Unity can store the public fields. firstPhotoIndex..lastPhotoIndex must be
	/// valid indices into the loader's photoPositions list before any position getter or tick loop
	/// runs.
	/// </summary>
	[Serializable]
	public class FlyPlanStrip
	{
	    //Material used by lines created at Instantiate time. Need to be declared by the project.
	    public static Material sharedLegOneMaterial; //blue
	    public static Material sharedLegTwoMaterial; //red
	    public static Material sharedLegThreeMaterial; //black
	
	    /// <summary>
	    /// Layer given to the hidden trigger cube in InitStripCollider.
	    /// </summary>
	    private const int _STRIP_LAYER = 11;
	    private const int _STRIP_ENDPOINT_LAYER = 12;

        public long id;
        public long userId;
        public long sectionId;
        public long legId;
        public string displayString;
        /// <summary>
        /// GetFlatCurrentStartPosition and GetFlatCurrentEndPosition later overwrite startPosition
        /// and endPosition with the raw displayed end positions.
        /// </summary>
        public Vector3 startPosition; //*ATT:set these values in FlyPlanLoader, setFPStrips()
        public Vector3 endPosition;   //*ATT:set these values in FlyPlanLoader, setFPStrips()
        public Vector3 midPosition;   //*ATT:set these values in FlyPlanLoader, setFPStrips()
        public Vector3 direction;     //*ATT:set these values in FlyPlanLoader, setFPStrips()
        /// <summary>
        /// The overview colors start out as the invalid-leg palette, and setOverviewColorFormat
        /// replaces them according to legId.
        /// </summary>
        public Color32 displayedFirstPhotoFillColorInOverview = StripColorsInOverview.legInvalidFillOff;
        public Color32 displayedFirstPhotoBorderColorInOverview = StripColorsInOverview.legInvalidBorder;
        public Color32 displayedLastPhotoFillColorInOverview = StripColorsInOverview.legInvalidFillOff;
        public Color32 displayedLastPhotoBorderColorInOverview = StripColorsInOverview.legInvalidBorder;
        /// <summary>
        /// Each Color32 channel is divided by 255 because Color takes floats from 0 to 1. For
        /// example, a channel of 128 becomes about 0.502.
        /// </summary>
        public Color lineColorInOverview =
            new Color(StripColorsInOverview.legInvalidLine.r / 255f,
                StripColorsInOverview.legInvalidLine.g / 255f,
                StripColorsInOverview.legInvalidLine.b / 255f,
                StripColorsInOverview.legInvalidLine.a / 255f);
        /// <summary>
        /// Blue line color applied by SetTrackupView.
        /// </summary>
        public Color32 lineColorInTrackup = new Color32(0, 0, 255, 255);
        public float length;
	    /// <summary>
	    /// Stays -1 until a sequence is assigned, and ToString and Details print it as it is.
	    /// </summary>
	    public int sequenceNumber = -1;
        /// <summary>
        /// Planned inclusive range into photoPositions. Every position getter rejects indices
        /// outside it.
        /// </summary>
        public int firstPhotoIndex;
        public int lastPhotoIndex;
        /// <summary>
        /// The displayed range is reset to the planned range at the end of InitStrip. It must stay
        /// inside firstPhotoIndex..lastPhotoIndex, or the position getters fall back to the zero
        /// vector.
        /// </summary>
        public int displayedFirstPhotoIndex; //used for single shot part 1
        public int displayedLastPhotoIndex;  //used for single shot part1
        public bool displayedPhotoIndicesChangedByUdpate;
        public float displayedPhotoDistance;
        public Vector3 displayedPhotoMidPoint;
	    /// <summary>
	    /// -1 means neither end is marked on. Otherwise setPhotoOnIndex sets it to one of the two
	    /// displayed end indices.
	    /// </summary>
	    public int photoOnIndex = -1; //use for triangle V ^
        public bool required = true;
        /// <summary>
        /// The show property combines legRequired with legShown. The separate required flag is not
        /// part of that test.
        /// </summary>
        public bool legRequired = true;
        public string dictionaryKey;
	    public GameObject overviewStripGo;
        public GameObject fullStripGo;
        public GameObject startTriangleGo;
        public GameObject endTriangleGo;
        public Renderer startTriangleRenderer;
        public Renderer endTriangleRenderer;
        /// <summary>
        /// setPhotoOnIndex raises this only when the marked end actually changes.
        /// </summary>
        public bool triangleFillColorNeedChange;
	    public GameObject tickParentGo;
        public GameObject singleShotBorderGo;
	    public Vector3[] singleShotBorderVertices;
	    public Mesh singleShotBorderMesh;
        public GameObject singleShotDotGo;
        public GameObject singleShotStatusGo;
        public const int nullSequenceNumber = 0;
	    public bool sequenceNumberChangedByUdpate;
        public bool isSinglePhotoStrip;
        public bool alreadyAccepted;
        public bool rejectedSingleStrip;
        public bool alreadyFlown;
        public RunSpecification specification;
        public Vector3[] stripCorners;
        public float altitude;
        /// <summary>
        /// Lift of 0.25 added to the end markers while preselect is active, by ScaleStripEndPoints
        /// and the Seq end-point methods.
        /// </summary>
        public Vector3 preselectOffset = new Vector3(0, 0.25f, 0);
        public GameObject sequenceNumberGo;
        public GameObject sequenceNumberBackgroundGo;
        public TextMesh sequenceNumberTextMesh;
        public GameObject preselectNumberObject;
        GameObject preselectNumberBG; //background for the preselected number
        float initPreselectBGWidth; //initial width of the background of the preselected number
        /// <summary>
        /// Read by UpdateLegOrder, which turns the values 1 to 3 into a vertical LegOffset.
        /// </summary>
        public int legOrder; //from ConfigurationFilesLoader.FlyPlanLoader_Instance.LegOrderPriority, legs positions order in overview
        public bool legShown;
        public bool legInfoChangedByUpdate;

	    /// <summary>
	    /// Vertical offset of this leg. InitStrip sets it from the loader's leg offsets,
	    /// UpdateLegOrder then replaces it from legOrder, and its y is folded into every flat
	    /// position.
	    /// </summary>
	    public Vector3 LegOffset;
	    public int legsSuspendOnIndex;
        public int legsSuspendOffIndex;
	    public int legsSkipHalfOnIndex;
	    public int legsSkipHalfOffIndex;

        public List<FlightPlanPhotoPosition> Photos = new List<FlightPlanPhotoPosition>();

        //Vectrosity
        private VectorLine flyLine, flyLineShadow;
        GameObject stripNumberStart, stripNumberEnd; //use to show strip number @ strip starting and ending position

	    public  bool isSelected = false;
	    public  bool StartSelected = false;
	    public  bool EndSelected = false;
	    public  bool IsAdjusted = false;
	    public LinePoints StartEndPoints = new LinePoints(); //start end points of the line
        private bool isInit = true;
	    public StripNumber StripNumbers = new StripNumber();
	    /// <summary>
	    /// Cross-section size of the strip collider. It is 0 until ScaleCollider stores a value, so
	    /// a collider built before that has zero width and height.
	    /// </summary>
	    public  float colliderScaler = 0;
        SingleShotRenderer singleShot; //used in single shot jobs, part 1

	    private GameObject colliderObject;
        private BoxCollider colliderBox;

        /// <summary>
        /// Static, so one value is shared by every strip. EnableEndPointColliders writes it and
        /// EnableStripCollider reads it.
        /// </summary>
        public static bool endPointCollidersEnabled;
        /// <summary>
        /// Static. It records the value last requested from EnableStripCollider, before that method
        /// applies its overrides.
        /// </summary>
        public static bool stripCollidersEnabled;
        public bool legRefly = false;
        Color stripColor;
        /// <summary>
        /// Shared by all strips. Every flat position uses Height + LegOffset.y as its y.
        /// </summary>
        public static float Height = 0f; //*ATT: negative, we need height value here, so strip to be parallel wih our plane

        #region Track Up
	    /// <summary>
	    /// Polyline for the trackup background. InitTrackupLine may reverse it in place, so index 0
	    /// and the last index are the anchors of the start and end tick lines.
	    /// </summary>
	    public List<Vector3> trackupBackgroundPoints = new List<Vector3>();
        public Color32 trackupBackgroundColor = Color.clear;
        private VectorLine trackupLine;
        private VectorLine trackupStartLine;
        Vector3[] trackupStartPoints;
        private VectorLine trackupEndLine;
        Vector3[] trackupEndPoints;
        /// <summary>
        /// Reads the flag from the loader's static record on every access, so it follows that
        /// record live.
        /// </summary>
        public bool showBackgroundInTrackup { get { return FlyPlanLoader.boolRecord.StripSegmentPlan; } }
        #endregion
        #region Init
		/// <summary>
		/// Builds three 2×2 solid-color textures (blue, red, black) with point filtering and wraps
		/// each in an Unlit/Texture material. This must run before InitStrip, which hands these
		/// statics to the lines of legs 1 to 3. Each call creates new textures and materials.
		/// </summary>
		public static void CreateSharedLegMaterials () {
	        const int lineTexWidth = 2;
            Texture2D texture;
            var texCols = new Color32[lineTexWidth*lineTexWidth];

            // A 2×2 texture has 4 pixels, and every one gets the same color.
            for (var i = 0; i < texCols.Length; i++) {
                texCols[i] = Color.blue;
            }
            texture = new Texture2D (lineTexWidth, lineTexWidth, TextureFormat.ARGB32, false);
            texture.filterMode = FilterMode.Point;
            texture.SetPixels32(texCols, 0);
            texture.Apply ();

            sharedLegOneMaterial = new Material (Shader.Find ("Unlit/Texture")) { mainTexture = texture };

            // A fresh array and texture are made for each color, so the three materials never
            // share a texture.
            texCols = new Color32[lineTexWidth*lineTexWidth];

            for (var i = 0; i < texCols.Length; i++) {
                texCols[i] = Color.red;
            }

            texture = new Texture2D (lineTexWidth, lineTexWidth, TextureFormat.ARGB32, false);
            texture.filterMode = FilterMode.Point;
            texture.SetPixels32(texCols, 0);
            texture.Apply ();

            sharedLegTwoMaterial = new Material (Shader.Find ("Unlit/Texture")) { mainTexture = texture };

            texCols = new Color32[lineTexWidth*lineTexWidth];

            for (var i = 0; i < texCols.Length; i++) {
                texCols[i] = Color.black;
            }

            texture = new Texture2D (lineTexWidth, lineTexWidth, TextureFormat.ARGB32, false);
            texture.filterMode = FilterMode.Point;
            texture.SetPixels32(texCols, 0);
            texture.Apply ();

            sharedLegThreeMaterial = new Material (Shader.Find ("Unlit/Texture")) { mainTexture = texture };
        }

        #endregion

        #region Getter/Setter
        /// <summary>
        /// Planned end positions, raw and not flattened. An out-of-range index yields the zero
        /// vector.
        /// </summary>
        public Vector3 firstPhotoPosition{
            get{
                return getPhotoPositionAtIndex(firstPhotoIndex);
            }
        }
        public Vector3 lastPhotoPosition{
            get{
                return getPhotoPositionAtIndex(lastPhotoIndex);
            }
        }
        /// <summary>
        /// Current (displayed) ends, with the same zero-vector fallback.
        /// </summary>
        public Vector3 displayedFirstPhotoPosition{
            get{
                return getPhotoPositionAtIndex(displayedFirstPhotoIndex);
            }
        }
        public Vector3 displayedLastPhotoPosition{
            get{
                return getPhotoPositionAtIndex(displayedLastPhotoIndex);
            }
        }
        /// <summary>
        /// Returns null when index lies outside the planned range. For example, with range 10..14,
        /// index 15 gives null and index 12 gives photoPositions[12].
        /// </summary>
        public FlightPlanPhotoPosition getPhotoAtIndex(int index){
            if(index >= firstPhotoIndex && index <= lastPhotoIndex){
                return ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[index];
            }
            return null;
        }
        /// <summary>
        /// Uses the same range test as getPhotoAtIndex but falls back to (0,0,0), so a bad index
        /// places the point at the origin instead of throwing.
        /// </summary>
        private Vector3 getPhotoPositionAtIndex(int index){
            if(index >= firstPhotoIndex && index <= lastPhotoIndex){
                return ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[index].position;
            }
            return new Vector3(0, 0, 0);
        }
        /// <summary>
        /// Uses the displayed index, so after trimming this is the current first photo rather than
        /// the one at firstPhotoIndex.
        /// </summary>
        public FlightPlanPhotoPosition GetFirstPhoto () {
            return getPhotoAtIndex(displayedFirstPhotoIndex);
        }
        public FlightPlanPhotoPosition GetLastPhoto () {
            return getPhotoAtIndex(displayedLastPhotoIndex);
        }
        /// <summary>
        /// Picks the border, line and fill colors from legId 1 to 3; any other id keeps the invalid
        /// fill pair and the invalid border and line. If legRefly is set, it then replaces only the
        /// fill pair. Finally the 'on' fill goes to whichever displayed end equals photoOnIndex,
        /// and with photoOnIndex = -1 both ends get the 'off' fill.
        /// </summary>
        public void setOverviewColorFormat(){
            var fillOnColor = StripColorsInOverview.legInvalidFillOn;
            var fillOffColor = StripColorsInOverview.legInvalidFillOff;
            if (legId == 1)
            {
                displayedFirstPhotoBorderColorInOverview = StripColorsInOverview.legOneBorder;
                displayedLastPhotoBorderColorInOverview = StripColorsInOverview.legOneBorder;
                lineColorInOverview = StripColorsInOverview.legOneLine;
                fillOnColor = StripColorsInOverview.legOneFillOn;
                fillOffColor = StripColorsInOverview.legOneFillOff;
            }
            else if (legId == 2)
            {
                displayedFirstPhotoBorderColorInOverview = StripColorsInOverview.legTwoBorder;
                displayedLastPhotoBorderColorInOverview = StripColorsInOverview.legTwoBorder;
                lineColorInOverview = StripColorsInOverview.legTwoLine;
                fillOnColor = StripColorsInOverview.legTwoFillOn;
                fillOffColor = StripColorsInOverview.legTwoFillOff;
            }
            else if (legId == 3)
            {
                displayedFirstPhotoBorderColorInOverview = StripColorsInOverview.legThreeBorder;
                displayedLastPhotoBorderColorInOverview = StripColorsInOverview.legThreeBorder;
                lineColorInOverview = StripColorsInOverview.legThreeLine;
                fillOnColor = StripColorsInOverview.legThreeFillOn;
                fillOffColor = StripColorsInOverview.legThreeFillOff;
            }
            else
            {
                displayedFirstPhotoBorderColorInOverview = StripColorsInOverview.legInvalidBorder;
                displayedLastPhotoBorderColorInOverview = StripColorsInOverview.legInvalidBorder;
                lineColorInOverview = StripColorsInOverview.legInvalidLine;
            }
            // Refly changes only the fill colors, so border and line keep the leg's colors.
            if (legRefly)
            {
                fillOnColor = StripColorsInOverview.reflyFillOn;
                fillOffColor = StripColorsInOverview.reflyFillOff;
            }

            // If both displayed indices are equal and match photoOnIndex, this first branch wins
            // and the last end gets the off fill.
            if (photoOnIndex == displayedFirstPhotoIndex)
            {
                displayedFirstPhotoFillColorInOverview = fillOnColor;
                displayedLastPhotoFillColorInOverview = fillOffColor;
            }
            else if (photoOnIndex == displayedLastPhotoIndex)
            {
                displayedFirstPhotoFillColorInOverview = fillOffColor;
                displayedLastPhotoFillColorInOverview = fillOnColor;
            }
            else
            {
                displayedFirstPhotoFillColorInOverview = fillOffColor;
                displayedLastPhotoFillColorInOverview = fillOffColor;
            }
        }
        /// <summary>
        /// Halves each end and adds them to get the midpoint. For example, (0,0,0) and (10,0,4)
        /// give (5,0,2).
        /// </summary>
        public Vector3 centerPosition {
            get { return startPosition / 2 + endPosition / 2; }
        }
        /// <summary>
        /// A negative photoOnIndex (no end on) returns the zero vector before any range test.
        /// </summary>
        public Vector3 photoOnIndexPosition {
            get{
                if(photoOnIndex < 0){
                    return new Vector3(0, 0, 0);
                }
                return getPhotoPositionAtIndex(photoOnIndex);
            }
        }
        /// <summary>
        /// camOnSide 1 marks the displayed first end, 2 marks the displayed last end, and any other
        /// value clears the mark to -1. Only a real change raises triangleFillColorNeedChange;
        /// calling again with the same side leaves the flag as it was.
        /// </summary>
        public void setPhotoOnIndex(int camOnSide){
            int newPhotoOnIndex = -1;
            if(camOnSide == 1){ //which strip end should have 'on' triangle
                newPhotoOnIndex = displayedFirstPhotoIndex;
            }else if(camOnSide == 2){
                newPhotoOnIndex = displayedLastPhotoIndex;
            }
            if(photoOnIndex != newPhotoOnIndex){
                triangleFillColorNeedChange = true;
            }
            photoOnIndex = newPhotoOnIndex;
        }

        #endregion

        #region Strip Fitting in Floor
        /// <summary>
        /// Returns the strip rectangle at startPosition.y. Each corner is one end shifted by half
        /// stripWidth along the unit perpendicular (z, -x)/flatLength. Example: start (0,0,0), end
        /// (10,0,0) and width 4 give scaledZ 0 and scaledX 2, so the corners are (0,0,-2), (0,0,2),
        /// (10,0,2) and (10,0,-2). A missing specification or a zero flat length gives four zero
        /// vectors.
        /// </summary>
        public Vector3[] getFourCornersOfStrip () {
            if (specification == null) { //solve this problem first
                return new Vector3[4];
            }
            var x = endPosition.x-startPosition.x;
	        var z = endPosition.z-startPosition.z;
	        // Only x and z count, so a strip whose ends differ only in height has zero flat
	        // length.
	        var flatLength = (float)Math.Sqrt(x*x+z*z);
	        var corners = new Vector3[4];

	        if(flatLength==0){
	            return new Vector3[4];
	        }
	        var scaledZ = z/flatLength * specification.stripWidth/2;
	        var scaledX = x/flatLength * specification.stripWidth/2;
	        corners[0].x= startPosition.x+scaledZ;
	        corners[0].z= startPosition.z-scaledX;
	        corners[1].x= startPosition.x-scaledZ;
	        corners[1].z= startPosition.z+scaledX;
	        corners[2].x= endPosition.x-scaledZ;
	        corners[2].z= endPosition.z+scaledX;
	        corners[3].x= endPosition.x+scaledZ;
	        corners[3].z= endPosition.z-scaledX;

	        // All four corners take the start height, even when the end lies higher or lower.
	        corners[0].y = startPosition.y;
	        corners[1].y = startPosition.y;
	        corners[2].y = startPosition.y;
	        corners[3].y = startPosition.y;

	        return corners;
	    }
        #endregion
        //-----------------
        public bool show
        {
            // A strip is visible only when its leg is required and the leg is switched on. Most
            // Enable methods force their argument to false when this is false.
            get { return legRequired && legShown; }
        }

        public VectorLine FlyLine {
            get { return flyLine; }
            set { flyLine = value; }
        }

        public VectorLine TrackupLine {
            get { return trackupLine; }
            set { trackupLine = value; }
        }

        //----------------

        #region Strip MidPoint, Direction
        public Vector3 GetDirection() //in world space
        {
            return endPosition - startPosition;
        }

        //--------------------
        public Vector3 GetFlatDirection(){
            // y is dropped, but the vector is not normalized, so its length equals the horizontal
            // strip length.
            var flatDir = endPosition - startPosition;
            return new Vector3(flatDir.x, 0, flatDir.z);
            
        }
        public Vector3 GetFlatSelectedDirection()
        {
            // Points from the selected end to the other end: end minus start when the start point
            // is selected, start minus end otherwise. The y component is kept.
            return ConfigurationFilesLoader.SnapShotInteraction_Instance.IsStartPointSelected ? endPosition - startPosition : startPosition - endPosition;
        }

        /// <summary>
        /// Takes the planned first photo position and moves it onto the leg plane: x and z come
        /// from the photo, and y = Height + LegOffset.y.
        /// </summary>
        public Vector3 GetFlatOriginalStartPosition(){
            Vector3 startPos = getPhotoPositionAtIndex(firstPhotoIndex);
            return new Vector3(startPos.x, Height + LegOffset.y, startPos.z);
        }
       
        public Vector3 GetFlatOriginalEndPosition(){
            Vector3 endPos = getPhotoPositionAtIndex(lastPhotoIndex);
            return new Vector3(endPos.x, Height+LegOffset.y, endPos.z);
        }

        /// <summary>
        /// Average of the two flattened planned ends, so its y is also Height + LegOffset.y.
        /// </summary>
        public Vector3 GetFlatOriginalMidPoint(){
            return (GetFlatOriginalStartPosition() + GetFlatOriginalEndPosition()) * .5f;
        }

        /// <summary>
        /// Both ends share one y, so this is the horizontal length. For example, x/z of (0,0) and
        /// (30,40) give 50.
        /// </summary>
        public float GetFlatOriginalLength()
        {
            return Vector3.Distance(GetFlatOriginalStartPosition(), GetFlatOriginalEndPosition());
        }

        /// <summary>
        /// Inclusive count computed as last - (first - 1). For example, 10..14 gives 14 - 9 = 5.
        /// Abs keeps the count positive if the indices are reversed.
        /// </summary>
        public int GetOriginalPhotoCount(){
            return Mathf.Abs(lastPhotoIndex - (firstPhotoIndex-1));
        }

        /// <summary>
        /// Length divided by photo count; for example, 40 units over 5 photos gives 8. A count of 0
        /// (when last = first - 1) makes the float division return Infinity or NaN instead of
        /// throwing.
        /// </summary>
        public float GetOriginalPhotoSpacing()
        {
            return GetFlatOriginalLength()/GetOriginalPhotoCount();
        }
        //curennt positions to be used by system from now on.
        public Vector3 GetFlatCurrentStartPosition(){
            var currStartPos = getPhotoPositionAtIndex(displayedFirstPhotoIndex);
            startPosition = currStartPos;
            return new Vector3(currStartPos.x, Height+LegOffset.y, currStartPos.z);
        }

        /// <summary>
        /// Mirror of the start getter: it stores the raw displayed-last position in endPosition and
        /// returns it flattened.
        /// </summary>
        public Vector3 GetFlatCurrentEndPosition(){
             var currEndPos = getPhotoPositionAtIndex(displayedLastPhotoIndex);
             endPosition = currEndPos;
             return new Vector3(currEndPos.x, Height+LegOffset.y, currEndPos.z);
        }
        /// <summary>
        /// Raw displayed position with its own y. Unlike the flat getters, it leaves startPosition
        /// untouched.
        /// </summary>
        public Vector3 GetCurrentStartPosition(){
            var currStartPos = getPhotoPositionAtIndex(displayedFirstPhotoIndex);
            return new Vector3(currStartPos.x, currStartPos.y, currStartPos.z);
        }

        public Vector3 GetCurrentEndPosition(){
             var currEndPos = getPhotoPositionAtIndex(displayedLastPhotoIndex);
            return new Vector3(currEndPos.x, currEndPos.y, currEndPos.z);
        }
        /// <summary>
        /// Calls both flat getters, so it also refreshes startPosition and endPosition.
        /// </summary>
        public Vector3 GetFlatCurrentMidPoint(){
            return (GetFlatCurrentStartPosition() + GetFlatCurrentEndPosition()) * .5f;
        }

        /// <summary>
        /// Horizontal length between the displayed ends. It also refreshes startPosition and
        /// endPosition.
        /// </summary>
        public float GetFlatCurrentLength()
        {
            return Vector3.Distance(GetFlatCurrentStartPosition(), GetFlatCurrentEndPosition());
        }

        /// <summary>
        /// The same inclusive count over the displayed range. For example, 11..13 gives 3.
        /// </summary>
        public int GetCurrentPhotoCount(){
            return Mathf.Abs(displayedLastPhotoIndex - (displayedFirstPhotoIndex-1));
        }

        /// <summary>
        /// Spacing over the trimmed range, with the same zero-count behavior as
        /// GetOriginalPhotoSpacing.
        /// </summary>
        public float GetCurrentPhotoSpacing()
        {
            return GetFlatCurrentLength()/GetCurrentPhotoCount();
        }

        #endregion

        /// <summary>
        /// Moves the start marker back along its local down axis by the scaler's start/end offset.
        /// Returns zero while no start marker exists.
        /// </summary>
        public Vector3 GetStartOffset()
        {
            if (StartEndPoints.StartPoint == null) return Vector3.zero;
            return -Vector3.Normalize(StartEndPoints.StartPoint.transform.up) * ConfigurationFilesLoader.ObjectScaler_Instance.GetStartEndOffset();
        }

        public Vector3 GetEndOffset()
        {
            // With the new triangle displayer the end marker gets no offset, while GetStartOffset
            // still applies one.
            if(ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer){
                return Vector3.zero;
            }
            if (StartEndPoints.EndPoint == null) return Vector3.zero;
            return -Vector3.Normalize(StartEndPoints.EndPoint.transform.up) * ConfigurationFilesLoader.ObjectScaler_Instance.GetStartEndOffset(); // end dot offset
        }

        /// <summary>
        /// Passes the normalized endpoints of this strip and of the given segment to
        /// Math3d.LineLineIntersection and returns that result. It logs a message on every call.
        /// </summary>
        public bool DoesIntersectStrip(Vector3 start, Vector3 end, Vector3 intersectPos)
        {
            Debug.Log("DOES INTERSECT");
            return Math3d.LineLineIntersection(out intersectPos, Vector3.Normalize(startPosition), Vector3.Normalize(start),
                Vector3.Normalize(endPosition), Vector3.Normalize(end));
        }

        #region Init
        /// <summary>
        /// Builds the old-style Vectrosity line only when none exists yet. It picks the color,
        /// shared material and leg offset from legId; any other legId leaves the material null and
        /// LegOffset unchanged. The line itself is created only when the new strip displayers are
        /// off. Then come the preselect number, the shadow and, for single-photo strips, the
        /// single-shot renderer, and finally the displayed range is reset to the full planned
        /// range.
        /// </summary>
        public void InitStrip()
        {
            // Raw planned positions. DisplayStrip later replaces them with the flattened, offset
            // ones.
            var positions = new[] { startPosition, endPosition  };
            Material lineMaterial = null;

            if (flyLine == null)
            {
                switch (legId)
                {
                    case 1:
                        stripColor = Color.blue;
                        lineMaterial = sharedLegOneMaterial;
                        LegOffset = ConfigurationFilesLoader.FlyPlanLoader_Instance.LegBottomOffset;
                        break;
                    case 2:
                        stripColor = Color.red;
                        lineMaterial = sharedLegTwoMaterial;
                        LegOffset = ConfigurationFilesLoader.FlyPlanLoader_Instance.LegMidOffset;
                        break;
                    case 3:
                        stripColor = Color.black;
                        lineMaterial = sharedLegThreeMaterial;
                        LegOffset = ConfigurationFilesLoader.FlyPlanLoader_Instance.LegTopOffset;
                        break;
                }
                if(!ConfigurationFilesLoader.UseNewStripDisplayers){
                flyLine = new VectorLine("Strip id:" + id + ",sectionId:" + sectionId + ",legId:" +legId +",userId:"+ userId,
                    positions, lineMaterial, 1f, LineType.Continuous, Joins.Weld);
                // Each leg gets its own parent. The local position is zeroed after parenting so
                // the line object sits exactly at its parent's origin.
                flyLine.vectorObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsParent(legId));
                flyLine.vectorObject.transform.localPosition = Vector3.zero;
                flyLine.vectorObject.tag = "FlyPlanStrip";
                flyLine.Draw3D();
                }
            }
            if(!ConfigurationFilesLoader.UseNewStripDisplayers){
                InitPreselectNumber();
                InitStripShadow();
            }
            if (!ConfigurationFilesLoader.UseNewSingleShotPhotoDisplayers && isSinglePhotoStrip)InitSingleshot();
            // Set last, after helpers that read only the planned indices. Any earlier trimming of
            // the displayed range is discarded here.
            displayedFirstPhotoIndex = firstPhotoIndex;
            displayedLastPhotoIndex = lastPhotoIndex;
        }

        public void InitStartEndPoints()
        {
            // Delegates marker creation to LinePoints and passes this strip.
            StartEndPoints.InitStartEndPoints(this);
        }

        /// <summary>
        /// Delegates to StripNumber, passing this strip and the vertical offset.
        /// </summary>
        public void InitStripNumbers(float offsetY)
        {
            StripNumbers.InitStripNumbers(this, offsetY);
        }
        /// <summary>
        /// Builds an invisible trigger cube. Its scale is x = colliderScaler, y = 3.1 ×
        /// colliderScaler and z = planned flat length, it is centred at the planned midpoint plus
        /// LegOffset, and LookAt turns its z axis along the strip. Example: scaler 0.2 and length
        /// 50 give scale (0.2, 0.62, 50). With the new strip displayers nothing is built and
        /// colliderObject stays null.
        /// </summary>
        public void InitStripCollider(){
            if (ConfigurationFilesLoader.UseNewStripDisplayers)
            {
                return;
            }
            // Init is only called once. Collider scale is changed otherwise.
            colliderObject =
               UnityEngine.GameObject.CreatePrimitive(PrimitiveType.Cube);
           colliderObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsCollidersParent(legId));
           colliderObject.name = "Strip Collider id:" + id + ",sectionId:" + sectionId + ",legId:" + legId +",userId:"+ userId;
           colliderObject.transform.ResetTransform();
           colliderObject.SetLocalScale(new Vector3(colliderScaler, colliderScaler * 3.1f, GetFlatOriginalLength()));
           colliderObject.SetPosition(GetFlatOriginalMidPoint() + LegOffset);
           colliderObject.transform.LookAt(GetFlatOriginalEndPosition());
           // The renderer is disabled, so the cube only serves as a trigger volume on the strip
           // layer.
           colliderObject.GetComponent<Renderer>().enabled = false;
           colliderObject.layer = _STRIP_LAYER;
           colliderBox = colliderObject.GetComponent<BoxCollider>();
           colliderBox.isTrigger = true;            
        }

        /// <summary>
        /// Instantiates the prefab only while none exists. It places it 0.05 above the planned
        /// midpoint, turned 90° about x to face up, with red text on a white background, then hides
        /// it. The background x scale becomes text length times the prefab's original width; for
        /// example, width 0.3 and text "12" give 0.6.
        /// </summary>
        private void InitPreselectNumber()
        {
            if (preselectNumberObject == null)
            {
                preselectNumberObject = UnityEngine.Object.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.Preselect_SeqNumberPrefab);
                preselectNumberObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsSeqNumbersParent(legId));
                preselectNumberObject.name = "Strip id:" + id + ",sectionId:" + sectionId + ",legId:" + legId + ",userId:"+ userId +"-Seq Number";
                preselectNumberObject.SetLocalPosition(GetFlatOriginalMidPoint() + new Vector3(0, 0.05f, 0));
                preselectNumberObject.SetRotation(Quaternion.Euler(new Vector3(90, 0, 0)));
                //init the number
                preselectNumberObject.GetComponent<TextMesh>().color = Color.red;
                preselectNumberBG = preselectNumberObject.FindChildTransform("Background").gameObject;
                preselectNumberBG.GetComponent<Renderer>().material.color = Color.white;
                // Captured once, so every later rescale multiplies the original width instead of a
                // width that was already scaled.
                initPreselectBGWidth = preselectNumberBG.transform.localScale.x;
                preselectNumberBG.SetLocalScaleX(preselectNumberObject.GetComponent<TextMesh>().text.Length * initPreselectBGWidth);

                preselectNumberObject.SetActive(false);
            }
        }

        private void InitStripShadow()
        {
            // Created once, like the line and the preselect number.
            if (flyLineShadow != null) return;
            // Copy of the planned line, 0.001 below it. DisplayStrip later adds LegOffset to these
            // points.
            var positions = new[] { GetFlatOriginalStartPosition()+ new Vector3(0, -0.001f, 0), GetFlatOriginalEndPosition() + new Vector3 (0, -0.001f, 0) };
            flyLineShadow = new VectorLine("Strip Shadow id:" + id + ",sectionId:" + sectionId + ",legId:" + legId +",userId:"+ userId,
                 positions, ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial, 1f, LineType.Continuous, Joins.Weld);
            // Setting sharedMaterial.color recolors the material asset itself, so every renderer
            // using the loader's LineMaterial shares this black.
            flyLineShadow.vectorObject.GetComponent<Renderer>().sharedMaterial.color = Color.black;
            flyLineShadow.vectorObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsShadowParent(legId));
            flyLineShadow.Draw3D();
        }

		/// <summary>
		/// Creates the single-shot marker 0.025 above the planned midpoint, sized by the planned
		/// flat length.
		/// </summary>
		private void InitSingleshot(){
            if (ConfigurationFilesLoader.UseNewSingleShotPhotoDisplayers)
            {
                return;
            }
            singleShot = new SingleShotRenderer();
            singleShot.CreateSingleShot(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsSingleShotParent(legId), this, GetFlatOriginalMidPoint () + new Vector3 (0, 0.025f, 0), GetFlatOriginalLength ());
		}
        /// <summary>
        /// Runs only when the new strip displayers are on, the reverse of the other Init methods.
        /// It builds a hidden gray background polyline from trackupBackgroundPoints plus two short
        /// hidden tick lines at its ends, and DisplayTrackupBackground shows them later.
        /// trackupBackgroundPoints must hold at least one point, because index 0 is read.
        /// </summary>
        public void InitTrackupLine () {
	        if(!ConfigurationFilesLoader.UseNewStripDisplayers) { return; }
		    //starting strip line
	        trackupLine = new VectorLine(
		        "Trackup Background Line id:" + id + ",sectionId:" + sectionId + ",legId:" + legId +",userId:"+ userId,
		        trackupBackgroundPoints.ToArray(),
		        ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial, 1f, LineType.Continuous, Joins.Fill);
		    // .material gives each trackup line its own material instance, so the gray does not
		    // spread to LineMaterial.
		    trackupLine.vectorObject.GetComponent<Renderer>().material.color = Color.gray;
	        trackupLine.active = false;
	        trackupLine.vectorObject.transform.parent =
		        ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsTrackupBackgrounParent(legId);
	        trackupLine.Draw3D();

	        var startEndLineScale = ConfigurationFilesLoader.TrackupView_Instance.StartEndLineScale;
	        var dir = GetFlatDirection();
	        // Scales x and z by StartEndLineScale and keeps y. For example, direction (100,0,0)
	        // with scale 0.05 gives (5,0,0).
	        var scaledDir = Vector3.Scale(dir, new Vector3(startEndLineScale, 1, startEndLineScale));
	        //start line
	        if (UnityHelper.Distance(trackupBackgroundPoints[0], GetFlatCurrentStartPosition()) <
	            UnityHelper.Distance(trackupBackgroundPoints[0], GetFlatCurrentEndPosition())) {
		        // When the first point lies nearer the current start than the current end, the
		        // list is reversed in place, so the old last point becomes index 0. The two
		        // getters in the test also refresh startPosition and endPosition.
		        trackupBackgroundPoints.Reverse();
	        }
            // The start tick runs from index 0 along +scaledDir, and the end tick below runs from
            // the last point along -scaledDir.
            var trackupStartPoint = trackupBackgroundPoints[0];
            var trackupStartOffsetScaled = trackupStartPoint + scaledDir; 
            trackupStartPoints = new[]{ trackupStartPoint, trackupStartOffsetScaled};
	        trackupStartLine = new VectorLine(
		        "Trackup Background Start Line id:" + id + ",sectionId:" + sectionId + ",legId:" + legId +",userId:" + userId,
		        trackupStartPoints,
		        ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial, 1f, LineType.Continuous, Joins.Fill);
	        trackupStartLine.vectorObject.GetComponent<Renderer>().material.color = Color.gray;
	        trackupStartLine.active = false;
	        trackupStartLine.vectorObject.transform.parent =
		        ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsTrackupBackgrounParent(legId);
            trackupStartLine.Draw3D();
	        //end line
	        var trackupEndPoint = trackupBackgroundPoints[trackupBackgroundPoints.Count - 1];
            var trackupEndOffsetScaled = trackupEndPoint - scaledDir;
            trackupEndPoints = new[]{trackupEndPoint, trackupEndOffsetScaled };
	        trackupEndLine = new VectorLine(
		        "Trackup Background End Line id:" + id + ",sectionId:" + sectionId + ",legId:" + legId +",userId:"+ userId,
		        trackupEndPoints,
		        ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial, 1f, LineType.Continuous, Joins.Fill);
	        trackupEndLine.vectorObject.GetComponent<Renderer>().material.color = Color.gray;
	        trackupEndLine.active = false;
	        trackupEndLine.vectorObject.transform.parent =
		        ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanStripsTrackupBackgrounParent(legId);
	        trackupEndLine.Draw3D();
        }

        /// <summary>
        /// Draws four red VectorPoints, each 0.01 above its spot: at the planned start, the planned
        /// end, and the first and last trackup background points. Each is created with two zero
        /// points and placed by moving its object.
        /// </summary>
        private void InitTestPoints()
        {
            var testStartPointPos = new[] { Vector3.zero, Vector3.zero};
            var testStartPointGO = new VectorPoints("Test Start Point " + id, testStartPointPos, null, 1.0f);
            testStartPointGO.vectorObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanUpdatedPhotosParent((int)legId));
            var offsety = new Vector3(0, 0.01f, 0);
            var lineColor = Color.white;
            testStartPointGO.material = ConfigurationFilesLoader.FlyPlanLoader_Instance.RedMaterial;
            testStartPointGO.vectorObject.transform.position = GetFlatOriginalStartPosition() + offsety;
            testStartPointGO.active = true;
            testStartPointGO.Draw3D();

            var testEndPointPos = new[] { Vector3.zero, Vector3.zero };
            var testEndPointGO = new VectorPoints("Test End Point " + id, testEndPointPos, null, 1.0f);
            testEndPointGO.vectorObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanUpdatedPhotosParent((int)legId));
            testEndPointGO.material = ConfigurationFilesLoader.FlyPlanLoader_Instance.RedMaterial;
            testEndPointGO.vectorObject.transform.position = GetFlatOriginalEndPosition()+ offsety;
            testEndPointGO.active = true;
            testEndPointGO.Draw3D();

            var testStartBGPointPos = new[] {Vector3.zero, Vector3.zero};
            var testStartBGPointGO = new VectorPoints("Test BG Start Point " + id, testStartBGPointPos,null,1.0f);
            testStartBGPointGO.vectorObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanUpdatedPhotosParent((int)legId));
            testStartBGPointGO.material = ConfigurationFilesLoader.FlyPlanLoader_Instance.RedMaterial;
            testStartBGPointGO.vectorObject.transform.position = trackupBackgroundPoints[0]+offsety;
            testStartBGPointGO.active = true;
            testStartBGPointGO.Draw3D();

            var testEndBGPointPos = new[] {Vector3.zero, Vector3.zero};
            var testEndBGPointGO = new VectorPoints("Test BG End Point " + id, testEndBGPointPos, null, 1.0f);
            testEndBGPointGO.vectorObject.transform.SetParent(ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanUpdatedPhotosParent((int)legId));
            testEndBGPointGO.material = ConfigurationFilesLoader.FlyPlanLoader_Instance.RedMaterial;
            testEndBGPointGO.vectorObject.transform.position = trackupBackgroundPoints[trackupBackgroundPoints.Count - 1] + offsety;
            testEndBGPointGO.active = true;
            testEndBGPointGO.Draw3D();
        }

        private void DisplayPsuSingleStrip(){
            // Returns unless the job is a PSU job and this strip is a single-photo strip.
            if (!FlyPlanLoader.globBoolRecord.is_PSU_job) return;
            if (!isSinglePhotoStrip) return;

            var stripSeqNum = firstPhotoIndex + 1;

            if(FlyPlanLoader.boolRecord.show_flown_PSU){

                if(alreadyAccepted){
                }else if(alreadyFlown){
                }
            }else{ //hideFlownPSU
                if(required){
                    if(rejectedSingleStrip){
                    }
                }else{
                }
            }
        }
        #endregion

        #region Show/Hide
        /// <summary>
        /// Refreshes the old-style line. UpdateLegOrder first sets LegOffset and moves the end
        /// markers. The line then goes to the displayed ends plus LegOffset, while the shadow stays
        /// on the planned ends, so a trimmed strip shows its original extent beneath. Hidden strips
        /// deactivate the line instead of drawing it. Once flyLine exists, flyLineShadow and
        /// colliderObject must exist too.
        /// </summary>
        private void DisplayStrip()
        {
		    UpdateLegOrder();
		    if (flyLine == null) return;
            var line = new[] { GetFlatCurrentStartPosition() + LegOffset, GetFlatCurrentEndPosition() + LegOffset };

            flyLine.points3 = line;
            flyLine.vectorObject.transform.localPosition = Vector3.zero;
            if (!show) flyLine.active = false;
            else flyLine.Draw3D();

            var shadowPositions = new[] { GetFlatOriginalStartPosition() + LegOffset + new Vector3(0, -0.001f, 0), GetFlatOriginalEndPosition() + LegOffset + new Vector3(0, -0.001f, 0)  };
            flyLineShadow.points3 = shadowPositions;
            flyLineShadow.Draw3D();

            //we need to update collider
            colliderObject.SetLocalScale(new Vector3(colliderScaler, colliderScaler * 3.1f, GetFlatCurrentLength()));
            // Centred on the displayed midpoint. That call also refreshes startPosition and
            // endPosition.
            colliderObject.SetPosition(GetFlatCurrentMidPoint() + LegOffset);
        }

        /// <summary>
        /// Walks every planned photo. A tick is enabled only when enabled is true and the photo's
        /// id lies inside the displayed range, and each photo then redraws at the given width.
        /// </summary>
        private void DisplayStripPhotoTicks(bool enabled, float linewidth)
        {
            for (var i = firstPhotoIndex; i <= lastPhotoIndex; i++)
            {
                var photo = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i]; //*ATT:CHANGED
                if (photo.id >= displayedFirstPhotoIndex && photo.id <= displayedLastPhotoIndex && enabled) photo.IsDisablePhotoTick = false;
                else photo.IsDisablePhotoTick = true;
                photo.SetNormalView(linewidth);
            }
        }

        /// <summary>
        /// Clamps the width to 0.1–0.7; for example, 1.2 becomes 0.7. It draws the background line,
        /// then activates only the tick line at the end nearer the current SelectLineHitPoint; a
        /// tie picks the end line. InitTrackupLine must have run first.
        /// </summary>
        public void DisplayTrackupBackground(float linewidth) {
	        linewidth = Mathf.Clamp(linewidth, 0.1f, 0.7f);
	        trackupLine.active = true;
	        trackupLine.lineWidth = linewidth;
	        trackupLine.points3 = trackupBackgroundPoints.ToArray();
	        trackupLine.Draw3D();

	        var frontPos = trackupBackgroundPoints[0];
	        var backPos = trackupBackgroundPoints[trackupBackgroundPoints.Count - 1];
	        var distanceFromPointOnLineToFrontPos =
		        UnityHelper.Distance(frontPos, ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectLineHitPoint);
	        var distanceFromPointOnLineToBackPos =
		        UnityHelper.Distance(backPos, ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectLineHitPoint);
	        if (distanceFromPointOnLineToFrontPos < distanceFromPointOnLineToBackPos) {
		        trackupStartLine.active = true;
		        trackupStartLine.lineWidth = linewidth;
		        trackupStartLine.points3 = trackupStartPoints;
		        trackupStartLine.Draw3D();
	        } else {
		        trackupEndLine.active = true;
		        trackupEndLine.lineWidth = linewidth;
		        trackupEndLine.points3 = trackupEndPoints;
		        trackupEndLine.Draw3D();
	        }
        }

        /// <summary>
        /// Deactivates the background and both tick lines without redrawing them.
        /// </summary>
        public void HideTrackupBackground() {
	        trackupLine.active = false;
	        trackupStartLine.active = false;
	        trackupEndLine.active = false;
        }

        /// <summary>
        /// legOrder 1, 2 and 3 place the leg 0.2 below, 0.1 below or at the base height. Any other
        /// value keeps the current LegOffset. The end markers are moved right after.
        /// </summary>
        public void UpdateLegOrder()
        {
            switch (legOrder)
            {
                case 1:
                    LegOffset = new Vector3(0, - 0.2f, 0);
                    break;
                case 2:
                    LegOffset = new Vector3(0, - 0.1f, 0);
                    break;

                case 3:
                    LegOffset = Vector3.zero;
                    break;
            }
            UpdateEndPoints();
        }
        /// <summary>
        /// Same as DisplayStrip, but public.
        /// </summary>
        public void UpdateStrip()
        {
            DisplayStrip();
        }

        /// <summary>
        /// Does nothing until both markers exist. For hidden strips both markers are deactivated.
        /// For visible strips they are only moved to the displayed ends plus their offsets and
        /// LegOffset; they are not reactivated.
        /// </summary>
        public void UpdateEndPoints()
        {
            if(StartEndPoints.StartPoint != null && StartEndPoints.EndPoint != null)
            {
                if (!show)
                {
                    StartEndPoints.StartPoint.SetActive(false);
                    StartEndPoints.EndPoint.SetActive(false);
                }
                else
                {
                    var start = GetFlatCurrentStartPosition() + GetStartOffset() + LegOffset;
                    StartEndPoints.StartPoint.transform.position = start;
                    var end = GetFlatCurrentEndPosition() + GetEndOffset() + LegOffset;
                    StartEndPoints.EndPoint.transform.position = end;
                }
            }
        }

        /// <summary>
        /// Redraws the strip, then refreshes ticks only for the selected strip or while no run has
        /// started. Ticks are enabled unless the loader's IsResetTicks is set.
        /// </summary>
        public void UpdateStripAndTicks(float photoWidth)
        {
            DisplayStrip();

	        if (ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip == this ||
	            !ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted) {
		        // This section is finally reached when someone clicks on a strip 
		        // but is not accessible for other scenarios, but now does. Thats what we want.
		        // When an end point is selected or some other stuff
		        DisplayStripPhotoTicks(!ConfigurationFilesLoader.FlyPlanLoader_Instance.IsResetTicks, photoWidth);
            }
        }
        /// <summary>
        /// Sets the widths (the shadow at half), redraws the line and shadow, and for single-photo
        /// strips using the old single-shot display rescales the single-shot marker.
        /// </summary>
        public void ScaleStripLineWidth(float width)
        {
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            SetLineWidth(width);
            flyLine.Draw3D();
            flyLineShadow.Draw3D();

            if(ConfigurationFilesLoader.UseNewSingleShotPhotoDisplayers){
                return;
            }

            if (isSinglePhotoStrip)
            {
                singleShot.UpdateSingleShot(width);
            }
        }

        /// <summary>
        /// Here y equals scaler, unlike the 3.1 ratio used by InitStripCollider and DisplayStrip.
        /// The next DisplayStrip restores that ratio from the stored colliderScaler.
        /// </summary>
        public void ScaleCollider (float scaler) {
            if (colliderObject != null) {
                colliderObject.SetLocalScale (new Vector3 (scaler, scaler, GetFlatCurrentLength()));
            }
            colliderScaler = scaler;
        }

        /// <summary>
        /// Puts both markers at the displayed ends plus their offsets, then shifts y by -offsetY +
        /// LegOffset.y, on top of the LegOffset.y already in the flat position. Example ignoring
        /// the marker offset: Height 0, LegOffset.y -0.2 and offsetY 0.1 give -0.2 - 0.1 - 0.2 =
        /// -0.5. Preselect mode lifts them by preselectOffset. The y scale is half of x, and the
        /// colliders stay (2, 2, 0.2) in local units.
        /// </summary>
        public void ScaleStripEndPoints(float scale, float offsetY)
        {
            if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer) return;
            StartEndPoints.StartPoint.transform.position = GetFlatCurrentStartPosition() + GetStartOffset();
            StartEndPoints.StartPoint.transform.SetPositionY(StartEndPoints.StartPoint.transform.position.y - offsetY + LegOffset.y);
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsPreselectActive)
            {
                StartEndPoints.StartPoint.transform.position += preselectOffset;
            }
            // The z scale is kept as it is.
            StartEndPoints.StartPoint.transform.localScale = new Vector3(scale, scale * 0.5f, StartEndPoints.StartPoint.transform.localScale.z);
            StartEndPoints.StartCollider.size = new Vector3(2, 2, 0.2f);
            StartEndPoints.EndPoint.transform.position = GetFlatCurrentEndPosition() + GetEndOffset();
            StartEndPoints.EndPoint.transform.SetPositionY(StartEndPoints.EndPoint.transform.position.y - offsetY + LegOffset.y);
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsPreselectActive)
            {
                StartEndPoints.EndPoint.transform.position += preselectOffset;
            }
            StartEndPoints.EndPoint.transform.localScale = new Vector3(scale, scale * 0.5f, StartEndPoints.EndPoint.transform.localScale.z);
            StartEndPoints.EndCollider.size = new Vector3 (2, 2, 0.2f);
        }

        /// <summary>
        /// Each number sits beyond its end along the flat strip direction by numberOffset × scale.
        /// For example, numberOffset 2 and scale 0.5 put the numbers 1 unit before the start and 1
        /// unit after the end. A zero direction normalizes to zero, leaving the numbers on the
        /// ends. y is shifted by -offsetY + LegOffset.y, and the x/y scale is scale × scaler.
        /// </summary>
        public void ScaleStripNumbers(float scale, float scaler, float numberOffset, float offsetY)
        {
            StripNumbers.StartNumber.transform.position = GetFlatOriginalStartPosition() - Vector3.Normalize(GetFlatDirection()) * numberOffset * scale;
            StripNumbers.StartNumber.transform.SetPositionY(StripNumbers.StartNumber.transform.position.y - offsetY + LegOffset.y);
            StripNumbers.StartNumber.transform.localScale = new Vector3 (scale * scaler, scale * scaler, StripNumbers.StartNumber.transform.localScale.z);

            StripNumbers.EndNumber.transform.position = GetFlatOriginalEndPosition() + Vector3.Normalize(GetFlatDirection()) * numberOffset * scale;
            StripNumbers.EndNumber.transform.SetPositionY(StripNumbers.EndNumber.transform.position.y - offsetY + LegOffset.y);
            StripNumbers.EndNumber.transform.localScale = new Vector3(scale*scaler, scale * scaler, StripNumbers.EndNumber.transform.localScale.z);
        }

        //scale the number shown in preselect mode
        public void ScalePreselectNumber(float scale)
        {
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            preselectNumberObject.SetLocalScale(new Vector3(scale, scale, scale));
            // The background is rebuilt from the original width times the current text length, so
            // a changed number of digits is picked up here.
            preselectNumberBG.SetLocalScaleX(preselectNumberObject.GetComponent<TextMesh>().text.Length * initPreselectBGWidth);
        }

        // set the strip's sequence number in preselect mode
        public void SetPreselectNumber(int num)
        {
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            // Moves the number to 0.3 above the planned midpoint, higher than the 0.05 used at
            // creation.
            preselectNumberObject.GetComponent<TextMesh>().text = num.ToString();
            preselectNumberObject.SetLocalPosition(GetFlatOriginalMidPoint() + new Vector3(0, 0.3f, 0));
        }
		/// <summary>
		/// Applies the overview color and the width, and sets the line points to the flat displayed
		/// ends without LegOffset, but does not call Draw3D. The shadow is shown only when the
		/// displayed range differs from the planned one.
		/// </summary>
		public void SetNormalView(float linewidth){
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            //set line color 
			SetLineColor(lineColorInOverview);
			SetLineWidth(linewidth);
			var start = GetFlatCurrentStartPosition();
			var end = GetFlatCurrentEndPosition();
            var startEndPoints = new[]{start, end};
			flyLine.points3 = startEndPoints;
			if(!show){flyLine.active = false;}
			else{
				flyLine.active = true;
			}
			if(firstPhotoIndex != displayedFirstPhotoIndex || lastPhotoIndex != displayedLastPhotoIndex){
				flyLineShadow.active = true;
			}else{
				flyLineShadow.active = false;
			}
		}

        /// <summary>
        /// Colors the line with lineColorInTrackup, then activates and redraws it with no show
        /// check, so hidden strips appear too.
        /// </summary>
        public void SetTrackupView(Color color, float linewidth){
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            SetLineColor(lineColorInTrackup);
            SetLineWidth(linewidth);
            flyLine.active = true;
            flyLine.Draw3D();
        }

        public void SetLineColor(Color color){
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            // .material gives this line its own material instance, so other lines using the same
            // shared leg material keep their color.
            flyLine.vectorObject.GetComponent<Renderer>().material.color = color;
        }

		/// <summary>
		/// Same as SetLineColor with lineColorInOverview.
		/// </summary>
		public void SetLineOverviewColor(){
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
			flyLine.vectorObject.GetComponent<Renderer> ().material.color = lineColorInOverview;
		}
        /// <summary>
        /// The shadow is always half the line width; for example, 2 gives 1.
        /// </summary>
        public void SetLineWidth(float width)
        {
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            flyLine.lineWidth = width;
            flyLineShadow.lineWidth = width * .5f;
        }

        public void EnableStrip(bool enable)
        {
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            // A hidden strip is turned off whatever is asked.
            if (!show) enable = false;

            flyLine.active = enable;
        }

        /// <summary>
        /// Stores the request in the static stripCollidersEnabled, then overrides it. Adjust-line
        /// mode or a hidden strip forces it off. Otherwise the collider is forced on when end-point
        /// colliders are off and run selection is active, or when a run sequence is active, because
        /// &amp;&amp; binds before ||. In every other case the request stands, and without a
        /// collider box nothing changes.
        /// </summary>
        public void EnableStripCollider(bool enable)
        {
            stripCollidersEnabled = enable;
           
	        if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine || !show) {
		        enable = false;
	        } else if ((!ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine && 
	            // This part is designed to go to the else if part when strip is clicked.
	            !endPointCollidersEnabled && RunSelectButtonScript.Instance.IsRunSelection || SequenceButtonScript.isRunSequence)) {
		        enable = true;
	        }
	        if (colliderBox != null) colliderBox.enabled = enable;
        }

        public void EnableStripPhotoTickColliders(bool enable)
        {
            // Hidden strips disable the colliders of every planned photo from firstPhotoIndex to
            // lastPhotoIndex, trimmed or not.
            if (!show) enable = false;

            for (var i = firstPhotoIndex; i <= lastPhotoIndex; i++)
            {
                var photo = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i]; //*ATT:CHANGED
                photo.EnablePhotoTickCollider(enable);
            }
        }

        public void EnableEndPoints(bool enable)
        {
            if(ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer){
                enable = false;
                return;
            }
            // Both markers follow enable, forced off for hidden strips. Both markers must exist at
            // this point.
            if (!show) enable = false;

            StartEndPoints.StartPoint.SetActive(enable);
            StartEndPoints.EndPoint.SetActive(enable);
        }

        /// <summary>
        /// Needs StartNumber and EndNumber from InitStripNumbers. The StripNumbers field itself
        /// starts non-null.
        /// </summary>
        public void EnableStripNumbers(bool enable)
        {
            if(StripNumbers !=  null)
            {
                StripNumbers.StartNumber.SetActive(enable);
                StripNumbers.EndNumber.SetActive(enable);
            }
        }
        public void EnableEndPointColliders(bool enable)
        {
                // The static flag stores the request before the hidden-strip override, so
                // EnableStripCollider sees what was asked.
                endPointCollidersEnabled = enable;
                if (!show) enable = false;
                StartEndPoints.StartCollider.enabled = enable;
                StartEndPoints.EndCollider.enabled = enable;
        }

        public void EnableStripShadow(bool enable)
        {
            // Safe to call before InitStrip or under the new displayers, since the shadow may not
            // exist then.
            if(flyLineShadow != null)
            {
                flyLineShadow.active = enable;
            }
        }

        public void EnableSeqNumber(bool enable)
        {
            // A hidden strip keeps its number off.
            if (!show) enable = false;
            if(ConfigurationFilesLoader.UseNewStripDisplayers){
                return;
            }
            preselectNumberObject.SetActive (enable);
        }

        public bool IsSeqNumberEnabled()
        {
            // activeSelf reflects only this object's own flag, not whether its parents are active.
            return preselectNumberObject.activeSelf;
        }

        public void EnableSingleShot(bool enable)
        {
            if(ConfigurationFilesLoader.UseNewSingleShotPhotoDisplayers){
                return;
            }
            // singleShot exists only for single-photo strips built by InitSingleshot.
            singleShot.EnableSingleShot(enable);
        }

        //set sequence number end point enabled: hide green end, show the red end
        public void EnableSeqEndPoint()
        {
            if(ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer){
                return;
            }
            // The on end's sub-mesh gets BottomMaterial and the other end's gets TopMaterial. If
            // photoOnIndex matches neither end, the materials stay as they were. Both markers are
            // then placed at their ends raised by preselectOffset.
            if (photoOnIndex == displayedFirstPhotoIndex)
            {
                StartEndPoints.StartSubMesh.GetComponent<Renderer>().sharedMaterial = StartEndPoints.BottomMaterial;
                StartEndPoints.EndSubMesh.GetComponent<Renderer>().sharedMaterial = StartEndPoints.TopMaterial;
            } else if (photoOnIndex == displayedLastPhotoIndex){
                StartEndPoints.StartSubMesh.GetComponent<Renderer>().sharedMaterial = StartEndPoints.TopMaterial;
                StartEndPoints.EndSubMesh.GetComponent<Renderer>().sharedMaterial = StartEndPoints.BottomMaterial;
            }

            StartEndPoints.StartPoint.SetLocalPosition(GetFlatCurrentStartPosition() + GetStartOffset() + LegOffset + preselectOffset);
            StartEndPoints.EndPoint.SetLocalPosition(GetFlatCurrentEndPosition() + GetEndOffset() + LegOffset + preselectOffset);
        }

        public void DisableSeqEndPoints()
        {
            if(ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer){
                return;
            }
            // Both markers get bottom material with a top sub-mesh, dropping any on/off marking,
            // and take the same raised positions as in EnableSeqEndPoint.
            StartEndPoints.StartPoint.GetComponent<Renderer>().sharedMaterial  = StartEndPoints.BottomMaterial;
            StartEndPoints.StartSubMesh.GetComponent<Renderer>().sharedMaterial = StartEndPoints.TopMaterial;
            StartEndPoints.EndPoint.GetComponent<Renderer>().sharedMaterial = StartEndPoints.BottomMaterial;
            StartEndPoints.EndSubMesh.GetComponent<Renderer>().sharedMaterial = StartEndPoints.TopMaterial;
            StartEndPoints.StartPoint.SetLocalPosition(GetFlatCurrentStartPosition() + GetStartOffset() + LegOffset + preselectOffset);
            StartEndPoints.EndPoint.SetLocalPosition(GetFlatCurrentEndPosition() + GetEndOffset() + LegOffset + preselectOffset);
        }
        #endregion

        #region Query, toString & static helper methods

        /// <summary>
        /// Prints the stored startPosition and endPosition, which reflect the last GetFlatCurrent…
        /// call.
        /// </summary>
        public override String ToString()
        {
            var info = string.Empty;
            info += "Strip " + id + "-" + sectionId + "-" + legId + " (" + sequenceNumber + "): [" + startPosition.x + "," +
                    startPosition.y + "," + startPosition.z + "] --> [" + endPosition.x + "," + endPosition.y + "," + endPosition.z + "] ";
            return info;
        }
		public String ToString_short()
		{
			var info = string.Empty;
			info += "Strip " + id + "-" + sectionId + "-" + legId + " (" + sequenceNumber + ")";
			return info;
		}
        /// <summary>
        /// Calls the flat current getters six times, and each call rewrites startPosition and
        /// endPosition.
        /// </summary>
        public string Details()
        {
            var info = string.Empty;
            info += "Strip id:" + id + "-secid:" +sectionId + "-legid:" + legId + "-seqnum:" + sequenceNumber
				 + ": [" + GetFlatCurrentStartPosition().x + "," + GetFlatCurrentStartPosition().y + "," + GetFlatCurrentStartPosition().z
                 + "] --> [" + GetFlatCurrentEndPosition().x + "," + GetFlatCurrentEndPosition().y + "," + GetFlatCurrentEndPosition().z + "] ";
            return info;
        }

        /// <summary>
        /// Reverses the collider name built in InitStripCollider. Example: "Strip Collider
        /// id:5,sectionId:2,legId:1,userId:9" loses the prefix, "id:", the three key names and the
        /// commas, leaving "5:2:1:9", which splits into "5", "2", "1" and "9". Replace is
        /// case-sensitive, so "id:" does not match inside "sectionId:".
        /// </summary>
        public static string[] GetStripColliderInfo(string stripname)
        {
            var info = stripname.Replace("Strip Collider ", string.Empty).Replace("id:", string.Empty).Replace("sectionId", string.Empty).Replace("legId", string.Empty).Replace("userId", string.Empty).Replace(",", string.Empty);
            return info.Split(':');
        }
        public static string[] GetStripListItemInfo(string labelname)
        {
            var info = labelname.Replace("id:", string.Empty).Replace("sId", string.Empty).Replace("lId", string.Empty).Replace("uId", string.Empty).Replace(",", string.Empty);
            return info.Split(':');
        }
        #endregion
    }
}
