using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using System.Linq;

using Resources = Calendar.Properties.Resources;
using Exception = System.Exception;
using Timer = System.Windows.Forms.Timer;

namespace Calendar
{
	public partial class SyvorixCalendar : Form {
		/// <summary>
		/// Column/row pair in tableLayoutPanelCal; MRow counts from 1 for the first week because
		/// row 0 holds the weekday headers.
		/// </summary>
		protected class ColRow {
			public ColRow() {
			}

			public ColRow(int Col, int Row) {
				MCol = Col;
				MRow = Row;
			}

			public int MCol;
			public int MRow;
		}

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Members
		///
		/////////////////////////////////////////////////////////////////////////////////////
		protected IContainer components;
		protected TableLayoutPanel tableLayoutPanelCal;
		protected ContextMenuStrip contextMenuStripAddNew;
		protected ToolStripMenuItem openItemToolStripMenuItem;
		protected ToolStripMenuItem deleteItemToolStripMenuItem;
		protected ToolStripMenuItem duplicateItemOnMultipleDaysToolStripMenuItem;
		protected ToolStripSeparator toolStripSeparator1;
		protected ToolStripMenuItem newNoteToolStripMenuItem;
		protected ToolStripMenuItem newAppointmentToolStripMenuItem;
		protected ToolStripMenuItem newTaskToolStripMenuItem;
		protected Label labelMonthAndYear;
		protected Button buttonLastMonth;
		protected Button buttonNextMonth;
		protected Button buttonYearUp;
		protected Button buttonYearDown;
		protected ToolTip toolTipButtons;

		protected Button buttonHamburger;

		/// <summary>
		/// Created on the first connection attempt and reused by later attempts; RestartOutlook
		/// sets it to null so the next connection makes a new one.
		/// </summary>
		protected Microsoft.Office.Interop.Outlook.Application MOutapp;
		/// <summary>
		/// While null, GetMonthlyDataFromOutlook does nothing, so the grid shows day numbers only.
		/// </summary>
		protected Microsoft.Office.Interop.Outlook.NameSpace MNsMapi;
		/// <summary>
		/// Created on the first OpenExpandoDay call and reused for every later day opened.
		/// </summary>
		protected ExpandoDayForm MFormExpandoDay;
		/// <summary>
		/// Makes InitOutlook return at once after a successful connection, until RestartOutlook
		/// clears it.
		/// </summary>
		protected bool MBOutlookInited;
		/// <summary>
		/// 0 means the next InitOutlook only re-arms the timer; 1 means it actually tries to
		/// connect.
		/// </summary>
		protected int MNInitOutlookPhase;
		/// <summary>
		/// Number of ItemChange events still expected from the form's own save of
		/// MEntryidItemChanging; set to 1 by TaskCheckTimerEventProcessor.
		/// </summary>
		protected Int32 MCEventsLeft;
		/// <summary>
		/// EntryID of the item last opened, deleted or check-toggled; SomeItemRemovedFromCalendar
		/// tries it first because ItemRemove does not say which item went.
		/// </summary>
		protected String MEidLastItemWorkingWith;
		/// <summary>
		/// Set by RestartOutlook so a reconnect displays the calendar folder without asking the
		/// user.
		/// </summary>
		protected bool MBOpenExplorer;

		/// <summary>
		/// Makes TryVersionCheck do its work once per process.
		/// </summary>
		protected bool MBDidVersionCheck;
		/// <summary>
		/// Maps days per week to the index in the weekday name array of the grid's first column: 7
		/// starts at Sunday (0), 5 at Monday (1).
		/// </summary>
		protected Dictionary<int, int> MDictStartDay;
		/// <summary>
		/// Set to 7 in InitCalendarView; the branches for fewer columns only act when this is below
		/// 7.
		/// </summary>
		protected int MCDaysPerWeek;
		protected Color MClrNotCurrentMonth;
		protected Color MClrWeekend;

		/// <summary>
		/// Form size minus table size, measured once the grid is built; -1 until then, which makes
		/// both Layout handlers do nothing.
		/// </summary>
		protected int MWidthTableDiff;
		protected int MHeightTableDiff;

		protected System.DateTime MDtGridStart;					// First day of the grid (so may not be first day of month)
		protected System.DateTime MDtGridEnd;					// Last day of the grid
		protected System.DateTime MDtCal;						// Calendar's current display date

		/// <summary>
		/// Held in fields so FillInFolderItems can detach the event handlers from the old
		/// collection and keep the new collection, and its subscriptions, referenced.
		/// </summary>
		protected Items MItemsCal;                  // Folder contents for period defined by above
		protected Items MItemsTasks;                  // Folder contents for period defined by above

		/// <summary>
		/// Chosen folders; null means the default folder, which GetFolderForItemType fills in on
		/// first use together with its store ID.
		/// </summary>
		protected MAPIFolder MMfoldCal;
		protected MAPIFolder MMfoldTasks;

		/// <summary>
		/// Store IDs passed with an EntryID to GetItemFromID: the calendar store for Labels, the
		/// tasks store for CheckBoxes.
		/// </summary>
		protected String MEidStoreCal;
		protected String MEidStoreTasks;

		protected String MEntryidItemChanging;					// EID of item being changed

		/// <summary>
		/// Notified through OnOpeningItem after a new item has been displayed.
		/// </summary>
		protected List<ICalEventsObserver> MListCaleventsobserver;
		/// <summary>
		/// Every item control added for the shown month; emptied by ClearCurrentMonth and scanned
		/// by FindAndRemoveMissingItem.
		/// </summary>
		protected List<Control> MListControlsForMonth;

		/// <summary>
		/// One-shot timers: connection start, a single window-position restore, and the task-check
		/// debounce.
		/// </summary>
		protected Timer MTimerInitOutlook;
		protected Timer MTimerPositionWindow;
		protected Timer MTimerTaskCheck;

		/// <summary>
		/// CheckBox whose state waits for MTimerTaskCheck to save it; null when nothing is pending.
		/// </summary>
		protected CheckBox MCbTaskCheck;

		/// <summary>
		/// Control and point of the last mouse press on an item, used to detect the start of a
		/// drag.
		/// </summary>
		protected Control MCtrlMouseDown;
		protected Point MPointMouseDown;


		/// <summary>
		/// Created with this form; its RegistrationCheck runs after each successful Outlook
		/// connection.
		/// </summary>
		protected Registration MReg;
		/// <summary>
		/// While set, opening, dragging, creating items and saving task state are skipped.
		/// </summary>
		protected bool MBDisabled;
		/// <summary>
		/// Set after the "Outlook may have been closed" prompt; OpenItemFromCtrl returns while it
		/// is set, and each item click or connection clears it.
		/// </summary>
		protected bool MBCheckedForOutlookClosed;

		/// <summary>
		/// Clipboard contents taken at a single click on an item, so a following double click can
		/// put the text back.
		/// </summary>
		protected IDataObject MIdoClipboardCache;
		protected string MStrClipboardCache;
		protected string[] MStrClipboardFormats;

