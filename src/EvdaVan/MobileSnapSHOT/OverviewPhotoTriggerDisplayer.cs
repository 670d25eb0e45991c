/*
 * Draws each flight-plan photo position as a small flat square marker with a coloured border,
 * sized to stay a fixed number of millimetres on screen in the orthographic top-down view. Init
 * runs once and builds a tiny colour-atlas texture per run category, a set of shared meshes whose
 * UVs pick one atlas cell, and an inactive template object that markers are cloned from. Each
 * frame, Update hides the markers in track-up or perspective views. Otherwise it rescales the
 * shared meshes when the camera zoom changes, then gives photo positions a run category, material
 * and mesh according to the public change flags and the last-run index range held by the
 * flight-plan loader. Markers live under two parent objects, one for the current session and one
 * for previous sessions, and are deactivated rather than destroyed.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class OverviewPhotoTriggerDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Border colours, one per run category; initMaterial puts each into the whole bottom row
        /// of that category's texture.
        /// </summary>
        private		Color32		borderColorForCurrentRun;
        private		Color32		borderColorForPreviousRun;
        private		Color32		borderColorForEarlierRuns;
        private		Color32		borderColorForPreviousSessions;

        /// <summary>
        /// Fill colours for the current run; each becomes one top-row cell of the current-run
        /// texture, in the order regular, marked, flagged, steady track, matching fill indices 1 to
        /// 4 in initFilledMesh.
        /// </summary>
        private		Color32		regularFillColorForCurrentRun;
        private		Color32		markedFillColorForCurrentRun;
        private		Color32		flaggedFillColorForCurrentRun;
        private		Color32		steadyTrackFillColorForCurrentRun;

        private		Color32		regularFillColorForPreviousRun;
        private		Color32		markedFillColorForPreviousRun;
        private		Color32		flaggedFillColorForPreviousRun;
        private		Color32		steadyTrackFillColorForPreviousRun;

        private		Color32		regularFillColorForEarlierRuns;
        private		Color32		markedFillColorForEarlierRuns;
        private		Color32		flaggedFillColorForEarlierRuns;
        private		Color32		steadyTrackFillColorForEarlierRuns;
        
        /// <summary>
        /// Previous sessions have a single fill colour, which initMaterials repeats into all four
        /// fill cells, so any fill index gives the same colour.
        /// </summary>
        private		Color32		regularFillColorForPreviousSessions;

        /// <summary>
        /// One material per run category. The category's colours live in its texture, so the run
        /// type is chosen by material and the flag state by mesh.
        /// </summary>
        private		Material	materialForCurrentRun;
        private		Material	materialForPreviousRun;
        private		Material	materialForEarlierRuns;
        private		Material	materialForPreviousSessions;
        
        /// <summary>
        /// These meshes differ only in the UVs of their inner square; their geometry is identical
        /// and updateMeshes rewrites it for all of them together.
        /// </summary>
        private		Mesh	regularFilledMeshForCurrentRun;
        private		Mesh	markedFilledMeshForCurrentRun;
        private		Mesh	flaggedFilledMeshForCurrentRun;
        private		Mesh	steadyTrackFilledMeshForCurrentRun;
        
        private		Mesh	regularFilledMeshForPreviousRun;
        private		Mesh	markedFilledMeshForPreviousRun;
        private		Mesh	flaggedFilledMeshForPreviousRun;
        private		Mesh	steadyTrackFilledMeshForPreviousRun;
        
        private		Mesh	regularFilledMeshForEarlierRuns;
        private		Mesh	markedFilledMeshForEarlierRuns;
        private		Mesh	flaggedFilledMeshForEarlierRuns;
        private		Mesh	steadyTrackFilledMeshForEarlierRuns;
        
        private		Mesh	regularFilledMeshForPreviousSessions;

        /// <summary>
        /// Shared vertex buffer: 0-3 are the inner square corners, 4-7 the outer border corners,
        /// and 8-11 copies of 0-3 that carry the fill UVs. Meshes copy it on assignment, so edits
        /// here only take effect once it is reassigned to every mesh.
        /// </summary>
        private		Vector3[]	meshVertices;

        /// <summary>
        /// Refreshed from the camera controller at the start of every Update and read by
        /// updateBasedOnCameraZoom.
        /// </summary>
        private		Camera currentCamera = null;

        /// <summary>
        /// Set when the world-space square size changes; Update then rebuilds the mesh vertices
        /// once and clears it.
        /// </summary>
        private		bool	sizeChanged = false;

                    // 2mm is actual 0.16Nmile.
        private		float	squareSizeInMm;
        /// <summary>
        /// World-unit versions of the millimetre sizes, computed from the current camera; both stay
        /// zero until the first zoom check.
        /// </summary>
        private		float	squareSize;
        private		float 	borderLineWidthInMm;
        private		float 	borderLineWidth;

        // Flags for collecting needed actions to process the changed photo trigger gameObjects.
        public	bool	photoTriggerGosNeedUpdate = false;
        /// <summary>
        /// Update clears each of these two flags before its walk over the photo list, and acts on
        /// them only in top-down view.
        /// </summary>
        public	bool	newPhotoTriggerGosAdded = false;
        public	bool	lastRunIndicesChanged = false;
        /// <summary>
        /// Highest key already classified into earlier runs; the last-run walk in Update stops when
        /// it reaches a key at or below it.
        /// </summary>
        private	int		lastOldRunsTriggerIndex;

        /// <summary>
        /// Inactive prototype that every marker is cloned from, so clones also start inactive.
        /// </summary>
        private		GameObject		templateGo = null;
        /// <summary>
        /// Parents for the markers: toggling one shows or hides all of its markers at once.
        /// Previous-session markers are moved under the second one.
        /// </summary>
        private		GameObject		currentSessionTriggerParentGo = null;
        private		GameObject		previousSessionTriggerParentGo = null;
        /// <summary>
        /// Holder of the track-up markers, looked up by path in Init; Update shows it only while
        /// the session markers are hidden.
        /// </summary>
        private		GameObject		trackupTriggerParentGo = null;        

        /// <summary>
        /// Camera aspect and orthographic size recorded at the last size change; the zero start
        /// values force the first zoom check to compute sizes.
        /// </summary>
        private		float	previousCameraAspect = 0.0f;
        private		float	previousCameraOrthoSize = 0.0f;

        //////////////////////////////////
        private void initColors()
        {
            // Must run before initMaterials, which copies these values into textures. Alpha is set
            // to 255, but the textures are RGB24, so it is dropped.
            borderColorForCurrentRun             = new	Color32(0,			0,			255,		255);
            regularFillColorForCurrentRun        = new	Color32(0,			0,			255,		255);
            markedFillColorForCurrentRun         = new	Color32(0,			255,		255,		255);
            flaggedFillColorForCurrentRun        = new	Color32(192,		0,			0,			255);
            steadyTrackFillColorForCurrentRun    = new	Color32(255,		128,		0,			255);

            borderColorForPreviousRun            = new	Color32(0,			128,		0,			255);
            regularFillColorForPreviousRun       = new	Color32(0,			192,		0,			255);
            markedFillColorForPreviousRun        = new	Color32(0,			255,		255,		255);
            flaggedFillColorForPreviousRun       = new	Color32(192,		0,			0,			255);
            steadyTrackFillColorForPreviousRun   = new	Color32(255,		128,		0,			255);

            borderColorForEarlierRuns            = new	Color32(255,		0,			255,		255);
            regularFillColorForEarlierRuns       = new	Color32(255,		255,		255,		255);
            markedFillColorForEarlierRuns        = new	Color32(0,			255,		255,		255);
            flaggedFillColorForEarlierRuns       = new	Color32(192,		0,			0,			255);
            steadyTrackFillColorForEarlierRuns   = new	Color32(255,		128,		0,			255);

            borderColorForPreviousSessions       = new	Color32(0,			128,		0,			255);
            regularFillColorForPreviousSessions  = new	Color32(255,		255,		255,		255);
        }
        
        
        /// <summary>
        /// Builds a 4x2 point-filtered texture used as a colour atlas. SetPixels32 fills rows from
        /// the bottom, so pixels 0-3 form the lower row, all in the border colour, and pixels 4-7
        /// form the upper row with the four fill colours left to right. With point filtering, a UV
        /// inside a cell returns exactly that cell's colour, with no blending from its neighbours.
        /// </summary>
        private Material initMaterial(Color32 borderColor, Color32 fillColor1, Color32 fillColor2, Color32 fillColor3, Color32 fillColor4)
        {
            const int		textureWidth		=	2;
            const int		textureHeight		=	2;
            const int		numTextures			=	4;

            // Create the sample images for the various states.  This is kept here to keep all the picture initializations in one place.
            Color32[]	combinedPhotoTriggers = new Color32[ textureHeight * numTextures ];

            combinedPhotoTriggers[0] = borderColor;
            combinedPhotoTriggers[1] = borderColor;
            combinedPhotoTriggers[2] = borderColor;
            combinedPhotoTriggers[3] = borderColor;
            
            combinedPhotoTriggers[4] = fillColor1;
            combinedPhotoTriggers[5] = fillColor2;
            combinedPhotoTriggers[6] = fillColor3;
            combinedPhotoTriggers[7] = fillColor4;

            Texture2D	combinedPhotoTriggersImg = new Texture2D( numTextures, textureHeight, TextureFormat.RGB24, false, false );

            combinedPhotoTriggersImg.filterMode	= FilterMode.Point;
            combinedPhotoTriggersImg.SetPixels32( combinedPhotoTriggers );
            combinedPhotoTriggersImg.Apply();
                                                                                           
            // The unlit shader shows the texture colour regardless of scene lighting.
            return new Material( Shader.Find( "Unlit/Texture" ) ){ mainTexture = combinedPhotoTriggersImg };
        }       
        
        private void initMaterials()
        {
            materialForCurrentRun = initMaterial(borderColorForCurrentRun, regularFillColorForCurrentRun, markedFillColorForCurrentRun, flaggedFillColorForCurrentRun, steadyTrackFillColorForCurrentRun);
            materialForPreviousRun = initMaterial(borderColorForPreviousRun, regularFillColorForPreviousRun, markedFillColorForPreviousRun, flaggedFillColorForPreviousRun, steadyTrackFillColorForPreviousRun);
            materialForEarlierRuns = initMaterial(borderColorForEarlierRuns, regularFillColorForEarlierRuns, markedFillColorForEarlierRuns, flaggedFillColorForEarlierRuns, steadyTrackFillColorForEarlierRuns);
            materialForPreviousSessions = initMaterial(borderColorForPreviousSessions, regularFillColorForPreviousSessions, regularFillColorForPreviousSessions, regularFillColorForPreviousSessions, regularFillColorForPreviousSessions);
        }
        
        /// <summary>
        /// Builds one marker mesh from the shared vertex layout. fillColorIndex 1-4 selects which
        /// top-row atlas cell the inner square samples; any other value gives the border colour.
        /// </summary>
        private void initFilledMesh( int fillColorIndex, ref Mesh mesh, Vector3[] vertices )
        {        	
            mesh = new Mesh();
            Vector2[]	filledUVs = new Vector2[ 12 ];

            // UV (0,0) lies in the lower-left atlas cell, which holds the border colour in every
            // material, so all eight ring vertices draw in the border colour.
            for ( int i = 0; i < 8; i++ )
            filledUVs[i]	=	Vector2.zero;

            Vector2		photoTriggerColor;
            // U is the centre of cell k-1 and V the centre of the upper row. For index 3, u =
            // 0.125 + 0.5 = 0.625 and v = 0.625, which samples the third fill colour.
            switch ( fillColorIndex )
            {
                case 1: {
                    photoTriggerColor		=	new Vector2( 0.25f * 0.5f,         0.5f + 0.25f * 0.5f );
                    break;
                }
                case 2: {
                    photoTriggerColor		=	new Vector2( 0.25f * 0.5f + 0.25f, 0.5f + 0.25f * 0.5f );
                    break;
                }
                case 3: {
                    photoTriggerColor		=	new Vector2( 0.25f * 0.5f + 0.50f, 0.5f + 0.25f * 0.5f );
                    break;
                }
                case 4: {
                    photoTriggerColor		=	new Vector2( 0.25f * 0.5f + 0.75f, 0.5f + 0.25f * 0.5f );
                    break;
                }
                default: {
                    photoTriggerColor		=	new Vector2( 0.0f, 0.0f );
                    break;
                }
            }

            // Vertices 8-11 sit at the same positions as 0-3 but need their own UVs, because a
            // vertex carries only one UV; this is why the inner corners are duplicated.
            for ( int i = 8; i < 12; i++ )
            filledUVs[i]	=	photoTriggerColor;
            
            // The first eight rows fill the border ring between inner corners 0-3 and outer
            // corners 4-7; the last two fill the inner square from 8-11. Each triangle is listed
            // in both windings, so the flat marker is drawn whichever side faces the camera.
            int[]		FilledTriangles = new int[] { 4, 1, 0, 0, 1, 4,
                                                      4, 5, 1, 1, 5, 4,
                                                      1, 5, 6, 6, 5, 1,
                                                      2, 1, 6, 6, 1, 2,
                                                      3, 2, 6, 6, 2, 3,
                                                      3, 6, 7, 7, 6, 3,
                                                      3, 4, 0, 0, 4, 3,
                                                      4, 3, 7, 7, 3, 4,
                                                      8, 9, 10, 10, 9, 8,
                                                      8, 10, 11, 11, 10, 8 };
            
            // When called from initFilledMeshes the vertices are still all zero, so the mesh is
            // degenerate until updateMeshes sets real positions.
            mesh.vertices	=	vertices;                
            mesh.uv	   	    =	filledUVs;
            mesh.triangles	=	FilledTriangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Creates the shared vertex buffer and the thirteen meshes. The index passed selects the
        /// fill cell, and the material assigned later decides which category's colours that cell
        /// holds.
        /// </summary>
        private void initFilledMeshes()
        {
            meshVertices = new Vector3[ 12 ];

            initFilledMesh( 1, ref regularFilledMeshForCurrentRun, meshVertices );
            initFilledMesh( 2, ref markedFilledMeshForCurrentRun, meshVertices );
            initFilledMesh( 3, ref flaggedFilledMeshForCurrentRun, meshVertices );
            initFilledMesh( 4, ref steadyTrackFilledMeshForCurrentRun, meshVertices );

            initFilledMesh( 1, ref regularFilledMeshForPreviousRun, meshVertices );
            initFilledMesh( 2, ref markedFilledMeshForPreviousRun, meshVertices );
            initFilledMesh( 3, ref flaggedFilledMeshForPreviousRun, meshVertices );
            initFilledMesh( 4, ref steadyTrackFilledMeshForPreviousRun, meshVertices );

            initFilledMesh( 1, ref regularFilledMeshForEarlierRuns, meshVertices );
            initFilledMesh( 2, ref markedFilledMeshForEarlierRuns, meshVertices );
            initFilledMesh( 3, ref flaggedFilledMeshForEarlierRuns, meshVertices );
            initFilledMesh( 4, ref steadyTrackFilledMeshForEarlierRuns, meshVertices );

            initFilledMesh( 1, ref regularFilledMeshForPreviousSessions, meshVertices );
        }

        /// <summary>
        /// The clone source stays inactive so Instantiate produces inactive markers, which appear
        /// only when Update activates them.
        /// </summary>
        private void initTemplateGo()
        {
            templateGo = new GameObject();

            templateGo.AddComponent<MeshFilter>();
            templateGo.AddComponent<MeshRenderer>();
            templateGo.AddComponent<Renderer>();
            templateGo.SetActive(false);
        
            templateGo.name	= "Photo Trigger Template";
            templateGo.transform.parent = this.transform;
            templateGo.SetActive( false );
        }

        /// <summary>
        /// Must run before any Update, because it creates the parents, materials, meshes and
        /// template used there. Colours must come before materials, since initMaterials reads the
        /// colour fields.
        /// </summary>
        public void Init()
        {
            if ( !Application.isEditor )
            squareSizeInMm	= 2.0f;
            else
            squareSizeInMm	= 2.0f;

            borderLineWidthInMm		= 0.3f;

            // Every key is at least 1, so -1 lets the first last-run walk visit every entry.
            lastOldRunsTriggerIndex	=	-1;

            // Created inactive; showTriggerGos activates it once Update runs in top-down view.
            currentSessionTriggerParentGo = new GameObject();
            currentSessionTriggerParentGo.name	= "Photo Trigger Parent - This session";
            currentSessionTriggerParentGo.transform.parent	= gameObject.transform;
		    currentSessionTriggerParentGo.SetActive(false);

            previousSessionTriggerParentGo = new GameObject();
            previousSessionTriggerParentGo.name	= "Photo Trigger Parent - Previous sessions";
            previousSessionTriggerParentGo.transform.parent	= gameObject.transform;
		    previousSessionTriggerParentGo.SetActive(false);

            // GameObject.Find only returns an active object, or null when nothing matches. Update
            // dereferences this reference, so the object must exist and be active when Init runs.
            trackupTriggerParentGo	= GameObject.Find(	"Flyplan Loader/Updated Photos Xs" );

            initColors();
            initMaterials();
            initFilledMeshes();
            initTemplateGo();
        }

        /// <summary>
        /// Flags a size change so the first top-down Update fills the mesh vertices right after
        /// computing the world-space size.
        /// </summary>
        void Awake()
        {
            sizeChanged = true;
            
            Init();
        }

        /// <summary>
        /// Run category of a marker; it selects the material and, for previous sessions, the parent
        /// object.
        /// </summary>
        public enum	TriggerRunType
        {
            CurrentRun			= 0,
            PreviousRun			= 1,
            EarlierRuns			= 2,
            PreviousSessions	= 3
        };

        /// <summary>
        /// Hides both parents, which hides every marker under them without changing the markers'
        /// own active state.
        /// </summary>
        private void hideTriggerGos()
        {
            if ( currentSessionTriggerParentGo.activeSelf )	currentSessionTriggerParentGo.SetActive(false);
            if ( previousSessionTriggerParentGo.activeSelf )	previousSessionTriggerParentGo.SetActive(false);
        }

        // In case we do not reset the triggers but just updated the complete time span covered, we only need to activate the parent.
        // (If we run through a profile from start to finish things will work out fine automatically then.)
        private void showTriggerGos()
        {
            // Only the current-session parent is activated here.
            if ( !currentSessionTriggerParentGo.activeSelf )	currentSessionTriggerParentGo.SetActive(true);
        }

        // This is called when server deleted a photo.
        public	void	removePhotoTriggerGo( FlightPlanPhotoPosition photoTrigger )
        {
            // Deactivates rather than destroys, so the marker and its cached components stay
            // attached to the photo position; triggerGo must already exist.
            photoTrigger.triggerGo.SetActive(false);
        }

        /// <summary>
        /// Creates the marker on first use, then sets its material, mesh and name for the given run
        /// type and flag value. Position is set only at creation, so a later call never moves an
        /// existing marker.
        /// </summary>
        private	void	UpdatePhotoTriggerGo( FlightPlanPhotoPosition photoTrigger, TriggerRunType runType )
        {
            GameObject	go;
            Mesh		mesh;
            Material	material;
            string		flagValueString	= string.Empty;
            string		RunTypeString	= string.Empty;
            Renderer    renderer;
            MeshFilter	meshFilter;

            // First call for this photo: the clone starts inactive under the current-session
            // parent, 0.1 units above the photo position on y. Its renderer and mesh filter are
            // cached on the photo position so later calls skip GetComponent.
            if ( photoTrigger.triggerGo == null )
            {
                go              = Instantiate( templateGo );
                go.transform.parent = currentSessionTriggerParentGo.transform;
                go.transform.position = new Vector3( photoTrigger.position.x, photoTrigger.position.y + 0.1f, photoTrigger.position.z );
                photoTrigger.triggerGo = go;

                renderer    = go.GetComponent<Renderer>();
                meshFilter	= go.GetComponent<MeshFilter>();

                photoTrigger.triggerGoRenderer  = renderer;
                photoTrigger.triggerGoMeshFilter    = meshFilter;                
            }
            else
            {
                go	=	photoTrigger.triggerGo;

                renderer    = photoTrigger.triggerGoRenderer;
                meshFilter	= photoTrigger.triggerGoMeshFilter;
            }


            // Run type picks the material and flagValue picks the mesh: 0 is regular, -1 marked,
            // -3 steady track, and every other value, such as -2 or 5, counts as flagged.
            switch ( runType )
            {
                case TriggerRunType.CurrentRun:
                {
                    material            = materialForCurrentRun;
                    RunTypeString       = "Current Run";

                    switch (photoTrigger.flagValue)
                    {
                        case 0:
                            mesh             = regularFilledMeshForCurrentRun;                        
                            flagValueString  = "Not Flagged";
                        break;

                        case -1:			//	//f084 ,marked
                            mesh             = markedFilledMeshForCurrentRun;                        
                            flagValueString  = "Marked";
                        break;
                        
                        case -3:		//f0d1, steady- track  
                            mesh             = steadyTrackFilledMeshForCurrentRun;                        
                            flagValueString  = "Steady Track Flagged";
                        break;

                        default:		//f0a4 ,flagged                         
                            mesh             = flaggedFilledMeshForCurrentRun; 
                            flagValueString  = "Flagged";
                        break;
                    }
                    break;
                }


                case TriggerRunType.PreviousRun:
                {
                    material            = materialForPreviousRun;
                    RunTypeString       = "Previous Run";

                    switch (photoTrigger.flagValue)
                    {
                        case 0:
                            mesh             = regularFilledMeshForPreviousRun;                        
                            flagValueString  = "Not Flagged";
                        break;

                        case -1:			//	//f084 ,marked
                            mesh             = markedFilledMeshForPreviousRun;                        
                            flagValueString  = "Marked";
                        break;
                        
                        case -3:		//f0d1, steady- track  
                            mesh             = steadyTrackFilledMeshForPreviousRun;
                            flagValueString  = "Steady Track Flagged";
                        break;

                        default:		//f0a4 ,flagged                         
                            mesh             = flaggedFilledMeshForPreviousRun; 
                            flagValueString  = "Flagged";
                        break;
                    }
                    break;
                }


                case TriggerRunType.EarlierRuns:
                {
                    material            = materialForEarlierRuns;
                    RunTypeString       = "Earlier Runs";

                    switch (photoTrigger.flagValue)
                    {
                        case 0:
                            mesh             = regularFilledMeshForEarlierRuns;                        
                            flagValueString  = "Not Flagged";
                        break;

                        case -1:			//	//f084 ,marked
                            mesh             = markedFilledMeshForEarlierRuns;                        
                            flagValueString  = "Marked";
                        break;

                        case -3:		//f0d1, steady- track  
                            mesh             = steadyTrackFilledMeshForEarlierRuns;
                            flagValueString  = "Steady Track Flagged";
                        break;

                        default:		//f0a4 ,flagged                         
                            mesh             = flaggedFilledMeshForEarlierRuns; 
                            flagValueString  = "Flagged";
                        break;
                    }
                    break;
                }


                // Previous sessions use a single mesh and move the marker under the
                // previous-session parent, so here the flag only changes the name.
                case TriggerRunType.PreviousSessions:
                {
                    material					= materialForPreviousSessions;
                    go.transform.parent         = previousSessionTriggerParentGo.transform;
                    RunTypeString               = "Previous Sessions";
                    mesh                        = regularFilledMeshForPreviousSessions;

                    switch (photoTrigger.flagValue)
                    {
                        case 0:
                            flagValueString  = "Not Flagged";
                        break;

                        case -1:			//	//f084 ,marked                        
                            flagValueString  = "Marked";
                        break;
                        
                        case -3:		//f0d1, steady- track  
                            flagValueString  = "Steady Track Flagged";
                        break;

                        default:		//f0a4 ,flagged                         
                            flagValueString  = "Flagged";
                        break;
                    }
                    break;
                }

                // Reached only for values outside the four named members, such as a cast integer;
                // it draws like a previous-session marker but leaves the parent unchanged.
                default:
                {
                    material            = materialForPreviousSessions;
                    mesh                = regularFilledMeshForPreviousSessions;
                    RunTypeString       = "Unknown run type " + runType;

                    switch (photoTrigger.flagValue)
                    {
                        case 0:
                            flagValueString  = "Not Flagged";
                        break;

                        case -1:			//	//f084 ,marked                        
                            flagValueString  = "Marked";
                        break;
                        
                        case -3:		//f0d1, steady- track  
                            flagValueString  = "Steady Track Flagged";
                        break;

                        default:		//f0a4 ,flagged                         
                            flagValueString  = "Flagged";															
                        break;
                    }

                    break;
                }
            }

            // The name is for the hierarchy view, e.g. "Photo Trigger: Current Run: Marked: 42".
            go.name =   "Photo Trigger: " + RunTypeString + ": " + flagValueString + ": " + photoTrigger.idServerAssigned;
            // Shared materials and meshes should not be disposed of by a trigger gos destructor.
            renderer.sharedMaterial		=	material;
            // Every marker of a kind references one shared mesh, so a single updateMeshes pass
            // resizes them all.
            meshFilter.sharedMesh       =	mesh;
        }

        // Note: At this scaling the meshes are quite small.  In turn they are quite thin.  In this case the collider was quite off with the meshes.
        //       Note2: The problem was with the initial camera position.  This led to the cameras transform.orthographicSize being wrong.
        //                  (Probably because it was not rendering.)
        private	void	updateBasedOnCameraZoom()
        {
            // Converts the millimetre sizes to world units for the current camera and sets
            // sizeChanged only when the square size differs. For an orthographic camera, the
            // conversion is skipped while orthographic size and aspect still match the values
            // stored at the last change.
            if ( currentCamera.orthographic )
            {
                if ( previousCameraOrthoSize == currentCamera.orthographicSize && previousCameraAspect == currentCamera.aspect )
                return;
            }

            float   currentSquareSize       = currentCamera.ConvertMilliMeterToWorldUnits( squareSizeInMm );
            // Returning here leaves the stored aspect and size untouched, so the conversion
            // repeats every frame until the square size actually differs.
            if ( currentSquareSize == this.squareSize )		return;

            float   currentBorderLineWidth  = currentCamera.ConvertMilliMeterToWorldUnits( borderLineWidthInMm );
            
            squareSize                      = currentSquareSize;
            borderLineWidth                 = currentBorderLineWidth;

            // Stored only after a real change.
            previousCameraAspect            = currentCamera.aspect;
            previousCameraOrthoSize         = currentCamera.orthographicSize;
            
            sizeChanged                     = true;
        }
        
        private	void	updateMeshes()
        {
            // Writes the square geometry into the shared buffer and copies it into all thirteen
            // meshes; y is never written and stays zero. Corners 0-3 run (-,+), (-,-), (+,-),
            // (+,+) around the square, the order the triangle list in initFilledMesh expects.
            // Example: squareSize 10 and borderLineWidth 1.5 give inner corners at ±5 and outer
            // corners at ±6.5.
            float   haldSquareSize          = squareSize * 0.5f;

            // Meshes are set up in the X/Z-Plane.
            // (Not X/Y-Plane as in the command line flagging program.)
            meshVertices[0].x = -haldSquareSize;
            meshVertices[0].z = +haldSquareSize;
            
            meshVertices[1].x = -haldSquareSize;
            meshVertices[1].z = -haldSquareSize;
            
            meshVertices[2].x = +haldSquareSize;
            meshVertices[2].z = -haldSquareSize;
            
            meshVertices[3].x = +haldSquareSize;
            meshVertices[3].z = +haldSquareSize;

            // Copied after 0-3 are set, so the fill quad matches the inner square exactly.
            meshVertices[8]     = meshVertices[0];
            meshVertices[9]     = meshVertices[1];
            meshVertices[10]    = meshVertices[2];
            meshVertices[11]    = meshVertices[3];

            // The outer half-edge adds the full border width, so the ring is borderLineWidth wide
            // on every side.
            haldSquareSize      = squareSize * 0.5f + borderLineWidth;
            meshVertices[4].x   = -haldSquareSize;
            meshVertices[4].z   = +haldSquareSize;            
            meshVertices[5].x   = -haldSquareSize;
            meshVertices[5].z   = -haldSquareSize;            
            meshVertices[6].x   = +haldSquareSize;
            meshVertices[6].z   = -haldSquareSize;            
            meshVertices[7].x   = +haldSquareSize;
            meshVertices[7].z   = +haldSquareSize;


            // Each mesh keeps its own copy of the vertex data, so each one must be reassigned; any
            // mesh left out would keep its old size.
            regularFilledMeshForCurrentRun.vertices  = meshVertices;
            markedFilledMeshForCurrentRun.vertices	= meshVertices;
            flaggedFilledMeshForCurrentRun.vertices	= meshVertices;
            steadyTrackFilledMeshForCurrentRun.vertices	= meshVertices;

            regularFilledMeshForPreviousRun.vertices  = meshVertices;
            markedFilledMeshForPreviousRun.vertices	= meshVertices;
            flaggedFilledMeshForPreviousRun.vertices	= meshVertices;
            steadyTrackFilledMeshForPreviousRun.vertices	= meshVertices;

            regularFilledMeshForEarlierRuns.vertices  = meshVertices;
            markedFilledMeshForEarlierRuns.vertices	= meshVertices;
            flaggedFilledMeshForEarlierRuns.vertices	= meshVertices;
            steadyTrackFilledMeshForEarlierRuns.vertices	= meshVertices;

            regularFilledMeshForPreviousSessions.vertices   = meshVertices;
        }

        /// <summary>
        /// Runs every frame; the order is view check, zoom check, mesh rebuild, last-run
        /// reclassification, new current-run markers, then visibility.
        /// </summary>
        void Update()
        {
            //Hide if in track-up mode, show if otherwise.
            currentCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();
            // Track-up mode or any perspective view hides the session markers and shows the
            // track-up holder instead. The rest of Update is skipped, so flag changes wait until
            // the top-down view returns.
            if (  ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup ||
                  !currentCamera.orthographic
               )
            {
                hideTriggerGos();

                if ( !trackupTriggerParentGo.activeInHierarchy )
                trackupTriggerParentGo.SetActive( true );
                
                return;
            }

            // With no photo positions, nothing is resized or shown, and the session parents keep
            // their current state.
            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions.Count < 1)		return;

            // Zoom is checked before the size flag, so the flag set in Awake uses a computed size
            // rather than zero.
            updateBasedOnCameraZoom();

            // Recalculate mesh shape and size...
            if ( sizeChanged )
            {
                updateMeshes();

                sizeChanged	=	false;
            }              
            
            int		index;
            TriggerRunType	runType;

            // Reclassifies older photos after the last-run range changes. Entries are walked from
            // the end, keyed by server id or, when there is none, by list position plus one. Keys
            // inside the range become previous run, keys below it become earlier runs, and keys
            // above it are left for the current-run pass.
            if ( lastRunIndicesChanged )
            {
                lastRunIndicesChanged	=	false;

                for (index = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions.Count - 1; index >= 0; index--)
                {
                    // Check if photo is assigned to an id by server or a new photo the server does not have an id for, yet.
                    int		idServerAssignedOrIndex;
                    if ( ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].idServerAssigned > 0 )
                    idServerAssignedOrIndex	=	(int)ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].idServerAssigned;
                    else
                    idServerAssignedOrIndex	=	index + 1;

                    // Stops at keys already covered by an earlier walk, relying on keys falling as
                    // the walk moves toward the front. Example: with ids equal to position plus
                    // one, 200 entries and range 101-150, keys 200-151 are skipped, 150-101 become
                    // previous run and 100-1 earlier runs.
                    if ( idServerAssignedOrIndex <= lastOldRunsTriggerIndex )	break;
                    if ( idServerAssignedOrIndex >= ConfigurationFilesLoader.FlyPlanLoader_Instance.LastRunPhotoStartIndex
                      && idServerAssignedOrIndex <= ConfigurationFilesLoader.FlyPlanLoader_Instance.LastRunPhotoEndIndex )
                    {
                        runType				=	TriggerRunType.PreviousRun;
                        UpdatePhotoTriggerGo( ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ], runType );
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].triggerGo.SetActive( true );
                                                                                                       
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].triggerGoNeedUpdate = false;
                    }
                    else if ( idServerAssignedOrIndex < ConfigurationFilesLoader.FlyPlanLoader_Instance.LastRunPhotoStartIndex )
                    {
                        runType				=	TriggerRunType.EarlierRuns;
                        UpdatePhotoTriggerGo( ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ], runType );
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].triggerGo.SetActive( true );
                                                                                                       
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].triggerGoNeedUpdate = false;
                    }
                }
                
                // After the example above the bound becomes 100, so the next walk stops as soon as
                // it reaches key 100.
                lastOldRunsTriggerIndex = ConfigurationFilesLoader.FlyPlanLoader_Instance.LastRunPhotoStartIndex - 1;
            }
            
            // Marks newly appended photos as current run. The walk from the end stops at the first
            // entry that lies inside or below the last-run range or no longer needs an update. For
            // example, three new photos with the flag set, then an already cleared one fourth from
            // last, gives three updates and then a break.
            if ( newPhotoTriggerGosAdded )
            {
                newPhotoTriggerGosAdded = false;

                for (index = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions.Count - 1; index >= 0; index--)
                {
                    // Check if photo is assigned to an id by server or a new photo the server does not have an id for, yet.
                    int		idServerAssignedOrIndex;
                    if ( ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].idServerAssigned > 0 )
                    idServerAssignedOrIndex	=	(int)ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].idServerAssigned;
                    else
                    idServerAssignedOrIndex	=	index + 1;

                    // Old photos in second run of profile have low server IDs
                    // while their times are out of the current range they will be
                    // over-written by the previous run photo triggers.

                    if ( idServerAssignedOrIndex > ConfigurationFilesLoader.FlyPlanLoader_Instance.LastRunPhotoEndIndex
                      && ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].triggerGoNeedUpdate ) 
                    {
						runType	=	TriggerRunType.CurrentRun;
                        UpdatePhotoTriggerGo( ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ], runType );
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].triggerGo.SetActive( true );
                                                                                                       
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions[ index ].triggerGoNeedUpdate = false;
                    }
                    else	break;
                }
            }

            // Top-down view: the track-up holder is hidden and the current-session parent shown.
            if ( trackupTriggerParentGo.activeSelf )		trackupTriggerParentGo.SetActive( false );
            
            showTriggerGos();
            
            return;
        }


    }
}
