#define	TRACE
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Alvovio.UI.Controls;
using Alvovio.UI.Themes;

namespace Alvovio.VPro.VProUI 
{
	/// <summary>
	/// Panel hosting four child controls: the header in the top-left corner, the date header across
	/// the top, the row header down the left and the scrolling grid. The grid's scroll position
	/// drives the header and row header, which are repainted from its scroll events.
	/// </summary>
	public class TimeLine : System.Windows.Forms.Panel 
	{
		private Pen dividerPen = new Pen(Color.FromArgb(106, 140, 203), 1);

		public const int TIME_LINE_GRID_WIDTH = 6000;
		public const int TIME_LINE_HEADER_HEIGHT = 55;
		public const int TIME_LINE_NUM_WEEKS_TO_DISPLAY = 6;

		public int curDateXPosition = -1;
		public int displayDateXPosition = -1;
		public int firstSaturdayPosition = -1;

		private DateTime startDate;
		private DateTime displayDate;
		private DateTime endDate;

		public TimeLineGrid grid;
		public TimeLineHeader header;
		private TimeLineRowHeader rowHeader;
		private TimeLineDescHeader descHeader;

		public ArrangedItemsCollection<TimeLineCategory> alOrderedCategories;
		public ArrangedItemsCollection<TimeLineCategory> alOrderedVisibleCategories;
		public Hashtable htCategories;

		public Hashtable htSolidBrushes;

		private Font font;

		private SolidBrush catExtraBrush;

		private String				m_HeaderText;
		private int					m_HeaderLeftMargin = 15;
		private Font				m_HeaderFont = Enterprise.GetEnterpriseFont(VProConsts.FONT_SIZE_TIMELINE_HEADER, FontStyle.Bold);
		private Color				m_HeaderGradientStart = Color.FromArgb(90, 134, 214);
		private Color				m_HeaderGradientEnd = Color.FromArgb(8, 56, 148);
		private Color				m_HeaderTextColor = Color.White;

		private String				m_HeaderSubText;
		private Font				m_HeaderSubFont = Enterprise.GetEnterpriseFont(VProConsts.FONT_SIZE_TIMELINE_HEADER, FontStyle.Bold);
		private Color				m_HeaderSubGradientStart = Color.FromArgb(172, 199, 247);
		private Color				m_HeaderSubGradientEnd = Color.FromArgb(172, 199, 247);
		private Color				m_HeaderSubTextColor = Color.White;

		private Font				m_MonthHeaderFont = Enterprise.GetEnterpriseFont(VProConsts.FONT_SIZE_TIMELINE_HEADER, FontStyle.Bold);
		private Color				m_MonthHeaderGradientStart = Color.FromArgb(231, 240, 253);
		private Color				m_MonthHeaderGradientEnd = Color.FromArgb(163, 193, 246);
		private Color				m_MonthHeaderTextColor = Color.Black;
		private Color				m_DayHeaderTextColor = Color.Black;
		private Color				m_DayBackColor = Color.White;

		private Color				m_GridBackColor = Color.White;
		private Color				m_GridLineColor = Color.FromArgb(106, 140, 203);
		private Color				m_GridSelRowColor = Color.FromArgb(236, 242, 253);
		private Color				m_GridHiliteWeekendColor = Color.FromArgb(236, 242, 253);
		private bool				m_GridHiliteWeekends = true;
		
		private bool				m_RowHeaderVisible = true;
		private int					m_RowHeaderMinWidth = 100;
		private Font				m_RowHeaderFont = Enterprise.GetEnterpriseFont(VProConsts.FONT_SIZE_TIMELINE_ROWHEADER, FontStyle.Regular);
		private Color				m_RowHeaderGradientStart = Color.FromArgb(231, 240, 253);
		private Color				m_RowHeaderGradientEnd = Color.FromArgb(163, 193, 246);
		private Color				m_RowHeaderSelGradientStart = Color.FromArgb(231, 240, 253);
		private Color				m_RowHeaderSelGradientEnd = Color.FromArgb(163, 193, 246);
		private Color				m_RowHeaderSelTextColor = Color.White;
		private Color				m_RowHeaderTextColor = Color.Black;
		private Color				m_RowHeaderExtraColor = Color.FromArgb(172, 199, 247);

		private Color				m_TicksDividerColor = Color.FromArgb(106, 140, 203);

		private Color				m_CurrentDateColor = Color.LightYellow;
		private Color				m_DisplayDateColor = Color.FromArgb(186, 207, 248);

		private int					m_RowHeaderWidth = 100;

		private int					m_CellWidth = 35;
		private int					m_CellHeight = 25;
		private int					m_SelectedIndex = -1;

		private String				m_SelectedCategoryName = "";
		private ImageList			m_CategoryImageList;
		private	ImageList			m_ItemImageList;
		private bool				m_SelectRows = false;

		private System.ComponentModel.IContainer components;

		public delegate void TimeLineClickHandler(TimeLineElement TimeLineElement);
		public delegate void SelectedIndexChangedHandler(int selectedIndex);
		public delegate void StartDateChangedHandler();

		private TimeLineClickHandler		m_TimeLineClicked = null;
		private SelectedIndexChangedHandler m_SelectedIndexChanged = null;
		private StartDateChangedHandler     m_StartDateChanged = null;

		public event TimeLineClickHandler TimeLineClicked
		{
			add
			{
				m_TimeLineClicked = (TimeLineClickHandler) System.Delegate.Combine(m_TimeLineClicked, value);
			}
			remove
			{
				m_TimeLineClicked = (TimeLineClickHandler) System.Delegate.Remove(m_TimeLineClicked, value);
			}
		}

		public event SelectedIndexChangedHandler SelectedIndexChanged
		{
			add
			{
				m_SelectedIndexChanged = (SelectedIndexChangedHandler) System.Delegate.Combine(m_SelectedIndexChanged, value);
			}
			remove
			{
				m_SelectedIndexChanged = (SelectedIndexChangedHandler) System.Delegate.Remove(m_SelectedIndexChanged, value);
			}
		}

