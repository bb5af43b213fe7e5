/*
 * Prints a TextBox's text onto successive pages of a PrintDocument, one newline-separated line at
 * a time, wrapped to the printable width. Print is called once per page with that page's Graphics
 * and returns true while more pages remain. lastIndex and lastPosition carry the text offset and
 * vertical start between calls, and are reset after the final line so the next job starts over.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace AutoReclosingHelp {
    public class TextBoxPrinter {
        private int lastPosition;
        private int lastIndex;

        private TextBox textBox;
        private PrintDocument printDocument;

        /// <summary>
        /// currentPosition sets the vertical start of the first page only; later pages start at the
        /// top margin.
        /// </summary>
        public TextBoxPrinter(TextBox textBox, PrintDocument printDocument, float currentPosition) {
            this.lastPosition = (int) currentPosition;
            this.lastIndex = 0;
            this.textBox = textBox;
            this.printDocument = printDocument;
        }

        public bool Print(Graphics g) {
            Font printFont = textBox.Font;

            int index = lastIndex;
            int indexOfCarriageReturn = textBox.Text.IndexOf("\n", index);
            int position = lastPosition;

            StringFormat format = new StringFormat();

            // Printable bottom edge, e.g. paper height 1100 with bottom margin 100 gives 1000.
            int lowerMargin = ((printDocument.DefaultPageSettings.PaperSize.Height - printDocument.DefaultPageSettings.Margins.Bottom));
            int width = printDocument.DefaultPageSettings.PaperSize.Width - printDocument.DefaultPageSettings.Margins.Left - printDocument.DefaultPageSettings.Margins.Right;
            int xPosition = printDocument.DefaultPageSettings.Margins.Left;

            Rectangle rect = new Rectangle(0, 0, 0, 0);
            int height = 0;

            while (indexOfCarriageReturn != -1) {
                string line = (textBox.Text.Substring(index, indexOfCarriageReturn - index));

                SizeF strSize = g.MeasureString(line, printFont, width, format);
                height = (int)strSize.Height;
                rect = new Rectangle(xPosition, position, width, height);

                g.DrawString(line, printFont, Brushes.Black, rect, format);

                position += (height + 3);   //the 3 pixel represents the blank space after the row

                index = indexOfCarriageReturn + 1;

                indexOfCarriageReturn = textBox.Text.IndexOf("\n", index);

                // Saved before the page check so the next call resumes just after the line already
                // drawn.
                lastIndex = index;

                // Checked after drawing, so a line may cross the margin: position 990 plus height
                // 20 and gap 3 gives 1013, which ends the page.
                if (position > lowerMargin) {
                    lastPosition = printDocument.DefaultPageSettings.Margins.Top;
                    return true;   // print another page
                }
            }

            // Text after the last newline, or the whole text if there is none, is drawn without a
            // page check.
            string lastLine = (textBox.Text.Substring(index));
            height = (int)g.MeasureString(lastLine, printFont, width, format).Height;
            rect = new Rectangle(xPosition, position, width, height);
            g.DrawString(lastLine, printFont, Brushes.Black, rect, format);
            
            lastPosition = printDocument.DefaultPageSettings.Margins.Top;
            lastIndex = 0;
            return false;
        }
    }
}
