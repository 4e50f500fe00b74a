/*
 * Scrollable map view: the content transform moves inside a clipped UIPanel and its position is
 * clamped so the panel never shows past the content edges. Start sizes the clip. Update then turns
 * drags that begin inside the panel into a wanted position and eases the content toward it each
 * frame. Code can also set that target, add markers to the content and shift the depth of
 * collected widgets.
 */
using UnityEngine;
using System.Collections.Generic;

public class MGMapContainer:MonoBehaviour
{
	public Camera uiCamera;
	public UIPanel container;
	public Transform content;
	public Vector3 contentStartPosition;

	[System.Serializable]
	public class MGMapContentSize
	{
		public float width = 2024f;
		public float height = 2024f;
	}
	public MGMapContentSize contentSize = new MGMapContentSize();

	[System.Serializable]
	public class MGUIPanelSize
	{
		private UIPanel container;
		public float width = 1024f;
		public float height = 1024f;
		public float centerX { get {return width * 0.5f;}}
		public float centerY { get {return height * 0.5f;}}
		public void setSize(float _width, float _height)
		{
			width = _width;
			height = _height;
			
			// The clip center is half the size, so 1024 by 1024 gives (512, 512, 1024, 1024); init
			// must have set container before this runs.
			Vector4 _clipRange = new Vector4(centerX, centerY, width, height);
			container.clipRange = _clipRange;
		}
		public void updateSize()
		{
			setSize(width, height);
		}

		public void init(UIPanel _container)
		{
			container = _container;
			setSize(width, height);
		}

		private Bounds mBounds;
		private bool mCalculatedBounds = false;
		/// <summary>
		/// Computed on first read and then cached, so later layout changes are not picked up.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				if (!mCalculatedBounds)
				{
					mCalculatedBounds = true;
					mBounds = NGUIMath.CalculateRelativeWidgetBounds(container.transform, container.transform);
				}
				return mBounds;
			}
		}
	}
	public MGUIPanelSize mapSize = new MGUIPanelSize();

	public bool disableScrolling = false;

	private Vector3 _contentWantedPosition = Vector3.zero;
	private Vector3 contentWantedPosition{
		get{return _contentWantedPosition;}
		set{
			// Content may only move left and down: with content 2024 and map 1024 wide, x stays in
			// [-1000, 0].
			value.x = Mathf.Clamp(value.x, -(contentSize.width - mapSize.width), 0f);
			value.y = Mathf.Clamp(value.y, -(contentSize.height - mapSize.height), 0f);
			value.z = 0f;
			_contentWantedPosition = value;
		}
	}
	private Vector3 contentPosition{
		get{return content.transform.localPosition;}
		set{
			value.x = Mathf.Clamp(value.x, -(contentSize.width - mapSize.width), 0f);
			value.y = Mathf.Clamp(value.y, -(contentSize.height - mapSize.height), 0f);
			value.z = 0f;
			content.transform.localPosition = value;
		}
	}

	void Start()
	{
		if(uiCamera == null) 
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		// Making the content at least as large as the panel keeps the clamp minimum at or below
		// zero.
		if(contentSize.width < mapSize.width)
			contentSize.width = mapSize.width;
		if(contentSize.height < mapSize.height)
			contentSize.height = mapSize.height;

		mapSize.init(container);
	}

	void Update()
	{
		if(disableScrolling)
			return;

		inputController();

		// Easing stops within one unit (squared distance 1); otherwise the content covers a
		// deltaTime*2 share of the remaining gap each frame.
		if((contentWantedPosition - contentPosition).sqrMagnitude > 1f)
			contentPosition = Vector3.Lerp(contentPosition, contentWantedPosition, Time.deltaTime * 2f);
	}

	void inputController()
	{
		Tap tap = InputManager.getTap(0);

		if(tap.press)
		{
			if(hitestMap(tap.position))
			{
				// The drag delta is scaled by 44 and accumulated, and the setter clamps the target
				// on each step.
				contentWantedPosition += tap.deltaPosition * 44f;
			}
		}
	}

	bool hitestMap(Vector3 _position)
	{
		return container.IsVisible(uiCamera.ScreenToWorldPoint(_position));
	}

	public void moveTo(Vector3 _position)
	{
		contentWantedPosition = _position;
	}

	public void jumpTo(Vector3 _position)
	{
		contentWantedPosition = _position;
		contentPosition = contentWantedPosition;
	}

	public void addMarker(MGMapMarker _marker, Vector3 _position)
	{
		// Markers get z = -1 and, as children of content, scroll with it.
		_position.z = -1f;
		_marker.transform.SetParent(content.transform);
		_marker.transform.localPosition = _position;
		_marker.transform.localScale = Vector3.one;
	}
	
	private class TargetWidget
	{
		public UIWidget widget;
		public int _initialDepth;
		/// <summary>
		/// Offsets apply to the recorded depth, so repeated calls don't add up: depth 3 with offset
		/// 10 gives 13 every time.
		/// </summary>
		public void SetOffset(int _value)
		{
			widget.depth = _initialDepth + _value;
		}
		public void ResetDepth()
		{
			widget.depth = _initialDepth;
		}
	}
	private List<TargetWidget> uiWidgets = new List<TargetWidget>();
	/// <summary>
	/// Depth-first walk below _transform that records each widget with its current depth;
	/// _transform's own widgets are skipped and the list is never cleared.
	/// </summary>
	public void findAllUIWidgets(Transform _transform)
	{
		foreach(Transform child in _transform)
		{
			UIWidget[] _widgets = child.GetComponents<UIWidget>();
			foreach(UIWidget widget in _widgets)
			{
				TargetWidget tWidget = new TargetWidget();
				tWidget.widget = widget;
				tWidget._initialDepth = widget.depth;
				uiWidgets.Add(tWidget);
			}
			findAllUIWidgets(child);
		}
	}

	public void SetDepthOffset(int _value)
	{
		foreach(TargetWidget tWidget in uiWidgets)
		{
			tWidget.SetOffset(_value);
		}
	}

	public void ResetDepth()
	{
		foreach(TargetWidget widget in uiWidgets)
		{
			widget.ResetDepth();
		}
	}
}
