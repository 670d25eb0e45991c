/*
 * Reacts to two gestures. A swipe records its direction, and a rightward swipe, straight or
 * diagonal, moves the UI camera to its next target, while a leftward one moves it to the previous
 * target; other directions leave it still. A tap on an object whose name contains "Panel" plays
 * punch scale tweens on X and Y, unless that object is already tweening.
 */
using UnityEngine;
using EvdaVan.MobileSnapSHOT;

public class SwipeScript : MonoBehaviour
{
    public FingerGestures.SwipeDirection SwipeDirection;
    public UICamera3D UICamera;
    public float PunchDistance = 3f;
    public float PunchTime = 1f;

	private void OnSwipe(SwipeGesture gesture)
	{
		Vector2 move = gesture.Move;
		float speed = gesture.Velocity;
		SwipeDirection = gesture.Direction;
        MoveCamera();
	}

    void MoveCamera()
    {
        switch (SwipeDirection)
        {
            case FingerGestures.SwipeDirection.Right:
            case FingerGestures.SwipeDirection.UpperRightDiagonal:
            case FingerGestures.SwipeDirection.LowerRightDiagonal:
                UICamera.MoveToNextTarget();
                break;
            case FingerGestures.SwipeDirection.Left:
            case FingerGestures.SwipeDirection.UpperLeftDiagonal:
            case FingerGestures.SwipeDirection.LowerLeftDiagonal:
                UICamera.MoveToPreviousTarget();
                break;
        }
    }

    void OnTap(TapGesture gesture)
    {
        if (gesture.Selection != null && gesture.Selection.name.Contains("Panel") && !LeanTween.isTweening(gesture.Selection))
        {
			// Both tweens reset localScale to Vector3.one when they finish, so a scale other than
			// one before the tap is not restored.
			LeanTween.scaleX(gesture.Selection, gesture.Selection.transform.localScale.x * -PunchDistance, PunchTime).setEase(LeanTweenType.punch).setOnComplete(() => { gesture.Selection.transform.localScale = Vector3.one; });
			LeanTween.scaleY(gesture.Selection, gesture.Selection.transform.localScale.y * -PunchDistance, PunchTime).setEase(LeanTweenType.punch).setOnComplete(() => { gesture.Selection.transform.localScale = Vector3.one; });
        }
    }
}
