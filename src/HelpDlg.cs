/*
 * Shows the program name and the running assembly's major and minor version. Its buttons open
 * OptionsDlg for the same SyvorixCalendar, or ask that calendar to open its web site or support
 * page through GoToWeb. The calendar passed to the constructor is the only state, and all three
 * buttons share it. Close carries DialogResult Cancel and is the CancelButton, so both it and Esc
 * close the form without a handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calendar {
    /// <summary>
    /// The hamburger button's dialog: name and version, the Options dialog and the web pages.
    /// </summary>
    public class HelpDlg : Form
    {
        private SyvorixCalendar MPcal;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Button buttonOptions;
        private System.Windows.Forms.Button buttonWebSite;
        private System.Windows.Forms.Button buttonSupport;
        private System.Windows.Forms.Button buttonClose;

        public HelpDlg(SyvorixCalendar Pcal)
        {
            InitializeComponent();
            MPcal = Pcal;
            int NMajorVer, NMinorVer;
            VersionCheck.GetVersion(out NMajorVer, out NMinorVer);
            labelVersion.Text = "Version " + NMajorVer + "." + NMinorVer;
        }

        private void buttonOptions_Click(object sender, EventArgs e)
        {
            OptionsDlg Odlg = new OptionsDlg(MPcal);
            // OptionsDlg is modal, so this dialog waits until it closes.
            Odlg.ShowDialog();
        }

        private void buttonWebSite_Click(object sender, EventArgs e)
        {
            MPcal.GoToWeb(GoToWebPage.GtwPcal);
        }

        private void buttonSupport_Click(object sender, EventArgs e)
        {
            MPcal.GoToWeb(GoToWebPage.GtwSupport);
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
            this.labelName = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.buttonOptions = new System.Windows.Forms.Button();
            this.buttonWebSite = new System.Windows.Forms.Button();
            this.buttonSupport = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelName.Location = new System.Drawing.Point(12, 12);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(140, 20);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Syvorix Calendar";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(13, 38);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(60, 13);
            this.labelVersion.TabIndex = 1;
            this.labelVersion.Text = "Version";
            // 
            // buttonOptions
            // 
            this.buttonOptions.Location = new System.Drawing.Point(12, 64);
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.Size = new System.Drawing.Size(75, 23);
            this.buttonOptions.TabIndex = 2;
            this.buttonOptions.Text = "&Options...";
            this.buttonOptions.UseVisualStyleBackColor = true;
            this.buttonOptions.Click += new System.EventHandler(this.buttonOptions_Click);
            // 
            // buttonWebSite
            // 
            this.buttonWebSite.Location = new System.Drawing.Point(93, 64);
            this.buttonWebSite.Name = "buttonWebSite";
            this.buttonWebSite.Size = new System.Drawing.Size(75, 23);
            this.buttonWebSite.TabIndex = 3;
            this.buttonWebSite.Text = "&Web Site";
            this.buttonWebSite.UseVisualStyleBackColor = true;
            this.buttonWebSite.Click += new System.EventHandler(this.buttonWebSite_Click);
            // 
            // buttonSupport
            // 
            this.buttonSupport.Location = new System.Drawing.Point(174, 64);
            this.buttonSupport.Name = "buttonSupport";
            this.buttonSupport.Size = new System.Drawing.Size(75, 23);
            this.buttonSupport.TabIndex = 4;
            this.buttonSupport.Text = "&Support";
            this.buttonSupport.UseVisualStyleBackColor = true;
            this.buttonSupport.Click += new System.EventHandler(this.buttonSupport_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(174, 100);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // HelpDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(261, 135);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSupport);
            this.Controls.Add(this.buttonWebSite);
            this.Controls.Add(this.buttonOptions);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelName);
            this.Name = "HelpDlg";
            this.Text = "Syvorix Calendar";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
