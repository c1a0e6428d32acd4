namespace NimbleDeviceIntegrationApp.Forms
{
    partial class ManageDeviceUserForm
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
            DeviceUserListGrid = new System.Windows.Forms.DataGridView();
            panel1 = new System.Windows.Forms.Panel();
            label5 = new System.Windows.Forms.Label();
            DownloadUsersBtn = new System.Windows.Forms.Button();
            DownloadUserPictureBtn = new System.Windows.Forms.Button();
            ClearUsersBtn = new System.Windows.Forms.Button();
            btnDownloadFingerPrint = new System.Windows.Forms.Button();
            UploadToDeviceIDCombo = new System.Windows.Forms.ComboBox();
            DeviceIDFilterCombo = new System.Windows.Forms.ComboBox();
            BiotypeCombo = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            AttendanceCodeTextBox = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            RefreshGridBtn = new System.Windows.Forms.Button();
            UploadUsersToDeviceBtn = new System.Windows.Forms.Button();
            WorkProgressLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)DeviceUserListGrid).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // DeviceUserListGrid
            // 
            DeviceUserListGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DeviceUserListGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            DeviceUserListGrid.Location = new System.Drawing.Point(0, 65);
            DeviceUserListGrid.Name = "DeviceUserListGrid";
            DeviceUserListGrid.ReadOnly = true;
            DeviceUserListGrid.RowHeadersWidth = 51;
            DeviceUserListGrid.RowTemplate.Height = 29;
            DeviceUserListGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            DeviceUserListGrid.Size = new System.Drawing.Size(1608, 553);
            DeviceUserListGrid.TabIndex = 8;
            DeviceUserListGrid.SelectionChanged += DeviceUserListGrid_SelectionChanged;
            // 
            // panel1
            // 
            panel1.Controls.Add(label5);
            panel1.Controls.Add(DownloadUsersBtn);
            panel1.Controls.Add(DownloadUserPictureBtn);
            panel1.Controls.Add(ClearUsersBtn);
            panel1.Controls.Add(btnDownloadFingerPrint);
            panel1.Controls.Add(UploadToDeviceIDCombo);
            panel1.Controls.Add(DeviceIDFilterCombo);
            panel1.Controls.Add(BiotypeCombo);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(label4);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(AttendanceCodeTextBox);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(RefreshGridBtn);
            panel1.Controls.Add(UploadUsersToDeviceBtn);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(1608, 65);
            panel1.TabIndex = 6;
            // 
            // label5
            // 
            label5.BackColor = System.Drawing.SystemColors.ActiveCaption;
            label5.Location = new System.Drawing.Point(690, 2);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(2, 61);
            label5.TabIndex = 898;
            // 
            // DownloadUsersBtn
            // 
            DownloadUsersBtn.Location = new System.Drawing.Point(1246, 7);
            DownloadUsersBtn.Name = "DownloadUsersBtn";
            DownloadUsersBtn.Size = new System.Drawing.Size(119, 52);
            DownloadUsersBtn.TabIndex = 897;
            DownloadUsersBtn.Text = "Download Users to DB";
            DownloadUsersBtn.UseVisualStyleBackColor = true;
            DownloadUsersBtn.Click += DownloadUsersBtn_Click;
            // 
            // DownloadUserPictureBtn
            // 
            DownloadUserPictureBtn.Location = new System.Drawing.Point(1121, 6);
            DownloadUserPictureBtn.Name = "DownloadUserPictureBtn";
            DownloadUserPictureBtn.Size = new System.Drawing.Size(119, 52);
            DownloadUserPictureBtn.TabIndex = 897;
            DownloadUserPictureBtn.Text = "Download User Pictures to DB";
            DownloadUserPictureBtn.UseVisualStyleBackColor = true;
            DownloadUserPictureBtn.Click += DownloadUserPictureBtn_Click;
            // 
            // ClearUsersBtn
            // 
            ClearUsersBtn.Location = new System.Drawing.Point(1371, 7);
            ClearUsersBtn.Name = "ClearUsersBtn";
            ClearUsersBtn.Size = new System.Drawing.Size(102, 51);
            ClearUsersBtn.TabIndex = 894;
            ClearUsersBtn.Text = "Clear Users from Device";
            ClearUsersBtn.UseVisualStyleBackColor = true;
            ClearUsersBtn.Click += ClearUsersBtn_Click;
            // 
            // btnDownloadFingerPrint
            // 
            btnDownloadFingerPrint.Location = new System.Drawing.Point(1015, 6);
            btnDownloadFingerPrint.Name = "btnDownloadFingerPrint";
            btnDownloadFingerPrint.Size = new System.Drawing.Size(100, 52);
            btnDownloadFingerPrint.TabIndex = 15;
            btnDownloadFingerPrint.Text = "View Users In Device";
            btnDownloadFingerPrint.UseVisualStyleBackColor = true;
            btnDownloadFingerPrint.Click += btnDownloadFingerPrint_Click;
            // 
            // UploadToDeviceIDCombo
            // 
            UploadToDeviceIDCombo.FormattingEnabled = true;
            UploadToDeviceIDCombo.Location = new System.Drawing.Point(708, 31);
            UploadToDeviceIDCombo.Name = "UploadToDeviceIDCombo";
            UploadToDeviceIDCombo.Size = new System.Drawing.Size(188, 28);
            UploadToDeviceIDCombo.TabIndex = 14;
            // 
            // DeviceIDFilterCombo
            // 
            DeviceIDFilterCombo.FormattingEnabled = true;
            DeviceIDFilterCombo.Location = new System.Drawing.Point(130, 4);
            DeviceIDFilterCombo.Name = "DeviceIDFilterCombo";
            DeviceIDFilterCombo.Size = new System.Drawing.Size(195, 28);
            DeviceIDFilterCombo.TabIndex = 13;
            // 
            // BiotypeCombo
            // 
            BiotypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            BiotypeCombo.FormattingEnabled = true;
            BiotypeCombo.Items.AddRange(new object[] { "", "FingerPrint", "Face", "Card" });
            BiotypeCombo.Location = new System.Drawing.Point(404, 6);
            BiotypeCombo.Name = "BiotypeCombo";
            BiotypeCombo.Size = new System.Drawing.Size(151, 28);
            BiotypeCombo.TabIndex = 12;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(708, 7);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(174, 20);
            label3.TabIndex = 9;
            label3.Text = "Select Device for Process";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(332, 9);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(66, 20);
            label4.TabIndex = 9;
            label4.Text = "Bio Type";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(53, 10);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(73, 20);
            label1.TabIndex = 9;
            label1.Text = "Device ID";
            // 
            // AttendanceCodeTextBox
            // 
            AttendanceCodeTextBox.Location = new System.Drawing.Point(130, 34);
            AttendanceCodeTextBox.MaxLength = 6;
            AttendanceCodeTextBox.Name = "AttendanceCodeTextBox";
            AttendanceCodeTextBox.Size = new System.Drawing.Size(195, 27);
            AttendanceCodeTextBox.TabIndex = 10;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(22, 37);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(105, 20);
            label2.TabIndex = 11;
            label2.Text = "Enroll Number";
            // 
            // RefreshGridBtn
            // 
            RefreshGridBtn.Location = new System.Drawing.Point(570, 7);
            RefreshGridBtn.Name = "RefreshGridBtn";
            RefreshGridBtn.Size = new System.Drawing.Size(111, 52);
            RefreshGridBtn.TabIndex = 4;
            RefreshGridBtn.Text = "Load Users from DB";
            RefreshGridBtn.UseVisualStyleBackColor = true;
            RefreshGridBtn.Click += RefreshGridBtn_Click;
            // 
            // UploadUsersToDeviceBtn
            // 
            UploadUsersToDeviceBtn.Location = new System.Drawing.Point(902, 7);
            UploadUsersToDeviceBtn.Name = "UploadUsersToDeviceBtn";
            UploadUsersToDeviceBtn.Size = new System.Drawing.Size(107, 52);
            UploadUsersToDeviceBtn.TabIndex = 3;
            UploadUsersToDeviceBtn.Text = "Upload Users to Device";
            UploadUsersToDeviceBtn.UseVisualStyleBackColor = true;
            UploadUsersToDeviceBtn.Click += UploadUsersToDeviceBtn_Click;
            // 
            // WorkProgressLabel
            // 
            WorkProgressLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            WorkProgressLabel.Location = new System.Drawing.Point(0, 618);
            WorkProgressLabel.Name = "WorkProgressLabel";
            WorkProgressLabel.Size = new System.Drawing.Size(1608, 34);
            WorkProgressLabel.TabIndex = 7;
            WorkProgressLabel.Text = "...";
            WorkProgressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ManageDeviceUserForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1608, 652);
            Controls.Add(DeviceUserListGrid);
            Controls.Add(panel1);
            Controls.Add(WorkProgressLabel);
            Name = "ManageDeviceUserForm";
            Text = "Manage Device User Form";
            Load += ManageDeviceUserForm_Load;
            ((System.ComponentModel.ISupportInitialize)DeviceUserListGrid).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.DataGridView DeviceUserListGrid;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button RefreshGridBtn;
        private System.Windows.Forms.Button UploadUsersToDeviceBtn;
        private System.Windows.Forms.Label WorkProgressLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox AttendanceCodeTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox BiotypeCombo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox DeviceIDFilterCombo;
        private System.Windows.Forms.ComboBox UploadToDeviceIDCombo;
        private System.Windows.Forms.Button btnDownloadFingerPrint;
        private System.Windows.Forms.Button ClearUsersBtn;
        private System.Windows.Forms.Button DownloadUserPictureBtn;
        private System.Windows.Forms.Button DownloadUsersBtn;
        private System.Windows.Forms.Label label5;
    }
}
