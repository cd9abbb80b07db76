/*
 * Pops up a tool window over a clicked day cell, showing copies of that cell's checkboxes and
 * labels in a scrolling panel. Open records the date, places the window from the cell panel's
 * position within its parents, keeps it inside the screen's working area and rebuilds the copies;
 * the same form is reused across calls. Clicks on a copy go to the app's OpenItemFromCtrl, and
 * checkbox changes go to TaskCheckStateChanged. The window hides on its close button or when the
 * app, which the constructor registers it with as an observer, reports that an item is opening.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calendar
{
    public class ExpandoDayForm : Form, ICalEventsObserver
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelDate;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelCtls;
        protected SyvorixCalendar MApp;
        protected DateTime MDt;
        

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelDate = new System.Windows.Forms.Label();
            this.flowLayoutPanelCtls = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(262, 2);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(20, 20);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "X";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // labelDate
            // 
            this.labelDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDate.Location = new System.Drawing.Point(25, 8);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(230, 13);
            this.labelDate.TabIndex = 1;
            this.labelDate.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // flowLayoutPanelCtls
            // 
            this.flowLayoutPanelCtls.AutoScroll = true;
            this.flowLayoutPanelCtls.Location = new System.Drawing.Point(2, 25);
            this.flowLayoutPanelCtls.Name = "flowLayoutPanelCtls";
            this.flowLayoutPanelCtls.Size = new System.Drawing.Size(280, 224);
            this.flowLayoutPanelCtls.TabIndex = 2;
            // 
            // ExpandoDayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.ControlBox = false;
            this.Controls.Add(this.flowLayoutPanelCtls);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ExpandoDayForm";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion

        public ExpandoDayForm(SyvorixCalendar App, ContextMenuStrip CmsRightClick)
        {
            InitializeComponent();
            MApp = App;                   
            this.ContextMenuStrip = CmsRightClick;
            MApp.AddCalEventsObserver(this);
        }

       

        private void buttonClose_Click(object sender, EventArgs e)
        {
            HideWindow();
        }

        /// <summary>
        /// Uses the working area of the screen that holds the window's top-left corner and checks
        /// only the bottom and right edges, shifting the window up or left but never past the top
        /// or left. Example: with the area's bottom at 1040, Y at 900 and height 261, the bottom is
        /// 1161, so Y becomes 779.
        /// </summary>
        protected void MoveRectToWorkingArea()
        {
            int NRight = this.Location.X + this.Size.Width;
            int NBottom = this.Location.Y + this.Size.Height;
            int NewX = this.Location.X;
            int NewY = this.Location.Y;
            Rectangle WorkingRect =
                Screen.GetWorkingArea(new Point(this.Location.X,
                this.Location.Y));

            if (NBottom > WorkingRect.Bottom)
            {
                NewY = WorkingRect.Bottom - this.Size.Height;
                if (NewY < WorkingRect.Top) NewY = WorkingRect.Top;
            }
            if (NRight > WorkingRect.Right)
            {
                NewX = WorkingRect.Right - this.Size.Width;
                if (NewX < WorkingRect.Left) NewX = WorkingRect.Left;
            }
            this.Location = new Point(NewX, NewY);
        }

        public void Open(DateTime DtClicked, FlowLayoutPanel FlpSender)
        {
            MDt = DtClicked;

            // Adds the panel's and its parent's offsets, minus 10 and 21, giving a point in the
            // grandparent's client coordinates: a panel at (5, 3) in a parent at (100, 40) gives
            // (95, 22).
            int X = FlpSender.Left;
            int Y = FlpSender.Top;
            X += FlpSender.Parent.Left - 10;
            Y += FlpSender.Parent.Top - 21;

            labelDate.Text = DtClicked.ToLongDateString();

            Show();
            Location = FlpSender.Parent.Parent.PointToScreen(new Point(X, Y));
            MoveRectToWorkingArea();

            // Setting TopMost and then clearing it raises the window to the front once without
            // leaving it pinned above other windows.
            TopMost = true;
            TopMost = false;

            // Cleared on every Open, and disposed, so controls from a previously shown day don't
            // accumulate.
            for (int NCtl = flowLayoutPanelCtls.Controls.Count - 1; NCtl >= 0; NCtl--)
            {
                flowLayoutPanelCtls.Controls[NCtl].Dispose();
            }
            flowLayoutPanelCtls.Controls.Clear();
            // Checkbox copies keep the checked state and get both handlers; any other child is
            // read as a Label, and right-aligned labels are skipped.
            foreach (Control CtrlCell in FlpSender.Controls)
            {
                Control C;
                if (CtrlCell as CheckBox != null)
                {
                    CheckBox Cb = new CheckBox();
                    Cb.Checked = (CtrlCell as CheckBox).Checked;
                    Cb.AutoEllipsis = (CtrlCell as CheckBox).AutoEllipsis;
                    Cb.MouseClick += new MouseEventHandler(pnlCellCtrl_MouseClick);
                    Cb.CheckStateChanged += new EventHandler(CbCntrl_CheckStateChanged);
                    C = Cb;
                }
                else 
                {
                    Label Lbl = new Label();

                    if ((CtrlCell as Label).TextAlign == ContentAlignment.TopRight) continue;
                    Lbl.AutoSize = (CtrlCell as Label).AutoSize;
                    Lbl.AutoEllipsis = (CtrlCell as Label).AutoEllipsis;
                    Lbl.MouseClick += new MouseEventHandler(pnlCellCtrl_MouseClick);
                    C = Lbl;
                } 

                C.Text = CtrlCell.Text;
                C.Font = CtrlCell.Font;
                C.Height = CtrlCell.Height;
                C.Margin = CtrlCell.Margin;
                C.Padding = CtrlCell.Padding;
                C.Name = CtrlCell.Name;
                C.ForeColor = CtrlCell.ForeColor;
                // Each copy takes the full panel width, so the flow layout puts one copy on each
                // row.
                C.Width = flowLayoutPanelCtls.Width;
                flowLayoutPanelCtls.Controls.Add(C);
            }
        }

        protected void pnlCellCtrl_MouseClick(object sender, MouseEventArgs e)
        {
            Control Ctrl = sender as Control;
            // The sender passed on is the copy, not the original cell control, so only the
            // properties copied in Open are available on it.
            if (Ctrl != null && MApp != null)
            {
                MApp.OpenItemFromCtrl(Ctrl, e);
            }
        }

        protected void CbCntrl_CheckStateChanged(object sender,
                                                 EventArgs e)
        {
            CheckBox Cb = (CheckBox)sender;
            MApp.TaskCheckStateChanged(Cb);
        }

        /// <summary>
        /// Observer callback; the popup hides whenever the app reports that an item is being
        /// opened.
        /// </summary>
        public void OnOpeningItem()
        {
            HideWindow();
        }

        public void HideWindow()
        {
            TopMost = false;
            this.Hide();
        }

        public DateTime GetDate()
        {
            return MDt;
        }

    }
}
