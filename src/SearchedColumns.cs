using System;
using System.Collections;
using System.Web.UI.WebControls;
using cz.belletix.isor.Utils;


namespace cz.belletix.isor.Frame
{
	#region SearchedColumn

	/// <summary>
	/// Iformation about searched column for part search
	/// </summary>
	public class SearchedColumn
	{
		public string Name;
		public string Description;
		public char Type;
		public bool AllowSorting;

		public SearchedColumn(string ColName, string ColDescription, char ColType, bool ColAllowSorting)
		{
			Name = ColName;
			Description = ColDescription;
			Type = ColType;
			AllowSorting = ColAllowSorting;
		}

		/// <summary>
		/// Check and normalize data from searched form
		/// </summary>
		public void CheckAndNormData(string order, ref string val, ref string errorMsg)
		{
			//Check data type
			if( val.Trim() != "*" && val.Trim().Length > 0 )
			if(!Format.CheckAndNormalize(ref val, Type))
				errorMsg += Resource.GetString(Description) + Resource.GetString("PartSearch_InvalidValue") + "\r\n";

			//Check sorting
			if(!AllowSorting && order != SearchedColumns.OrderNone)
				errorMsg += Resource.GetString(Description) + Resource.GetString("PartSearch_CannotSort") + "\r\n";
		}

	}
	#endregion

	#region SearchedColumns
	/// <summary>
	/// Informations about column for part search
	/// </summary>
	public class SearchedColumns : System.Collections.ArrayList
	{
		public const string OperEq = "=";
		public const string OperNotEq = "<>";

		public const string OrderDesc = "DESC";
		public const string OrderAsc = "ASC";
		/// <summary>
		/// CheckAndNormData reports an error for any order other than OrderNone on a column that
		/// does not allow sorting.
		/// </summary>
		public const string OrderNone = "NOSORT";

		/// <summary>
		/// Add new column for part search
		/// </summary>
		public void AddColumn(string ColName, string ColDescription, char ColType, bool ColAllowSorting )
		{
			// Combo values are list positions as strings, so the order of AddColumn calls fixes
			// them, and GetColumn and GetValFromName rely on that order.
			Add(new SearchedColumn(ColName, ColDescription, ColType, ColAllowSorting));
		}

		/// <summary>
		///  Get column by name of combo box 
		/// </summary>
		public SearchedColumn GetColumn(string cbIndex)
		{
			// An empty index is the value of the optional "none" item and yields null; a
			// non-numeric or out-of-range index throws.
			if(cbIndex.Length > 0)
				return (SearchedColumn)this[Convert.ToInt32(cbIndex)];
			else
				return null;
		}

		///<summary>
		/// Fill combo by columns
		/// </summary>
		public void FillColumnCombo(DropDownList cb, bool includeNoColumn)
		{
			// The "none" item has an empty value, so column items keep values 0, 1, 2 matching
			// their list positions.
			cb.Items.Clear();
			if(includeNoColumn)
				cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_None"), ""));

			IEnumerator en = this.GetEnumerator();
			int i = 0;
			
			while(en.MoveNext())
			{
				SearchedColumn col = (SearchedColumn)en.Current;
				cb.Items.Add(new ListItem(Resource.GetString(col.Description), Convert.ToString(i++) ));
			}
		}

		/// <summary>
		/// Get combo value of column by its name
		/// </summary>
		public string GetValFromName( string colName)
		{
			IEnumerator en = this.GetEnumerator();
			int i = 0;
			
			while(en.MoveNext())
			{
				SearchedColumn col = (SearchedColumn)en.Current;
				if(col.Name == colName)
					return Convert.ToString(i);
				i++;
			}
			// Empty when no column matches, which is the value of the "none" item.
			return string.Empty;
		}
		
		/// <summary>
		/// Fill combo by operators
		/// </summary>
		public static void FillOperatorCombo(DropDownList cb)
		{
			// Appends without clearing, unlike FillColumnCombo, so repeated calls add duplicate
			// items.
			cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OperEq"), OperEq));
			cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OperNotEq"), OperNotEq));
		}

		/// <summary>
		/// Fill combo by sort directions
		/// </summary>
		public static void FillSortOrderCombo(DropDownList cb)
		{
			cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OrderDesc"), OrderDesc));
			cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_OrderAsc"), OrderAsc));
			cb.Items.Add(new ListItem(Resource.GetString("PartSearchCb_NotOrder"), OrderNone));
		}

		/// <summary>
		/// Set searched value in textbox
		/// </summary>
		public static void SetSearchedValue(TextBox tb, string searchedValue)
		{
            // An empty value is shown as "*", which CheckAndNormData treats like a blank field and
            // skips the type check.
            if (searchedValue.Length > 0)
                tb.Text = searchedValue;
            else
                tb.Text = "*";
		}
	}
	#endregion
}
