using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace AutoReclosingHelp {
    /**
     * DataGridViewPrinter prints a DataGridView: the title, the column captions, the row captions and the cell values.
     * If the grid does not fit on the page, the printing goes on from the row where it stopped on the next page.
     */
    public class DataGridViewPrinter {
        /// <summary>
        /// All distances are in page units of the Graphics passed to drawDataGridView.
        /// </summary>
        private const float CELL_PADDING = 4;
        private const float TITLE_SPACE = 10;
        private const float CHECK_BOX_SIZE = 12;

        private DataGridView dataGridView;
        private PrintDocument printDocument;
        private bool centerOnPage;
        private bool withTitle;
        private string title;
        private Font titleFont;
        private Color titleColor;
        private bool withPaging;
        private string[] rowCaptions;
        private string[] columnCaptions;

        /// <summary>
        /// These fields carry the position in the grid from one page to the next. One instance
        /// prints the grid once, and printing again needs a new instance.
        /// </summary>
        private float currentY;
        private int currentRow;
        private int pageNumber;
        private bool titleDrawn;

        /// <summary>
        /// Widths are worked out on the first call only. Later changes to the grid's columns or to
        /// the page size are not picked up.
        /// </summary>
        private bool inited;
        private float rowCaptionWidth;
        private float[] columnWidths;

        /**
         * The vertical position where the printing starts. After printing it is the position below the printed grid.
         */
        public float CurrentY {
            get {
                return currentY;
            }
            set {
                currentY = value;
            }
        }

        /**
         * Constructor
         * @param dataGridView The grid to be printed.
         * @param printDocument The document to which the grid is printed.
         * @param centerOnPage True if the grid is centered horizontally on the page, false if it is aligned to the left margin.
         * @param withTitle True if the title is printed above the grid.
         * @param title The title.
         * @param titleFont The font of the title.
         * @param titleColor The color of the title.
         * @param withPaging True if the page number is printed below the bottom margin of each page of the grid.
         * @param rowCaptions The row captions. These are printed in front of the rows if the grid shows its row headers.
         * @param columnCaptions The column captions.
         */
        public DataGridViewPrinter(DataGridView dataGridView, PrintDocument printDocument, bool centerOnPage, bool withTitle, string title,
            Font titleFont, Color titleColor, bool withPaging, string[] rowCaptions, string[] columnCaptions) {
            this.dataGridView = dataGridView;
            this.printDocument = printDocument;
            this.centerOnPage = centerOnPage;
            this.withTitle = withTitle;
            this.title = title;
            this.titleFont = titleFont;
            this.titleColor = titleColor;
            this.withPaging = withPaging;
            this.rowCaptions = rowCaptions;
            this.columnCaptions = columnCaptions;
            this.currentY = 0;
            this.currentRow = 0;
            this.pageNumber = 0;
            this.titleDrawn = false;
            this.inited = false;
        }

        /**
         * Draws the grid from CurrentY down to the bottom margin.
         * @param g The graphics of the page.
         * @return True if the rest of the grid needs another page, false if the grid has been printed completely.
         */
        public bool drawDataGridView(Graphics g) {
            // PaperSize is given in portrait orientation, so width and height are swapped for
            // landscape.
            int pageWidth = printDocument.DefaultPageSettings.PaperSize.Width;
            int pageHeight = printDocument.DefaultPageSettings.PaperSize.Height;
            if (printDocument.DefaultPageSettings.Landscape) {
                pageWidth = printDocument.DefaultPageSettings.PaperSize.Height;
                pageHeight = printDocument.DefaultPageSettings.PaperSize.Width;
            }
            int topMargin = printDocument.DefaultPageSettings.Margins.Top;
            // lowerMargin is the y position of the bottom margin line, not the margin size.
            int lowerMargin = pageHeight - printDocument.DefaultPageSettings.Margins.Bottom;
            int leftMargin = printDocument.DefaultPageSettings.Margins.Left;
            int width = pageWidth - printDocument.DefaultPageSettings.Margins.Left - printDocument.DefaultPageSettings.Margins.Right;

            if (!inited) {
                calculateColumnWidths(width);
                inited = true;
            }

            float tableWidth = rowCaptionWidth;
            for (int i = 0; i < columnWidths.Length; i++) {
                tableWidth += columnWidths[i];
            }
            float left = leftMargin;
            if (centerOnPage) {
                // calculateColumnWidths shrinks the table to at most width, so this offset is not
                // negative beyond rounding. For example, width 650 and table 450 give left =
                // leftMargin + 100.
                left += (width - tableWidth) / 2;
            }

            float titleHeight = 0;
            if (withTitle && !titleDrawn) {
                // The title is measured wrapped to the margin width, plus TITLE_SPACE. Once it is
                // drawn its height stays 0, so later pages do not reserve room for it.
                titleHeight = g.MeasureString(title, titleFont, width).Height + TITLE_SPACE;
            }
            float headerHeight = getColumnHeaderHeight(g);
            // This stays 0 when every row has already been printed.
            float firstRowHeight = 0;
            if (currentRow < dataGridView.Rows.Count) {
                firstRowHeight = getRowHeight(g, currentRow);
            }

            // Not even the title, the column captions and one row fit below CurrentY: go on on the next page.
            if (currentY + titleHeight + headerHeight + firstRowHeight > lowerMargin && currentY > topMargin) {
                // The page break is only requested when CurrentY is below the top margin.
                // Otherwise a block taller than a whole page would ask for new pages without end.
                currentY = topMargin;
                return true;
            }

            // A page is counted only when something is drawn on it. The early return above does
            // not count one.
            pageNumber++;
            if (withPaging) {
                // The number goes below lowerMargin, in the bottom margin, so it never overlaps
                // rows.
                drawPageNumber(g, leftMargin, width, lowerMargin);
            }

            float y = currentY;
            if (withTitle && !titleDrawn) {
                StringFormat titleFormat = new StringFormat();
                if (centerOnPage) {
                    titleFormat.Alignment = StringAlignment.Center;
                }
                Brush titleBrush = new SolidBrush(titleColor);
                // The title box spans the full margin width, so a centered title is centered on
                // the page, as a centered table is.
                g.DrawString(title, titleFont, titleBrush, new RectangleF(leftMargin, y, width, titleHeight), titleFormat);
                titleBrush.Dispose();
                y += titleHeight;
                titleDrawn = true;
            }

            // The column captions are repeated at the top of every page the grid continues on.
            drawColumnHeaders(g, left, y, headerHeight);
            y += headerHeight;

            int rowsOnPage = 0;
            while (currentRow < dataGridView.Rows.Count) {
                float rowHeight = getRowHeight(g, currentRow);
                // At least one row goes on each page even if it is taller than the space left, so
                // every call moves forward.
                if (y + rowHeight > lowerMargin && rowsOnPage > 0) {
                    // The next page starts at the top margin. The caller must call again with that
                    // page's Graphics.
                    currentY = topMargin;
                    return true;   // print another page
                }
                drawRow(g, currentRow, left, y, rowHeight);
                y += rowHeight;
                currentRow++;
                rowsOnPage++;
            }

            // After the last row, CurrentY lies just below the grid, so the caller can print more
            // content under it.
            currentY = y;
            return false;
        }

        /**
         * Calculate the printed widths of the row caption column and of the columns from the grid. The widths are scaled
         * down if the grid is wider than the page.
         * @param width The width between the left and the right margin.
         */
        private void calculateColumnWidths(int width) {
            // A width of 0 means "no caption column" to every drawing and measuring method.
            rowCaptionWidth = 0;
            if (dataGridView.RowHeadersVisible) {
                rowCaptionWidth = dataGridView.RowHeadersWidth;
            }
            columnWidths = new float[dataGridView.Columns.Count];
            float tableWidth = rowCaptionWidth;
            for (int i = 0; i < columnWidths.Length; i++) {
                if (dataGridView.Columns[i].Visible) {
                    // Hidden columns keep a width of 0 and are skipped everywhere.
                    columnWidths[i] = dataGridView.Columns[i].Width;
                }
                tableWidth += columnWidths[i];
            }

            if (tableWidth > width) {
                // The caption column and all columns shrink by the same factor, and only ever
                // shrink. For example, table 800 and width 650 give a scale of 0.8125, so a column
                // of 100 becomes 81.25.
                float scale = width / tableWidth;
                rowCaptionWidth *= scale;
                for (int i = 0; i < columnWidths.Length; i++) {
                    columnWidths[i] *= scale;
                }
            }
        }

        /**
         * Get the caption of a column.
         * @param columnIndex The index of the column.
         * @return The caption given in the constructor, or the header text of the column if no caption was given for it.
         */
        private string getColumnCaption(int columnIndex) {
            // Captions given in the constructor win by index. Columns beyond that array use their
            // HeaderText.
            if (columnIndex < columnCaptions.Length) {
                return columnCaptions[columnIndex];
            }
            return dataGridView.Columns[columnIndex].HeaderText;
        }

        /**
         * Get the text of a cell. Check box cells have no text.
         * @param rowIndex The index of the row.
         * @param columnIndex The index of the column.
         * @return The text of the cell.
         */
        private string getCellText(int rowIndex, int columnIndex) {
            DataGridViewCell cell = dataGridView.Rows[rowIndex].Cells[columnIndex];
            // Check box cells are drawn as boxes, so they return no text. A null value also
            // returns empty text.
            if (cell is DataGridViewCheckBoxCell || cell.Value == null) {
                return "";
            }
            return cell.Value.ToString();
        }

        /**
         * Get the printed height of the column captions.
         * @param g The graphics of the page.
         * @return The height of the highest column caption, at least the column header height of the grid.
         */
        private float getColumnHeaderHeight(Graphics g) {
            float height = dataGridView.ColumnHeadersHeight;
            for (int i = 0; i < columnWidths.Length; i++) {
                if (columnWidths[i] > 0) {
                    // The text is wrapped to the column width less padding on both sides, never
                    // below 1. For example, 81.25 less 8 gives 73.
                    SizeF size = g.MeasureString(getColumnCaption(i), dataGridView.Font, (int)Math.Max(1, columnWidths[i] - 2 * CELL_PADDING));
                    if (height < size.Height + 2 * CELL_PADDING) {
                        height = size.Height + 2 * CELL_PADDING;
                    }
                }
            }
            return height;
        }

        /**
         * Get the printed height of a row.
         * @param g The graphics of the page.
         * @param rowIndex The index of the row.
         * @return The height of the highest text of the row, at least the row height of the grid.
         */
        private float getRowHeight(Graphics g, int rowIndex) {
            // Starting from the grid's own row height means a printed row is never lower than it
            // is on screen.
            float height = dataGridView.Rows[rowIndex].Height;
            // A row caption is only measured when the caption column is printed and a caption
            // exists for that row.
            if (rowCaptionWidth > 0 && rowIndex < rowCaptions.Length) {
                SizeF size = g.MeasureString(rowCaptions[rowIndex], dataGridView.Font, (int)Math.Max(1, rowCaptionWidth - 2 * CELL_PADDING));
                if (height < size.Height + 2 * CELL_PADDING) {
                    height = size.Height + 2 * CELL_PADDING;
                }
            }
            for (int i = 0; i < columnWidths.Length; i++) {
                if (columnWidths[i] > 0) {
                    SizeF size = g.MeasureString(getCellText(rowIndex, i), dataGridView.Font, (int)Math.Max(1, columnWidths[i] - 2 * CELL_PADDING));
                    if (height < size.Height + 2 * CELL_PADDING) {
                        height = size.Height + 2 * CELL_PADDING;
                    }
                }
            }
            return height;
        }

        /**
         * Draw the column captions.
         * @param g The graphics of the page.
         * @param left The left edge of the grid.
         * @param y The top edge of the column captions.
         * @param height The height of the column captions.
         */
        private void drawColumnHeaders(Graphics g, float left, float y, float height) {
            Brush backBrush = new SolidBrush(dataGridView.ColumnHeadersDefaultCellStyle.BackColor);
            Brush textBrush = new SolidBrush(dataGridView.ColumnHeadersDefaultCellStyle.ForeColor);
            Pen borderPen = new Pen(dataGridView.GridColor);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            float x = left;
            if (rowCaptionWidth > 0) {
                g.FillRectangle(backBrush, x, y, rowCaptionWidth, height);
                g.DrawRectangle(borderPen, x, y, rowCaptionWidth, height);
                x += rowCaptionWidth;
            }
            for (int i = 0; i < columnWidths.Length; i++) {
                if (columnWidths[i] > 0) {
                    g.FillRectangle(backBrush, x, y, columnWidths[i], height);
                    g.DrawRectangle(borderPen, x, y, columnWidths[i], height);
                    g.DrawString(getColumnCaption(i), dataGridView.Font, textBrush,
                        new RectangleF(x + CELL_PADDING, y, columnWidths[i] - 2 * CELL_PADDING, height), format);
                    x += columnWidths[i];
                }
            }

            backBrush.Dispose();
            textBrush.Dispose();
            borderPen.Dispose();
        }

        /**
         * Draw a row: the row caption and the cell values.
         * @param g The graphics of the page.
         * @param rowIndex The index of the row.
         * @param left The left edge of the grid.
         * @param y The top edge of the row.
         * @param height The height of the row.
         */
        private void drawRow(Graphics g, int rowIndex, float left, float y, float height) {
            Pen borderPen = new Pen(dataGridView.GridColor);

            float x = left;
            if (rowCaptionWidth > 0) {
                Brush captionBackBrush = new SolidBrush(dataGridView.RowHeadersDefaultCellStyle.BackColor);
                Brush captionBrush = new SolidBrush(dataGridView.RowHeadersDefaultCellStyle.ForeColor);
                StringFormat captionFormat = new StringFormat();
                captionFormat.LineAlignment = StringAlignment.Center;
                g.FillRectangle(captionBackBrush, x, y, rowCaptionWidth, height);
                g.DrawRectangle(borderPen, x, y, rowCaptionWidth, height);
                if (rowIndex < rowCaptions.Length) {
                    g.DrawString(rowCaptions[rowIndex], dataGridView.Font, captionBrush,
                        new RectangleF(x + CELL_PADDING, y, rowCaptionWidth - 2 * CELL_PADDING, height), captionFormat);
                }
                captionBackBrush.Dispose();
                captionBrush.Dispose();
                x += rowCaptionWidth;
            }

            for (int i = 0; i < columnWidths.Length; i++) {
                if (columnWidths[i] > 0) {
                    DataGridViewCell cell = dataGridView.Rows[rowIndex].Cells[i];
                    // InheritedStyle is the cell's effective style, combining its own, row, column
                    // and grid defaults.
                    DataGridViewCellStyle style = cell.InheritedStyle;
                    Brush backBrush = new SolidBrush(style.BackColor);
                    g.FillRectangle(backBrush, x, y, columnWidths[i], height);
                    g.DrawRectangle(borderPen, x, y, columnWidths[i], height);
                    backBrush.Dispose();

                    if (cell is DataGridViewCheckBoxCell) {
                        // Only a value equal to true draws the tick. A null or any other value
                        // prints as unchecked.
                        drawCheckBox(g, x + columnWidths[i] / 2, y + height / 2, true.Equals(cell.Value), style.ForeColor);
                    } else {
                        Brush textBrush = new SolidBrush(style.ForeColor);
                        StringFormat format = new StringFormat();
                        format.Alignment = getHorizontalAlignment(style.Alignment);
                        format.LineAlignment = StringAlignment.Center;
                        g.DrawString(getCellText(rowIndex, i), dataGridView.Font, textBrush,
                            new RectangleF(x + CELL_PADDING, y, columnWidths[i] - 2 * CELL_PADDING, height), format);
                        textBrush.Dispose();
                        format.Dispose();
                    }
                    x += columnWidths[i];
                }
            }

            borderPen.Dispose();
        }

        /**
         * Draw a check box as a box, with a tick if it is checked.
         * @param g The graphics of the page.
         * @param centerX The horizontal center of the box.
         * @param centerY The vertical center of the box.
         * @param isChecked True if the tick is drawn.
         * @param color The color of the box and the tick.
         */
        private void drawCheckBox(Graphics g, float centerX, float centerY, bool isChecked, Color color) {
            // The box is centered on the given point. For example, a center of (100, 50) gives a
            // box from (94, 44) to (106, 56).
            float left = centerX - CHECK_BOX_SIZE / 2;
            float top = centerY - CHECK_BOX_SIZE / 2;
            Pen boxPen = new Pen(color);
            g.DrawRectangle(boxPen, left, top, CHECK_BOX_SIZE, CHECK_BOX_SIZE);
            boxPen.Dispose();
            if (isChecked) {
                Pen tickPen = new Pen(color, 2);
                // The tick points are fractions of the box size, so the tick scales with
                // CHECK_BOX_SIZE.
                g.DrawLines(tickPen, new PointF[] {
                    new PointF(left + CHECK_BOX_SIZE * 0.2f, top + CHECK_BOX_SIZE * 0.5f),
                    new PointF(left + CHECK_BOX_SIZE * 0.4f, top + CHECK_BOX_SIZE * 0.75f),
                    new PointF(left + CHECK_BOX_SIZE * 0.8f, top + CHECK_BOX_SIZE * 0.25f) });
                tickPen.Dispose();
            }
        }

        /**
         * Draw the page number centered below the bottom margin.
         * @param g The graphics of the page.
         * @param leftMargin The left margin.
         * @param width The width between the left and the right margin.
         * @param lowerMargin The position of the bottom margin.
         */
        private void drawPageNumber(Graphics g, float leftMargin, float width, float lowerMargin) {
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            // The number sits CELL_PADDING below the bottom margin line and is centered across the
            // margin width.
            g.DrawString(pageNumber.ToString(), dataGridView.Font, Brushes.Black,
                new RectangleF(leftMargin, lowerMargin + CELL_PADDING, width, g.MeasureString(pageNumber.ToString(), dataGridView.Font).Height), format);
        }

        /**
         * Convert the alignment of a grid cell to the horizontal alignment of the printed text.
         * @param alignment The alignment of the cell.
         * @return The horizontal alignment of the text.
         */
        private StringAlignment getHorizontalAlignment(DataGridViewContentAlignment alignment) {
            // Only the horizontal part is kept. drawRow always centers the text vertically through
            // LineAlignment.
            switch (alignment) {
                case DataGridViewContentAlignment.TopCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.BottomCenter:
                    return StringAlignment.Center;
                case DataGridViewContentAlignment.TopRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.BottomRight:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }
    }
}
