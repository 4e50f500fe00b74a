/*
 * Holds an in-memory table of string cells: MGDataTable keys its MGRow objects by the decimal text
 * of a row index, and each MGRow keys its MGCell objects by column name. Rows enter through
 * addRow, which stamps each row with its index and the table name. Lookups walk every row and read
 * cells through MGRow.getCell, which returns null for a missing column, so every row must hold any
 * column that is searched. Count is kept alongside the dictionary by addRow and the removeRow
 * overloads, and it also seeds the next key.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MGDataTable
{
	public string name=string.Empty;
	public string[] columns;
	
	/// <summary>
	/// Keys are row indexes written as strings, such as "0" or "3"; getRowIndex parses them back
	/// with int.Parse.
	/// </summary>
	public Dictionary<string,MGRow> list=new Dictionary<string, MGRow>();
	public int Count;
	
	public MGDataTable(){}
	
	public MGDataTable(string _name)
	{
		name=_name;
	}
	
	public void addRow(MGRow _row)
	{
		// Start at Count and skip keys already taken: with keys 0, 1 and 2, removing 1 leaves
		// Count at 2 and keys {0,2}, so the next row tries "2", finds it used and gets "3".
		int _key=Count;
		while(list.ContainsKey(_key.ToString())) _key++;
		_row.index=_key;
		_row.tableName=name;
		list.Add(_key.ToString(),_row);
		Count++;
		
	}
	
	public void removeRow(int _index)
	{
		list.Remove(_index.ToString());
		Count--;
	}
	
	public void removeRow(string _column,object _value)
	{
		// Only the first matching row is removed; with no match getRowIndex gives -1, Remove finds
		// nothing and Count is left as it was.
		int _index=getRowIndex(_column,_value);
		if(list.Remove(_index.ToString()))
			Count--;
	}
	
	
	
	public MGRow getRow(int _index)
	{
		if(list.ContainsKey(_index.ToString()))
		{
			return list[_index.ToString()];
		}
		else
		{
			return null;
		}
	} 
	
	/// <summary>
	/// A row matches only when every given cell equals that row's cell in the same column; with no
	/// cells given, valid stays 0 and the result is null, whereas the getRows overload with cells
	/// returns every row in that case.
	/// </summary>
	public MGRow getRow(params MGCell[] _cells)
	{
		
		foreach (KeyValuePair<string,MGRow> _row in list)
		{
			int valid=0;
			for(int i=0;i<_cells.Length;i++)
			{
				if(_row.Value.getCell(_cells[i].column).value.Equals(_cells[i].value))
				{
					valid++;
				}
			}
			if(valid>0 && valid==_cells.Length) return (MGRow)_row.Value;
		}
		return null;
	}
	
	public MGRow[] getAllRows()
	{
		MGRow[] _rows=new MGRow[list.Count];
		// Order follows Dictionary enumeration, which need not be ascending index order.
		list.Values.CopyTo(_rows,0);
		return _rows;
	} 
	//---------------------------------return MGRow[]________________
	public MGRow[] getRows(string _column,object _value)
	{
		
		List<MGRow> _tList=new List<MGRow>();
		
		foreach (KeyValuePair<string,MGRow> _row in list)
		{
			if(_row.Value.getCell(_column).value.Equals(_value))
			{
				_tList.Add(_row.Value);
			}
			
		}
		
		return _tList.ToArray();
	}
	
	//---------------------------------multi parameters return MGRow[]________________
	public MGRow[] getRows(params MGCell[] _cells)
	{
		
		List<MGRow> _tList=new List<MGRow>();
		
		
		foreach (KeyValuePair<string,MGRow> _row in list)
		{
			int valid=0;
			for(int i=0;i<_cells.Length;i++)
			{
				if(_row.Value.getCell(_cells[i].column).value.Equals(_cells[i].value))
				{
					valid++;
				}
			}
			// With no cells given, valid and _cells.Length are both 0, so every row is added.
			if(valid==_cells.Length) _tList.Add(_row.Value);
		}
		return _tList.ToArray();
	}
	
	//---------------------------------return rowIndex ________________
	public int getRowIndex(string _column,object _value)
	{
		
		foreach (KeyValuePair<string,MGRow> _row in list)
		{
			if(_row.Value.getCell(_column).value.Equals(_value))
			{
				// Returns the key of the first match in enumeration order.
				return int.Parse(_row.Key);
			}
		}
		
		return -1;
	}
	
	//---------------------------------given a row return rowIndex ________________
	public int getRowIndex(MGRow _row)
	{
		// Looks for a stored row whose cells agree with every cell of _row, matched by column
		// name; the stored row may carry extra columns. Returns the first matching key, or -1.
		foreach (KeyValuePair<string,MGRow> _cell in list)
		{
			int valid=0;
			foreach(KeyValuePair<string,MGCell> _subCell in _row.cells)
			{
				if(_cell.Value.getCell(_subCell.Value.column).value == _subCell.Value.value )
				{
					valid++;
				}
			}
			if(valid==_row.columnCount)
			{
				return int.Parse(_cell.Key);
			}
		} 
		return -1;
	}
	
	//---------------------------------return column values ________________
	public string[] getColumnValues(string _columnName)
	{
		// One entry per row, in dictionary order.
		string[] result=new string[list.Count];
		int i=0;
		foreach (MGRow _row in list.Values)
			result[i++] = _row.getCell(_columnName).value;
		return result;
	}
	
	//---------------------------------remove column ________________
	public void removeColumn(string _column)
	{
		// Rebuilds the column-name array without _column, then drops that cell from every row;
		// columns must already be assigned.
		List<string> _list=new List<string>();
		foreach (string _curColumn in columns)
			if(_curColumn != _column)
				_list.Add(_curColumn);
		columns=_list.ToArray();
			
		foreach (KeyValuePair<string,MGRow> _cell in list)
			_cell.Value.removeCell(_column);
	}
}


/// <summary>
/// A single row: cells keyed by column name, plus the index and table name that addRow assigns.
/// </summary>
[System.Serializable]
public class MGRow
{
	public Dictionary<string,MGCell> list;
	public int columnCount{get{return list.Count;}}
	/// <summary>
	/// Stays -1 until addRow assigns the table key.
	/// </summary>
	public int _index=-1;
	public string tableName=string.Empty;
	
	public MGRow(){list=new Dictionary<string, MGCell>();}
	
	public Dictionary<string,MGCell> cells{get{return list;}}
	
	public int index{get{return _index;} set{_index=value;}}
	
	public void addCell(MGCell _cell)
	{
		// Dictionary.Add throws if the row already has a cell for this column; setCell replaces
		// the value instead.
		list.Add(_cell.column,_cell);
	}
	
	public void removeCell(string _column)
	{
		list.Remove(_column);
	}
	
	public void updateCell(string _column,string _value)
	{
		// Requires the column to exist, because getCell returns null otherwise.
		MGCell _cell=getCell(_column);
		_cell.value=_value;
		list[_column]=_cell;
	}
	
	public MGCell getCell(string _column)
	{
		if(list.ContainsKey(_column))
		{
			return list[_column];
		}
		else
		{
			Debug.LogWarning("can not find cell ("+_column+") ");
			return null;
		}
	}
	
	/// <summary>
	/// Updates the cell in place when the column exists, otherwise adds a new cell under that
	/// column.
	/// </summary>
	public void setCell(string _column,string value)
	{
		if(list.ContainsKey(_column))
		{
			list[_column].setValue(value);
		}
		else
		{
			list.Add(_column,new MGCell(_column,value));
			Debug.Log("can not find cell ("+_column+")! there is a new cell created and added to row");
		}
	}
}
