/*
 * Requests the clan list on start and again on each click, filtered by the search input.
 */
using UnityEngine;

public class ClanListRefreshAction : MonoBehaviour {
	public ClanServerHandler serverHandler;
	public UIInput nameSearch;
	
	public UILabel searchHintLabel;
	public string noSearchMessage = "Please type the first letters of the gang you want to search";
	public string searchMessage = "Displaying results for \"{0}\"";
	
	void Start () {
		// Empty filter at start, so the first listing is not narrowed by name.
		serverHandler.listClans(string.Empty,9999);
	}
	
	void OnClick(){
		// The hint reflects the search text, e.g. "ab" shows: Displaying results for "ab".
		if ( nameSearch.text == string.Empty ) {
			searchHintLabel.text = noSearchMessage;
		} else {
			searchHintLabel.text = string.Format( searchMessage, nameSearch.text );
		}
		
		serverHandler.listClans(nameSearch.text,9999);
	}
}
