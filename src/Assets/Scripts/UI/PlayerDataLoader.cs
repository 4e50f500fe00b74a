/*
 * Makes sure the MGData database has a "player" table with a row 0, creating each when missing. If
 * that row has fewer than five columns it writes default cells into it. A player left empty in the
 * inspector falls back to GameManager.Player.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class PlayerDataLoader : MonoBehaviour
{
	public TopPanel topPanel;
	public Player	player;

	private void Start()
	{
		if(player == null)
		{
			player	= GameManager.Player;
		}

		MGDataTable table	= MGData.db.getTable("player");
		if(table == null)
		{
			MGData.db.addTable(new MGDataTable("player"));
			table = MGData.db.getTable("player");
		}		
		MGRow row	= table.getRow(0);
		if(row == null)
		{
			table.addRow(new MGRow());
			row = table.getRow(0);
		}

		//If less than 5 columns then write the default values
		if(row.columnCount < 5)
		{
			row.setCell("player_gold",					"0");
			row.setCell("player_wanted",				"0");
			row.setCell("player_respect",				"0");
			row.setCell("player_nitrocar",				string.Empty);
			row.setCell("player_nitrogarage",			string.Empty);
			row.setCell("player_gangunlock",			"0");
			row.setCell("player_wanted_timer",			"12/4/2013 4:46:07 PM");
			row.setCell("player_used_free_wanted_remove",			"12/4/2013 4:46:07 PM");
		}
	}
}
