/*
 * Draws photo tick marks and a strip for the selected run in the orthographic trackup view. Awake
 * builds an inactive parent holding a strip quad plus blue and orange template ticks, and the
 * instances of each color share one mesh. Other code calls updateBasedOnRunSelected or
 * UpdateBasedOnSafeZone to set the index range, heading and size; these raise the indexUpdated and
 * sizeChanged flags. Each Update hides everything when the view, run or plan state rules ticks
 * out. Otherwise it applies the pending flags, lays ticks from pooled objects, resizes the shared
 * meshes and strip, and shows the parent.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine.Rendering;

#pragma warning disable 109

namespace EvdaVan.MobileSnapSHOT
{
    public class TrackupPhotoTickDisplayer : MonoBehaviour
    {
        #region fields
        
        /// <summary>
        /// Inactive templates cloned for each new tick; clones keep the template's shared mesh, so
        /// resizing that mesh resizes every tick of that color at once.
        /// </summary>
        private GameObject bluePhotoTickTemplateGo;
        private GameObject orangePhotoTickTemplateGo;
        /// <summary>
        /// Pools of tick objects, grown on demand and never shrunk; resetGos deactivates every
        /// entry before each layout pass.
        /// </summary>
        private List<GameObject> bluePhotoTickGos;
        private List<GameObject> orangePhotoTickGos;

        private GameObject tickParentGo;
        private GameObject stripGo;

        private int blueTickShowCount;
        private int orangeTickShowCount;

        // shared mesh
        private Mesh blueSharedMesh;
        /// <summary>
        /// Vertex, uv and triangle buffers for the blue shared mesh; the vertices stay zero until
        /// updateSharedMesh gives them a size.
        /// </summary>
        private Vector3[] blueMeshVertices;
        private Vector2[] blueMeshUvs;
        private int[] blueMeshTriangles;

        private Mesh orangeSharedMesh;
        private Vector3[] orangeMeshVertices;
        private Vector2[] orangeMeshUvs;
        private int[] orangeMeshTriangles;

        /// <summary>
        /// Viewing camera fetched in each Update and read by updateBasedOnCameraZoom.
        /// </summary>
        private Camera currentCamera;
        /// <summary>
        /// Set when the tick width or safe-zone size changes; Update then rebuilds the shared
        /// meshes and the strip scale, and clears it.
        /// </summary>
        private bool sizeChanged;

        // tick dimension
        private float tickLength;
        private float tickMmWidth;   // the width of the tick in mm
        private float tickWidth;    // the width of the tick in world units  

        /// <summary>
        /// True from a hideTicks call until the next showTicks call; both methods use it to skip
        /// redundant work.
        /// </summary>
        private bool hide;
        /// <summary>
        /// Photo index range of the selected run, copied in updateBasedOnRunSelected; both layout
        /// passes index photoPositions with these values.
        /// </summary>
        private int startIndex;
        private int endIndex;

        /// <summary>
        /// Euler rotation applied to the ticks and the strip; only y is ever written, as a heading
        /// in degrees.
        /// </summary>
        private Vector3 direction;

        /// <summary>
        /// Pending flag that makes the next orthographic Update place the strip and lay out the
        /// ticks again.
        /// </summary>
        private bool indexUpdated;

        // for debugging purposes only
        public bool runAborted;
        private Stopwatch stopwatch;

        // for PSU jobs
        private Vector3[] safeZonePositions;
        /// <summary>
        /// Half the corner 1 to corner 3 distance of the safe zone, used as the strip length for
        /// PSU jobs; psuStripPosition is the PSU strip centre.
        /// </summary>
        private float halfSafeZoneLength;
        private Vector3 psuStripPosition;

        // For detecting camera zoom out
        private float previousCameraAspect;
        /// <summary>
        /// Camera size and aspect stored at the last tick width change; updateBasedOnCameraZoom
        /// compares against them to skip unchanged frames.
        /// </summary>
        private float previousCameraOrthoSize;

        #endregion fields

        #region methods

        /// <summary>
        /// Deactivates the tick parent, and with it the strip and every tick, then records the
        /// hidden state.
        /// </summary>
        private void hideTicks()
        {
            if (hide)
            {
                return;
            }
     
            if (tickParentGo.activeInHierarchy)
            {
                Debug.Log("TrackupPhotoTickDisplayer.hideTicks (): deactiviate tick parent");
                tickParentGo.SetActive(false);
            }
            hide = true;

        }

        /// <summary>
        /// Reactivates the parent only when hide is set. Awake creates the parent inactive with
        /// hide false, so the ticks first appear only after hideTicks has run once.
        /// </summary>
        private void showTicks()
        {
            if (!hide)
            {
                return;
            }

            if (!tickParentGo.activeInHierarchy)
            {
                Debug.Log("TrackupPhotoTickDisplayer.showTicks (): activiate tick parent");
                tickParentGo.SetActive(true);
            }

            hide = false;
        }

        /// <summary>
        /// Builds all objects up front, so Update and the public update methods can assume the
        /// parent, templates, pools and strip exist; the strip is parented to tickParentGo, so it
        /// must come second.
        /// </summary>
        private void Awake()
        {
            safeZonePositions = new Vector3[5];
            initializeGoTemplateAndParent();
            initializeStripGo();
        }

        private void initializeGoTemplateAndParent()
        {
            stopwatch = new Stopwatch();
            Color32 blueColor = Color.blue;
            tickParentGo = new GameObject();
            tickParentGo.transform.parent = transform;
            tickParentGo.transform.position = Vector3.zero;
            tickParentGo.transform.localScale = Vector3.one;
            tickParentGo.name = "Trackup Photo Ticks parent";
            tickParentGo.SetActive(false);

            //
            // intialize blue go
            //
            bluePhotoTickTemplateGo = new GameObject();
            bluePhotoTickTemplateGo.AddComponent<MeshFilter>();
            bluePhotoTickTemplateGo.AddComponent<MeshRenderer>();

            bluePhotoTickTemplateGo.setColor(blueColor, true);
            // The template stays inactive so it never draws; each clone is activated explicitly.
            bluePhotoTickTemplateGo.SetActive(false);
            bluePhotoTickTemplateGo.name = "Trackup Photo Blue Tick Template";
            bluePhotoTickTemplateGo.transform.parent = transform;

            blueMeshVertices = new Vector3[4];
            blueMeshUvs = new Vector2[4];

            // Every uv is (1,1), so the whole quad samples a single texture point.
            for (int i = 0; i < blueMeshUvs.Length; i++)
            {
                blueMeshUvs[i] = new Vector2(1, 1);
            }

            // Each triangle appears in both windings, such as 0,1,2 and 2,1,0, so the quad stays
            // visible from either side under back-face culling.
            blueMeshTriangles = new int[]{ 0, 1, 2,
										   2, 1, 0,
										   2, 3, 0,
                                           0, 3, 2};

            Mesh blueMesh = new Mesh();
            blueMesh.vertices = blueMeshVertices;
            blueMesh.uv = blueMeshUvs;
            blueMesh.triangles = blueMeshTriangles;
            // The mesh is assigned as sharedMesh and kept in blueSharedMesh, so later vertex edits
            // reach the template and every clone.
            bluePhotoTickTemplateGo.GetComponent<MeshFilter>().sharedMesh = blueMesh;
            blueSharedMesh = blueMesh;

            MeshRenderer blueMeshRenderer = bluePhotoTickTemplateGo.GetComponent<MeshRenderer>();
            // Shadows and motion vectors are turned off for these flat quads.
            blueMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            blueMeshRenderer.receiveShadows = false;
            blueMeshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
            
            //
            // initialize orange go
            //
            orangePhotoTickTemplateGo = new GameObject();
            orangePhotoTickTemplateGo.AddComponent<MeshFilter>();
            orangePhotoTickTemplateGo.AddComponent<MeshRenderer>();

            orangePhotoTickTemplateGo.setColor(new Color32(255, 128, 0, 255), true);
            orangePhotoTickTemplateGo.SetActive(false);
            orangePhotoTickTemplateGo.name = "Trackup Photo Orange Tick Template";
            orangePhotoTickTemplateGo.transform.parent = transform;

            orangeMeshVertices = new Vector3[4];
            orangeMeshUvs = new Vector2[4];

            for (int i = 0; i < orangeMeshUvs.Length; i++)
            {
                orangeMeshUvs[i] = new Vector2(1, 1);
            }

            // Same two-sided quad layout as the blue mesh.
            orangeMeshTriangles = new int[]{ 0, 1, 2,
										     2, 1, 0,
										     2, 3, 0,
                                             0, 3, 2};

            Mesh orangeMesh = new Mesh();
            orangeMesh.vertices = orangeMeshVertices;
            orangeMesh.uv = orangeMeshUvs;
            orangeMesh.triangles = orangeMeshTriangles;
            orangePhotoTickTemplateGo.GetComponent<MeshFilter>().sharedMesh = orangeMesh;
            orangeSharedMesh = orangeMesh;

            MeshRenderer orangeMeshRenderer = orangePhotoTickTemplateGo.GetComponent<MeshRenderer>();
            orangeMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            orangeMeshRenderer.receiveShadows = false;
            orangeMeshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

            bluePhotoTickGos = new List<GameObject>();
            orangePhotoTickGos = new List<GameObject>();

            // Tick width is kept in millimetres, 1.5 in the editor and 0.7 in player builds, and
            // converted to world units whenever the camera zoom changes.
            if(Application.isEditor)
            {
                tickMmWidth = 1.5f;
            }
            else
            {
                tickMmWidth = 0.7f;
            }
           
            sizeChanged = false;
            hide = false;
        }
            
        /// <summary>
        /// Creates the strip as a child of the tick parent, so it hides and shows together with the
        /// ticks.
        /// </summary>
        private void initializeStripGo()
        {
            Color32 blueColor = Color.blue;
            stripGo = new GameObject();
            stripGo.AddComponent<MeshFilter>();
            stripGo.AddComponent<MeshRenderer>();
            stripGo.setColor(blueColor, false);
            stripGo.SetActive(true);
            stripGo.transform.parent = tickParentGo.transform;
            stripGo.transform.position = Vector3.zero;
            stripGo.transform.localScale = Vector3.one;
            stripGo.name = "Trackup Strip";

            // Unit quad from -0.5 to 0.5 on x and z in the y = 0 plane, so localScale.x and
            // localScale.z become its width and length in world units.
            Vector3[] verts = {new Vector3(-0.5f,0.0f,0.5f), 
			                    new Vector3(-0.5f,0.0f,-0.5f), 
			                    new Vector3(0.5f,0.0f,-0.5f), 
			                    new Vector3(0.5f,0.0f,0.5f)};

            Vector2[] uvs = {new Vector2(0,  0),
				               new Vector2(0,  0),
				               new Vector2(0,  0),
				               new Vector2(0,  0)};

            // Both windings are again listed for each triangle, which makes the strip two-sided.
            int[] tris = { 0, 1, 2,
                            2, 1,0,
                            0,2,3,
                            3,2,0};

            // Reading MeshFilter.mesh gives the strip its own mesh instance, separate from the
            // tick meshes.
            Mesh stripMesh = stripGo.GetComponent<MeshFilter>().mesh;
            stripMesh.vertices = verts;
            stripMesh.uv = uvs;
            stripMesh.triangles = tris;
        }

        /// <summary>
        /// Hides every pooled tick and parks it at the origin, so only ticks placed in the current
        /// pass stay visible; the pool keeps its size.
        /// </summary>
        private void resetGos()
        {
            // The stopwatch is started and stopped without a reset, so it accumulates time across
            // calls.
            stopwatch.Start();
            for (var i= 0; i < bluePhotoTickGos.Count; i++)
            {
                if(bluePhotoTickGos[i].activeSelf)
                {
                    bluePhotoTickGos[i].SetActive(false);
                }
                bluePhotoTickGos[i].transform.position = Vector3.zero;
            }

            for (var i = 0; i < orangePhotoTickGos.Count; i++)
            {
                if (orangePhotoTickGos[i].activeSelf)
                {
                    orangePhotoTickGos[i].SetActive(false);
                }
                orangePhotoTickGos[i].transform.position = Vector3.zero;
            }
            stopwatch.Stop();
        }
        
        // this method controls the race condition of accessing flyPlan.startIndex and flyPlan.endIndex
        // between Update() and selectRun() in ConfigurationFilesLoader
        public void updateBasedOnRunSelected()
        {
            // The approaching and exiting photo indices bound the ticks; either one may be larger,
            // since the layout passes step in whichever direction leads to endIndex.
            startIndex = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.approachingPhotoIndex;
            endIndex = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.exitingPhotoIndex;
            // For PSU jobs the heading comes from UpdateBasedOnSafeZone, which raises indexUpdated
            // itself, so only non-PSU runs set the flag here.
            if (!FlyPlanLoader.globBoolRecord.is_PSU_job)
            {
                // The strip's heading, so a run flown in either direction gives the same tick
                // orientation.
                direction.y = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip.direction.y;
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnRunSelected (): direction: " + direction.toStringExt());

                indexUpdated = true;
            }
        }

        /// <summary>
        /// PSU layout: walks from startIndex up to but excluding endIndex, so a one-photo run
        /// (indices 1 apart) places exactly one tick. Tick objects beyond this pass's count are
        /// hidden.
        /// </summary>
        private void updateBasedOnPsu()
        {
            GameObject templateGo = null;
            List<GameObject> goTickList = null;
            GameObject tickGo = null;
            int i = 0;
            int blue_segment_counter = 0;
            int blueShowCount = 0;
            int orangeShowCount = 0;
            int ti = 0;
            string tmp_Blue_Tick_Name = "Trackup Photo Tick - Blue #";
            string tmp_Orange_Tick_Name = "Trackup Photo Tick - Orange #";
            string tickName;
            // Names continue from the current pool size, so each newly created tick gets a
            // distinct number across both colors.
            int indexCounter = bluePhotoTickGos.Count + orangePhotoTickGos.Count;
            int inc = 0;

            // debugging purposes only
            int step = 0;
            bool isBlueTick = false;

            try
            {
                // Editor builds report a run whose indices are not exactly one apart, but the
                // layout proceeds anyway.
                if (Application.isEditor &&  Mathf.Abs(startIndex - endIndex) != 1)
                {
                    Debug.LogError("TrackupPhotoTickDisplayer.updateBasedOnPsu (): more than one photo for a run in a psu flight plan.");
                }

                // Step direction toward endIndex. Equal indices get 1, which ends the exclusive
                // loop at once and leaves every tick hidden. Example: start 7, end 6 gives -1 and
                // visits only 7.
                inc = Math.Sign(endIndex - startIndex);
                if (inc == 0)
                {
                    inc = 1;
                }

                // All ticks are hidden first, so the loop only has to activate the ones it places.
                resetGos();
                stopwatch.Start();
                blue_segment_counter = 0;
                Vector3 flipDirection = direction;
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): startIndex: " + startIndex);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): endIndex: " + endIndex);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): inc: " + inc);

                for (i = startIndex;
                   i != endIndex;
                   i += inc)
                {
                    step = 1;
                    // Photos marked as not shown are skipped without advancing the color
                    // alternation.
                    if (!ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].shown)
                    {
                        continue;
                    }

                    // The first shown tick is blue, and later ticks alternate orange, blue,
                    // orange; when the run has MSL data and photo MSL use is enabled, every tick
                    // is blue.
                    step = 2;

                    // blue square for photos with MSL values
                    // orange square for photos without MSL values

                    if (blue_segment_counter == 0
                        || (ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.hasMslData && ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.use_photo_msl))
                    {
                        templateGo = bluePhotoTickTemplateGo;
                        goTickList = bluePhotoTickGos;
                        tickName = tmp_Blue_Tick_Name + (indexCounter).ToString();
                        ti = blueShowCount;
                        isBlueTick = true;
                    }
                    else
                    {
                        templateGo = orangePhotoTickTemplateGo;
                        goTickList = orangePhotoTickGos;
                        tickName = tmp_Orange_Tick_Name + (indexCounter).ToString();
                        ti = orangeShowCount;
                        isBlueTick = false;
                    }

                    step = 3;
                    // ti counts the ticks of this color placed so far. When it equals the pool
                    // size there is no spare object, so a new one is cloned; otherwise the next
                    // pooled one is reused.
                    if (ti == goTickList.Count)
                    {
                        // Clones start inactive like the template and are reparented under the
                        // tick parent, so they follow its visibility.
                        tickGo = Instantiate(templateGo, transform);
                        tickGo.name = tickName;
                        tickGo.transform.parent = tickParentGo.transform;
                        tickGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].position;
                        // Rotation is reset before Rotate, which adds to the current rotation, so
                        // reused ticks do not pile up turns.
                        tickGo.transform.rotation = Quaternion.identity;
                        tickGo.transform.Rotate(flipDirection);
                        tickGo.SetActive(true);
                        goTickList.Add(tickGo);
                        
                        indexCounter++;
                    }
                    else
                    {
                        tickGo = goTickList[ti];
                        tickGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].position;
                        tickGo.transform.rotation = Quaternion.identity;
                        tickGo.transform.Rotate(flipDirection);
                        tickGo.SetActive(true);
                    }

                    step = 4;
                    // The advanced count is written back to the counter of its own color, which
                    // keeps the blue and orange pool indices independent.
                    ti++;
                    if(isBlueTick)
                    {
                        blueShowCount = ti;
                    }
                    else
                    {
                        orangeShowCount = ti;
                    }
                   
                    // Example: photo 3 shown, photo 4 hidden and photo 5 shown give a blue tick at
                    // 3 and an orange tick at 5.
                    blue_segment_counter = (blue_segment_counter + 1) % 2;

                    step = 5;
                }
                stopwatch.Stop();
            }
            catch(Exception ex)
            {
                // The logged values, with step as the last stage reached, show which photo or pool
                // access failed; the exception is caught here, so Update keeps running.
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): startIndex: " + startIndex);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): endIndex: " + endIndex);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): inc: " + inc);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): i: " + i);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count: " + ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count);
                // goTickList is still null here if the failure happens before the first shown
                // photo.
                if (goTickList != null)
                {
                    Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): tickGos.Count: " + goTickList.Count);
                }
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): t: " + ti);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnPsu (): error occurs after stage: " + step);

                Debug.LogError(ex);
                Debug.LogError(ex.StackTrace);
            }
        }

        /// <summary>
        /// Non-PSU layout, with the same pooling and color rules as updateBasedOnPsu, but the range
        /// includes endIndex, so every photo from approach to exit gets a tick. Example: start 2,
        /// end 5 visits 2, 3, 4 and 5; start 5, end 5 visits only 5.
        /// </summary>
        private void updateBasedOnIndex()
        {
            GameObject templateGo = null;
            List<GameObject> goTickList = null;
            GameObject tickGo = null;
            int i = 0;
            int blue_segment_counter = 0;
            int blueShowCount = 0;
            int orangeShowCount = 0;
            int ti = 0;
            string tmp_Blue_Tick_Name = "Trackup Photo Tick - Blue #";
            string tmp_Orange_Tick_Name = "Trackup Photo Tick - Orange #";
            string tickName;
            int indexCounter = bluePhotoTickGos.Count + orangePhotoTickGos.Count;
            int inc = 0;

            // for debugging purposes only
            int step = 0;
            bool isBlueTick = false;

            try
            {
                inc = Math.Sign(endIndex - startIndex);
                if(inc == 0)
                {
                    inc = 1;
                }
             
                resetGos();
                stopwatch.Start();
                blue_segment_counter = 0;
                for (i = startIndex;
                   i != endIndex + inc;
                   i += inc)
                {
                    step = 1;
                    if (!ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].shown)
                    {
                        continue;
                    }

                    step = 2;

                    // blue square for photos with MSL values
                    // orange square for photos without MSL values

                    if (blue_segment_counter == 0 
                        || (ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.hasMslData && ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.use_photo_msl))
                    {
                        templateGo = bluePhotoTickTemplateGo;
                        goTickList = bluePhotoTickGos;
                        tickName = tmp_Blue_Tick_Name + (indexCounter).ToString();
                        ti = blueShowCount;
                        isBlueTick = true;
                    }
                    else
                    {
                        templateGo = orangePhotoTickTemplateGo;
                        goTickList = orangePhotoTickGos;
                        tickName = tmp_Orange_Tick_Name + (indexCounter).ToString();
                        ti = orangeShowCount;
                        isBlueTick = false;
                    }

                    step = 3;
                    if (ti == goTickList.Count)
                    {
                        tickGo = Instantiate(templateGo, transform);
                        tickGo.name = tickName;
                        tickGo.transform.parent = tickParentGo.transform;
                        tickGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].position;
                        tickGo.transform.rotation = Quaternion.identity;
                        // The heading is applied in world space after the reset to identity; since
                        // the tick's length runs along local x and the strip's along local z, the
                        // ticks lie across the strip.
                        tickGo.transform.Rotate(direction, Space.World);
                        tickGo.SetActive(true);
                        goTickList.Add(tickGo);

                        indexCounter++;
                    }
                    else
                    {
                        tickGo = goTickList[ti];
                        tickGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].position;
                        tickGo.transform.rotation = Quaternion.identity;
                        tickGo.transform.Rotate(direction, Space.World);
                        tickGo.SetActive(true);
                    }

                    step = 4;
                    ti++;

                    if(isBlueTick)
                    {
                        blueShowCount = ti;
                    }
                    else
                    {
                        orangeShowCount = ti;
                    }
                    
                    blue_segment_counter = (blue_segment_counter + 1) % 2;

                    step = 5;
                }
                stopwatch.Stop();
            }
            catch (Exception ex)
            {
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): startIndex: " + startIndex);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): endIndex: " + endIndex);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): inc: " + inc);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): i: " + i);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count: " + ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count);
                if (goTickList != null)
                {
                    Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): tickGos.Count: " + goTickList.Count);
                }
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): t: " + ti);
                Debug.Log("TrackupPhotoTickDisplayer.updateBasedOnIndex (): error occurs after stage: " + step);
                // Debug.Break pauses the editor's play mode so the failing state can be inspected
                // before the error is logged.
                Debug.Break();
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// Rewrites the four corners of the blue quad from tickLength along x and tickWidth along
        /// z, centred on the origin, then copies them to the orange mesh so both colors keep the
        /// same size. Example: tickLength 4 and tickWidth 0.2 give x = ±2 and z = ±0.1.
        /// </summary>
        private void updateSharedMesh()
        {
            // tickWidth is in world length unit.

            float halfTickWidth = tickWidth * 0.5f;
            float halfTickLength = tickLength * 0.5f;

            blueMeshVertices[0].x = -halfTickLength;
            blueMeshVertices[0].z = -halfTickWidth;

            blueMeshVertices[1].x = -halfTickLength;
            blueMeshVertices[1].z = halfTickWidth;

            blueMeshVertices[2].x = halfTickLength;
            blueMeshVertices[2].z = halfTickWidth;

            blueMeshVertices[3].x = halfTickLength;
            blueMeshVertices[3].z = -halfTickWidth;

            // Reassigning the vertex array pushes the edit into the shared mesh; the bounds are
            // recalculated so culling uses the resized quad.
            blueSharedMesh.vertices = blueMeshVertices;
            blueSharedMesh.RecalculateNormals();
            blueSharedMesh.RecalculateBounds();

            for (int i=0; i<4; i++)
            {
                orangeMeshVertices[i] =  blueMeshVertices[i];             
            }

            orangeSharedMesh.vertices = orangeMeshVertices;
            orangeSharedMesh.RecalculateNormals();

            orangeSharedMesh.RecalculateBounds();
        }

        /// <summary>
        /// Sizes, turns and places the strip. Its width is the tick width; its length and centre
        /// come from the strip's displayed photo span, or for PSU jobs from the safe zone.
        /// </summary>
        private void updateStripGo(FlyPlanStrip selectedStrip)
        {
            Vector3 pos;
            Vector3 scale = Vector3.one;

            // the transform.position of the InnerTile is the midpoint position.
            scale.x = tickWidth;
            if (!FlyPlanLoader.globBoolRecord.is_PSU_job)
            {
                pos = selectedStrip.displayedPhotoMidPoint;
                scale.z = selectedStrip.displayedPhotoDistance;
            }
            else
            {
                scale.z = halfSafeZoneLength;
                pos = psuStripPosition;
            }

            // The transform is reset before scaling and rotating, so Rotate starts from identity
            // and earlier calls leave no turn behind.
            stripGo.transform.localScale = Vector3.one;
            stripGo.transform.rotation = Quaternion.identity;
            stripGo.transform.position = Vector3.zero;
            stripGo.transform.localScale = scale;
            stripGo.transform.Rotate(direction, Space.World);
            stripGo.transform.position = pos;
        }

        /// <summary>
        /// Called when the safe zone changes. It derives the tick length, the PSU strip length and
        /// centre, and for PSU jobs the heading, then requests a resize. photoPositions[startIndex]
        /// is read for every job type, so startIndex must already be a valid index.
        /// </summary>
        public void UpdateBasedOnSafeZone()
        {
            halfSafeZoneLength = Mathf.Sqrt(TrackUpViewScript.SafeZoneCorner1.squaredDistanceToInXandZ(TrackUpViewScript.SafeZoneCorner3)) * 0.5f;
            tickLength = Mathf.Sqrt(TrackUpViewScript.SafeZoneCorner1.squaredDistanceToInXandZ(TrackUpViewScript.SafeZoneCorner4)) * 0.5f;
            // The PSU strip centre lies halfway between the start photo and the midpoint of
            // corners 2 and 3. Example: photo (0,0,0) with corners 2 (10,0,0) and 3 (10,0,20)
            // gives (5,0,5).
            psuStripPosition = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[startIndex].position * 0.5f + (TrackUpViewScript.SafeZoneCorner2 * 0.5f + TrackUpViewScript.SafeZoneCorner3 * 0.5f) * 0.5f;

            if (FlyPlanLoader.globBoolRecord.is_PSU_job)
            {
                Debug.Log("TrackupPhotoTickDisplayer.UpdateBasedOnSafeZone (): before update direction: " + direction.toStringExt());

                // The heading in degrees is 90 minus the angle of the corner 1 to corner 3 edge in
                // the x-z plane, which turns the local z axis onto that edge. Example: corner 3
                // straight along +z gives 0; along +x gives 90.
                direction.y = -1f * (Mathf.Rad2Deg * Mathf.Atan2(TrackUpViewScript.SafeZoneCorner3.z - TrackUpViewScript.SafeZoneCorner1.z, TrackUpViewScript.SafeZoneCorner3.x - TrackUpViewScript.SafeZoneCorner1.x) - 90f);
                indexUpdated = true;
                Debug.Log("TrackupPhotoTickDisplayer.UpdateBasedOnSafeZone (): after update direction: " + direction.toStringExt());
            }
            sizeChanged = true;
        }

        /// <summary>
        /// Recomputes tickWidth when the orthographic size or aspect differs from the stored
        /// values, and raises sizeChanged only when the width really changes.
        /// </summary>
        private void updateBasedOnCameraZoom()
        {
            if (currentCamera.orthographic 
                && previousCameraOrthoSize == currentCamera.orthographicSize
                && previousCameraAspect == currentCamera.aspect)
            {
                return;
             }

            // tickWidth is in world length unit.
            float oldTickWidth = tickWidth;
            tickWidth = currentCamera.ConvertMilliMeterToWorldUnits(tickMmWidth);
            if (tickWidth == oldTickWidth)
            {
                // The camera aspect changes only.
                return;
            }

            // The reference values are stored only after a width change, so an aspect-only change
            // is compared again on later frames.
            previousCameraAspect = currentCamera.aspect;
            previousCameraOrthoSize = currentCamera.orthographicSize;
            sizeChanged = true;
        }

        // Update is called once per frame
        private void Update()
        {
            try
            {
                // The camera is fetched every frame, so a switch between viewing cameras takes
                // effect at once.
                currentCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();
                // An orthographic camera with trackup off hides the ticks; a perspective camera
                // falls through and still reaches showTicks, but without any layout or size
                // update.
                if ( currentCamera.orthographic && !ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup)
                {
                    hideTicks();
                    return;
                }
                else if (ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip == null)
                {
                    // With no selected strip, the pooled ticks are also reset and safe-zone
                    // entries 1 to 4 are cleared, so nothing from the previous run is left active.
                    hideTicks();
                    resetGos();
                    safeZonePositions[1] = Vector3.zero;
                    safeZonePositions[2] = Vector3.zero;
                    safeZonePositions[3] = Vector3.zero;
                    safeZonePositions[4] = Vector3.zero;
                    return;
                }
                else if (!FlyPlanLoader.boolRecord.established)
                {
                    // Nothing is drawn until the plan record is established.
                    hideTicks();
                    return;
                }
                var selectedStrip = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip;
               
                // Layout and size work runs only for orthographic cameras; zoom is checked first,
                // so a width change found this frame is applied below in the same frame.
                if (currentCamera.orthographic)
                {
                    updateBasedOnCameraZoom();
                    if (indexUpdated)
                    {
                        if (!FlyPlanLoader.globBoolRecord.is_PSU_job)
                        {
                            // The strip is placed before the ticks; both use the direction that
                            // was set along with the index flag.
                            updateStripGo(selectedStrip);
                            updateBasedOnIndex();
                            indexUpdated = false;
                        }
                        else
                        {
                            updateStripGo(selectedStrip);
                            updateBasedOnPsu();
                            indexUpdated = false;
                        }
                    }
                    // The strip is updated again after a size change, because its width is
                    // tickWidth and, for PSU jobs, its length comes from the safe zone.
                    if (sizeChanged)
                    {
                        updateSharedMesh();
                        updateStripGo(selectedStrip);
                        sizeChanged = false;
                    }
                }
                // Reached in every case that did not return early, including perspective cameras.
                showTicks();
            }
            catch (Exception ex)
            {
                // Any exception is logged and the frame ends; a flag still left set is retried on
                // the next frame.
                Debug.LogError(ex);
            }
        }
        #endregion methods
    }
}
