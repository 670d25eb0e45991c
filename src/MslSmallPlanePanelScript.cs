/*
 * Shows a two-line text label beside the airplane's propeller on screen using Unity's
 * immediate-mode GUI. It picks the top-down or third-person propeller as the anchor depending on
 * whether the current camera is orthographic. Awake fills in default texts and colours, finds both
 * anchors by scene path and sets a jitter margin of 2.5% of the screen size; OnGUI then places and
 * draws the label. As declared, deprecated starts true and nothing in the class changes it, so
 * OnGUI returns at its first check.
 */
using UnityEngine;
using EvdaVan.MobileSnapSHOT;

public class MslSmallPlanePanelScript : MonoBehaviour
{
    public bool showExistingSmallPlanePanel;
    public string topText;
    public string bottomText;
    private bool deprecated = true;
    public Color32 defaultColor;
    public Color32 flashingColor;
    public Color32 currentColor;
    public GameObject AnchorOrginInTopDownMode;
    public GameObject AnchorOrginInThirdPersonMode;
    public Vector3 onScreenPosition;
    public Vector3 previousPosition;
    private Vector3 margin;

    public bool Deprecated
    {
        get { return deprecated; }
    }

    void Awake()
    {
        showExistingSmallPlanePanel = true;
        transform.position = Vector3.zero;
        topText = " 00:00 ";
        bottomText = " 0 ";
        defaultColor = new Color32(255, 255, 206, 255);
        flashingColor = new Color32(255, 128, 0, 255);
        currentColor = defaultColor;
        // The margins are taken from the screen size once, so a later resize keeps the old values;
        // at 1000 × 800 they are 25 and 20 pixels.
        margin.x = Screen.width * 0.025f;
        margin.y = Screen.height * 0.025f;
        AnchorOrginInTopDownMode = GameObject.Find("Airplane Controller/Airplane Model/Top Down Airplane/propeller");
        AnchorOrginInThirdPersonMode = GameObject.Find("Airplane Controller/Airplane Model/3rd Person Airplane/propeller");
    }
    void Start()
    {
        initialize();
    }
    public void initialize()
    {
    }
    void Update()
    {
    }

    void OnGUI()
    {
        if (deprecated)
            return;

        if (!showExistingSmallPlanePanel)
            return;

        // Makes a copy of the skin's Button style, so the size, alignment and colour changes below
        // leave the shared skin untouched.
        GUIStyle customButton = new GUIStyle(GUI.skin.GetStyle("Button"));
        customButton.fontSize = 24;
        customButton.wordWrap = true;

        int labelHeight = 80;

        if (topText.Length == 0)
            return;


        if (EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode == false) // TopDown mode
            return;

        Camera currentCamera = EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();
        Vector3 anchorPosition;
        if (currentCamera.orthographic)
        {
            anchorPosition = AnchorOrginInTopDownMode.transform.position;
        }
        else
        {
            anchorPosition = AnchorOrginInThirdPersonMode.transform.position;
        }
        onScreenPosition = currentCamera.WorldToScreenPoint(anchorPosition);
        onScreenPosition.x += 20;
        // WorldToScreenPoint measures y from the bottom of the screen while GUI rectangles measure
        // from the top, so y is flipped. x was already shifted 20 pixels right of the propeller.
        onScreenPosition.y = Screen.height - onScreenPosition.y;
        // Moves smaller than the margin on both axes keep the last drawn position, so the label
        // does not jitter. With margins of 25 and 20, a move of 10 and 5 pixels is ignored, while
        // a 30-pixel move in x updates the position.
        if ((Mathf.Abs(onScreenPosition.x - previousPosition.x) < margin.x) && (Mathf.Abs(onScreenPosition.y - previousPosition.y) < margin.y))
        {
            onScreenPosition = previousPosition;
        }
        else
        {
            previousPosition = onScreenPosition;
        }

        // The label box is a quarter of the screen wide and 80 pixels high, with its top-left
        // corner at the anchor point.
        Rect rect = new Rect(onScreenPosition.x, onScreenPosition.y, Screen.width * 0.25f, labelHeight);

        customButton.alignment = TextAnchor.UpperLeft;
        customButton.fontSize = 20;
        customButton.normal.textColor = currentColor;

        GUI.Label(rect, topText + "\n" + bottomText, customButton);
    }
}
