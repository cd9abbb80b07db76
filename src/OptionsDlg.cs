/*
 * Lets the user pick the calendar folder and the tasks folder through Outlook's folder picker and
 * saves the choice to the app. On Load it shows the app's current folders and records each one's
 * entry ID and store ID. A Choose button replaces one of those pairs, and OK writes both pairs
 * back and makes the app reload its folders. Cancel writes nothing, and both buttons close the
 * dialog through their DialogResult values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Calendar {
    public class OptionsDlg : Form
    {
        private SyvorixCalendar MPcal;
        /// <summary>
        /// Each folder's entry ID and store ID are kept as a pair and always set together, either
        /// in Load or in ChooseFolder.
        /// </summary>
        private string MEidCal;
        private string MEidCalStore;
        private string MEidTasks;
        private string MEidTasksStore;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonChooseCal;
        private System.Windows.Forms.Button buttonChooseTasks;
        private System.Windows.Forms.Label labelCal;
        private System.Windows.Forms.Label labelTasks;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public OptionsDlg(SyvorixCalendar Pcal)
        {
            InitializeComponent();
            MPcal = Pcal;
        }

        public string EidCal()
        {
            return MEidCal;
        }

        public string EidTasks()
        {
            return MEidTasks;
        }

        private void OptionsDlg_Load(object sender, EventArgs e)
        {
            Outlook.MAPIFolder FoldCal = MPcal.GetCalFolder();
            Outlook.MAPIFolder FoldTasks = MPcal.GetTasksFolder();

            // If the app has no folder, its label keeps the designer text and its IDs stay null,
            // and OK then passes those nulls on.
            if (FoldCal != null)
            {
                labelCal.Text = FoldCal.Name;
                MEidCal = FoldCal.EntryID;
                MEidCalStore = FoldCal.StoreID;
            }
            if (FoldTasks != null)
            {
                labelTasks.Text = FoldTasks.Name;
                MEidTasks = FoldTasks.EntryID;
                MEidTasksStore = FoldTasks.StoreID;
            }
        }

        private void buttonChooseCal_Click(object sender, EventArgs e)
        {
            ChooseFolder(Outlook.OlItemType.olAppointmentItem);
        }

        private void buttonChooseTasks_Click(object sender, EventArgs e)
        {
            ChooseFolder(Outlook.OlItemType.olTaskItem);
        }

        private void ChooseFolder(Outlook.OlItemType ItemtypeFold)
        {
            Outlook.NameSpace Ons;
            Outlook.MAPIFolder Fold;

            Ons = MPcal.GetNameSpace();
            // Reopens the picker until the chosen folder's default item type matches or the picker
            // returns null; each mismatch shows a message first.
            for (; ; )
            {
                Fold = Ons.PickFolder();
                if (Fold == null || Fold.DefaultItemType == ItemtypeFold)
                    break;
                else
                {
                    MessageBox.Show("You must choose a " +
                                    (ItemtypeFold == Outlook.OlItemType.olAppointmentItem ?
                                    "Calendar" : "Tasks") + " folder.",
                                    "Folder Type Doesn't Match",
                                    MessageBoxButtons.OK);
                }
            }

            // A null pick keeps the previous name and IDs.
            if (Fold != null)
            {
                if (ItemtypeFold == Outlook.OlItemType.olAppointmentItem)
                {
                    labelCal.Text = Fold.Name;
                    MEidCal = Fold.EntryID;
                    MEidCalStore = Fold.StoreID;
                }
                else
                {
                    labelTasks.Text = Fold.Name;
                    MEidTasks = Fold.EntryID;
                    MEidTasksStore = Fold.StoreID;
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Both folders are written even if only one changed, and ResetFolders runs after both,
            // so the app reloads with the complete new set of IDs.
            MPcal.SetCalFolderEid(MEidCal, MEidCalStore);
            MPcal.SetTasksFolderEid(MEidTasks, MEidTasksStore);
            MPcal.ResetFolders();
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
            this.buttonChooseCal = new System.Windows.Forms.Button();
            this.buttonChooseTasks = new System.Windows.Forms.Button();
            this.labelCal = new System.Windows.Forms.Label();
            this.labelTasks = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonChooseCal
            // 
            this.buttonChooseCal.Location = new System.Drawing.Point(12, 12);
            this.buttonChooseCal.Name = "buttonChooseCal";
            this.buttonChooseCal.Size = new System.Drawing.Size(213, 23);
            this.buttonChooseCal.TabIndex = 0;
            this.buttonChooseCal.Text = "Choose &Calendar Folder...";
            this.buttonChooseCal.UseVisualStyleBackColor = true;
            this.buttonChooseCal.Click += new System.EventHandler(this.buttonChooseCal_Click);
            // 
            // buttonChooseTasks
            // 
            this.buttonChooseTasks.Location = new System.Drawing.Point(12, 41);
            this.buttonChooseTasks.Name = "buttonChooseTasks";
            this.buttonChooseTasks.Size = new System.Drawing.Size(213, 23);
            this.buttonChooseTasks.TabIndex = 1;
            this.buttonChooseTasks.Text = "Choose &Tasks Folder...";
            this.buttonChooseTasks.UseVisualStyleBackColor = true;
            this.buttonChooseTasks.Click += new System.EventHandler(this.buttonChooseTasks_Click);
            // 
            // labelCal
            // 
            this.labelCal.AutoSize = true;
            this.labelCal.Location = new System.Drawing.Point(228, 17);
            this.labelCal.Name = "labelCal";
            this.labelCal.Size = new System.Drawing.Size(112, 13);
            this.labelCal.TabIndex = 1;
            this.labelCal.Text = "Calendar Folder Name";
            // 
            // labelTasks
            // 
            this.labelTasks.AutoSize = true;
            this.labelTasks.Location = new System.Drawing.Point(228, 46);
            this.labelTasks.Name = "labelTasks";
            this.labelTasks.Size = new System.Drawing.Size(99, 13);
            this.labelTasks.TabIndex = 1;
            this.labelTasks.Text = "Tasks Folder Name";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(151, 81);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(232, 81);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // OptionsDlg
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 115);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.labelTasks);
            this.Controls.Add(this.labelCal);
            this.Controls.Add(this.buttonChooseTasks);
            this.Controls.Add(this.buttonChooseCal);
            this.Name = "OptionsDlg";
            this.Text = "Options";
            this.Load += new System.EventHandler(this.OptionsDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
