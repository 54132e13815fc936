/*
 * Wraps MessageBox.Show in four dialog kinds: information, yes/no question, warning and error.
 * Each kind has an overload that takes a caption and one that uses Application.ProductName
 * instead. Every method returns the button the user chose.
 */
using System.Windows.Forms;

namespace RaldeZo
{
    public static class MessageBoxHelper
    {
        public static DialogResult ShowInfomation(string text)
        {
            return MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static DialogResult ShowInfomation(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Returns DialogResult.Yes or DialogResult.No, so callers compare against those two
        /// values.
        /// </summary>
        public static DialogResult ShowQuestion(string text)
        {
            return MessageBox.Show(text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        public static DialogResult ShowQuestion(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        /// <summary>
        /// The OK-only dialogs return DialogResult.OK, so callers usually ignore the result.
        /// </summary>
        public static DialogResult ShowWarning(string text)
        {
            return MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        public static DialogResult ShowWarning(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        public static DialogResult ShowError(string text)
        {
            return MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static DialogResult ShowError(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
