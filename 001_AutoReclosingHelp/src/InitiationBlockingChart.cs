using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /**
     * InitiationBlockingChart extends the DataGridView class. The chart shows for each INIT signal (row) and shot 1-5 (column)
     * the building blocks that the signal initiates (initiation chart) or blocks (blocking chart) at that shot.
     */
    public class InitiationBlockingChart : DataGridView
    {
        /// <summary>
        /// Five shot columns. simulate writes shot n into column n - 1, so this constant sets both
        /// the column count and the highest shot number that can show.
        /// </summary>
        private const int NUMBER_OF_SHOTS = 5;

        private ResourceManager resourceManager;
        private string[] rowCaptions;
        private string[] rowHeaderTooltips;
        private string buildingBlockString;
        private Color simulationInitRowBackColor;

        private int rowHeaderWidth;
        private int columnWidth;

        /**
         * The row captions (the INIT signal captions with their comments).
         */
        public string[] RowCaptions
        {
            set
            {
                rowCaptions = value;
                // The row captions get the room they take, as at start; the chart keeps its width.
                int width = RowHeadersWidth + NUMBER_OF_SHOTS * columnWidth;
                // The total width is taken from the old header and column widths before
                // setRowHeaderWidth overwrites them, so these two lines must stay in this order.
                // For example, a header of 100 and columns of 60 give 400; if the new captions
                // need 150, the header is capped at 400 / 3 = 133.
                setRowHeaderWidth(width);
                // The columns share what the header leaves, and the remainder is dropped. (400 -
                // 133) / 5 = 53 per column, so the chart comes out at 133 + 265 = 398.
                columnWidth = (width - rowHeaderWidth) / NUMBER_OF_SHOTS;
                foreach (DataGridViewColumn shotColumn in Columns)
                {
                    shotColumn.Width = columnWidth;
                }
                // The captions are painted from rowCaptions in the RowPostPaint handler, not taken
                // from the header cells, so only a repaint shows them.
                Invalidate();
            }
        }

        /**
         * Constructor
         * @param columnCaptions The captions of the shot columns 1-5.
         * @param rowCaptions The captions of the INIT signal rows 1-6.
         * @param rowHeaderTooltips The tooltips of the rows.
         * @param comments The column header comments of the INIT signals. These are appended to the row captions. An entry is null if there is no comment.
         * @param simulationInitButtonStates The states of the simulation init buttons. The rows of the signals that are on are highlighted.
         * @param width The width of the chart.
         */
        public InitiationBlockingChart(string[] columnCaptions, string[] rowCaptions, string[] rowHeaderTooltips, string[] comments,
            bool[] simulationInitButtonStates, int width)
            : base()
        {
            // The base name must match the embedded resource; GetString then returns strings from
            // it for the current UI culture.
            this.resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp", Assembly.GetExecutingAssembly());
            this.rowCaptions = new string[rowCaptions.Length];
            for (int i = 0; i < rowCaptions.Length; i++)
            {
                // The comments array must have an entry for every caption. A null entry adds
                // nothing, because C# concatenates null as an empty string.
                this.rowCaptions[i] = rowCaptions[i] + comments[i];
            }
            this.rowHeaderTooltips = rowHeaderTooltips;
            buildingBlockString = resourceManager.GetString("simulationCBBString");
            simulationInitRowBackColor = Color.LightGreen;

            // setRowHeaderWidth measures this.rowCaptions, so the captions must be filled in
            // before this call.
            setRowHeaderWidth(width);
            // For example, a width of 340 and a header capped at 340 / 3 = 113 give columns of
            // (340 - 113) / 5 = 45.
            columnWidth = (width - rowHeaderWidth) / NUMBER_OF_SHOTS;

            ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            RowHeadersDefaultCellStyle.BackColor = Color.LightGray;

            DoubleBuffered = true;
            AutoGenerateColumns = false;
            AutoSize = true;
            // The chart only displays results. Cells are written by simulate, never by the user.
            ReadOnly = true;

            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToOrderColumns = false;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;

            // Automatic sizing would undo the equal widths computed from columnWidth.
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            // The row caption is drawn by this handler after each row has been painted.
            RowPostPaint +=
                new DataGridViewRowPostPaintEventHandler(InitiationBlockingChart_RowPostPaint);
            LostFocus += new EventHandler(InitiationBlockingChart_LostFocus);

            for (int i = 0; i < NUMBER_OF_SHOTS; i++)
            {
                DataGridViewTextBoxColumn shotColumn = new DataGridViewTextBoxColumn();
                shotColumn.Width = columnWidth;
                shotColumn.HeaderText = columnCaptions[i];
                shotColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                shotColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                shotColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                Columns.Add(shotColumn);
            }

            for (int i = 0; i < this.rowCaptions.Length; i++)
            {
                // Adds one empty cell per shot column. The number of arguments has to stay equal
                // to NUMBER_OF_SHOTS.
                Rows.Add("", "", "", "", "");
                // The header cell holds no text; only the caption drawn in RowPostPaint appears
                // there.
                Rows[i].HeaderCell.Style.ForeColor = RowHeadersDefaultCellStyle.ForeColor;
            }

            setRowHeaderTooltips();
            setSimulationInitButtonStates(simulationInitButtonStates);
            // This is called after the rows exist, so the minimum height includes all of them and
            // not only the column header.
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
            // All columns are set to columnWidth, so this equals the sum of the actual column
            // widths.
            return new Size(RowHeadersWidth + Columns.Count * columnWidth, height);
        }

        /**
         * Fill the chart: for each INIT signal and shot the building blocks that the signal initiates or blocks at that shot.
         * Building block i is used at shot shotNumbers[i]; shot number 0 means that the building block is not in use.
         * @param shotNumbers The shot numbers of the building blocks 1-7.
         * @param signalValues The initiation or blocking settings indexed [building block][INIT signal].
         */
        public void simulate(int[] shotNumbers, bool[][] signalValues)
        {
            // The row index is also the INIT signal index, so every signalValues[b] needs at least
            // Rows.Count entries.
            for (int signal = 0; signal < Rows.Count; signal++)
            {
                for (int shot = 1; shot <= NUMBER_OF_SHOTS; shot++)
                {
                    string buildingBlocks = "";
                    // Blocks are listed in ascending number. For example, blocks 1 and 3 set to
                    // shot 2 with the signal on give buildingBlockString + "1, " +
                    // buildingBlockString + "3" in column 2.
                    for (int buildingBlock = 0; buildingBlock < shotNumbers.Length; buildingBlock++)
                    {
                        // Shot 0 (block not in use) and shot numbers above five never match,
                        // because the loop covers only 1 to 5.
                        if (shotNumbers[buildingBlock] == shot && signalValues[buildingBlock][signal])
                        {
                            if (buildingBlocks.Length > 0)
                            {
                                buildingBlocks += ", ";
                            }
                            buildingBlocks += buildingBlockString + (buildingBlock + 1);
                        }
                    }
                    // Every cell is overwritten, with "" when no block matches, so results from
                    // earlier settings never remain.
                    Rows[signal].Cells[shot - 1].Value = buildingBlocks;
                }
            }
        }

        /**
         * Highlight the rows of the INIT signals that are switched on in the simulation.
         * @param simulationInitButtonStates The states of the simulation init buttons.
         */
        public void setSimulationInitButtonStates(bool[] simulationInitButtonStates)
        {
            // Bounded by both lengths. Extra states are ignored, and rows without a state keep
            // their colour.
            for (int i = 0; i < simulationInitButtonStates.Length && i < Rows.Count; i++)
            {
                if (simulationInitButtonStates[i])
                {
                    Rows[i].DefaultCellStyle.BackColor = simulationInitRowBackColor;
                }
                else
                {
                    // Switched-off rows go back to the grid's default colour, which removes an
                    // earlier highlight.
                    Rows[i].DefaultCellStyle.BackColor = DefaultCellStyle.BackColor;
                }
            }

            Invalidate();
        }

        /**
         * Set the width of the row headers so that the longest row caption fits, but at most a third of the chart width.
         * @param width The width of the chart.
         */
        private void setRowHeaderWidth(int width)
        {
            // Starting from zero lets a shorter set of captions shrink the header again.
            rowHeaderWidth = 0;

            Graphics graphics = CreateGraphics();

            for (int i = 0; i < rowCaptions.Length; i++)
            {
                SizeF size = graphics.MeasureString(rowCaptions[i], Font);

                // The 20 pixels leave room for the 10-pixel inset used when the caption is drawn.
                // A caption measuring 87.6 gives 107.
                if (rowHeaderWidth < (int)(size.Width + 20))
                {
                    rowHeaderWidth = (int)(size.Width + 20);
                }
            }
            graphics.Dispose();
            // Capped at a third of the chart. Longer captions are cut with an ellipsis when they
            // are painted.
            if (rowHeaderWidth > width / 3)
            {
                rowHeaderWidth = width / 3;
            }

            RowHeadersWidth = rowHeaderWidth;
        }

        /**
         * Set the tooltips of the row headers.
         */
        private void setRowHeaderTooltips()
        {
            for (int i = 0; i < rowHeaderTooltips.Length && i < Rows.Count; i++)
            {
                Rows[i].HeaderCell.ToolTipText = rowHeaderTooltips[i];
            }
        }

        /**
         * Removes the selection when the chart loses the focus.
         * @param sender never used
         * @param e never used
         */
        private void InitiationBlockingChart_LostFocus(Object sender, EventArgs e)
        {
            ClearSelection();
        }

        /**
         * Draws the row caption into the row header.
         * @param sender never used
         * @param e The row paint event.
         */
        private void InitiationBlockingChart_RowPostPaint(Object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Cells and header background are painted first so that the caption drawn below lies
            // on top of them.
            e.PaintCells(e.ClipBounds, DataGridViewPaintParts.All);
            e.PaintHeader(DataGridViewPaintParts.Background
                | DataGridViewPaintParts.Border
                | DataGridViewPaintParts.ContentForeground
                | DataGridViewPaintParts.Focus
                | DataGridViewPaintParts.SelectionBackground);

            Brush captionBrush = new SolidBrush(RowHeadersDefaultCellStyle.ForeColor);

            Rows[e.RowIndex].HeaderCell.Style.ForeColor = RowHeadersDefaultCellStyle.ForeColor;
            StringFormat captionFormat = new StringFormat(StringFormatFlags.NoWrap);
            captionFormat.LineAlignment = StringAlignment.Center;
            // One line only. A caption wider than the header ends in an ellipsis instead of
            // wrapping.
            captionFormat.Trimming = StringTrimming.EllipsisCharacter;
            // The caption is inset 10 pixels from the row's left edge, and its width is reduced by
            // the same amount so it stays inside the header.
            RectangleF captionBounds = new RectangleF(e.RowBounds.Location.X + 10, e.RowBounds.Location.Y,
                RowHeadersWidth - 10, e.RowBounds.Height);
            // rowCaptions needs an entry for every row index painted.
            e.Graphics.DrawString(rowCaptions[e.RowIndex], Font, captionBrush, captionBounds, captionFormat);
            captionBrush.Dispose();
            captionFormat.Dispose();
        }
    }
}
