/*
 * Paints one label row per visible category, offset by displayTop, and maps mouse positions back
 * to rows for selection and tooltips. A click on a row sets SelectedIndex when SelectRows is on
 * and raises TimeLineRowClicked with a null element. Moving the mouse changes the tooltip only
 * when the row under it changes. When heightTruncated is set and the grid's horizontal scrollbar
 * is showing, a strip of scrollbar height at the bottom is left out of both drawing and
 * hit-testing. The row gradients are built for the cached cell height, so ResetCellHeight clears
 * the height and both gradients.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.VPro.VProUI
{
	/// <summary>
	/// The category labels down the left of the TimeLine, one row per visible category, drawn
	/// displayTop pixels down so they follow the grid's vertical scroll.
	/// </summary>
	public class TimeLineRowHeader : Control
	{
		/// <summary>
		/// A row click passes a null element: it names no item, only the row (SelectedIndex).
		/// </summary>
		public delegate void TimeLineRowClickHandler(TimeLineElement element);

		public event TimeLineRowClickHandler TimeLineRowClicked;

		/// <summary>
		/// Y of row 0 in this control's coordinates, set from outside; rows lie at displayTop + i *
		/// CellHeight.
		/// </summary>
		public int displayTop;
		public bool heightTruncated;

		private TimeLine timeLine;
		private ToolTip toolTip = new ToolTip() { ShowAlways = true };
		/// <summary>
		/// cellHeight 0 means not yet read, and toolTipRow -1 means no row is under the mouse.
		/// </summary>
		private int cellHeight, toolTipRow = -1;
		private Brush headerBrush, selectedBrush, textBrush, selectedTextBrush;
		private Font headerFont;
		private Pen dividerPen;

		public TimeLineRowHeader(TimeLine timeLine)
		{
			this.timeLine = timeLine;
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public void ResetCellHeight()
		{
			cellHeight = 0;
			ResetHeaderBrush();
			ResetHeaderSelectedBrush();
		}
		public void ResetHeaderBrush() { TimeLineHeader.Drop(ref headerBrush); }
		public void ResetHeaderSelectedBrush() { TimeLineHeader.Drop(ref selectedBrush); }
		public void ResetHeaderTextBrush() { textBrush = null; }
		public void ResetHeaderSelectedTextBrush() { selectedTextBrush = null; }
		public void ResetHeaderFont() { headerFont = null; }
		public void ResetDividerPen() { TimeLineHeader.Drop(ref dividerPen); }

		private int CellHeight
		{
			get { return cellHeight != 0 ? cellHeight : (cellHeight = timeLine.CellHeight); }
		}

		/// <summary>
		/// When the rows overflow, the strip beside the grid's horizontal scrollbar shows no row.
		/// </summary>
		private int RowsBottom
		{
			get { return (heightTruncated && timeLine.grid.HorizontalScroll.Visible) ? Height - SystemInformation.HorizontalScrollBarHeight : Height; }
		}

		private int RowAt(int y)
		{
			// This test is needed because integer division truncates towards zero, so a y just
			// above displayTop would otherwise give row 0.
			if ((y < displayTop) || (y >= RowsBottom))
				return -1;
			// With displayTop -40, CellHeight 20 and y 15, (15 + 40) / 20 = row 2.
			int row = (y - displayTop) / CellHeight;
			return row < timeLine.alOrderedVisibleCategories.Count ? row : -1;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			int row = RowAt(e.Y);
			// Clicks below the last row or in the excluded strip leave the selection unchanged.
			if (row == -1)
				return;
			if (timeLine.SelectRows)
				timeLine.SelectedIndex = row;
			if (TimeLineRowClicked != null)
				TimeLineRowClicked(null);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int row = RowAt(e.Y);
			if (row != toolTipRow)
			{
				toolTipRow = row;
				// A null text removes the tooltip when the mouse leaves the rows.
				toolTip.SetToolTip(this, row == -1 ? null : timeLine.alOrderedVisibleCategories[row].ToolTipText);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Fills the whole client area, including the part below the last row and the scrollbar
			// strip, which OnPaint leaves undrawn.
			e.Graphics.FillRectangle(timeLine.GetSolidBrush(timeLine.RowHeaderExtraColor), ClientRectangle);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			TimeLine t = timeLine;
			int ch = CellHeight, w = Width;
			// Gradients are one row high; the per-row translation below makes each row start its
			// gradient at its own top.
			headerBrush = headerBrush ?? TimeLineHeader.Gradient(t.RowHeaderGradientStart, t.RowHeaderGradientEnd, ch);
			selectedBrush = selectedBrush ?? TimeLineHeader.Gradient(t.RowHeaderSelGradientStart, t.RowHeaderSelGradientEnd, ch);
			textBrush = textBrush ?? t.GetSolidBrush(t.RowHeaderTextColor);
			selectedTextBrush = selectedTextBrush ?? t.GetSolidBrush(t.RowHeaderSelTextColor);
			headerFont = headerFont ?? t.RowHeaderDefaultFont;
			dividerPen = dividerPen ?? new Pen(t.TicksDividerColor);

			Graphics g = e.Graphics;
			ImageList images = t.CategoryImageList;
			// Clipping keeps rows out of the strip beside the grid's horizontal scrollbar.
			g.SetClip(new Rectangle(0, 0, w, RowsBottom));
			for (int i = 0; i < t.alOrderedVisibleCategories.Count; i++)
			{
				TimeLineCategory category = t.alOrderedVisibleCategories[i];
				bool selected = i == t.SelectedIndex;
				// A category's own font overrides the header font.
				Font font = category.Font ?? headerFont;
				int x = 5;
				// Rows outside the visible area are still drawn but fall outside the clip.
				g.TranslateTransform(0, displayTop + i * ch);
				g.FillRectangle(selected ? selectedBrush : headerBrush, 0, 0, w, ch);
				if ((images != null) && (category.ImageIndex >= 0) && (category.ImageIndex < images.Images.Count))
				{
					images.Draw(g, x, (ch - images.ImageSize.Height) / 2, category.ImageIndex);
					// Text moves past the image plus a 3 px gap; without a valid image it starts
					// at x = 5.
					x += images.ImageSize.Width + 3;
				}
				g.DrawString(category.CategoryDisplayName, font, selected ? selectedTextBrush : textBrush, x, (ch - font.Height) / 2);
				g.DrawLine(dividerPen, 0, ch, w, ch);
				// TranslateTransform adds to the current transform, so it is reset after every
				// row.
				g.ResetTransform();
			}
			g.DrawLine(dividerPen, w - 1, 0, w - 1, Height);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				toolTip.Dispose();
				// ResetCellHeight disposes the two row gradients as well.
				ResetCellHeight();
				ResetDividerPen();
			}
			base.Dispose(disposing);
		}
	}
}
