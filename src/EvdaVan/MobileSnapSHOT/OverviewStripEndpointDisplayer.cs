/*
 * Draws a small bordered triangle at the start and at the end of each strip in
 * FlyPlanLoader_Instance.strips on an orthographic overview, sized from a millimetre value that
 * the camera converts to world units, plus a highlight and a trailing marker for a selected
 * endpoint. CreateTriangleGos must run first: it builds the colour tables, 2×2 point-filtered
 * materials, one template mesh and four leg templates, then clones two hidden triangles per strip
 * and stores them on the strip. Each frame, Update hides everything in the blocked modes.
 * Otherwise it recomputes the world size from the camera and rewrites the shared mesh when that
 * size changes. When stripsUpdated or the size flag is set, it also repositions, recolours and
 * shows the triangles. UpdateSelectedGo swaps one triangle for a differently coloured copy, and
 * all of these objects hang under triangleParentGo, so one SetActive call shows or hides them
 * together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvdaVan.MobileSnapSHOT
{
/// <summary>
/// Update dereferences triangleParentGo, the trailing mesh arrays and the strip triangles, so it
/// relies on CreateTriangleGos having run before it reaches those steps.
/// </summary>
public class OverviewStripEndpointDisplayer : MonoBehaviour
{
    /// <summary>
    /// Fetched again at the start of every Update; updateBasedOnCameraZoom reads its projection
    /// type, orthographic size and aspect.
    /// </summary>
    Camera currentCamera;
    /// <summary>
    /// Tracks whether hideTriangles last deactivated triangleParentGo, so hideTriangles and
    /// showTriangles only call SetActive when the state actually flips.
    /// </summary>
    bool hide = false;
    /// <summary>
    /// Triangle height in millimetres, which is also half the base width; triangleSize holds the
    /// same length in world units and is what updateSharedMesh builds from.
    /// </summary>
    float triangleMmSize;
    float triangleSize;
    /// <summary>
    /// Whole width of the border ring in millimetres; updateSharedMesh moves the inner and outer
    /// outlines by half of the world-unit value each.
    /// </summary>
    float triangleMmBorderWidth;
    float triangleBorderWidth;
    /// <summary>
    /// Set by updateBasedOnCameraZoom and cleared at the end of the same Update, after the mesh
    /// rebuild and triangle refresh it triggers.
    /// </summary>
    bool sizeChanged = false;
    /// <summary>
    /// After initTemplateGo this is the leg template mesh, which every cloned triangle references,
    /// so writing its vertices resizes all of them.
    /// </summary>
    Mesh sharedMesh;
    /// <summary>
    /// Nine vertices: 0-2 the fill, 3-5 the inner outline and 6-8 the outer outline, each trio
    /// ordered apex, left base corner, right base corner.
    /// </summary>
    Vector3[] meshVertices;
    Vector2[] meshUvs;
    int[] meshTriangles;
    Vector3[] meshBorderVertices;
    GameObject triangleParentGo;
    List<GameObject> triangleGos = new List<GameObject>();
    GameObject templateLabelGo;
    GameObject[] legTemplateGos;
    /// <summary>
    /// Indexed [legType, state]: state 0 is the solid base colour, also used for the border; state
    /// 1 is a pale fill; states 2 and 3 are the shared refly colours.
    /// </summary>
    Color32[,] legColors;
    Color32 reflyOnColor;
    Color32 reflyOffColor;
    /// <summary>
    /// Indexed [row, legOrder]: row 1 applies to an end whose photo index equals photoOnIndex and
    /// lifts it higher than row 0; column 0 stays zero in both rows.
    /// </summary>
    float[,] legHeightOffsets;
    Color32[] debugLegColors;
    /// <summary>
    /// Clone of the leg 1 template that stands in for the selected triangle, while
    /// selectedEndPointGo holds the triangle it hides.
    /// </summary>
    GameObject selectedEndPointIndicatorGo;
    GameObject selectedEndPointTrailingGo;
    GameObject selectedEndPointGo;
    public Vector3 selectedEndPointGoPosition;
    Color32[,] selectedLegColors;
    Color32[] debugSelectedLegColors;
    /// <summary>
    /// A separate mesh holding only the border ring, kept in step with the shared mesh by
    /// updateSharedMesh.
    /// </summary>
    Mesh selectedEndPointTrailingGoMesh;
    Vector3[] selectedEndPointTrailingGoMeshVertices;
    Vector2[] selectedEndPointTrailingGoMeshUvs;
    int[] selectedEndPointTrailingGoMeshTriangles;

    /// <summary>
    /// Only index 1 is filled; the other leg templates are clones that reuse leg 1's mesh.
    /// </summary>
    Vector3[][] legMeshVertices;
    List<List<Vector2>> legMeshUvs;
    int[][] legMeshTriangles;
    /// <summary>
    /// Indexed [legId][state], where state picks which colour fills the triangle;
    /// selectedLegMaterials uses the same layout with the selected palette.
    /// </summary>
    Material[][] sharedMaterials;
    GameObject[] debugSharedMaterials;
    Material[][] selectedLegMaterials;
    GameObject[] debugSelectedLegMaterials;
    List<Vector2> dummyMeshUvs;

    bool showDebugGos = false;
    GameObject[] debugVerticesGo;
    GameObject[] debugBorderGo;
    GameObject[] debugOffsetGo;

    /// <summary>
    /// Public request flag: other code sets it to make the next Update clear the selection and
    /// refresh every triangle.
    /// </summary>
    public bool stripsUpdated;

    /// <summary>
    /// Both start at zero, so the first updateBasedOnCameraZoom with a nonzero size or aspect
    /// recomputes the size.
    /// </summary>
    float previousCameraAspect;
    float previousCameraOrthoSize;

    /// <summary>
    /// Only meshVertices and meshTriangles outlive this method: initTemplateGo replaces sharedMesh
    /// with the template mesh, and updateSharedMesh then writes meshVertices into that mesh.
    /// </summary>
    private void initSharedMesh()
    {

        Mesh newMesh = new Mesh();

        meshBorderVertices = new Vector3[3];
        meshVertices = new Vector3[9];
        meshUvs = new Vector2[9];
        // Each triangle is listed twice with opposite winding, so it renders from both sides.
        // 0,1,2 is the fill, and the other six pairs tile the ring between the inner outline 3-5
        // and the outer outline 6-8.
        meshTriangles = new int[]
        {
                0, 1, 2,
                2, 1, 0,

                6, 3, 5,
                5, 3, 6,

                6, 5, 8,
                8, 5, 6,

                6, 4, 3,
                3, 4, 6,

                6, 7, 4,
                4, 7, 6,


                4, 8, 5,
                5, 8, 4,

                4, 7, 8,
                8, 7, 4

        };
        // All vertices are still at the origin here; updateSharedMesh gives them real positions
        // once a size is known.
        newMesh.vertices = meshVertices;
        newMesh.uv = meshUvs;
        newMesh.triangles = meshTriangles;

        sharedMesh = newMesh;
    }

    /// <summary>
    /// Needs legColors and selectedLegColors filled first. It makes four states for each of four
    /// legs in both palettes, and each material gets its own 2×2 texture.
    /// </summary>
    private void initMaterials()
    {
        int textureWidthPix = 2;

        sharedMaterials = new Material[4][];
        Color32[] colorPixs;
        int colorCycleIndex;

        // Leg type 0 takes its black colours like the other legs, so a strip with legId 0 has
        // materials too.
        for (int legType = 0; legType < sharedMaterials.Length; legType++)
        {
            sharedMaterials[legType] = new Material[4];
            for (int i = 0; i < sharedMaterials[legType].Length; i++)
            {
                sharedMaterials[legType][i] = new Material(Shader.Find("Unlit/Texture"));
                colorPixs = new Color32[textureWidthPix * textureWidthPix];
                // Pixel 0 always takes the leg's base colour and pixels 1-3 take colour i. With
                // point filtering, the UV (0.1, 0.1) samples the base colour and (0.7, 0.1)
                // samples colour i, which gives a fill that differs from the border.
                colorCycleIndex = i % 4;
                colorPixs[0] = legColors[legType, 0];
                colorPixs[1] = legColors[legType, colorCycleIndex];
                colorPixs[2] = legColors[legType, colorCycleIndex];
                colorPixs[3] = legColors[legType, colorCycleIndex];

                // Created without mipmaps, so sampling reads these four pixels directly; RGB24
                // drops alpha, which the opaque colours here do not use.
                Texture2D texture = new Texture2D(textureWidthPix, textureWidthPix, TextureFormat.RGB24, false);
                texture.filterMode = FilterMode.Point;
                texture.SetPixels32(colorPixs, 0);
                texture.Apply();

                sharedMaterials[legType][i].mainTexture = texture;
            }
        }

        // Same construction as above but from selectedLegColors; only UpdateSelectedGo assigns
        // these to the indicator.
        selectedLegMaterials = new Material[4][];
        for (int legType = 0; legType < selectedLegMaterials.Length; legType++)
        {
            selectedLegMaterials[legType] = new Material[4];
            for (int i = 0; i < selectedLegMaterials[legType].Length; i++)
            {
                selectedLegMaterials[legType][i] = new Material(Shader.Find("Unlit/Texture"));
                colorPixs = new Color32[textureWidthPix * textureWidthPix];
                colorCycleIndex = i % 4;
                colorPixs[0] = selectedLegColors[legType, 0];
                colorPixs[1] = selectedLegColors[legType, colorCycleIndex];
                colorPixs[2] = selectedLegColors[legType, colorCycleIndex];
                colorPixs[3] = selectedLegColors[legType, colorCycleIndex];

                Texture2D texture = new Texture2D(textureWidthPix, textureWidthPix, TextureFormat.RGB24, false);
                texture.filterMode = FilterMode.Point;
                texture.SetPixels32(colorPixs, 0);
                texture.Apply();

                selectedLegMaterials[legType][i].mainTexture = texture;
            }
        }

        if (showDebugGos)
        {

            // Index i maps to leg i / 4 and state i % 4. The loop starts at 4, leg 0's black
            // materials are left out.
            debugSharedMaterials = new GameObject[16];

            for (int i = 4; i < debugSharedMaterials.Length; i++)
            {
                debugSharedMaterials[i] = new GameObject();
                debugSharedMaterials[i].name = "Debug Shared Material Go #" + i;
                debugSharedMaterials[i].transform.parent = transform;

                debugSharedMaterials[i].AddComponent<MeshRenderer>();
                debugSharedMaterials[i].AddComponent<MeshFilter>();
                debugSharedMaterials[i].GetComponent<MeshRenderer>().sharedMaterial = sharedMaterials[i / 4][i % 4];
            }


            debugSelectedLegMaterials = new GameObject[16];

            for (int i = 4; i < debugSelectedLegMaterials.Length; i++)
            {
                debugSelectedLegMaterials[i] = new GameObject();
                debugSelectedLegMaterials[i].name = "Debug Selected Leg Material Go #" + i;
                debugSelectedLegMaterials[i].transform.parent = transform;

                debugSelectedLegMaterials[i].AddComponent<MeshRenderer>();
                debugSelectedLegMaterials[i].AddComponent<MeshFilter>();
                debugSelectedLegMaterials[i].GetComponent<MeshRenderer>().sharedMaterial = selectedLegMaterials[i / 4][i % 4];
            }

        }
    }

    /// <summary>
    /// Rebuilds the shared vertices for the current triangleSize w and triangleBorderWidth. The
    /// nominal triangle has its apex v1 at the local origin and base corners at (-w, -w) and (w,
    /// -w) in x/z. Each corner of the inner and outer outlines is the intersection of a base line
    /// moved by half the border with a side line moved by the same distance.
    /// </summary>
    private void updateSharedMesh()
    {
        // Half, because the inner outline moves this far inward and the outer one this far
        // outward, giving a ring one full border width across.
        float borderWidth = triangleBorderWidth / 2.0f;
        float width = triangleSize;

        Vector3 v1, v2, v3;
        float borderHeight;

        // The apex sits at the local origin, so setting a triangle's position to a photo position
        // puts its tip on that point while the body extends toward local -z.
        v1.x = Vector3.zero.x;
        v1.z = Vector3.zero.z;
        v2.x = Vector3.zero.x - width;
        v2.z = Vector3.zero.z - width;
        v3.x = Vector3.zero.x + width;
        v3.z = Vector3.zero.z - width;

        v1.y = 0;
        v2.y = 0;
        v3.y = 0;

        meshVertices[3] = v1;
        meshVertices[4] = v2;
        meshVertices[5] = v3;
        meshVertices[6] = v1;
        meshVertices[7] = v2;
        meshVertices[8] = v3;

        // Base corners move only in z here: inner 4 and 5 up, outer 7 and 8 down; their x is set
        // further on where the base lines meet the moved sides.
        meshVertices[4].z += borderWidth;
        meshVertices[5].z += borderWidth;
        meshVertices[7].z -= borderWidth;
        meshVertices[8].z -= borderWidth;

        // This is the side length w√2. It needs triangleSize above zero, because at zero size this
        // length and the side x components used as divisors are both zero.
        borderHeight = Mathf.Sqrt(v1.squaredDistanceToInXandZ(v2));

        Vector3 hypotenuseLineStart, hypotenuseLineEnd;
        Vector3 borderWidthMod, triangleSide1;
        float directionCoefficient, directionOffset;

        triangleSide1 = v3 - v1;
        triangleSide1.y = 0;

        borderWidthMod = new Vector3();
        // For the right side (w, -w) this gives (borderWidth/√2, borderWidth/√2), a vector of
        // length borderWidth at right angles to the side, pointing away from the triangle.
        borderWidthMod.x = (borderWidth / borderHeight) * Mathf.Abs(triangleSide1.z);
        borderWidthMod.z = (borderWidth / borderHeight) * Mathf.Abs(triangleSide1.x);

        hypotenuseLineStart.x = v1.x + borderWidthMod.x;
        hypotenuseLineStart.z = v1.z + borderWidthMod.z;
        hypotenuseLineStart.y = 0;
        hypotenuseLineEnd.x = v3.x + borderWidthMod.x;
        hypotenuseLineEnd.z = v3.z + borderWidthMod.z;
        hypotenuseLineEnd.y = 0;

        if (showDebugGos)
        {
            debugOffsetGo[0].transform.position = hypotenuseLineStart;
            debugOffsetGo[1].transform.position = hypotenuseLineEnd;
        }
        // The moved side is written as z = k·x + c; here k = -1. Example with w = 1 and
        // triangleBorderWidth 0.2 (borderWidth 0.1): c = 0.1414, so vertex 6 gets z = 0.1414 and
        // vertex 8, at z = -1.1, gets x = 1.2414.
        directionCoefficient = triangleSide1.z / triangleSide1.x;
        directionOffset = hypotenuseLineStart.z - (directionCoefficient * hypotenuseLineStart.x);

        // Vertex 6 keeps x = 0; both sides have the same slope magnitude, so the outer apex lies
        // on the centre line, and intersecting one side is enough.
        meshVertices[6].z = directionOffset;
        meshVertices[8].x = (meshVertices[8].z - directionOffset) / directionCoefficient;

        // Subtracting the offset moves the right side inward; in the example c = -0.1414, giving
        // vertex 3 z = -0.1414 and vertex 5, at z = -0.9, x = 0.7586.
        hypotenuseLineStart.x = v1.x - borderWidthMod.x;
        hypotenuseLineStart.z = v1.z - borderWidthMod.z;
        hypotenuseLineStart.y = 0;
        hypotenuseLineEnd.x = v3.x - borderWidthMod.x;
        hypotenuseLineEnd.z = v3.z - borderWidthMod.z;
        hypotenuseLineEnd.y = 0;

        if (showDebugGos)
        {
            debugOffsetGo[2].transform.position = hypotenuseLineStart;
            debugOffsetGo[3].transform.position = hypotenuseLineEnd;
        }

        directionCoefficient = triangleSide1.z / triangleSide1.x;
        directionOffset = hypotenuseLineStart.z - (directionCoefficient * hypotenuseLineStart.x);

        meshVertices[3].z = directionOffset;
        meshVertices[5].x = (meshVertices[5].z - directionOffset) / directionCoefficient;

        // The left side (-w, -w) has slope +1 and its outward direction is toward -x and +z, so
        // the x offset is subtracted for the outer line and added for the inner one.
        triangleSide1 = v2 - v1;
        triangleSide1.y = 0;

        borderWidthMod.x = (borderWidth / borderHeight) * Mathf.Abs(triangleSide1.z);
        borderWidthMod.z = (borderWidth / borderHeight) * Mathf.Abs(triangleSide1.x);


        hypotenuseLineStart.x = v1.x - borderWidthMod.x;
        hypotenuseLineStart.z = v1.z + borderWidthMod.z;
        hypotenuseLineStart.y = 0;
        hypotenuseLineEnd.x = v2.x - borderWidthMod.x;
        hypotenuseLineEnd.z = v2.z + borderWidthMod.z;
        hypotenuseLineEnd.y = 0;

        if (showDebugGos)
        {
            debugOffsetGo[4].transform.position = hypotenuseLineStart;
            debugOffsetGo[5].transform.position = hypotenuseLineEnd;
        }

        directionCoefficient = triangleSide1.z / triangleSide1.x;
        directionOffset = hypotenuseLineStart.z - (directionCoefficient * hypotenuseLineStart.x);

        // In the example c = 0.1414 and vertex 7 at z = -1.1 gets x = -1.2414, mirroring vertex 8.
        meshVertices[7].x = (meshVertices[7].z - directionOffset) / directionCoefficient;

        hypotenuseLineStart.x = v1.x + borderWidthMod.x;
        hypotenuseLineStart.z = v1.z - borderWidthMod.z;
        hypotenuseLineStart.y = 0;
        hypotenuseLineEnd.x = v2.x + borderWidthMod.x;
        hypotenuseLineEnd.z = v2.z - borderWidthMod.z;
        hypotenuseLineEnd.y = 0;

        if (showDebugGos)
        {
            debugOffsetGo[6].transform.position = hypotenuseLineStart;
            debugOffsetGo[7].transform.position = hypotenuseLineEnd;
        }
        directionCoefficient = triangleSide1.z / triangleSide1.x;
        directionOffset = hypotenuseLineStart.z - (directionCoefficient * hypotenuseLineStart.x);

        // In the example vertex 4 at z = -0.9 gets x = -0.7586, mirroring vertex 5.
        meshVertices[4].x = (meshVertices[4].z - directionOffset) / directionCoefficient;

        // The fill takes the inner outline, so it covers exactly the area inside the ring.
        meshVertices[0] = meshVertices[3];
        meshVertices[1] = meshVertices[4];
        meshVertices[2] = meshVertices[5];

        // Bounds are recalculated because the triangle grows or shrinks, and stale bounds would
        // let the renderer cull it at the wrong size.
        sharedMesh.vertices = meshVertices;
        sharedMesh.RecalculateNormals();
        sharedMesh.RecalculateBounds();

        // The trailing mesh copies only the ring vertices 3-8, in the same order, as indices 0-5.
        selectedEndPointTrailingGoMeshVertices[0] = meshVertices[3];
        selectedEndPointTrailingGoMeshVertices[1] = meshVertices[4];
        selectedEndPointTrailingGoMeshVertices[2] = meshVertices[5];
        selectedEndPointTrailingGoMeshVertices[3] = meshVertices[6];
        selectedEndPointTrailingGoMeshVertices[4] = meshVertices[7];
        selectedEndPointTrailingGoMeshVertices[5] = meshVertices[8];
        selectedEndPointTrailingGoMesh.vertices = selectedEndPointTrailingGoMeshVertices;
        selectedEndPointTrailingGoMesh.RecalculateNormals();
        selectedEndPointTrailingGoMesh.RecalculateBounds();

        if (showDebugGos)
        {
            debugVerticesGo[0].transform.position = meshVertices[3];
            debugVerticesGo[1].transform.position = meshVertices[4];
            debugVerticesGo[2].transform.position = meshVertices[5];
            debugVerticesGo[3].transform.position = meshVertices[6];
            debugVerticesGo[4].transform.position = meshVertices[7];
            debugVerticesGo[5].transform.position = meshVertices[8];

            debugBorderGo[0].transform.position = v1;
            debugBorderGo[1].transform.position = v2;
            debugBorderGo[2].transform.position = v3;
        }

    }


    /// <summary>
    /// Order matters: the colour tables must exist before initMaterials, and the leg 1 template
    /// must exist before legs 0, 2 and 3 and the selection markers are cloned from it.
    /// triangleParentGo must already exist, which CreateTriangleGos ensures.
    /// </summary>
    private void initTemplateGo()
    {
        // Must come first, because meshTriangles is copied into the template mesh below.
        initSharedMesh();
        // Example: a strip with legOrder 2 is lifted 0.2 normally and 0.5 at an end whose photo
        // index equals photoOnIndex.
        legHeightOffsets = new float[2, 4];

        legHeightOffsets[0, 1] = 0.1f;
        legHeightOffsets[0, 2] = 0.2f;
        legHeightOffsets[0, 3] = 0.3f;

        legHeightOffsets[1, 1] = 0.4f;
        legHeightOffsets[1, 2] = 0.5f;
        legHeightOffsets[1, 3] = 0.6f;

        legTemplateGos = new GameObject[4];

        legColors = new Color32[4, 4];
        // The two refly colours fill states 2 and 3 for legs 1 to 3, so those states differ only
        // in their border colour.
        reflyOnColor = new Color32(192, 0, 192, 255);
        reflyOffColor = new Color32(255, 128, 255, 255);
        legColors[0, 0] = Color.black;
        legColors[0, 1] = Color.black;
        legColors[0, 2] = Color.black;
        legColors[0, 3] = Color.black;

        legColors[1, 0] = Color.blue;
        legColors[1, 1] = new Color32(224, 224, 255, 255);
        legColors[1, 2] = reflyOnColor;
        legColors[1, 3] = reflyOffColor;

        legColors[2, 0] = Color.red;
        legColors[2, 1] = new Color32(255, 224, 224, 255);
        legColors[2, 2] = reflyOnColor;
        legColors[2, 3] = reflyOffColor;

        legColors[3, 0] = Color.black;
        legColors[3, 1] = new Color32(240, 240, 240, 255);
        legColors[3, 2] = reflyOnColor;
        legColors[3, 3] = reflyOffColor;

        debugLegColors = new Color32[16];

        for (int i = 0; i < debugLegColors.Length; i++)
        {
            debugLegColors[i] = legColors[i / 4, i % 4];
        }


        selectedLegColors = new Color32[4, 4];

        selectedLegColors[0, 0] = Color.black;
        selectedLegColors[0, 1] = Color.black;
        selectedLegColors[0, 2] = Color.black;
        selectedLegColors[0, 3] = Color.black;

        selectedLegColors[1, 0] = Color.white;
        selectedLegColors[1, 1] = new Color32(224, 224, 255, 255);
        selectedLegColors[1, 2] = reflyOnColor;
        selectedLegColors[1, 3] = reflyOffColor;

        selectedLegColors[2, 0] = Color.green;
        selectedLegColors[2, 1] = new Color32(255, 224, 224, 255);
        selectedLegColors[2, 2] = reflyOnColor;
        selectedLegColors[2, 3] = reflyOffColor;

        selectedLegColors[3, 0] = new Color32(255, 255, 0, 255);
        selectedLegColors[3, 1] = new Color32(240, 240, 240, 255);
        selectedLegColors[3, 2] = reflyOnColor;
        selectedLegColors[3, 3] = reflyOffColor;

        debugSelectedLegColors = new Color32[16];

        for (int i = 0; i < debugSelectedLegColors.Length; i++)
        {
            debugSelectedLegColors[i] = selectedLegColors[i / 4, i % 4];
        }



        initMaterials();

        // Only index 1 of these arrays is filled below.
        legMeshVertices = new Vector3[4][];
        legMeshUvs = new List<List<Vector2>>(4);
        legMeshTriangles = new int[4][];

        // Placeholder, so that the list added for legType 1 lands at index 1.
        legMeshUvs.Add(new List<Vector2>(9));

        int legType = 1;
        legTemplateGos[legType] = new GameObject();
        legTemplateGos[legType].AddComponent<MeshFilter>();
        legTemplateGos[legType].AddComponent<MeshRenderer>();
        // Inactive, so the template never renders and its clones start inactive as well.
        legTemplateGos[legType].SetActive(false);
        legTemplateGos[legType].transform.parent = transform;
        legTemplateGos[legType].GetComponent<Renderer>().sharedMaterial = sharedMaterials[legType][0];
        legMeshVertices[legType] = new Vector3[9];

        legMeshUvs.Add(new List<Vector2>(9));

        // Vertices 0-2 are the fill and sample the state colour; vertices 3-8 are the ring and
        // sample the base colour.
        for (int i = 0; i < 3; i++)
        {
            legMeshUvs[legType].Add(new Vector2(0.7f, 0.1f));
        }
        for (int i = 3; i < legMeshVertices[legType].Length; i++)
        {
            legMeshUvs[legType].Add(new Vector2(0.1f, 0.1f));
        }

        legMeshTriangles[legType] = new int[meshTriangles.Length];

        for (int j = 0; j < meshTriangles.Length; j++)
        {
            legMeshTriangles[legType][j] = meshTriangles[j];
        }
        Mesh newMesh = new Mesh();
        // Marked dynamic because updateSharedMesh rewrites its vertices on every zoom change.
        newMesh.MarkDynamic();
        newMesh.vertices = legMeshVertices[legType];
        newMesh.SetUVs(0, legMeshUvs[legType]);
        newMesh.triangles = legMeshTriangles[legType];
        // From here on, updateSharedMesh writes into this mesh, which the template and all its
        // clones share.
        sharedMesh = newMesh;
        legTemplateGos[legType].GetComponent<MeshFilter>().sharedMesh = newMesh;

        // The clones share leg 1's mesh but need their own material, assigned next.
        legTemplateGos[0] = Instantiate(legTemplateGos[1], transform);
        legTemplateGos[2] = Instantiate(legTemplateGos[1], transform);
        legTemplateGos[3] = Instantiate(legTemplateGos[1], transform);


        legTemplateGos[0].GetComponent<Renderer>().sharedMaterial = sharedMaterials[0][0];
        legTemplateGos[2].GetComponent<Renderer>().sharedMaterial = sharedMaterials[2][0];
        legTemplateGos[3].GetComponent<Renderer>().sharedMaterial = sharedMaterials[3][0];



        dummyMeshUvs = new List<Vector2>(legMeshUvs[1]);

        legTemplateGos[0].name = "0. Black Leg Endpoint Template";
        legTemplateGos[1].name = "1. Blue Leg Endpoint Template";
        legTemplateGos[2].name = "2. Red Leg Endpoint Template";
        legTemplateGos[3].name = "3. Black Leg Endpoint Template";

        // --------------------------------
        // selected indicator
        // --------------------------------

        selectedEndPointIndicatorGo = Instantiate(legTemplateGos[1], transform);
        // Starts with selected state 1; UpdateSelectedGo picks the real state. Its parent sits at
        // the origin with unit scale, so world positions copied onto it match the triangle it
        // covers.
        selectedEndPointIndicatorGo.GetComponent<Renderer>().sharedMaterial = selectedLegMaterials[1][1];
        selectedEndPointIndicatorGo.name = "Selected Leg Indicator Go";
        selectedEndPointIndicatorGo.transform.parent = triangleParentGo.transform;

        // --------------------------------
        // trailing go
        // --------------------------------
        selectedEndPointTrailingGoMeshVertices = new Vector3[6];
        // All UVs sample pixel 0 of whatever texture the renderer uses, so the trailing ring shows
        // a single colour.
        selectedEndPointTrailingGoMeshUvs = new Vector2[6];
        for (int i = 0; i < selectedEndPointTrailingGoMeshUvs.Length; i++)
        {
            selectedEndPointTrailingGoMeshUvs[i] = new Vector2(0.1f, 0.1f);
        }
        // Same pattern as meshTriangles with 0-5 standing for shared vertices 3-8, so it draws the
        // ring without the fill.
        selectedEndPointTrailingGoMeshTriangles = new int[] {
                3, 0, 2,
                2, 0, 3,

                3, 2, 5,
                5, 2, 3,

                3, 1, 0,
                0, 1, 3,

                3, 4, 1,
                1, 4, 3,

                1, 5, 2,
                2, 5, 1,

                1, 4, 5,
                5, 4, 1
        };
        selectedEndPointTrailingGoMesh = new Mesh();
        selectedEndPointTrailingGoMesh.vertices = selectedEndPointTrailingGoMeshVertices;
        selectedEndPointTrailingGoMesh.uv = selectedEndPointTrailingGoMeshUvs;
        selectedEndPointTrailingGoMesh.triangles = selectedEndPointTrailingGoMeshTriangles;

        // Cloned from the template but given its own mesh below, so the shared fill is not drawn
        // for it.
        selectedEndPointTrailingGo = Instantiate(legTemplateGos[1], transform);
        selectedEndPointTrailingGo.setColor(new Color32(0, 121, 163, 255), false);
        selectedEndPointTrailingGo.name = "Selected Leg Trailing Go";
        selectedEndPointTrailingGo.transform.parent = triangleParentGo.transform;
        selectedEndPointTrailingGo.GetComponent<MeshFilter>().sharedMesh = selectedEndPointTrailingGoMesh;

    }

    /// <summary>
    /// Makes a start and an end triangle for each strip. strip.legId and strip.legOrder must lie in
    /// 0-3, and both displayed photo indices must be valid in photoPositions.
    /// </summary>
    private void _CreateTriangleGos()
    {
        for (int i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; i++)
        {
            GameObject triGo;
            GameObject mainTemplateGo;
            FlyPlanStrip strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i];
            Vector3 legStartPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedFirstPhotoIndex].position;
            Vector3 legEndPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedLastPhotoIndex].position;

            // Row 0 is used at creation; the first refresh switches an end to row 1 when
            // photoOnIndex sits on it.
            legStartPos.y += legHeightOffsets[0, strip.legOrder];
            legEndPos.y += legHeightOffsets[0, strip.legOrder];

            mainTemplateGo = legTemplateGos[strip.legId];

            triGo = Instantiate(mainTemplateGo, transform);
            triGo.name = "Start Triangle for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
            triGo.transform.parent = triangleParentGo.transform;
            float legRotationDirection;
            // Templates keep an identity rotation, so Rotate sets an absolute yaw. Example:
            // direction.y = 90 with last index ≥ first gives the start triangle yaw 90 and the end
            // triangle 270; a reversed strip swaps them, so the two always face opposite ways.
            if (strip.displayedLastPhotoIndex >= strip.displayedFirstPhotoIndex)
            {
                legRotationDirection = strip.direction.y;
            }
            else
            {
                legRotationDirection = strip.direction.y + 180;
            }
            triGo.transform.Rotate(new Vector3(0, legRotationDirection, 0));
            triGo.transform.position = legStartPos;
            // Kept hidden until the first UpdateTriangleGos gives it a material and shows it.
            triGo.SetActive(false);
            strip.startTriangleGo = triGo;
            strip.startTriangleRenderer = triGo.GetComponent<Renderer>();

            mainTemplateGo = legTemplateGos[strip.legId];

            triGo = Instantiate(mainTemplateGo, transform);
            triGo.name = "End Triangle for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
            triGo.transform.parent = triangleParentGo.transform;
            if (strip.displayedLastPhotoIndex >= strip.displayedFirstPhotoIndex)
            {
                legRotationDirection = strip.direction.y + 180;
            }
            else
            {
                legRotationDirection = strip.direction.y;
            }
            triGo.transform.Rotate(new Vector3(0, legRotationDirection, 0));
            triGo.transform.position = legEndPos;
            triGo.SetActive(false);
            strip.endTriangleGo = triGo;
            strip.endTriangleRenderer = triGo.GetComponent<Renderer>();

            // Makes the next refresh assign materials, since the clones still carry their
            // template's state 0 material.
            strip.triangleFillColorNeedChange = true;
        }
    }

    /// <summary>
    /// Resets this object to the origin and unit scale, so children placed at world photo positions
    /// match their local coordinates. Any exception is logged and swallowed, which can leave the
    /// setup half built.
    /// </summary>
    public void CreateTriangleGos()
    {
        try
        {
            transform.localScale = Vector3.one;
            transform.position = Vector3.zero;

            // 4 mm in the editor and 3 mm on device; the border stays 0.3 mm either way.
            if (Application.isEditor)
            {
                triangleMmSize = 4.0f;
            }
            else
            {
                triangleMmSize = 2.0f;
                triangleMmSize = 3.0f;
            }
            triangleMmBorderWidth = 0.3f;

            // Parent of every strip triangle, the indicator and the trailing go, so hideTriangles
            // and showTriangles act on all of them at once.
            triangleParentGo = new GameObject();
            triangleParentGo.transform.parent = transform;
            triangleParentGo.transform.position = Vector3.zero;
            triangleParentGo.transform.localScale = Vector3.one;
            triangleParentGo.name = "End Point Triangle Parent";


            initTemplateGo();
            _CreateTriangleGos();

            // Debug helpers exist only in the editor; they are created here, before the first
            // updateSharedMesh moves them.
            if (!Application.isEditor)
            {
                showDebugGos = false;
            }
            if (showDebugGos)
            {
                debugVerticesGo = new GameObject[6];
                debugBorderGo = new GameObject[3];
                debugOffsetGo = new GameObject[8];

                for (int i = 0; i < debugVerticesGo.Length; i++)
                {
                    debugVerticesGo[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    debugVerticesGo[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    debugVerticesGo[i].SetActive(true);
                    debugVerticesGo[i].name = "Vertices " + i;
                    debugVerticesGo[i].transform.parent = transform;
                }
                for (int i = 0; i < debugBorderGo.Length; i++)
                {
                    debugBorderGo[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    debugBorderGo[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    debugBorderGo[i].SetActive(true);
                    debugBorderGo[i].name = "Border " + i;
                    debugBorderGo[i].transform.parent = transform;
                }
                for (int i = 0; i < debugOffsetGo.Length; i++)
                {
                    debugOffsetGo[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    debugOffsetGo[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    debugOffsetGo[i].SetActive(true);
                    debugOffsetGo[i].name = "Offset " + i;
                    debugOffsetGo[i].transform.parent = transform;
                }

                debugVerticesGo[0].setColor(Color.red, false);
                debugVerticesGo[1].setColor(Color.green, false);
                debugVerticesGo[2].setColor(Color.blue, false);
                debugVerticesGo[3].setColor(Color.magenta, false);
                debugVerticesGo[4].setColor(new Color32(128, 255, 0, 255), false);
                debugVerticesGo[5].setColor(Color.cyan, false);

                debugBorderGo[0].setColor(new Color32(247, 120, 107, 255), false);
                debugBorderGo[1].setColor(new Color32(214, 255, 70, 255), false);
                debugBorderGo[2].setColor(new Color32(135, 189, 216, 255), false);

                debugOffsetGo[0].setColor(Color.red, false);
                debugOffsetGo[1].setColor(Color.green, false);
                debugOffsetGo[2].setColor(Color.blue, false);
                debugOffsetGo[3].setColor(Color.magenta, false);
                debugOffsetGo[4].setColor(Color.red, false);
                debugOffsetGo[5].setColor(Color.green, false);
                debugOffsetGo[6].setColor(Color.blue, false);
                debugOffsetGo[7].setColor(Color.magenta, false);
            }

            hide = false;
            // Makes the next Update clear the selection, position every triangle and show it.
            stripsUpdated = true;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            Debug.LogError(ex.StackTrace);
        }
    }

    /// <summary>
    /// Does nothing when already hidden; deactivating the parent hides all child triangles without
    /// touching their own active flags.
    /// </summary>
    private void hideTriangles()
    {
        if (hide)
        {
            return;
        }
        if (triangleParentGo.activeInHierarchy)
        {
            triangleParentGo.SetActive(false);
        }
        hide = true;
    }

    /// <summary>
    /// Reverses hideTriangles; the children's own active flags decide what appears once the parent
    /// is active again.
    /// </summary>
    private void showTriangles()
    {
        if (!hide)
        {
            return;
        }
        if (!triangleParentGo.activeInHierarchy)
        {
            triangleParentGo.SetActive(true);
        }
        hide = false;
    }

    /// <summary>
    /// Skips the work only for an orthographic camera whose size and aspect both match the last
    /// stored values. Otherwise it recomputes the size and raises sizeChanged only when the world
    /// size really differs, so a camera with unchanged size costs no mesh rebuild.
    /// </summary>
    private void updateBasedOnCameraZoom()
    {
        if (currentCamera.orthographic && (previousCameraOrthoSize == currentCamera.orthographicSize) && (previousCameraAspect == currentCamera.aspect))
        {
            return;
        }
        float previousSize = triangleSize;
        triangleSize = currentCamera.ConvertMilliMeterToWorldUnits(triangleMmSize);

        previousCameraAspect = currentCamera.aspect;
        previousCameraOrthoSize = currentCamera.orthographicSize;
        // The border width is recomputed only together with a size change, since both come from
        // the same camera conversion.
        if (triangleSize == previousSize)
        {
            return;
        }

        triangleBorderWidth = currentCamera.ConvertMilliMeterToWorldUnits(triangleMmBorderWidth);
        sizeChanged = true;

    }

    /// <summary>
    /// Refreshes one strip with the same steps as the UpdateTriangleGos loop body, but without its
    /// try/catch, so exceptions reach the caller.
    /// </summary>
    public void updateIndividualStripTriangleGos(FlyPlanStrip strip)
    {
        if (!strip.show)
        {
            if (strip.startTriangleGo.activeSelf)
            {
                strip.startTriangleGo.SetActive(false);
            }
            if (strip.endTriangleGo.activeSelf)
            {
                strip.endTriangleGo.SetActive(false);
            }
            return;
        }

        Vector3 startPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedFirstPhotoIndex].position;
        Vector3 endPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedLastPhotoIndex].position;
        Vector3 position = startPos;

        int legHeightOffsetsIndex;
        // Row 1 lifts the end that photoOnIndex sits on above the other triangles of the same
        // legOrder.
        if (strip.photoOnIndex == strip.displayedFirstPhotoIndex)
        {
            legHeightOffsetsIndex = 1;
        }
        else
        {
            legHeightOffsetsIndex = 0;
        }
        position.y += legHeightOffsets[legHeightOffsetsIndex, strip.legOrder];

        if (position != strip.startTriangleGo.transform.position)
        {
            strip.startTriangleGo.transform.position = position;
        }

        position = endPos;
        if (strip.photoOnIndex == strip.displayedLastPhotoIndex)
        {
            legHeightOffsetsIndex = 1;
        }
        else
        {
            legHeightOffsetsIndex = 0;
        }
        position.y += legHeightOffsets[legHeightOffsetsIndex, strip.legOrder];

        if (position != strip.endTriangleGo.transform.position)
        {
            strip.endTriangleGo.transform.position = position;
        }

        // Non-refly: the end at photoOnIndex gets state 0 and the other end state 1, or both state
        // 1 when photoOnIndex is at neither end. Refly strips use states 2 and 3 in the same
        // pattern.
        if (strip.triangleFillColorNeedChange)
        {
            int startMaterialIndex;
            int endMaterialIndex;
            if (strip.legRefly)
            {
                if (strip.photoOnIndex == strip.displayedFirstPhotoIndex)
                {
                    startMaterialIndex = 2;
                    endMaterialIndex = 3;
                }
                else
                {
                    if (strip.photoOnIndex == strip.displayedLastPhotoIndex)
                    {
                        startMaterialIndex = 3;
                        endMaterialIndex = 2;
                    }
                    else
                    {
                        startMaterialIndex = 3;
                        endMaterialIndex = 3;
                    }
                }
            }
            else
            {
                if (strip.photoOnIndex == strip.displayedFirstPhotoIndex)
                {
                    startMaterialIndex = 0;
                    endMaterialIndex = 1;
                }
                else
                {
                    if (strip.photoOnIndex == strip.displayedLastPhotoIndex)
                    {
                        startMaterialIndex = 1;
                        endMaterialIndex = 0;
                    }
                    else
                    {
                        startMaterialIndex = 1;
                        endMaterialIndex = 1;
                    }
                }
            }

            strip.startTriangleGo.GetComponent<MeshRenderer>().sharedMaterial = sharedMaterials[strip.legId][startMaterialIndex];
            strip.endTriangleGo.GetComponent<MeshRenderer>().sharedMaterial = sharedMaterials[strip.legId][endMaterialIndex];
        }

        // While AdjustLineButtonScript.isAdjustLineExec is set, the triangle hidden by
        // UpdateSelectedGo stays hidden so the indicator alone marks it.
        if (AdjustLineButtonScript.isAdjustLineExec)
        {
            if (!strip.startTriangleGo.activeSelf && strip.startTriangleGo != selectedEndPointGo)
            {
                strip.startTriangleGo.SetActive(true);
            }
            if (!strip.endTriangleGo.activeSelf && strip.endTriangleGo != selectedEndPointGo)
            {
                strip.endTriangleGo.SetActive(true);
            }
        }
        else
        {
            if (!strip.startTriangleGo.activeSelf)
            {
                strip.startTriangleGo.SetActive(true);
            }
            if (!strip.endTriangleGo.activeSelf)
            {
                strip.endTriangleGo.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Applies the same steps as updateIndividualStripTriangleGos to every strip. An exception
    /// stops the loop, leaving the remaining strips unchanged, and is logged as an error in the
    /// editor and as a plain log entry on device.
    /// </summary>
    private void UpdateTriangleGos()
    {
        try
        {
            for (int i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; i++)
            {
                FlyPlanStrip strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i];
                if (!strip.show)
                {
                    if (strip.startTriangleGo.activeSelf)
                    {
                        strip.startTriangleGo.SetActive(false);
                    }
                    if (strip.endTriangleGo.activeSelf)
                    {
                        strip.endTriangleGo.SetActive(false);
                    }
                    continue;
                }

                Vector3 startPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedFirstPhotoIndex].position;
                Vector3 endPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedLastPhotoIndex].position;
                Vector3 position = startPos;

                int legHeightOffsetsIndex;
                if (strip.photoOnIndex == strip.displayedFirstPhotoIndex)
                {
                    legHeightOffsetsIndex = 1;
                }
                else
                {
                    legHeightOffsetsIndex = 0;
                }
                position.y += legHeightOffsets[legHeightOffsetsIndex, strip.legOrder];

                if (position != strip.startTriangleGo.transform.position)
                {
                    strip.startTriangleGo.transform.position = position;
                }

                position = endPos;
                if (strip.photoOnIndex == strip.displayedLastPhotoIndex)
                {
                    legHeightOffsetsIndex = 1;
                }
                else
                {
                    legHeightOffsetsIndex = 0;
                }
                position.y += legHeightOffsets[legHeightOffsetsIndex, strip.legOrder];

                if (position != strip.endTriangleGo.transform.position)
                {
                    strip.endTriangleGo.transform.position = position;
                }

                if (strip.triangleFillColorNeedChange)
                {
                    int startMaterialIndex;
                    int endMaterialIndex;
                    if (strip.legRefly)
                    {
                        if (strip.photoOnIndex == strip.displayedFirstPhotoIndex)
                        {
                            startMaterialIndex = 2;
                            endMaterialIndex = 3;
                        }
                        else
                        {
                            if (strip.photoOnIndex == strip.displayedLastPhotoIndex)
                            {
                                startMaterialIndex = 3;
                                endMaterialIndex = 2;
                            }
                            else
                            {
                                startMaterialIndex = 3;
                                endMaterialIndex = 3;
                            }
                        }
                    }
                    else
                    {
                        if (strip.photoOnIndex == strip.displayedFirstPhotoIndex)
                        {
                            startMaterialIndex = 0;
                            endMaterialIndex = 1;
                        }
                        else
                        {
                            if (strip.photoOnIndex == strip.displayedLastPhotoIndex)
                            {
                                startMaterialIndex = 1;
                                endMaterialIndex = 0;
                            }
                            else
                            {
                                startMaterialIndex = 1;
                                endMaterialIndex = 1;
                            }
                        }
                    }

                    strip.startTriangleGo.GetComponent<MeshRenderer>().sharedMaterial = sharedMaterials[strip.legId][startMaterialIndex];
                    strip.endTriangleGo.GetComponent<MeshRenderer>().sharedMaterial = sharedMaterials[strip.legId][endMaterialIndex];
                }

                if (AdjustLineButtonScript.isAdjustLineExec)
                {
                    if (!strip.startTriangleGo.activeSelf && strip.startTriangleGo != selectedEndPointGo)
                    {
                        strip.startTriangleGo.SetActive(true);
                    }
                    if (!strip.endTriangleGo.activeSelf && strip.endTriangleGo != selectedEndPointGo)
                    {
                        strip.endTriangleGo.SetActive(true);
                    }
                }
                else
                {
                    if (!strip.startTriangleGo.activeSelf)
                    {
                        strip.startTriangleGo.SetActive(true);
                    }
                    if (!strip.endTriangleGo.activeSelf)
                    {
                        strip.endTriangleGo.SetActive(true);
                    }
                }

            }
            return;
        }
        catch (Exception ex)
        {
            if (Application.isEditor)
            {
                Debug.LogError("OverviewStripDisplayer.UpdateStripGos (): exception: " + ex);
                Debug.LogError(ex.StackTrace);
            }
            else
            {
                Debug.Log("OverviewStripDisplayer.UpdateStripGos (): exception: " + ex);
                Debug.Log(ex.StackTrace);
            }
        }
    }

    /// <summary>
    /// Keeps the current height, which UpdateSelectedGo set one unit above the selected triangle,
    /// and changes only x and z.
    /// </summary>
    public void moveTrailingGo(Vector3 pos)
    {
        selectedEndPointTrailingGo.transform.position = new Vector3(pos.x, selectedEndPointTrailingGo.transform.position.y, pos.z);
        if (!selectedEndPointTrailingGo.activeSelf)
        {
            selectedEndPointTrailingGo.SetActive(true);
        }
    }

    /// <summary>
    /// Moves the indicator and trailing go onto the given triangle and colours the indicator from
    /// the selected palette. Passing null for either argument hides both and clears the stored
    /// selection.
    /// </summary>
    public void UpdateSelectedGo(FlyPlanStrip selectedStrip, GameObject selectedEndPointGo)
    {
        if (selectedEndPointIndicatorGo == null)
        {
            return;
        }
        if (selectedStrip == null || selectedEndPointGo == null)
        {
            selectedEndPointIndicatorGo.SetActive(false);
            selectedEndPointTrailingGo.SetActive(false);
            // Clearing this lets the next UpdateTriangleGos reactivate the triangle that the
            // selection had hidden.
            this.selectedEndPointGo = null;
            return;
        }

        // reset position of selected go for rebuilding rotation
        selectedEndPointIndicatorGo.transform.position = Vector3.zero;
        selectedEndPointIndicatorGo.transform.rotation = Quaternion.identity;
        selectedEndPointIndicatorGo.transform.rotation = selectedEndPointGo.transform.rotation;
        // The parent sits at the origin with unit scale, so copying world rotation and position
        // makes the indicator cover the selected triangle exactly.
        selectedEndPointIndicatorGo.transform.position = selectedEndPointGo.transform.position;

        selectedEndPointTrailingGo.transform.position = Vector3.zero;
        selectedEndPointTrailingGo.transform.rotation = Quaternion.identity;
        selectedEndPointTrailingGo.transform.rotation = selectedEndPointGo.transform.rotation;
        // One unit above, so the trailing ring draws over the triangles.
        selectedEndPointTrailingGo.transform.position = selectedEndPointGo.transform.position + new Vector3(0, 1.0f, 0);

        int startMaterialIndex;
        int endMaterialIndex;
        // Same state table as the strip triangles, so the indicator shows the same state as the
        // triangle it replaces.
        if (selectedStrip.legRefly)
        {
            if (selectedStrip.photoOnIndex == selectedStrip.displayedFirstPhotoIndex)
            {
                startMaterialIndex = 2;
                endMaterialIndex = 3;
            }
            else
            {
                if (selectedStrip.photoOnIndex == selectedStrip.displayedLastPhotoIndex)
                {
                    startMaterialIndex = 3;
                    endMaterialIndex = 2;
                }
                else
                {
                    startMaterialIndex = 3;
                    endMaterialIndex = 3;
                }
            }
        }
        else
        {
            if (selectedStrip.photoOnIndex == selectedStrip.displayedFirstPhotoIndex)
            {
                startMaterialIndex = 0;
                endMaterialIndex = 1;
            }
            else
            {
                if (selectedStrip.photoOnIndex == selectedStrip.displayedLastPhotoIndex)
                {
                    startMaterialIndex = 1;
                    endMaterialIndex = 0;
                }
                else
                {
                    startMaterialIndex = 1;
                    endMaterialIndex = 1;
                }
            }
        }

        // startMaterialIndex applies to the start end and endMaterialIndex to the end end, matching the
        // start/end split in UpdateTriangleGos.
        if (selectedEndPointGo == selectedStrip.startTriangleGo)
        {
            selectedEndPointIndicatorGo.GetComponent<MeshRenderer>().sharedMaterial = selectedLegMaterials[selectedStrip.legId][startMaterialIndex];
        }
        else
        {
            if (selectedEndPointGo == selectedStrip.endTriangleGo)
            {
                selectedEndPointIndicatorGo.GetComponent<MeshRenderer>().sharedMaterial = selectedLegMaterials[selectedStrip.legId][endMaterialIndex];
            }
            else
            {
                // The object is neither end of this strip: the markers have already moved, but the
                // selection is not stored and nothing is shown or hidden.
                return;
            }
        }

        this.selectedEndPointGo = selectedEndPointGo;

        selectedEndPointIndicatorGo.SetActive(true);
        // Hides the real triangle; while isAdjustLineExec is set, the refresh methods leave it
        // inactive because it equals selectedEndPointGo.
        selectedEndPointGo.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Read on every frame, so a camera switch takes effect without any extra call.
        currentCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();

        // Hides everything in trackup mode, with a perspective camera, for an is_PSU_job plan, and
        // in ferry mode outside demo mode.
        if (ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup ||
            !currentCamera.orthographic || FlyPlanLoader.globBoolRecord.is_PSU_job || 
            (!ConfigurationFilesLoader.IsDemoMode && ConfigurationFilesLoader.FerryPlanLoader_Instance.IsFerryMode))
        {
            hideTriangles();
            return;
        }

        // Also hidden while a run is in progress with a selected strip whose legId is not 0.
        if ((ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip != null) &&
            (ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip.legId != 0) &&
            GlobalVariables.runInProgress)
        {
            hideTriangles();
            return;
        }

        // Runs only when not hidden, so size changes while hidden are picked up on the first
        // visible frame.
        updateBasedOnCameraZoom();

        if (sizeChanged)
        {
            updateSharedMesh();
        }
        // Clears the selection before the refresh, so UpdateTriangleGos reactivates a triangle the
        // selection had hidden.
        if (stripsUpdated)
        {
            UpdateSelectedGo(null, null);
        }
        if (stripsUpdated || sizeChanged)
        {
            stripsUpdated = false;
            UpdateTriangleGos();
            // Cleared after every refresh, whether it was caused by a strip change or by a size
            // change.
            ConfigurationFilesLoader.RunAdjustScript_Instance.waitingUpdate = false;
        }

        // Reset even when no refresh ran this frame.
        sizeChanged = false;
        showTriangles();
    }

}
}
