/*
 * A Windows Forms user control that lists sample objects in a DataGrid, with an icon-and-name
 * column and start and end date columns whose cell buttons open calendar forms. Items arrive
 * through AddItem or by drag and drop. For a PWObject, SetPWObjectDates checks it against the
 * database through m_objHost and sets its date range before it joins mlstLocs. Every change to
 * mlstLocs rebinds the grid and raises ListCountChanged, while mlstCals tracks the open calendars
 * so they can be reused or closed when their item is removed. m_objHost must be set before a drop,
 * or the drop handler throws.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Utilities;
using DalleRex.PlugIn;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace SamRange
{
	public class SampleGridControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Raised after an add, a removal or a clear; the event args carry the list count from
		/// before the change.
		/// </summary>
		public event SampleGridControlListCountChangeEventHandler ListCountChanged;
		private System.Windows.Forms.DataGrid grdData;
		/// <summary>
		/// Passed to every DataBase query in ValidateData and SetPWObjectDates; SamRange_DragDrop
		/// refuses to run while it is null.
		/// </summary>
		public IHostBI m_objHost;
		private System.Windows.Forms.DataGridTableStyle grdStyle;
		private DataGridIconTextColumn grdCol1;
		private DataGridTextButtonColumn grdCol2;
		private DataGridTextButtonColumn grdCol3;
		/// <summary>
		/// The rows shown in the grid; every rebind in this class binds this list or nothing.
		/// </summary>
		private SampleList mlstLocs;
		private System.Windows.Forms.ContextMenu ctxLoc;
		private System.Windows.Forms.MenuItem mnuRemove;
		private System.ComponentModel.IContainer components;
		private bool mbolRepaint;
		private System.Windows.Forms.ImageList imgLocIcons;
		/// <summary>
		/// Open frmCalendar forms; AddCal closes those belonging to other items, so in practice
		/// they all refer to one item name.
		/// </summary>
		private ArrayList mlstCals = new ArrayList();
		/// <summary>
		/// Starts true to match SetupStyle, which adds all three columns and wires both date
		/// columns' mouse handlers.
		/// </summary>
		private bool mbolDates = true;
		public string SourcePlugIn = "";
		/// <summary>
		/// Overwritten by AddItem with each incoming object's type, then read by ValidateData and
		/// SetPWObjectDates for that same object.
		/// </summary>
		public DalleRex.CommonData.ObjectType DataTypes = DalleRex.CommonData.ObjectType.DataSeries;

		public SampleGridControl()
		{
			//
			// Required for Windows Form Designer support
			//
			mlstLocs = new SampleList(this);
			// SetupStyle below reuses grdData and imgLocIcons, so InitializeComponent must run
			// first.
			InitializeComponent();

			// Setup grid
			SetupStyle();
            Repaint = false;
            Repaint = true;

			// Add to events
			FormUtilities.RecursiveEventAssign(this, "KeyDown", new System.Windows.Forms.KeyEventHandler(grdData_KeyDown));
		}

		/**************************************************************
					Public Members
		\**************************************************************/

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		public string CaptionText
		{
			get{return grdData.CaptionText;}
			set{grdData.CaptionText = value;}
		}

		public SampleList Items
		{
			get{return mlstLocs;}
		}

		public bool Repaint
		{
			get{return mbolRepaint;}
			set
			{
				mbolRepaint = value;
			}
		}

		public DataGrid DataGridObject
		{
			get{return grdData;}
		}

		/// <summary>
		/// Called BEFORE the range is added - used to add other members correctly
		/// </summary>
		public event AddingSampleRangeItemHandler OnAddingSampleRangeItem;
		#region Component Designer generated code
		/// <summary>
		/// Most grid and control properties here come from this type's resource set; SetupStyle
		/// later overrides several of them, including location, size, colors and caption.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SampleGridControl));
			this.grdData = new System.Windows.Forms.DataGrid();
			this.ctxLoc = new System.Windows.Forms.ContextMenu();
			this.mnuRemove = new System.Windows.Forms.MenuItem();
			this.imgLocIcons = new System.Windows.Forms.ImageList(components);
			((System.ComponentModel.ISupportInitialize)(this.grdData)).BeginInit();
			this.SuspendLayout();
			// 
			// grdData
			// 
			this.grdData.AccessibleDescription = resources.GetString("grdData.AccessibleDescription");
			this.grdData.AccessibleName = resources.GetString("grdData.AccessibleName");
			this.grdData.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("grdData.Anchor")));
			this.grdData.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("grdData.BackgroundImage")));
			this.grdData.CaptionFont = ((System.Drawing.Font)(resources.GetObject("grdData.CaptionFont")));
			this.grdData.CaptionForeColor = System.Drawing.SystemColors.Window;
			this.grdData.CaptionText = resources.GetString("grdData.CaptionText");
			this.grdData.CaptionVisible = false;
			this.grdData.DataMember = "";
			this.grdData.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("grdData.Dock")));
			this.grdData.Enabled = ((bool)(resources.GetObject("grdData.Enabled")));
			this.grdData.Font = ((System.Drawing.Font)(resources.GetObject("grdData.Font")));
			this.grdData.HeaderBackColor = System.Drawing.SystemColors.Window;
			this.grdData.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grdData.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("grdData.ImeMode")));
			this.grdData.Location = ((System.Drawing.Point)(resources.GetObject("grdData.Location")));
			this.grdData.Name = "grdData";
			this.grdData.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("grdData.RightToLeft")));
			this.grdData.RowHeadersVisible = false;
			this.grdData.RowHeaderWidth = 20;
			this.grdData.SelectionForeColor = System.Drawing.SystemColors.Window;
			this.grdData.Size = ((System.Drawing.Size)(resources.GetObject("grdData.Size")));
			this.grdData.TabIndex = ((int)(resources.GetObject("grdData.TabIndex")));
			this.grdData.Visible = ((bool)(resources.GetObject("grdData.Visible")));
			this.grdData.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grdData_KeyDown);
			this.grdData.MouseDown += new System.Windows.Forms.MouseEventHandler(this.grdData_MouseDown);
			// 
			// ctxLoc
			// 
			this.ctxLoc.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.mnuRemove});
			this.ctxLoc.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ctxLoc.RightToLeft")));
			// 
			// mnuRemove
			// 
			this.mnuRemove.Enabled = ((bool)(resources.GetObject("mnuRemove.Enabled")));
			this.mnuRemove.Index = 0;
			this.mnuRemove.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuRemove.Shortcut")));
			this.mnuRemove.ShowShortcut = ((bool)(resources.GetObject("mnuRemove.ShowShortcut")));
			this.mnuRemove.Text = resources.GetString("mnuRemove.Text");
			this.mnuRemove.Visible = ((bool)(resources.GetObject("mnuRemove.Visible")));
			this.mnuRemove.Click += new System.EventHandler(this.mnuRemove_Click);
			// 
			// imgLocIcons
			// 
			this.imgLocIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgLocIcons.ImageSize = ((System.Drawing.Size)(resources.GetObject("imgLocIcons.ImageSize")));
			this.imgLocIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLocIcons.ImageStream")));
			this.imgLocIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// SampleGridControl
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AllowDrop = true;
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.grdData);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "SampleGridControl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SamRange_DragEnter);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SamRange_DragDrop);
			((System.ComponentModel.ISupportInitialize)(this.grdData)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reuses a calendar already open for the same item name and column by bringing it to the
		/// front; otherwise builds one placed just below the clicked cell.
		/// </summary>
		private void CreateNewCalendar(DataGridCellButtonClickEventArgs e)
		{
			frmCalendar objCalendar = null;
			bool bolObjectExists = false;
			System.Drawing.Rectangle objCellBounds;
			string strTitle;
			string strField;

			try
			{
				// Ignores clicks on rows outside the list, such as a stale index after rows were
				// removed.
				if(e.RowIndex < 0 || e.RowIndex >= mlstLocs.Count) return;
                DalleRex.CommonData.BasePWObject objItem = mlstLocs[e.RowIndex];
				// A match needs both the column and the item name, so one item can have a start
				// calendar and an end calendar open at once.
				foreach(frmCalendar objTestObject in mlstCals)
					if(objTestObject.ColIndex == e.ColIndex)
						if(objTestObject.Item.Name == objItem.Name)
						{
							bolObjectExists = true;
							objCalendar = objTestObject;
							break;
						}

				if(bolObjectExists)
					objCalendar.BringToFront();
				else
				{
					objCellBounds = new System.Drawing.Rectangle(0,0,0,0);
					objCellBounds = grdData.GetCellBounds(e.RowIndex, e.ColIndex);
					// Moves the rectangle down by one row so the calendar opens under the cell; a
					// cell at Y 24 with height 24 gives Y 48.
					objCellBounds.Y += objCellBounds.Height;

					strTitle = objItem.Name;
					// A 25-character name keeps its first 20 characters plus "...", so the title
					// stays short.
					if(strTitle.Length > 20)
						strTitle = strTitle.Substring(0,20) + "...";

					// Column 1 is the start date column in the table style; every other column is
					// treated as the end date.
					if(e.ColIndex == 1)
					{
						strTitle += string.Format(" {0} {1}", "-",resourceManager.GetString("srStartDate"));
						strField = "SelectedDataStart";
					}
					else
					{
						strTitle += string.Format(" {0} {1}", "-",resourceManager.GetString("srEndDate"));
						strField = "SelectedDataEnd";
					}

					objCalendar = new frmCalendar(strTitle, objItem, strField);
					// For the start column, the calendar's right edge is aligned with the cell's
					// right edge: a cell at X 130, width 130, with a calendar 200 wide gives X 60.
					if(e.ColIndex == 1)
						objCellBounds.X = objCellBounds.X + objCellBounds.Width - objCalendar.Width;
                    // The bounds are in grid client coordinates and the form is placed on the
                    // screen, so they are converted first.
                    objCellBounds = grdData.RectangleToScreen(objCellBounds);
					objCalendar.ColIndex = e.ColIndex;
					objCalendar.Controller = this;
					objCalendar.Left = objCellBounds.Left;
					objCalendar.Top = objCellBounds.Top;

					// Registering before Show lets AddCal close any calendars that belong to other
					// items.
					AddCal(objCalendar);
					objCalendar.Show();
				}
			}
			catch(Exception ex)
			{
				throw new SampleGridControlException("CreateNewCalendar error", ex);
			}
		}

		/// <summary>
		/// Scans from the end so RemoveAt never shifts an index still to be visited. bolFound means
		/// "must be added": it stays true unless this same instance is already listed, and the scan
		/// stops at that instance.
		/// </summary>
		private void AddCal(frmCalendar afrmCal)
		{
			try
			{
				bool bolFound = true;
				for(int i = mlstCals.Count - 1; i >= 0; i--)
				{
					frmCalendar objCalendar = (frmCalendar)mlstCals[i];
					if(objCalendar == afrmCal)
					{
						bolFound = false;
						break;
					}
					else if(objCalendar.Item.Name != afrmCal.Item.Name)
					{
						mlstCals.RemoveAt(i);
						objCalendar.Close();
					}
				}
				if(bolFound)
					mlstCals.Add(afrmCal);
			}
			catch(Exception ex)
			{
				throw new SampleGridControlException("AddCal error", ex);
			}
		}

		/// <summary>
		/// Closes every calendar whose item shares the given name. mnuRemove_Click calls it before
		/// the row leaves the list.
		/// </summary>
		private void RemoveCalItemClose(DalleRex.CommonData.BasePWObject aobjItem)
		{
			try
			{
				for(int i = mlstCals.Count - 1; i >= 0; i--)
				{
					frmCalendar objCalendar = (frmCalendar)mlstCals[i];
					if(objCalendar.Item.Name == aobjItem.Name)
					{
						mlstCals.RemoveAt(i);
						objCalendar.Close();
					}
				}
			}
			catch(Exception ex)
			{
				throw new SampleGridControlException("RemoveCalItemsClose error", ex);
			}
		}

		/// <summary>
		/// Has the shape of a TypeFilter and matches when the type's ToString equals the criteria's
		/// ToString; a null criteria throws.
		/// </summary>
		public static bool PlugBIFilter(Type typObject, Object objCriteria)
		{
			return typObject.ToString() == objCriteria.ToString();
		}

		/**************************************************************
					Private Members
		\**************************************************************/
		private static System.Resources.ResourceManager resourceManager =
			 new System.Resources.ResourceManager("SamRange.Language",
				 System.Reflection.Assembly.GetExecutingAssembly());

		/// <summary>
		/// Unbinds before emptying the list. The event args are built first, so clearing three
		/// items reports 3.
		/// </summary>
		public void Clear()
		{
			grdData.SetDataBinding(null, "");
			SampleGridControlListCountChangeEventArgs objEvent = new SampleGridControlListCountChangeEventArgs(mlstLocs.Count);
			mlstLocs.Clear();
			if(ListCountChanged != null)
				ListCountChanged(this, objEvent);
		}

		/// <summary>
		/// The single-item path always rebinds the grid immediately.
		/// </summary>
		public void AddItem(DalleRex.CommonData.BasePWObject a_objPWObject)
		{
			AddItem(a_objPWObject, false);
		}

		/// <summary>
		/// Flow: date lookup and validation, then the adding event, then insertion, column
		/// widening, rebinding and the count event.
		/// </summary>
		public void AddItem(DalleRex.CommonData.BasePWObject a_objPWObject, bool a_blnSyvaVia)
		{
			System.Windows.Forms.Cursor objOldCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			// Set before validation because ValidateData and SetPWObjectDates branch on DataTypes
			// rather than on the object itself.
			DataTypes = a_objPWObject.DataObjectType;

			bool blnFurtherProcessing = SetPWObjectDates(a_objPWObject, a_blnSyvaVia);

			if(OnAddingSampleRangeItem != null)
			{
				AddingSampleRangeItemEventArgs e = new AddingSampleRangeItemEventArgs(a_objPWObject);
				OnAddingSampleRangeItem(this, e);
				// When a handler is attached, its Cancel flag replaces the date check's result
				// entirely rather than combining with it.
				blnFurtherProcessing = !e.Cancel;
			}

			if(a_objPWObject != null)
				if(blnFurtherProcessing)
				{
					SampleGridControlListCountChangeEventArgs objEvent = new SampleGridControlListCountChangeEventArgs(mlstLocs.Count);
					mlstLocs.Add(a_objPWObject);
					// The name column only ever grows to fit the widest text plus icon: text
					// measuring 150 with a 16-pixel icon widens 130 to 166.
					grdCol1.Width = Math.Max(grdCol1.Width, (int)grdData.CreateGraphics().MeasureString(a_objPWObject.FullName , grdData.Font).Width + (grdCol1).IconWidth);
					// With a_blnSyvaVia set, the grid is not rebound. The caller must call
					// ShowSourceChange once its batch is added.
					if(!a_blnSyvaVia)
						ShowSourceChange();

					// objEvent was built before Add, so it reports the count before this item.
					if(ListCountChanged != null)
						ListCountChanged(this, objEvent);
				}
			System.Windows.Forms.Cursor.Current = objOldCursor;
		}

		/// <summary>
		/// Swaps start and end wherever start is later; a pair of 20 and 5 becomes 5 and 20. The
		/// grid is rebound only when some pair changed.
		/// </summary>
		public void StartEndSort()
		{
			try
			{
				bool bolChanges = false;
				foreach(DalleRex.CommonData.BasePWObject objLoc in mlstLocs)
					if(objLoc.SelectedDataStart.CompareTo(objLoc.SelectedDataEnd) > 0)
					{
						System.DateTime dteValue = objLoc.SelectedDataStart;
						objLoc.SelectedDataStart = objLoc.SelectedDataEnd;
						objLoc.SelectedDataEnd = dteValue;
						bolChanges = true;
					}
				if(bolChanges)
					ShowSourceChange();
			}
			catch(Exception ex)
			{
				throw new SampleGridControlException("StartEndSort exception", ex);
			}
		}

		/// <summary>
		/// Unbinding and then rebinding makes the grid re-read the list; an empty list is left
		/// unbound.
		/// </summary>
		public void ShowSourceChange()
		{
			grdData.SetDataBinding(null, "");
			if(mlstLocs.Count > 0)
				grdData.SetDataBinding(mlstLocs, "");
		}

		/// <summary>
		/// Both date columns route their button clicks here.
		/// </summary>
		private void HandleCellButtonClick(object sender, DataGridCellButtonClickEventArgs e)
		{
			CreateNewCalendar(e);
		}

		/// <summary>
		/// After dropping the calendar from mlstCals, any item whose start is now after its end is
		/// swapped back.
		/// </summary>
		public void DeRegister(frmCalendar afrmCal)
		{
			mlstCals.Remove(afrmCal);
			StartEndSort();
		}

		public bool DateColumns
		{
			get{return mbolDates;}
			set
			{
				// The equality check keeps the mouse handlers from being attached twice, since
				// SetupStyle already attached them for the initial true value.
				if(mbolDates != value)
				{
					mbolDates = value;
					if(mbolDates)
					{
						grdStyle.GridColumnStyles.Clear();
						grdStyle.GridColumnStyles.AddRange(new DataGridColumnStyle[]{grdCol1,
																						grdCol2,
																						grdCol3});
						// The date columns need the grid's mouse down and up events to detect
						// their cell buttons, so the handlers follow the columns in and out.
						this.grdData.MouseDown += new System.Windows.Forms.MouseEventHandler(grdCol2.HandleMouseDown);
						this.grdData.MouseUp += new System.Windows.Forms.MouseEventHandler(grdCol2.HandleMouseUp);
						this.grdData.MouseDown += new System.Windows.Forms.MouseEventHandler(grdCol3.HandleMouseDown);
						this.grdData.MouseUp += new System.Windows.Forms.MouseEventHandler(grdCol3.HandleMouseUp);
					}
					else
					{
						grdStyle.GridColumnStyles.Clear();
						grdStyle.GridColumnStyles.AddRange(new DataGridColumnStyle[]{grdCol1});
						this.grdData.MouseDown -= new System.Windows.Forms.MouseEventHandler(grdCol2.HandleMouseDown);
						this.grdData.MouseUp -= new System.Windows.Forms.MouseEventHandler(grdCol2.HandleMouseUp);
						this.grdData.MouseDown -= new System.Windows.Forms.MouseEventHandler(grdCol3.HandleMouseDown);
						this.grdData.MouseUp -= new System.Windows.Forms.MouseEventHandler(grdCol3.HandleMouseUp);
					}
				}
			}
		}

		public void SetRowHeaderVisible()
		{
			// Uses the same width of 20 that InitializeComponent gives the grid.
			grdStyle.RowHeadersVisible=true;
			grdStyle.RowHeaderWidth=20;
		}

		/// <summary>
		/// Builds the table style with three columns and hooks the date columns' button clicks to
		/// CreateNewCalendar. Several colors set early in this method are overridden at its end.
		/// </summary>
		private void SetupStyle()
		{
			grdStyle = new System.Windows.Forms.DataGridTableStyle();
			// The icon column asks MyGetImageIndexForRow for each row's image index within
			// imgLocIcons.
			grdCol1 = new DataGridIconTextColumn(this.imgLocIcons, new delegateGetIconIndexForRow(this.MyGetImageIndexForRow));
			grdCol2 = new DataGridTextButtonColumn(1);
			grdCol3 = new DataGridTextButtonColumn(2);

			((System.ComponentModel.ISupportInitialize)(this.grdData)).BeginInit();
			this.SuspendLayout();
			this.grdData.DataMember = "";
			this.grdData.HeaderBackColor = System.Drawing.Color.FromKnownColor(KnownColor.ActiveCaption);
			this.grdData.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grdData.GridLineColor = System.Drawing.Color.Black;
			this.grdData.Location = new System.Drawing.Point(0, 0);
			this.grdData.Name = "grdData";
			this.grdData.Size = new System.Drawing.Size(456, 208);
			this.grdData.TabIndex = 0;
			this.grdData.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {this.grdStyle});
			// 
			// grdStyle
			// 
			this.grdStyle.DataGrid = this.grdData;
			this.grdStyle.HeaderBackColor = System.Drawing.SystemColors.ActiveCaption;
			this.grdStyle.HeaderForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			// The DataGrid applies a table style to a bound list only when MappingName equals the
			// list type's name, here SampleList.
			this.grdStyle.MappingName = "SampleList";
			this.grdStyle.AlternatingBackColor = System.Drawing.Color.GhostWhite;
			this.grdStyle.PreferredRowHeight = 24;
			this.grdStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																										this.grdCol1,
																										this.grdCol2,
																										this.grdCol3});
			this.grdStyle.RowHeadersVisible = false;
			this.grdStyle.RowHeaderWidth = 0;
			// 
			// grdCol1
			// 
			this.grdCol1.Format = "";
			this.grdCol1.FormatInfo = null;
			this.grdCol1.HeaderText = resourceManager.GetString("srName");
			this.grdCol1.MappingName = "LongName";
			this.grdCol1.ReadOnly = true;
			this.grdCol1.Width = 130;
			this.grdCol1.Alignment = System.Windows.Forms.HorizontalAlignment.Left;

			// 
			// grdCol2
			// 
			this.grdCol2.Format = "dd MMM yyyy HH:mm:ss";
			this.grdCol2.FormatInfo = null;
			this.grdCol2.HeaderText = resourceManager.GetString("srStart");
			// These mapping names are also the field names CreateNewCalendar passes to
			// frmCalendar, so the two must stay in step.
			this.grdCol2.MappingName = "SelectedDataStart";
			this.grdCol2.Width = 130;
			// 
			// grdCol3
			// 
			this.grdCol3.Format = "dd MMM yyyy HH:mm:ss";
			this.grdCol3.FormatInfo = null;
			this.grdCol3.HeaderText = resourceManager.GetString("srEnd");
			this.grdCol3.MappingName = "SelectedDataEnd";
			this.grdCol3.Width = 130;

			// 
			// SamRange
			// 
			this.Controls.Add(this.grdData);
			this.Name = "SamRange";
			this.Size = new System.Drawing.Size(456, 208);
			((System.ComponentModel.ISupportInitialize)(this.grdData)).EndInit();
			this.ResumeLayout(false);

			// Both date columns share one click handler, which tells them apart by ColIndex.
			this.grdCol2.CellButtonClicked += new global::SamRange.DataGridCellButtonClickEventHandler(HandleCellButtonClick);
			this.grdData.MouseDown += new System.Windows.Forms.MouseEventHandler(grdCol2.HandleMouseDown);
			this.grdData.MouseUp += new System.Windows.Forms.MouseEventHandler(grdCol2.HandleMouseUp);
			this.grdCol3.CellButtonClicked += new global::SamRange.DataGridCellButtonClickEventHandler(HandleCellButtonClick);
			this.grdData.MouseDown += new System.Windows.Forms.MouseEventHandler(grdCol3.HandleMouseDown);
			this.grdData.MouseUp += new System.Windows.Forms.MouseEventHandler(grdCol3.HandleMouseUp);

			// These override the header and grid-line colors set earlier in this method.
			grdData.GridLineColor = System.Drawing.SystemColors.ControlDark;
			grdData.CaptionForeColor = System.Drawing.SystemColors.Window;
			grdData.BackColor = System.Drawing.SystemColors.Window;
			grdData.SelectionForeColor = System.Drawing.SystemColors.Window;
			grdData.HeaderBackColor = System.Drawing.SystemColors.Window;
			grdData.AlternatingBackColor = System.Drawing.SystemColors.Window;
			grdData.CaptionText = "";
			// The date cells' editing boxes take the grid's selection color, while the name cell
			// keeps the window color.
			grdCol1.TextBox.BackColor = System.Drawing.SystemColors.Window;
			grdCol2.TextBox.BackColor = grdData.SelectionBackColor;
			grdCol3.TextBox.BackColor = grdData.SelectionBackColor;
		}

		/// <summary>
		/// Selects only the given row and clears all the others; an index outside the list leaves
		/// every row unselected.
		/// </summary>
		private void SelectOnly(int aintRow)
		{
			try
			{
				for(int i = 0;i < mlstLocs.Count;i++)
					if(i == aintRow)
						grdData.Select(i);
					else
						grdData.UnSelect(i);
			}
			catch(Exception ex)
			{
				throw new SampleGridControlException("SelectOnly error", ex);
			}
		}

		private void mnuRemove_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Selection is captured first because unbinding and rebinding while rows are
				// removed would change which rows report as selected.
				bool[] bolSelected = new bool[mlstLocs.Count];
				for(int i = mlstLocs.Count-1;i >= 0;i--)
					bolSelected[i] = grdData.IsSelected(i);
				// Removing from the end keeps the indexes of the rows still to be removed valid.
				for(int i = mlstLocs.Count - 1; i >= 0 ; i--)
					if(bolSelected[i])
					{
						SampleGridControlListCountChangeEventArgs objEvent = new SampleGridControlListCountChangeEventArgs(mlstLocs.Count);
						grdData.CurrentRowIndex = 0;

						// Calendars are closed while the item can still be read from the list by
						// index.
						RemoveCalItemClose(mlstLocs[i]);

						this.grdData.SetDataBinding(null, "");
						mlstLocs.RemoveAt(i);
						if(mlstLocs.Count > 0)
							grdData.SetDataBinding(mlstLocs, "");

						// Fires once per removed row with the count before that removal: removing
						// 2 of 5 rows reports 5, then 4.
						if(ListCountChanged != null)
							ListCountChanged(this, objEvent);
					}
			}
			catch(Exception ex)
			{
				throw new SampleGridControlException("Remove_Click error", ex);
			}
		}

		/// <summary>
		/// Maps an object's type to an index in imgLocIcons; unmatched types and event subtypes
		/// return 0.
		/// </summary>
		public int MyGetImageIndexForRow(int row)
		{
			int intReturn = 0;
            DalleRex.CommonData.BasePWObject objPWObject = mlstLocs[row];
            switch (objPWObject.DataObjectType)
            {
                case DalleRex.CommonData.ObjectType.DataSeries:
                    intReturn = 1;
                    break;
                case DalleRex.CommonData.ObjectType.LoggingFunction:
                    intReturn = 3;
                    break;
                case DalleRex.CommonData.ObjectType.PWCustomSite:
                    intReturn = 4;
                    break;
                case DalleRex.CommonData.ObjectType.PWSite:
                    intReturn = 5;
                    break;
                case DalleRex.CommonData.ObjectType.EventDataBlock:
                    // The event subtype comes from CustomValues for a local object or from a
                    // property for a remote one; if neither supplies it, it stays Unknown and the
                    // icon is 0.
                    DalleRex.CommonData.EventDataBlockTypes eventType = DalleRex.CommonData.EventDataBlockTypes.Unknown;
                    if (objPWObject is DalleRex.CommonData.PWObject)
                    {
                        DalleRex.CommonData.PWObject pwo = (DalleRex.CommonData.PWObject)objPWObject;
                        if (pwo.CustomValues.ContainsKey("EventDataType"))
                            eventType = (EventDataBlockTypes)pwo.CustomValues["EventDataType"];
                    }
                    else if (objPWObject is DalleRex.CommonData.RemotePWObject)
                    {
                        eventType = ((DalleRex.CommonData.RemotePWObject)objPWObject).EventDataBlockType;
                    }
                    switch (eventType)
                    {
                        case DalleRex.CommonData.EventDataBlockTypes.RemoteSite:
                        case DalleRex.CommonData.EventDataBlockTypes.TimeMaster:
                        case DalleRex.CommonData.EventDataBlockTypes.TimeSlave:
                            intReturn = 6;
                            break;
                        // Summons subtypes share icon 2, while the site and time subtypes share
                        // icon 6.
                        case DalleRex.CommonData.EventDataBlockTypes.InboundSummons:
                        case DalleRex.CommonData.EventDataBlockTypes.OutboundSummons:
                            intReturn = 2;
                            break;
                    }
                    break;
            }
			return intReturn;
		}

		private void SamRange_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
            // Only the two object types that SamRange_DragDrop can read show a copy cursor.
            if (e.Data.GetDataPresent(typeof(DalleRex.CommonData.PWObject)) || e.Data.GetDataPresent(typeof(DalleRex.CommonData.RemotePWObject)))
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
			else
				e.Effect = System.Windows.Forms.DragDropEffects.None;
		}

		/// <summary>
		/// DataTypes must equal one of these values exactly. Any combined or other value is
		/// invalid. PWProject is accepted only on the a_blnSyvaVia path.
		/// </summary>
		private bool ValidateData(DalleRex.CommonData.PWObject aobjPWObject, bool a_blnSyvaVia)
		{
			bool blnValid = false;
			// Each case asks the database whether the object holds the matching kind of content;
			// for LoggingFunction, logging functions, events or configuration all qualify.
			switch(DataTypes)
			{
				case DalleRex.CommonData.ObjectType.PWProject:
					blnValid = a_blnSyvaVia;
					break;
				case DalleRex.CommonData.ObjectType.PWSite:
				case DalleRex.CommonData.ObjectType.PWCustomSite:
					blnValid = DalleRex.DataBaseLibrary.DataBase.ContainsSites(aobjPWObject, this.m_objHost);
					break;
				case DalleRex.CommonData.ObjectType.LoggingFunction:
					blnValid = DalleRex.DataBaseLibrary.DataBase.ContainsLoggingFunctions(aobjPWObject, this.m_objHost) || DalleRex.DataBaseLibrary.DataBase.ContainsEvents(aobjPWObject, this.m_objHost) || DalleRex.DataBaseLibrary.DataBase.ContainsConfig(aobjPWObject, this.m_objHost);
					break;
				case DalleRex.CommonData.ObjectType.PWConfiguration:
					blnValid = DalleRex.DataBaseLibrary.DataBase.ContainsConfig(aobjPWObject, this.m_objHost);
					break;
                case DalleRex.CommonData.ObjectType.DataSeries:
					blnValid = DalleRex.DataBaseLibrary.DataBase.ContainsLoggingFunctions(aobjPWObject, this.m_objHost);
					break;
                case DalleRex.CommonData.ObjectType.EventDataBlock:
					blnValid = DalleRex.DataBaseLibrary.DataBase.ContainsEvents(aobjPWObject, this.m_objHost);
					break;
			}
			return blnValid;
		}

		/// <summary>
		/// Only a PWObject is validated and dated. A RemotePWObject is accepted without any lookup
		/// for the five listed types, and anything else returns false.
		/// </summary>
		private bool SetPWObjectDates(DalleRex.CommonData.BasePWObject aobjPWObject, bool a_blnSyvaVia)
		{
			if (aobjPWObject is DalleRex.CommonData.PWObject)
			{
				return SetPWObjectDates((DalleRex.CommonData.PWObject)aobjPWObject, a_blnSyvaVia);
			}
			else if (aobjPWObject is DalleRex.CommonData.RemotePWObject)
			{
				switch (aobjPWObject.DataObjectType)
				{
					case DalleRex.CommonData.ObjectType.PWSite:
					case DalleRex.CommonData.ObjectType.PWCustomSite:
					case DalleRex.CommonData.ObjectType.LoggingFunction:
					case DalleRex.CommonData.ObjectType.DataSeries:
					case DalleRex.CommonData.ObjectType.EventDataBlock:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Validates the object, fetches two date ranges, merges them, and writes the result to
		/// both the full and the selected range.
		/// </summary>
		private bool SetPWObjectDates(DalleRex.CommonData.PWObject aobjPWObject, bool a_blnSyvaVia)
		{
			if(ValidateData(aobjPWObject, a_blnSyvaVia))
			{
				System.DateTime dteLoggingStart = new System.DateTime();
				System.DateTime dteLoggingEnd = new System.DateTime();
				System.DateTime dteEventStart = new System.DateTime();
				System.DateTime dteEventEnd = new System.DateTime();
				System.DateTime dteStart = new System.DateTime();
				System.DateTime dteEnd = new System.DateTime();
				// Each flag reports whether its query found a range, and the paired ref dates are
				// meaningful only when it is true.
				bool bolLoggingDates = DataBase.GetDateRange(aobjPWObject,
					DalleRex.CommonData.ObjectType.EventDataBlock, ref dteLoggingStart, ref dteLoggingEnd, m_objHost);
				bool bolEventDates = DataBase.GetDateRange(aobjPWObject,
					DalleRex.CommonData.ObjectType.DataSeries, ref dteEventStart, ref dteEventEnd, m_objHost);
				// With no dates at all, a LoggingFunction is still accepted but returns before any
				// date is written. Every other type shows a message and is rejected.
				if(!(bolLoggingDates || bolEventDates))
				{
					if(aobjPWObject.DataObjectType == DalleRex.CommonData.ObjectType.LoggingFunction)
						return true;

					System.Windows.Forms.MessageBox.Show(string.Format("{0} ({1})",resourceManager.GetString("srNodatafoundinrange"), aobjPWObject.Name), "DalleRex");
					return false;
				}
				else
				{
					// In this branch the two ranges merge to the widest span: starts 5 and 1 with
					// ends 20 and 10 give 1 to 20.
					if(((int)(DataTypes & DalleRex.CommonData.ObjectType.EventDataBlock) == (int)DalleRex.CommonData.ObjectType.EventDataBlock)
						|| ((int)(DataTypes & DalleRex.CommonData.ObjectType.DataSeries) == (int)DalleRex.CommonData.ObjectType.DataSeries)
						|| ((int)(DataTypes & DalleRex.CommonData.ObjectType.PWSite) == (int)DalleRex.CommonData.ObjectType.PWSite)
						|| ((int)(DataTypes & DalleRex.CommonData.ObjectType.PWCustomSite) == (int)DalleRex.CommonData.ObjectType.PWCustomSite)
						|| ((int)(DataTypes & DalleRex.CommonData.ObjectType.LoggingFunction) == (int)DalleRex.CommonData.ObjectType.LoggingFunction))
					{
						if(bolLoggingDates)
										{
											dteStart = dteLoggingStart;
											dteEnd = dteLoggingEnd;
											if(bolEventDates)
											{
												if(dteEventStart < dteStart)
													dteStart = dteEventStart;
						
												if(dteEventEnd > dteEnd)
													dteEnd = dteEventEnd;
											}
										}
										else if(bolEventDates)
										{
											dteStart = dteEventStart;
											dteEnd = dteEventEnd;
											if(bolLoggingDates)
											{
												if(dteLoggingStart < dteStart)
													dteStart = dteLoggingStart;
						
												if(dteLoggingEnd > dteEnd)
													dteEnd = dteLoggingEnd;
											}
										}
					}
					else if(((int)(DataTypes & DalleRex.CommonData.ObjectType.EventDataBlock) == (int)DalleRex.CommonData.ObjectType.EventDataBlock) && bolEventDates)
					{
						dteStart = dteLoggingStart;
						dteEnd = dteLoggingEnd;
					}
                    else if ((int)(DataTypes & DalleRex.CommonData.ObjectType.DataSeries) == (int)DalleRex.CommonData.ObjectType.DataSeries)
                    {
                        if (bolLoggingDates)
                        {
                            dteStart = dteEventStart;
                            dteEnd = dteEventEnd;
                        }
                    }
				}
				// Full and selected ranges start out equal. Any path above that assigns nothing
				// writes default(DateTime) to both.
				aobjPWObject.SelectedDataStart = aobjPWObject.DataStart = dteStart;
				aobjPWObject.SelectedDataEnd = aobjPWObject.DataEnd = dteEnd;
			}
			else
			{
				// Validation failed, so the object keeps its dates and AddItem receives false.
				System.Windows.Forms.MessageBox.Show(string.Format("{0} ({1})",resourceManager.GetString("srNodatafoundinrange"), aobjPWObject.Name), "DalleRex");
				return false;
			}
			return true;
		}

		private void SamRange_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// A drop needs the host for the database lookups that AddItem triggers.
			if(this.m_objHost != null)
			{
				// When both formats are present, the PWObject wins.
				if(e.Data.GetDataPresent(typeof(DalleRex.CommonData.PWObject)))
				{
                    AddItem((DalleRex.CommonData.BasePWObject)e.Data.GetData(typeof(DalleRex.CommonData.PWObject)));
				}
                else if (e.Data.GetDataPresent(typeof(DalleRex.CommonData.RemotePWObject)))
                {
                    AddItem((DalleRex.CommonData.BasePWObject)e.Data.GetData(typeof(DalleRex.CommonData.RemotePWObject)));
                }
			}
			else
				throw new Exception("Host object must be set");
		}

		private void grdData_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Clicks outside any cell detach the context menu. A right-click on a cell selects
				// just that row and attaches the remove menu, and a left-click on a cell leaves
				// the menu as it was.
				System.Windows.Forms.DataGrid.HitTestInfo objDGHTI = grdData.HitTest(e.X, e.Y);
				if(objDGHTI.Column< 0 || objDGHTI.Row < 0)
					grdData.ContextMenu = null;
				else if(e.Button == System.Windows.Forms.MouseButtons.Right)
				{
					SelectOnly(objDGHTI.Row);
					grdData.ContextMenu= this.ctxLoc;
				}
			}
			catch(Exception ex)
			{
				throw new SampleGridControlException("grdData_MouseDown error", ex);
			}
		}

		private void grdData_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete runs the same removal as the context menu; the null arguments are never read
			// there.
			if(e.KeyCode == System.Windows.Forms.Keys.Delete)
				mnuRemove_Click(null, null);
		}
	}
}
