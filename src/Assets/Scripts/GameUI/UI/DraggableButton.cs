/*
 * Lets a menu button be dragged across the screen with the finger and coast after release, keeping
 * a MenuWheel informed. OnPress clears momentum and builds a drag plane through the touch point.
 * OnDrag moves the widget along that plane and adds to its momentum. LateUpdate spends the
 * leftover momentum with a spring damper until the wheel can select a button. menuWheel must be
 * assigned, since every path that moves the button calls it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraggableButton : IgnoreTimeScale 
{
	#region Properties & Variables
	public UIButton uiButton;

	public delegate void OnDragFinished();
	public OnDragFinished onDragFinished;

	public bool smoothDragStart = true;
	public Vector3 scale = Vector3.one;
	public float momentumAmount = 35f;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public Vector3 currentMomentum = Vector3.zero;

	/// <summary>
	/// Total touch delta at the moment dragging began. It is subtracted from the touch position so
	/// the button does not jump by the distance the finger moved before NGUI reported a drag.
	/// </summary>
	public Vector2 mDragStartOffset = Vector2.zero;

	public bool mPressed = false;
	public bool mShouldMove = false;
	public bool mDragStarted = false;

	public Vector3 mMomentum = Vector3.zero;

	public Transform mTrans;
	public Plane mPlane;

	public Vector3 mLastPos;

	/// <summary>
	/// -10 means no touch owns the drag; OnDrag claims the current touch ID, and a release by that
	/// touch frees it.
	/// </summary>
	public int mDragID = -10;

	public float mScroll = 0f;

	public MenuWheel menuWheel;
	#endregion

	void Awake()
	{
		uiButton = GetComponent<UIButton> ();

		if (uiButton == null) 
		{
			Debug.LogError("Couldn't find the button");
		}

		mTrans = transform;

		mDragStarted = false;

		mDragID = -10;
	}

	void OnPress (bool pressed)
	{
		// Cache offset since touch statrting in this position, not at zero
		if (smoothDragStart)
		{
			if (pressed)
			{
				mDragStarted = false;
				mDragStartOffset = Vector2.zero;
			}
		}

		if (enabled && NGUITools.GetActive(gameObject))
		{
			if (!pressed && mDragID == UICamera.currentTouchID)
			{
				mDragID = -10;
			}
			mShouldMove = true;
			menuWheel.isMoving = true;
			mPressed = pressed;

			if (pressed)
			{
				// Remove all momentum on press
				mMomentum = Vector3.zero;
				mScroll = 0f;

				// Remember the hit position
				mLastPos = UICamera.lastHit.point;
				menuWheel.isMoving = true;

				// Create the plane to drag along
				mPlane = new Plane( mTrans.rotation * Vector3.back, mLastPos);
			}
			else
			{
				// Notify the widget of the drag end
				if(onDragFinished != null)
				{
					onDragFinished();
				}

				// A release with almost no momentum selects this button at once; otherwise
				// LateUpdate selects one once the coasting has slowed.
				if(mMomentum.magnitude < 0.01f)
				{
					menuWheel.isMoving = false;
					menuWheel.SelectButton(gameObject);
				}
			}
		}
	}

	void OnDrag ()
	{

		if (enabled && NGUITools.GetActive(gameObject) && mShouldMove)
		{
			menuWheel.isMoving = true;
			if (mDragID == -10)
			{
				mDragID = UICamera.currentTouchID;

			}
			// Touch clicks are decided by movement, so a press that turns into a drag is not also
			// reported as a click.
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

			if(smoothDragStart && !mDragStarted)
			{
				mDragStarted = true; 
				mDragStartOffset = UICamera.currentTouch.totalDelta;
			}

			Ray ray = !smoothDragStart ? UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos) : UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - mDragStartOffset);
			float dist = 0f;
			
			if (mPlane.Raycast(ray, out dist))
			{
				Vector3 currentPos = ray.GetPoint(dist);
				Vector3 offset = currentPos - mLastPos;
				mLastPos = currentPos;
				
				// The offset is scaled in local space, so a zero in scale locks that local axis of
				// the drag.
				if (offset.x != 0f || offset.y != 0f)
				{
					offset = mTrans.InverseTransformDirection(offset);
					offset.Scale(scale);
					offset = mTrans.TransformDirection(offset);
				}
				
				// Adjust the momentum
				mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);

				// Move the widget
				mTrans.localPosition += offset;

				menuWheel.Reposition(gameObject);
			}
		}
	}

	void LateUpdate ()
	{
		if (!Application.isPlaying) return;
		
		// Frame time from the base class, used for the spring functions below.
		float delta = UpdateRealTimeDelta();
		
		// Slowdown after recenter 
		if(mShouldMove && !mPressed)
		{
			mMomentum -= scale * (mScroll * 0.05f);

			// Apply momentum if possible
			if(mMomentum.magnitude > 0.0001f)
			{
				mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);

				Vector3 offset = NGUIMath.SpringDampen(ref mMomentum, 9f, delta);

				mTrans.localPosition += offset;

				menuWheel.Reposition(gameObject);

				// Notify the widget of the drag end
				if(mMomentum.magnitude < 0.0001f)
				{
					if(onDragFinished != null)
					onDragFinished();
				}

				if(mMomentum.magnitude < 0.3f && !mPressed)
				{
					menuWheel.SelectButton();
					menuWheel.isMoving = false;
				}

				return;
			}
			else
			{
				// Clear all residue momentum
				mScroll = 0f;
				mMomentum = Vector3.zero;
			}
		}
		else
		{
			mScroll = 0;
		}
		
		// Dampen the momentum
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
	}

}
