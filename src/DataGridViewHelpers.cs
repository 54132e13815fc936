using System.Windows.Forms;
using System.Drawing;

namespace RaldeZo
{
    public static class DataGridViewHelpers
    {
        #region RowPostPaint_GenerateRowNumber

        /// <summary>
        /// Handler for RowPostPaint that draws a 1-based row number in the row header.
        /// </summary>
        public static void RowPostPaint_GenerateRowNumber(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (sender == null || !(sender is DataGridView))
                return;

            DataGridView dataGridView = (DataGridView)sender;

            // Set up row number string.
            var strRowNumber = (e.RowIndex + 1).ToString();

            // Get the size of the string.
            var sizeOfString = e.Graphics.MeasureString(strRowNumber, dataGridView.Font);

            // If the width of the string is greater than the row header width, set the  
            // header to the width of the string plus 20.
            if (dataGridView.RowHeadersWidth < (int)(sizeOfString.Width + 20))
                dataGridView.RowHeadersWidth = (int)(sizeOfString.Width + 20);

            // Draw the string on top of the bounds of each row header.

            Brush b = SystemBrushes.ControlText;
            // The 15px left offset and the +20 header width together leave padding on both sides
            // of the number.
            var startLocationX = e.RowBounds.Location.X + 15;
            // This centers the text vertically within the row.
            var startLocationY = e.RowBounds.Location.Y + ((e.RowBounds.Height - sizeOfString.Height) / 2);
            e.Graphics.DrawString(strRowNumber, dataGridView.Font, b, startLocationX, startLocationY);
        }

        #endregion
    }
}
