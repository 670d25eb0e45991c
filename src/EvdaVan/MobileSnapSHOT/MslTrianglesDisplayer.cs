using System.Collections.Generic;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// While a run with MSL data is flown (and the photo MSL is in use), one MslTriangle per photo
    /// of the run: a flat triangle at the photo pointing along the run when the airplane is to
    /// climb to the photo's MSL (Up) and back when it is to descend (Down), with the altitude still
    /// to go as its label, e.g. "+120". A photo's triangle hides once the airplane has passed it.
    /// The triangle and label objects are kept and reused from run to run.
    /// </summary>
    public class MslTrianglesDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Which way an altitude triangle points; None while it has no photo.
        /// </summary>
        public enum TriangleOrientation
        {
            None,
            Up,
            Down
        }

        /// <summary>
        /// The triangle's size on screen.
        /// </summary>
        public float TriangleSizeMm = 4f;
        public float HeightOffset = 0.01f;

        private readonly List<MslTriangle> triangles = new List<MslTriangle>();
        private readonly List<GameObject> triangleGos = new List<GameObject>();
        private readonly List<GameObject> textGos = new List<GameObject>();
        private Vector3[] runPhotos = new Vector3[0];
        /// <summary>
        /// The run whose triangles show, null while none do; SelectRun makes a new run each time.
        /// </summary>
        private FlyPlanLoader.SelectedRun shownRun;
        private Mesh triangleMesh;
        private Material upMaterial;
        private Material downMaterial;

        private void Awake()
        {
            // Apex forward (+z), so a triangle turned to the run's heading points along the run.
            triangleMesh = new Mesh { name = "MSL Triangle" };
            triangleMesh.vertices = new Vector3[] { new Vector3(0f, 0f, 0.5f), new Vector3(0.43f, 0f, -0.25f), new Vector3(-0.43f, 0f, -0.25f) };
            triangleMesh.triangles = new int[] { 0, 1, 2 };
            upMaterial = new Material(Shader.Find("Unlit/Color")) { name = "MSL Up", color = Color.green };
            downMaterial = new Material(Shader.Find("Unlit/Color")) { name = "MSL Down", color = Color.red };
        }

        private void Update()
        {
            FlyPlanLoader loader = ConfigurationFilesLoader.FlyPlanLoader_Instance;
            FlyPlanLoader.SelectedRun run = loader.selectedRun;
            bool show = GlobalVariables.runInProgress && run.hasMslData && loader.confNavRecord.use_photo_msl;
            if ((show ? run : null) != shownRun)
            {
                shownRun = show ? run : null;
                SetRun(run, show ? run.photo_positions : new List<Vector3>());
            }
            if (triangles.Count == 0)
            {
                return;
            }
            AirplaneControllerScript airplane = ConfigurationFilesLoader.AirplaneController_Instance;
            Vector3 along = runPhotos[runPhotos.Length - 1] - runPhotos[0];
            float heading = Mathf.Repeat(Mathf.Atan2(along.x, along.z) * Mathf.Rad2Deg, 360f);
            float size = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera().ConvertMilliMeterToWorldUnits(TriangleSizeMm);
            foreach (MslTriangle triangle in triangles)
            {
                float toGo = triangle.msl - airplane.gpsAltitude;
                triangle.orientation = toGo >= 0f ? TriangleOrientation.Up : TriangleOrientation.Down;
                float turn = triangle.orientation == TriangleOrientation.Up ? heading : Mathf.Repeat(heading + 180f, 360f);
                triangle.triangleRotation = new Vector3(0f, turn, 0f);
                triangle.textRotation = new Vector3(90f, heading, 0f);
                triangle.triangleScale = new Vector3(size, size, size);
                triangle.textScale = triangle.triangleScale * 0.5f;
                triangle.countDownText = (toGo >= 0f ? "+" : "") + Mathf.RoundToInt(toGo);
                triangle.showTriangle = Vector3.Dot(airplane.receivedPosition - runPhotos[triangle.photoId], along) <= 0f;
                triangle.triangleGameObject.GetComponent<MeshRenderer>().sharedMaterial = triangle.orientation == TriangleOrientation.Up ? upMaterial : downMaterial;
                triangle.textGameObject.GetComponent<TextMesh>().text = triangle.countDownText;
                triangle.updateTriangle();
                triangle.updateText();
                triangle.showHideTriangle(triangle.showTriangle);
                triangle.showHideText(triangle.showTriangle);
            }
        }

        /// <summary>
        /// Releases the triangles of the previous run and takes one per photo of the new one.
        /// </summary>
        private void SetRun(FlyPlanLoader.SelectedRun run, List<Vector3> photos)
        {
            foreach (MslTriangle triangle in triangles)
            {
                triangle.reset();
            }
            triangles.Clear();
            runPhotos = photos.ToArray();
            for (int i = 0; i < runPhotos.Length; i++)
            {
                if (i == triangleGos.Count)
                {
                    GameObject triangleGo = new GameObject("MSL Triangle " + i);
                    triangleGo.transform.SetParent(transform, false);
                    triangleGo.AddComponent<MeshFilter>().sharedMesh = triangleMesh;
                    triangleGo.AddComponent<MeshRenderer>();
                    triangleGos.Add(triangleGo);
                    GameObject textGo = new GameObject("MSL Triangle Label " + i);
                    textGo.transform.SetParent(transform, false);
                    textGo.AddComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
                    textGos.Add(textGo);
                }
                triangles.Add(new MslTriangle
                {
                    photoId = i,
                    msl = run.photo_msl[i],
                    position = runPhotos[i] + Vector3.up * HeightOffset,
                    triangleGameObject = triangleGos[i],
                    textGameObject = textGos[i]
                });
            }
        }
    }
}
