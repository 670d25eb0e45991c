// Stand-in for FingerGestures (TapGesture, DragGesture, PinchGesture, SwipeGesture, ContinuousGesturePhase, ScreenRaycastData): plain replacement written from the app's calls; recognises no touches itself, a host builds each gesture from screen positions and delivers it by SendMessage (OnTap, OnDragGesture, OnPinch, OnSwipe).
using UnityEngine;

public static class FingerGestures
{
    public enum SwipeDirection { Right, Left, Up, Down, UpperRightDiagonal, UpperLeftDiagonal, LowerRightDiagonal, LowerLeftDiagonal }
}

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

/// <summary>What the ray from Camera.main through a screen point hit.</summary>
public struct ScreenRaycastData
{
    public RaycastHit Hit3D;

    // Raycasts from Camera.main through the screen point; returns the hit collider's GameObject or null.
    internal static GameObject Cast(Vector2 screenPosition, out ScreenRaycastData data)
    {
        data = default;
        Camera cam = Camera.main;
        if (cam == null || !Physics.Raycast(cam.ScreenPointToRay(screenPosition), out data.Hit3D)) return null;
        return data.Hit3D.collider.gameObject;
    }
}

/// <summary>A tap at a screen position (pixels, origin bottom left).</summary>
public class TapGesture
{
    public Vector2 Position { get; }
    public GameObject Selection { get; }
    public ScreenRaycastData Raycast { get; }

    public TapGesture(Vector2 screenPosition)
    {
        Position = screenPosition;
        Selection = ScreenRaycastData.Cast(screenPosition, out ScreenRaycastData hit);
        Raycast = hit;
    }
}

/// <summary>One phase of a drag; Position is the finger's current screen position, Selection what it is over.</summary>
public class DragGesture
{
    public ContinuousGesturePhase Phase { get; }
    public Vector2 Position { get; }
    public Vector2 DeltaMove { get; }
    public Vector2 TotalMove { get; }
    public GameObject Selection { get; }
    public ScreenRaycastData Raycast { get; }

    public DragGesture(ContinuousGesturePhase phase, Vector2 screenPosition, Vector2 deltaMove, Vector2 totalMove)
    {
        Phase = phase;
        Position = screenPosition;
        DeltaMove = deltaMove;
        TotalMove = totalMove;
        Selection = ScreenRaycastData.Cast(screenPosition, out ScreenRaycastData hit);
        Raycast = hit;
    }
}

/// <summary>One phase of a pinch; Delta is the change of the gap between the fingers (pixels, positive when spreading).</summary>
public class PinchGesture
{
    public ContinuousGesturePhase Phase { get; }
    public float Delta { get; }

    public PinchGesture(ContinuousGesturePhase phase, float delta)
    {
        Phase = phase;
        Delta = delta;
    }
}

/// <summary>A swipe from one screen position to another in the given time.</summary>
public class SwipeGesture
{
    public Vector2 Move { get; }
    public float Velocity { get; }
    public FingerGestures.SwipeDirection Direction { get; }

    public SwipeGesture(Vector2 startPosition, Vector2 endPosition, float duration)
    {
        Move = endPosition - startPosition;
        Velocity = duration > 0f ? Move.magnitude / duration : 0f;
        // Eight 45-degree sectors around the move's angle, screen y up.
        float angle = Mathf.Atan2(Move.y, Move.x) * Mathf.Rad2Deg;
        int sector = Mathf.RoundToInt((angle + 360f) % 360f / 45f) % 8;
        FingerGestures.SwipeDirection[] bySector =
        {
            FingerGestures.SwipeDirection.Right, FingerGestures.SwipeDirection.UpperRightDiagonal,
            FingerGestures.SwipeDirection.Up, FingerGestures.SwipeDirection.UpperLeftDiagonal,
            FingerGestures.SwipeDirection.Left, FingerGestures.SwipeDirection.LowerLeftDiagonal,
            FingerGestures.SwipeDirection.Down, FingerGestures.SwipeDirection.LowerRightDiagonal,
        };
        Direction = bySector[sector];
    }
}
