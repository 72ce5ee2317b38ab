/*
 * Dialog that edits a Rules object in a three-column grid (variable, operator, value), with radio
 * buttons for all or any. Setting Rules loads the grid, and each get builds a new Rules from the
 * rows as they stand. OK and Cancel close the form with their DialogResult.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SDK
{
    /// <summary>
    /// Edits Rules: one grid row per condition (variable, operator, value) and whether all or any
    /// of them must hold. Rules reads the grid afresh on each get.
    /// </summary>
    public class RulesForm : Form
    {
        /// <summary>
        /// Cells are read by position: 0 is the variable, 1 the operator and 2 the value, which is
        /// the order the columns are added in the constructor.
        /// </summary>
        readonly DataGridView grid;
        readonly RadioButton allRadioButton;
        readonly RadioButton anyRadioButton;

        public Rules Rules
        {
            get
            {
                // A cell still being typed in is committed first.
                grid.EndEdit();
                // MatchAll follows only the "all" button, because the two buttons share a
                // container and only one of them can be checked.
                var rules = new Rules { MatchAll = allRadioButton.Checked };
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // Skips the grid's blank placeholder row and any row with an empty or
                    // whitespace variable, so such rows are dropped from the result.
                    if (row.IsNewRow || string.IsNullOrWhiteSpace(row.Cells[0].Value as string))
                        continue;
                    // The variable is trimmed, and a value cell left empty becomes "" rather than
                    // null.
                    rules.Conditions.Add(new Rule
                    {
                        Variable = ((string)row.Cells[0].Value).Trim(),
                        Operator = (string)row.Cells[1].Value,
                        Value = row.Cells[2].Value as string ?? ""
                    });
                }
                return rules;
            }
            set
            {
                // Both buttons are set explicitly, so the form shows the incoming setting even
                // after earlier edits.
                allRadioButton.Checked = value.MatchAll;
                anyRadioButton.Checked = !value.MatchAll;
                // Clearing first means that setting Rules twice replaces the rows instead of
                // adding to them.
                grid.Rows.Clear();
                foreach (var rule in value.Conditions)
                    grid.Rows.Add(rule.Variable, Rule.Operators.Contains(rule.Operator) ? rule.Operator : Rule.Operators[0], rule.Value);
            }
        }

        public RulesForm()
        {
            // Set first, so the anchored controls below keep their places.
            ClientSize = new Size(560, 305);
            // "All" is checked at the start, which matches the MatchAll default of a new Rules.
            allRadioButton = new RadioButton { Text = "All conditions must match", AutoSize = true, Checked = true, Location = new Point(12, 10) };
            anyRadioButton = new RadioButton { Text = "Any condition may match", AutoSize = true, Location = new Point(220, 10) };
            var operatorColumn = new DataGridViewComboBoxColumn { HeaderText = "Operator", Width = 120, FlatStyle = FlatStyle.Flat };
            // The combo items are the Rule.Operators strings themselves, so the getter can cast
            // the cell value back to string.
            operatorColumn.Items.AddRange(Rule.Operators.Cast<object>().ToArray());
            grid = new DataGridView
            {
                Location = new Point(12, 40),
                Size = new Size(536, 220),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true,
                RowHeadersWidth = 24,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = SystemColors.Window
            };
            // With the Fill auto-size mode, the three columns share the grid's width in the ratio
            // 30:30:40.
            grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Variable", FillWeight = 30 });
            operatorColumn.FillWeight = 30;
            grid.Columns.Add(operatorColumn);
            grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Value", FillWeight = 40 });
            // A new row starts as path contains ..., the most common condition.
            grid.DefaultValuesNeeded += (sender, e) =>
            {
                // DefaultValuesNeeded fires when the user starts typing in the new row, so a new
                // row never has an empty operator.
                e.Row.Cells[0].Value = "path";
                e.Row.Cells[1].Value = "contains";
            };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(392, 270), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(473, 270), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.AddRange(new Control[] { allRadioButton, anyRadioButton, grid, okButton, cancelButton });
            // Enter closes the form with OK and Escape closes it with Cancel.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Rules";
        }
    }
}
