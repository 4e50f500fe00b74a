/*
 * Makes a draggable knob (foreground) inside a track (background) scroll a container holding the
 * grid horizontally. init must run after the grid is filled, because the scroll distance depends
 * on the grid's child count. Update clamps the knob to the track, and LateUpdate then positions
 * the container from the knob's relative position.
 */
using UnityEngine;

public class ProfilePictureSelectorScrollBar : MonoBehaviour
{
	public GameObject background;
	public GameObject foreground;
	public GameObject container;
	public UIGrid grid;

	private UISprite _bg_sprite;
	private UISprite _fg_sprite;
	private float _bg_width;
	private float _fg_width;
	private float _grid_width;
	private float _grid_dragging_area_width;
	private float _left_edge_x;
	private float _right_edge_x;
	private float _initial_container_x_pos;
	private float _initial_grid_x_pos;
	public float boundsOffset = 6f;

	public void init ()
	{
		_bg_sprite = background.GetComponent<UISprite> ();
		_fg_sprite = foreground.GetComponent<UISprite> ();
		_initial_container_x_pos = container.transform.localPosition.x;
		_initial_grid_x_pos = grid.transform.localPosition.x;
		_bg_width = _bg_sprite.transform.localScale.x;
		_fg_width = _fg_sprite.transform.localScale.x;
		// The knob's travel range is the track inset by boundsOffset and half the knob width. For
		// a track at x 0 with width 400, a knob width of 40 and an offset of 6, the range is -174
		// to 174.
		_left_edge_x = _bg_sprite.transform.localPosition.x - (_bg_width/2f) + boundsOffset + (_fg_width/2f);
		_right_edge_x = _bg_sprite.transform.localPosition.x + (_bg_width/2f) - boundsOffset - (_fg_width/2f);
		// Uses integer division, so a partly filled last column is not counted.
		_grid_width = (grid.transform.childCount / grid.maxPerLine) * grid.cellWidth;
		// This is how far the container must move so the grid's far end comes into view. It is
		// derived from the grid width, Screen.width and the grid's starting x.
		_grid_dragging_area_width = _grid_width - Screen.width + ((Screen.width / 2) + _initial_grid_x_pos) * 2f;
		foreground.transform.localPosition = new Vector3 (_left_edge_x, foreground.transform.localPosition.y, foreground.transform.localPosition.z);
	}

	void Update ()
	{
		Vector3 _fg_pos = foreground.transform.localPosition;
		Vector3 _new_fg_pos = new Vector3 (Mathf.Clamp (_fg_pos.x, _left_edge_x, _right_edge_x), _fg_pos.y, _fg_pos.z);
		foreground.transform.localPosition = _new_fg_pos;
	}

	void LateUpdate ()
	{
		// t is 0 with the knob at the left edge and 1 at the right. The container slides from its
		// initial x to initial x minus the dragging area.
		float _t = Mathf.InverseLerp (_left_edge_x, _right_edge_x, foreground.transform.localPosition.x);
		container.transform.localPosition = new Vector3 (Mathf.Lerp (_initial_container_x_pos, _initial_container_x_pos - _grid_dragging_area_width, _t), container.transform.localPosition.y, container.transform.localPosition.z);
	}
}
