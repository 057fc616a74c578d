/*
 * Paints the date header above the grid: a gradient month band naming the month of the leftmost
 * visible column, followed by a dropdown arrow, and a day band giving the weekday and day number
 * of each column, with the display-date and current-date columns shaded. Horizontal scroll is read
 * from TimeLine.HorzScrollPosition, not from a scrollbar of this control. Brushes, pen, font and
 * the cell width are cached from the TimeLine until a Reset method clears them. ResetCellWidth
 * also marks the shared column positions with -1 so that TimeLineGrid.CalcPositions measures them
 * again. A click on the month text or arrow opens a calendar popup that sets StartDate, and
 * TimeLineDescHeader paints the top-left corner with header text and subtext over two gradients.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Alvovio.UI.Themes;

namespace Alvovio.VPro.VProUI
{
	/// <summary>
	/// The date header over the grid: a month band whose dropdown arrow opens a calendar that sets
	/// StartDate, and a day band with the weekday and day number of each column.
	/// </summary>
	public class TimeLineHeader : Control
	{
		/// <summary>
		/// Height of the month band and of TimeLineDescHeader's top band; the day band takes the
		/// rest of Height.
		/// </summary>
		internal const int BandHeight = 22;

		private TimeLine timeLine;
		/// <summary>
		/// Zero means not yet read; it must be reset together with the column positions, which are
		/// multiples of CellWidth.
		/// </summary>
		private int cellWidth;
		/// <summary>
		/// Set on each paint; before the first paint it is empty, so clicks open nothing.
		/// </summary>
		private Rectangle dropRect;
		private Brush headerBrush, textBrush, dayTextBrush, dayBackBrush, curDateBrush, displayDateBrush;
		private Font headerFont;
		private Pen dividerPen;

		public TimeLineHeader(TimeLine timeLine)
		{
			this.timeLine = timeLine;
			Font = Enterprise.GetEnterpriseFont(VProConsts.FONT_SIZE_TIMELINE_DEFAULT, FontStyle.Regular);
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		/// <summary>
		/// Drops the cached cell width and the TimeLine's column positions measured with it.
		/// </summary>
		public void ResetCellWidth()
		{
			cellWidth = 0;
			// Both the grid and this header test these positions, so all three are marked -1 and
			// recalculated on the next paint.
			timeLine.curDateXPosition = timeLine.displayDateXPosition = timeLine.firstSaturdayPosition = -1;
		}
		public void ResetHeaderBrush() { Drop(ref headerBrush); }
		public void ResetHeaderFont() { headerFont = null; }
		public void ResetHeaderTextBrush() { textBrush = null; }
		public void ResetDayHeaderTextBrush() { dayTextBrush = null; }
		public void ResetDayBackBrush() { dayBackBrush = null; }
		public void ResetCurDateBrush() { curDateBrush = null; }
		public void ResetDisplayDateBrush() { displayDateBrush = null; }
		public void ResetDividerPen() { Drop(ref dividerPen); }

		internal static Brush Gradient(Color start, Color end, int height)
		{
			// Height is at least 1 because LinearGradientBrush rejects a zero-height rectangle; a
			// 1-pixel width is enough for a vertical gradient, which repeats across.
			return new LinearGradientBrush(new Rectangle(0, 0, 1, Math.Max(height, 1)), start, end, LinearGradientMode.Vertical);
		}

		/// <summary>
		/// Used for objects the controls create themselves, such as gradients and pens; brushes
		/// from GetSolidBrush and fonts are only set to null.
		/// </summary>
		internal static void Drop<T>(ref T cached) where T : class, IDisposable
		{
			if (cached != null)
				cached.Dispose();
			cached = null;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			TimeLine t = timeLine;
			if (cellWidth == 0)
				cellWidth = t.CellWidth;
			headerBrush = headerBrush ?? Gradient(t.MonthHeaderGradientStart, t.MonthHeaderGradientEnd, BandHeight);
			headerFont = headerFont ?? t.MonthHeaderFont;
			textBrush = textBrush ?? t.GetSolidBrush(t.MonthHeaderTextColor);
			dayTextBrush = dayTextBrush ?? t.GetSolidBrush(t.DayHeaderTextColor);
			dayBackBrush = dayBackBrush ?? t.GetSolidBrush(t.DayBackColor);
			curDateBrush = curDateBrush ?? t.GetSolidBrush(t.CurrentDateColor);
			displayDateBrush = displayDateBrush ?? t.GetSolidBrush(t.DisplayDateColor);
			dividerPen = dividerPen ?? new Pen(t.TicksDividerColor);
			TimeLineGrid.CalcPositions(t);

			Graphics g = e.Graphics;
			// first is the leftmost, possibly partly visible column: scroll 95 with cellWidth 30
			// gives first 3, drawn at x = 90 - 95 = -5.
			int scroll = t.HorzScrollPosition, first = scroll / cellWidth, dayHeight = Height - BandHeight;
			g.FillRectangle(headerBrush, 0, 0, Width, BandHeight);
			g.FillRectangle(dayBackBrush, 0, BandHeight, Width, dayHeight);

			// The month shown is that of the leftmost visible day, so it changes while scrolling.
			String month = t.StartDate.Date.AddDays(first).ToString("MMMM yyyy");
			// The text is drawn from x = 4, so the arrow starts 4 px after it; the triangle is 8
			// px wide and points down.
			int arrowX = 8 + (int) g.MeasureString(month, headerFont).Width, mid = BandHeight / 2;
			g.DrawString(month, headerFont, textBrush, 4, (BandHeight - headerFont.Height) / 2);
			g.FillPolygon(textBrush, new Point[] { new Point(arrowX, mid - 2), new Point(arrowX + 8, mid - 2), new Point(arrowX + 4, mid + 2) });
			// The clickable area runs from the left edge to 4 px past the arrow, across the full
			// band height.
			dropRect = new Rectangle(0, 0, arrowX + 12, BandHeight);

			using (StringFormat centred = new StringFormat())
			{
				centred.Alignment = StringAlignment.Center;
				// Stops once a column's left edge reaches the right edge of the control.
				for (int col = first; col * cellWidth - scroll < Width; col++)
				{
					int x = col * cellWidth - scroll;
					// Compared in grid coordinates, so a column is shaded only when its left edge
					// equals the position exactly.
					if (col * cellWidth == t.displayDateXPosition)
						g.FillRectangle(displayDateBrush, x, BandHeight, cellWidth, dayHeight);
					if (col * cellWidth == t.curDateXPosition)
						g.FillRectangle(curDateBrush, x, BandHeight, cellWidth, dayHeight);
					DateTime day = t.StartDate.Date.AddDays(col);
					// Weekday in the upper half of the day band and day number in the lower half,
					// each centred in the column.
					g.DrawString(day.ToString("ddd"), Font, dayTextBrush, new RectangleF(x, BandHeight + 2, cellWidth, dayHeight / 2), centred);
					g.DrawString(day.Day.ToString(), Font, dayTextBrush, new RectangleF(x, BandHeight + 2 + dayHeight / 2, cellWidth, dayHeight / 2), centred);
					g.DrawLine(dividerPen, x, BandHeight, x, Height);
				}
			}
			g.DrawLine(dividerPen, 0, BandHeight, Width, BandHeight);
			g.DrawLine(dividerPen, 0, Height - 1, Width, Height - 1);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// The base call runs first, so MouseClick handlers see the click before the popup
			// opens.
			if (dropRect.Contains(e.Location))
				ShowCalendar();
		}

		/// <summary>
		/// A borderless popup holding a month calendar under the month band; picking a date sets
		/// StartDate and closes it, as does leaving it.
		/// </summary>
		private void ShowCalendar()
		{
			// A new form and calendar are built on each open; nothing here holds them after they
			// close.
			Form popup = new Form();
			MonthCalendar calendar = new MonthCalendar();
			// Mono's MonthCalendar leaves its day grid blank at some font sizes (8.25 among them).
			calendar.Font = Enterprise.GetEnterpriseFont(8f, FontStyle.Regular);
			calendar.MaxSelectionCount = 1;
			// Opens on the current StartDate.
			calendar.SetDate(timeLine.StartDate);
			calendar.DateSelected += delegate(object sender, DateRangeEventArgs e)
			{
				timeLine.StartDate = e.Start;
				popup.Close();
			};
			popup.FormBorderStyle = FormBorderStyle.None;
			popup.ShowInTaskbar = false;
			popup.StartPosition = FormStartPosition.Manual;
			// Placed at the control's left edge, just below the month band, converted to screen
			// coordinates.
			popup.Location = PointToScreen(new Point(0, BandHeight));
			popup.ClientSize = calendar.Size;
			popup.Controls.Add(calendar);
			// Clicking anywhere outside the popup deactivates it and closes it without changing
			// StartDate.
			popup.Deactivate += delegate { popup.Close(); };
			// Shown modelessly with the containing form as owner, so it stays above that form.
			popup.Show(FindForm());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the gradient and the pen are disposed; the other brushes and the font came
				// from the TimeLine.
				ResetHeaderBrush();
				ResetDividerPen();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The top-left corner of the TimeLine: HeaderText over HeaderSubText, beside the date header.
	/// </summary>
	public class TimeLineDescHeader : Control
	{
		private TimeLine timeLine;
		private Brush headerBrush, subBrush, textBrush, subTextBrush;
		private Font headerFont, subFont;
		private Pen dividerPen;

		public TimeLineDescHeader(TimeLine timeLine)
		{
			this.timeLine = timeLine;
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public void ResetHeaderBrush() { TimeLineHeader.Drop(ref headerBrush); }
		public void ResetHeaderSubBrush() { TimeLineHeader.Drop(ref subBrush); }
		public void ResetHeaderTextBrush() { textBrush = null; }
		public void ResetHeaderSubTextBrush() { subTextBrush = null; }
		public void ResetHeaderFont() { headerFont = null; }
		public void ResetHeaderSubFont() { subFont = null; }
		public void ResetDividerPen() { TimeLineHeader.Drop(ref dividerPen); }

		protected override void OnPaint(PaintEventArgs e)
		{
			TimeLine t = timeLine;
			// The sub band fills the height below the top band.
			int band = TimeLineHeader.BandHeight, subHeight = Height - band;
			headerBrush = headerBrush ?? TimeLineHeader.Gradient(t.HeaderGradientStart, t.HeaderGradientEnd, band);
			// Built for the height at the first paint; a taller control later tiles it until
			// ResetHeaderSubBrush clears it.
			subBrush = subBrush ?? TimeLineHeader.Gradient(t.HeaderSubGradientStart, t.HeaderSubGradientEnd, subHeight);
			textBrush = textBrush ?? t.GetSolidBrush(t.HeaderTextColor);
			subTextBrush = subTextBrush ?? t.GetSolidBrush(t.HeaderSubTextColor);
			headerFont = headerFont ?? t.HeaderFont;
			subFont = subFont ?? t.HeaderSubFont;
			dividerPen = dividerPen ?? new Pen(t.TicksDividerColor);

			Graphics g = e.Graphics;
			g.FillRectangle(headerBrush, 0, 0, Width, band);
			// The gradient is laid out from y = 0, so the translation makes it begin at the top of
			// the sub band instead of the top of the control.
			g.TranslateTransform(0, band);
			g.FillRectangle(subBrush, 0, 0, Width, subHeight);
			g.ResetTransform();
			// Each text is vertically centred in its band by the font height, and both are
			// indented by HeaderTextMargin.
			g.DrawString(t.HeaderText, headerFont, textBrush, t.HeaderTextMargin, (band - headerFont.Height) / 2);
			g.DrawString(t.HeaderSubText, subFont, subTextBrush, t.HeaderTextMargin, band + (subHeight - subFont.Height) / 2);
			// Dividers under the top band, along the right edge beside the date header, and along
			// the bottom.
			g.DrawLine(dividerPen, 0, band, Width, band);
			g.DrawLine(dividerPen, Width - 1, 0, Width - 1, Height);
			g.DrawLine(dividerPen, 0, Height - 1, Width, Height - 1);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ResetHeaderBrush();
				ResetHeaderSubBrush();
				ResetDividerPen();
			}
			base.Dispose(disposing);
		}
	}
}
