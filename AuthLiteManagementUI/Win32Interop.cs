using System.Windows.Forms;

namespace AuthLiteManagementUI
{
	/// <summary>
	/// Stand-in for the Windows header sort glyph (comctl32 HDF_SORTUP/HDF_SORTDOWN), which Mono's
	/// managed list view does not have: the sorted column shows an arrow after its text instead.
	/// </summary>
	internal static class Win32Interop
	{
		private const string UP = " \u25B2";
		private const string DOWN = " \u25BC";

		public static void SetSortIcon(ListView listView, int columnIndex, SortOrder order)
		{
			foreach (ColumnHeader column in listView.Columns)
			{
				string text = column.Text;
				if (text.EndsWith(UP) || text.EndsWith(DOWN))
				{
					text = text.Substring(0, text.Length - UP.Length);
				}
				if (column.Index == columnIndex && order != SortOrder.None)
				{
					text += order == SortOrder.Ascending ? UP : DOWN;
				}
				column.Text = text;
			}
		}
	}
}
