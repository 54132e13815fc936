/*
 * A fixed-size modal WinForms dialog: the constructor builds its controls, and ShowExceptionReport
 * fills them from its arguments, then blocks in ShowDialog until the close button, Enter or Escape
 * dismisses it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RaldeZo
{
    /// <summary>
    /// Modal report of an exception for desktop users: who and where, the message and detail,
    /// and whether the report mail went out.
    /// </summary>
    public class ExceptionReportView : Form
    {
        private Label lblInfo;
        private TextBox txtMessage;
        private TextBox txtDetail;
        private Label lblStatus;
        private Button btnClose;

        public ExceptionReportView()
        {
            // Creates the controls that ShowExceptionReport writes to; without it those fields
            // stay null.
            InitializeComponent();
        }

        /// <summary>
        /// Fills the dialog and shows it; returns when the user closes it.
        /// </summary>
        public void ShowExceptionReport(string applicationName, string username, string ipAddress, Exception exception, bool isSent)
        {
            lblInfo.Text = string.Format("โปรแกรม : {0}\r\nผู้ใช้ : {1}\r\nหมายเลข IP : {2}", applicationName, username, ipAddress);
            txtMessage.Text = exception.Message;
            // ToString adds the exception type, inner exceptions and stack trace, so the detail
            // box holds more than the message box.
            txtDetail.Text = exception.ToString();
            if (isSent)
            {
                lblStatus.ForeColor = Color.Green;
                lblStatus.Text = "ส่งรายงานข้อผิดพลาดถึงผู้ดูแลระบบเรียบร้อยแล้ว";
            }
            else
            {
                lblStatus.ForeColor = Color.Red;
                lblStatus.Text = "ไม่สามารถส่งรายงานข้อผิดพลาดถึงผู้ดูแลระบบได้";
            }
            // Comes last because it blocks until the dialog closes; a null exception throws
            // earlier, before the dialog appears.
            ShowDialog();
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.txtMessage = new TextBox();
            this.txtDetail = new TextBox();
            this.lblStatus = new Label();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(560, 66);
            this.lblInfo.TabIndex = 0;
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new Point(12, 78);
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.Size = new Size(560, 20);
            this.txtMessage.TabIndex = 1;
            // 
            // txtDetail
            // 
            this.txtDetail.Location = new Point(12, 104);
            this.txtDetail.Multiline = true;
            this.txtDetail.Name = "txtDetail";
            this.txtDetail.ReadOnly = true;
            this.txtDetail.ScrollBars = ScrollBars.Both;
            this.txtDetail.Size = new Size(560, 200);
            this.txtDetail.TabIndex = 2;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new Point(12, 313);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(470, 23);
            this.lblStatus.TabIndex = 3;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(497, 310);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 26);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "ปิด";
            // 
            // ExceptionReportView
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(584, 348);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.txtDetail);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceptionReportView";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "รายงานข้อผิดพลาด";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
