/*
 * Lets gamepad or keyboard input drive NGUI widgets by moving a shared selection among enabled
 * instances. Statics hold the registry of enabled instances, the highest zIndex among them, and
 * the subset on that zIndex, which selectedIndex points into. The selected instance reads the
 * combined axes to jump to a neighbour and turns confirm buttons into OnClick and OnPress
 * messages.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SelectUIByInput : MonoBehaviour
{
	public static bool		ignoreSelection		= false;
	
	public Vector3			offset				= Vector3.zero;
	public static List<SelectUIByInput> activeGameObjects = new List<SelectUIByInput>();
	public static int  selectedIndex           = -1;
	public static bool onPressHorizontalAxis   = false;
	public static int	TopZIndex              = -1;
	public static List<SelectUIByInput> TopActiveGameObjects = new List<SelectUIByInput>();
	private bool onPress;
	public int zIndex;
	public bool selectOnEnable;
	
	private void Awake()
	{
		if (!InputManager.desktop.isReadyForUse)
		{
			this.enabled = false;
		}
		
	}
	
	private void Update()
	{
		if (ignoreSelection)
		{
			return;
		}
		
		if (!this.GetComponent<Collider>().enabled)
		{
			return;
		}
		// Only the instance at selectedIndex acts, sending OnHover true every frame.
		if (selectedIndex > -1 && selectedIndex < TopActiveGameObjects.Count && TopActiveGameObjects[selectedIndex] == this)
		{
			onPress = true;
			this.SendMessage("OnHover", onPress, SendMessageOptions.DontRequireReceiver);
			Vector3 inputAxis = new Vector3(InputManager.gamepad.Horizontal + InputManager.gamepad.DPadHorizontal + InputManager.desktop.Horizontal, InputManager.gamepad.Vertical + InputManager.gamepad.DPadVertical + InputManager.desktop.Vertical, 0);
			// onPressHorizontalAxis is shared, so a push past 0.05 moves the selection once and
			// the axes must fall below 0.02 before another move.
			if (inputAxis.magnitude >= 0.05f && !onPressHorizontalAxis)
			{
				
				onPressHorizontalAxis = true;
				next(inputAxis);
			}
			else if (inputAxis.magnitude < 0.02f)
			{
				onPressHorizontalAxis = false;
			}
			if (InputManager.desktop.SpaceDown || InputManager.gamepad.Button0Down || InputManager.gamepad.Button1Down || InputManager.gamepad.Button2Down || InputManager.gamepad.Button3Down)
			{
                this.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver );
                this.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				this.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			// An unselected instance clears an out-of-range index and, if marked selectOnEnable,
			// claims an empty selection.
			if (selectedIndex >= SelectUIByInput.TopActiveGameObjects.Count)
			{
				selectedIndex = -1;
			}
			if (selectedIndex == -1 && selectOnEnable)
			{
				selectedIndex = TopActiveGameObjects.IndexOf(this); 
			}
		}
	}
	
	
	/// <summary>
	/// Picks the nearest candidate within about 45 degrees of the input (dot above 0.7): pushing
	/// right, a widget at (1, 1) gives 0.707 and qualifies, one at (1, 1.1) gives about 0.67 and
	/// does not.
	/// </summary>
	private void next(Vector3 inputDirection)
	{
		Vector3 startPosition = position;
		float closest = float.PositiveInfinity;
		SelectUIByInput next = null;
		foreach (SelectUIByInput item in TopActiveGameObjects)
		{
			if (item == this)
			{
				continue;
			}
			float dot = Vector3.Dot(inputDirection.normalized, -((startPosition) - (item.position)).normalized);
			
			float distance = Vector3.Distance(startPosition, item.position);
			if (dot > 0.7f && distance < closest)
			{
				closest = distance;
				next = item;
			}
		}
		if (next != null)
		{
			selectedIndex = SelectUIByInput.TopActiveGameObjects.IndexOf( next );
			SelectUIByInput.TopActiveGameObjects[selectedIndex].OnSelect();
			if (onPress)
			{
				onPress = false;
				this.SendMessage("OnHover", onPress);
			}
		}
	}
	
	/// <summary>
	/// Highest zIndex among enabled instances, or -1 when none are registered.
	/// </summary>
	public int topZIndex
	{
		get
		{
			int top = -1;
			foreach (SelectUIByInput item in SelectUIByInput.activeGameObjects)
			{
				if (item.zIndex > top)
				{
					top = item.zIndex;
				}
			}
			return top;
		}
	}
	
	public void OnSelect()
	{}
	
	public Vector3 position
	{
		get
		{
			return this.transform.position + offset;
		}
	}
	
	private Transform getParent(Transform child)
	{
		
		if (child.parent != null)
		{
			if (child.parent.GetComponent<UICenterOnChild>() != null)
			{
				return child.parent;
			}
			return getParent(child.parent);
			
		}
		return null;
		
	}
	
	/// <summary>
	/// Filters by the static TopZIndex, so that must be refreshed first.
	/// </summary>
	public List<SelectUIByInput> topActiveGameObjects
	{
		get
		{
			List<SelectUIByInput> selectables = SelectUIByInput.activeGameObjects;
			return selectables.Where( a => a.zIndex == SelectUIByInput.TopZIndex ).ToList();
		}
	}
	
	/// <summary>
	/// Every enable or disable rebuilds the top group, so a newly enabled higher zIndex layer takes
	/// over navigation.
	/// </summary>
	private void OnEnable()
	{
		activeGameObjects.Add( this );
		TopZIndex = topZIndex;
		TopActiveGameObjects = topActiveGameObjects;
	}
	private void selectItemOnEnable()
	{
		selectedIndex = -1;
		foreach (SelectUIByInput item in TopActiveGameObjects)
		{
			if (item.selectOnEnable)
			{
				selectedIndex = TopActiveGameObjects.IndexOf(item);
			}
		}
		
		
		if (selectedIndex == -1 && TopActiveGameObjects.Count > 0)
		{
			selectedIndex = 0;
		}
		
	}
	
	private void OnDisable()
	{
		// Any disable clears the selection for every instance.
		selectedIndex = -1;
		
		if(activeGameObjects.Contains(this))
		{
			activeGameObjects.Remove(this);
		}
		
		TopZIndex = topZIndex;
		TopActiveGameObjects = topActiveGameObjects;
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(position, .01f);
	}
}
