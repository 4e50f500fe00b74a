/*
 * Horizontal looping menu: at startup each designer button is joined by one clone, all are laid
 * out xDelta apart, and an entry near the center is chosen. Each LateUpdate, while isMoving is
 * false, eases currentButton toward xCenter, lays the other entries out around it, and moves one
 * end entry to the opposite side when a gap would appear, giving an endless strip. The selection
 * sprite either follows currentButton or stays fixed at xCenter, depending on moveSelectionSprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuWheel : MonoBehaviour
{

	public List<GameObject> buttons = new List<GameObject>();
	public GameObject selectionSprite;

	public int buttonCountOnScreen = 5;

	public float xDelta;
	public float xCenter;

	public GameObject currentButton;

	public bool isMoving;
	public bool moveSelectionSprite;
	public float panelWidth;

	/// <summary>
	/// Display order, left to right: originals plus clones; MoveLeft and MoveRight rotate this list
	/// as entries wrap.
	/// </summary>
	public List<GameObject> menuWheel = new List<GameObject>();
	private Vector3 momentum = Vector3.zero;


	void Awake()
	{
		// Panel width in UIRoot units: 1000 with five buttons on screen gives xDelta 200 and
		// xCenter 500.
		panelWidth = Screen.width * transform.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.height);    

		if (buttons.Count >= 2) 
			AdjustButtonsWidth();
		else if (buttons.Count != 0) 
			xDelta = buttons[0].transform.localPosition.x;

		xCenter = panelWidth / 2f;
	}
	
	void Start()
	{
		FillMenuWheel();
		SelectButton();

		if (!moveSelectionSprite) 
		{
			Vector3 newValue = selectionSprite.transform.localPosition;

			newValue.x = xCenter;

			selectionSprite.transform.localPosition = newValue;
		}
	}


	void AdjustButtonsWidth()
	{
		if(buttons.Count != 0)
		{
			print("Should adjust");
			float value = panelWidth / buttonCountOnScreen;

			xDelta = value;

			// Each button's tweenTarget and the selection sprite are stretched to one slot width,
			// and colliders are refitted to the new size.
			for (int i = 0; i < buttons.Count; i++)
			{
				GameObject sprite = buttons[i].GetComponent<UIButton>().tweenTarget;
				Vector3 scale = sprite.transform.localScale;

				scale.x = value;
				sprite.transform.localScale = scale;

				NGUITools.AddWidgetCollider(buttons[i]);
			}

			if (selectionSprite != null)
			{
				UISprite sprite = selectionSprite.GetComponent<UISprite>();
				Vector3 scale = sprite.transform.localScale;

				scale.x = value;
				sprite.transform.localScale = scale;
			}
		}
	}
	
	/// <summary>
	/// Ends with a clone of every button ahead of the originals: buttons A, B, C give A', B', C',
	/// A, B, C, and Reposition then sets the final x values.
	/// </summary>
	void FillMenuWheel()
	{
		int i = 0;
		bool walked = false;
		
		for (int j = 0; j < buttons.Count; j++) 
		{
			if(i == buttons.Count)
			{
				i = 0;
				walked = true;
			}
			if(!walked)
			{
				menuWheel.Add(buttons[i]);
				i++;
			}   
			else
			{
				GameObject button = (GameObject)Instantiate(buttons[i]);
				i++;
				menuWheel.Add(button);
			}

			if(j == buttons.Count - 1)
			{
				AddRight(i);
				AddLeft();
			}
		}
		Reposition();
	}
	
	void AddLeft()
	{
		int index = buttons.Count - 1;
		
		for (int i = buttons.Count-1; i >= 0; i--) 
		{
			GameObject button = (GameObject)Instantiate(buttons[index]);
			button.transform.parent = transform;
			button.transform.localScale = Vector3.one;

			Vector3 pos = menuWheel[0].transform.localPosition;
			// These spacings are provisional; Reposition overwrites every x afterwards.
			pos.x = pos.x - xDelta * (buttons.Count - index);
			button.transform.localPosition = pos;
			
			menuWheel.Insert(0, button);
			
			index--;
		}
	}

	void AddRight(int index)
	{
		for (int i = index; i < buttons.Count; i++) 
		{
			GameObject button = (GameObject)Instantiate(buttons[i]);
			button.transform.parent = transform;
			button.transform.localScale = Vector3.one;

			Vector3 pos = menuWheel[menuWheel.Count-1].transform.localPosition;
			pos.x = pos.x + xDelta * (i - index + 1);
			button.transform.localPosition = pos;
			
			menuWheel.Add(button);
		}
	}

	/// <summary>
	/// Lays the wheel out around buttons[0] at x = xDelta; with xDelta 200 and A', B', C', A, B, C
	/// this gives -400, -200, 0, 200, 400, 600. Every entry takes buttons[0]'s y and z.
	/// </summary>
	void Reposition()
	{
		if(menuWheel.Count > 1)
		{
			//check the position of firstButton
			int indexOf = -1;
			for (int i = 0; i < menuWheel.Count; i++)
			{
				if( menuWheel[i] == buttons[0] )
				{
					indexOf = i;
					break;
				}
			}
			
			
			//reposition right
			buttons[0].transform.parent = transform;
			buttons[0].transform.localScale = Vector3.one;
			Vector3 pos = buttons[0].transform.localPosition;
			pos.x = xDelta;
			buttons[0].transform.localPosition = pos;
			
			for(int i = indexOf + 1; i < menuWheel.Count; i++)
			{
				menuWheel[i].transform.parent = transform;
				menuWheel[i].transform.localScale = Vector3.one;
				Vector3 newPos = pos;
				newPos.x = newPos.x + xDelta * (i - indexOf);
				menuWheel[i].transform.localPosition = newPos;
			}
			
			//reposition left
			for(int i = indexOf-1; i >= 0; i--)
			{
				menuWheel[i].transform.parent = transform;
				menuWheel[i].transform.localScale = Vector3.one;
				Vector3 newPos = pos;
				newPos.x = newPos.x - xDelta * (indexOf - i);
				menuWheel[i].transform.localPosition = newPos;
			}
			
			//Selection
			if (selectionSprite != null) {
				
				if(currentButton != null)
				{
					if(moveSelectionSprite)
						selectionSprite.transform.localPosition
							= currentButton.transform.localPosition;
				}
			}
		}
	}
	
	/// <summary>
	/// Lays every entry out xDelta apart from the given button, copying its y and z; a button not
	/// in menuWheel skips the layout, but edge wrapping still runs.
	/// </summary>
	public void Reposition(GameObject button)
	{
		int indexOf = -1;
		for (int i = 0; i < menuWheel.Count; i++)
		{
			if (menuWheel[i] == button)
			{
				indexOf = i;
			}
		}
		
		if (indexOf != -1)
		{
			for (int i = 0; i < menuWheel.Count; i++)
			{
				if (i != indexOf)
				{
					Vector3 pos = menuWheel[indexOf].transform.localPosition;
					pos.x = pos.x + (i - indexOf) * xDelta;

					menuWheel[i].transform.localPosition = pos;
				}
			}
		}
		
		CheckForEdge();
		
		if (selectionSprite != null) 
		{
			
			if(currentButton != null)
			{
				if(moveSelectionSprite)
					selectionSprite.transform.localPosition
						= currentButton.transform.localPosition;
			}
		}
	}
	
	
	void CheckForEdge()
	{
		if (menuWheel.Count != 0)
		{
			Vector3 pos = menuWheel[0].transform.localPosition;

			// A first entry at or right of -xDelta/2 would leave a gap on the left, so the last
			// entry wraps to the front; otherwise a last entry at or left of panelWidth + xDelta/2
			// wraps the first entry to the back. Only one entry moves per call.
			if (pos.x >= 0 - xDelta / 2) 
			{
				MoveLeft();
			}
			else if (menuWheel[menuWheel.Count - 1].transform.localPosition.x <= panelWidth + xDelta / 2) 
			{
				MoveRight();
			}
		}
	}
	
	void MoveLeft()
	{
		GameObject lastObject = menuWheel[menuWheel.Count - 1];
		
		menuWheel.Insert(0, lastObject);
		menuWheel.RemoveAt(menuWheel.Count - 1);
		
		Vector3 pos = menuWheel[1].transform.localPosition;
		pos.x = pos.x - xDelta;
		menuWheel[0].transform.localPosition = pos;
	}

	void MoveRight()
	{
		GameObject firstObject = menuWheel[0];
		
		menuWheel.Add(firstObject);
		menuWheel.RemoveAt(0);

		Vector3 pos = menuWheel[menuWheel.Count - 2].transform.localPosition;
		pos.x = pos.x + xDelta;
		menuWheel[menuWheel.Count-1].transform.localPosition = pos;
	}
	
	public void SelectButton()
	{
		for (int i = 0; i < menuWheel.Count; i++) 
		{
			// An entry counts as centered when it is under half a step from xCenter; if several
			// match, the last one wins, and if none match, currentButton is unchanged.
			if (Mathf.Abs(xCenter - menuWheel[i].transform.localPosition.x) < xDelta * 0.5f) 
			{
				if(Mathf.Abs(xCenter - menuWheel[i].transform.localPosition.x) > -xDelta * 0.5f)
				{
					currentButton = menuWheel[i];
					
					if (selectionSprite != null) 	
						if(moveSelectionSprite)
							selectionSprite.transform.localPosition 
								= currentButton.transform.localPosition;
				}
			}
		}
	}

	public void SelectButton(int index)
	{
		// index counts into menuWheel, clones included, not into buttons.
		currentButton = menuWheel[index];
		
		if (selectionSprite != null) 
			if(moveSelectionSprite)
				selectionSprite.transform.localPosition 
					= currentButton.transform.localPosition;
	}


	public void SelectButton(GameObject button)
	{
		currentButton = button;
		
		if (selectionSprite != null) 
			if(moveSelectionSprite)
				selectionSprite.transform.localPosition 
					= currentButton.transform.localPosition;
	}

	void MoveToCenter()
	{
		Vector3 pos = currentButton.transform.localPosition;
		float delta = xCenter - pos.x;
		
		// Within 0.7 units it snaps; otherwise it covers deltaTime*3 of the gap, so a 100-unit gap
		// at deltaTime 0.02 moves 6 units.
		if(delta < 0.7f && delta > -0.7f)
		{
			pos.x = xCenter;
		}
		else
		{
			pos.x += delta * Time.deltaTime * 3f;
		}

		currentButton.transform.localPosition = pos;
		this.Reposition(currentButton);
	}
	
	void LateUpdate()
	{
		if(!Application.isPlaying)
			return;
			
		if(gameObject.activeInHierarchy && menuWheel.Count != 0)
		{
			// isMoving is only read here; while it is true, centering is paused.
			if(currentButton != null && !isMoving)
			{
				if (currentButton.transform.localPosition.x != xCenter)
				{
					MoveToCenter();
				}
			}
		}
		else
		{
			return;
		}
	}
}
