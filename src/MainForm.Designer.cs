namespace GartaRel
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.lblVersion = new System.Windows.Forms.Label();
            this.dataGridcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textBoxCmdString = new System.Windows.Forms.TextBox();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonSendString = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonSetUpCom = new System.Windows.Forms.Button();
            this.checkBoxAutoRun = new System.Windows.Forms.CheckBox();
            this.buttonTerminate = new System.Windows.Forms.Button();
            this.groupBoxStringSequencer = new System.Windows.Forms.GroupBox();
            this.groupBoxEdit = new System.Windows.Forms.GroupBox();
            this.buttonDeleteRow = new System.Windows.Forms.Button();
            this.buttonAddRow = new System.Windows.Forms.Button();
            this.groupBoxFile = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.buttonFileSave = new System.Windows.Forms.Button();
            this.buttonFileSaveAs = new System.Windows.Forms.Button();
            this.buttonFileOpen = new System.Windows.Forms.Button();
            this.groupBoxExecution = new System.Windows.Forms.GroupBox();
            this.cbRunParallel = new System.Windows.Forms.CheckBox();
            this.buttonGridTerminate = new System.Windows.Forms.Button();
            this.buttonGridSingleStep = new System.Windows.Forms.Button();
            this.checkBoxStopOnError = new System.Windows.Forms.CheckBox();
            this.buttonStopGrid = new System.Windows.Forms.Button();
            this.buttonStartGrid = new System.Windows.Forms.Button();
            this.checkBoxLoopForever = new System.Windows.Forms.CheckBox();
            this.groupBoxSingleString = new System.Windows.Forms.GroupBox();
            this.lblComSettings = new System.Windows.Forms.Label();
            this.cbShowComMonitor = new System.Windows.Forms.CheckBox();
            this.lblTotalLines = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnCancelFileLoad = new System.Windows.Forms.Button();
            this.lblOpsStatus = new System.Windows.Forms.Label();
            this.lblIterationsCount = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.dataGridcontextMenuStrip.SuspendLayout();
            this.groupBoxStringSequencer.SuspendLayout();
            this.groupBoxEdit.SuspendLayout();
            this.groupBoxFile.SuspendLayout();
            this.groupBoxExecution.SuspendLayout();
            this.groupBoxSingleString.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            // 
            // dataGrid
            // 
            this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.dataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGrid.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGrid.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGrid.Location = new System.Drawing.Point(2, 230);
            this.dataGrid.Name = "dataGrid";
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGrid.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGrid.Size = new System.Drawing.Size(1183, 342);
            this.dataGrid.TabIndex = 8;
            this.dataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellClick);
            this.dataGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellContentClick);
            this.dataGrid.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDoubleClick);
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblVersion.AutoSize = true;
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.Location = new System.Drawing.Point(527, 622);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(42, 13);
            this.lblVersion.TabIndex = 11;
            this.lblVersion.Text = "Version";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblVersion.DoubleClick += new System.EventHandler(this.lblVersion_DoubleClick);
            // 
            // dataGridcontextMenuStrip
            // 
            this.dataGridcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pastToolStripMenuItem});
            this.dataGridcontextMenuStrip.Name = "dataGridcontextMenuStrip";
            this.dataGridcontextMenuStrip.Size = new System.Drawing.Size(100, 48);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(99, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            // 
            // pastToolStripMenuItem
            // 
            this.pastToolStripMenuItem.Name = "pastToolStripMenuItem";
            this.pastToolStripMenuItem.Size = new System.Drawing.Size(99, 22);
            this.pastToolStripMenuItem.Text = "Past";
            // 
            // textBoxCmdString
            // 
            this.textBoxCmdString.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxCmdString.Location = new System.Drawing.Point(6, 46);
            this.textBoxCmdString.Name = "textBoxCmdString";
            this.textBoxCmdString.Size = new System.Drawing.Size(353, 24);
            this.textBoxCmdString.TabIndex = 3;
            this.textBoxCmdString.Text = "Z";
            this.textBoxCmdString.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxCmdString_KeyPress);
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxStatus.Location = new System.Drawing.Point(374, 46);
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.Size = new System.Drawing.Size(469, 24);
            this.textBoxStatus.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(114, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "Command String";
            // 
            // buttonSendString
            // 
            this.buttonSendString.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSendString.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSendString.Location = new System.Drawing.Point(177, 9);
            this.buttonSendString.Name = "buttonSendString";
            this.buttonSendString.Size = new System.Drawing.Size(182, 30);
            this.buttonSendString.TabIndex = 0;
            this.buttonSendString.Text = "Send String";
            this.buttonSendString.UseVisualStyleBackColor = true;
            this.buttonSendString.Click += new System.EventHandler(this.buttonSendString_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(371, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(123, 15);
            this.label2.TabIndex = 6;
            this.label2.Text = "Status : Response";
            // 
            // buttonSetUpCom
            // 
            this.buttonSetUpCom.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSetUpCom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSetUpCom.Location = new System.Drawing.Point(887, 36);
            this.buttonSetUpCom.Name = "buttonSetUpCom";
            this.buttonSetUpCom.Size = new System.Drawing.Size(163, 34);
            this.buttonSetUpCom.TabIndex = 9;
            this.buttonSetUpCom.Text = "Setup Comumication";
            this.buttonSetUpCom.UseVisualStyleBackColor = true;
            this.buttonSetUpCom.Click += new System.EventHandler(this.buttonSetupCom_Click);
            // 
            // checkBoxAutoRun
            // 
            this.checkBoxAutoRun.AutoSize = true;
            this.checkBoxAutoRun.Checked = true;
            this.checkBoxAutoRun.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoRun.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxAutoRun.Location = new System.Drawing.Point(6, 71);
            this.checkBoxAutoRun.Name = "checkBoxAutoRun";
            this.checkBoxAutoRun.Size = new System.Drawing.Size(120, 19);
            this.checkBoxAutoRun.TabIndex = 7;
            this.checkBoxAutoRun.Text = "Auto Add (R) Run";
            this.checkBoxAutoRun.UseVisualStyleBackColor = true;
            // 
            // buttonTerminate
            // 
            this.buttonTerminate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonTerminate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonTerminate.Location = new System.Drawing.Point(727, 9);
            this.buttonTerminate.Name = "buttonTerminate";
            this.buttonTerminate.Size = new System.Drawing.Size(114, 30);
            this.buttonTerminate.TabIndex = 8;
            this.buttonTerminate.Text = "Terminate";
            this.buttonTerminate.UseVisualStyleBackColor = true;
            this.buttonTerminate.Click += new System.EventHandler(this.buttonTerminate_Click);
            // 
            // groupBoxStringSequencer
            // 
            this.groupBoxStringSequencer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxStringSequencer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxStringSequencer.BackColor = System.Drawing.Color.Silver;
            this.groupBoxStringSequencer.Controls.Add(this.groupBoxEdit);
            this.groupBoxStringSequencer.Controls.Add(this.groupBoxFile);
            this.groupBoxStringSequencer.Controls.Add(this.groupBoxExecution);
            this.groupBoxStringSequencer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxStringSequencer.ForeColor = System.Drawing.SystemColors.InfoText;
            this.groupBoxStringSequencer.Location = new System.Drawing.Point(2, 110);
            this.groupBoxStringSequencer.Name = "groupBoxStringSequencer";
            this.groupBoxStringSequencer.Size = new System.Drawing.Size(1186, 114);
            this.groupBoxStringSequencer.TabIndex = 23;
            this.groupBoxStringSequencer.TabStop = false;
            this.groupBoxStringSequencer.Text = "String Sequencer";
            this.groupBoxStringSequencer.Enter += new System.EventHandler(this.groupBoxStringSequencer_Enter);
            // 
            // groupBoxEdit
            // 
            this.groupBoxEdit.Controls.Add(this.buttonDeleteRow);
            this.groupBoxEdit.Controls.Add(this.buttonAddRow);
            this.groupBoxEdit.Location = new System.Drawing.Point(10, 18);
            this.groupBoxEdit.Name = "groupBoxEdit";
            this.groupBoxEdit.Size = new System.Drawing.Size(119, 78);
            this.groupBoxEdit.TabIndex = 22;
            this.groupBoxEdit.TabStop = false;
            this.groupBoxEdit.Text = "Edit";
            // 
            // buttonDeleteRow
            // 
            this.buttonDeleteRow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDeleteRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDeleteRow.Location = new System.Drawing.Point(6, 43);
            this.buttonDeleteRow.Name = "buttonDeleteRow";
            this.buttonDeleteRow.Size = new System.Drawing.Size(105, 27);
            this.buttonDeleteRow.TabIndex = 22;
            this.buttonDeleteRow.Text = "Delete Row";
            this.buttonDeleteRow.UseVisualStyleBackColor = true;
            this.buttonDeleteRow.Click += new System.EventHandler(this.buttonDeleteRow_Click);
            // 
            // buttonAddRow
            // 
            this.buttonAddRow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAddRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAddRow.Location = new System.Drawing.Point(6, 18);
            this.buttonAddRow.Name = "buttonAddRow";
            this.buttonAddRow.Size = new System.Drawing.Size(105, 25);
            this.buttonAddRow.TabIndex = 21;
            this.buttonAddRow.Text = "Insert Row";
            this.buttonAddRow.UseVisualStyleBackColor = true;
            this.buttonAddRow.Click += new System.EventHandler(this.buttonAddRow_Click);
            // 
            // groupBoxFile
            // 
            this.groupBoxFile.Controls.Add(this.label3);
            this.groupBoxFile.Controls.Add(this.textBoxFileName);
            this.groupBoxFile.Controls.Add(this.buttonFileSave);
            this.groupBoxFile.Controls.Add(this.buttonFileSaveAs);
            this.groupBoxFile.Controls.Add(this.buttonFileOpen);
            this.groupBoxFile.Location = new System.Drawing.Point(135, 18);
            this.groupBoxFile.Name = "groupBoxFile";
            this.groupBoxFile.Size = new System.Drawing.Size(586, 78);
            this.groupBoxFile.TabIndex = 18;
            this.groupBoxFile.TabStop = false;
            this.groupBoxFile.Text = "File";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(205, 17);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 15);
            this.label3.TabIndex = 20;
            this.label3.Text = "File Name";
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFileName.Location = new System.Drawing.Point(207, 38);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new System.Drawing.Size(371, 24);
            this.textBoxFileName.TabIndex = 19;
            // 
            // buttonFileSave
            // 
            this.buttonFileSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonFileSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonFileSave.Location = new System.Drawing.Point(106, 17);
            this.buttonFileSave.Name = "buttonFileSave";
            this.buttonFileSave.Size = new System.Drawing.Size(92, 22);
            this.buttonFileSave.TabIndex = 16;
            this.buttonFileSave.Text = "Save";
            this.buttonFileSave.UseVisualStyleBackColor = true;
            this.buttonFileSave.Click += new System.EventHandler(this.buttonFileSave_Click);
            // 
            // buttonFileSaveAs
            // 
            this.buttonFileSaveAs.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonFileSaveAs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonFileSaveAs.Location = new System.Drawing.Point(106, 45);
            this.buttonFileSaveAs.Name = "buttonFileSaveAs";
            this.buttonFileSaveAs.Size = new System.Drawing.Size(92, 22);
            this.buttonFileSaveAs.TabIndex = 15;
            this.buttonFileSaveAs.Text = "Save As";
            this.buttonFileSaveAs.UseVisualStyleBackColor = true;
            this.buttonFileSaveAs.Click += new System.EventHandler(this.buttonFileSaveAs_Click);
            // 
            // buttonFileOpen
            // 
            this.buttonFileOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonFileOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonFileOpen.Location = new System.Drawing.Point(17, 17);
            this.buttonFileOpen.Name = "buttonFileOpen";
            this.buttonFileOpen.Size = new System.Drawing.Size(83, 22);
            this.buttonFileOpen.TabIndex = 14;
            this.buttonFileOpen.Text = "Open";
            this.buttonFileOpen.UseVisualStyleBackColor = true;
            this.buttonFileOpen.Click += new System.EventHandler(this.buttonFileOpen_Click);
            // 
            // groupBoxExecution
            // 
            this.groupBoxExecution.BackColor = System.Drawing.Color.Gainsboro;
            this.groupBoxExecution.Controls.Add(this.cbRunParallel);
            this.groupBoxExecution.Controls.Add(this.buttonGridTerminate);
            this.groupBoxExecution.Controls.Add(this.buttonGridSingleStep);
            this.groupBoxExecution.Controls.Add(this.checkBoxStopOnError);
            this.groupBoxExecution.Controls.Add(this.buttonStopGrid);
            this.groupBoxExecution.Controls.Add(this.buttonStartGrid);
            this.groupBoxExecution.Controls.Add(this.checkBoxLoopForever);
            this.groupBoxExecution.ForeColor = System.Drawing.SystemColors.InfoText;
            this.groupBoxExecution.Location = new System.Drawing.Point(727, 18);
            this.groupBoxExecution.Name = "groupBoxExecution";
            this.groupBoxExecution.Size = new System.Drawing.Size(453, 78);
            this.groupBoxExecution.TabIndex = 23;
            this.groupBoxExecution.TabStop = false;
            this.groupBoxExecution.Text = "Execution";
            // 
            // cbRunParallel
            // 
            this.cbRunParallel.AutoSize = true;
            this.cbRunParallel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbRunParallel.Location = new System.Drawing.Point(352, 48);
            this.cbRunParallel.Name = "cbRunParallel";
            this.cbRunParallel.Size = new System.Drawing.Size(94, 19);
            this.cbRunParallel.TabIndex = 22;
            this.cbRunParallel.Text = "Run Parallel";
            this.cbRunParallel.UseVisualStyleBackColor = true;
            // 
            // buttonGridTerminate
            // 
            this.buttonGridTerminate.Enabled = false;
            this.buttonGridTerminate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonGridTerminate.Location = new System.Drawing.Point(351, 13);
            this.buttonGridTerminate.Name = "buttonGridTerminate";
            this.buttonGridTerminate.Size = new System.Drawing.Size(96, 22);
            this.buttonGridTerminate.TabIndex = 21;
            this.buttonGridTerminate.Text = "Terminate";
            this.buttonGridTerminate.UseVisualStyleBackColor = true;
            this.buttonGridTerminate.Click += new System.EventHandler(this.buttonGridTerminate_Click);
            // 
            // buttonGridSingleStep
            // 
            this.buttonGridSingleStep.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonGridSingleStep.Location = new System.Drawing.Point(16, 45);
            this.buttonGridSingleStep.Name = "buttonGridSingleStep";
            this.buttonGridSingleStep.Size = new System.Drawing.Size(100, 22);
            this.buttonGridSingleStep.TabIndex = 20;
            this.buttonGridSingleStep.Text = "Single Step";
            this.buttonGridSingleStep.UseVisualStyleBackColor = true;
            this.buttonGridSingleStep.Click += new System.EventHandler(this.buttonGridSingleStep_Click);
            // 
            // checkBoxStopOnError
            // 
            this.checkBoxStopOnError.AutoSize = true;
            this.checkBoxStopOnError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxStopOnError.Location = new System.Drawing.Point(135, 45);
            this.checkBoxStopOnError.Name = "checkBoxStopOnError";
            this.checkBoxStopOnError.Size = new System.Drawing.Size(100, 19);
            this.checkBoxStopOnError.TabIndex = 11;
            this.checkBoxStopOnError.Text = "Stop On Error";
            this.checkBoxStopOnError.UseVisualStyleBackColor = true;
            // 
            // buttonStopGrid
            // 
            this.buttonStopGrid.Enabled = false;
            this.buttonStopGrid.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonStopGrid.Location = new System.Drawing.Point(203, 13);
            this.buttonStopGrid.Name = "buttonStopGrid";
            this.buttonStopGrid.Size = new System.Drawing.Size(111, 22);
            this.buttonStopGrid.TabIndex = 19;
            this.buttonStopGrid.Text = "Stop";
            this.buttonStopGrid.UseVisualStyleBackColor = true;
            this.buttonStopGrid.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonStartGrid
            // 
            this.buttonStartGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonStartGrid.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonStartGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStartGrid.ForeColor = System.Drawing.Color.Black;
            this.buttonStartGrid.Location = new System.Drawing.Point(16, 18);
            this.buttonStartGrid.Name = "buttonStartGrid";
            this.buttonStartGrid.Size = new System.Drawing.Size(100, 22);
            this.buttonStartGrid.TabIndex = 12;
            this.buttonStartGrid.Text = "Auto Run";
            this.buttonStartGrid.UseVisualStyleBackColor = false;
            this.buttonStartGrid.Click += new System.EventHandler(this.buttonStartExec_Click);
            // 
            // checkBoxLoopForever
            // 
            this.checkBoxLoopForever.AutoSize = true;
            this.checkBoxLoopForever.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxLoopForever.Location = new System.Drawing.Point(236, 48);
            this.checkBoxLoopForever.Name = "checkBoxLoopForever";
            this.checkBoxLoopForever.Size = new System.Drawing.Size(110, 19);
            this.checkBoxLoopForever.TabIndex = 13;
            this.checkBoxLoopForever.Text = "Repeat Forever";
            this.checkBoxLoopForever.UseVisualStyleBackColor = true;
            this.checkBoxLoopForever.CheckedChanged += new System.EventHandler(this.checkBoxLoopForever_CheckedChanged);
            // 
            // groupBoxSingleString
            // 
            this.groupBoxSingleString.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSingleString.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxSingleString.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(166)))), ((int)(((byte)(166)))), ((int)(((byte)(166)))));
            this.groupBoxSingleString.Controls.Add(this.lblComSettings);
            this.groupBoxSingleString.Controls.Add(this.cbShowComMonitor);
            this.groupBoxSingleString.Controls.Add(this.buttonTerminate);
            this.groupBoxSingleString.Controls.Add(this.checkBoxAutoRun);
            this.groupBoxSingleString.Controls.Add(this.buttonSetUpCom);
            this.groupBoxSingleString.Controls.Add(this.label2);
            this.groupBoxSingleString.Controls.Add(this.buttonSendString);
            this.groupBoxSingleString.Controls.Add(this.label1);
            this.groupBoxSingleString.Controls.Add(this.textBoxStatus);
            this.groupBoxSingleString.Controls.Add(this.textBoxCmdString);
            this.groupBoxSingleString.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxSingleString.Location = new System.Drawing.Point(2, 0);
            this.groupBoxSingleString.Name = "groupBoxSingleString";
            this.groupBoxSingleString.Size = new System.Drawing.Size(1186, 110);
            this.groupBoxSingleString.TabIndex = 10;
            this.groupBoxSingleString.TabStop = false;
            this.groupBoxSingleString.Text = "Single String";
            this.groupBoxSingleString.Enter += new System.EventHandler(this.groupBoxSingleString_Enter);
            // 
            // lblComSettings
            // 
            this.lblComSettings.AutoSize = true;
            this.lblComSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblComSettings.Location = new System.Drawing.Point(1056, 46);
            this.lblComSettings.Name = "lblComSettings";
            this.lblComSettings.Size = new System.Drawing.Size(74, 15);
            this.lblComSettings.TabIndex = 11;
            this.lblComSettings.Text = "Com Setting";
            // 
            // cbShowComMonitor
            // 
            this.cbShowComMonitor.AutoSize = true;
            this.cbShowComMonitor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbShowComMonitor.Location = new System.Drawing.Point(887, 85);
            this.cbShowComMonitor.Name = "cbShowComMonitor";
            this.cbShowComMonitor.Size = new System.Drawing.Size(164, 19);
            this.cbShowComMonitor.TabIndex = 10;
            this.cbShowComMonitor.Text = "Monitor Communications";
            this.cbShowComMonitor.UseVisualStyleBackColor = true;
            this.cbShowComMonitor.CheckedChanged += new System.EventHandler(this.comMonitorCheckBox_CheckedChanged);
            // 
            // lblTotalLines
            // 
            this.lblTotalLines.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblTotalLines.AutoSize = true;
            this.lblTotalLines.Location = new System.Drawing.Point(7, 575);
            this.lblTotalLines.Name = "lblTotalLines";
            this.lblTotalLines.Size = new System.Drawing.Size(59, 13);
            this.lblTotalLines.TabIndex = 27;
            this.lblTotalLines.Text = "Total Lines";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.pictureBox1.Image = global::GartaRel.Properties.Resources.spinner2;
            this.pictureBox1.Location = new System.Drawing.Point(8, 591);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 28;
            this.pictureBox1.TabStop = false;
            // 
            // btnCancelFileLoad
            // 
            this.btnCancelFileLoad.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancelFileLoad.Location = new System.Drawing.Point(78, 612);
            this.btnCancelFileLoad.Name = "btnCancelFileLoad";
            this.btnCancelFileLoad.Size = new System.Drawing.Size(64, 23);
            this.btnCancelFileLoad.TabIndex = 29;
            this.btnCancelFileLoad.Text = "Cancel";
            this.btnCancelFileLoad.UseVisualStyleBackColor = true;
            this.btnCancelFileLoad.Click += new System.EventHandler(this.btnCancelFileLoad_Click);
            // 
            // lblOpsStatus
            // 
            this.lblOpsStatus.AutoSize = true;
            this.lblOpsStatus.Location = new System.Drawing.Point(78, 642);
            this.lblOpsStatus.Name = "lblOpsStatus";
            this.lblOpsStatus.Size = new System.Drawing.Size(56, 13);
            this.lblOpsStatus.TabIndex = 30;
            this.lblOpsStatus.Text = "OpsStatus";
            // 
            // lblIterationsCount
            // 
            this.lblIterationsCount.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblIterationsCount.AutoSize = true;
            this.lblIterationsCount.Location = new System.Drawing.Point(1025, 575);
            this.lblIterationsCount.Name = "lblIterationsCount";
            this.lblIterationsCount.Size = new System.Drawing.Size(50, 13);
            this.lblIterationsCount.TabIndex = 31;
            this.lblIterationsCount.Text = "Iterations";
            // 
            // lblCopyright
            // 
            this.lblCopyright.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblCopyright.AutoSize = true;
            this.lblCopyright.BackColor = System.Drawing.Color.Transparent;
            this.lblCopyright.Location = new System.Drawing.Point(472, 637);
            this.lblCopyright.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(51, 13);
            this.lblCopyright.TabIndex = 32;
            this.lblCopyright.Text = "Copyright";
            this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(1192, 659);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblIterationsCount);
            this.Controls.Add(this.lblOpsStatus);
            this.Controls.Add(this.groupBoxSingleString);
            this.Controls.Add(this.lblTotalLines);
            this.Controls.Add(this.groupBoxStringSequencer);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.btnCancelFileLoad);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblVersion);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "OBDAVIO Pump Commander";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.dataGridcontextMenuStrip.ResumeLayout(false);
            this.groupBoxStringSequencer.ResumeLayout(false);
            this.groupBoxEdit.ResumeLayout(false);
            this.groupBoxFile.ResumeLayout(false);
            this.groupBoxFile.PerformLayout();
            this.groupBoxExecution.ResumeLayout(false);
            this.groupBoxExecution.PerformLayout();
            this.groupBoxSingleString.ResumeLayout(false);
            this.groupBoxSingleString.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.DataGridView dataGrid;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.ContextMenuStrip dataGridcontextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pastToolStripMenuItem;
        private System.Windows.Forms.TextBox textBoxCmdString;
        private System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonSendString;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonSetUpCom;
        private System.Windows.Forms.CheckBox checkBoxAutoRun;
        private System.Windows.Forms.Button buttonTerminate;
        private System.Windows.Forms.GroupBox groupBoxStringSequencer;
        private System.Windows.Forms.GroupBox groupBoxEdit;
        private System.Windows.Forms.Button buttonDeleteRow;
        private System.Windows.Forms.Button buttonAddRow;
        private System.Windows.Forms.GroupBox groupBoxFile;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxFileName;
        private System.Windows.Forms.Button buttonFileSave;
        private System.Windows.Forms.Button buttonFileSaveAs;
        private System.Windows.Forms.Button buttonFileOpen;
        private System.Windows.Forms.GroupBox groupBoxExecution;
        private System.Windows.Forms.Button buttonGridTerminate;
        private System.Windows.Forms.Button buttonGridSingleStep;
        private System.Windows.Forms.CheckBox checkBoxStopOnError;
        private System.Windows.Forms.Button buttonStopGrid;
        private System.Windows.Forms.Button buttonStartGrid;
        private System.Windows.Forms.CheckBox checkBoxLoopForever;
        private System.Windows.Forms.GroupBox groupBoxSingleString;
        private System.Windows.Forms.CheckBox cbShowComMonitor;
        private System.Windows.Forms.Label lblComSettings;
        private System.Windows.Forms.Label lblTotalLines;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnCancelFileLoad;
        private System.Windows.Forms.CheckBox cbRunParallel;
        private System.Windows.Forms.Label lblOpsStatus;
        private System.Windows.Forms.Label lblIterationsCount;
        private System.Windows.Forms.Label lblCopyright;
    }
}