		public event StartDateChangedHandler StartDateChanged
		{
			add
			{
				m_StartDateChanged = (StartDateChangedHandler) System.Delegate.Combine(m_StartDateChanged, value);
			}
			remove
			{
				m_StartDateChanged = (StartDateChangedHandler) System.Delegate.Remove(m_StartDateChanged, value);
			}
		}
		/// <summary>
		/// Create a new TimeLine
		/// </summary>
		public TimeLine()
		{
			InitializeComponent();

			TabStop = false;

			htCategories = new Hashtable();
			htSolidBrushes = new Hashtable();
			catExtraBrush = GetSolidBrush(m_RowHeaderExtraColor);

			this.DoubleBuffered = true;
			
			grid = new TimeLineGrid(this);
			header = new TimeLineHeader(this);
			descHeader = new TimeLineDescHeader(this);
			rowHeader = new TimeLineRowHeader(this);

			alOrderedCategories = new ArrangedItemsCollection<TimeLineCategory>();
			alOrderedVisibleCategories = new ArrangedItemsCollection<TimeLineCategory>();

			font = Enterprise.GetEnterpriseFont(VProConsts.FONT_SIZE_TIMELINE_DEFAULT, FontStyle.Regular);

			this.Controls.Add(header);
			this.Controls.Add(descHeader);
			this.Controls.Add(rowHeader);
			this.Controls.Add(grid);
			// The grid scrolls over a fixed initial width. Its height is replaced by rows *
			// CellHeight once categories are laid out.
			grid.AutoScroll = true;
			grid.AutoScrollMinSize = new Size(TIME_LINE_GRID_WIDTH, 200);
			grid.Location = new Point(1+RowHeaderWidth, TIME_LINE_HEADER_HEIGHT + 1);
			grid.Name = "symTimeLineGrid";
			grid.Size = new Size(this.Width - (2+RowHeaderWidth), this.Height - (TIME_LINE_HEADER_HEIGHT + 2));
			grid.HorzScrollValueChanged += new ScrollEventHandler(this.grid_HorzScrollValueChanged);
			grid.VertScrollValueChanged += new ScrollEventHandler(this.grid_VertScrollValueChanged);
			grid.TimeLineElementClicked += new TimeLineGrid.TimeLineElementClickHandler(grid_TimeLineElementClicked);

			descHeader.Location = new System.Drawing.Point(1, 1);
			descHeader.Name = "symTimeLineDescHeader";
			descHeader.Size = new System.Drawing.Size(RowHeaderWidth, TIME_LINE_HEADER_HEIGHT);
			header.Location = new System.Drawing.Point(1+RowHeaderWidth, 1);
			header.Name = "symTimeLineHeader";
			header.Size = new System.Drawing.Size(593, TIME_LINE_HEADER_HEIGHT);
			rowHeader.Location = new System.Drawing.Point(1, TIME_LINE_HEADER_HEIGHT + 1);
			rowHeader.Name = "symTimeLineRowHeader";
			rowHeader.Size = new System.Drawing.Size(RowHeaderWidth, TIME_LINE_HEADER_HEIGHT);
			// Clicks on a row header are forwarded through the same handler as grid element
			// clicks, so TimeLineClicked covers both.
			rowHeader.TimeLineRowClicked += new TimeLineRowHeader.TimeLineRowClickHandler(grid_TimeLineElementClicked);

			BorderStyle = System.Windows.Forms.BorderStyle.None;

			// The default range covers 42 days on each side of today, which is six weeks.
			startDate = DateTime.Today.AddDays(-42);
			displayDate = startDate;
			endDate = DateTime.Today.AddDays(42);
		}

		/// <summary>
		/// Returns a shared brush for a colour, creating one per ARGB value on first request. White
		/// and black come back as the framework's stock brushes and never enter the cache, so
		/// Dispose, which disposes every cached brush, never disposes a stock brush. Callers must
		/// not dispose the returned brush themselves, since other painters share it.
		/// </summary>
		public SolidBrush GetSolidBrush(Color brushColor)
		{
			if (brushColor.ToArgb() == Color.White.ToArgb())
				return (SolidBrush) Brushes.White;
			if (brushColor.ToArgb() == Color.Black.ToArgb())
				return (SolidBrush) Brushes.Black;
			// The cache is keyed by the ARGB integer rather than the Color. A named colour and an
			// equal ARGB colour therefore share one brush.
			SolidBrush	solidBrush = (SolidBrush) htSolidBrushes[brushColor.ToArgb()];
			if (solidBrush == null)
			{
				solidBrush = new SolidBrush(brushColor);
				htSolidBrushes.Add(brushColor.ToArgb(), solidBrush);
			}
			return solidBrush;
		}

		#region Public Properties
		/// <summary>
		/// Indicates whether or not clicking on an element should select the entire row in the TimeLine grid.
		/// If SelectRows is true SelectedIndex will indicate the index of the selected category in the rowHeader
		/// </summary>
		[Category("TimeLine"), Description("This property determines whether row selection will be enabled for the TimeLine control")]
		public bool SelectRows
		{
			get { return m_SelectRows; }
			set { m_SelectRows = value; }
		}

		public String SelectedCategoryName
		{
			get { return m_SelectedCategoryName; }
		}

