// One field of an MGRow: the column's name and its value, kept as text.
[System.Serializable]
public class MGCell
{
	public string column=string.Empty;
	public string value=string.Empty;
	
	public MGCell(){}
	
	public MGCell(string _column,string _value)
	{
		column=_column;
		value=_value;
	}
	
	public void setValue(string _value)
	{
		value=_value;
	}
}
