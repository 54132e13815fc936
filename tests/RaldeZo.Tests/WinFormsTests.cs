/*
 * These xUnit tests drive the RaldeZo WinForms helpers the way a user would: controls are placed
 * on a real shown form, and protected event methods are invoked by reflection. The first group
 * covers the TextBox and input extensions, including what they must leave untouched. The next
 * group covers ValidationHandler's rules, its error texts in the ErrorProvider, and HasErrors. The
 * rest cover TabManager's hide and show order, row numbers painted in a grid header, and the
 * message box and countdown dialogs, which are captured through Modal.Run.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RaldeZo.Dialogs;
using Xunit;

namespace RaldeZo.Tests
{
    public class WinFormsTests
    {
        private class NumberBox : TextBox
        {
        }

        /// <summary>
        /// Returns the args so a test can check SuppressKeyPress after the control's KeyDown
        /// handlers have run on them.
        /// </summary>
        private static KeyEventArgs Press(Control control, Keys key)
        {
            var args = new KeyEventArgs(key);
            // OnKeyDown is protected, so reflection reaches it through Control; the virtual call
            // still runs the override of the actual control type.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
            return args;
        }

        /// <summary>
        /// The named method must take a single EventArgs, as OnValidated does.
        /// </summary>
        private static void Raise(Control control, string onEvent)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Showing the form creates the handles the helpers need. Callers dispose the returned form
        /// with using, which also disposes the controls added to it.
        /// </summary>
        private static Form Shown(params Control[] controls)
        {
            var form = new Form();
            form.Controls.AddRange(controls);
            form.Show();
            return form;
        }

        [Fact]
        public void TextBoxAndInputHelpers()
        {
            var txt = new TextBox { Name = "txt" };
            var btn = new Button();
            var clicks = 0;
            btn.Click += (s, e) => clicks++;
            var actions = 0;
            var other = new TextBox();
            var inner = new TextBox();
            var panel = new Panel();
            panel.Controls.Add(inner);
            var chk = new CheckBox();
            var grp = new GroupBox();
            grp.Controls.Add(other);
            using (Shown(txt, btn, panel, chk, grp))
            {
                // Text is reformatted on change: seven digits become groups of three with commas,
                // and the caret ends up after the last character.
                txt.FormatAsNumberOnChanged();
                txt.Text = "1234567";
                Assert.Equal("1,234,567", txt.Text);
                Assert.Equal(txt.Text.Length, txt.SelectionStart);

                txt.SetDefaultButton(btn);
                // Return on a box wired to a default button clicks that button once and suppresses
                // the key.
                Assert.True(Press(txt, Keys.Return).SuppressKeyPress);
                Assert.Equal(1, clicks);

                other.SetDefaultAction(() => actions++);
                Assert.True(Press(other, Keys.Return).SuppressKeyPress);
                Assert.Equal(1, actions);

                // panel.Parent is the form, and inner sits inside panel, so the call reaches text
                // boxes inside nested containers as well as direct ones.
                Util.SetTextboxesAsReadOnly(panel.Parent, true);
                Assert.True(inner.ReadOnly && txt.ReadOnly);

                // Checking and then unchecking leaves the group's text box disabled, so the box
                // follows the check state.
                chk.SetTextBoxesEnabledbyCheckBox(grp);
                chk.Checked = true;
                chk.Checked = false;
                Assert.False(other.Enabled);

                // A language name that matches nothing falls back to the default input language.
                Assert.Equal(InputLanguage.DefaultInputLanguage, Util.GetInputLanguage("ไม่มีภาษานี้"));
                txt.Multiline = true;
                Util.ScrollToBottom(txt);
                // Only the handle is asserted; the scroll position itself is not checked.
                Assert.True(txt.IsHandleCreated);
            }
        }

        [Fact]
        public void InputHelpersLeaveWhatIsNotTheirs()
        {
            var txt = new TextBox();
            var number = new NumberBox();
            var btn = new Button();
            var clicks = 0;
            btn.Click += (s, e) => clicks++;
            var nested = new TextBox();
            var panel = new Panel();
            panel.Controls.Add(nested);
            var chk = new CheckBox();
            var grp = new GroupBox();
            grp.Controls.Add(panel);
            using (Shown(txt, number, chk, grp, btn))
            {
                txt.FormatAsNumberOnChanged();
                // Text containing letters is left as typed rather than formatted.
                txt.Text = "12ab";
                Assert.Equal("12ab", txt.Text);

                txt.SetDefaultButton(btn);
                // Keys other than Return are not suppressed and do not click the default button.
                Assert.False(Press(txt, Keys.A).SuppressKeyPress);
                Assert.Equal(0, clicks);

                Util.SetTextboxesAsReadOnly(number.Parent, true);
                Assert.False(number.ReadOnly);

                chk.SetTextBoxesEnabledbyCheckBox(grp);
                chk.Checked = true;
                chk.Checked = false;
                Assert.True(nested.Enabled);
            }
        }

        [Fact]
        public void FormValidation()
        {
            var errors = new ErrorProvider();
            var name = new TextBox { Name = "name" };
            var mail = new TextBox { Name = "mail", Text = "somchai@company.example" };
            var age = new TextBox { Name = "age", Text = "30" };
            var other = new TextBox { Name = "other" };
            using (Shown(mail, age, other, name))
            {
                // The address already ends with the required suffix, so the mail box gets an empty
                // error.
                var handler = new ValidationHandler(errors, "@company.example");
                handler.ValidateEmail(mail);
                handler.ValidateInteger(age, "อายุ", false);
                handler.ValidateInteger(other, "อื่นๆ", true);
                handler.ValidateNonEmpty(name, "ชื่อ");
                // Every registered rule is checked in one call; the only empty required box is
                // name, so HasErrors is true.
                handler.ValidateErrors();

                Assert.True(handler.HasErrors);
                Assert.Equal("กรุณาระบุ ชื่อ", errors.GetError(name));
                Assert.Equal("", errors.GetError(mail));

                name.Text = "สมชาย";
                handler.ValidateErrors();
                Assert.False(handler.HasErrors);
                Assert.Equal("", errors.GetError(name));

                name.Text = "";
                // Clear has to reset both HasErrors and the provider text, even right after a
                // Validated event on an empty required box.
                Raise(name, "OnValidated");
                handler.Clear();
                Assert.False(handler.HasErrors);
                Assert.Equal("", errors.GetError(name));
            }
        }

        [Fact]
        public void ValidationRules()
        {
            var errors = new ErrorProvider();
            var mail = new TextBox { Name = "mail", Text = "somchai@gmail.com" };
            var code = new TextBox { Name = "code", Text = "AB-12" };
            var size = new TextBox { Name = "size", Text = "1.5" };
            var count = new TextBox { Name = "count", Text = "1.5" };
            var weight = new TextBox { Name = "weight", Text = "" };
            var note = new TextBox { Name = "note", ReadOnly = true };
            var province = new ComboBox { Name = "province" };
            province.Items.AddRange(new object[] { "กรุณาเลือกจังหวัด", "เชียงใหม่" });
            province.SelectedIndex = 0;
            using (Shown(mail, code, size, count, weight, note, province))
            {
                // The address does not end with the given suffix, so the message quotes that
                // suffix.
                var byDomain = new ValidationHandler(errors, "@company.example");
                byDomain.ValidateEmail(mail);
                // With a regex in place of a suffix, ValidateCustomText checks the text against
                // it; "AB-12" is not all digits, so it fails.
                var byRegex = new ValidationHandler(errors, new System.Text.RegularExpressions.Regex(@"^\d+$"));
                byRegex.ValidateCustomText(code);
                var handler = new ValidationHandler(errors);
                // "1.5" passes as a double but fails as an integer on the next line.
                handler.ValidateDouble(size, "ขนาด", false);
                handler.ValidateInteger(count, "จำนวน", false);
                handler.ValidateDouble(weight, "น้ำหนัก", true);
                // The box is read-only, so its empty text raises no error.
                handler.ValidateNonEmpty(note, "หมายเหตุ");
                // Index 0 is the prompt item and counts as no selection.
                handler.ValidateNotSelected(province, "จังหวัด");
                // The rules run on each control's Validated event, so the errors appear only after
                // it is raised.
                foreach (var control in new Control[] { mail, code, size, count, weight, note, province })
                    Raise(control, "OnValidated");

                Assert.Equal("อีเมลต้องลงท้ายด้วย @company.example", errors.GetError(mail));
                Assert.Equal("ข้อมูลไม่ถูกต้อง(รูปแบบกำหนดเอง)", errors.GetError(code));
                Assert.Equal("", errors.GetError(size));
                Assert.Equal("กรุณาระบุ จำนวน เป็นตัวเลขจำนวนเต็ม", errors.GetError(count));
                Assert.Equal("", errors.GetError(weight));
                Assert.Equal("", errors.GetError(note));
                Assert.Equal("กรุณาเลือก จังหวัด", errors.GetError(province));

                province.SelectedIndex = 1;
                Raise(province, "OnValidated");
                Assert.Equal("", errors.GetError(province));
                // A second rule for a control that already has one throws.
                Assert.Throws<ArgumentException>(() => handler.ValidateNonEmpty(note, "ซ้ำ"));
            }
        }

        [Fact]
        public void TextRequiredOnlyWhenItsBoxIsChecked()
        {
            var errors = new ErrorProvider();
            var other = new RadioButton { Name = "other" };
            var otherText = new TextBox { Name = "otherText" };
            var more = new CheckBox { Name = "more" };
            var moreText = new TextBox { Name = "moreText" };
            using (Shown(other, otherText, more, moreText))
            {
                var handler = new ValidationHandler(errors);
                // Both a RadioButton and a CheckBox can gate the text box.
                handler.ValidateNonEmptyWhenChecked(other, otherText, "อื่นๆ");
                handler.ValidateNonEmptyWhenChecked(more, moreText, "เพิ่มเติม");
                other.Checked = true;
                more.Checked = true;
                Raise(otherText, "OnValidated");
                Raise(moreText, "OnValidated");
                // Checking enables each linked box, and an empty enabled box gets the
                // required-text error.
                Assert.True(otherText.Enabled && moreText.Enabled);
                Assert.Equal("กรุณาระบุ อื่นๆ", errors.GetError(otherText));

                other.Checked = false;
                more.Checked = false;
                // Unchecking disables the boxes, and HasErrors then ignores the error left on the
                // empty box.
                Assert.False(otherText.Enabled || moreText.Enabled);
                Assert.False(handler.HasErrors);
            }
        }

        [Fact]
        public void HiddenTabPagesComeBackInTheirPlace()
        {
            var tabs = new TabControl();
            var pages = new[] { new TabPage { Name = "a" }, new TabPage { Name = "b" }, new TabPage { Name = "c" } };
            tabs.TabPages.AddRange(pages);
            var manager = new TabManager(tabs);

            // Page c is hidden first and a second, yet both come back at their original indexes;
            // showing a twice adds no duplicate.
            manager.HideTabPage(pages[2]);
            manager.HideTabPage(pages[0]);
            Assert.Equal(new[] { "b" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Name));
            manager.ShowTabPage(pages[0]);
            manager.ShowTabPage(pages[0]);
            manager.ShowTabPage(pages[2]);
            Assert.Equal(new[] { "a", "b", "c" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Name));

            // A page this manager never hid is appended at the end, at index 3.
            manager.ShowTabPage(new TabPage { Name = "new" });
            Assert.Equal("new", tabs.TabPages[3].Name);
        }

        [Fact]
        public void RowNumbersInTheRowHeader()
        {
            // The header starts narrow at 10 so the test can see the helper widen it.
            var grid = new DataGridView { RowHeadersWidth = 10 };
            using (var bitmap = new Bitmap(200, 40))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                var bounds = new Rectangle(0, 0, 200, 40);
                // Row index 41 is zero-based, so the painted number is 42.
                var args = new DataGridViewRowPostPaintEventArgs(grid, graphics, bounds, bounds, 41, DataGridViewElementStates.Visible, "", new DataGridViewCellStyle(), true, true);

                // A sender that is not a DataGridView is ignored and the width stays at 10.
                DataGridViewHelpers.RowPostPaint_GenerateRowNumber("not a grid", args);
                Assert.Equal(10, grid.RowHeadersWidth);

                DataGridViewHelpers.RowPostPaint_GenerateRowNumber(grid, args);
                var size = graphics.MeasureString("42", grid.Font);
                // The new width is the measured width of "42" in the grid font plus 20.
                Assert.Equal((int)(size.Width + 20), grid.RowHeadersWidth);
                // Range(15, 20) covers x from 15 to 34 over all 40 rows; at least one dark pixel
                // there shows the number was drawn.
                Assert.Contains(Enumerable.Range(15, 20).SelectMany(x => Enumerable.Range(0, 40).Select(y => bitmap.GetPixel(x, y))), p => p.R < 128);
            }
        }

        [Fact]
        public void MessageBoxes()
        {
            DialogResult answer = DialogResult.None;
            // The callback receives the message box form; clicking Yes makes ShowQuestion return
            // DialogResult.Yes.
            Modal.Run(() => answer = MessageBoxHelper.ShowQuestion("บันทึกหรือไม่", "ยืนยัน"), form =>
            {
                Assert.Equal("ยืนยัน", form.Text);
                form.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
                return false;
            });
            Assert.Equal(DialogResult.Yes, answer);

            // The first four calls have no caption and the last three pass one; icons[i] gives the
            // expected icon for calls[i].
            var calls = new Func<DialogResult>[]
            {
                () => MessageBoxHelper.ShowInfomation("ข้อความ"), () => MessageBoxHelper.ShowWarning("ข้อความ"), () => MessageBoxHelper.ShowError("ข้อความ"), () => MessageBoxHelper.ShowQuestion("ข้อความ"),
                () => MessageBoxHelper.ShowInfomation("ข้อความ", "หัวเรื่อง"), () => MessageBoxHelper.ShowWarning("ข้อความ", "หัวเรื่อง"), () => MessageBoxHelper.ShowError("ข้อความ", "หัวเรื่อง"),
            };
            var icons = new[] { "Information", "Warning", "Error", "Question", "Information", "Warning", "Error" };
            for (int i = 0; i < calls.Length; i++)
            {
                string caption = null, icon = null, text = null;
                // The lambda reads i when it runs, and the assertions below rely on the callback
                // filling the captured values before Run returns.
                Modal.Run(() => calls[i](), form =>
                {
                    caption = form.Text;
                    // The message text and the icon kind are read from non-public fields of the
                    // message box form.
                    text = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    icon = form.GetType().GetField("alert_type", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form).ToString();
                    return true;
                });
                // With no entry assembly, Mono's Application.ProductName is the calling assembly's.
                Assert.Equal(i < 4 ? "RaldeZo" : "หัวเรื่อง", caption);
                Assert.Equal("ข้อความ", text);
                Assert.Equal(icons[i], icon);
            }
        }

        [Fact]
        public void CountdownStatusDialog()
        {
            var texts = new System.Collections.Generic.List<string>();
            Form shown = null;
            Label label = null;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // An Error dialog with an empty message shows a fixed error title and text and counts
            // down from 2 to 1 in its label.
            Modal.Run(() => new MessageDialog(MessageDialog.TypeMessages.Error, "", null), form =>
            {
                shown = form;
                label = form.Controls.OfType<Label>().Single();
                texts.Add(form.Text + "|" + label.Text);
                return false;
            });
            // The 1.8 to 4 second range allows for the two-step countdown and for timer jitter.
            Assert.InRange(watch.ElapsedMilliseconds, 1800, 4000);
            Assert.Contains("พบข้อผิดพลาด|ข้อมูลที่สแกนไม่ถูกต้อง กรุณาตรวจสอบ...2", texts);
            Assert.Contains("พบข้อผิดพลาด|ข้อมูลที่สแกนไม่ถูกต้อง กรุณาตรวจสอบ...1", texts);
            Assert.Equal(Color.Red, label.ForeColor);
            // The dialog disposes its own form once the countdown ends.
            Assert.True(shown.IsDisposed);
        }

        [Fact]
        public void StatusDialogOkIsGreenAndNullIsBlank()
        {
            Label label = null;
            // The Ok type shows a success title, starts the label with the given message, and
            // colors it green.
            Modal.Run(() => new MessageDialog(MessageDialog.TypeMessages.Ok, "บันทึกแล้ว ", null), form =>
            {
                label = form.Controls.OfType<Label>().Single();
                Assert.StartsWith("บันทึกแล้ว ", label.Text);
                Assert.Equal("บันทึกข้อมูลเสร็จสมบูรณ์", form.Text);
                return false;
            });
            Assert.Equal(Color.Green, label.ForeColor);

            // The Null type leaves the label blank even though a message is passed.
            Modal.Run(() => new MessageDialog(MessageDialog.TypeMessages.Null, "ไม่แสดง", null), form =>
            {
                label = form.Controls.OfType<Label>().Single();
                return false;
            });
            Assert.Equal("", label.Text);
        }
    }
}
