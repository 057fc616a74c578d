/*
 * Checks how TimeLine lays out items as child controls of its grid, how row selection and category
 * rules behave, and that the grid repaints with new colours. Each test builds a TimeLine on a
 * shown form through Show, adds items, and calls RefreshDisplayedItems before reading element
 * positions from the grid's controls. Mouse and key input is simulated by calling the controls'
 * non-public handlers through reflection, so no real input or focus is needed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alvovio.VPro.VProUI;
using Xunit;

namespace VPro.Tests
{
    public class TimeLineTests
    {
        // A TimeLine on a shown form, dates at their defaults (42 days either side of today), rows c and d.
        static TimeLine Show(Form form)
        {
            // SelectRows is on, so row header clicks and keys change the selection.
            TimeLine t = new TimeLine { Dock = DockStyle.Fill, SelectRows = true };
            form.Controls.Add(t);
            form.Show();
            t.AddTimeLineCategory("c", "C:", -1, null, null, null);
            t.AddTimeLineCategory("d", "D:", -1, null, null, null);
            return t;
        }

        static void Call(object target, string method, params object[] args)
        {
            // Looks the method up by name among non-public instance methods, letting tests raise
            // OnMouseClick, ProcessDialogKey and similar handlers directly.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        static TimeLineItem Item(string category, DateTime time, string tip = null)
        {
            // The category name is passed for both of the first two arguments; the tip ends up as
            // the item's ToolTipText.
            return new TimeLineItem(category, category, time, 0, tip, null);
        }

        [Fact]
        public void PlacesItemsInDayCellsAndSelectsRows()
        {
            using (Form form = new Form())
            {
                TimeLine t = Show(form);
                DateTime start = t.StartDate;
                TimeLineItem item = Item("d", start.AddDays(3).AddHours(5));
                t.AddTimeLineItem(item);
                t.AddTimeLineItem(Item("c", start.AddDays(10)));
                t.RefreshDisplayedItems();

                // One element per item, since both fall inside the shown date range.
                Assert.Equal(2, t.grid.Controls.Count);
                TimeLineElement element = t.grid.Controls.Cast<TimeLineElement>().Single(e => e.Item == item);
                // The five hours into day 3 do not shift the element: it starts one pixel into the
                // day-3 column and sits in row 1, the d row.
                Assert.Equal(1 + 3 * t.CellWidth, element.Left);
                Assert.Equal(1 + t.CellHeight, element.Top);

                List<int> changes = new List<int>();
                List<TimeLineElement> clicks = new List<TimeLineElement>();
                t.SelectedIndexChanged += changes.Add;
                t.TimeLineClicked += clicks.Add;
                // A click five pixels into the second row of the row header selects index 1.
                Call(t.Controls.OfType<TimeLineRowHeader>().Single(), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, t.CellHeight + 5, 0));
                Assert.Equal(1, t.SelectedIndex);
                // Up moves the selection from d to c.
                Call(t, "ProcessDialogKey", Keys.Up);
                Assert.Equal("c", t.SelectedCategoryName);
                // Clicking the element selects its row again, giving the change sequence 1, 0, 1;
                // the header click reported a TimeLineClicked with no element, the element click
                // reports itself.
                Call(element, "OnClick", EventArgs.Empty);
                Assert.Equal(new[] { 1, 0, 1 }, changes);
                Assert.Equal(new[] { null, element }, clicks);

                // The month band's dropdown: picking a date in its calendar sets StartDate.
                Application.DoEvents();
                // A click near the header's top left opens a dropdown form holding a
                // MonthCalendar, and picking day 7 there moves StartDate to it.
                Call(t.header, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                MonthCalendar calendar = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<MonthCalendar>()).Single();
                Call(calendar, "OnDateSelected", new DateRangeEventArgs(start.AddDays(7), start.AddDays(7)));
                Assert.Equal(start.AddDays(7), t.StartDate);
            }
        }

        [Fact]
        public void KeepsItemsInTimeOrderWithinTheScrollRange()
        {
            using (Form form = new Form())
            {
                TimeLine t = Show(form);
                DateTime start = t.StartDate;
                // Tags 5a and 5b share day 5; their letters are trimmed before parsing.
                foreach (string day in new[] { "5a", "2", "5b", "-1", "90", "83" })
                    t.AddTimeLineItem(Item("c", start.AddDays(int.Parse(day.TrimEnd('a', 'b'))), day));
                // Items are kept sorted by time, with equal times in insertion order, so 5a
                // precedes 5b; days outside the shown range are still stored.
                Assert.Equal(new[] { "-1", "2", "5a", "5b", "83", "90" }, t.FindCategory("c").Items.Cast<TimeLineItem>().Select(i => i.ToolTipText));

                // 84 days of 35 pixels: 1 + 2940 rounded down to whole columns; the last column
                // (day 83) is shown, day 90 lies past the scroll range and the day before StartDate is skipped.
                Assert.Equal(84 * 35, t.AutoScrollMinWidth);
                t.RefreshDisplayedItems();
                // Columns come from (Left - 1) / CellWidth; days -1 and 90 get no element.
                Assert.Equal(new[] { 2, 5, 5, 83 }, t.grid.Controls.Cast<TimeLineElement>().Select(e => (e.Left - 1) / t.CellWidth));

                t.EndDate = start.AddDays(200);
                // With a 200-day range the width is expected to equal TIME_LINE_GRID_WIDTH rather
                // than days times cell width.
                Assert.Equal(TimeLine.TIME_LINE_GRID_WIDTH, t.AutoScrollMinWidth);

                // Rebuilt while scrolled down, the elements stay in their rows.
                for (int i = 0; i < 20; i++)
                    t.AddTimeLineItem(Item("r" + i, start.AddDays(2)));
                // Refreshed once, scrolled down 100 pixels, then refreshed again: the topmost
                // element must sit at 1 minus the vertical scroll value, so positions account for
                // the scroll offset.
                t.RefreshDisplayedItems();
                t.grid.AutoScrollPosition = new Point(0, 100);
                t.RefreshDisplayedItems();
                Assert.Equal(1 - t.grid.VerticalScroll.Value, t.grid.Controls.Cast<TimeLineElement>().Min(e => e.Top));
                t.HorzScrollPosition = t.CellWidth;
                // Setting the horizontal position leaves the vertical scroll where it was.
                Assert.Equal(new[] { t.CellWidth, 100 }, new[] { t.HorzScrollPosition, t.grid.VerticalScroll.Value });
            }
        }

        [Fact]
        public void SelectionAndCategoryRules()
        {
            using (Form form = new Form())
            {
                TimeLine t = Show(form);
                int changes = 0, startChanges = 0;
                t.SelectedIndexChanged += i => changes++;
                // With SelectRows off, setting SelectedIndex is ignored: it stays -1 and no event
                // fires.
                t.SelectRows = false;
                t.SelectedIndex = 1;
                Assert.Equal(-1, t.SelectedIndex);
                Assert.Equal(0, changes);

                t.SelectRows = true;
                t.SelectedIndex = 1;
                Assert.Equal("d", t.SelectedCategoryName);
                t.SelectedIndex = 2;
                // Index 2 lies past both rows: it is kept, but the selected name is empty.
                Assert.Equal("", t.SelectedCategoryName);
                Assert.Equal(2, t.SelectedIndex);

                // A duplicate category name is refused with null, and the first category keeps its
                // display name.
                Assert.Null(t.AddTimeLineCategory("d", "Other", -1, null, null, null));
                Assert.Equal("D:", t.FindCategory("d").CategoryDisplayName);

                t.AddTimeLineItem(Item("d", t.StartDate.AddDays(1)));
                t.FindCategory("c").Visible = false;
                // Hiding c and updating visible categories moves d to row 0, so its element is at
                // the grid top and GetCategory(1) returns null.
                t.UpdateVisibleCategories();
                t.RefreshDisplayedItems();
                Assert.Equal("d", t.GetCategory(0).CategoryName);
                Assert.Null(t.GetCategory(1));
                Assert.Equal(1, t.grid.Controls[0].Top);

                t.StartDateChanged += () => startChanges++;
                // Assigning the same StartDate raises no event; a changed one raises exactly one.
                t.StartDate = t.StartDate;
                Assert.Equal(0, startChanges);
                t.StartDate = t.StartDate.AddDays(1);
                Assert.Equal(1, startChanges);
            }
        }

        [Fact]
        public void RepaintsWithChangedColours()
        {
            using (Form form = new Form())
            {
                TimeLine t = Show(form);
                // Weekend shading is off, so the sampled cell's colour does not depend on its
                // weekday.
                t.GridHighlightWeekends = false;
                Func<Color> cell = () =>
                {
                    using (Bitmap b = new Bitmap(t.grid.Width, t.grid.Height))
                    {
                        t.grid.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                        // Samples five pixels inside column 1 of row 3, below the two category
                        // rows.
                        return b.GetPixel(t.CellWidth + 5, 3 * t.CellHeight + 5);
                    }
                };
                // The default background renders white; after GridBackColor changes, a fresh
                // render shows red.
                Assert.Equal(Color.White.ToArgb(), cell().ToArgb());
                t.GridBackColor = Color.Red;
                Assert.Equal(Color.Red.ToArgb(), cell().ToArgb());
            }
        }
    }
}
