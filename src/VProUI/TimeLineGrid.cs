/*
 * Draws the scrolling body of the timeline and hosts one child control per displayed item. OnPaint
 * caches brushes and a pen taken from the TimeLine until a Reset method clears them. It then fills
 * in any column positions still marked -1 through CalcPositions, which TimeLineHeader also calls,
 * and draws weekend bands, the display-date and current-date columns, the selected row and the
 * grid lines in scrolled coordinates. A click on an element selects its category's row when
 * SelectRows is on and is then passed on through TimeLineElementClicked, while scrollbar and wheel
 * movement is reported separately for each axis. TimeLineElement paints its item's image, centred,
 * from the TimeLine's ItemImageList.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.VPro.VProUI
{
	/// <summary>
	/// The scrolling area of the TimeLine: a column per day from StartDate, a row per visible
	/// category, and a TimeLineElement per displayed item.
	/// </summary>
	public class TimeLineGrid : Panel
	{
		public delegate void TimeLineElementClickHandler(TimeLineElement element);

		public event TimeLineElementClickHandler TimeLineElementClicked;
		public event ScrollEventHandler HorzScrollValueChanged;
		public event ScrollEventHandler VertScrollValueChanged;

		private TimeLine timeLine;
		private ToolTip toolTip = new ToolTip() { ShowAlways = true };
		/// <summary>
		/// The brushes come from TimeLine.GetSolidBrush, and their Reset methods only clear the
		/// field, whereas linePen is created here, so its reset and Dispose go through Drop.
		/// </summary>
		private Brush backBrush, weekendBrush, selBrush, curDateBrush, displayDateBrush;
		private Pen linePen;

		public TimeLineGrid(TimeLine timeLine)
		{
			this.timeLine = timeLine;
			// ResizeRedraw is needed because what is painted depends on ClientSize; without it a
			// resize would repaint only the newly exposed strip.
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		/// <summary>
		/// Once added, the element belongs to the grid: Clear later disposes it and removes all
		/// tooltips.
		/// </summary>
		public void AddTimeLineElement(TimeLineElement element)
		{
			element.Click += new EventHandler(element_Click);
			toolTip.SetToolTip(element, element.Item.ToolTipText);
			Controls.Add(element);
		}

		public void Clear()
		{
			toolTip.RemoveAll();
			// Disposing a child removes it from Controls, so index 0 is always the next one and
			// the loop ends when none are left.
			while (Controls.Count > 0)
				Controls[0].Dispose();
		}

		public void ResetGridBackBrush() { backBrush = null; }
		public void ResetGridWeekendBrush() { weekendBrush = null; }
		public void ResetGridSelBrush() { selBrush = null; }
		public void ResetCurDateBrush() { curDateBrush = null; }
		public void ResetDisplayDateBrush() { displayDateBrush = null; }
		public void ResetGridLinePen() { TimeLineHeader.Drop(ref linePen); }

		/// <summary>
		/// Fills in the TimeLine's column positions (grid coordinates) that are -1.
		/// </summary>
		internal static void CalcPositions(TimeLine t)
		{
			if (t.curDateXPosition == -1)
				t.curDateXPosition = ColumnX(t, DateTime.Today);
			if (t.displayDateXPosition == -1)
				t.displayDateXPosition = ColumnX(t, t.DisplayDate);
			if (t.firstSaturdayPosition == -1)
				t.firstSaturdayPosition = ColumnX(t, t.StartDate.AddDays(DayOfWeek.Saturday - t.StartDate.DayOfWeek));
		}

		private static int ColumnX(TimeLine t, DateTime date)
		{
			// Only the date parts count; with CellWidth 30, a date two days before StartDate gives
			// -60, left of column 0.
			return (date.Date - t.StartDate.Date).Days * t.CellWidth;
		}

		private void element_Click(object sender, EventArgs e)
		{
			TimeLineElement element = (TimeLineElement) sender;
			if (timeLine.SelectRows)
				timeLine.SelectedIndex = timeLine.alOrderedVisibleCategories.IndexOf(timeLine.FindCategory(element.Item.CategoryName));
			if (TimeLineElementClicked != null)
				TimeLineElementClicked(element);
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			// Mono leaves ScrollOrientation unset, so the bar now at the event's value is the one that moved.
			if ((HorizontalScroll.Value == se.NewValue) && (HorzScrollValueChanged != null))
				HorzScrollValueChanged(this, se);
			if ((VerticalScroll.Value == se.NewValue) && (VertScrollValueChanged != null))
				VertScrollValueChanged(this, se);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// The wheel may scroll either axis, so the positions before and after are compared;
			// the events then carry null arguments, which handlers must allow.
			Point before = AutoScrollPosition;
			base.OnMouseWheel(e);
			if ((before.X != AutoScrollPosition.X) && (HorzScrollValueChanged != null))
				HorzScrollValueChanged(this, null);
			if ((before.Y != AutoScrollPosition.Y) && (VertScrollValueChanged != null))
				VertScrollValueChanged(this, null);
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			TimeLine t = timeLine;
			backBrush = backBrush ?? t.GetSolidBrush(t.GridBackColor);
			weekendBrush = weekendBrush ?? t.GetSolidBrush(t.GridWeekendHighlightColor);
			selBrush = selBrush ?? t.GetSolidBrush(t.GridSelRowColor);
			curDateBrush = curDateBrush ?? t.GetSolidBrush(t.CurrentDateColor);
			displayDateBrush = displayDateBrush ?? t.GetSolidBrush(t.DisplayDateColor);
			linePen = linePen ?? new Pen(t.GridLineColor);
			CalcPositions(t);

			Graphics g = e.Graphics;
			g.FillRectangle(backBrush, ClientRectangle);
			// Drawn in grid coordinates: column n starts at n * CellWidth, row n at n * CellHeight.
			Point scroll = AutoScrollPosition;
			g.TranslateTransform(scroll.X, scroll.Y);
			int cw = t.CellWidth, ch = t.CellHeight, rows = t.alOrderedVisibleCategories.Count;
			int left = -scroll.X, top = -scroll.Y, w = ClientSize.Width, h = ClientSize.Height;
			if (t.GridHighlightWeekends)
			{
				// Starting a week before the first Saturday covers a weekend at the very start:
				// with a Sunday StartDate and cw 30, firstSaturday is 180, so the band from -30 to
				// 30 shades column 0. Each band is two cells wide, Saturday and Sunday.
				for (int x = t.firstSaturdayPosition - 7 * cw; x < left + w; x += 7 * cw)
					g.FillRectangle(weekendBrush, x, top, 2 * cw, h);
			}
			g.FillRectangle(displayDateBrush, t.displayDateXPosition, top, cw, h);
			// Drawn after the display date so that today's colour shows where the two coincide.
			g.FillRectangle(curDateBrush, t.curDateXPosition, top, cw, h);
			if ((t.SelectedIndex >= 0) && (t.SelectedIndex < rows))
				g.FillRectangle(selBrush, left, t.SelectedIndex * ch, w, ch);
			// Starts at the last column edge at or left of the view: left 95 with cw 30 gives 90.
			for (int x = left - left % cw; x < left + w; x += cw)
				g.DrawLine(linePen, x, top, x, top + h);
			// One line under each row; with no rows, no horizontal lines are drawn.
			for (int y = ch; y <= rows * ch; y += ch)
				g.DrawLine(linePen, left, y, left + w, y);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				toolTip.Dispose();
				// Only the pen is disposed here; the brushes were obtained from the TimeLine.
				ResetGridLinePen();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// An item's image in its grid cell; the grid reports clicks on it.
	/// </summary>
	public class TimeLineElement : Control
	{
		private TimeLine timeLine;

		public TimeLineElement(TimeLineItem item, TimeLine timeLine)
		{
			Item = item;
			this.timeLine = timeLine;
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			// Transparent so the grid's shading and lines show around the image.
			BackColor = Color.Transparent;
		}

		public TimeLineItem Item { get; private set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			ImageList images = timeLine.ItemImageList;
			// Nothing is drawn without an ImageList or when the index is out of range; otherwise
			// the image is centred in the element.
			if ((images != null) && (Item.ImageIndex >= 0) && (Item.ImageIndex < images.Images.Count))
				images.Draw(e.Graphics, (Width - images.ImageSize.Width) / 2, (Height - images.ImageSize.Height) / 2, Item.ImageIndex);
		}
	}
}
