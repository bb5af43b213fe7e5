/*
 * A DataGridView with one combo-box column and seven rows, where each row holds a shot number from
 * 0 to 5, and 0 is shown with a localized "not in use" suffix. The constructor measures captions
 * to size the row headers and the column, fills every row with the "0 …" entry, and wires edit
 * events so that a choice is committed as soon as it is made and reported through
 * shotNumberValueChanged. setShotNumbers and clear write cells while settingShotNumbers is set, so
 * CellValueChanged stays quiet for those writes. getShotNumbers parses the cell text back into the
 * shared shotNumbers array, and RowPostPaint draws the row captions by hand.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace AutoReclosingHelp
{

    public class BuildingBlocksSettingsChart : DataGridView
    {
        /// <summary>
        /// Subscribers receive the chart itself as source and can read the new values through
        /// getShotNumbers.
        /// </summary>
        public delegate void ShotNumberValueChanged(Object source);

        /// <summary>
        /// Upper bound in pixels for columnWidth, applied at the end of calculateColumnWidth.
        /// </summary>
        private const int MAX_COLUMN_WIDTH = 100;

        private ResourceManager resourceManager;
        private string[] columnCaptions;
        private string[] rowCaptions;
        private string[] rowHeaderTooltips;
        /// <summary>
        /// getShotNumbers fills and returns this same array instance, so a caller's earlier result
        /// is overwritten by the next call; after setShotNumbers it is the caller's own array.
        /// </summary>
        private int[] shotNumbers;
        private ShotNumberValueChanged shotNumberValueChangedHandler;
        private bool settingShotNumbers; // The cell values are set by the program, not by the user.

        private int rowHeaderWidth;
        private int columnWidth;

        /// <summary>
        /// The accessors are synchronized and combine handlers into the private delegate, which the
        /// event handlers below invoke directly.
        /// </summary>
        public event ShotNumberValueChanged shotNumberValueChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                shotNumberValueChangedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                shotNumberValueChangedHandler -= value;
            }
        }

        /// <summary>
        /// Every column counts as columnWidth, not as its own Width. For example, a row header of
        /// 120 and one column of 80 give 200.
        /// </summary>
        public int ColumnWidthSum
        {
            get
            {
                int value = RowHeadersWidth;
                for (int i = 0; i < Columns.Count; i++)
                {
                    value += columnWidth;
                }
                return value;
            }
        }

        public BuildingBlocksSettingsChart(ResourceManager resourceManager, string[] columnCaptions, string[] rowCaptions, string[] rowHeaderTooltips)
            : base()
        {
            this.resourceManager = resourceManager;
            this.columnCaptions = columnCaptions;
            this.rowCaptions = rowCaptions;
            this.rowHeaderTooltips = rowHeaderTooltips;

            // columnWidth must be computed before shotNumberColumn takes it as its Width below;
            // both measurements use the current Font.
            setRowHeaderWidth();
            calculateColumnWidth();

            ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            RowHeadersDefaultCellStyle.BackColor = Color.LightGray;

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
                new EventHandler(SVBuildingBlocksSettingsChart_CurrentCellDirtyStateChanged);
            RowPostPaint +=
                new DataGridViewRowPostPaintEventHandler(BuildingBlocksSettingsChart_RowPostPaint);
            LostFocus += new EventHandler(SVBuildingBlocksSettingsChart_LostFocus);

            // Index 0 becomes "0 " plus the localized "notInUse" text, and 1 to 5 are bare digits;
            // getShotNumbers, setShotNumbers and clear compare or write that exact "0 …" string.
            String[] shotNumberItems = new String[6];
            for (int i = 0; i < 6; i++)
            {
                if (i == 0)
                {
                    shotNumberItems[i] = i + " " + resourceManager.GetString("notInUse");
                }
                else
                {
                    shotNumberItems[i] = "" + i;
                }
            }

            Graphics graphics = CreateGraphics();
            DataGridViewComboBoxColumn shotNumberColumn = new DataGridViewComboBoxColumn();
            shotNumberColumn.Width = columnWidth;
            // A caption wider than the column, which is capped at MAX_COLUMN_WIDTH, is
            // left-aligned so its start stays visible.
            if (graphics.MeasureString(columnCaptions[0], Font).Width > columnWidth)
            {
                shotNumberColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            else
            {
                shotNumberColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            graphics.Dispose();
            shotNumberColumn.Name = columnCaptions[0];
            shotNumberColumn.Items.AddRange(shotNumberItems);
            shotNumberColumn.DisplayMember = "0 "+resourceManager.GetString("notInUse");
            shotNumberColumn.ValueMember = "0 "+resourceManager.GetString("notInUse");
            Columns.Add(shotNumberColumn);

            // Seven rows match the seven-entry shotNumbers array and the fixed loop in
            // getShotNumbers; RowPostPaint indexes rowCaptions by row, so it needs at least seven
            // captions.
            for (int i = 0; i < 7; i++)
            {
                Rows.Add("0 "+resourceManager.GetString("notInUse"));
                Rows[i].HeaderCell.Style.ForeColor = RowHeadersDefaultCellStyle.ForeColor;
            }

            CancelEdit(); // Mono begins editing the first cell on Rows.Add and would commit an empty value.
            // Mono raises no CurrentCellDirtyStateChanged for a combo box: its value arrives on commit.
            CellValueChanged += new DataGridViewCellEventHandler(SVBuildingBlocksSettingsChart_CellValueChanged);
            // Mono commits the chosen shot number only when the cell is left: commit it when it is chosen.
            EditingControlShowing += delegate(Object sender, DataGridViewEditingControlShowingEventArgs e)
            {
                ((ComboBox)e.Control).SelectionChangeCommitted -= SVBuildingBlocksSettingsChart_SelectionChangeCommitted;
                ((ComboBox)e.Control).SelectionChangeCommitted += SVBuildingBlocksSettingsChart_SelectionChangeCommitted;
            };
            shotNumbers = new int[7];

            setRowHeaderTooltips();
            // The minimum size is the full grid from GetPreferredSize, so layout cannot shrink the
            // chart below all its rows and columns.
            MinimumSize = GetPreferredSize(Size.Empty);
        }

        /**
         * The size of the whole chart: Mono's DataGridView does not size itself with AutoSize.
         */
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Example: a header height of 23 plus seven rows of 22 gives a height of 177.
            int height = ColumnHeadersHeight;
            foreach (DataGridViewRow row in Rows)
            {
                height += row.Height;
            }
            return new Size(ColumnWidthSum, height);
        }

        public int[] getShotNumbers()
        {
            for (int i = 0; i < 7; i++)
            {
                // Any value other than the not-in-use text must be digits, or Int32.Parse throws a
                // FormatException.
                if (Rows[i].Cells[0].Value.ToString().Equals("0 " + resourceManager.GetString("notInUse")))
                {
                    shotNumbers[i] = 0;
                }
                else
                {
                    shotNumbers[i] = Int32.Parse(Rows[i].Cells[0].Value.ToString());
                }
            }
            return shotNumbers;
        }

        public void setShotNumbers(int[] shotNumbers)
        {
            // The loop runs over the caller's length, so the array may hold at most seven entries;
            // an eighth would index a row that does not exist.
            this.shotNumbers = shotNumbers;

            // While this flag is set, CellValueChanged raises no shotNumberValueChanged for these
            // program writes.
            settingShotNumbers = true;
            for (int i = 0; i < shotNumbers.Length; i++)
            {
                if (shotNumbers[i] == 0)
                {
                    Rows[i].Cells[0].Value = shotNumbers[i] + " " + resourceManager.GetString("notInUse");
                }
                else
                {
                    Rows[i].Cells[0].Value = "" + shotNumbers[i];
                }
            }
            settingShotNumbers = false;

            Invalidate();
        }

        /// <summary>
        /// Only the cells are reset; the shotNumbers array keeps its old values until the next
        /// getShotNumbers.
        /// </summary>
        public void clear()
        {
            settingShotNumbers = true;
            for (int i = 0; i < Rows.Count; i++)
            {
                Rows[i].Cells[0].Value = "0 " + resourceManager.GetString("notInUse");
            }
            settingShotNumbers = false;
        }

        private void setRowHeaderWidth()
        {
            rowHeaderWidth = 0;

            Graphics graphics = CreateGraphics();

            for (int i = 0; i < rowCaptions.Length; i++)
            {
                SizeF size = graphics.MeasureString(rowCaptions[i], Font);

                // The 20-pixel padding leaves room for the caption, which RowPostPaint draws 10
                // pixels in. For example, a caption 85.6 pixels wide gives 105.
                if (rowHeaderWidth < (int)(size.Width + 20))
                {
                    rowHeaderWidth = (int)(size.Width + 20);
                }
            }
            graphics.Dispose();

            RowHeadersWidth = rowHeaderWidth;
        }

        private void setRowHeaderTooltips()
        {
            for (int i = 0; i < rowHeaderTooltips.Length; i++)
            {
                Rows[i].HeaderCell.ToolTipText = rowHeaderTooltips[i];
            }
        }

        private void calculateColumnWidth()
        {
            Graphics graphics = CreateGraphics();

            int maximumWidth = 0;
            for (int i = 0; i < columnCaptions.Length; i++)
            {
                SizeF size = graphics.MeasureString(columnCaptions[i], Font);
                // Example: a caption 130.2 pixels wide gives 140 with its 10-pixel padding, and
                // the cap then reduces it to 100.
                if (maximumWidth < (int)(size.Width + 10))
                {
                    maximumWidth = (int)(size.Width + 10);
                }
            }
            graphics.Dispose();
            columnWidth = maximumWidth;
            if (columnWidth > MAX_COLUMN_WIDTH)
            {
                columnWidth = MAX_COLUMN_WIDTH;
            }
        }

        private void SVBuildingBlocksSettingsChart_LostFocus(Object sender, EventArgs e)
        {
            // No cell stays highlighted once the chart loses focus.
            ClearSelection();
        }

        private void SVBuildingBlocksSettingsChart_CurrentCellDirtyStateChanged(Object sender, EventArgs e)
        {
            // The edit is committed first, so the cell's Value already holds the new choice when
            // subscribers call getShotNumbers; clearing CurrentCell then ends the edit.
            if (IsCurrentCellDirty)
            {
                CommitEdit(DataGridViewDataErrorContexts.Commit);

                shotNumberValueChangedHandler(this);

                CurrentCell = null;
            }
        }

        private void SVBuildingBlocksSettingsChart_CellValueChanged(Object sender, DataGridViewCellEventArgs e)
        {
            if (!settingShotNumbers)
            {
                // Reached only for user changes, because program writes set settingShotNumbers
                // first.
                shotNumberValueChangedHandler(this);
            }
        }

        private void SVBuildingBlocksSettingsChart_SelectionChangeCommitted(Object sender, EventArgs e)
        {
            // Committing on selection makes the value land, and CellValueChanged fire, without the
            // user leaving the cell.
            CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void BuildingBlocksSettingsChart_RowPostPaint(Object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // The header is painted without its content background and error icon; the caption is
            // then drawn by hand at a fixed 10-pixel inset.
            e.PaintCells(e.ClipBounds, DataGridViewPaintParts.All);
            e.PaintHeader(DataGridViewPaintParts.Background
                | DataGridViewPaintParts.Border
                | DataGridViewPaintParts.ContentForeground
                | DataGridViewPaintParts.Focus
                | DataGridViewPaintParts.SelectionBackground);

            // The caption is centred vertically. For example, a row 22 pixels tall and a caption
            // 15 pixels tall give an offset of 3.5.
            SizeF captionSize = e.Graphics.MeasureString(rowCaptions[e.RowIndex], Font);

            Brush captionBrush = new SolidBrush(RowHeadersDefaultCellStyle.ForeColor);

            Rows[e.RowIndex].HeaderCell.Style.ForeColor = RowHeadersDefaultCellStyle.ForeColor;
            e.Graphics.DrawString(rowCaptions[e.RowIndex], Font, captionBrush,
                e.RowBounds.Location.X + 10, e.RowBounds.Location.Y + (e.RowBounds.Height - captionSize.Height) / 2);
            captionBrush.Dispose();
        }
    }

}