		/// <summary>
		/// Budget for growing outer cell panels in RelayoutTableChildren: starts at
		/// MNPnlUberResizeInitial and is refilled once more than 10 seconds pass since the last
		/// panel resize.
		/// </summary>
		protected int MNPnlUberResizeLeft;
		protected int MNPnlUberResizeInitial;
		protected DateTime MDtLastPnlUberResize;

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Constructors etc.
		///
		/////////////////////////////////////////////////////////////////////////////////////
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null))  {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds a 7×7 table whose first row takes 6.25% and the other six 15.625% each (6.25 + 6
		/// × 15.625 = 100), seven equal columns, a context menu whose first three entries
		/// contextMenuStripAddNew_Opening enables by index, and the navigation buttons.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyvorixCalendar));
			this.tableLayoutPanelCal = new System.Windows.Forms.TableLayoutPanel();
			this.contextMenuStripAddNew = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.duplicateItemOnMultipleDaysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.newNoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newAppointmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.labelMonthAndYear = new System.Windows.Forms.Label();
			this.toolTipButtons = new System.Windows.Forms.ToolTip(this.components);
			this.buttonYearUp = new System.Windows.Forms.Button();
			this.buttonLastMonth = new System.Windows.Forms.Button();
			this.buttonNextMonth = new System.Windows.Forms.Button();
			this.buttonYearDown = new System.Windows.Forms.Button();
			this.buttonHamburger = new System.Windows.Forms.Button();
			this.contextMenuStripAddNew.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelCal
			// 
			this.tableLayoutPanelCal.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
			this.tableLayoutPanelCal.ColumnCount = 7;
			this.tableLayoutPanelCal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.tableLayoutPanelCal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.tableLayoutPanelCal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.tableLayoutPanelCal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.tableLayoutPanelCal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.tableLayoutPanelCal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.tableLayoutPanelCal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
			this.tableLayoutPanelCal.Font = new System.Drawing.Font("Nina", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tableLayoutPanelCal.Location = new System.Drawing.Point(24, 61);
			this.tableLayoutPanelCal.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanelCal.Name = "tableLayoutPanelCal";
			this.tableLayoutPanelCal.RowCount = 7;
			this.tableLayoutPanelCal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.25F));
			this.tableLayoutPanelCal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15.625F));
			this.tableLayoutPanelCal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15.625F));
			this.tableLayoutPanelCal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15.625F));
			this.tableLayoutPanelCal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15.625F));
			this.tableLayoutPanelCal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15.625F));
			this.tableLayoutPanelCal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15.625F));
			this.tableLayoutPanelCal.Size = new System.Drawing.Size(952, 448);
			this.tableLayoutPanelCal.TabIndex = 0;
			this.tableLayoutPanelCal.Layout += new System.Windows.Forms.LayoutEventHandler(this.tableLayoutPanelCal_Layout);
			// 
			// contextMenuStripAddNew
			// 
			this.contextMenuStripAddNew.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openItemToolStripMenuItem,
            this.deleteItemToolStripMenuItem,
            this.duplicateItemOnMultipleDaysToolStripMenuItem,
            this.toolStripSeparator1,
            this.newNoteToolStripMenuItem,
            this.newAppointmentToolStripMenuItem,
            this.newTaskToolStripMenuItem});
			this.contextMenuStripAddNew.Name = "contextMenuStripAddNew";
			this.contextMenuStripAddNew.Size = new System.Drawing.Size(244, 142);
			this.contextMenuStripAddNew.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripAddNew_Opening);
			// 
			// openItemToolStripMenuItem
			// 
			this.openItemToolStripMenuItem.Name = "openItemToolStripMenuItem";
			this.openItemToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
			this.openItemToolStripMenuItem.Text = "&Open Item";
			this.openItemToolStripMenuItem.Click += new System.EventHandler(this.openItemToolStripMenuItem_Click);
			// 
			// deleteItemToolStripMenuItem
			// 
			this.deleteItemToolStripMenuItem.Name = "deleteItemToolStripMenuItem";
			this.deleteItemToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
			this.deleteItemToolStripMenuItem.Text = "&Delete Item";
			this.deleteItemToolStripMenuItem.Click += new System.EventHandler(this.deleteItemToolStripMenuItem_Click);
			// 
			// duplicateItemOnMultipleDaysToolStripMenuItem
			// 
			this.duplicateItemOnMultipleDaysToolStripMenuItem.Name = "duplicateItemOnMultipleDaysToolStripMenuItem";
			this.duplicateItemOnMultipleDaysToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
			this.duplicateItemOnMultipleDaysToolStripMenuItem.Text = "D&uplicate Item on Multiple Days";
			this.duplicateItemOnMultipleDaysToolStripMenuItem.Click += new System.EventHandler(this.duplicateItemOnMultipleDaysToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(240, 6);
			// 
			// newNoteToolStripMenuItem
			// 
			this.newNoteToolStripMenuItem.Name = "newNoteToolStripMenuItem";
			this.newNoteToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
			this.newNoteToolStripMenuItem.Text = "New &Note";
			this.newNoteToolStripMenuItem.Click += new System.EventHandler(this.newNoteToolStripMenuItem_Click);
			// 
			// newAppointmentToolStripMenuItem
			// 
			this.newAppointmentToolStripMenuItem.Name = "newAppointmentToolStripMenuItem";
			this.newAppointmentToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
			this.newAppointmentToolStripMenuItem.Text = "New &Appointment";
			this.newAppointmentToolStripMenuItem.Click += new System.EventHandler(this.newAppointmentToolStripMenuItem_Click);
			// 
			// newTaskToolStripMenuItem
			// 
			this.newTaskToolStripMenuItem.Name = "newTaskToolStripMenuItem";
			this.newTaskToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
			this.newTaskToolStripMenuItem.Text = "New &Task";
			this.newTaskToolStripMenuItem.Click += new System.EventHandler(this.newTaskToolStripMenuItem_Click);
			// 
			// labelMonthAndYear
			// 
			this.labelMonthAndYear.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.labelMonthAndYear.Font = new System.Drawing.Font("Nina", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelMonthAndYear.ForeColor = System.Drawing.Color.SaddleBrown;
			this.labelMonthAndYear.Location = new System.Drawing.Point(317, 9);
			this.labelMonthAndYear.Name = "labelMonthAndYear";
			this.labelMonthAndYear.Size = new System.Drawing.Size(355, 47);
			this.labelMonthAndYear.TabIndex = 1;
			this.labelMonthAndYear.Text = "June";
			this.labelMonthAndYear.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// buttonYearUp
			// 
			this.buttonYearUp.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonYearUp.BackColor = System.Drawing.Color.Transparent;
			this.buttonYearUp.BackgroundImage = global::Calendar.Properties.Resources.DoubleRightAngle;
			this.buttonYearUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonYearUp.FlatAppearance.BorderSize = 0;
			this.buttonYearUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonYearUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonYearUp.Location = new System.Drawing.Point(957, 20);
			this.buttonYearUp.Name = "buttonYearUp";
			this.buttonYearUp.Size = new System.Drawing.Size(24, 30);
			this.buttonYearUp.TabIndex = 4;
			this.toolTipButtons.SetToolTip(this.buttonYearUp, "Next Year");
			this.buttonYearUp.UseVisualStyleBackColor = false;
			this.buttonYearUp.Click += new System.EventHandler(this.buttonYearUp_Click);
			// 
			// buttonLastMonth
			// 
			this.buttonLastMonth.BackColor = System.Drawing.Color.Transparent;
			this.buttonLastMonth.BackgroundImage = global::Calendar.Properties.Resources.LeftAngle;
			this.buttonLastMonth.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonLastMonth.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.buttonLastMonth.FlatAppearance.BorderSize = 0;
			this.buttonLastMonth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLastMonth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonLastMonth.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonLastMonth.Location = new System.Drawing.Point(45, 26);
			this.buttonLastMonth.Name = "buttonLastMonth";
			this.buttonLastMonth.Size = new System.Drawing.Size(24, 22);
			this.buttonLastMonth.TabIndex = 2;
			this.toolTipButtons.SetToolTip(this.buttonLastMonth, "Previous Month");
			this.buttonLastMonth.UseVisualStyleBackColor = false;
			this.buttonLastMonth.Click += new System.EventHandler(this.buttonLastMonth_Click);
			// 
			// buttonNextMonth
			// 
			this.buttonNextMonth.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonNextMonth.BackColor = System.Drawing.Color.Transparent;
			this.buttonNextMonth.BackgroundImage = global::Calendar.Properties.Resources.RightAngle;
			this.buttonNextMonth.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonNextMonth.FlatAppearance.BorderColor = System.Drawing.Color.White;
			this.buttonNextMonth.FlatAppearance.BorderSize = 0;
			this.buttonNextMonth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonNextMonth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonNextMonth.Location = new System.Drawing.Point(933, 20);
			this.buttonNextMonth.Name = "buttonNextMonth";
			this.buttonNextMonth.Size = new System.Drawing.Size(24, 30);
			this.buttonNextMonth.TabIndex = 3;
			this.toolTipButtons.SetToolTip(this.buttonNextMonth, "Next Month");
			this.buttonNextMonth.UseVisualStyleBackColor = false;
			this.buttonNextMonth.Click += new System.EventHandler(this.buttonNextMonth_Click);
			// 
			// buttonYearDown
			// 
			this.buttonYearDown.BackColor = System.Drawing.Color.Transparent;
			this.buttonYearDown.BackgroundImage = global::Calendar.Properties.Resources.DoubleLeftAngle;
			this.buttonYearDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonYearDown.FlatAppearance.BorderSize = 0;
			this.buttonYearDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonYearDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonYearDown.Location = new System.Drawing.Point(20, 26);
			this.buttonYearDown.Name = "buttonYearDown";
			this.buttonYearDown.Size = new System.Drawing.Size(24, 22);
			this.buttonYearDown.TabIndex = 1;
			this.toolTipButtons.SetToolTip(this.buttonYearDown, "Previous Year");
			this.buttonYearDown.UseVisualStyleBackColor = false;
			this.buttonYearDown.Click += new System.EventHandler(this.buttonYearDown_Click);
			// 
			// buttonHamburger
			// 
			this.buttonHamburger.BackColor = System.Drawing.Color.Transparent;
			this.buttonHamburger.BackgroundImage = global::Calendar.Properties.Resources.Hamburger;
			this.buttonHamburger.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonHamburger.FlatAppearance.BorderSize = 0;
			this.buttonHamburger.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonHamburger.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonHamburger.Location = new System.Drawing.Point(22, 4);
			this.buttonHamburger.Name = "buttonHamburger";
			this.buttonHamburger.Size = new System.Drawing.Size(22, 20);
			this.buttonHamburger.TabIndex = 1;
			this.buttonHamburger.UseVisualStyleBackColor = false;
			this.buttonHamburger.Click += new System.EventHandler(this.buttonHamburger_Click);
			// 
			// SyvorixCalendar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(988, 521);
			this.Controls.Add(this.tableLayoutPanelCal);
			this.Controls.Add(this.buttonYearUp);
			this.Controls.Add(this.labelMonthAndYear);
			this.Controls.Add(this.buttonLastMonth);
			this.Controls.Add(this.buttonNextMonth);
			this.Controls.Add(this.buttonYearDown);
			this.Controls.Add(this.buttonHamburger);
			this.Font = new System.Drawing.Font("Nina", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SyvorixCalendar";
			this.Text = "Syvorix Calendar";
			this.Load += new System.EventHandler(this.SyvorixCalendar_Load);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.SyvorixCalendar_Layout);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SyvorixCalendar_FormClosing);
			this.contextMenuStripAddNew.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Order matters: the table size differences are set to -1 before InitializeComponent so
		/// Layout events raised while the designer code runs do nothing, and logging is set up
		/// before InitCalendarView writes to it.
		/// </summary>
		public SyvorixCalendar() {
			MBDidVersionCheck = false;
			MWidthTableDiff = -1;
			MHeightTableDiff = -1;

			InitializeComponent();
			MBOutlookInited = false;
			MNInitOutlookPhase = 0;

			MBOpenExplorer = false;

			// The local application data folder is created here and handed to DbgLog.Init along
			// with the "major.minor" version string.
			string StrFolderAppData = SetupAppdataLocalFolder();
			DbgLog.Init(StrFolderAppData, VersionString());

			// The first tick comes 500 ms after construction; InitOutlook in phase 0 re-arms for
			// 250 ms, so the first real connection attempt starts about 750 ms in.
			MTimerInitOutlook = new Timer();
			MTimerInitOutlook.Tick += new EventHandler(InitOutlookTimerEventProcessor);
			MTimerInitOutlook.Interval = 500;
			MTimerInitOutlook.Start();

			MListCaleventsobserver = new List<ICalEventsObserver>();
			MListControlsForMonth = new List<Control>();

			MIdoClipboardCache = null;

			MReg = new Registration(this);
			MBDisabled = false;
			MBCheckedForOutlookClosed = false;

			// The last-resize time starts a day back so the first RelayoutTableChildren call
			// refills the budget.
			MNPnlUberResizeInitial = 100;
			MNPnlUberResizeLeft = MNPnlUberResizeInitial;
			MDtLastPnlUberResize = DateTime.Now.AddDays(-1);

			// Builds the cells and shows the current month; MNsMapi is still null here, so only
			// day numbers appear until InitOutlook fetches data.
			InitCalendarView();
		}

		public Registration GetReg() {
			return MReg;
		}

		/// <summary>
		/// Inverse of DateFromColRow. Example: 17 days after the grid start gives column 17 % 7 = 3
		/// and row 17 / 7 + 1 = 3. Dates before the grid give a negative column (-3 days gives
		/// column -3, row 1), and dates past the end give row 7 or more; PanelFromItem rejects
		/// both.
		/// </summary>
		private ColRow ColRowFromDate(System.DateTime Dt) {
			int NDays = (Dt.Date - MDtGridStart).Days;
			ColRow Cro = new ColRow();
			Cro.MCol = NDays % 7;
			Cro.MRow = NDays / 7 + 1;
			return Cro;
		}

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Initialization
		///
		/////////////////////////////////////////////////////////////////////////////////////

		protected void InitOutlook() {
			// Runs from the init timer. Phase 0 only re-arms the timer; phase 1 tries up to five
			// times with waits of 400, 800, 1600 and 3200 ms between tries. On success it loads
			// the saved folders, fills the grid, checks registration and version; after five
			// failures it reports the last error and closes the form.
			DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "InitOutlook, MBOutlookInited is " + (MBOutlookInited ? "true" : "false") + " and MNInitOutlookPhase is " + MNInitOutlookPhase + ".");

			if(MBOutlookInited) {
				return;
			}
			// Cleared so item clicks work again after a reconnect.
			MBCheckedForOutlookClosed = false;

			// We do two tries of Outlook opening - often on opening it's busy and it's better to wait at the start than to have an exception
			if(MNInitOutlookPhase == 0) {
				// The tick handler stops the timer before calling here, so this Start schedules
				// exactly one more call, which then runs phase 1.
				MNInitOutlookPhase++;

				MTimerInitOutlook.Interval = 250;
				MTimerInitOutlook.Start();
				return;
			}
			// Phase == 1, try Outlook a couple of times...
			int NAttempts = 5;
			// The wait doubles after every failure and there is no sleep after the fifth try; the
			// sleeps run on the form's thread, so the window does not respond during them.
			int NWaitMillis = 400;
			bool BOutlookAvail = false;
			Exception ExcLast = null;
			while(NAttempts > 0) {
				NAttempts--;

				try {
					// The Application object is kept across tries, so later tries repeat only the
					// namespace and folder calls.
					if(MOutapp == null) {
						MOutapp = new Microsoft.Office.Interop.Outlook.Application();
					}
					MNsMapi =MOutapp.GetNamespace("MAPI");
					MAPIFolder fold = MNsMapi.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderCalendar);
					// With no explorer window, the calendar folder is shown when reconnecting
					// (MBOpenExplorer) or when the user agrees.
					if(MOutapp.ActiveExplorer() == null) {
                        if (MBOpenExplorer || MessageBox.Show("It is recommended that you keep Outlook open while using Syvorix Calendar.  Would you like to open Outlook now?", "Open Outlook?", MessageBoxButtons.OKCancel) == DialogResult.OK) {
                            fold.Display();
                        }
					}
					// Reached only when every call above succeeded.
					BOutlookAvail = true;
				} catch(Exception Exc) {
					ExcLast = Exc;
				}
				if(BOutlookAvail) {
					break;
				}
				if(NAttempts > 0) {
					Thread.Sleep(NWaitMillis);
				}
				NWaitMillis *= 2;
			}
			if(!BOutlookAvail) {
				// When the last failure is a COMException its HRESULT is shown in hex; otherwise
				// the code part stays empty.
				string StrCode = "";
				COMException Comexc = ExcLast as COMException;
				if(Comexc != null) {
					StrCode = "0x" + Comexc.ErrorCode.ToString("x");
				}
				MessageBox.Show(this, "Unable to start Outlook.  You may wish to restart Outlook manually and try again.\r\n\r\nException code: " + StrCode + ", Message: " + (ExcLast != null ? ExcLast.Message : "<none>"), "Can't Start Outlook");
				DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "Unable to start Outlook.  Code: " + StrCode + ", Message: " + (ExcLast != null ? ExcLast.Message : "<none>") + ", Stack: " + (ExcLast != null ? ExcLast.StackTrace : "<none>"));
				Close();
				return;
			}
			// Phase reset so a later RestartOutlook begins again at phase 0.
			MBOutlookInited = true;
			MNInitOutlookPhase = 0;
			// Saved folders are loaded before the fetch so they replace the defaults; a setting
			// that fails to load leaves the default folder chosen by GetFolderForItemType.
			LoadSettings();

			DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "InitOutlook, Outlook now inited - getting monthly data...");

			GetMonthlyDataFromOutlook();

			MReg.RegistrationCheck();

			TryVersionCheck();

			DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "InitOutlook done.");
		}

		/// <summary>
		/// A null exception does nothing. Any exception sets MBCheckedForOutlookClosed and asks
		/// whether to restart; OK runs RestartOutlook. Nearly every catch block in the form ends
		/// here.
		/// </summary>
		public void CheckForOutlookClosed(Exception Exc) {
			if(Exc != null) {
				MBCheckedForOutlookClosed = true;
				if(MessageBox.Show("Unable to open the item - Outlook may have been closed.  It is recommended that you keep Outlook running while using Syvorix Calendar.\r\n\r\nWould you like to reopen Outlook?", "Error Opening Item", MessageBoxButtons.OKCancel) == DialogResult.OK) {
					RestartOutlook();
				}
			}
		}

		/// <summary>
		/// Drops the COM references and schedules InitOutlook through the timer from phase 0, so a
		/// new connection starts about 750 ms later and opens the folder without asking.
		/// </summary>
		private void RestartOutlook() {
			MBOutlookInited = false;
			MNInitOutlookPhase = 0;
			MOutapp = null;
			MNsMapi = null;
            MBOpenExplorer = true;

			// Redraws the same month with day numbers only, so controls for items from the lost
			// connection disappear until the data is fetched again.
			ClearCurrentMonth(new DateTime(MDtCal.Year, MDtCal.Month, 1));

			MTimerInitOutlook.Interval = 500;
			MTimerInitOutlook.Start();
		}

		/// <summary>
		/// Creates the header labels and the 42 cell containers once; later month changes reuse
		/// these containers and only replace their contents.
		/// </summary>
		private void InitCalendarView() {
			DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "Initing calendar view...");

			// The WinForms timer's default interval applies; its handler restores the saved
			// position once and stops it.
			MTimerPositionWindow = new Timer();
			MTimerPositionWindow.Tick += new EventHandler(PositionWindowTimerEventProcessor);
			MTimerPositionWindow.Start();

			string[] StrDaysOfWeek = {"Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"};
			MDictStartDay = new Dictionary<int, int>();
			// 5-day weeks start on Monday and 7-day weeks on Sunday; only the 7 entry is used
			// while MCDaysPerWeek is 7.
			MDictStartDay[5] = 1;
			MDictStartDay[7] = 0;
			MCDaysPerWeek = 7;

			MClrNotCurrentMonth = Color.FromArgb(255, 215, 215, 215);
			MClrWeekend = Color.FromArgb(255, 215, 220, 225);				// Blue-ish

			// Hidden while cells are added; ClearCurrentMonth shows it again when GoToDate runs.
			tableLayoutPanelCal.Hide();

			// Add days of the week
			int NCol;
			for(NCol = 0; NCol < MCDaysPerWeek; NCol++) {
				Label LblDayOfWeek = new Label();
				Padding Pad = new Padding(0);
				Pad.Top = 3;
				LblDayOfWeek.Height = tableLayoutPanelCal.GetRowHeights()[0] - 2;
				// Name index is the start offset plus the column, so with 7 days the headers read
				// Sun to Sat; with 5 days they would read Mon to Fri.
				LblDayOfWeek.Text = StrDaysOfWeek[MDictStartDay[MCDaysPerWeek] + NCol];
				LblDayOfWeek.AutoSize = false;
				LblDayOfWeek.TextAlign = ContentAlignment.MiddleCenter;
				LblDayOfWeek.Padding = Pad;
				LblDayOfWeek.Dock = DockStyle.Top;
				if(MCDaysPerWeek == 7) {
					// With a Sunday start, columns 0 and 6 are Sunday and Saturday.
					if(NCol == 0 || NCol == 6) {
						LblDayOfWeek.BackColor = MClrWeekend;
					}
				}
				LblDayOfWeek.Margin = new Padding(0);
				tableLayoutPanelCal.Controls.Add(LblDayOfWeek, NCol, 0);
			}
			DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "Filled in days of week.");

			// Add cells for month
			DateTime DtToday = DateTime.Now;
			DateTime Dt1 = new DateTime(DtToday.Year, DtToday.Month, 1);
			int NRow;
			// Rows 1–6 × 7 columns give 42 cells.
			for(NRow = 1; NRow < 7; NRow++) {
				for(NCol = 0; NCol < MCDaysPerWeek; NCol++) {
					// The Panel is what the table positions, so GetColumn/GetRow need it; the
					// inner FlowLayoutPanel takes drops, double clicks and the context menu.
					Panel Pnl = new Panel();
					FlowLayoutPanel Flp = new FlowLayoutPanel();
					// The menu's SourceControl then tells DateFromClick which cell was
					// right-clicked.
					Flp.ContextMenuStrip = contextMenuStripAddNew;
					Flp.MouseDoubleClick += new MouseEventHandler(pnlCell_MouseDoubleClick);
					Flp.DragEnter += new DragEventHandler(pnlCell_DragEnterOver);
					Flp.DragOver += new DragEventHandler(pnlCell_DragEnterOver);
					Flp.DragDrop += new DragEventHandler(pnlCell_DragDrop);
					Flp.AllowDrop = true;
					Flp.Margin = new Padding(0);
					Flp.Padding = new Padding(2);

					Pnl.Controls.Add(Flp);
					Pnl.Margin = new Padding(0);

					tableLayoutPanelCal.Controls.Add(Pnl, NCol, NRow);
				}
			}
			DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "Created calendar cells.");

			// GoToDate sets the grid bounds and fills in day numbers for the current month.
			GoToDate(Dt1);

			// Measured after the grid exists; from here on the Layout handlers keep the table
			// stretched with the form by these fixed margins.
			MWidthTableDiff = Width - tableLayoutPanelCal.Width;
			MHeightTableDiff = Height - tableLayoutPanelCal.Height;

			MListCaleventsobserver = new List<ICalEventsObserver>();

			DbgLog.Log(DbgLog.LogLevel.LoglevDbg, "Done initing calendar view.");
		}

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Calendar core
		///
		/////////////////////////////////////////////////////////////////////////////////////
		private DateTime DateFromClick(object sender) {
			// Turns the sender of a menu click, double click or button click into the date of its
			// cell. A cell FlowLayoutPanel, an item control inside it, or the expando Button each
			// lead to the cell's outer Panel, whose column and row give the date through
			// DateFromColRow. Menus opened on an ExpandoDayForm return that form's date; anything
			// else gives the current time.
			ToolStripMenuItem Tsmi = sender as ToolStripMenuItem;
			ContextMenuStrip Cms = Tsmi != null ? (ContextMenuStrip)Tsmi.Owner : null;
			FlowLayoutPanel Flp = Cms != null ? Cms.SourceControl as FlowLayoutPanel : sender as FlowLayoutPanel;
			Control Parent = null;

			// Bleh.  This can happen if a calendar item is clicked.  Screw it, climb up the hierarchy.
			if(Flp == null) {
				if(Cms != null && Cms.SourceControl != null) {
					Flp = Cms.SourceControl.Parent as FlowLayoutPanel;
				} else {
					// The sender is a Label or CheckBox inside a cell's flow panel.
					Flp = ((Control)sender).Parent as FlowLayoutPanel;
				}
				if(Flp != null) {
					Parent = Flp.Parent;
				} else {
					// The expando button sits directly in the outer Panel, not in the flow panel.
					Button Btn = sender as Button;
					if(Btn != null) {
						Panel Pnl = Btn.Parent as Panel;
						Parent = Pnl;
					}
				}
			} else {
				Parent = Flp.Parent;
			}
			// Parent is the outer Panel that the table positions.
			if(Parent != null) {
				int Col = tableLayoutPanelCal.GetColumn(Parent);
				int Row = tableLayoutPanelCal.GetRow(Parent);
				return DateFromColRow(Col, Row);
			}
			// Reached when the menu was opened over an ExpandoDayForm rather than a grid cell.
			ExpandoDayForm Edf = Cms.SourceControl as ExpandoDayForm;
			if(Edf != null) {
				return Edf.GetDate();
			}
			return DateTime.Now;
		}

		/// <summary>
		/// Example: row 3, column 3 is (3 − 1) × 7 + 3 = 17 days after MDtGridStart; cell dates are
		/// at midnight because the grid start is.
		/// </summary>
		private DateTime DateFromColRow(int Col, int Row) {
			int NDays = (Row - 1) * 7 + Col;
			return MDtGridStart.AddDays(NDays);
		}

		/// <summary>
		/// Normalises to the first of the month, then clears the grid before fetching, because
		/// ClearCurrentMonth sets MDtGridStart/MDtGridEnd, which the fetch filters and cell mapping
		/// use.
		/// </summary>
		protected void GoToDate(DateTime DtNewCur) {
			DateTime DtCalState = new DateTime(DtNewCur.Year, DtNewCur.Month, 1);
			ClearCurrentMonth(DtCalState);
			labelMonthAndYear.Text = DtCalState.ToString("MMMM yyyy");
			MDtCal = DtCalState;
			GetMonthlyDataFromOutlook();
		}

		/// <summary>
		/// Refetches the shown month with the current folders, then saves their IDs.
		/// </summary>
		public void ResetFolders() {
			GoToDate(MDtCal);
			SaveSettings();
		}

		/// <summary>
		/// Computes the grid bounds for the month starting at DtFirst and resets every cell to just
		/// its day-number label, colouring other-month days and weekends.
		/// </summary>
		protected void ClearCurrentMonth(DateTime DtFirst) {
			DateTime DtNow = System.DateTime.Now;
			tableLayoutPanelCal.Hide();
			MListControlsForMonth.Clear();

			// Fill in all of the calendar days
			int NFirstDayOfWeek = (int)DtFirst.DayOfWeek;
			int NAdj = NFirstDayOfWeek;
			int NRow = 1;
			int NCol = 0;
			// With a 7-day week the grid starts on the Sunday before the 1st, going back an extra
			// week when the 1st is a Sunday or Monday. Example: a Wednesday 1st gives 3 days back;
			// a Sunday 1st gives 7; a Monday 1st gives 8. The grid therefore never starts on the
			// 1st.
			if(NAdj <= 1) {
				NAdj += 7;
			}
			NAdj -= MDictStartDay[MCDaysPerWeek];
			MDtGridStart = DtFirst.AddDays(-NAdj);
			// Six weeks: with 7 days per week the end is 41 days after the start, 42 cells in all.
			MDtGridEnd = MDtGridStart.AddDays(41 - (7 - MCDaysPerWeek));
			// Counts 1st-of-month boundaries crossed: 0 is the previous month, 1 the shown month,
			// 2 the next. The grid starts at most 8 days before a month of at most 31 days, 39
			// days in all, so it always ends in the next month and never reaches a third.
			int NMonth = 0;
			for(DateTime Dt = MDtGridStart; Dt <= MDtGridEnd; Dt = Dt.AddDays(1)) {
				Panel Pnl = (Panel)tableLayoutPanelCal.GetControlFromPosition(NCol, NRow);
				FlowLayoutPanel FlpInner = this.GetFlowLayoutPanel(Pnl);
				Label Lbl = new Label();

				// Disposed, not only removed, so their window handles don't pile up.
				for(int NCtl = FlpInner.Controls.Count - 1; NCtl >= 0; NCtl--) {
					FlpInner.Controls[NCtl].Dispose();
				}
				FlpInner.Controls.Clear();

				// Get rid of any associated expando button
				foreach(Control ControlTmp in Pnl.Controls) {
					Button Btn = ControlTmp as Button;
					if(Btn != null) {
						Pnl.Controls.Remove(Btn);
						Btn.Dispose();
						break;
					}
				}

				if(Dt.Day == 1) {
					NMonth++;
				}
				Lbl.Text = Dt.Day.ToString();
				// Today's number is bold.
				if(Dt.Year == DtNow.Year && Dt.Month == DtNow.Month && Dt.Day == DtNow.Day) {
					Lbl.Font = new Font(Lbl.Font, FontStyle.Bold);
				}
				// Reset first, so a weekday keeps no colour from the month shown before.
				FlpInner.BackColor = Color.Empty;
				if(NMonth == 0) {
					Lbl.ForeColor = Color.DarkRed;
					FlpInner.BackColor = MClrNotCurrentMonth;
				} else if(NMonth == 2) {
					Lbl.ForeColor = Color.DarkGreen;
					FlpInner.BackColor = MClrNotCurrentMonth;
				} else {
					// Weekend tint is applied only to days of the shown month.
					if(MCDaysPerWeek == 7) {
						if(NCol == 0 || NCol == 6) {
							FlpInner.BackColor = MClrWeekend;
						}
					}
				}

				Lbl.AutoSize = false;
				Lbl.TextAlign = ContentAlignment.TopLeft;
				Lbl.Dock = DockStyle.Top;
				Lbl.Height = 13;
				FlpInner.Controls.Add(Lbl);
				// Width is set after adding so it uses the flow panel's current width.
				Lbl.Width = FlpInner.Width - 2;
				Lbl.ContextMenuStrip = contextMenuStripAddNew;
				// The number label also carries the menu and double click, so clicking it acts
				// like clicking the cell.
				Lbl.MouseDoubleClick += new MouseEventHandler(pnlCell_MouseDoubleClick);

				NCol++;
				// With 7 days AddDays(0) changes nothing; with fewer it skips the days not shown.
				if(NCol >= MCDaysPerWeek) {
					NCol = 0;
					Dt = Dt.AddDays(7 - MCDaysPerWeek);
					NRow++;
				}
			}
			// Shown only after every cell is filled.
			tableLayoutPanelCal.Show();
		}

		/// <summary>
		/// Returns the first FlowLayoutPanel child of a cell Panel, or null.
		/// </summary>
		private FlowLayoutPanel GetFlowLayoutPanel(Panel Pnl) {
			FlowLayoutPanel Flp = null;
			foreach(Control Ctrl in Pnl.Controls) {
				Flp = Ctrl as FlowLayoutPanel;
				if(Flp != null) {
					break;
				}
			}
			return Flp;
		}

		/// <summary>
		/// Runs only once connected. One exception ends the fill, so a failure on appointments also
		/// leaves tasks unfilled.
		/// </summary>
		private void GetMonthlyDataFromOutlook() {
			try {
				if(MNsMapi != null) {
					FillInNotes();
					FillInAppts();
					FillInTasks();
				}
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		private void FillInNotes() {
		}

		private void FillInAppts() {
			MItemsCal = FillInFolderItems(MItemsCal, OlDefaultFolders.olFolderCalendar);
		}

		private void FillInTasks() {
			MItemsTasks = FillInFolderItems(MItemsTasks, OlDefaultFolders.olFolderTasks);
		}

		/// <summary>
		/// Fills the grid with the month's items of one folder and hooks their events; the collection
		/// replaced is unhooked, so each change is handled once.
		/// </summary>
		private Items FillInFolderItems(Items ItemsOld, OlDefaultFolders Foldertype) {
			// Detaching from the old collection before attaching to the new one keeps each Outlook
			// change from being handled twice after a month change.
			if(ItemsOld != null) {
				ItemsOld.ItemAdd -= new ItemsEvents_ItemAddEventHandler(OnItemAdd);
				ItemsOld.ItemChange -= new ItemsEvents_ItemChangeEventHandler(OnItemChange);
				ItemsOld.ItemRemove -= new ItemsEvents_ItemRemoveEventHandler(OnItemRemove);
			}
			// Null when the restriction failed; the field then stays null and the next call has
			// nothing to detach.
			Items ItemsForMonth = GetItemsForCurMonth(Foldertype);
			if(ItemsForMonth != null) {
				FillInItems(ItemsForMonth, Foldertype);
				ItemsForMonth.ItemAdd += new ItemsEvents_ItemAddEventHandler(OnItemAdd);
				ItemsForMonth.ItemChange += new ItemsEvents_ItemChangeEventHandler(OnItemChange);
				ItemsForMonth.ItemRemove += new ItemsEvents_ItemRemoveEventHandler(OnItemRemove);
			}
			return ItemsForMonth;
		}

		/// <summary>
		/// Example: for a grid from day D to day E the filter is [Field] &gt;= D AND [Field] &lt; E
		/// + 1 day.
		/// </summary>
		private string SimpleMonthFilterForField(string StrField) {
			// Dates are written with the current culture's short date format, so the restriction
			// depends on Outlook parsing that same format. The upper bound is the midnight after the
			// grid's last day, so that whole day is included.
			return "[" + StrField + "] >= '" + MDtGridStart.ToShortDateString() + "' AND [" + StrField + "] < '" + MDtGridEnd.AddDays(1).ToShortDateString() + "'";
		}

		/// <summary>
		/// Calendar items match on Start; folder types other than calendar and tasks get an empty
		/// filter.
		/// </summary>
		private string MonthFilterForType(OlDefaultFolders Foldertype) {
			if(Foldertype == OlDefaultFolders.olFolderCalendar) {
				return SimpleMonthFilterForField("Start");
			} else if(Foldertype == OlDefaultFolders.olFolderTasks) {
				// Completed tasks are matched by DateCompleted and the rest by DueDate.
				string StrIncompleteFilter = "[Status] <> " + (int)OlTaskStatus.olTaskComplete + " AND (" + SimpleMonthFilterForField("DueDate") + ")";
				string StrCompleteFilter = "[Status] = " + (int)OlTaskStatus.olTaskComplete + " AND (" + SimpleMonthFilterForField("DateCompleted") + ")";
				return "(" + StrIncompleteFilter + ") OR (" + StrCompleteFilter + ")";
			}
			return "";
		}

		/// <summary>
		/// Returns the items of the chosen folder that fall in the grid, or null when any Outlook
		/// call fails.
		/// </summary>
		private Items GetItemsForCurMonth(OlDefaultFolders Foldertype) {
			string StrFilter = "";
			try {
				MAPIFolder Foldermapi = GetFolderForItemType(Foldertype == OlDefaultFolders.olFolderCalendar ? OlItemType.olAppointmentItem : OlItemType.olTaskItem);
				StrFilter = this.MonthFilterForType(Foldertype);
				Items Itemstmp = Foldermapi.Items;
				// With IncludeRecurrences and a sort on Start before Restrict, Outlook returns
				// each occurrence of a recurring appointment in the range as its own item.
				Itemstmp.IncludeRecurrences = true;
				if(Foldertype == OlDefaultFolders.olFolderCalendar) {
					Itemstmp.Sort("Start");
				} else {
					Itemstmp.Sort("StartDate");
				}
				// Tasks are adjusted so the set matches where PanelFromItem draws them: overdue
				// incomplete tasks are shown on today's cell.
				if(Foldertype == OlDefaultFolders.olFolderTasks) {
					// Today in the grid: overdue incomplete tasks are added whatever their due
					// date.
					if(System.DateTime.Now >= MDtGridStart && System.DateTime.Now < MDtGridEnd.AddDays(1)) {
						string StrOver = "[Status] <> " + (int)OlTaskStatus.olTaskComplete + " AND [DueDate] < '" + System.DateTime.Now.ToShortDateString() + "'";
						StrFilter = "(" + StrFilter + ") OR (" + StrOver + ")";
					} else {
						// Today not in the grid: overdue incomplete tasks are dropped, since they
						// would be drawn on today, which is not shown.
						string StrFuture = "[Status] = " + (int)OlTaskStatus.olTaskComplete + " OR [DueDate] >= '" + System.DateTime.Now.ToShortDateString() + "'";
						StrFilter = "(" + StrFilter + ") AND (" + StrFuture + ")";
					}
				}
				DbgLog.Log(DbgLog.LogLevel.LoglevNormal, "Setting month restriction for type " + (Foldertype == OlDefaultFolders.olFolderCalendar ? "cal" : "tasks") + ": " + StrFilter + ", MDtCal = " + this.MDtCal + ", MDtGridStart = " + this.MDtGridStart + ", MDtGridEnd = " + this.MDtGridEnd);

				// Restrict returns a new filtered collection.
				Itemstmp = Itemstmp.Restrict(StrFilter);
				DbgLog.Log(DbgLog.LogLevel.LoglevNormal, "- got back " + Itemstmp.Count + " items.");
				return Itemstmp;
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
				DbgLog.Log(DbgLog.LogLevel.LoglevNormal, "Exception trying to do month restriction, StrFilter is " + StrFilter + ", Exc is " + Exc.Message);
			}
			return null;
		}

		/// <summary>
		/// Uses DtForItem, so an overdue incomplete task counts as shown whenever today is in the
		/// grid.
		/// </summary>
		private bool IsItemInCurrentlyDisplayedMonth(Object ObjItem) {
			DateTime Dt = DtForItem(ObjItem);
			return (Dt >= MDtGridStart && Dt < MDtGridEnd.AddDays(1));
		}

		/// <summary>
		/// Appointments use Start; tasks use today when overdue and incomplete, DateCompleted when
		/// complete, otherwise DueDate; any other object gives the current time.
		/// </summary>
		public DateTime DtForItem(Object ObjItem) {
			AppointmentItem Appt = ObjItem as AppointmentItem;
			TaskItem Ti = ObjItem as TaskItem;
			if(Appt != null) {
				return Appt.Start;
			}
			if(Ti != null) {
				DateTime DtNow = DateTime.Now;
				// An overdue incomplete task maps to the current time.
				return Ti.DueDate < DtNow && Ti.Status != OlTaskStatus.olTaskComplete ? DtNow : (Ti.Status == OlTaskStatus.olTaskComplete ? Ti.DateCompleted : Ti.DueDate);
			}
			return System.DateTime.Now;
		}

		/// <summary>
		/// Adds each item with no old cell, since ClearCurrentMonth has just emptied every cell.
		/// </summary>
		private void FillInItems(Items ItemsForMonth, OlDefaultFolders Foldertype) {
			foreach(Object ObjTmp in ItemsForMonth) {
				if(ObjTmp != null) {
					AddItemToCalendarDirect(ObjTmp, null);
				}
			}
		}

		/// <summary>
		/// Handles ItemAdd: if a control with the item's EntryID already exists, it goes the change
		/// path so the item is not shown twice.
		/// </summary>
		protected void AddItemToCalendar(Object OutItem) {
			try {
				FlowLayoutPanel FlpOld = ItemAlreadyAdded(OutItem);
				AddItemToCalendarDirect(OutItem, FlpOld);
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		/// <summary>
		/// Items whose date falls outside the grid have no panel and are skipped.
		/// </summary>
		protected void AddItemToCalendarDirect(Object OutItem, FlowLayoutPanel FlpOld) {
			FlowLayoutPanel Flp = PanelFromItem(OutItem);
			if(Flp != null) {
				if(FlpOld != null) {
					this.ChangeItemOnCalendar(OutItem, FlpOld);
				} else {
					AddControlForItem(Flp, OutItem);
				}
			}
		}

		/// <summary>
		/// Looks only in the cell for the item's current date.
		/// </summary>
		protected void RemoveItemFromCalendar(Object OutItem) {
			FlowLayoutPanel Flp = this.PanelFromItem(OutItem);
			if(Flp != null) {
				RemoveControlForItem(Flp, OutItem);
			}
		}

		/// <summary>
		/// Scans every cell for a control whose Name equals the item's EntryID; day-number labels
		/// keep an empty Name and never match.
		/// </summary>
		private FlowLayoutPanel ItemAlreadyAdded(Object OutItem) {
			AppointmentItem Appt = OutItem as AppointmentItem;
			TaskItem Ti = OutItem as TaskItem;
			string StrEntryid = Appt != null ? Appt.EntryID : Ti.EntryID;

			foreach(Control CntrlTmp in tableLayoutPanelCal.Controls) {
				Panel Pnl = CntrlTmp as Panel;
				FlowLayoutPanel Flp = null;
				if(Pnl != null) {
					Flp = GetFlowLayoutPanel(Pnl);
				}
				if(Flp != null) {
					foreach(Control Ctrl in Flp.Controls) {
						if(Ctrl.Name == StrEntryid) {
							return Flp;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Maps an item to the flow panel of its cell, or null when the date is outside the grid.
		/// Overdue incomplete tasks map to today's cell.
		/// </summary>
		private FlowLayoutPanel PanelFromItem(Object OutItem) {
			AppointmentItem Appt = OutItem as AppointmentItem;
			TaskItem Ti = OutItem as TaskItem;
			DateTime Dt = Appt != null ? Appt.Start : (Ti.Status == OlTaskStatus.olTaskComplete ? Ti.DateCompleted : Ti.DueDate);
			bool BOverdue = false;
			if(Ti != null && Ti.Status != OlTaskStatus.olTaskComplete && Ti.DueDate < System.DateTime.Now) {
				Dt = System.DateTime.Now;
				BOverdue = true;
			}
			ColRow Cro = ColRowFromDate(Dt);

			// Special handling for hanging off end of week and special handling for any overdue tasks
			if(BOverdue && Cro.MCol >= 5 && MCDaysPerWeek < 7) {
				Cro.MCol = 0;
				Cro.MRow++;
			}
			FlowLayoutPanel Flp = null;
			// Only columns inside the week and rows 1–6 map to a cell.
			if(Cro.MCol >= 0 && Cro.MCol < MCDaysPerWeek && Cro.MRow >= 1 && Cro.MRow < 7) {
				Panel PnlCell = (Panel)tableLayoutPanelCal.GetControlFromPosition(Cro.MCol, Cro.MRow);
				foreach(Control CntrlTmp in PnlCell.Controls) {
					if(CntrlTmp is FlowLayoutPanel) {
						Flp = (FlowLayoutPanel)CntrlTmp;
						break;
					}
				}
			}
			return Flp;
		}

		/// <summary>
		/// Picks where a new control goes: an appointment goes before the first task CheckBox, so
		/// appointments stay above tasks. A free all-day appointment goes before the first timed
		/// label, whose lowercased short time starts with a digit and contains "a" or "p". Example:
		/// [day label, "9:00 am Meeting", task] gives index 1 for such an appointment. -1 appends,
		/// as always for tasks.
		/// </summary>
		private void AddControlForItem(FlowLayoutPanel PnlDay, Object OutItem) {
			AppointmentItem Appt = OutItem as AppointmentItem;
			bool BFreeEvent = Appt != null && Appt.AllDayEvent && Appt.BusyStatus == OlBusyStatus.olFree;
			int NLocation = -1;
			if(Appt != null) {
				int NIndex = 0;
				foreach(Control Ctrl in PnlDay.Controls) {
					CheckBox CheckBx = Ctrl as CheckBox;
					Label Lbl = Ctrl as Label;
					// The day label's text is digits only, with no "a" or "p", so it never
					// matches.
					if(CheckBx != null || (BFreeEvent && Lbl != null && Char.IsDigit(Lbl.Text[0]) && (Lbl.Text.Contains("p") || Lbl.Text.Contains("a")))) {
						NLocation = NIndex;
						break;
					}
					NIndex++;
				}
			}
			AddControlForItem(PnlDay, OutItem, NLocation);
		}

		/// <summary>
		/// Builds the item's control: a blue Label prefixed by its time, a green "•" Label for a
		/// free all-day appointment, or a CheckBox for a task. The CheckBox is checked when
		/// complete and red with "(due …)" when overdue. IndexToUse -1 appends; otherwise the
		/// control is moved to that position.
		/// </summary>
		protected void AddControlForItem(FlowLayoutPanel PnlDay, Object OutItem, int IndexToUse) {
			Control Ctrl = null;

			Label Lbl = null;
			CheckBox CheckBx = null;
			string StrText = "";

			AppointmentItem Appt = OutItem as AppointmentItem;
			TaskItem Ti = OutItem as TaskItem;
			bool BFreeEvent = Appt != null && Appt.AllDayEvent && Appt.BusyStatus == OlBusyStatus.olFree;
			if(Appt != null) {
				string StrTime = Appt.Start.ToString("t").ToLower();
				StrText = Appt.Subject;
				Lbl = new Label();
				Lbl.AutoSize = false;
				Lbl.AutoEllipsis = true;
				if(BFreeEvent) {
					StrText = "•" + StrText;
					Lbl.ForeColor = Color.FromArgb(23, 70, 44);
				} else {
					StrText = StrTime + " " + StrText;
					Lbl.ForeColor = Color.FromArgb(0, 64, 128);
				}
			} else if(Ti != null) {
				StrText = Ti.Subject;
				CheckBx = new CheckBox();
				CheckBx.AutoEllipsis = true;
				if(Ti.Status == OlTaskStatus.olTaskComplete) {
					CheckBx.Checked = true;
				} else if(Ti.DueDate < System.DateTime.Now) {
					CheckBx.ForeColor = Color.FromName("Red");
					StrText = StrText + " (due " + Ti.DueDate.ToShortDateString() + ")";
				} else {
					CheckBx.ForeColor = Color.FromArgb(80, 44, 23);
				}
				// Hooked after Checked is set, so the initial state does not start a save.
				CheckBx.CheckStateChanged += new EventHandler(this.CbCntrl_CheckStateChanged);
			}
			Ctrl = Lbl == null ? (Control)CheckBx : Lbl;
			Ctrl.Text = StrText;
			// The EntryID as Name is the key that ItemAlreadyAdded, RemoveControlForItem,
			// GetItemFromCtrl and drag-and-drop rely on.
			Ctrl.Name = Appt != null ? Appt.EntryID : Ti.EntryID;
			if(Lbl != null) {
				Lbl.TextAlign = ContentAlignment.MiddleLeft;
			} else {
				CheckBx.TextAlign = ContentAlignment.MiddleLeft;
			}
			Ctrl.Width = PnlDay.Width;
			Ctrl.Height = CheckBx != null ? 17 : 15;
			Ctrl.Font = new Font(Ctrl.Font.FontFamily, Ctrl.Font.Size - 1);				// Can't go too small...
			Ctrl.Margin = new Padding(0);
			Ctrl.ContextMenuStrip = contextMenuStripAddNew;
			PnlDay.Controls.Add(Ctrl);
			MListControlsForMonth.Add(Ctrl);
			// Set after Add; in a FlowLayoutPanel the child index is the display order.
			if(IndexToUse > -1) {
				PnlDay.Controls.SetChildIndex(Ctrl, IndexToUse);
			}
			Ctrl.MouseClick += new MouseEventHandler(pnlCellCtrl_MouseClick);
			Ctrl.MouseDoubleClick += new MouseEventHandler(pnlCellCtrl_MouseDoubleClick);
			Ctrl.MouseMove += new MouseEventHandler(pnlCellCtrl_MouseMove);
			Ctrl.MouseDown += new MouseEventHandler(pnlCellCtrl_MouseDown);
			AddExpandoButton(PnlDay, Ctrl);
		}

		/// <summary>
		/// Removes the control named by the item's EntryID from this flow panel and returns its
		/// former index, or -1 when it is absent.
		/// </summary>
		private int RemoveControlForItem(FlowLayoutPanel PnlDay, Object OutItem) {
			int NLocation = -1;
			AppointmentItem Appt = OutItem as AppointmentItem;
			TaskItem Ti = OutItem as TaskItem;
			Control[] Actrl = PnlDay.Controls.Find(Appt != null ? Appt.EntryID : Ti.EntryID, false);
			Control CtrlLabel = Actrl.Length > 0 ? Actrl[0] : null;
			if(CtrlLabel != null) {
				NLocation = PnlDay.Controls.GetChildIndex(CtrlLabel);
				PnlDay.Controls.RemoveAt(NLocation);
				MListControlsForMonth.Remove(CtrlLabel);
				// Drops the cell's expando button if only the day label remains.
				RemoveExpandoButton(PnlDay);
			}
			return NLocation;
		}

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Outlook event handlers
		///
		/////////////////////////////////////////////////////////////////////////////////////
		public delegate void DelegAddControlForItem(Object ItemAdded);

		/// <summary>
		/// BeginInvoke queues AddItemToCalendar on the form's thread and returns without waiting.
		/// </summary>
		protected void OnItemAdd(Object ItemAdded) {
			DelegAddControlForItem DaddControlForItem = new DelegAddControlForItem(AddItemToCalendar);
			this.BeginInvoke(DaddControlForItem, ItemAdded);
		}

		public delegate void DelegChangeControlForItem(Object ItemChanged);

		protected void OnItemChange(Object ItemChanged) {
			DelegChangeControlForItem DchangeControlForItem = new DelegChangeControlForItem(ChangeItemOnCalendar);
			this.BeginInvoke(DchangeControlForItem, ItemChanged);
		}

		public delegate void DelegRemoveControlForItem();

		/// <summary>
		/// ItemRemove carries no item, so the queued handler has to work out which control is
		/// stale.
		/// </summary>
		protected void OnItemRemove() {
			DelegRemoveControlForItem DremoveControlForItem = new DelegRemoveControlForItem(SomeItemRemovedFromCalendar);
			this.BeginInvoke(DremoveControlForItem);
		}

		/// <summary>
		/// Tries the last item the user worked with; if it is gone or now outside the grid its
		/// control goes, otherwise the first control whose item is missing or out of range is
		/// removed.
		/// </summary>
		protected void SomeItemRemovedFromCalendar() {
			// Find the test item if we can and keep searching until we find one not in the current view
			if(MEidLastItemWorkingWith != null) {
				Object ObjItem = null;
				try {
					// The ID is tried in the calendar store, then the tasks store; failing both
					// leaves null, meaning the item is gone.
					ObjItem = MNsMapi.GetItemFromID(MEidLastItemWorkingWith, MEidStoreCal);
				} catch {
					try {
						ObjItem = MNsMapi.GetItemFromID(MEidLastItemWorkingWith, MEidStoreTasks);
					} catch {
					}
				}
				if(ObjItem == null || !IsItemInCurrentlyDisplayedMonth(ObjItem)) {
					FindAndRemoveMissingItem(MEidLastItemWorkingWith);
					return;
				}
			}
			FindAndRemoveMissingItem(null);
		}

		/// <summary>
		/// Removes at most one control per call, one for each ItemRemove event. Without a matching
		/// name it checks controls in order, one GetItemFromID per control, until one fails or
		/// falls outside the grid.
		/// </summary>
		protected void FindAndRemoveMissingItem(String EidMissingItem) {
			Control CtrlTmp = null;
			if(EidMissingItem != null) {
				foreach(Control Ctrl in MListControlsForMonth) {
					if(EidMissingItem != null && Ctrl.Name == EidMissingItem) {
						CtrlTmp = Ctrl;
						break;
					}
				}
			}
			// Fallback scan; an item that cannot be fetched counts as removed.
			if(CtrlTmp == null) {
				foreach(Control Ctrl in MListControlsForMonth) {
					Object Objtmp = null;
					try {
						Objtmp = GetItemFromCtrl(Ctrl);
					} catch {
					}
					if(Objtmp == null || !IsItemInCurrentlyDisplayedMonth(Objtmp)) {
						CtrlTmp = Ctrl;
						break;
					}
				}
			}
			if(CtrlTmp != null) {
				Control Cp = CtrlTmp.Parent;
				if(Cp != null) {
					Cp.Controls.Remove(CtrlTmp);
					MListControlsForMonth.Remove(CtrlTmp);
					RemoveExpandoButton(Cp as FlowLayoutPanel);
				}
			}
		}

		/// <summary>
		/// Handles ItemChange: finds the item's current cell, if any, and updates it; any failure
		/// goes to CheckForOutlookClosed.
		/// </summary>
		protected void ChangeItemOnCalendar(Object ItemChanged) {
			try {
				FlowLayoutPanel FlpOld = ItemAlreadyAdded(ItemChanged);
				ChangeItemOnCalendar(ItemChanged, FlpOld);
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		/// <summary>
		/// Redraws a changed item unless the change is the echo of this form's own save.
		/// </summary>
		protected void ChangeItemOnCalendar(Object ItemChanged, FlowLayoutPanel FlpOld) {
			AppointmentItem Appt = ItemChanged as AppointmentItem;
			TaskItem Ti = ItemChanged as TaskItem;
			string StrEntryid = Appt != null ? Appt.EntryID : Ti.EntryID;

			// Ignore changes caused by ourselves
			if(MEntryidItemChanging == null || MEntryidItemChanging == "" || StrEntryid != MEntryidItemChanging) {			// Not us, refresh
				// The new cell comes from the item's new date; the old control is removed from the
				// old cell, or from the new cell when none was found.
				FlowLayoutPanel Flp = this.PanelFromItem(ItemChanged);
				if(Flp != null) {
					int NLocation = RemoveControlForItem(FlpOld != null ? FlpOld : Flp, ItemChanged);
					// The old position is kept only when the cell did not change; otherwise -1
					// appends to the end.
					AddControlForItem(Flp, ItemChanged, FlpOld == Flp ? NLocation : -1);
				} else if(FlpOld != null) {
					// Moved out of the grid: only its old control goes.
					RemoveControlForItem(FlpOld, ItemChanged);
				}
			} else {			// Us, ignore
				// Example: after a check toggle MCEventsLeft is 1; the first echo drops it to 0
				// and ends the suppression. A last change more than a second old also ends it.
				DateTime DtLastMod = Appt != null ? Appt.LastModificationTime : Ti.LastModificationTime;
				MCEventsLeft--;
				if(MCEventsLeft == 0 || (System.DateTime.Now - DtLastMod) > TimeSpan.FromSeconds(1)) {
					MCEventsLeft = 0;
					MEntryidItemChanging = null;
				}
			}
		}

		/// <summary>
		/// Debounces task check changes: each change restarts a 400 ms timer, so quick toggles of
		/// one box lead to one comparison and at most one save.
		/// </summary>
		public void TaskCheckStateChanged(CheckBox CbCntrl) {
			try {
				String StrEidItem = CbCntrl.Name;
				TaskItem Ti = MNsMapi.GetItemFromID(StrEidItem, MEidStoreTasks) as TaskItem;
				if(Ti != null) {
					// The Outlook fetch above only confirms the ID is a task; a failure goes to
					// CheckForOutlookClosed and nothing is scheduled.
					if(MTimerTaskCheck != null) {
						MTimerTaskCheck.Stop();
						// Another task's box still waiting is saved now, so it isn't dropped.
						if(MCbTaskCheck != null && MCbTaskCheck != CbCntrl) {
							TaskCheckTimerEventProcessor(null, null);
						}
					} else {
						MTimerTaskCheck = new Timer();
						MTimerTaskCheck.Tick += new EventHandler(TaskCheckTimerEventProcessor);
						// Created on first use and reused afterwards.
						MTimerTaskCheck.Interval = 400;			// Enough time for us to finish multiple checks
					}
					MCbTaskCheck = CbCntrl;
					MTimerTaskCheck.Start();
				}
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		/// <summary>
		/// Adds one 18×18 button at the bottom-right of the cell's outer Panel, anchored so it
		/// stays in that corner; returns at once if the panel already has a button.
		/// </summary>
		protected void AddExpandoButton(FlowLayoutPanel PnlDay, Control Cntrl) {
			// See if there is already an expando button
			Button Btntmp = null;
			Panel PnlOuter = (Panel)PnlDay.Parent;
			foreach(Control Ctrl in PnlOuter.Controls) {
				Btntmp = Ctrl as Button;
				if(Btntmp != null) {
					return;
				}
			}
			Btntmp = new Button();
			PnlOuter.Controls.Add(Btntmp);
			Btntmp.Width = 18;
			Btntmp.Height = 18;
			Btntmp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// Placed from the outer panel's current size; the anchor keeps it in place as the cell
			// resizes.
			Btntmp.Location = new Point(PnlOuter.Width - Btntmp.Width, PnlOuter.Height - Btntmp.Height);

			// Button's standard font isn't so good for this
			Btntmp.Font = new Font(Btntmp.Font.FontFamily, 20, GraphicsUnit.Pixel);

			Btntmp.BackgroundImage = Resources.DoubleDown;
			Btntmp.BackgroundImageLayout = ImageLayout.Stretch;
			Btntmp.TextAlign = ContentAlignment.TopCenter;
			Btntmp.MouseClick += new MouseEventHandler(btnExpando_MouseClick);
			// Drawn above the flow panel that covers the cell.
			Btntmp.BringToFront();
			toolTipButtons.SetToolTip(Btntmp, "Expand this day");
		}

		/// <summary>
		/// Removes the button from the outer Panel once the flow panel holds one control or none,
		/// which after a removal means just the day-number label.
		/// </summary>
		protected void RemoveExpandoButton(FlowLayoutPanel PnlDay) {
			if(PnlDay.Controls.Count <= 1) {			// If only one left, it's our Expand button - would be zero if we've just removed the last item one
				Panel PnlOuter = PnlDay.Parent as Panel;
				if(PnlOuter != null) {
					Button ButtonExpando = null;
					foreach(Control Ctrl in PnlOuter.Controls) {
						ButtonExpando = Ctrl as Button;
						if(ButtonExpando != null) {
							break;
						}
					}
					if(ButtonExpando != null) {
						PnlOuter.Controls.Remove(ButtonExpando);
					}
				}
			}
		}

		/// <summary>
		/// A null e comes from the menu and skips the mouse filter; otherwise only a left click
		/// counts. Nothing happens while disabled or after an unanswered Outlook failure.
		/// </summary>
		public void OpenItemFromCtrl(Control Ctrl, MouseEventArgs e) {
			if(MBDisabled || MBCheckedForOutlookClosed) {
				return;
			}
			CheckBox CbCntrl = Ctrl as CheckBox;
			// The first 13 pixels of a task CheckBox are the box itself, so a click there only
			// toggles completion.
			if(e == null || (e.Button == MouseButtons.Left && (CbCntrl == null || e.X > 13))) {
				if(CbCntrl != null && e != null) {
					// A click on a CheckBox's text has already toggled it; flipping it back starts
					// a second change inside the 400 ms debounce. The saved comparison then finds
					// the state unchanged and nothing is saved.
					CbCntrl.Checked = !CbCntrl.Checked;			// To get around do-nothing recursion trap
				}
				if(!MBCheckedForOutlookClosed) {
					try {
						Object ObjItem = GetItemFromCtrl(Ctrl);
						TaskItem Ti = ObjItem as TaskItem;
						if(Ti != null) {
							Ti.Display();
						} else {
							AppointmentItem Appt = ObjItem as AppointmentItem;
							if(Appt != null) {
								Appt.Display();
							}
						}
						// Remembered so a later ItemRemove for this item can be matched quickly.
						MEidLastItemWorkingWith = Ctrl.Name;
					} catch(Exception Exc) {
						CheckForOutlookClosed(Exc);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same click filter as OpenItemFromCtrl.
		/// </summary>
		public void DeleteItemFromCtrl(Control Ctrl, MouseEventArgs e) {
			CheckBox CbCntrl = Ctrl as CheckBox;
			if(e == null || (e.Button == MouseButtons.Left && (CbCntrl == null || e.X > 13))) {
				try {
					Object ObjItem = GetItemFromCtrl(Ctrl);
					TaskItem Ti = ObjItem as TaskItem;
					if(Ti != null) {
						Ti.Delete();
					} else {
						AppointmentItem Appt = ObjItem as AppointmentItem;
						if(Appt != null) {
							Appt.Delete();
						}
					}
					// Set after Delete; the removal handler is queued by BeginInvoke and runs
					// after this method returns, so it already sees this ID.
					MEidLastItemWorkingWith = Ctrl.Name;
				} catch(Exception Exc) {
					CheckForOutlookClosed(Exc);
				}
			}
		}

		/// <summary>
		/// Opens the day view for the date, reusing one form for all days.
		/// </summary>
		protected void OpenExpandoDay(DateTime DtClicked, FlowLayoutPanel FlpSender) {
			if(!MBDisabled) {
				if(MFormExpandoDay == null) {
					MFormExpandoDay = new ExpandoDayForm(this, this.contextMenuStripAddNew);
				}
				MFormExpandoDay.Open(DtClicked, FlpSender);
			}
		}

		/// <summary>
		/// Observers added here are notified each time a new item is displayed from the context
		/// menu.
		/// </summary>
		public void AddCalEventsObserver(ICalEventsObserver Caleventsobserver) {
			MListCaleventsobserver.Add(Caleventsobserver);
		}

		public void RemoveCalEventsObserver(ICalEventsObserver Caleventsobserver) {
			MListCaleventsobserver.Remove(Caleventsobserver);
		}

		/// <summary>
		/// Called after each new note, appointment or task is displayed.
		/// </summary>
		protected void OnOpeningItem() {
			foreach(ICalEventsObserver Cob in MListCaleventsobserver) {
				Cob.OnOpeningItem();
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// UI state
		///
		/////////////////////////////////////////////////////////////////////////////////////

		protected void SaveWindowPosition() {
			// Stores the window position under the current user's registry key, for
			// PositionWindowTimerEventProcessor to restore.
			string StrRegPath = "Software\\Syvorix\\Calendar\\WindowPos";
			Microsoft.Win32.RegistryKey Regkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(StrRegPath);
			// Position and size are saved only when both corners are non-negative and both sides
			// exceed 200, so a minimized window, which reports negative coordinates, keeps the
			// last good values.
			if(this.Left >= 0 && this.Top >= 0 && this.Width > 200 && this.Height > 200) {
				Regkey.SetValue("Left", this.Left);
				Regkey.SetValue("Top", this.Top);
				Regkey.SetValue("Width", this.Width);
				Regkey.SetValue("Height", this.Height);
			}
			Regkey.Close();
		}

		/// <summary>
		/// Turns off navigation and the context menu, shows a fixed month, then sets MBDisabled,
		/// which the item handlers check.
		/// </summary>
		public void DisableApp() {
			buttonLastMonth.Enabled = false;
			buttonNextMonth.Enabled = false;
			buttonYearDown.Enabled = false;
			buttonYearUp.Enabled = false;
			contextMenuStripAddNew.Enabled = false;
			GoToDate(new DateTime(2017, 12, 1));
			MBDisabled = true;
		}

		/// <summary>
		/// Re-enables the controls and returns to the current month.
		/// </summary>
		public void EnableApp() {
			buttonLastMonth.Enabled = true;
			buttonNextMonth.Enabled = true;
			buttonYearDown.Enabled = true;
			buttonYearUp.Enabled = true;
			contextMenuStripAddNew.Enabled = true;
			GoToDate(DateTime.Now);
			MBDisabled = false;
		}

		public void GoToWeb(GoToWebPage Gtw) {
			GoToWeb(Gtw, false);
		}

		/// <summary>
		/// Builds a page address from the enum and opens it with Process.Start; BDelay keeps the
		/// wait cursor for another 1.5 s.
		/// </summary>
		public void GoToWeb(GoToWebPage Gtw, bool BDelay) {
			string StrPage = "http://syvorix.com/";
			switch(Gtw) {
				case GoToWebPage.GtwPcalReg:
					StrPage += "pcal-register.html";
					break;
				case GoToWebPage.GtwPcal:
					StrPage += "pcal.html";
					break;
				case GoToWebPage.GtwSupport:
					StrPage += "contact.html";
					break;
			}
			// The WaitCursor object is disposed when the block ends.
			using(new WaitCursor(true)) {
				System.Diagnostics.Process.Start(StrPage);
				if(BDelay) {
					System.Threading.Thread.Sleep(1500);
				}
			}
		}

		/// <summary>
		/// Runs once per process. It first applies a stored "disabled version" flag. It queries for
		/// a newer version when this is the first run or more than 7 × 24 × 3600 = 604800 seconds
		/// have passed since the last query, then offers the download page.
		/// </summary>
		public void TryVersionCheck() {
			DateTime DtStart = new DateTime(2018, 1, 12, 0, 0, 0);
			bool BNewerVersion = false;
			int NMajorVerAvail = 0;
			int NMinorVerAvail = 0;

			if(MBDidVersionCheck) {			// Only do the version check one time per app run
				return;
			}
			MBDidVersionCheck = true;

			// Applied from the stored flag before any query, so a disabled version shuts down even
			// when no query is due.
			CheckDisabledVer();

			int NFirstRun = Settings.NGetOpt("FirstRun");
			DateTime DtLastVerCheck = Settings.DttmGetOptBase("LastVerCheck", DtStart);
			int NSecondsSinceLastCheck = (int)(System.DateTime.Now - DtLastVerCheck).TotalSeconds;
			// LastVerCheck falls back to a fixed default when none has been stored.
			if(NFirstRun == 0 || NSecondsSinceLastCheck > 7 * 24 * 3600) {			// Check once/week
				bool BDisabled = false;
				// The first query after install uses the first-run mode; later ones use the normal
				// mode.
				BNewerVersion = VersionCheck.NewVersionAvail(NFirstRun > 0 ? VersionCheckMode.VcmNormal : VersionCheckMode.VcmFirst, out NMajorVerAvail, out NMinorVerAvail, out BDisabled);
				if(BDisabled) {
					Settings.NSetOpt("DisabledVer", 1);
					CheckDisabledVer();
				} else {
					Settings.NSetOpt("DisabledVer", 0);
				}
				// Set after the first query, so the first-run mode is used once.
				Settings.NSetOpt("FirstRun", 1);				// First version check only for installed version
				Settings.DttmSetOptBase("LastVerCheck", System.DateTime.Now, DtStart);
			}
			if(BNewerVersion) {
				if(MessageBox.Show("There is a newer version of the Syvorix Folder Master for Outlook available (" + NMajorVerAvail + "." + NMinorVerAvail + ").\r\n\r\nWould you like to go to the website now?", "Newer Version Available", MessageBoxButtons.OKCancel) == DialogResult.OK) {
					GoToWeb(GoToWebPage.GtwPcal, true);
				}
			}
		}

		/// <summary>
		/// A non-zero DisabledVer setting disables the app and offers the download page.
		/// </summary>
		protected void CheckDisabledVer() {
			if(Settings.NGetOpt("DisabledVer") != 0) {
				DisableApp();
				if(MessageBox.Show("This version of the Syvorix Folder Master for Outlook is no longer supported.  Would you like to download a new version?", "Version Not Supported", MessageBoxButtons.OKCancel) == DialogResult.OK) {
					GoToWeb(GoToWebPage.GtwPcal, true);
				}
			}
		}

		public void ShowHelpDlg() {
			HelpDlg Hdlg = new HelpDlg(this);
			Hdlg.ShowDialog();
		}
		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Settings
		///
		/////////////////////////////////////////////////////////////////////////////////////
		private string SetupAppdataLocalFolder() {
			// Appends a subfolder to the local application data path and creates it;
			// CreateDirectory does nothing when it already exists. An empty base path is returned
			// unchanged.
			string StrFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if(StrFolder.Length > 0) {
				if(StrFolder[StrFolder.Length - 1] != '\\') {
					StrFolder = StrFolder + '\\';
				}
				StrFolder = StrFolder + "Syvorix";
				System.IO.Directory.CreateDirectory(StrFolder);
			}
			return StrFolder;
		}

		/// <summary>
		/// Gives "major.minor" from VersionCheck.GetVersion, for the log header.
		/// </summary>
		protected string VersionString() {
			int NMajorVer, NMinorVer;
			VersionCheck.GetVersion(out NMajorVer, out NMinorVer);
			return "" + NMajorVer + "." + NMinorVer;
		}

		public MAPIFolder GetCalFolder() {
			return MMfoldCal;
		}

		public void SetCalFolder(MAPIFolder MfoldCal) {
			MMfoldCal = MfoldCal;
		}

		/// <summary>
		/// The store ID is kept with the folder so later GetItemFromID calls for its items can pass
		/// it.
		/// </summary>
		public void SetCalFolderEid(String StrFoldEid, String StrStoreEid) {
			MMfoldCal = MNsMapi.GetFolderFromID(StrFoldEid, StrStoreEid);
			MEidStoreCal = StrStoreEid;
		}

		public MAPIFolder GetTasksFolder() {
			return MMfoldTasks;
		}

		public void SetTasksFolder(MAPIFolder MfoldTasks) {
			MMfoldTasks = MfoldTasks;
		}

		public void SetTasksFolderEid(String StrFoldEid, String StrStoreEid) {
			MMfoldTasks = MNsMapi.GetFolderFromID(StrFoldEid, StrStoreEid);
			MEidStoreTasks = StrStoreEid;
		}

		public Microsoft.Office.Interop.Outlook.NameSpace GetNameSpace() {
			return MNsMapi;
		}

		/// <summary>
		/// Restores the saved calendar and tasks folders; an empty ID or store ID leaves that
		/// folder null, so the default is used. A failure is only logged, and a folder set before
		/// it stays set.
		/// </summary>
		private void LoadSettings() {
			try {
				string StrCalEid = Settings.StrGetOpt("CalEid");
				string StrCalStoreEid = Settings.StrGetOpt("CalStoreEid");
				string StrTaskEid = Settings.StrGetOpt("TasksEid");
				string StrTaskStoreEid = Settings.StrGetOpt("TasksStoreEid");

				// Both IDs are needed for GetFolderFromID.
				if(StrCalEid != "" && StrCalStoreEid != "") {
					MMfoldCal = MNsMapi.GetFolderFromID(StrCalEid, StrCalStoreEid);
					MEidStoreCal = StrCalStoreEid;
				}
				if(StrTaskEid != "" && StrTaskStoreEid != "") {
					MMfoldTasks = MNsMapi.GetFolderFromID(StrTaskEid, StrTaskStoreEid);
					MEidStoreTasks = StrTaskStoreEid;
				}
			} catch(Exception Exc) {
				DbgLog.Log(DbgLog.LogLevel.LoglevNormal, "Exception trying to get folder - cal is " + (MMfoldCal != null ? "present" : "not present") + ", and exc message is " + Exc.Message + ".");
			}
		}
		/// <summary>
		/// Saves the EntryID and StoreID of both chosen folders.
		/// </summary>
		private void SaveSettings() {
			Settings.StrSetOpt("CalEid", MMfoldCal.EntryID);
			Settings.StrSetOpt("CalStoreEid", MMfoldCal.StoreID);
			Settings.StrSetOpt("TasksEid", MMfoldTasks.EntryID);
			Settings.StrSetOpt("TasksStoreEid", MMfoldTasks.StoreID);
		}

		/// <summary>
		/// Returns the chosen folder for the item type or, when none is set, the default one,
		/// storing it and its store ID on first use.
		/// </summary>
		public MAPIFolder GetFolderForItemType(OlItemType ItemtypeFold) {
			MAPIFolder Fold = ItemtypeFold == OlItemType.olAppointmentItem ? MMfoldCal : MMfoldTasks;
			if(Fold == null) {
				Fold = MNsMapi.GetDefaultFolder(ItemtypeFold == OlItemType.olAppointmentItem ? OlDefaultFolders.olFolderCalendar : OlDefaultFolders.olFolderTasks);
			}
			if(ItemtypeFold == OlItemType.olAppointmentItem) {
				if(MMfoldCal == null) {
					MMfoldCal = Fold;
					MEidStoreCal = MMfoldCal.StoreID;
				}
			} else {
				if(MMfoldTasks == null) {
					MMfoldTasks = Fold;
					MEidStoreTasks = MMfoldTasks.StoreID;
				}
			}
			return Fold;
		}

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Misc utilities
		///
		/////////////////////////////////////////////////////////////////////////////////////
		protected object GetItemFromCtrl(Control Ctl) {
			bool BTasks = Ctl as CheckBox != null;
			return MNsMapi.GetItemFromID(Ctl.Name, BTasks ? MEidStoreTasks : MEidStoreCal);
		}

		/////////////////////////////////////////////////////////////////////////////////////
		///
		/// Event handlers
		///
		/////////////////////////////////////////////////////////////////////////////////////
		private void InitOutlookTimerEventProcessor(Object myObject, EventArgs myEventArgs) {
			// Stopped before InitOutlook so a long connection attempt is not entered again by
			// later ticks; InitOutlook re-arms the timer itself when it needs another call.
			MTimerInitOutlook.Stop();
			InitOutlook();
		}
		/// <summary>
		/// Restores the saved position and size once, then stops its timer; values that are missing
		/// are left as they are.
		/// </summary>
		private void PositionWindowTimerEventProcessor(Object myObject, EventArgs myEventArgs) {
			string StrRegPath = "Software\\Syvorix\\Calendar\\WindowPos";
			Microsoft.Win32.RegistryKey Regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StrRegPath);
			if(Regkey != null) {
				Object ObjLeft = Regkey.GetValue("Left");
				Object ObjTop = Regkey.GetValue("Top");
				Object ObjWidth = Regkey.GetValue("Width");
				Object ObjHeight = Regkey.GetValue("Height");
				if(ObjLeft != null && ObjTop != null) {
					this.Location = new Point(Convert.ToInt32(ObjLeft), Convert.ToInt32(ObjTop));
				}
				if(ObjWidth != null && ObjHeight != null) {
					this.Size = new Size(Convert.ToInt32(ObjWidth), Convert.ToInt32(ObjHeight));
				}
				Regkey.Close();
			}
			MTimerPositionWindow.Stop();
		}

		/// <summary>
		/// Writes the pending CheckBox's state to its task if it differs from Outlook. The save is
		/// marked as the form's own with one expected event, so ChangeItemOnCalendar does not
		/// redraw it. It is also called directly to flush a different box's pending change.
		/// </summary>
		private void TaskCheckTimerEventProcessor(Object myObject, EventArgs myEventArgs) {
			MTimerTaskCheck.Stop();

			CheckBox CbCntrl = MCbTaskCheck;
			String StrEidItem = CbCntrl.Name;
			TaskItem Ti = MNsMapi.GetItemFromID(StrEidItem, MEidStoreTasks) as TaskItem;
			bool BChecked = Ti.Status == OlTaskStatus.olTaskComplete;
			if(BChecked != CbCntrl.Checked) {
				// Unchecking always sets "not started", whatever status the task had before
				// completion.
				Ti.Status = CbCntrl.Checked ? OlTaskStatus.olTaskComplete : OlTaskStatus.olTaskNotStarted;
				// Set before Save so the ItemChange the save raises is recognised.
				MEntryidItemChanging = Ti.EntryID;
				MCEventsLeft = 1;				// Should be just one event
				if(!MBDisabled) {
					Ti.Save();
				}
			}
			MEidLastItemWorkingWith = StrEidItem;
			MCbTaskCheck = null;
		}

		/// <summary>
		/// Sizes every cell to the table's current column widths and row heights; it is queued from
		/// the table's Layout event. Headers get row 0's height minus 1, flow panels fill their
		/// cell, and item controls get the cell width minus 8 for the first (day label) and minus 2
		/// for the rest.
		/// </summary>
		protected void RelayoutTableChildren() {
			int NCol, NRow;
			int NHeightLabelAdj = tableLayoutPanelCal.GetRowHeights()[0] - 1;

			// Skipped for a table under 200×100.
			if(tableLayoutPanelCal.Width < 200 || tableLayoutPanelCal.Height < 100) {			// Can get wacko heights and widths as we get being minimized
				return;
			}

			// More than 10 seconds since the last panel resize refills the budget to
			// MNPnlUberResizeInitial.
			if((System.DateTime.Now - MDtLastPnlUberResize).TotalSeconds > 10) {
				MNPnlUberResizeLeft = MNPnlUberResizeInitial;
			}
			for(NRow = 0; NRow < tableLayoutPanelCal.RowCount; NRow++) {
				for(NCol = 0; NCol < tableLayoutPanelCal.ColumnCount; NCol++) {
					Control Cntrl = tableLayoutPanelCal.GetControlFromPosition(NCol, NRow);
					Panel Pnl = Cntrl as Panel;
					FlowLayoutPanel Flp = Pnl != null ? GetFlowLayoutPanel(Pnl) : null;
					Size SzTD = new Size(tableLayoutPanelCal.GetColumnWidths()[NCol], tableLayoutPanelCal.GetRowHeights()[NRow]);
					Label Lbl = Cntrl as Label;
					if(Lbl != null) {
						Lbl.Height = NHeightLabelAdj;
					} else if(Flp != null) {
						bool BNotFirst = false;

						Flp.Width = SzTD.Width;
						Flp.Height = SzTD.Height - 1;

						// An outer panel grows only when its cell is more than 1 px taller and
						// budget remains, so at most 100 panel resizes happen in any burst of
						// layout passes less than 10 seconds apart.
						if(MNPnlUberResizeLeft > 0 && SzTD.Height - Pnl.Height > 1) {
							Pnl.Height = SzTD.Height - 1;
							MNPnlUberResizeLeft--;
							MDtLastPnlUberResize = System.DateTime.Now;
						}

						foreach(Control CntrlInner in Flp.Controls) {
							// BNotFirst is false only for the first control, the day-number label.
							CntrlInner.Size = new Size(SzTD.Width - (BNotFirst ? 2 : 8), CntrlInner.Size.Height);
							BNotFirst = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Previous month.
		/// </summary>
		private void buttonLastMonth_Click(Object sender, EventArgs e) {
			// MDtCal is always the first of a month, so AddMonths and AddYears here never land on
			// a clamped day.
			GoToDate(MDtCal.AddMonths(-1));
		}

		/// <summary>
		/// Next month
		/// </summary>
		private void buttonNextMonth_Click(Object sender, EventArgs e) {
			GoToDate(MDtCal.AddMonths(1));
		}

		/// <summary>
		/// Next year
		/// </summary>
		private void buttonYearUp_Click(Object sender, EventArgs e) {
			GoToDate(MDtCal.AddYears(1));
		}

		/// <summary>
		/// Last year
		/// </summary>
		private void buttonYearDown_Click(Object sender, EventArgs e) {
			GoToDate(MDtCal.AddYears(-1));
		}

		/// <summary>
		/// User double-clicked on a day cell, open the view for that day
		/// </summary>
		protected void pnlCell_MouseDoubleClick(object sender, MouseEventArgs e) {
			DateTime DtClicked = DateFromClick(sender);
			FlowLayoutPanel FlpSender = sender as FlowLayoutPanel;
			if(FlpSender == null) {
				FlpSender = ((Control)sender).Parent as FlowLayoutPanel;
			}
			OpenExpandoDay(DtClicked, FlpSender);
		}

		/// <summary>
		/// Accepts only data with the custom item format. KeyState bit 8 is the Ctrl key, which
		/// asks for a copy when the source allows it; otherwise the item is moved.
		/// </summary>
		protected void pnlCell_DragEnterOver(object sender, DragEventArgs Dea) {
			if(Dea.Data.GetDataPresent("SyvorixOutlookItem")) {
				// Ctrl held and copy allowed gives Copy.
				if((Dea.KeyState & 8) == 8 && (Dea.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy) {
					Dea.Effect = DragDropEffects.Copy;
				} else {
					Dea.Effect = DragDropEffects.Move;
				}
			} else {
				Dea.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Reads the dragged EntryID, fetches the item from the calendar store or else the tasks
		/// store, copies it when the drop is a copy, and moves the item or its copy to the drop
		/// cell's date.
		/// </summary>
		protected void pnlCell_DragDrop(object sender, DragEventArgs Dea) {
			if(!MBDisabled) {
				String StrEntryid = Dea.Data.GetData("SyvorixOutlookItem").ToString();
				Object ObjItem;
				try {							// Right call for appointments
					ObjItem = MNsMapi.GetItemFromID(StrEntryid, MEidStoreCal);
				} catch {						// Right call for tasks
					ObjItem = MNsMapi.GetItemFromID(StrEntryid, MEidStoreTasks);
				}
				FlowLayoutPanel Flp = sender as FlowLayoutPanel;
				Panel Pnl = Flp != null ? Flp.Parent as Panel : null;
				int Col = tableLayoutPanelCal.GetColumn(Pnl);
				int Row = tableLayoutPanelCal.GetRow(Pnl);
				DateTime DtNew = DateFromColRow(Col, Row);
				AppointmentItem Appt = ObjItem as AppointmentItem;
				TaskItem Ti = ObjItem as TaskItem;
				// A copy is made first, so the original keeps its date and only the copy moves.
				if(Dea.Effect == DragDropEffects.Copy) {
					if(Appt != null) {
						Appt = Appt.Copy() as AppointmentItem;
					} else if(Ti != null) {
						Ti = Ti.Copy() as TaskItem;
					}
				}
				MoveItemToDay(Appt != null ? (Object)Appt : Ti, DtNew);
			}
		}

		/// <summary>
		/// Moves an item to another day, keeping its time of day, and saves it.
		/// </summary>
		public void MoveItemToDay(Object ObjItem, DateTime DtNew) {
			// Moves an appointment or task to DtNew's date and saves it; the save raises
			// ItemChange, which redraws the control in its new cell.
			AppointmentItem Appt = ObjItem as AppointmentItem;
			TaskItem Ti = ObjItem as TaskItem;
			if(Appt != null) {
				// Example: an appointment from 9:00 to 10:30 keeps 9:00 on the new day, and the
				// same shift applied to End keeps 10:30, so its length is unchanged.
				DateTime DtNewStart = new DateTime(DtNew.Year, DtNew.Month, DtNew.Day, Appt.Start.Hour, Appt.Start.Minute, Appt.Start.Second);
				TimeSpan TsDiff = DtNewStart - Appt.Start;
				DateTime DtNewEnd = Appt.End + TsDiff;
				Appt.Start = DtNewStart;
				Appt.End = DtNewEnd;
				Appt.Save();
			} else if(Ti != null) {
				// Completed tasks move their completion date, others their due date, keeping the
				// time of day.
				DateTime DtCur = Ti.Status == OlTaskStatus.olTaskComplete ? Ti.DateCompleted : Ti.DueDate;
				DateTime DtNewTask = new DateTime(DtNew.Year, DtNew.Month, DtNew.Day, DtCur.Hour, DtCur.Minute, DtCur.Second);
				if(Ti.Status == OlTaskStatus.olTaskComplete) {
					Ti.DateCompleted = DtNewTask;
				} else {
					Ti.DueDate = DtNewTask;
				}
				Ti.Save();
			}
		}

		/// <summary>
		/// DateFromClick resolves the button through its parent Panel; the Panel's flow panel is
		/// then handed to the day view.
		/// </summary>
		protected void btnExpando_MouseClick(object sender, MouseEventArgs e) {
			DateTime DtClicked = DateFromClick(sender);
			Button BtnExpando = sender as Button;
			if(BtnExpando != null) {
				FlowLayoutPanel Flp = null;
				Panel Pnl = BtnExpando.Parent as Panel;
				foreach(Control Ctrl in Pnl.Controls) {
					Flp = Ctrl as FlowLayoutPanel;
					if(Flp != null) {
						break;
					}
				}
				if(Flp != null) {
					OpenExpandoDay(DtClicked, Flp);
				}
			}
		}

		/// <summary>
		/// Keeps the table the same distance from the form's edges once the margins are known.
		/// </summary>
		private void SyvorixCalendar_Layout(object sender, LayoutEventArgs e) {
			if(MWidthTableDiff != -1 && MHeightTableDiff != -1) {
				tableLayoutPanelCal.Size = new Size(this.Width - MWidthTableDiff, this.Height - MHeightTableDiff);
			}
		}

		public delegate void DelegRelayoutTableChildren();
		/// <summary>
		/// Queued with BeginInvoke so RelayoutTableChildren runs after the current layout pass
		/// rather than inside it.
		/// </summary>
		private void tableLayoutPanelCal_Layout(object sender, LayoutEventArgs e) {
			if(MWidthTableDiff != -1 && MHeightTableDiff != -1) {
				DelegRelayoutTableChildren Drtc = new DelegRelayoutTableChildren(RelayoutTableChildren);
				this.BeginInvoke(Drtc);
			}
		}

		/// <summary>
		/// Outlook tasks only - user has checked or unchecked a task, update the task item accordingly.
		/// </summary>
		protected void CbCntrl_CheckStateChanged(Object sender, EventArgs e) {
			// Only task CheckBoxes subscribe to this handler.
			CheckBox CbCntrl = (CheckBox)sender;
			this.TaskCheckStateChanged(CbCntrl);
		}

		/// <summary>
		/// SourceControl is the control that was right-clicked; passing a null e skips the mouse
		/// filter.
		/// </summary>
		private void openItemToolStripMenuItem_Click(object sender, EventArgs e) {
			ToolStripMenuItem TsmiSender = sender as ToolStripMenuItem;
			ContextMenuStrip Cms = (TsmiSender.Owner as ContextMenuStrip);
			Control Ctrl = Cms.SourceControl;
			OpenItemFromCtrl(Ctrl, null);
		}

		private void deleteItemToolStripMenuItem_Click(object sender, EventArgs e) {
			ToolStripMenuItem TsmiSender = sender as ToolStripMenuItem;
			ContextMenuStrip Cms = (TsmiSender.Owner as ContextMenuStrip);
			Control Ctrl = Cms.SourceControl;
			DeleteItemFromCtrl(Ctrl, null);
		}

		/// <summary>
		/// User clicked on an entry, open that entry's item
		/// </summary>
		protected void pnlCellCtrl_MouseClick(object sender, MouseEventArgs e) {
			// Each click on an item clears the failure flag so the open is tried again, then
			// caches the clipboard for a possible double click.
			Control Ctrl = sender as Control;
			if(Ctrl != null) {
				MBCheckedForOutlookClosed = false; // Getting the item clears this if it fails and clears it again
				OpenItemFromCtrl(Ctrl, e);
				// Save clipboard contents initially so that if we get a double-click we can clear cliboard of the edit-control edit done
				// in following couple of lines
				this.MIdoClipboardCache = Clipboard.GetDataObject();
				this.MStrClipboardCache = MIdoClipboardCache != null ? (String)MIdoClipboardCache.GetData(DataFormats.Text) : null;
				if(MIdoClipboardCache != null) {
					this.MStrClipboardFormats = MIdoClipboardCache.GetFormats();
				}
			}
		}

		/// <summary>
		/// Get rid of any clipboard effects from double-clicking on entry label, which causes clipboard to contain entry - restore
		/// the clipboard text saved before the click.
		/// </summary>
		protected void pnlCellCtrl_MouseDoubleClick(object sender, MouseEventArgs e) {
			if(this.MStrClipboardCache != null) {
				Clipboard.SetText(this.MStrClipboardCache);
			}
			this.MStrClipboardCache = null;			// Don't need it anymore
		}

		/// <summary>
		/// User dragging a calendar item - tell OS of a command to drag (which causes dragdrop events to think there's an item)
		/// </summary>
		protected void pnlCellCtrl_MouseMove(object sender, MouseEventArgs e) {
			// Starts a drag once the left button has moved more than 10 px from where it was
			// pressed on the same control.
			Control Ctrl = sender as Control;
			try {
				if(Ctrl != null && Ctrl == MCtrlMouseDown && e.Button == MouseButtons.Left) {
					int NDx = Math.Abs(e.X - MPointMouseDown.X);
					int NDy = Math.Abs(e.Y - MPointMouseDown.Y);
					if(NDx > 10 || NDy > 10) {
						// Fetching first sends a stale item's exception to CheckForOutlookClosed
						// before any drag begins.
						GetItemFromCtrl(Ctrl);
						DataObject Dob = new DataObject();
						if(!MBDisabled) {
							Dob.SetData("SyvorixOutlookItem", Ctrl.Name);
							Ctrl.DoDragDrop(Dob, DragDropEffects.Copy | DragDropEffects.Move);
						}
						// Cleared so one press starts at most one drag.
						MCtrlMouseDown = null;
					}
				}
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		/// <summary>
		/// User holding down mouse on entry - may be an initial click with no drag, or may be a drag, track the start point early as we can.
		/// </summary>
		protected void pnlCellCtrl_MouseDown(object sender, MouseEventArgs e) {
			// Recorded on every press; MouseMove measures the drag distance from here.
			MCtrlMouseDown = sender as Control;
			MPointMouseDown = new Point(e.X, e.Y);
		}

		/// <summary>
		/// A note is an all-day, free appointment with no reminder on the clicked day; it is
		/// displayed, its inspector activated, and the observers told.
		/// </summary>
		private void newNoteToolStripMenuItem_Click(object sender, EventArgs e) {
			if(MBDisabled) {
				return;
			}
			try {
				DateTime DtNew = DateFromClick(sender);
				// Uses the chosen calendar folder set by LoadSettings or GetFolderForItemType.
				AppointmentItem Appt = (AppointmentItem)MMfoldCal.Items.Add(OlItemType.olAppointmentItem);
				Appt.Start = DtNew;
				Appt.AllDayEvent = true;
				Appt.BusyStatus = OlBusyStatus.olFree;
				Appt.ReminderSet = false;
				Appt.Display();
				Inspector Insp = MOutapp.ActiveInspector();
				if(Insp != null) {
					Insp.Activate();
				}
				this.OnOpeningItem();
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		private void newAppointmentToolStripMenuItem_Click(object sender, EventArgs e) {
			if(MBDisabled) {
				return;
			}
			try {
				DateTime DtNew = DateFromClick(sender);
				AppointmentItem Appt = (AppointmentItem)MMfoldCal.Items.Add(OlItemType.olAppointmentItem);
				// Cell dates are at midnight, so a grid cell gives an 8:00 start.
				DtNew = DtNew.AddHours(8);
				Appt.Start = DtNew;
				Appt.AllDayEvent = false;
				Appt.Display();
				Inspector Insp = MOutapp.ActiveInspector();
				if(Insp != null) {
					Insp.Activate();
				}
				this.OnOpeningItem();
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		private void newTaskToolStripMenuItem_Click(object sender, EventArgs e) {
			if(MBDisabled) {
				return;
			}
			try {
				DateTime DtNew = DateFromClick(sender);
				TaskItem Ti = (TaskItem)MMfoldTasks.Items.Add(OlItemType.olTaskItem);
				// The task is due on the clicked day.
				Ti.DueDate = DtNew;
				Ti.Display();
				Inspector Insp = MOutapp.ActiveInspector();
				if(Insp != null) {
					Insp.Activate();
				}
				this.OnOpeningItem();
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}

		/// <summary>
		/// Open, Delete and Duplicate are enabled only when the menu opened on an item control,
		/// whose Name is its EntryID; day labels and cells have empty names. Indices follow the
		/// AddRange order in InitializeComponent.
		/// </summary>
		private void contextMenuStripAddNew_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			ContextMenuStrip Cms = (ContextMenuStrip)sender;
			CheckBox CbSender = Cms.SourceControl as CheckBox;
			Label Lbl = Cms.SourceControl as Label;
			bool BClickedOnItem = (CbSender != null && CbSender.Name != "") || (Lbl != null && Lbl.Name != "");
			Cms.Items[0].Enabled = BClickedOnItem;		// Open
			Cms.Items[1].Enabled = BClickedOnItem;		// Delete
			Cms.Items[2].Enabled = BClickedOnItem;		// Duplicate
		}

		/// <summary>
		/// Fetches the right-clicked control's item and hands it to DuplicateItemForm.
		/// </summary>
		private void duplicateItemOnMultipleDaysToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				if(MBDisabled) {
					return;
				}
				DuplicateItemForm Dif = new DuplicateItemForm(this, MOutapp);
				ToolStripMenuItem TsmiSender = sender as ToolStripMenuItem;
				ContextMenuStrip Cms = (TsmiSender.Owner as ContextMenuStrip);
				Control Ctrl = Cms.SourceControl;
				Object ObjItem = GetItemFromCtrl(Ctrl);
				Dif.Open(ObjItem);
			} catch(Exception Exc) {
				CheckForOutlookClosed(Exc);
			}
		}


		/// <summary>
		/// Stores the window position for the next run.
		/// </summary>
		private void SyvorixCalendar_FormClosing(object sender, FormClosingEventArgs e) {
			SaveWindowPosition();
		}

		private void SyvorixCalendar_Load(object sender, EventArgs e) {
		}

		private void buttonHamburger_Click(object sender, EventArgs e) {
			ShowHelpDlg();
		}
	}
}
