/*
 * A user control filled by one bordered split container, spcMain, which is protected so that
 * derived controls can place content in its two panels.
 */
using System.Windows.Forms;

namespace UPUnipenLib.Common
{
    public class UP_Control : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public UP_Control()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the component container if there is one, then the base control, which also
        /// disposes child controls such as spcMain.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.spcMain = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.spcMain)).BeginInit();
            this.spcMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // spcMain
            // 
            this.spcMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.spcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spcMain.Location = new System.Drawing.Point(0, 0);
            this.spcMain.Name = "spcMain";
            this.spcMain.Size = new System.Drawing.Size(931, 512);
            this.spcMain.SplitterDistance = 717;
            this.spcMain.TabIndex = 0;
            // 
            // UP_Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.spcMain);
            this.Name = "UP_Control";
            this.Size = new System.Drawing.Size(931, 512);
            ((System.ComponentModel.ISupportInitialize)(this.spcMain)).EndInit();
            this.spcMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        protected System.Windows.Forms.SplitContainer spcMain;
    }
}
