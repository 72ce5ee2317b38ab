/*
 * Shows a dialog of eight permission checkboxes that mirror bits 2–5 and 8–11 of an integer
 * access-flag value. The constructor unpacks the incoming value into the boxes, then computes
 * Bitmap so it holds a value before the user changes anything. Every CheckedChanged event after
 * that rebuilds Bitmap. OK and Cancel only set the DialogResult, so callers read Bitmap after the
 * dialog closes and must check the result themselves, because Bitmap keeps the user's edits even
 * on Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GhostScript
{
    /// <summary>
    /// Provides a form to select document permissions. It is separated by the item no. inside
    /// the PDF specs so the access flags can be easily populated.
    /// </summary>
    public class PermissionsForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Button okButton;
        private Button cancelButton;
        private GroupBox permissionsGroupBox;
        private CheckBox advancedPrintCheckbox;
        private CheckBox assembleCheckbox;
        private CheckBox accessibilityCheckbox;
        private CheckBox formCheckbox;
        private CheckBox annotationsCheckbox;
        private CheckBox extractCheckbox;
        private CheckBox modifyCheckbox;
        private CheckBox printCheckbox;

        /// <summary>
        /// Receives and sets the access flags in a new Form.
        /// </summary>
        /// <param name="bitmap">The access flags to show.</param>
        public PermissionsForm(int bitmap)
        {
            InitializeComponent();

            // Each box tests one bit with (bitmap >> n) & 1. With bitmap = -4, every tested bit is
            // 1, so all eight boxes end up checked.
            printCheckbox.Checked = ((bitmap >> 2) & 1) == 1;
            modifyCheckbox.Checked = ((bitmap >> 3) & 1) == 1;
            extractCheckbox.Checked = ((bitmap >> 4) & 1) == 1;
            annotationsCheckbox.Checked = ((bitmap >> 5) & 1) == 1;
            formCheckbox.Checked = ((bitmap >> 8) & 1) == 1;
            accessibilityCheckbox.Checked = ((bitmap >> 9) & 1) == 1;
            assembleCheckbox.Checked = ((bitmap >> 10) & 1) == 1;
            advancedPrintCheckbox.Checked = ((bitmap >> 11) & 1) == 1;

            // Kludgy way to ensure that the checkboxes are visually checked.
            printCheckbox.Invalidate();
            printCheckbox.Update();

            modifyCheckbox.Invalidate();
            modifyCheckbox.Update();

            extractCheckbox.Invalidate();
            extractCheckbox.Update();

            annotationsCheckbox.Invalidate();
            annotationsCheckbox.Update();

            formCheckbox.Invalidate();
            formCheckbox.Update();

            accessibilityCheckbox.Invalidate();
            accessibilityCheckbox.Update();

            assembleCheckbox.Invalidate();
            assembleCheckbox.Update();

            advancedPrintCheckbox.Invalidate();
            advancedPrintCheckbox.Update();

            // This call is needed because assigning Checked its current value raises no
            // CheckedChanged. Since the designer starts every box checked, an input with all eight
            // bits set would otherwise leave Bitmap at its default of 0.
            Update(null, null);
        }

        /// <summary>
        /// Rebuilds Bitmap only from the eight boxes, so no other bits of the constructor's input
        /// carry over. It is the CheckedChanged handler for every box and is an overload alongside
        /// Control.Update().
        /// </summary>
        void Update(object sender, EventArgs e)
        {
            // -3904 equals ~3903, which sets every bit except 0–5 and 8–11, so bits 0 and 1 always
            // stay clear. With all boxes checked the result is 3900 | -3904 = -4; with all boxes
            // unchecked it is -3904.
            Bitmap =
                (printCheckbox.Checked ? (1 << 2) : 0) |              // (item 3) print the document
                (modifyCheckbox.Checked ? (1 << 3) : 0) |             // (item 4) modify the document
                (extractCheckbox.Checked ? (1 << 4) : 0) |            // (item 5) extract content
                (annotationsCheckbox.Checked ? (1 << 5) : 0) |        // (item 6) add or modify annotations
                (formCheckbox.Checked ? (1 << 8) : 0) |               // (item 9) fill in form fields
                (accessibilityCheckbox.Checked ? (1 << 9) : 0) |      // (item 10) extract content for accessibility
                (assembleCheckbox.Checked ? (1 << 10) : 0) |          // (item 11) assemble document
                (advancedPrintCheckbox.Checked ? (1 << 11) : 0) |     // (item 12) print the document in high quality
                (-3904);                                              // need to always set these bits to 1 for compatibility

        }

        /// <summary>
        /// The bitmap representing the changes made by the user.
        /// </summary>
        public int Bitmap
        {
            // The setter is public, but the next checkbox change overwrites any value assigned
            // from outside.
            get;
            set;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on the managed path, where disposing is
            // true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.permissionsGroupBox = new System.Windows.Forms.GroupBox();
            this.advancedPrintCheckbox = new System.Windows.Forms.CheckBox();
            this.assembleCheckbox = new System.Windows.Forms.CheckBox();
            this.accessibilityCheckbox = new System.Windows.Forms.CheckBox();
            this.formCheckbox = new System.Windows.Forms.CheckBox();
            this.annotationsCheckbox = new System.Windows.Forms.CheckBox();
            this.extractCheckbox = new System.Windows.Forms.CheckBox();
            this.modifyCheckbox = new System.Windows.Forms.CheckBox();
            this.printCheckbox = new System.Windows.Forms.CheckBox();
            this.permissionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // okButton
            //
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(183, 128);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            //
            // cancelButton
            //
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(264, 128);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // permissionsGroupBox
            //
            this.permissionsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.permissionsGroupBox.Controls.Add(this.advancedPrintCheckbox);
            this.permissionsGroupBox.Controls.Add(this.assembleCheckbox);
            this.permissionsGroupBox.Controls.Add(this.accessibilityCheckbox);
            this.permissionsGroupBox.Controls.Add(this.formCheckbox);
            this.permissionsGroupBox.Controls.Add(this.annotationsCheckbox);
            this.permissionsGroupBox.Controls.Add(this.extractCheckbox);
            this.permissionsGroupBox.Controls.Add(this.modifyCheckbox);
            this.permissionsGroupBox.Controls.Add(this.printCheckbox);
            this.permissionsGroupBox.Location = new System.Drawing.Point(12, 12);
            this.permissionsGroupBox.MinimumSize = new System.Drawing.Size(327, 110);
            this.permissionsGroupBox.Name = "permissionsGroupBox";
            this.permissionsGroupBox.Size = new System.Drawing.Size(328, 110);
            this.permissionsGroupBox.TabIndex = 2;
            this.permissionsGroupBox.TabStop = false;
            this.permissionsGroupBox.Text = "Permissions to allow";
            //
            // advancedPrintCheckbox
            //
            this.advancedPrintCheckbox.AutoSize = true;
            this.advancedPrintCheckbox.Checked = true;
            this.advancedPrintCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.advancedPrintCheckbox.Location = new System.Drawing.Point(156, 88);
            this.advancedPrintCheckbox.Name = "advancedPrintCheckbox";
            this.advancedPrintCheckbox.Size = new System.Drawing.Size(98, 17);
            this.advancedPrintCheckbox.TabIndex = 7;
            this.advancedPrintCheckbox.Text = "Advanced print";
            this.advancedPrintCheckbox.UseVisualStyleBackColor = true;
            this.advancedPrintCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // assembleCheckbox
            //
            this.assembleCheckbox.AutoSize = true;
            this.assembleCheckbox.Checked = true;
            this.assembleCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.assembleCheckbox.Location = new System.Drawing.Point(156, 65);
            this.assembleCheckbox.Name = "assembleCheckbox";
            this.assembleCheckbox.Size = new System.Drawing.Size(121, 17);
            this.assembleCheckbox.TabIndex = 6;
            this.assembleCheckbox.Text = "Assemble document";
            this.assembleCheckbox.UseVisualStyleBackColor = true;
            this.assembleCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // accessibilityCheckbox
            //
            this.accessibilityCheckbox.AutoSize = true;
            this.accessibilityCheckbox.Checked = true;
            this.accessibilityCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.accessibilityCheckbox.Location = new System.Drawing.Point(156, 42);
            this.accessibilityCheckbox.Name = "accessibilityCheckbox";
            this.accessibilityCheckbox.Size = new System.Drawing.Size(163, 17);
            this.accessibilityCheckbox.TabIndex = 5;
            this.accessibilityCheckbox.Text = "Extract content (accessibility)";
            this.accessibilityCheckbox.UseVisualStyleBackColor = true;
            this.accessibilityCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // formCheckbox
            //
            this.formCheckbox.AutoSize = true;
            this.formCheckbox.Checked = true;
            this.formCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.formCheckbox.Location = new System.Drawing.Point(156, 19);
            this.formCheckbox.Name = "formCheckbox";
            this.formCheckbox.Size = new System.Drawing.Size(101, 17);
            this.formCheckbox.TabIndex = 4;
            this.formCheckbox.Text = "Form interaction";
            this.formCheckbox.UseVisualStyleBackColor = true;
            this.formCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // annotationsCheckbox
            //
            this.annotationsCheckbox.AutoSize = true;
            this.annotationsCheckbox.Checked = true;
            this.annotationsCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.annotationsCheckbox.Location = new System.Drawing.Point(6, 88);
            this.annotationsCheckbox.Name = "annotationsCheckbox";
            this.annotationsCheckbox.Size = new System.Drawing.Size(144, 17);
            this.annotationsCheckbox.TabIndex = 3;
            this.annotationsCheckbox.Text = "Add / modify annotations";
            this.annotationsCheckbox.UseVisualStyleBackColor = true;
            this.annotationsCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // extractCheckbox
            //
            this.extractCheckbox.AutoSize = true;
            this.extractCheckbox.Checked = true;
            this.extractCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.extractCheckbox.Location = new System.Drawing.Point(6, 65);
            this.extractCheckbox.Name = "extractCheckbox";
            this.extractCheckbox.Size = new System.Drawing.Size(132, 17);
            this.extractCheckbox.TabIndex = 2;
            this.extractCheckbox.Text = "Copy / extract content";
            this.extractCheckbox.UseVisualStyleBackColor = true;
            this.extractCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // modifyCheckbox
            //
            this.modifyCheckbox.AutoSize = true;
            this.modifyCheckbox.Checked = true;
            this.modifyCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.modifyCheckbox.Location = new System.Drawing.Point(6, 42);
            this.modifyCheckbox.Name = "modifyCheckbox";
            this.modifyCheckbox.Size = new System.Drawing.Size(57, 17);
            this.modifyCheckbox.TabIndex = 1;
            this.modifyCheckbox.Text = "Modify";
            this.modifyCheckbox.UseVisualStyleBackColor = true;
            this.modifyCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // printCheckbox
            //
            this.printCheckbox.AutoSize = true;
            this.printCheckbox.Checked = true;
            this.printCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.printCheckbox.Location = new System.Drawing.Point(6, 19);
            this.printCheckbox.Name = "printCheckbox";
            this.printCheckbox.Size = new System.Drawing.Size(47, 17);
            this.printCheckbox.TabIndex = 0;
            this.printCheckbox.Text = "Print";
            this.printCheckbox.UseVisualStyleBackColor = true;
            this.printCheckbox.CheckedChanged += new System.EventHandler(Update);
            //
            // PermissionsForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(351, 163);
            this.Controls.Add(this.permissionsGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(367, 202);
            this.Name = "PermissionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Permissions";
            this.permissionsGroupBox.ResumeLayout(false);
            this.permissionsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
