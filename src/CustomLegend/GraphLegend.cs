/*
 * Shows a plot legend as a user control that wraps a two-column table, where each row pairs a
 * short colored line panel in column 0 with a text label in column 1. Row objects are kept in a
 * dictionary keyed by row index, alongside the table cells. AdjustRows grows or shrinks the table
 * from its end to match NumPlots in the first settings row, and fills new rows from the numbered
 * plot colors and dates. UpdateRow changes an existing row's text and date, or adds the row if it
 * is missing. UpdateAllRowColors recolors the line panels straight from settings, so SettingsDS
 * must be set before any method that reads settings.
 */
using PTAControls.Controls.SettingsControl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PTAnalyzer.CustomLegend
{
    public class GraphLegend : UserControl
    {
        /// <summary>
        /// Selects which of the two legends a caller means; LegendHandler maps Graph to the top
        /// legend and Cone to the bottom one.
        /// </summary>
        public enum LegendType {
            Graph = 0,
            Cone,
        }

        System.Drawing.Point MouseDownLocation;

        /// <summary>
        /// Height in pixels of the colored line panel drawn in each row.
        /// </summary>
        private const int LINE_HEIGHT = 6;
        /// <summary>
        /// Column indexes in the table: the line panel sits in column 0 and the label in column 1.
        /// </summary>
        private const int LINE_INDEX = 0;
        private const int LABEL_INDEX = 1;

        /// <summary>
        /// Row objects keyed by their table row index; AddRows and RemoveRows treat the keys as
        /// running from 0 to Count-1, so Count is both the number of rows and the next free index.
        /// </summary>
        private Dictionary<int, LegendHandler.LegendRow> rows;
        private SettingsDataSet settingsDS;
        private System.ComponentModel.IContainer components = null;
        protected TableLayoutPanel tableLayoutPanel1;
        private ToolTip toolTip1;
        public event RowClickedHandler RowClicked;
        protected bool showRadioButtons = true; // not implemented

        public GraphLegend()
        {
            InitializeComponent();
            Cursor = Cursors.Default;

            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.AutoSize = true;
            // Starts with no rows even though InitializeComponent set four; rows are created later
            // by AddRow, while the four row styles added there stay in the RowStyles collection.
            tableLayoutPanel1.RowCount = 0;



            rows = new Dictionary<int, LegendHandler.LegendRow>();
        }

        public SettingsDataSet SettingsDS
        {
            get
            {
                return settingsDS;
            }
            set
            {
                if (settingsDS != value)
                {
                    settingsDS = value;
                }
            }
        }

        /// <summary>
        /// When typing colors we want to update the colors right away, before an analysis rerun
        /// </summary>
        public void UpdateAllRowColors()
        {
            // Rows 0 to 3 take Plot1Color to Plot4Color of the first settings row; a row that does
            // not exist yet is skipped by UpdateRowColor.
            UpdateRowColor(0, Color.FromArgb(SettingsDS.Settings[0].Plot1Color));
            UpdateRowColor(1, Color.FromArgb(SettingsDS.Settings[0].Plot2Color));
            UpdateRowColor(2, Color.FromArgb(SettingsDS.Settings[0].Plot3Color));
            UpdateRowColor(3, Color.FromArgb(SettingsDS.Settings[0].Plot4Color));
        }

        private void UpdateRowColor(int row, Color color)
        {
            // Column 0 holds the line panel, so only the line changes color;
            // GetControlFromPosition returns null for an empty cell, which leaves missing rows
            // untouched.
            Control c = tableLayoutPanel1.GetControlFromPosition(0, row);
            if (c != null)
            {
                c.BackColor = color;
            }
        }

        public virtual void ApplySkin(Color backColor, Color foreColor)
        {
            BackColor = backColor;
            ForeColor = foreColor;
            // The table has its own colors, set to black in InitializeComponent, so it is skinned
            // separately from the control.
            tableLayoutPanel1.BackColor = backColor;
            tableLayoutPanel1.ForeColor = foreColor;
        }

        /// <summary>
        /// The settings data set row decides how many rows we should have in the custom legend
        /// We don't handle the case where the first graph is removed: ProCal date will never be removed
        /// </summary>
        public void AdjustRows()
        {
            // If add or new rows or removed, the settings data set takes care of that, here we make
            // sure we have the right amount of rows.
            SettingsDataSet.SettingsRow ds = SettingsDS.Settings[0];
            // Rows are added or removed only at the end of the table, so existing rows keep their
            // index, label and date.
            if (ds.NumPlots > rows.Count)
            {
                AddRows();
                return;
            }

            if (ds.NumPlots < rows.Count)
            {
                RemoveRows();
            }
        }

        /// <summary>
        /// Calculations have added rows to the settings data set, update the legend with rows
        /// </summary>
        private void AddRows()
        {
            SettingsDataSet.SettingsRow ds = SettingsDS.Settings[0];
            while (rows.Count < ds.NumPlots)
            {
                DateTime expiration;
                Color plotColor;
                // Plots are numbered from 1 while rows start at 0, so the next row index is
                // rows.Count and its plot is rows.Count + 1; with 1 row and NumPlots 3, rows 1 and
                // 2 get plots 2 and 3. New rows get empty label text.
                GetPlotInfo(rows.Count + 1, out plotColor, out expiration);
                AddRow(rows.Count, plotColor, "", expiration);
            }
        }

        private void GetPlotInfo(int plotNum, out Color color, out DateTime date)
        {
            SettingsDataSet.SettingsRow ds = SettingsDS.Settings[0];
            // Plot dates are stored as OLE Automation doubles and converted with
            // DateTime.FromOADate; a plot number outside 1 to 4 gives DateTime.MinValue and
            // Color.Empty.
            switch (plotNum)
            {
                case 1:
                    color = Color.FromArgb(ds.Plot1Color);
                    date = DateTime.FromOADate(ds.Plot1Date);
                    return;
                case 2:
                    color = Color.FromArgb(ds.Plot2Color);
                    date = DateTime.FromOADate(ds.Plot2Date);
                    return;
                case 3:
                    color = Color.FromArgb(ds.Plot3Color);
                    date = DateTime.FromOADate(ds.Plot3Date);
                    return;
                case 4:
                    color = Color.FromArgb(ds.Plot4Color);
                    date = DateTime.FromOADate(ds.Plot4Date);
                    return;
                default:
                    date = DateTime.MinValue;
                    color = Color.Empty;
                    return;
            }
        }

        /// <summary>
        /// The settings data row says there was less rows added, remove the last row
        /// </summary>
        private void RemoveRows()
        {
            SettingsDataSet.SettingsRow ds = SettingsDS.Settings[0];
            while (rows.Count > ds.NumPlots)
            {
                // Each pass removes the last row's controls, shrinks RowCount by one and drops key
                // rows.Count-1; with 4 rows and NumPlots 2, keys 3 and then 2 go.
                RemoveControlsFromLastRow();
                tableLayoutPanel1.RowCount--;
                rows.Remove(rows.Count-1);
            }
        }

        private void RemoveControlsFromLastRow()
        {
            // The controls are taken out of the table before they are disposed, so the table holds
            // no disposed children.
            var legRow = rows.Last().Value;
            tableLayoutPanel1.Controls.Remove(legRow.Label);
            tableLayoutPanel1.Controls.Remove(legRow.Panel);
            legRow.Label.Dispose();
            legRow.Panel.Dispose();
        }

        /// <summary>
        /// Add another row to the legend
        /// </summary>
        public virtual void AddRow(int row, Color color, string val, DateTime dt)
        {
            // RowCount grows first, then the row's style switches from the percent sizing set in
            // InitializeComponent to AutoSize.
            tableLayoutPanel1.RowCount++;
            tableLayoutPanel1.RowStyles[row].SizeType = SizeType.AutoSize;
            tableLayoutPanel1.RowStyles[row].Height = 25;

            Panel panel = new Panel
            {
                BackColor = color,
                Height = LINE_HEIGHT,
                Anchor = AnchorStyles.None,
                Width = 40
            };
            tableLayoutPanel1.Controls.Add(panel, LINE_INDEX, row);

            Label label = new Label()
            {
                Text = val,
                TextAlign = ContentAlignment.MiddleLeft,
                Dock = DockStyle.Fill
            };

            label.AutoSize = true;
            // Dictionary.Add throws if the row index is already used; UpdateRow checks for an
            // existing key before calling here.
            rows.Add(row, new LegendHandler.LegendRow(row, label, panel, dt));

            tableLayoutPanel1.Controls.Add(label, LABEL_INDEX, row);
        }

        /// <summary>
        /// Update existing row if exists, otherwise add a new row, useful if users input
        /// colors to play with graph
        /// </summary>
        internal void UpdateRow(int set, Color color, string labelString)
        {
            // The short form stores DateTime.MinValue as the row's date.
            UpdateRow(set, color, labelString, DateTime.MinValue);
        }

        internal void UpdateRow(int set, Color color, string labelString, DateTime dt)
        {
            // An existing row keeps its line color; color is used only when the row has to be
            // created.
            if (rows.ContainsKey(set))
            {
                rows[set].Label.Text = labelString;
                rows[set].DateTime = dt;
                return;
            }
            AddRow(set, color, labelString, dt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns the tooltip, so disposing it releases the tooltip along with the
                // control.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the table with a fixed 40 px line column and an auto label column, capped at
        /// 245 px wide, inside a bordered control at least 200 px wide that auto-sizes to the
        /// table.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.toolTip1 = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.Black;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.MaximumSize = new Size(245, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25.06266F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25.06266F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 24.81203F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25.06266F));
            this.tableLayoutPanel1.Size = new Size(177, 0);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // GraphLegend
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.Black;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimumSize = new Size(200, 0);
            this.Name = "GraphLegend";
            this.Size = new Size(198, 97);
            this.ResumeLayout(false);
        }
    }
}
