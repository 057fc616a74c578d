using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.VPro.VProUI
{
	/// <summary>
	/// One row of the TimeLine: a named category holding its items in StartTime order.
	/// </summary>
	public class TimeLineCategory
	{
		private TimeLine timeLine;

		public TimeLineCategory(TimeLine timeLine, String categoryName, String displayName)
			: this(timeLine, categoryName, displayName, null, -1, null, null)
		{
		}

		public TimeLineCategory(TimeLine timeLine, String categoryName, String displayName, Font font, int imageIndex, String toolTipText, Object tag)
		{
			this.timeLine = timeLine;
			CategoryName = categoryName;
			CategoryDisplayName = displayName;
			Font = font;
			ImageIndex = imageIndex;
			ToolTipText = toolTipText;
			Tag = tag;
			Items = new ArrayList();
			Visible = true;
		}

		public String CategoryName { get; private set; }
		public String CategoryDisplayName { get; set; }
		public ArrayList Items { get; private set; }
		public bool Visible { get; set; }
		public Font Font { get; set; }
		public int ImageIndex { get; set; }
		public String ToolTipText { get; set; }
		public Object Tag { get; set; }

		/// <summary>
		/// Repaints this category's row in the row header and the grid.
		/// </summary>
		public void Refresh()
		{
			int row = timeLine.alOrderedVisibleCategories.IndexOf(this);
			if (row < 0)
				return;
			int top = timeLine.grid.DisplayRectangle.Top + row * timeLine.CellHeight;
			foreach (Control c in timeLine.Controls)
			{
				if (c is TimeLineRowHeader || c is TimeLineGrid)
				{
					c.Invalidate(new Rectangle(0, top, c.Width, timeLine.CellHeight + 1));
					c.Update();
				}
			}
		}
	}

	/// <summary>
	/// An entry shown in its category's row, in the day column of its StartTime.
	/// </summary>
	public class TimeLineItem
	{
		public TimeLineItem(String categoryName, String categoryDisplayName, DateTime startTime, int imageIndex, String toolTipText, Object tag)
		{
			CategoryName = categoryName;
			CategoryDisplayName = categoryDisplayName;
			StartTime = startTime;
			ImageIndex = imageIndex;
			ToolTipText = toolTipText;
			Tag = tag;
		}

		public String CategoryName { get; set; }
		public String CategoryDisplayName { get; set; }
		public DateTime StartTime { get; set; }
		public int ImageIndex { get; set; }
		public String ToolTipText { get; set; }
		public Object Tag { get; set; }
	}
}
