/*
 * Shows a modal message box with a status image, a sound and a short countdown, then closes
 * itself. The constructor stores the type, text and image, builds the controls and blocks in
 * ShowDialog. The Load handler picks the sound, title, colour and text from the type and starts a
 * one-second timer. Each tick lowers the remaining time and rewrites the label with the new
 * leading digit. The dialog closes when the count reaches zero, about two seconds after it opens.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RaldeZo.Dialogs
{
    public class MessageDialog : Form
    {
        /// <summary>
        /// Load and Tick use this value to pick the sound, title, colour and fixed text. Null
        /// matches no branch, so it plays nothing and leaves the label blank, yet the timer still
        /// closes the dialog.
        /// </summary>
        public enum TypeMessages
        {
            Null,
            Error,
            NotNull,
            Complete,
            Status1,
            Status2,
            Ok
        };

        /// <summary>
        /// Milliseconds left before closing. It is set to 2000 in Load and lowered by 1000 on each
        /// tick, so it only takes the values 2000, 1000 and 0.
        /// </summary>
        private int Count;
        private TypeMessages TypeMessage;
        /// <summary>
        /// Used as label text only for Error and Ok; the other types show fixed text. A null value
        /// passes the != "" check and leaves just the digit on the label.
        /// </summary>
        private string Message = "";

        private Image image;

        private IContainer components;
        private Label lblMessage;
        private PictureBox picStatus;
        private Timer tmrCountdown;

        /// <summary>
        /// ShowDialog runs inside the constructor, so creating the dialog displays it and blocks
        /// until it closes. The instance is already closed and disposed, its timer with it, when
        /// the constructor returns.
        /// </summary>
        public MessageDialog(TypeMessages typeMessage, string message, Image image)
        {
            this.TypeMessage = typeMessage;
            this.Message = message;
            this.image = image;

            InitializeComponent();
            // Clears the designer placeholder, so the label stays blank for Null, and for Ok with
            // an empty message.
            lblMessage.Text = "";
            ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so this call releases
            // it and, through components, the timer.
            Dispose();
        }

        private void MessageDialog_Load(object sender, EventArgs e)
        {
            // Matches the trailing 2 written below. After one tick the label shows 1, and after
            // two ticks it shows 0 and the form closes.
            Count = 2000;

            //Error
            if (TypeMessage == TypeMessages.Error)
            {
                // Every branch except Ok opens Error.mp3 from the Sound folder under the startup
                // path; Ok opens Complete.mp3.
                MP3 mp3 = new MP3();
                mp3.Close();
                mp3.Open(System.Windows.Forms.Application.StartupPath + @"\Sound\Error.mp3");
                mp3.Play(false);
              
                this.Text = "พบข้อผิดพลาด";
                picStatus.Image = image;
                lblMessage.ForeColor = Color.Red;
                if (Message != "")
                { 
                    // The appended digit is the starting countdown value in seconds; Tick replaces
                    // it each second.
                    lblMessage.Text = Message + "2";
                }
                else
                {
                    lblMessage.Text = "ข้อมูลที่สแกนไม่ถูกต้อง กรุณาตรวจสอบ...2";
                }
            }
            else if (TypeMessage == TypeMessages.NotNull)
            {
                MP3 mp3 = new MP3();
                mp3.Close();
                mp3.Open(System.Windows.Forms.Application.StartupPath + @"\Sound\Error.mp3");
                mp3.Play(false);

                this.Text = "พบข้อผิดพลาด";
                picStatus.Image = image;
                lblMessage.ForeColor = Color.Red;
                lblMessage.Text = "GiftVoucher นี้มีอยู่ในระบบแล้ว...2";
            }
            else if (TypeMessage == TypeMessages.Complete)
            {
                MP3 mp3 = new MP3();
                mp3.Close();
                mp3.Open(System.Windows.Forms.Application.StartupPath + @"\Sound\Error.mp3");
                mp3.Play(false);

                this.Text = "พบข้อผิดพลาด";
                picStatus.Image = image;
                lblMessage.ForeColor = Color.Red;
                lblMessage.Text = "รายการนี้ถูกจัดเข้าซองเรียบร้อยแล้ว...2";
            }
            else if (TypeMessage == TypeMessages.Status1)
            {
                MP3 mp3 = new MP3();
                mp3.Close();
                mp3.Open(System.Windows.Forms.Application.StartupPath + @"\Sound\Error.mp3");
                mp3.Play(false);

                this.Text = "พบข้อผิดพลาด";
                picStatus.Image = image;
                lblMessage.ForeColor = Color.Red;
                lblMessage.Text = "รายการนี้ยังไม่มีการจัด GiftVoucher ...2";
            }
            else if (TypeMessage == TypeMessages.Status2)
            {
                MP3 mp3 = new MP3();
                mp3.Close();
                mp3.Open(System.Windows.Forms.Application.StartupPath + @"\Sound\Error.mp3");
                mp3.Play(false);

                this.Text = "พบข้อผิดพลาด";
                picStatus.Image = image;
                lblMessage.ForeColor = Color.Red;
                lblMessage.Text = "รายการนี้มีการจัด GiftVoucher ไว้เรียบร้อยแล้ว...2";
            }

            //Complete
            else if (TypeMessage == TypeMessages.Ok)
            {
                MP3 mp3 = new MP3();
                mp3.Close();
                mp3.Open(System.Windows.Forms.Application.StartupPath + @"\Sound\Complete.mp3");
                mp3.Play(false);
                this.Text = "บันทึกข้อมูลเสร็จสมบูรณ์";
                picStatus.Image = image;
                lblMessage.ForeColor = Color.Green;
                if (Message != "")
                {
                    lblMessage.Text = Message + "2";
                }
            }
            // Started only after the label is filled, so the first tick comes one second after
            // load.
            tmrCountdown.Enabled = true;
            tmrCountdown.Start();
        }

       
        
        private void tmrCountdown_Tick(object sender, EventArgs e)
        {
            // Example: 2000 becomes 1000, whose first character is 1; the next tick gives 0.
            Count = Count - 1000;
            //Error
            if (TypeMessage == TypeMessages.Error)
            {
                if (Message != "")
                {
                    lblMessage.Text = Message + Count.ToString().Substring(0, 1);
                }
                else
                {
                    lblMessage.Text = "ข้อมูลที่สแกนไม่ถูกต้อง กรุณาตรวจสอบ..." + Count.ToString().Substring(0, 1);
                }
            }
            else if (TypeMessage == TypeMessages.NotNull)
            {
                lblMessage.Text = "GiftVoucher นี้มีอยู่ในระบบแล้ว..." + Count.ToString().Substring(0, 1);
            }
            else if (TypeMessage == TypeMessages.Complete)
            {
                lblMessage.Text = "รายการนี้ถูกจัดเข้าซองเรียบร้อยแล้ว..." + Count.ToString().Substring(0, 1);
            }
            else if (TypeMessage == TypeMessages.Status1)
            {
                lblMessage.Text = "รายการนี้ยังไม่มีการจัด GiftVoucher..." + Count.ToString().Substring(0, 1);
            }
            else if (TypeMessage == TypeMessages.Status2)
            {
                lblMessage.Text = "รายการนี้มีการจัด GiftVoucher ไว้เรียบร้อยแล้ว..." + Count.ToString().Substring(0, 1);
            }
            //Complete
            else if (TypeMessage == TypeMessages.Ok)
            {
                if (Message != "")
                {
                    lblMessage.Text = Message + Count.ToString().Substring(0, 1);
                }
            }
            // Closing ends ShowDialog in the constructor, which then disposes the form.
            if (Count == 0)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer was created with this container, so disposing components stops and
            // releases the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblMessage = new Label();
            this.picStatus = new PictureBox();
            this.tmrCountdown = new Timer(this.components);
            ((ISupportInitialize)(this.picStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Font = new Font("AngsanaUPC", 17F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(222)));
            this.lblMessage.Location = new Point(136, 34);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(351, 39);
            this.lblMessage.TabIndex = 5;
            this.lblMessage.Text = "ข้อความ";
            this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // picStatus
            // 
            this.picStatus.Location = new Point(18, 3);
            this.picStatus.Name = "picStatus";
            this.picStatus.Size = new Size(100, 100);
            this.picStatus.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picStatus.TabIndex = 4;
            this.picStatus.TabStop = false;
            // 
            // tmrCountdown
            // 
            this.tmrCountdown.Interval = 1000;
            this.tmrCountdown.Tick += new EventHandler(this.tmrCountdown_Tick);
            // 
            // MessageDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(499, 106);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.picStatus);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageDialog";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Message";
            this.Load += new EventHandler(this.MessageDialog_Load);
            ((ISupportInitialize)(this.picStatus)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
