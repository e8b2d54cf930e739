using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using log4net;

namespace GartaRel
{
    partial class ComMonitorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView comMonitorGrid;
        private System.Windows.Forms.Button btnClearComMonitor;
        private System.Windows.Forms.CheckBox cbLogComToFile;
        private System.Windows.Forms.Button btnDeletecomLogfFile;
        private System.Windows.Forms.Button btnViewcomLogFiles;
        private System.Windows.Forms.CheckBox cbIgnoreQueries;
      
        private MainForm m_mainForm;
        private ComSetupForm m_comSetupForm;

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
            this.comMonitorGrid = new System.Windows.Forms.DataGridView();
            this.btnClearComMonitor = new System.Windows.Forms.Button();
            this.cbLogComToFile = new System.Windows.Forms.CheckBox();
            this.btnDeletecomLogfFile = new System.Windows.Forms.Button();
            this.btnViewcomLogFiles = new System.Windows.Forms.Button();
            this.cbIgnoreQueries = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.comMonitorGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // comMonitorGrid
            // 
            this.comMonitorGrid.AllowUserToAddRows = false;
            this.comMonitorGrid.AllowUserToDeleteRows = false;
            this.comMonitorGrid.BackgroundColor = System.Drawing.Color.White;
            this.comMonitorGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.comMonitorGrid.Location = new System.Drawing.Point(12, 2);
            this.comMonitorGrid.Name = "comMonitorGrid";
            this.comMonitorGrid.ReadOnly = true;
            this.comMonitorGrid.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.comMonitorGrid.Size = new System.Drawing.Size(352, 175);
            this.comMonitorGrid.TabIndex = 0;
            // 
            // btnClearComMonitor
            // 
            this.btnClearComMonitor.Location = new System.Drawing.Point(12, 222);
            this.btnClearComMonitor.Name = "btnClearComMonitor";
            this.btnClearComMonitor.Size = new System.Drawing.Size(93, 23);
            this.btnClearComMonitor.TabIndex = 2;
            this.btnClearComMonitor.Text = "Clear Display";
            this.btnClearComMonitor.UseVisualStyleBackColor = true;
            this.btnClearComMonitor.Click += new System.EventHandler(this.btnClearComMonitor_Click);
            // 
            // cbLogComToFile
            // 
            this.cbLogComToFile.AutoSize = true;
            this.cbLogComToFile.Location = new System.Drawing.Point(276, 192);
            this.cbLogComToFile.Name = "cbLogComToFile";
            this.cbLogComToFile.Size = new System.Drawing.Size(79, 17);
            this.cbLogComToFile.TabIndex = 3;
            this.cbLogComToFile.Text = "Log To File";
            this.cbLogComToFile.UseVisualStyleBackColor = true;
            this.cbLogComToFile.CheckedChanged += new System.EventHandler(this.cbLogComToFile_CheckedChanged);
            // 
            // btnDeletecomLogfFile
            // 
            this.btnDeletecomLogfFile.Location = new System.Drawing.Point(254, 222);
            this.btnDeletecomLogfFile.Name = "btnDeletecomLogfFile";
            this.btnDeletecomLogfFile.Size = new System.Drawing.Size(110, 23);
            this.btnDeletecomLogfFile.TabIndex = 4;
            this.btnDeletecomLogfFile.Text = "Clear Log File";
            this.btnDeletecomLogfFile.UseVisualStyleBackColor = true;
            this.btnDeletecomLogfFile.Click += new System.EventHandler(this.btnClearcomLogfFile_Click);
            // 
            // btnViewcomLogFiles
            // 
            this.btnViewcomLogFiles.Location = new System.Drawing.Point(128, 222);
            this.btnViewcomLogFiles.Name = "btnViewcomLogFiles";
            this.btnViewcomLogFiles.Size = new System.Drawing.Size(110, 23);
            this.btnViewcomLogFiles.TabIndex = 5;
            this.btnViewcomLogFiles.Text = "View Log File";
            this.btnViewcomLogFiles.UseVisualStyleBackColor = true;
            this.btnViewcomLogFiles.Click += new System.EventHandler(this.btnViewcomLogFiles_Click);
            // 
            // cbIgnoreQueries
            // 
            this.cbIgnoreQueries.AutoSize = true;
            this.cbIgnoreQueries.Location = new System.Drawing.Point(12, 192);
            this.cbIgnoreQueries.Name = "cbIgnoreQueries";
            this.cbIgnoreQueries.Size = new System.Drawing.Size(134, 17);
            this.cbIgnoreQueries.TabIndex = 6;
            this.cbIgnoreQueries.Text = "Ignore Query and Busy";
            this.cbIgnoreQueries.UseVisualStyleBackColor = true;
            this.cbIgnoreQueries.CheckedChanged += new System.EventHandler(this.cbIgnoreQueries_CheckedChanged);
            // 
            // ComMonitorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(376, 257);
            this.Controls.Add(this.cbIgnoreQueries);
            this.Controls.Add(this.btnViewcomLogFiles);
            this.Controls.Add(this.btnDeletecomLogfFile);
            this.Controls.Add(this.cbLogComToFile);
            this.Controls.Add(this.btnClearComMonitor);
            this.Controls.Add(this.comMonitorGrid);
            this.Name = "ComMonitorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Commnications Monitor";
            ((System.ComponentModel.ISupportInitialize)(this.comMonitorGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
