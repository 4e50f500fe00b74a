using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

// The game's local database: named MGDataTables of MGRows, kept as JSON in PlayerPrefs so that the
// next start reads what this one saved. setCell saves at once; after changing tables directly,
// callers save with MGData.Save(MGData.db).
public static class MGData
{
	const string PrefsKey="MGData";
	const string StampKey="MGData_stamp";
	
	static MGDatabase _db;
	static string _stamp;
	
	public static MGDatabase db
	{
		get
		{
			// Load once, and again only when the saved data changed underneath (other prefs loaded).
			string stamp=PlayerPrefs.GetString(StampKey,string.Empty);
			if(_db==null || stamp!=_stamp)
			{
				_db=MGDatabase.FromJson(PlayerPrefs.GetString(PrefsKey,string.Empty));
				_stamp=stamp;
			}
			return _db;
		}
	}
	
	public static void Save(MGDatabase _database)
	{
		if(_database==null) return;
		_db=_database;
		_stamp=System.Guid.NewGuid().ToString("N");
		PlayerPrefs.SetString(PrefsKey,_database.ToJson());
		PlayerPrefs.SetString(StampKey,_stamp);
		PlayerPrefs.Save();
	}
	
	public static void clean()
	{
		_db=new MGDatabase();
		Save(_db);
	}
	
	// The cell of table/row/column; table, row and cell are made (with defaultValue) when missing.
	public static MGCell getCell(string _table,int _row,string _column,string defaultValue)
	{
		MGRow row=getOrAddRow(_table,_row);
		MGCell cell=row.cells.ContainsKey(_column) ? row.cells[_column] : null;
		if(cell==null)
		{
			cell=new MGCell(_column,defaultValue);
			row.cells[_column]=cell;
		}
		return cell;
	}
	
	public static void setCell(string _table,int _row,string _column,string _value)
	{
		getCell(_table,_row,_column,_value).setValue(_value);
		Save(db);
	}
	
	static MGRow getOrAddRow(string _table,int _row)
	{
		MGDataTable table=db.getTable(_table);
		if(table==null)
		{
			table=new MGDataTable(_table);
			db.addTable(table);
		}
		MGRow row=table.getRow(_row);
		if(row==null)
		{
			row=new MGRow();
			row.index=_row;
			row.tableName=_table;
			table.list[_row.ToString()]=row;
			if(table.Count<=_row) table.Count=_row+1;
		}
		return row;
	}
}

public class MGDatabase
{
	Dictionary<string,MGDataTable> tables=new Dictionary<string, MGDataTable>();
	
	public MGDataTable getTable(string _name)
	{
		MGDataTable table;
		return tables.TryGetValue(_name,out table) ? table : null;
	}
	
	public void addTable(MGDataTable _table)
	{
		tables[_table.name]=_table;
	}
	
	// Saved form: table name -> columns, Count and rows (row key -> index and column -> value).
	class TableData
	{
		public string[] columns;
		public int Count;
		public Dictionary<string,RowData> rows=new Dictionary<string, RowData>();
	}
	
	class RowData
	{
		public int index;
		public Dictionary<string,string> cells=new Dictionary<string, string>();
	}
	
	public string ToJson()
	{
		Dictionary<string,TableData> data=new Dictionary<string, TableData>();
		foreach(KeyValuePair<string,MGDataTable> t in tables)
		{
			TableData td=new TableData{columns=t.Value.columns,Count=t.Value.Count};
			foreach(KeyValuePair<string,MGRow> r in t.Value.list)
			{
				RowData rd=new RowData{index=r.Value.index};
				foreach(KeyValuePair<string,MGCell> c in r.Value.cells)
					rd.cells[c.Key]=c.Value.value;
				td.rows[r.Key]=rd;
			}
			data[t.Key]=td;
		}
		return JsonConvert.SerializeObject(data);
	}
	
	public static MGDatabase FromJson(string json)
	{
		MGDatabase database=new MGDatabase();
		if(string.IsNullOrEmpty(json)) return database;
		
		Dictionary<string,TableData> data;
		try
		{
			data=JsonConvert.DeserializeObject<Dictionary<string,TableData>>(json);
		}
		catch(JsonException e)
		{
			Debug.LogError("MGData: saved data unreadable, starting empty: "+e.Message);
			return database;
		}
		if(data==null) return database;
		
		foreach(KeyValuePair<string,TableData> t in data)
		{
			MGDataTable table=new MGDataTable(t.Key);
			table.columns=t.Value.columns;
			foreach(KeyValuePair<string,RowData> r in t.Value.rows)
			{
				MGRow row=new MGRow();
				row.index=r.Value.index;
				row.tableName=t.Key;
				foreach(KeyValuePair<string,string> c in r.Value.cells)
					row.addCell(new MGCell(c.Key,c.Value));
				table.list[r.Key]=row;
			}
			table.Count=t.Value.Count;
			database.addTable(table);
		}
		return database;
	}
}
