using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /**
     * InitBlockSettingsChart extends the DataGridView class. The chart shows which of the six INIT signals initiate
     * and which block each of the seven building blocks (CBB1...CBB7).
     * Column 0 holds the row captions, columns 1-6 are the INIT signals (check boxes).
     * Rows 0-6 are the initiation settings of the building blocks 1-7 and rows 7-13 their blocking settings.
     */
    public class InitBlockSettingsChart : DataGridView
    {
        /// <summary>
        /// Raised with the chart as source. Listeners read the values through the getters.
        /// </summary>
        public delegate void SettingsValueChanged(Object source);
        /// <summary>
        /// columnHeaders holds the full header texts of columns 1-6, each a caption followed by its
        /// comment.
        /// </summary>
        public delegate void ColumnHeaderTextChanged(Object source, string[] columnHeaders);

        /// <summary>
        /// The layout is fixed: 2 × 7 = 14 rows and 1 + 6 = 7 columns. The row-offset methods
        /// depend on these values.
        /// </summary>
        private const int NUMBER_OF_BUILDING_BLOCKS = 7;
        private const int NUMBER_OF_SIGNALS = 6;
        private const int DIALOG_WIDTH = 300;
        private const int DIALOG_MARGIN = 10;

        private ResourceManager resourceManager;
        private string[] columnCaptions;
        private string[] rowCaptions;
        private string[] rowHeaderTooltips;
        private SettingsValueChanged settingsValueChangedHandler;
        private ColumnHeaderTextChanged columnHeaderTextChangedHandler;

        /// <summary>
        /// The right-clicked column is stored when the menu opens and read later by
        /// addCommentMenuItem_Click.
        /// </summary>
        private ContextMenu columnHeaderContextMenu;
        private int columnHeaderContextMenuColumnIndex;

        private int captionColumnWidth;
        private int columnWidth;
        /// <summary>
        /// This is set while the program writes cell values, so CellValueChanged does not report
        /// those writes as user changes.
        /// </summary>
        private bool settingValues;

        /**
         * Invoked when a check box value of the chart has been changed by the user.
         */
        public event SettingsValueChanged settingsValueChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                settingsValueChangedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                settingsValueChangedHandler -= value;
            }
        }

        /**
         * Invoked when the user has changed the comment of a signal column header.
         * The event carries the header texts of the columns 1-6.
         */
        public event ColumnHeaderTextChanged columnHeaderTextChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                columnHeaderTextChangedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                columnHeaderTextChangedHandler -= value;
            }
        }

        /**
         * The sum of the column widths of the chart.
         */
        public int ColumnWidthSum
        {
            // Unlike the chart with row headers, this sums each column's own Width, including the
            // caption column.
            get
            {
                int value = 0;
                for (int i = 0; i < Columns.Count; i++)
                {
                    value += Columns[i].Width;
                }
                return value;
            }
        }

        /**
         * Constructor
         * @param columnCaptions The captions of the columns. Index 0 is the caption of the row caption column, 1-6 the INIT signals.
         * @param savedColumnHeaderComments The saved comments of the INIT signal columns 1-6. An entry is null if no comment has been saved.
         * @param columnHeaderTooltips The tooltips of the INIT signal columns 1-6.
         * @param rowCaptions The captions of the 14 rows.
         * @param rowHeaderTooltips The tooltips of the 14 rows.
         * @param maxWidth The maximum width of the chart.
         */
        public InitBlockSettingsChart(string[] columnCaptions, string[] savedColumnHeaderComments, string[] columnHeaderTooltips,
            string[] rowCaptions, string[] rowHeaderTooltips, int maxWidth)
            : base()
        {
            // Strings for the menu and the dialog come from the embedded resources of the
            // executing assembly under this base name.
            this.resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp", Assembly.GetExecutingAssembly());
            this.columnCaptions = columnCaptions;
            this.rowCaptions = rowCaptions;
            this.rowHeaderTooltips = rowHeaderTooltips;

            // Must run before the columns are created, because it sets the widths they take.
            calculateColumnWidths(maxWidth);

            ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            // Wrapping lets a header comment go onto a second line. setColumnHeadersHeight makes
            // room for it.
            ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // Row headers are hidden. The captions live in column 0 instead, which is read-only
            // and frozen so it stays in view when scrolling horizontally.
            RowHeadersVisible = false;

            DoubleBuffered = true;
            AutoGenerateColumns = false;
            AutoSize = true;

            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToOrderColumns = false;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;

            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            EditMode = DataGridViewEditMode.EditOnEnter;

            CurrentCellDirtyStateChanged +=
                new EventHandler(InitBlockSettingsChart_CurrentCellDirtyStateChanged);
            CellValueChanged +=
                new DataGridViewCellEventHandler(InitBlockSettingsChart_CellValueChanged);
            // Mono never marks a check box cell dirty: the tick is committed when it is clicked.
            CellContentClick += delegate { CommitEdit(DataGridViewDataErrorContexts.Commit); };
            ColumnHeaderMouseClick +=
                new DataGridViewCellMouseEventHandler(InitBlockSettingsChart_ColumnHeaderMouseClick);
            LostFocus += new EventHandler(InitBlockSettingsChart_LostFocus);

            // The row caption column.
            DataGridViewTextBoxColumn captionColumn = new DataGridViewTextBoxColumn();
            captionColumn.Width = captionColumnWidth;
            captionColumn.HeaderText = columnCaptions[0];
            captionColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            captionColumn.ReadOnly = true;
            captionColumn.Frozen = true;
            captionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            captionColumn.DefaultCellStyle.BackColor = Color.LightGray;
            // The selection colors equal the normal colors, so selected caption cells do not look
            // highlighted.
            captionColumn.DefaultCellStyle.SelectionBackColor = Color.LightGray;
            captionColumn.DefaultCellStyle.SelectionForeColor = DefaultCellStyle.ForeColor;
            Columns.Add(captionColumn);

            // The INIT signal columns.
            for (int i = 0; i < NUMBER_OF_SIGNALS; i++)
            {
                DataGridViewCheckBoxColumn checkBoxColumn = new DataGridViewCheckBoxColumn();
                checkBoxColumn.Width = columnWidth;
                // The saved comment is appended as given, so it must carry its own leading space.
                // A null entry adds nothing, which leaves the caption alone.
                // addCommentMenuItem_Click relies on the header starting with the caption.
                checkBoxColumn.HeaderText = columnCaptions[i + 1] + savedColumnHeaderComments[i];
                checkBoxColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                checkBoxColumn.ToolTipText = columnHeaderTooltips[i];
                checkBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                Columns.Add(checkBoxColumn);
            }

            // Must come after all columns are added, because it measures their header texts at
            // their widths.
            setColumnHeadersHeight();

            // Each row is its caption followed by six unchecked boxes. rowCaptions needs 14
            // entries, or the blocking rows 7-13 read by getCheckBoxValues do not exist.
            for (int i = 0; i < rowCaptions.Length; i++)
            {
                Rows.Add(rowCaptions[i], false, false, false, false, false, false);
            }

            setRowHeaderTooltips();

            // Context menu for adding a comment to an INIT signal column header.
            columnHeaderContextMenu = new ContextMenu();
            MenuItem addCommentMenuItem = new MenuItem(resourceManager.GetString("addCommentToColumnHeader"));
            addCommentMenuItem.Click += new EventHandler(addCommentMenuItem_Click);
            columnHeaderContextMenu.MenuItems.Add(addCommentMenuItem);
            MinimumSize = GetPreferredSize(Size.Empty);
        }

        /**
         * The size of the whole chart: Mono's DataGridView does not size itself with AutoSize.
         */
        public override Size GetPreferredSize(Size proposedSize)
        {
            int height = ColumnHeadersHeight;
            foreach (DataGridViewRow row in Rows)
            {
                height += row.Height;
            }
            return new Size(ColumnWidthSum, height);
        }

        /**
         * Get the values of the initiation check boxes.
         * @return The values indexed [building block][INIT signal].
         */
        public bool[][] getInitSignalCheckBoxValues()
        {
            return getCheckBoxValues(0);
        }

        /**
         * Get the values of the blocking check boxes.
         * @return The values indexed [building block][INIT signal].
         */
        public bool[][] getBlockSignalCheckBoxValues()
        {
            return getCheckBoxValues(NUMBER_OF_BUILDING_BLOCKS);
        }

        /**
         * Set the values of the initiation check boxes.
         * @param values The values indexed [building block][INIT signal].
         */
        public void setInitSignalCheckBoxValues(bool[][] values)
        {
            setCheckBoxValues(0, values);
        }

        /**
         * Set the values of the blocking check boxes.
         * @param values The values indexed [building block][INIT signal].
         */
        public void setBlockSignalCheckBoxValues(bool[][] values)
        {
            setCheckBoxValues(NUMBER_OF_BUILDING_BLOCKS, values);
        }

        /**
         * Uncheck all the check boxes.
         */
        public void clear()
        {
            settingValues = true;
            for (int i = 0; i < Rows.Count; i++)
            {
                for (int j = 1; j < Columns.Count; j++)
                {
                    Rows[i].Cells[j].Value = false;
                }
            }
            settingValues = false;
        }

        /**
         * Read the check box values of seven rows.
         * @param firstRow The index of the row of building block 1.
         * @return The values indexed [building block][INIT signal].
         */
        private bool[][] getCheckBoxValues(int firstRow)
        {
            // New arrays are built on every call, so callers may keep or change them.
            bool[][] values = new bool[NUMBER_OF_BUILDING_BLOCKS][];
            for (int i = 0; i < NUMBER_OF_BUILDING_BLOCKS; i++)
            {
                values[i] = new bool[NUMBER_OF_SIGNALS];
                for (int j = 0; j < NUMBER_OF_SIGNALS; j++)
                {
                    // Only a cell value equal to true reads as checked. Null reads as false.
                    values[i][j] = true.Equals(Rows[firstRow + i].Cells[j + 1].Value);
                }
            }
            return values;
        }

        /**
         * Write the check box values of seven rows.
         * @param firstRow The index of the row of building block 1.
         * @param values The values indexed [building block][INIT signal].
         */
        private void setCheckBoxValues(int firstRow, bool[][] values)
        {
            settingValues = true;
            // Shorter arrays leave the remaining cells unchanged. Entries beyond 7 × 6 are
            // ignored.
            for (int i = 0; i < values.Length && i < NUMBER_OF_BUILDING_BLOCKS; i++)
            {
                for (int j = 0; j < values[i].Length && j < NUMBER_OF_SIGNALS; j++)
                {
                    Rows[firstRow + i].Cells[j + 1].Value = values[i][j];
                }
            }
            settingValues = false;

            Invalidate();
        }

        /**
         * Calculate the width of the row caption column and the width of the INIT signal columns.
         * @param maxWidth The maximum width of the chart.
         */
        private void calculateColumnWidths(int maxWidth)
        {
            Graphics graphics = CreateGraphics();

            // The width is the widest of the column-0 caption and the row captions, plus 20.
            captionColumnWidth = (int)(graphics.MeasureString(columnCaptions[0], Font).Width + 20);
            for (int i = 0; i < rowCaptions.Length; i++)
            {
                SizeF size = graphics.MeasureString(rowCaptions[i], Font);

                if (captionColumnWidth < (int)(size.Width + 20))
                {
                    captionColumnWidth = (int)(size.Width + 20);
                }
            }
            graphics.Dispose();

            // The remaining width is split evenly across the six signals, with integer division.
            // For example, maxWidth 600 and a caption column of 150 give 75 each. Up to 5 pixels
            // of remainder stay unused.
            columnWidth = (maxWidth - captionColumnWidth) / NUMBER_OF_SIGNALS;
        }

        /**
         * Set the height of the column headers so that the longest header fits, but at least two lines (caption and comment).
         */
        private void setColumnHeadersHeight()
        {
            Graphics graphics = CreateGraphics();

            // Measuring two lines sets a minimum of two lines, so a comment added later still
            // fits.
            int height = (int)graphics.MeasureString("A\nA", Font).Height;
            for (int i = 0; i < Columns.Count; i++)
            {
                // Measured at the column width less 10, matching the wrapping of the header text.
                SizeF size = graphics.MeasureString(Columns[i].HeaderText, Font, Columns[i].Width - 10);
                if (height < (int)size.Height)
                {
                    height = (int)size.Height;
                }
            }
            graphics.Dispose();

            // For example, a two-line height of 30 gives a header of 40.
            ColumnHeadersHeight = height + 10;
        }

        /**
         * Set the tooltips of the row captions.
         */
        private void setRowHeaderTooltips()
        {
            for (int i = 0; i < rowHeaderTooltips.Length; i++)
            {
                // With row headers hidden, the row tooltips go on the caption cells in column 0.
                Rows[i].Cells[0].ToolTipText = rowHeaderTooltips[i];
            }
        }

        /**
         * Get the header texts of the INIT signal columns 1-6.
         * @return The header texts.
         */
        private string[] getSignalColumnHeaders()
        {
            string[] columnHeaders = new string[NUMBER_OF_SIGNALS];
            for (int i = 0; i < NUMBER_OF_SIGNALS; i++)
            {
                columnHeaders[i] = Columns[i + 1].HeaderText;
            }
            return columnHeaders;
        }

        /**
         * Show the dialog in which the user writes the comment of a column header.
         * @param caption The caption of the column.
         * @param comment The current comment.
         * @return The new comment or null if the dialog was canceled.
         */
        private string showColumnHeaderCommentDialog(string caption, string comment)
        {
            Form dialog = new Form();
            dialog.Text = resourceManager.GetString("columnHeaderCommentDialogTitle");
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.MaximizeBox = false;
            dialog.MinimizeBox = false;
            dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;

            Label captionLabel = new Label();
            captionLabel.Text = caption;
            captionLabel.AutoSize = true;
            captionLabel.Location = new Point(DIALOG_MARGIN, DIALOG_MARGIN);
            dialog.Controls.Add(captionLabel);

            TextBox commentTextBox = new TextBox();
            commentTextBox.Text = comment;
            commentTextBox.Location = new Point(DIALOG_MARGIN, captionLabel.Bottom + DIALOG_MARGIN / 2);
            commentTextBox.Width = DIALOG_WIDTH - DIALOG_MARGIN * 2;
            dialog.Controls.Add(commentTextBox);

            Button cancelButton = new Button();
            cancelButton.Text = resourceManager.GetString("cancelButtonText");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(DIALOG_WIDTH - DIALOG_MARGIN - cancelButton.Width, commentTextBox.Bottom + DIALOG_MARGIN);
            dialog.Controls.Add(cancelButton);

            Button okButton = new Button();
            okButton.Text = resourceManager.GetString("okButtonText");
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(cancelButton.Left - DIALOG_MARGIN - okButton.Width, cancelButton.Top);
            dialog.Controls.Add(okButton);

            dialog.AcceptButton = okButton;
            dialog.CancelButton = cancelButton;
            dialog.ClientSize = new Size(DIALOG_WIDTH, cancelButton.Bottom + DIALOG_MARGIN);

            string newComment = null;
            // Owned by the chart's form, so CenterParent centers the dialog over it.
            if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
            {
                // Trimmed text is returned. An empty result means the comment is removed.
                newComment = commentTextBox.Text.Trim();
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            dialog.Dispose();
            return newComment;
        }

        /**
         * Opens the context menu for adding a comment when an INIT signal column header is clicked with the right mouse button.
         * @param sender never used
         * @param e The mouse event on the column header.
         */
        private void InitBlockSettingsChart_ColumnHeaderMouseClick(Object sender, DataGridViewCellMouseEventArgs e)
        {
            // Column 0 holds the row captions and takes no comment.
            if (e.Button == MouseButtons.Right && e.ColumnIndex >= 1)
            {
                columnHeaderContextMenuColumnIndex = e.ColumnIndex;
                Rectangle headerBounds = GetCellDisplayRectangle(e.ColumnIndex, -1, false);
                // e.X and e.Y are relative to the header cell, so the header bounds are added to
                // get chart coordinates.
                columnHeaderContextMenu.Show(this, new Point(headerBounds.X + e.X, headerBounds.Y + e.Y));
            }
        }

        /**
         * Asks the comment of the column header for which the context menu was opened, puts it after the caption of the
         * column and informs the listeners of the new column headers.
         * @param sender never used
         * @param e never used
         */
        private void addCommentMenuItem_Click(Object sender, EventArgs e)
        {
            int columnIndex = columnHeaderContextMenuColumnIndex;
            string caption = columnCaptions[columnIndex];
            // The comment is the header text after the caption. For example, header "INIT1 trip"
            // with caption "INIT1" gives "trip".
            string comment = Columns[columnIndex].HeaderText.Substring(caption.Length).Trim();

            string newComment = showColumnHeaderCommentDialog(caption, comment);
            if (newComment == null)
            {
                return;
            }

            if (newComment.Length > 0)
            {
                // Caption and comment are joined by a single space. The event passes these full
                // texts, and stored comments passed back to the constructor need the same leading
                // space.
                Columns[columnIndex].HeaderText = caption + " " + newComment;
            }
            else
            {
                Columns[columnIndex].HeaderText = caption;
            }
            Invalidate(); // Mono does not repaint the header when its text changes.

            if (columnHeaderTextChangedHandler != null)
            {
                columnHeaderTextChangedHandler(this, getSignalColumnHeaders());
            }
        }

        /**
         * Removes the selection when the chart loses the focus.
         * @param sender never used
         * @param e never used
         */
        private void InitBlockSettingsChart_LostFocus(Object sender, EventArgs e)
        {
            ClearSelection();
        }

        /**
         * Commits a check box change immediately so that the value changes on click.
         * @param sender never used
         * @param e never used
         */
        private void InitBlockSettingsChart_CurrentCellDirtyStateChanged(Object sender, EventArgs e)
        {
            if (IsCurrentCellDirty)
            {
                // Commits at once so the change is stored on click rather than when the cell is
                // left.
                CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /**
         * Informs the listeners when the user has changed a check box value.
         * @param sender never used
         * @param e The cell whose value has changed.
         */
        private void InitBlockSettingsChart_CellValueChanged(Object sender, DataGridViewCellEventArgs e)
        {
            // Header cells, the caption column and program writes are not reported.
            if (!settingValues && e.RowIndex >= 0 && e.ColumnIndex >= 1 && settingsValueChangedHandler != null)
            {
                settingsValueChangedHandler(this);
            }
        }
    }
}
