/*
 * Asks for a start date, an interval with its unit, and a count, then on OK passes them to the
 * owning DuplicateItemForm's SelectInitial and closes. On Load the unit combo is bound to four
 * DurationVal entries, showing each Name and yielding a DurationEnum. Cancel closes through its
 * DialogResult without calling back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calendar
{
    public class SelectInitialForm : Form
    {
        /// <summary>
        /// Name and Value are properties because the combo's DisplayMember and ValueMember bind by
        /// property name.
        /// </summary>
        public class DurationVal {
            public string Name { get; set; }
            public DuplicateItemForm.DurationEnum Value { get;set; }
            public DurationVal(string StrName, DuplicateItemForm.DurationEnum DeDuration)
            {
                this.Name = StrName;
                this.Value = DeDuration;
            }
	    }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DateTimePicker dateTimePickerStart;
        private System.Windows.Forms.Label labelStart;
        private System.Windows.Forms.Label labelEvery;
        private System.Windows.Forms.NumericUpDown numericUpDownEvery;
        private System.Windows.Forms.ComboBox comboBoxDurations;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.NumericUpDown numericUpDownTimes;
        private System.Windows.Forms.Label labelTimes;

        protected DuplicateItemForm MFormDuplicateItem;

        public SelectInitialForm(DuplicateItemForm FormDuplicateItem)
        {
            InitializeComponent();
            MFormDuplicateItem = FormDuplicateItem;
        }

        private void SelectInitialForm_Load(object sender, EventArgs e)
        {
            DurationVal[] Rgduration = {
                new DurationVal("day(s)",    DuplicateItemForm.DurationEnum.Day),
                new DurationVal("week(s)",   DuplicateItemForm.DurationEnum.Week),
                new DurationVal("month(s)",  DuplicateItemForm.DurationEnum.Month),
                new DurationVal("year(s)",   DuplicateItemForm.DurationEnum.Year)
            };

            comboBoxDurations.DisplayMember = "Name";
            comboBoxDurations.ValueMember = "Value";            
            comboBoxDurations.DataSource = Rgduration;

            // Index 1 makes week(s) the default; with the designer values of 1 and 10, a plain OK
            // means every 1 week, 10 times.
            comboBoxDurations.SelectedIndex = 1;            
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The NumericUpDown values are decimals with no decimal places, so the casts give
            // whole numbers; Every has a minimum of 0 and Times a minimum of 1, so an interval of
            // 0 can reach SelectInitial.
            MFormDuplicateItem.SelectInitial(dateTimePickerStart.Value,
                                 (int)numericUpDownEvery.Value,
                                 ((DurationVal)(comboBoxDurations.SelectedItem)).Value ,
                                 (int)(numericUpDownTimes.Value));

            // OK has no DialogResult, so the form is closed here after the callback.
            this.Close();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectInitialForm));
            this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.labelStart = new System.Windows.Forms.Label();
            this.labelEvery = new System.Windows.Forms.Label();
            this.numericUpDownEvery = new System.Windows.Forms.NumericUpDown();
            this.comboBoxDurations = new System.Windows.Forms.ComboBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.numericUpDownTimes = new System.Windows.Forms.NumericUpDown();
            this.labelTimes = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEvery)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimes)).BeginInit();
            this.SuspendLayout();
            // 
            // dateTimePickerStart
            // 
            this.dateTimePickerStart.Location = new System.Drawing.Point(179, 9);
            this.dateTimePickerStart.Name = "dateTimePickerStart";
            this.dateTimePickerStart.Size = new System.Drawing.Size(200, 20);
            this.dateTimePickerStart.TabIndex = 5;
            // 
            // labelStart
            // 
            this.labelStart.AutoSize = true;
            this.labelStart.Location = new System.Drawing.Point(12, 9);
            this.labelStart.Name = "labelStart";
            this.labelStart.Size = new System.Drawing.Size(161, 13);
            this.labelStart.TabIndex = 4;
            this.labelStart.Text = "Initially select dates starting from:";
            // 
            // labelEvery
            // 
            this.labelEvery.AutoSize = true;
            this.labelEvery.Location = new System.Drawing.Point(12, 36);
            this.labelEvery.Name = "labelEvery";
            this.labelEvery.Size = new System.Drawing.Size(101, 13);
            this.labelEvery.TabIndex = 4;
            this.labelEvery.Text = "and recurring every:";
            // 
            // numericUpDownEvery
            // 
            this.numericUpDownEvery.Location = new System.Drawing.Point(114, 34);
            this.numericUpDownEvery.Name = "numericUpDownEvery";
            this.numericUpDownEvery.Size = new System.Drawing.Size(53, 20);
            this.numericUpDownEvery.TabIndex = 6;
            this.numericUpDownEvery.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // comboBoxDurations
            // 
            this.comboBoxDurations.FormattingEnabled = true;
            this.comboBoxDurations.Location = new System.Drawing.Point(179, 34);
            this.comboBoxDurations.Name = "comboBoxDurations";
            this.comboBoxDurations.Size = new System.Drawing.Size(200, 21);
            this.comboBoxDurations.TabIndex = 7;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(127, 83);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 8;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(208, 83);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // numericUpDownTimes
            // 
            this.numericUpDownTimes.Location = new System.Drawing.Point(15, 61);
            this.numericUpDownTimes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownTimes.Name = "numericUpDownTimes";
            this.numericUpDownTimes.Size = new System.Drawing.Size(53, 20);
            this.numericUpDownTimes.TabIndex = 6;
            this.numericUpDownTimes.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // labelTimes
            // 
            this.labelTimes.AutoSize = true;
            this.labelTimes.Location = new System.Drawing.Point(74, 63);
            this.labelTimes.Name = "labelTimes";
            this.labelTimes.Size = new System.Drawing.Size(37, 13);
            this.labelTimes.TabIndex = 4;
            this.labelTimes.Text = "time(s)";
            // 
            // SelectInitialForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(397, 114);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.dateTimePickerStart);
            this.Controls.Add(this.comboBoxDurations);
            this.Controls.Add(this.labelStart);
            this.Controls.Add(this.numericUpDownTimes);
            this.Controls.Add(this.numericUpDownEvery);
            this.Controls.Add(this.labelTimes);
            this.Controls.Add(this.labelEvery);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SelectInitialForm";
            this.Text = "Select Initial Dates";
            this.Load += new System.EventHandler(this.SelectInitialForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEvery)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
