/*
 * Forwards an NGUI click to one ClanEditor operation, picked by the action field set in the
 * inspector.
 */
using UnityEngine;

public class ClanEditorControlAction : MonoBehaviour {
	public enum Action {
		None,
		ClanType,
		MinimumRespect,
		SaveClan,
		CreateClan,
		RefreshFromCurrent
	}
	
	public ClanEditor clanEditor;
	
	public Action action;
	/// <summary>
	/// Passed only to the clan type and minimum respect changes, so one component type can serve
	/// both step directions.
	/// </summary>
	public bool direction;
	
	void OnClick() {
		// None, and any value without a case, does nothing on click.
		switch ( action ) {
			case ClanEditorControlAction.Action.ClanType:
				clanEditor.ChangeGangType( direction );
				break;
			case ClanEditorControlAction.Action.MinimumRespect:
				clanEditor.ChangeRequiredRespect( direction );
					break;
			case ClanEditorControlAction.Action.SaveClan:
				clanEditor.Save();
				break;
			case ClanEditorControlAction.Action.CreateClan:
				clanEditor.Create();
				break;
			case ClanEditorControlAction.Action.RefreshFromCurrent:
				clanEditor.RefreshFromCurrent();
				break;
		}
	}
}
