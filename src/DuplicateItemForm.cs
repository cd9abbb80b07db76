/*
 * Lets the user pick a set of days, by clicking a month calendar or by a repeating pattern through
 * SelectInitialForm, and on OK hands a separate copy of one appointment or task to
 * SyvorixCalendar.MoveItemToDay for each chosen day. MListDates is the shared state: SelectInitial
 * and the calendar's DateSelected handler change it, and ShowDates then sorts it and mirrors it
 * into the bold days and the list box. Open must run before OK, since it sets the item to copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Calendar
{
    /// <summary>
    /// Copies one appointment or task onto the days chosen on the calendar, by hand or through
    /// SelectInitialForm. Each copy keeps the item's time of day.
    /// </summary>
    public class DuplicateItemForm : Form
    {
        public enum DurationEnum { Day, Week, Month, Year };

        private SyvorixCalendar MPcal;
        /// <summary>
        /// Holds either an AppointmentItem or a TaskItem; any other type fails the TaskItem cast in
        /// Open and in OK.
        /// </summary>
        private object MObjItem;
        /// <summary>
        /// Dates at midnight, without duplicates, kept sorted by ShowDates.
        /// </summary>
        private List<DateTime> MListDates = new List<DateTime>();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelItem;
        private System.Windows.Forms.MonthCalendar monthCalendarDays;
        private System.Windows.Forms.ListBox listBoxDays;
        private System.Windows.Forms.Button buttonSelectInitial;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public DuplicateItemForm(SyvorixCalendar Pcal, Outlook.Application Outapp)
        {
            InitializeComponent();
            MPcal = Pcal;
        }

        public void Open(object ObjItem)
        {
            MObjItem = ObjItem;
            Outlook.AppointmentItem Appt = ObjItem as Outlook.AppointmentItem;
            // Anything that is not an appointment is taken to be a task, so another type throws
            // InvalidCastException here.
            labelItem.Text = Appt != null ? Appt.Subject : ((Outlook.TaskItem)ObjItem).Subject;
            // Show is modeless, so Open returns at once and the copying happens later, in OK.
            Show();
        }

        /// <summary>
        /// The chosen days become DtStart and the dates after it every NEvery units, NTimes dates in all;
        /// NEvery of 0 gives DtStart alone.
        /// </summary>
        public void SelectInitial(DateTime DtStart, int NEvery, DurationEnum Unit, int NTimes)
        {
            // A pattern replaces any days chosen by hand before it.
            MListDates.Clear();
            // NTimes of zero or less leaves the list empty.
            for (int N = 0; N < NTimes; N++)
            {
                // Dropping the time makes entries equal to the midnight dates DateSelected adds,
                // so Contains and Remove match them.
                DateTime Dt = DtStart.Date;
                switch (Unit)
                {
                    case DurationEnum.Day: Dt = Dt.AddDays(N * NEvery); break;
                    // For example N = 2 and NEvery = 3 gives 42 days after DtStart.
                    case DurationEnum.Week: Dt = Dt.AddDays(7 * N * NEvery); break;
                    // AddMonths clips to the month's end: Jan 31 plus one month gives the last day
                    // of February.
                    case DurationEnum.Month: Dt = Dt.AddMonths(N * NEvery); break;
                    case DurationEnum.Year: Dt = Dt.AddYears(N * NEvery); break;
                }
                // With NEvery 0 each pass gives DtStart again, and this check keeps only one of
                // them.
                if (!MListDates.Contains(Dt)) MListDates.Add(Dt);
            }
            ShowDates();
        }

        /// <summary>
        /// A click chooses a day, or takes it out again.
        /// </summary>
        private void monthCalendarDays_DateSelected(object sender, DateRangeEventArgs e)
        {
            // Remove gives false when the day is absent, so one click adds it and a second click
            // takes it out; MaxSelectionCount is 1, so Start is the only day.
            if (!MListDates.Remove(e.Start.Date)) MListDates.Add(e.Start.Date);
            ShowDates();
        }

        private void ShowDates()
        {
            // Sorting first keeps the list box in date order.
            MListDates.Sort();
            monthCalendarDays.BoldedDates = MListDates.ToArray();
            listBoxDays.Items.Clear();
            foreach (DateTime Dt in MListDates)
            {
                listBoxDays.Items.Add(Dt.ToLongDateString());
            }
        }

        private void buttonSelectInitial_Click(object sender, EventArgs e)
        {
            SelectInitialForm Sif = new SelectInitialForm(this);
            // ShowDialog blocks this form until the pattern dialog closes.
            Sif.ShowDialog();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            Outlook.AppointmentItem Appt = MObjItem as Outlook.AppointmentItem;
            foreach (DateTime Dt in MListDates)
            {
                // Each day gets its own Copy; the original item itself is never given to
                // MoveItemToDay. With no days chosen nothing is copied.
                MPcal.MoveItemToDay(Appt != null ? Appt.Copy() : ((Outlook.TaskItem)MObjItem).Copy(), Dt);
            }
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closing drops the chosen days without copying anything.
            Close();
        }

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
            this.labelItem = new System.Windows.Forms.Label();
            this.monthCalendarDays = new System.Windows.Forms.MonthCalendar();
            this.listBoxDays = new System.Windows.Forms.ListBox();
            this.buttonSelectInitial = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelItem
            // 
            this.labelItem.AutoEllipsis = true;
            this.labelItem.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelItem.Location = new System.Drawing.Point(12, 9);
            this.labelItem.Name = "labelItem";
            this.labelItem.Size = new System.Drawing.Size(400, 13);
            this.labelItem.TabIndex = 0;
            // 
            // monthCalendarDays
            // 
            this.monthCalendarDays.Location = new System.Drawing.Point(12, 30);
            this.monthCalendarDays.MaxSelectionCount = 1;
            this.monthCalendarDays.Name = "monthCalendarDays";
            this.monthCalendarDays.TabIndex = 1;
            this.monthCalendarDays.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendarDays_DateSelected);
            // 
            // listBoxDays
            // 
            this.listBoxDays.FormattingEnabled = true;
            this.listBoxDays.Location = new System.Drawing.Point(212, 30);
            this.listBoxDays.Name = "listBoxDays";
            this.listBoxDays.Size = new System.Drawing.Size(200, 160);
            this.listBoxDays.TabIndex = 2;
            // 
            // buttonSelectInitial
            // 
            this.buttonSelectInitial.Location = new System.Drawing.Point(12, 200);
            this.buttonSelectInitial.Name = "buttonSelectInitial";
            this.buttonSelectInitial.Size = new System.Drawing.Size(150, 23);
            this.buttonSelectInitial.TabIndex = 3;
            this.buttonSelectInitial.Text = "&Select Initial Dates...";
            this.buttonSelectInitial.UseVisualStyleBackColor = true;
            this.buttonSelectInitial.Click += new System.EventHandler(this.buttonSelectInitial_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(256, 200);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 4;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(337, 200);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // DuplicateItemForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(424, 235);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonSelectInitial);
            this.Controls.Add(this.listBoxDays);
            this.Controls.Add(this.monthCalendarDays);
            this.Controls.Add(this.labelItem);
            this.Name = "DuplicateItemForm";
            this.Text = "Duplicate Item on Multiple Days";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