		[Category("TimeLine"), Description("Determines which row will be selected in the TimeLine.  The SelectRows property must be set to True")]
		public int SelectedIndex
		{
			get { return m_SelectedIndex; }
			set
			{
				// When SelectRows is false, the assignment is ignored entirely: the index is
				// unchanged and no event is raised.
				if (SelectRows)
				{
					// Any index past the last visible row clears the name but is still stored
					// below. The name is only set for an index that maps to a visible category.
					if ((value == -1) || (value > (alOrderedVisibleCategories.Count - 1)))
						m_SelectedCategoryName = "";
					else
						m_SelectedCategoryName = alOrderedVisibleCategories[value].CategoryName;
					int previousIndex = m_SelectedIndex;
					m_SelectedIndex = value;

					if (grid != null)
					{
						// Top of the newly selected row in grid client coordinates. This is
						// negative when the row is scrolled above the view.
						int invalidateTop = m_SelectedIndex * CellHeight - grid.VerticalScroll.Value;
						// While a vertical scrollbar is shown, the view may scroll below, so the
						// whole grid is repainted instead of just the old and new rows.
						if (grid.VerticalScroll.Visible)
						{
							grid.Refresh();
						}
						else
						{
							//Invalidate the new rectangle
							if (m_SelectedIndex != -1)
							{
								Rectangle	r= new Rectangle(0, invalidateTop, grid.DisplayRectangle.Width, CellHeight);
								grid.Invalidate(r);
							}

							//Invalidate the old rectangle (For deselection)
							if (previousIndex != -1)
							{
								int invalidateContainerTop = previousIndex * CellHeight - grid.VerticalScroll.Value;
								Rectangle	r= new Rectangle(0, invalidateContainerTop, grid.DisplayRectangle.Width, CellHeight);
								grid.Invalidate(r);
							}
						}

						// Brings the selected row into view. It scrolls up by the amount the row
						// sits above the top, or scrolls down just enough to show the row's full
						// height at the bottom. The row header is then realigned by calling the
						// scroll handler directly, because setting VerticalScroll.Value here does
						// not go through the grid's own scroll event.
						if (grid.VerticalScroll.Visible && (m_SelectedIndex != -1))
						{
							int visibleRowsHeight = grid.Height;
							// The horizontal scrollbar covers the bottom of the grid, so its
							// height is not part of the visible row area.
							if (grid.HorizontalScroll.Visible)
								visibleRowsHeight -= SystemInformation.HorizontalScrollBarHeight;
							if (invalidateTop < 0)
							{
								grid.VerticalScroll.Value = grid.VerticalScroll.Value + invalidateTop;
								grid_VertScrollValueChanged(null, null);
							}
							else
							if (((invalidateTop + CellHeight) > visibleRowsHeight) && (invalidateTop > 0))
							{
								// For example, with scroll 0, rows 25 high, visible height 200 and
								// row 9 (top 225): 0 + 225 - (200 - 25) = 50. That puts the row's
								// bottom edge at the bottom of the view.
								int newScrollValue = grid.VerticalScroll.Value + invalidateTop - (visibleRowsHeight - CellHeight);
								if (newScrollValue < 0)
									newScrollValue = 0;
								grid.VerticalScroll.Value = newScrollValue;

								grid_VertScrollValueChanged(null, null);
							}
						}
					}

					// Lets the pending grid invalidations paint before the row header and
					// categories redraw, so all parts show the new selection together.
					Application.DoEvents();

					if (rowHeader != null)
					{
						rowHeader.Refresh();
					}

					// Both the previously selected and the newly selected category are refreshed,
					// so that the old one loses its highlight. GetCategory returns null for -1 or
					// an out-of-range index, so those are skipped.
					TimeLineCategory category = GetCategory(previousIndex);
					if (category != null)
					{
						category.Refresh();
					}
					category = GetCategory(m_SelectedIndex);
					if (category != null)
					{
						category.Refresh();
					}

					if (m_SelectedIndexChanged != null)
					{
						m_SelectedIndexChanged(m_SelectedIndex);
					}
				}
			}
		}
		/// <summary>
		/// Image List used for the TimeLineItems displayed in the grid section of the time line
		/// </summary>
		[Category("TimeLine"), Description("ImageList used for the TimeLineItems displayed in the grid section of the time line")]
		public ImageList ItemImageList
		{
			get 
			{ 
				return m_ItemImageList; 
			}
			set 
			{ 
				m_ItemImageList = value; 
			}
		}
		/// <summary>
		/// Image List to be used on the category or row header on the left of the grid
		/// </summary>
		[Category("TimeLine"), Description("ImageList to be used on the category or row header on the left of the grid")]
		public ImageList CategoryImageList
		{
			get 
			{ 
				return m_CategoryImageList; 
			}
			set 
			{ 
				m_CategoryImageList = value; 
			}
		}
		/// <summary>
		/// Determines the width of each cell or column displayed in the timeline grid
		/// </summary>
		[Category("TimeLine"), Description("Determines the width of each cell or column displayed in the timeline grid")]
		public int CellWidth
		{
			get 
			{ 
				return m_CellWidth; 
			}
			// The cell is never narrower than the item images; a smaller value is raised to the
			// image width. The date header must recompute its column width.
			set 
			{ 
				m_CellWidth = value;
				if (m_ItemImageList != null)
				{
					Size	s = m_ItemImageList.ImageSize;
					if (s.Width > m_CellWidth)
						m_CellWidth = m_ItemImageList.ImageSize.Width;
				}
				if (header != null)
				{
					header.ResetCellWidth();
					header.Refresh();
				}
				if (grid != null)
				{
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// Determines the height of each cell or row displayed in the TimeLine grid
		/// </summary>
		[Category("TimeLine"), Description("Determines the height of each cell or row displayed in the TimeLine grid")]
		public int CellHeight
		{
			get 
			{ 
				return m_CellHeight; 
			}
			// The cell is never shorter than the item images. The row header height depends on
			// CellHeight, so it is recalculated here.
			set 
			{ 
				m_CellHeight = value;
				if (m_ItemImageList != null)
				{
					Size	s = m_ItemImageList.ImageSize;
					if (s.Height > m_CellHeight)
						m_CellHeight = m_ItemImageList.ImageSize.Height;
				}
				if (grid != null)
				{
					grid.Refresh();
				}
				if (rowHeader != null)
				{
					rowHeader.ResetCellHeight();
					rowHeader.Height = CalcRowHeaderHeight();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The number of pixels of margin space to the left of the header text
		/// </summary>
		[Category("TimeLine"), Description("The number of pixels of margin space to the left of the header text")]
		public int HeaderTextMargin
		{
			get
			{
				return m_HeaderLeftMargin;
			}
			set
			{
				m_HeaderLeftMargin = value; 
				if (descHeader != null)
				{
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The text displayed in the header (The top left most rectangle in the TimeLine control)
		/// </summary>
		[Category("TimeLine"), Description("The text displayed in the header (The top left most rectangle in the TimeLine control)")]
		public String HeaderText
		{
			get
			{
				return m_HeaderText;
			}
			set
			{
				m_HeaderText = value;
				if (descHeader != null)
				{
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The starting color for the header's background
		/// </summary>
		[Category("TimeLine"), Description("The starting color for the header's background")]
		public Color HeaderGradientStart
		{
			get
			{
				return m_HeaderGradientStart;
			}
			set
			{
				m_HeaderGradientStart = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderBrush();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The ending color for the header's background (May be the same as the HeaderGradientStart if a solid color is desired)
		/// </summary>
		[Category("TimeLine"), Description("The ending color for the header's background (May be the same as the HeaderGradientStart if a solid color is desired)")]
		public Color HeaderGradientEnd
		{
			get
			{
				return m_HeaderGradientEnd;
			}
			set
			{
				m_HeaderGradientEnd = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderBrush();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The text to be displayed in the sub-header area (The area below the header, to the left of the date strings)
		/// </summary>
		[Category("TimeLine"), Description("The text to be displayed in the sub-header area (The area below the header, to the left of the date strings)")]
		public String HeaderSubText
		{
			get
			{
				return m_HeaderSubText;
			}
			set
			{
				m_HeaderSubText = value;
				if (descHeader != null)
				{
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The starting color for the sub-header's background
		/// </summary>
		[Category("TimeLine"), Description("The starting color for the sub-header's background")]
		public Color HeaderSubGradientStart
		{
			get
			{
				return m_HeaderSubGradientStart;
			}
			set
			{
				m_HeaderSubGradientStart = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderSubBrush();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The ending color for the sub-header's background (May be the same as the HeaderSubGradientStart if a solid color is desired)
		/// </summary>
		[Category("TimeLine"), Description("The ending color for the sub-header's background (May be the same as the HeaderSubGradientStart if a solid color is desired)")]
		public Color HeaderSubGradientEnd
		{
			get
			{
				return m_HeaderSubGradientEnd;
			}
			set
			{
				m_HeaderSubGradientEnd = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderSubBrush();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The starting color for the background of the header that displays the month
		/// </summary>
		[Category("TimeLine"), Description("The starting color for the background of the header that displays the month")]
		public Color MonthHeaderGradientStart
		{
			get
			{
				return m_MonthHeaderGradientStart;
			}
			set
			{
				m_MonthHeaderGradientStart = value;
				if (header != null)
				{
					header.ResetHeaderBrush();
					header.Refresh();
				}
			}
		}
		/// <summary>
		/// The ending color for the background of the header that displays the month
		/// </summary>
		[Category("TimeLine"), Description("The ending color for the background of the header that displays the month")]
		public Color MonthHeaderGradientEnd
		{
			get
			{
				return m_MonthHeaderGradientEnd;
			}
			set
			{
				m_MonthHeaderGradientEnd = value;
				if (header != null)
				{
					header.ResetHeaderBrush();
					header.Refresh();
				}
			}
		}
		/// <summary>
		/// The font used for displaying the month string
		/// </summary>
		[Category("TimeLine"), Description("The font used for displaying the month string")]
		public Font MonthHeaderFont
		{
			get
			{
				return m_MonthHeaderFont;
			}
			set
			{
				m_MonthHeaderFont = value;
				if (header != null)
				{
					header.ResetHeaderFont();
					header.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used to highlight the column representing today's date
		/// </summary>
		[Category("TimeLine"), Description("The color used to highlight the column representing today's date")]
		public Color CurrentDateColor
		{
			get
			{
				return m_CurrentDateColor;
			}
			set
			{
				m_CurrentDateColor = value;
				if (header != null)
				{
					header.ResetCurDateBrush();
					header.Refresh();
				}
				if (grid != null)
				{
					grid.ResetCurDateBrush();
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used to highlight the column representing the user selected date
		/// </summary>
		[Category("TimeLine"), Description("The color used to highlight the column representing the user selected date")]
		public Color DisplayDateColor
		{
			get
			{
				return m_DisplayDateColor;
			}
			set
			{
				m_DisplayDateColor = value;
				if (header != null)
				{
					header.ResetDisplayDateBrush();
					header.Refresh();
				}
				if (grid != null)
				{
					grid.ResetDisplayDateBrush();
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// The color to be used for the Month text, and the dropdown arrow
		/// </summary>
		[Category("TimeLine"), Description("The color to be used for the Month text, and the dropdown arrow")]
		public Color MonthHeaderTextColor
		{
			get
			{
				return m_MonthHeaderTextColor;
			}
			set
			{
				m_MonthHeaderTextColor = value;
				if (header != null)
				{
					header.ResetHeaderTextBrush();
					header.Refresh();
				}
			}
		}
		/// <summary>
		/// The color to be used when displaying the day and date information
		/// </summary>
		[Category("TimeLine"), Description("The color to be used when displaying the day and date information")]
		public Color DayHeaderTextColor
		{
			get
			{
				return m_DayHeaderTextColor;
			}
			set
			{
				m_DayHeaderTextColor = value;
				if (header != null)
				{
					header.ResetDayHeaderTextBrush();
					header.Refresh();
				}
			}
		}
		/// <summary>
		/// The background color for the region behind the day and date strings
		/// </summary>
		[Category("TimeLine"), Description("The background color for the region behind the day and date strings")]
		public Color DayBackColor
		{
			get
			{
				return m_DayBackColor;
			}
			set
			{
				m_DayBackColor = value;
				if (header != null)
				{
					header.ResetDayBackBrush();
					header.Refresh();
				}
			}
		}
		/// <summary>
		/// The background color for grid area of the TimeLine
		/// </summary>
		[Category("TimeLine"), Description("The background color for grid area of the TimeLine")]
		public Color GridBackColor
		{
			get
			{
				return m_GridBackColor;
			}
			set
			{
				m_GridBackColor = value;
				if (grid != null)
				{
					grid.ResetGridBackBrush();
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used for the lines in the grid of the TimeLine
		/// </summary>
		[Category("TimeLine"), Description("The color used for the lines in the grid of the TimeLine")]
		public Color GridLineColor
		{
			get
			{
				return m_GridLineColor;
			}
			set
			{
				m_GridLineColor = value;
				if (grid != null)
				{
					grid.ResetGridLinePen();
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used to show that a row is currently selected in the grid area
		/// </summary>
		[Category("TimeLine"), Description("The color used to show that a row is currently selected in the grid area")]
		public Color GridSelRowColor
		{
			get
			{
				return m_GridSelRowColor;
			}
			set
			{
				m_GridSelRowColor = value;
				if (grid != null)
				{
					grid.ResetGridSelBrush();
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used to highlight weekends in the grid area.  (GridHighlightWeekends must be set to true)
		/// </summary>
		[Category("TimeLine"), Description("The color used to highlight weekends in the grid area. (GridHighlightWeekends must be set to true)")]
		public Color GridWeekendHighlightColor
		{
			get
			{
				return m_GridHiliteWeekendColor;
			}
			set
			{
				m_GridHiliteWeekendColor = value;
				if (grid != null)
				{
					grid.ResetGridWeekendBrush();
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// Determines whether weekends should be highlighted in the grid area of the TimeLine
		/// </summary>
		[Category("TimeLine"), Description("Determines whether weekends should be highlighted in the grid area of the TimeLine")]
		public bool GridHighlightWeekends
		{
			get
			{
				return m_GridHiliteWeekends;
			}
			set
			{
				m_GridHiliteWeekends = value;
				if (grid != null)
				{
					grid.Refresh();
				}
			}
		}
		/// <summary>
		/// Determines whether the row headers (Category names displayed to the left of the grid area) will be displayed.
		/// </summary>
		[Category("TimeLine"), Description("Determines whether the row headers (Category names displayed to the left of the grid area) will be displayed.")]
		public bool RowHeaderVisible
		{
			get
			{
				return m_RowHeaderVisible;
			}
			set
			{
				m_RowHeaderVisible = value;
				// Hiding the row headers sets their width to 0, so the grid and date header take
				// up the full width. Showing them recomputes the width from the category labels.
				if (m_RowHeaderVisible)
				{
					descHeader.Visible = true;
					rowHeader.Visible = true;
					RowHeaderWidth = CalcRowHeaderWidth();
				}
				else
				{
					descHeader.Visible = false;
					rowHeader.Visible = false;
					RowHeaderWidth = 0;
				}
			}
		}
		/// <summary>
		/// The starting color for the background of the row headers
		/// </summary>
		[Category("TimeLine"), Description("The starting color for the background of the row headers")]
		public Color RowHeaderGradientStart
		{
			get
			{
				return m_RowHeaderGradientStart;
			}
			set
			{
				m_RowHeaderGradientStart = value;
				if (rowHeader != null)
				{
					rowHeader.ResetHeaderBrush();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The ending color for the background of the row headers
		/// </summary>
		[Category("TimeLine"), Description("The ending color for the background of the row headers")]
		public Color RowHeaderGradientEnd
		{
			get
			{
				return m_RowHeaderGradientEnd;
			}
			set
			{
				m_RowHeaderGradientEnd = value;
				if (rowHeader != null)
				{
					rowHeader.ResetHeaderBrush();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The starting color for the background of the row header that is currently selected
		/// </summary>
		[Category("TimeLine"), Description("The starting color for the background of the row header that is currently selected")]
		public Color RowHeaderSelGradientStart
		{
			get
			{
				return m_RowHeaderSelGradientStart;
			}
			set
			{
				m_RowHeaderSelGradientStart = value;
				if (rowHeader != null)
				{
					rowHeader.ResetHeaderSelectedBrush();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The ending color for the background of the row header that is currently selected
		/// </summary>
		[Category("TimeLine"), Description("The ending color for the background of the row header that is currently selected")]
		public Color RowHeaderSelGradientEnd
		{
			get
			{
				return m_RowHeaderSelGradientEnd;
			}
			set
			{
				m_RowHeaderSelGradientEnd = value;
				if (rowHeader != null)
				{
					rowHeader.ResetHeaderSelectedBrush();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// Changing this moves and resizes the grid and date header to start just right of the row
		/// header, inside the 1-pixel border. It then repaints all four parts, because each draws
		/// relative to this width.
		/// </summary>
		private int RowHeaderWidth
		{
			get
			{
				return m_RowHeaderWidth;
			}
			set
			{
				m_RowHeaderWidth = value;
				grid.Location = new Point(1 + m_RowHeaderWidth, TIME_LINE_HEADER_HEIGHT + 1);
				grid.Size = new Size(this.Width - (2 + m_RowHeaderWidth), this.Height - (TIME_LINE_HEADER_HEIGHT + 2));
				grid.AutoScrollMinSize = new Size(AutoScrollMinWidth, alOrderedVisibleCategories.Count * CellHeight);
				header.Location = new Point(1+m_RowHeaderWidth, 1);
				header.Size = new Size(this.Width - (2 + m_RowHeaderWidth), TIME_LINE_HEADER_HEIGHT);
				rowHeader.Width = m_RowHeaderWidth;
				descHeader.Width = m_RowHeaderWidth;
				descHeader.Refresh();
				rowHeader.Refresh();
				header.Refresh();
				grid.Refresh();
			}
		}
		/// <summary>
		/// Sets the minimum width of the row header and header areas.  The width may be wider than this specified minimum based on the header or row header text width
		/// </summary>
		[Category("TimeLine"), Description("Sets the minimum width of the row header and header areas.  The width may be wider than this specified minimum based on the header or row header text width")]
		public int RowHeaderMinWidth
		{
			get
			{
				return m_RowHeaderMinWidth; 
			}
			set
			{
				m_RowHeaderMinWidth = value;
				if (rowHeader != null)
				{
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The default font used for row headers.  This may be changed on a category by category basis.
		/// </summary>
		[Category("TimeLine"), Description("The default font used for row headers.  This may be changed on a category by category basis.")]
		public Font RowHeaderDefaultFont
		{
			get
			{
				return m_RowHeaderFont;
			}
			set
			{
				m_RowHeaderFont = value;
				if (rowHeader != null)
				{
					rowHeader.ResetHeaderFont();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used for text on the row headers.
		/// </summary>
		[Category("TimeLine"), Description("The color used for text on the row headers.")]
		public Color RowHeaderTextColor
		{
			get
			{
				return m_RowHeaderTextColor;
			}
			set
			{
				m_RowHeaderTextColor = value;
				if (rowHeader != null)
				{
					rowHeader.ResetHeaderTextBrush();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used for text on the selected row header.
		/// </summary>
		[Category("TimeLine"), Description("The color used for text on the selected row header.")]
		public Color RowHeaderSelTextColor
		{
			get
			{
				return m_RowHeaderSelTextColor;
			}
			set
			{
				m_RowHeaderSelTextColor = value;
				if (rowHeader != null)
				{
					rowHeader.ResetHeaderSelectedTextBrush();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The color displayed below the TimeLine headers and row headers.
		/// </summary>
		[Category("TimeLine"), Description("The color displayed below the TimeLine headers and row headers.")]
		public Color RowHeaderExtraColor
		{
			get
			{
				return m_RowHeaderExtraColor;
			}
			// The row header strip behind the labels is painted by this control's
			// OnPaintBackground, so this control is repainted rather than the row header.
			set
			{
				m_RowHeaderExtraColor = value;
				if (rowHeader != null)
				{
					catExtraBrush = GetSolidBrush(m_RowHeaderExtraColor);
					this.Refresh();
				}
			}
		}
		/// <summary>
		/// The color of the tick lines between the dates, and the line that separates the row headers from the grid area.
		/// </summary>
		[Category("TimeLine"), Description("The color of the tick lines between the dates, and the line that separates the row headers from the grid area.")]
		public Color TicksDividerColor
		{
			get
			{
				return m_TicksDividerColor;
			}
			set
			{
				m_TicksDividerColor = value;
				// The divider pen is used in this control's OnPaint; each child control keeps its
				// own pen, which is reset below.
				dividerPen.Dispose();
				dividerPen = new Pen(m_TicksDividerColor, 1);

				this.Refresh();

				if (header != null)
				{
					header.ResetDividerPen();
					header.Refresh();
				}
				if (descHeader != null)
				{
					descHeader.ResetDividerPen();
					descHeader.Refresh();
				}
				if (rowHeader != null)
				{
					rowHeader.ResetDividerPen();
					rowHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used for text in the header area.  (Top left most area in the TimeLine)
		/// </summary>
		[Category("TimeLine"), Description("The color used for text in the header area. (Top left most area in the TimeLine)")]
		public Color HeaderTextColor
		{
			get
			{
				return m_HeaderTextColor;
			}
			set
			{
				m_HeaderTextColor = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderTextBrush();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The color used for text in the sub-header area.
		/// </summary>
		[Category("TimeLine"), Description("The color used for text in the sub-header area.")]
		public Color HeaderSubTextColor
		{
			get
			{
				return m_HeaderSubTextColor;
			}
			set
			{
				m_HeaderSubTextColor = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderSubTextBrush();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The font used for text in the header area.
		/// </summary>
		[Category("TimeLine"), Description("The font used for text in the header area.")]
		public Font HeaderFont
		{
			get
			{
				return m_HeaderFont;
			}
			set
			{
				m_HeaderFont = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderFont();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// The font used for text in the sub-header area.
		/// </summary>
		[Category("TimeLine"), Description("The font used for text in the sub-header area.")]
		public Font HeaderSubFont
		{
			get
			{
				return m_HeaderSubFont;
			}
			set
			{
				m_HeaderSubFont = value;
				if (descHeader != null)
				{
					descHeader.ResetHeaderSubFont();
					descHeader.Refresh();
				}
			}
		}
		/// <summary>
		/// Width of the scrollable grid area: one column per day from StartDate to EndDate, capped
		/// at TIME_LINE_GRID_WIDTH. For example, with 84 days and CellWidth 35: 1 + 84*35 = 2941,
		/// and 2941 % 35 = 1, so the result is 2940. Fractional days are truncated by the int cast.
		/// </summary>
		public int AutoScrollMinWidth
		{
			get
			{
				int daysDiff = (int) this.endDate.Subtract(this.startDate).TotalDays;
				int minWidth = 1 + (daysDiff * CellWidth);
				// Rounds down to a whole number of columns, which removes the leading 1 pixel
				// added above.
				minWidth -= minWidth % CellWidth;
				if (minWidth > TIME_LINE_GRID_WIDTH)
					return TIME_LINE_GRID_WIDTH;
				else
					return minWidth;
			}
		}
		/// <summary>
		/// The grid's large scroll step rounded down to whole columns, so that paging keeps columns
		/// aligned. For example, LargeChange 600 with CellWidth 35 gives 17 columns, or 595 pixels.
		/// </summary>
		private int HorzScrollLargeChange
		{
			get
			{
				int numColumns = grid.HorizontalScroll.LargeChange / CellWidth;
				return numColumns * CellWidth;
			}
		}
		/// <summary>
		/// Setting this scrolls the grid horizontally. The date header is refreshed here because
		/// programmatic scrolling does not raise the grid's scroll event.
		/// </summary>
		public int HorzScrollPosition
		{
			get
			{
				return grid.HorizontalScroll.Value;
			}
			set
			{
				// AutoScrollPosition reads back negative offsets but is set with positive ones; only
				// X is replaced and Y is negated, so the vertical position is kept.
				Point p = grid.AutoScrollPosition;
				p.X = value;
				p.Y = -p.Y;
				grid.AutoScrollPosition = p;
				header.Refresh();
			}
		}
		public void ArrowUp() 
		{
			// Movement stops at the first and last visible rows and does not wrap.
			if (this.SelectRows && (this.SelectedIndex > 0))
				SelectedIndex = SelectedIndex - 1;
		}
		public void ArrowDown()
		{
			if (this.SelectRows && (this.SelectedIndex < alOrderedVisibleCategories.Count - 1))
				SelectedIndex = SelectedIndex + 1;
		}
		#endregion Public Properties

		#region Protected Methods

		/// <summary>
		/// Called to process arrow keys while not in edit mode
		/// Get around the default routing of these keys so the TimeLine control will 
		/// get these keys
		/// </summary>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Up)
				ArrowUp();
			else
			if (keyData == Keys.Down)
				ArrowDown();

			return base.ProcessDialogKey(keyData);
		}
		/// <summary>
		/// Left empty so that gaining focus does not run the base handling.
		/// </summary>
		protected override void OnGotFocus(System.EventArgs e) 
		{
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
		}
		#endregion Protected Methods
		#region Private Methods
		private void grid_TimeLineElementClicked(TimeLineElement TimeLineElement) 
		{
			if (m_TimeLineClicked != null)
				m_TimeLineClicked(TimeLineElement);
		}

		/// <summary>
		/// Returns null and adds nothing when the name already exists; names are unique keys. A new
		/// category is appended at the end and becomes visible immediately.
		/// </summary>
		public TimeLineCategory AddTimeLineCategory(String categoryName, String displayName, int imageIndex, String imageToolTipText, Font overrideFont, Object tag)
		{
			if (!htCategories.Contains(categoryName))
			{
				TimeLineCategory category = new TimeLineCategory(this, categoryName, displayName, overrideFont, imageIndex, imageToolTipText, tag);
				htCategories.Add(categoryName, category);
				alOrderedCategories.Add(category);
				alOrderedVisibleCategories.Add(category);
				return category;
			}
			else
				return null;
		}
		/// <summary>
		/// A null item is ignored. A null category name or display name becomes "", so
		/// uncategorised items share one "" category, which is created on demand with default
		/// display settings.
		/// </summary>
		public void AddTimeLineItem(TimeLineItem item)
		{
			if (item == null)
				return;

			TimeLineCategory category = null;
			if (item.CategoryName == null)
				item.CategoryName = "";
			if (item.CategoryDisplayName == null)
				item.CategoryDisplayName = "";

			if (!htCategories.Contains(item.CategoryName))
			{
				category = new TimeLineCategory(this, item.CategoryName, item.CategoryDisplayName);
				htCategories.Add(item.CategoryName, category);
				alOrderedCategories.Add(category);
				alOrderedVisibleCategories.Add(category);
			}
			else
			{
				category = (TimeLineCategory) htCategories[item.CategoryName];
			}
			
			if (category.Items != null)
			{
				// Keeps each category's items sorted by StartTime. An item is inserted after all
				// items with an equal or earlier start, so items with equal times stay in
				// insertion order. RefreshDisplayedItems relies on this ordering to stop early.
				int index=0;
				foreach(TimeLineItem catItem in category.Items)
				{
					if (item.StartTime.Ticks < catItem.StartTime.Ticks)
						break;
					index++;
				}
				category.Items.Insert(index, item);
			}
		}
		/// <summary>
		/// Rebuilds the visible list from the full ordered list, preserving order. This must be
		/// called after a category's Visible flag changes, because row indexes follow
		/// alOrderedVisibleCategories.
		/// </summary>
		public void UpdateVisibleCategories()
		{
			alOrderedVisibleCategories.Clear();
			foreach (TimeLineCategory cat in alOrderedCategories)
			{
				string key = cat.CategoryName;
				TimeLineCategory visibleCat = (TimeLineCategory) htCategories[key];
				if (visibleCat.Visible)
					alOrderedVisibleCategories.Add(visibleCat);
			}
		}
		/// <summary>
		/// Height of the row header: all visible rows plus the grid's display offset, limited to
		/// the space below the date header. When the height is limited, heightTruncated is set so
		/// the row header knows its rows overflow. displayTop is copied from the grid so the row
		/// labels scroll with the grid rows.
		/// </summary>
		private int CalcRowHeaderHeight()
		{
			int datesHeight = this.Height - 2;
			int headerHeight = datesHeight - this.header.Height;
			int headerDisplayHeight = alOrderedVisibleCategories.Count * CellHeight + 1;
			this.rowHeader.displayTop = this.grid.DisplayRectangle.Top;
			int rowHeaderHeight = headerDisplayHeight + this.grid.DisplayRectangle.Top;
			if (rowHeaderHeight > headerHeight)
			{
				rowHeaderHeight = headerHeight;
				rowHeader.heightTruncated = true;
			}
			else
				rowHeader.heightTruncated = false;
			return rowHeaderHeight;
		}
		/// <summary>
		/// Widest visible category label plus its image width, when the category has an image, plus
		/// 15 pixels of padding. The result is never less than RowHeaderMinWidth. As a side effect,
		/// the grid's scroll size is reset to match the current date range and row count.
		/// </summary>
		private int CalcRowHeaderWidth()
		{
			int maxWidth = 5;
			int catImageWidth = 0;

			// Image width plus a 3-pixel gap; this is only added when the image list actually
			// holds images.
			if ((this.CategoryImageList != null) && (this.CategoryImageList.Images.Count > 0))
				catImageWidth = this.CategoryImageList.ImageSize.Width + 3;

			using (Graphics g = this.CreateGraphics())
			{
				int index = 0;
				foreach(TimeLineCategory cat in alOrderedVisibleCategories)
				{
					String catDisplayName = cat.CategoryDisplayName;

					int curWidth;
					// The visible list is walked by position, so GetCategory(index) returns the
					// same category as cat here.
					TimeLineCategory tlCategory = this.GetCategory(index);
					if (tlCategory.Visible)
					{
						SizeF	catNamePixSize;
						// A category's own font takes precedence over the control's default font
						// when the label is measured.
						if (tlCategory.Font != null)
							catNamePixSize = g.MeasureString(catDisplayName, tlCategory.Font);
						else
							catNamePixSize = g.MeasureString(catDisplayName, font);

						if (tlCategory.ImageIndex != -1)
							curWidth = (int) catNamePixSize.Width + catImageWidth;
						else
							curWidth = (int) catNamePixSize.Width;
						if (curWidth > maxWidth)
							maxWidth = curWidth;
					}
					index++;
				}
			}
			grid.AutoScrollMinSize = new Size(AutoScrollMinWidth, alOrderedVisibleCategories.Count*CellHeight);
			maxWidth += 15;
			if (maxWidth < RowHeaderMinWidth)
				return RowHeaderMinWidth;
			else
				return maxWidth;
		}
		/// <summary>
		/// Cached column positions are reset to -1 so the painters recompute them for the new date
		/// range before the items are rebuilt.
		/// </summary>
		public void OnDatesDisplayedChanged()
		{
			curDateXPosition = -1;
			displayDateXPosition = -1;
			firstSaturdayPosition = -1;

			RefreshDisplayedItems();
		}
		/// <summary>
		/// Rebuilds every grid element from the item data. The selection is cleared first, so no
		/// stale row stays highlighted while the rows are rebuilt, and it is restored by index
		/// afterwards. After categories change, the same index may therefore point at a different
		/// category.
		/// </summary>
		public void RefreshDisplayedItems()
		{
			int curSelectedIndex = this.SelectedIndex;

			grid.Clear();

			this.SelectedIndex = -1;
			TimeLineCategory tlCat = this.GetCategory(curSelectedIndex);
			if (tlCat != null)
				tlCat.Refresh();

			int catIndex = 0;
			foreach(TimeLineCategory cat in alOrderedVisibleCategories)
			{
				String categoryName = cat.CategoryName;
				TimeLineCategory category = (TimeLineCategory) htCategories[categoryName];
				ArrayList catItemsList = category.Items;

				// Items that start before StartDate are skipped. Because items are sorted, the
				// first item that lies past the grid's horizontal range (GetGridElement returns
				// null) ends the category.
				foreach(TimeLineItem item in catItemsList)
				{
					if (item.StartTime.Ticks >= this.startDate.Ticks)
					{
						TimeLineElement element = GetGridElement(catIndex, item);
						//Because the catItemsList contains the items in time sequence order.  As soon as one is found to begin after our end date, we can exit the loop.
						if (element == null)
							break;
						else
							grid.AddTimeLineElement(element);
					}
				}
				catIndex++;
			}

			// The row header width is recalculated from the text of the visible categories. When
			// the width changes, the RowHeaderWidth setter re-lays out all child controls;
			// otherwise only a repaint is needed.
			int maxWidth = CalcRowHeaderWidth();
			rowHeader.Height = CalcRowHeaderHeight();
			if (maxWidth != rowHeader.Width)
			{
				this.RowHeaderWidth = maxWidth;
				this.Invalidate(new Rectangle(1, 1, rowHeader.Width, this.Height-2));
			}
			else
			{
				descHeader.Refresh();
				rowHeader.Refresh();
				header.Refresh();
				grid.Refresh();
			}
			if (curSelectedIndex != -1)
			{
				this.SelectedIndex = curSelectedIndex;
			}
		}
		/// <summary>
		/// Maps a visible row index to its category. It returns null for negative or out-of-range
		/// indexes, which lets callers pass -1 for "no selection".
		/// </summary>
		public TimeLineCategory GetCategory(int catIndex)
		{
			if ((catIndex < 0) || (catIndex > (alOrderedVisibleCategories.Count-1)))
				return null;
			String catName = alOrderedVisibleCategories[catIndex].CategoryName;
			return (TimeLineCategory) htCategories[catName];
		}

		public TimeLineCategory FindCategory(String name)
		{
			return (TimeLineCategory) htCategories[name];
		}

		/// <summary>
		/// Places an item in its day column and row. For example, 3 days after StartDate with
		/// CellWidth 35 gives a left edge of 1 + 105 = 106. The element is made 1 pixel smaller
		/// than the cell so the grid lines stay visible. Left and Top are shifted by the current
		/// scroll so the element lands in view coordinates. The method returns null when the column
		/// lies beyond the horizontal scrollbar's maximum.
		/// </summary>
		private TimeLineElement GetGridElement(int catIndex, TimeLineItem item)
		{
			// Partial days are truncated by the int cast, so any time during a day falls in that
			// day's column.
			int daysDiff = (int) item.StartTime.Subtract(this.startDate).TotalDays;
			int itemStartLeft = 1 + (daysDiff * CellWidth);
			if (itemStartLeft > grid.HorizontalScroll.Maximum)
				return null;

			TimeLineElement timeLineElement = new TimeLineElement(item, this);
			timeLineElement.Width = CellWidth - 1;
			timeLineElement.Height = CellHeight - 1;
			timeLineElement.Top = 1 + (catIndex * CellHeight) - grid.VerticalScroll.Value;

			timeLineElement.Left = itemStartLeft - this.HorzScrollPosition;
			return timeLineElement;
		}
		/// <summary>
		/// Removes all categories and grid elements without repainting; ClearItems also repaints
		/// and collapses the row header.
		/// </summary>
		public void ClearItemLists()
		{
			alOrderedCategories.Clear();
			alOrderedVisibleCategories.Clear();
			htCategories.Clear();

			grid.Clear();
		}
		public void ClearItems()
		{
			alOrderedCategories.Clear();
			alOrderedVisibleCategories.Clear();
			htCategories.Clear();
			grid.Clear(); 
			grid.Refresh();

			rowHeader.Height = 0;
			rowHeader.Width = 0;
			rowHeader.Refresh();
		}
		#endregion Private Methods

		#region Control Events
		/// <summary>
		/// The date header is a separate control, so it is redrawn to follow horizontal grid
		/// scrolling.
		/// </summary>
		private void grid_HorzScrollValueChanged(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			header.Refresh();
		}

		/// <summary>
		/// The row header is a separate control from the grid. After the grid scrolls vertically,
		/// its height and label offset are recomputed from the grid's display rectangle.
		/// </summary>
		private void grid_VertScrollValueChanged(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Keeps the row header directly below the date header and inside the border.
			rowHeader.Top = TIME_LINE_HEADER_HEIGHT + 1;
			rowHeader.Height = CalcRowHeaderHeight();
			rowHeader.Refresh();
		}

		/// <summary>
		/// Handle a request from the OS to resize this control
		/// </summary>
		protected override void OnResize(EventArgs eventargs) 
		{
			Rectangle r;

			Rectangle rec = this.ClientRectangle;
			//Invalidate the exta portion on the grid, and rowheader 
			//(done crudely since TimeLine can only be resized larger by the user, or by default it is displayed 
			// such that the full TimeLine is available)
			r = new Rectangle(rec.Left, this.ClientRectangle.Top, rowHeader.Width+1, this.ClientRectangle.Height);
			// The row header strip is invalidated before the base resize so the extra background
			// area is repainted.
			this.Invalidate(r);

			//Do the normal resize
			base.OnResize(eventargs);
			// The grid and date header fill the width right of the row header, and the grid fills
			// the height below the date header; 2 pixels are reserved for the border.
			grid.Width = this.Width - (2 + RowHeaderWidth);
			grid.Height = this.Height - (TIME_LINE_HEADER_HEIGHT + 2);
			header.Width = this.Width - (2 + RowHeaderWidth);
			grid.AutoScrollMinSize = new System.Drawing.Size(AutoScrollMinWidth, alOrderedVisibleCategories.Count*CellHeight);
			rowHeader.Height = CalcRowHeaderHeight();
			rowHeader.Refresh();
		}
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);

			Rectangle r = this.ClientRectangle;
			r.Width -= 1;
			r.Height -= 1;
			// The row header strip is filled full height behind the row header, so the area below
			// the last row shows the extra colour.
			Rectangle rowR = new Rectangle(r.Left, r.Top, rowHeader.Width, r.Height);
			e.Graphics.FillRectangle(catExtraBrush, rowR);
			e.Graphics.DrawRectangle(Pens.Black, r);
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
		{
			base.OnPaint(e);

			Rectangle r = this.ClientRectangle;
			r.Width -= 1;
			r.Height -= 1;

			// The divider between the row headers and the grid. It is drawn to a fixed large
			// length so that it reaches the bottom at any control height.
			e.Graphics.DrawLine(dividerPen, RowHeaderWidth, 0, RowHeaderWidth, TIME_LINE_GRID_WIDTH);

			e.Graphics.DrawRectangle(Pens.Black, r);
		}

		#endregion Control Events
		#region Public Programming Interface
		/// <summary>
		/// Sets the start date to show in the TimeLine. Updates the display when changed.
		/// This is the left-most date in the TimeLine.
		/// </summary>
		[Category("TimeLine"), Description("Sets the start date to show in the TimeLine. Updates the display when changed. This is the left-most date in the TimeLine.")]
		public DateTime StartDate
		{
			get
			{
				return startDate;
			}
			// Changing the start date also moves the display date to match, then raises
			// StartDateChanged. Setting the same value does nothing beyond a trace line. This
			// setter does not rebuild the grid; the caller triggers that, for example through
			// OnDatesDisplayedChanged.
			set
			{
				if (startDate != value)
				{
					System.Diagnostics.Trace.WriteLine("TimeLine - StartDate. Changed from: " + startDate.ToString() + " to:" + value.ToString());

					startDate = value;
					DisplayDate = startDate;
					if (m_StartDateChanged != null)
					{
						m_StartDateChanged();
					}
				}
				else
				{
					System.Diagnostics.Trace.WriteLine("TimeLine - StartDate. Stayed at: " + startDate.ToString());
				}
			}
		}
		/// <summary>
		/// Sets the display date to show in the TimeLine. 
		/// Usually this will be the same as startDate unless the caller wants to move the display date into view by moving the scroll position.
		/// </summary>
		[Category("TimeLine"), Description("Sets the display date to show in the TimeLine. Usually this will be the same as startDate unless the caller wants to move the display date into view by moving the scroll position.")]
		public DateTime DisplayDate
		{
			get
			{
				return displayDate;
			}
			set
			{
				if (displayDate != value)
				{
					displayDate = value; 
					SetScrollBarToDisplayDate();
				}
			}
		}
		/// <summary>
		/// Sets the last date to show in the TimeLine.  
		/// </summary>
		[Category("TimeLine"), Description("Sets the last date to show in the TimeLine.")]
		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				if (endDate != value)
				{
					endDate = value; 
				}
			}
		}
		/// <summary>
		/// Scrolls so the display date sits near the middle of the visible columns. For example,
		/// grid width 600 with CellWidth 35: 600 % 35 = 5, so the width becomes 605; 605 / 35 = 17
		/// columns, and half is 8. The position is days * 35 - 280.
		/// </summary>
		private void SetScrollBarToDisplayDate()
		{
			TimeSpan daySpan = displayDate.Date - StartDate;
			int visibleWidth = grid.Width;
			visibleWidth += visibleWidth % CellWidth;
			int displayedDays = visibleWidth / CellWidth;
			int visibleHalf = displayedDays / 2;

			HorzScrollPosition = (daySpan.Days * CellWidth) - (visibleHalf * CellWidth);
		}
		#endregion Public Programming Interface

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}

				// Only the cached brushes are disposed here. Stock white and black brushes are
				// never in the cache.
				foreach(DictionaryEntry entry in htSolidBrushes)
				{
					SolidBrush brush = (SolidBrush) entry.Value;
					brush.Dispose();
				}
				dividerPen.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion		
	}
}
