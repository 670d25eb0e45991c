// Stand-in for NGUI (UIWidget, UILabel, UISprite, UIPanel, UIButtonMessage, TweenScale, NGUITools): plain replacement written from the app's calls; draws nothing, widgets keep their text and size for the scene dump, TweenScale runs on the player loop.
using UnityEngine;

/// <summary>A widget's size in UI pixels.</summary>
public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    internal override string DumpDetail() => GetType().Name + " size=" + width + "x" + height + " color=" + color;
}

public class UILabel : UIWidget
{
    public string text = "";

    internal override string DumpDetail() =>
        "UILabel text=" + Engine.Q(text) + " size=" + width + "x" + height + " color=" + color;
}

public class UISprite : UIWidget
{
}

public class UIPanel : MonoBehaviour
{
    float areaWidth = -1f;

    /// <summary>The panel's width: the one given by the host, else the screen's.</summary>
    public float width
    {
        get => areaWidth >= 0f ? areaWidth : Screen.width;
        set => areaWidth = value;
    }
}

/// <summary>A click on the button object calls functionName on target.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    private void OnClick()
    {
        target.SendMessage(functionName);
    }
}

/// <summary>Scales its transform from `from` to `to` over duration seconds while enabled, then disables itself.</summary>
public class TweenScale : MonoBehaviour
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public float duration = 1f;
    float factor;

    public void PlayForward() => enabled = true;

    public void ResetToBeginning()
    {
        factor = 0f;
        transform.localScale = from;
    }

    void Update()
    {
        factor = duration > 0f ? Mathf.Min(1f, factor + Time.deltaTime / duration) : 1f;
        transform.localScale = Vector3.Lerp(from, to, factor);
        if (factor >= 1f) enabled = false;
    }
}

public static class NGUITools
{
    /// <summary>Sets every direct child of go active or inactive.</summary>
    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
            t.GetChild(i).gameObject.SetActive(state);
    }
}
