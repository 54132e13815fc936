/*
 * Static helpers for a WinForms app: a check-digit calculation that builds an EMS-style code, a
 * 13-digit ID checksum test, a lookup of the machine's first usable IPv4 address, and TextBox,
 * CheckBox and Control helpers that attach handlers for number formatting, Enter-key actions,
 * read-only and enabled toggling, plus input-language lookup and scrolling. The methods share no
 * state. Each extension method subscribes a new lambda every time it is called, so calling one
 * twice on the same control attaches two handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace RaldeZo
{
    public static class Util
    {
        /// <summary>
        /// สร้างรหัส ems โดยพิจารณาจาก
        /// -ประเภทพัสดุ ส่ง หรือ รับ
        /// -รหัสบริษัท
        /// -ลำดับ
        /// ตรวจสอบ
        /// -หลักสุดท้าย เท่ากับ 5 เพราะว่า นำผลรวมจากการคำนวนมาหา mod 11 แล้วได้เท่ากับ 0
        /// </summary>
        public static string GenerateEMSCode(string postType, int companyCode, int serial)
        {
            // Joins companyCode as two digits and serial as six into one string and turns each
            // character into an int. companyCode 0–99 and serial 0–999999 keep it at eight digits,
            // while a negative value puts a minus sign in the string and Convert.ToInt32 throws on
            // it.
            List<int> orders = (companyCode.ToString("D2") + serial.ToString("D6")).ToList().ConvertAll(c => Convert.ToInt32(c.ToString()));
            // Each digit of the eight-digit constant is a weight multiplied by the digit at the
            // same position, and the sum is taken mod 11. For companyCode 1 and serial 1 the
            // digits are 0,1,0,0,0,0,0,1, the sum is 1*6 + 1*7 = 13, and 13 % 11 = 2.
            int checkdigit14 = 86423597.ToString("D8").ToList().ConvertAll(c => Convert.ToInt32(c.ToString())).Select((t, i) => t * orders[i]).Sum() % 11;

            int checkdigit15;
            // Remainders 0 and 1 map to fixed digits, and any other remainder r gives 11 - r. The
            // example's 2 yields 9, so the code becomes postType followed by 010000019TH.
            switch (checkdigit14)
            {
                case 0:
                    checkdigit15 = 5;
                    break;
                case 1:
                    checkdigit15 = 0;
                    break;
                default:
                    checkdigit15 = 11 - checkdigit14;
                    break;
            }

            // postType is put in front of the formatted digits as it is, with no check of its
            // length or content.
            return string.Format(postType + "{0:D2}{1:D6}{2}TH", companyCode, serial, checkdigit15);
        }

        /// <summary>
        /// Returns true with the first DNS-eligible unicast IPv4 address of an up, non-loopback
        /// interface. ipAddress is left untouched when nothing qualifies, and errorMsg stays empty
        /// in that case.
        /// </summary>
        public static bool GetActiveIPAddress(ref string ipAddress, out string errorMsg)
        {
            errorMsg = string.Empty;

            // When no network is available or no interface exists, a message goes into errorMsg
            // and false is returned; these are the only paths that fill errorMsg.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                errorMsg = "ขออภัย ไม่สามารถดึงเน็ตเวิร์กการ์ดที่ใช้เชื่อมต่อได้ กรุณาติดต่อผู้ดูแลระบบ";
                return false;
            }

            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            if (interfaces.Length == 0)
            {
                errorMsg = "ขออภัย ไม่สามารถดึงเน็ตเวิร์กการ์ดที่ใช้เชื่อมต่อได้ กรุณาติดต่อผู้ดูแลระบบ";
                return false;
            }

            // Interfaces are tried in the order the system returns them, and the first qualifying
            // address wins, so with several active adapters the result depends on that order.
            foreach (NetworkInterface adapter in interfaces)
            {
                if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback && adapter.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (UnicastIPAddressInformation unicastAddress in adapter.GetIPProperties().UnicastAddresses)
                    {
                        // Only an IPv4 address gives the four dotted bytes; IPv6 ones are passed over.
                        if (unicastAddress.IsDnsEligible && unicastAddress.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            byte[] ipBytes = unicastAddress.Address.GetAddressBytes();
                            // Builds the dotted form from the four bytes, e.g. bytes 192,168,1,10
                            // give 192.168.1.10.
                            ipAddress = ipBytes[0] + "." + ipBytes[1] + "." + ipBytes[2] + "." + ipBytes[3];
                            return true;
                        }
                    }
                }
            }

            return false;
        }
      
        /// <summary>
        /// ตรวจสอบเลข 13 หลัก
        /// </summary>
        /// <param name="nationalID">type: string</param>
        /// <returns>boolean</returns>
        public static bool IsNationalIDValid(string nationalID)
        {

            // Exactly 13 digits with a non-zero first digit; anything else returns false without
            // computing the sum.
            const string pattern = @"^[1-9]\d{12}$";

            var isValid = false;

            Regex regex = new Regex(pattern);

            // Spaces and dashes are stripped first, so 1-2345-67890-12-1 is tested as
            // 1234567890121. A null nationalID throws here.
            string id = nationalID.Replace(" ", string.Empty).Replace("-", string.Empty);
            if (regex.IsMatch(id))
            {
                int sum = 0;

                // Weights run from 13 for the first digit down to 2 for the twelfth; the
                // thirteenth digit is the check digit and is left out of the sum.
                for (int i = 0; i < id.Length - 1; i++)
                {
                    sum = sum + int.Parse(id[i].ToString()) * (13 - (i));
                }

                // The check digit is (11 - sum % 11) % 10. For 1234567890121 the weighted sum is
                // 352, 352 % 11 = 0 and (11 - 0) % 10 = 1, which matches the last digit, so the ID
                // is valid.
                int subsum2 = (11 - sum % 11) % 10;

                isValid = Convert.ToInt32(id.Substring(id.Length - 1, 1)) == subsum2;
            }


            return isValid;
        }

        /// <summary>
        /// จัดรูปแบบของเลขหลักหมื่น
        /// </summary>
        /// <param name="txt">type: TextBox</param>
        public static void FormatAsNumberOnChanged(this TextBox txt)
        {
            txt.TextChanged += (object sender, EventArgs args) =>
            {
                var t = (TextBox)sender;

                int num;
                // AllowThousands alone rejects signs, decimal points and surrounding spaces, so
                // such text, and values beyond int range, stays as typed.
                if (int.TryParse(t.Text, NumberStyles.AllowThousands, FormatProviderHelper.formatProviderTH, out num))
                {
                    // N0 formats with the current culture, so 12345 becomes 12,345 under a culture
                    // using a comma. The caret is moved to the end afterwards because replacing
                    // Text moves it.
                    t.Text = String.Format("{0:N0}", num);
                    t.SelectionStart = t.Text.Length;
                }

            };
        }

        public static void SetDefaultButton(this TextBox txt, Button btn)
        {
            // AcceptsReturn lets a multiline box keep the Enter key instead of passing it to the
            // form's accept button.
            txt.AcceptsReturn = true;

            txt.KeyDown += (object sender, KeyEventArgs args) =>
            {
                if (args.KeyCode == Keys.Return)
                {
                    btn.PerformClick();
                    // SuppressKeyPress keeps Enter from reaching the box, so no line break is
                    // inserted after the button is clicked.
                    args.SuppressKeyPress = true;
                }

            };
        }

        public static void SetTextboxesAsReadOnly(Control masterControl, bool readOnly)
        {
            foreach (Control ctrl in masterControl.Controls)
            {
                // Controls that hold children are recursed into and never changed themselves; only
                // childless controls are tested.
                if (ctrl.Controls.Count > 0)
                    SetTextboxesAsReadOnly(ctrl, readOnly);
                else
                {
                    // The type name must be exactly TextBox, so classes derived from TextBox keep
                    // their ReadOnly value.
                    if (ctrl.GetType().Name == "TextBox")
                    {
                        ((TextBox)ctrl).ReadOnly = readOnly;
                    }
                }
            }
        }

        public static void SetDefaultAction(this TextBox txt, Action action)
        {
            txt.AcceptsReturn = true;

            txt.KeyDown += (object sender, KeyEventArgs args) =>
            {
                if (args.KeyCode == Keys.Return)
                {
                    // The action runs synchronously inside KeyDown, before the key press is
                    // suppressed.
                    action.Invoke();
                    args.SuppressKeyPress = true;
                }

            };
        }

        /// <summary>
        /// ดึงภาษาอินพุตตามชื่อเลย์เอาต์
        /// </summary>
        public static InputLanguage GetInputLanguage(string language)
        {

            foreach (InputLanguage inputLanguage in InputLanguage.InstalledInputLanguages)
            {
                // LayoutName must match exactly, case included; with no match the system's default
                // input language is returned.
                if (inputLanguage.LayoutName.Equals(language))
                    return inputLanguage;
            }

            return InputLanguage.DefaultInputLanguage;
        }

        public static void SetTextBoxesEnabledbyCheckBox(this CheckBox chk, GroupBox grp)
        {
            chk.CheckedChanged += (object sender, EventArgs args) =>
            {
                // Only the group box's direct TextBox children are changed, and only when the
                // check state changes, so their initial Enabled value stays until the first
                // toggle.
                foreach (Control ctrl in grp.Controls)
                {
                    if (ctrl is TextBox)
                        ctrl.Enabled = chk.Checked;
                }
            };
        }

        /// <summary>
        /// Win32 SendMessage, used only by ScrollToBottom; its return value is ignored.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);
        private const int WM_VSCROLL = 0x115;
        private const int SB_BOTTOM = 7;

        /// <summary>
        /// เลื่อนลงล่าง
        /// </summary>
        public static void ScrollToBottom(TextBox tb)
        {
            // Sends WM_VSCROLL with SB_BOTTOM straight to the box's window; reading Handle creates
            // the window if it does not exist yet.
            SendMessage(tb.Handle, WM_VSCROLL, (IntPtr)SB_BOTTOM, IntPtr.Zero);
        }



    }
}
