using UnityEngine;
using System.Collections.Generic;

/**
 * This script is modifed from UIGrid Children position part. 
 * This script could restrict children by the number defined as maxPerLine.
 * 
 * If maxPerLine=0, all children will alighn in single line.
 */
[AddComponentMenu("NGUI/Interaction/Autosize Grid")]
[ExecuteInEditMode]
public class UIGridAutosize : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}
	
	/// <summary>
	/// Grid arrangement.
	/// </summary>
	
	public Arrangement arrangement = Arrangement.Horizontal;
	
	/// <summary>
	/// Maximum children per line.
	/// If the arrangement is horizontal, this denotes the number of columns.
	/// If the arrangement is vertical, this denotes the number of rows.
	/// </summary>
	
	public int maxPerLine = 0;
	
	/// <summary>
	/// Width of the cell.
	/// </summary>
	
	public float cellWidth = 200f;
	
	/// <summary>
	/// Height of the cell.
	/// </summary>
	
	public float cellHeight = 200f;
	
	/// <summary>
	/// Make this 'true' if you want inactive children to be discarded from the layout.
	/// </summary>
	
	public bool hideInactive = true;
	
	/// <summary>
	/// Set to 'true' to reposition the children on the next update.
	/// </summary>
	
	public bool repositionNow = false;
	
	/// <summary>
	/// If 'true', children will be sorted alphabetically prior to repositioning. Set to 'true' if your children's names
	/// are numeric, and their alphabetical order matches the numeric one.
	/// </summary>
	
	public bool sorted = false;
	
	/// <summary>
	/// Guards against laying out children before Start.
	/// </summary>
	bool mStarted = false;
	
	// Use this for initialization
	void Start ()
	{
		mStarted = true;
		Reposition();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// When sorting, we need to use this comparison function.
	/// </summary>
	
	static public int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }
	
	/// <summary>
	/// Immediately reposition all children.
	/// </summary>

	
	public void Reposition ()
	{
		if (!mStarted)
		{
			// Before Start the layout is deferred. Update runs it once the flag is seen.
			repositionNow = true;
			return;
		}
		
		Transform myTrans = this.transform;
		
		int activeChildTotal = 0;
		int lineCount = 0; 
		float pos = 0f;
		
		if (sorted)
		{
			List<Transform> list = new List<Transform>();
			
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				
				if (t)
				{
					if (!hideInactive || NGUITools.GetActive(t.gameObject))
					{
						list.Add(t);
					}
				}
			}
			
			// The order is by string, not by number, so "Item10" sorts before "Item2" unless names
			// are padded to equal length.
			list.Sort(SortByName);
			
			for (int i = 0, imax = list.Count; i < imax; ++i)
			{
				Transform t = list[i];
				
				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
				
				Vector3 v = t.localPosition;
				float depth = v.z;
				
				// z is kept, so the children's depth order survives the layout. Horizontal moves x
				// by pos and y down one cellHeight per line. Vertical moves y down by pos and x
				// right one cellWidth per line.
				t.localPosition =  arrangement == Arrangement.Horizontal ? new Vector3(pos, -cellHeight * lineCount, depth) : new Vector3(cellWidth * lineCount, -pos, depth);
				
				// The step along the line uses each child's measured widget bounds relative to the
				// grid, not cellWidth or cellHeight.
				Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(base.transform, t);
				pos +=  arrangement == Arrangement.Horizontal ? bounds.size.x : bounds.size.y;
				
				// Down
				if(++activeChildTotal >= maxPerLine && maxPerLine > 0){
					activeChildTotal = 0;
					++lineCount;
				}
			}
		}
		else
		{
			// Unsorted layout follows the hierarchy order.
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				
				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
				
				Vector3 v = t.localPosition;
				float depth = v.z;
				t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(pos, -this.cellHeight * lineCount, depth) : new Vector3(this.cellWidth * lineCount, -pos, depth);
				
				Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(base.transform, t);
				pos +=  arrangement == Arrangement.Horizontal ? bounds.size.x : bounds.size.y;
				
				// Down
				if(++activeChildTotal >= this.maxPerLine && this.maxPerLine > 0){
					activeChildTotal = 0;
					++lineCount;
				}
			}
		}
		
		// The content extent may have changed, so any draggable panel above refreshes its
		// scrollbars.
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		
		if (drag != null)
			drag.UpdateScrollbars(true);
	}
}
