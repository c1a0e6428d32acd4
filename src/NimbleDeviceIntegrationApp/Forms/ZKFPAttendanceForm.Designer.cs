namespace NimbleDeviceIntegrationApp.Forms
{
    partial class ZKFPAttendanceForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.BtnAttendance = new System.Windows.Forms.Button();
            this.lblEnrollNumber = new System.Windows.Forms.Label();
            this.EnrollNumberTextbox = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.ChangeLoginForm = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // BtnAttendance
            // 
            this.BtnAttendance.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.BtnAttendance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.BtnAttendance.Location = new System.Drawing.Point(213, 182);
            this.BtnAttendance.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.BtnAttendance.Name = "BtnAttendance";
            this.BtnAttendance.Size = new System.Drawing.Size(164, 45);
            this.BtnAttendance.TabIndex = 1;
            this.BtnAttendance.Text = "Start Attendance";
            this.BtnAttendance.UseVisualStyleBackColor = false;
            this.BtnAttendance.Click += new System.EventHandler(this.BtnAttendance_Click);
            // 
            // lblEnrollNumber
            // 
            this.lblEnrollNumber.AutoSize = true;
            this.lblEnrollNumber.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.lblEnrollNumber.Font = new System.Drawing.Font("Segoe UI", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblEnrollNumber.Location = new System.Drawing.Point(216, 89);
            this.lblEnrollNumber.Name = "lblEnrollNumber";
            this.lblEnrollNumber.Size = new System.Drawing.Size(139, 28);
            this.lblEnrollNumber.TabIndex = 5;
            this.lblEnrollNumber.Text = "Enroll Number";
            // 
            // EnrollNumberTextbox
            // 
            this.EnrollNumberTextbox.AcceptsTab = true;
            this.EnrollNumberTextbox.BackColor = System.Drawing.SystemColors.Window;
            this.EnrollNumberTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.EnrollNumberTextbox.Font = new System.Drawing.Font("Segoe UI", 19.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.EnrollNumberTextbox.Location = new System.Drawing.Point(213, 118);
            this.EnrollNumberTextbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EnrollNumberTextbox.MaxLength = 10;
            this.EnrollNumberTextbox.Multiline = true;
            this.EnrollNumberTextbox.Name = "EnrollNumberTextbox";
            this.EnrollNumberTextbox.Size = new System.Drawing.Size(164, 60);
            this.EnrollNumberTextbox.TabIndex = 2;
            this.EnrollNumberTextbox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.EnrollNumberTextbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EnrollNumberTextbox_KeyPress);
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblStatus.Location = new System.Drawing.Point(0, 302);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.lblStatus.Size = new System.Drawing.Size(598, 34);
            this.lblStatus.TabIndex = 7;
            this.lblStatus.Text = "Message:";
            // 
            // ChangeLoginForm
            // 
            this.ChangeLoginForm.AutoSize = true;
            this.ChangeLoginForm.Location = new System.Drawing.Point(255, 244);
            this.ChangeLoginForm.Name = "ChangeLoginForm";
            this.ChangeLoginForm.Size = new System.Drawing.Size(68, 15);
            this.ChangeLoginForm.TabIndex = 8;
            this.ChangeLoginForm.TabStop = true;
            this.ChangeLoginForm.Text = "Login Form";
            this.ChangeLoginForm.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLoginForm_LinkClicked);
            // 
            // ZKFPAttendanceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.ClientSize = new System.Drawing.Size(598, 336);
            this.Controls.Add(this.ChangeLoginForm);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.EnrollNumberTextbox);
            this.Controls.Add(this.lblEnrollNumber);
            this.Controls.Add(this.BtnAttendance);
            this.Name = "ZKFPAttendanceForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ZKFP Attendance Form";
            this.Load += new System.EventHandler(this.AttendanceForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button BtnAttendance;
        private System.Windows.Forms.Label lblEnrollNumber;
        private System.Windows.Forms.TextBox EnrollNumberTextbox;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.LinkLabel ChangeLoginForm;
    }
}
