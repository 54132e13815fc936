/*
 * Keeps per-control validation rules for a WinForms form and shows failures through an
 * ErrorProvider. Each registering method subscribes a handler to the control's Validated event,
 * stores its message under the control's Name, and adds the control to a list. The handlers call
 * AddError or RemoveError, which keep validationErrors and the ErrorProvider in step, so HasErrors
 * reflects the last check of each control. ValidateErrors raises Validated on every registered
 * control to check them all at once. Clear wipes shown errors and the error set but keeps the
 * registrations, and control names serve as keys throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace RaldeZo
{
    public class ValidationHandler
    {
        ErrorProvider errProvider;
        /// <summary>
        /// Set only by the Regex constructor and read by txt_ValidateCustomText; with the other
        /// constructors it stays null, so ValidateCustomText needs that constructor.
        /// </summary>
        public Regex regexCustomText;

        List<Control> ctrls = new List<Control>();
        /// <summary>
        /// One message per control Name, added at registration. Dictionary.Add throws
        /// ArgumentException if a Name is registered twice, so each control can carry only one
        /// rule.
        /// </summary>
        Dictionary<string, string> validationMessages = new Dictionary<string, string>();
        /// <summary>
        /// Names of controls currently failing, with their message; its count drives HasErrors.
        /// </summary>
        Dictionary<string, string> validationErrors = new Dictionary<string, string>();
        /// <summary>
        /// Maps a RadioButton's or CheckBox's Name to the TextBox it enables.
        /// </summary>
        Dictionary<string, TextBox> associatedTextBoxes = new Dictionary<string, TextBox>();

        /// <summary>
        /// Read by ValidateEmail when it builds its message and by the email regex at every
        /// validation. Changing it in between changes the check but not the message.
        /// </summary>
        public string emailDomain = string.Empty;

        public ValidationHandler(ErrorProvider errProvider, string emailDomain)
        {
            this.errProvider = errProvider;
            this.emailDomain = emailDomain;
        }

        public ValidationHandler(ErrorProvider errProvider, Regex regex)
        {
            this.errProvider = errProvider;
            this.regexCustomText = regex;
        }

        public ValidationHandler(ErrorProvider errProvider)
        {
            this.errProvider = errProvider;
        }

        void AddError(Control ctrl)
        {
            // The ContainsKey check keeps repeated failures of one control from throwing, while
            // the ErrorProvider text is set again each time.
            if (!validationErrors.ContainsKey(ctrl.Name))
                validationErrors.Add(ctrl.Name, validationMessages[ctrl.Name]);

            errProvider.SetError(ctrl, validationMessages[ctrl.Name]);
        }

        void RemoveError(Control ctrl)
        {
            errProvider.SetError(ctrl, "");
            if (validationErrors.ContainsKey(ctrl.Name))
                validationErrors.Remove(ctrl.Name);
        }

        /// <summary>
        /// Raises the Validated event of each registered control, so every one gets checked.
        /// </summary>
        public void ValidateErrors()
        {
            foreach (Control ctrl in ctrls)
            {
                // OnValidated is protected on Control, so it is reached through reflection. This
                // runs every Validated handler on the control, in registration order.
                typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctrl, new object[] { EventArgs.Empty });
            }
        }

        public bool HasErrors
        {
            get
            {
                return this.validationErrors.Count > 0;
            }
        }

        public void Clear()
        {
            errProvider.Clear();
            // Registrations and subscribed handlers stay in place, so the next validation fills
            // the errors again.
            validationErrors.Clear();
        }

        public void ValidateNonEmptyWhenChecked(RadioButton rad, TextBox txt,string fieldName)
        {
            rad.CheckedChanged += rad_ValidatedNonEmptyWhenChecked;
            // The radio's Name is the key the CheckedChanged handler uses to find the text box;
            // the text box itself gets the plain non-empty rule.
            associatedTextBoxes.Add(rad.Name, txt);

            ValidateNonEmpty(txt, fieldName);
        }

        public void ValidateNonEmptyWhenChecked(CheckBox chk, TextBox txt, string fieldName)
        {
            chk.CheckedChanged += chk_ValidatedNonEmptyWhenChecked;
            associatedTextBoxes.Add(chk.Name, txt);

            ValidateNonEmpty(txt, fieldName);
        }

        public void ValidateNonEmpty(TextBox txt, string fieldName)
        {          
            txt.Validated += txt_ValidatedNonEmpty;
            validationMessages.Add(txt.Name, string.Format("กรุณาระบุ {0}", fieldName));
            ctrls.Add(txt);
        }

        public void ValidateNotSelected(ComboBox cbo, string fieldName)
        {
            cbo.Validated += cbo_ValidatedNotSelected;
            validationMessages.Add(cbo.Name, string.Format("กรุณาเลือก {0}", fieldName));
            ctrls.Add(cbo);
        }

        public void ValidateEmail(TextBox txt)
        {
            txt.Validated += txt_ValidatedEmail;
            validationMessages.Add(txt.Name, string.Format("อีเมลต้องลงท้ายด้วย {0}", emailDomain));
            ctrls.Add(txt);
        }

        public void ValidateCustomText(TextBox txt)
        {
            txt.Validated += txt_ValidateCustomText;
            validationMessages.Add(txt.Name, "ข้อมูลไม่ถูกต้อง(รูปแบบกำหนดเอง)");
            ctrls.Add(txt);
        }

        void txt_ValidateCustomText(object sender, EventArgs e)
        {
            var txt = (TextBox)sender;

            if (regexCustomText.IsMatch(txt.Text))
            {
                RemoveError(txt);
            }
            else
            {
                AddError(txt);
            }
        }

        void txt_ValidatedEmail(object sender, EventArgs e)
        {
            var txt = (TextBox)sender;
            // The whole text must be the address, ending in emailDomain as it is written.
            var reg = new Regex(@"^\w+([-+.']\w+)*" + Regex.Escape(emailDomain) + "$");

            if (reg.IsMatch(txt.Text))
            {
                RemoveError(txt);
            }
            else
            {
                AddError(txt);
            }
        }

        void cbo_ValidatedNotSelected(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;

            // No selection counts as missing, and so does an item whose text starts with the same
            // prefix ValidateNotSelected's message uses, which lets a prompt item sit in the list.
            // The index test comes first, so SelectedItem is not read when it is null.
            if (cbo.SelectedIndex < 0 || cbo.SelectedItem.ToString().StartsWith("กรุณาเลือก"))
            {
                AddError(cbo);
            }
            else
            {
                RemoveError(cbo);
            }
        }

        void rad_ValidatedNonEmptyWhenChecked(object sender, EventArgs e)
        {
            RadioButton rad = (RadioButton)sender;
            var txt = associatedTextBoxes[rad.Name];

            // Checking enables and focuses the box so it is validated when focus leaves.
            // Unchecking disables it and drops its error, matching txt_ValidatedNonEmpty, which
            // passes disabled boxes.
            if (rad.Checked)
            {
                txt.Enabled = true;
                txt.Focus();
            }
            else
            {
                txt.Enabled = false;
                RemoveError(txt);
            }
        }

        void chk_ValidatedNonEmptyWhenChecked(object sender, EventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            var txt = associatedTextBoxes[chk.Name];

            if (chk.Checked)
            {
                txt.Enabled = true;
                txt.Focus();
            }
            else
            {
                txt.Enabled = false;
                RemoveError(txt);
            }
        }

        void txt_ValidatedNonEmpty(object sender, EventArgs e)
        {
            var txt = (TextBox)sender;

            // Read-only or disabled boxes always pass; otherwise whitespace-only text fails.
            if (!txt.ReadOnly && txt.Enabled)
                if (txt.Text.Trim().Length == 0)
                {
                    AddError(txt);
                }
                else
                {
                    RemoveError(txt);
                }
            else
            {
                RemoveError(txt);
            }

        }

        public void ValidateInteger(TextBox txt, string fieldName, bool allowsEmpty)
        {
            // allowsEmpty picks which of two handlers is attached; the message is the same either
            // way.
            if(allowsEmpty)
                txt.Validated += txt_ValidatedIntegerAllowsEmpty;
            else
                txt.Validated += txt_ValidatedInteger;
            
            validationMessages.Add(txt.Name, "กรุณาระบุ " + fieldName + " เป็นตัวเลขจำนวนเต็ม");
            ctrls.Add(txt);
        }

        public void ValidateDouble(TextBox txt, string fieldName, bool allowsEmpty)
        {
            if (allowsEmpty)
                txt.Validated += txt_ValidatedDoubleAllowsEmpty;
            else
                txt.Validated += txt_ValidatedDouble;

            validationMessages.Add(txt.Name, "กรุณาระบุ " + fieldName + " เป็นตัวเลข");
            ctrls.Add(txt);
        }
        
        void txt_ValidatedInteger(object sender, EventArgs e)
        {
            var txt = (TextBox)sender;

            // Read-only boxes are skipped without clearing an earlier error, unlike
            // txt_ValidatedNonEmpty, and Enabled is not consulted.
            if (!txt.ReadOnly)
            {
                if (RaldeZo.NumberingHelper.IsInteger(txt.Text))
                {
                    RemoveError(txt);
                }
                else
                {
                    AddError(txt);
                }
            }
        }

        void txt_ValidatedDouble(object sender, EventArgs e)
        {
            var txt = (TextBox)sender;

            if (!txt.ReadOnly)
            {
                if (RaldeZo.NumberingHelper.IsDouble(txt.Text))
                {
                    RemoveError(txt);
                }
                else
                {
                    AddError(txt);
                }
            }
        }

        void txt_ValidatedIntegerAllowsEmpty(object sender, EventArgs e)
        {
            var txt = (TextBox)sender;

            if (!txt.ReadOnly)
            {
                // Blank or whitespace-only text passes; anything else must satisfy
                // NumberingHelper.IsInteger.
                if (RaldeZo.NumberingHelper.IsInteger(txt.Text) || txt.Text.Trim().Length == 0)
                {
                    RemoveError(txt);
                }
                else
                {
                    AddError(txt);
                }
            }
        }

        void txt_ValidatedDoubleAllowsEmpty(object sender, EventArgs e)
        {
            var txt = (TextBox)sender;

            if (!txt.ReadOnly)
            {
                // Same rule as the integer version, with NumberingHelper.IsDouble as the test.
                if (RaldeZo.NumberingHelper.IsDouble(txt.Text) || txt.Text.Trim().Length == 0)
                {
                    RemoveError(txt);
                }
                else
                {
                    AddError(txt);
                }
            }
        }
    }
}
