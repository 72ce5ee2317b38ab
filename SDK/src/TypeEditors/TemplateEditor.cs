/*
 * Lets the user edit a Cane template string and preview how it merges against a sample file. The
 * Insert button opens a menu whose variable items paste {{ name }} blocks at the caret and whose
 * filter items add ' | filter' inside the block holding the caret; SelectionInVariable decides
 * which of the two is allowed. Edits to the template or the test path restart a one-second timer,
 * and its tick builds a Cane.Context from the test file and shows the merged text or the error.
 * The Test Template toggle reveals or collapses the lower table rows and resizes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Forms;
using SDK.Properties;
using Template = Cane.Template;

namespace SDK.TypeEditors
{
  public sealed class TemplateEditor : Form
  {
    IContainer components;
    Label label1;
    Button insertButton;
    Button cancelButton;
    Button okButton;
    public TextBox templateTextBox;
    ContextMenuStrip contextMenuStrip;
    ToolStripMenuItem menuVariable;
    ToolStripMenuItem filterMenu;
    ToolStripMenuItem browseForFileToolStripMenuItem;
    ToolStripMenuItem browseForFolderToolStripMenuItem;
    ToolStripMenuItem now;
    ToolStripMenuItem path;
    ToolStripMenuItem trim;
    ToolStripMenuItem fileName;
    ToolStripMenuItem filenamewithoutextension;
    ToolStripMenuItem extension;
    ToolStripMenuItem directory;
    ToolStripMenuItem dateformat;
    ToolStripMenuItem modified;
    ToolStripMenuItem created;
    ToolStripMenuItem lower;
    ToolStripMenuItem upper;
    ToolStripMenuItem temp;
    ToolStripMenuItem base_path;
    ToolStripMenuItem relative_path;

    Label testPathLabel;
    public TextBox testPathTextBox;
    Button browseButton;
    Label label3;
    public CheckBox testCheckBox;
    TableLayoutPanel tableLayoutPanel;
    public TextBox resultTextBox;
    ToolStripMenuItem utcnow;
    Timer applyTemplateTimer;
    ToolStripMenuItem attributesToolStripMenuItem;
    /// <summary>
    /// Fallback value for the base_path variable; SaveBasePath replaces it on Load when the owner
    /// supplies a monitored folder.
    /// </summary>
    string _basePath = @"C:\The\Base\Path";

    public TemplateEditor()
    {
      Font = SystemFonts.MessageBoxFont;
      InitializeComponent();
      // Attribute names are fetched off the UI thread so the dialog opens without waiting; their
      // menu items appear as they are added. The task starts once the window exists, as Invoke
      // needs its handle.
      var attributesTask = new Task(InitialiseAttributesMenu);
      Load += (sender, e) => attributesTask.Start();
    }

    void InitialiseAttributesMenu()
    {
      var keys = Shell.GetAttributeNames();
      foreach (var k in keys)
      {
        // Copies the loop variable so each lambda captures its own name, even if the compiler
        // shares one foreach variable across iterations.
        var shellAttribute = k;
        // Menu items must be added on the UI thread, so each one is marshalled there with Invoke,
        // which blocks this task until the item is added.
        Invoke(new MethodInvoker(() =>
        {
          // OnVariableMenu has no case for these names, so its default branch inserts {{
          // attributes.<name> }}, which reads from the attributes value set in the preview
          // context.
          var item = new ToolStripMenuItem { Name = "attributes." + shellAttribute, Text = shellAttribute };
          item.Click += OnVariableMenu;
          attributesToolStripMenuItem.DropDownItems.Add(item);
        }));
      }
    }

    void InsertButtonClick(object sender, EventArgs e)
    {
      // Variables can only be inserted outside a {{ }} block, and filters only inside one.
      menuVariable.Enabled = !SelectionInVariable();
      filterMenu.Enabled = SelectionInVariable();
      contextMenuStrip.Show(insertButton, insertButton.Width, 0);
    }

    void OnBrowseForFolder(object sender, EventArgs e)
    {
      var folderBrowserDialog = new FolderBrowserDialog();
      if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
      {
        templateTextBox.Text = folderBrowserDialog.SelectedPath;
      }
      templateTextBox.Focus();
    }

    void OnBrowseForFile(object sender, EventArgs e)
    {
      var openFileDialog = new OpenFileDialog
      {
        Multiselect = false,
        CheckFileExists = true,
        CheckPathExists = true,
        DefaultExt = "exe",
        Filter = "Programs (*.exe;*.cmd;*.bat)|*.exe;*.cmd;*.bat|All files (*.*)|*.*"
      };
      if (openFileDialog.ShowDialog() == DialogResult.OK)
      {
        templateTextBox.Text = openFileDialog.FileName;
      }
      templateTextBox.Focus();
    }

    void OnVariableMenu(object sender, EventArgs e)
    {
      // Ignores the click when the caret is already inside a block, so blocks never nest.
      if (SelectionInVariable()) return;
      var item = (ToolStripMenuItem)sender;
      switch (item.Name)
      {
        case "now":
          // Date variables are inserted with a dateformat filter already applied.
          InsertText("{{ Now | dateformat 'yyyy-MM-dd'}}");
          break;
        case "utcnow":
          InsertText("{{ UtcNow | dateformat 'yyyy-MM-dd'}}");
          break;
        case "path":
          InsertText("{{ Path }}");
          break;
        case "temp":
          InsertText("{{ Temp }}");
          break;
        case "base_path":
          InsertText("{{ base_path }}");
          break;
        case "relative_path":
          InsertText("{{ relative_path }}");
          break;
        default:
          InsertText("{{ " + item.Name + " }}");
          break;
      }
      templateTextBox.Focus();
    }

    void InsertText(string text)
    {
      templateTextBox.Paste(text);
    }

    void OnFilterMenu(object sender, EventArgs e)
    {
      // The Filter item itself only opens its list of filters.
      if (!SelectionInVariable() || sender == filterMenu) return;
      var item = sender as ToolStripMenuItem;
      // Filter names are the menu items' Name values; a sender that is not a menu item falls back
      // to its ToString text.
      var filter = item != null ? item.Name : sender.ToString();
      if (filter == "dateformat")
      {
        // dateformat needs a pattern argument, so a default one is supplied.
        filter = "dateformat 'yyyy-MM-dd'";
      }
      var selectionStart = templateTextBox.SelectionStart;
      // The scan starts up to two characters before the caret, so a caret between the two closing
      // braces still finds them; with no }} ahead, index ends at the text length and the filter is
      // appended at the end. Example: in '{{ Path }}' with the caret at 5, the scan starts at 3,
      // stops at 8, and the text becomes '{{ Path  | lower }}'.
      var index = selectionStart >= 2 ? templateTextBox.SelectionStart - 2 : 0;
      for (; index < templateTextBox.Text.Length; index++)
      {
        if (templateTextBox.Text.Substring(index).StartsWith("}}")) break;
      }
      templateTextBox.Text = templateTextBox.Text.Substring(0, index) + " | " + filter + " " + templateTextBox.Text.Substring(index);
      templateTextBox.Focus();
    }

    /// <summary>
    /// Walks from the start of the text to the caret, setting the flag at each '{{' and clearing it
    /// at each '}}', so the last marker before the caret decides. In '{{ x }}', caret positions 1
    /// to 6 count as inside, and 0 and 7 as outside.
    /// </summary>
    bool SelectionInVariable()
    {
      var selectionStart = templateTextBox.SelectionStart;
      var isInVariable = false;
      for (var index = 0; index <= selectionStart; index++)
      {
        if (index >= 1 && templateTextBox.Text.Substring(index - 1).StartsWith("{{"))
        {
          isInVariable = true;
        }
        else if (index >= 2 && templateTextBox.Text.Substring(index - 2).StartsWith("}}"))
        {
          isInVariable = false;
        }
      }
      return isInVariable;
    }

    void OnCheckChanged(object sender, EventArgs e)
    {
      UpdateHeight();
      UpdateControlVisibility();
    }

    void UpdateHeight()
    {
      // 180 px with the test rows hidden, 290 px with them shown, plus 200 px for multiline, so
      // 490 px at most.
      var height = testCheckBox.Checked ? 290 : 180;
      if (templateTextBox.Multiline)
      {
        height += 200;
      }
      Size = new Size(Size.Width, height);
    }

    void UpdateControlVisibility()
    {
      if (testCheckBox.Checked)
      {
        testCheckBox.Image = Resources.Hide;
        // Multiline template and result boxes each take 50 percent of the spare height; every
        // other row sizes to its content.
        for (var rowIndex = 0; rowIndex < tableLayoutPanel.RowCount; rowIndex++)
        {
          var rowStyle = tableLayoutPanel.RowStyles[rowIndex];
          var control = tableLayoutPanel.GetControlFromPosition(0, rowIndex);
          if (control is TextBox && (control as TextBox).Multiline)
          {
            rowStyle.SizeType = SizeType.Percent;
            rowStyle.Height = 50f;
          }
          else
          {
            tableLayoutPanel.RowStyles[rowIndex].SizeType = SizeType.AutoSize;
          }
          SetVisibleControlsOnTableRow(rowIndex, true);
        }
        // Queues a fresh preview so the result box that just appeared is not stale.
        RestartTimer();
      }
      else
      {
        testCheckBox.Image = Resources.Show;
        for (var rowIndex = 0; rowIndex < tableLayoutPanel.RowCount; rowIndex++)
        {
          var rowStyle = tableLayoutPanel.RowStyles[rowIndex];
          // Every row from the Test Path label's row down is collapsed to zero and hidden; the
          // rows above it keep the 50 percent split for a multiline template box.
          if (rowIndex >= tableLayoutPanel.GetRow(testPathLabel))
          {
            rowStyle.Height = 0f;
            rowStyle.SizeType = SizeType.Absolute;
            SetVisibleControlsOnTableRow(rowIndex, false);
          }
          else
          {
            var control = tableLayoutPanel.GetControlFromPosition(0, rowIndex);
            if (control is TextBox && (control as TextBox).Multiline)
            {
              rowStyle.SizeType = SizeType.Percent;
              rowStyle.Height = 50f;
            }
          }
        }
      }
    }

    void SetVisibleControlsOnTableRow(int row, bool visibility)
    {
      // Every column is checked because one row can hold two controls, such as the test path box
      // and the Browse button.
      for (var column = 0; column < tableLayoutPanel.ColumnCount; column++)
      {
        var control = tableLayoutPanel.GetControlFromPosition(column, row);
        if (control != null)
        {
          control.Visible = visibility;
        }
      }
    }

    void OnBrowse(object sender, EventArgs e)
    {
      var openFileDialog = new OpenFileDialog
      {
        Multiselect = false,
        CheckFileExists = true,
        CheckPathExists = true,
        FileName = testPathTextBox.Text
      };
      if (openFileDialog.ShowDialog(this) == DialogResult.OK)
      {
        // Changing the text fires OnPathTextChanged, which restarts the preview timer.
        testPathTextBox.Text = openFileDialog.FileName;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    void OnApplyTemplateTimer(object sender, EventArgs args)
    {
      try
      {
        // Stopping first makes the timer a one-shot delay, so one burst of edits leads to one
        // merge.
        applyTemplateTimer.Stop();
        var context = new Cane.Context();
        context.SetValue("path", testPathTextBox.Text);
        context.SetValue("now", DateTime.Now);
        context.SetValue("utcnow", DateTime.UtcNow);
        context.SetValue("temp", Path.GetTempPath());
        context.SetValue("base_path", _basePath);
        context.SetValue("is_new", false);
        // relative_path and attributes are set, and is_new becomes true, only when the test path
        // names an existing file.
        if (File.Exists(testPathTextBox.Text))
        {
          context.SetValue("relative_path", Path.GetFullPath(testPathTextBox.Text));
          context.SetValue("is_new", true);
          var attributesForFile = Shell.GetShellAttributesForFile(testPathTextBox.Text);
          context.SetValue("attributes", new Lazy<Dictionary<string, object>>(() => attributesForFile));
        }
        // Path.GetFullPath throws on an empty or invalid test path, and the catch below turns that
        // into an error message.
        var attachment = new Dictionary<string, object>
                      {
                                {"originalpath", Path.GetFullPath(testPathTextBox.Text)},
                                {"contenttype", Template.GetMimeType(testPathTextBox.Text)},
                                {"name", Path.GetFileName(testPathTextBox.Text)}
                      };
        var attachments = new List<object> { attachment };
        context.SetValue("attachments", attachments);
        resultTextBox.Text = Cane.Template.Merge(context, templateTextBox.Text);
        // Clears any red background left behind by an earlier failed merge.
        resultTextBox.ResetBackColor();
      }
      catch (Exception e)
      {
        // Any failure in path handling or in the merge is shown in red in the result box, so it is
        // not thrown out of the timer tick.
        resultTextBox.Text = "[Error] " + e.Message;
        resultTextBox.BackColor = Color.Red;
      }
    }

    void RestartTimer()
    {
      // Stopping and then starting restarts the 1000 ms interval, so the preview runs one second
      // after the last change, even while the test rows are hidden.
      applyTemplateTimer.Stop();
      applyTemplateTimer.Start();
    }

    void OnTemplateTextChanged(object sender, EventArgs e)
    {
      RestartTimer();
    }

    void OnPathTextChanged(object sender, EventArgs e)
    {
      RestartTimer();
    }

    void OnLoad(object sender, EventArgs e)
    {
      // Collapses the test rows before the form is first shown, because the toggle starts
      // unchecked.
      UpdateControlVisibility();
      SaveBasePath();
    }

    /// <summary>
    /// Runs from Load, once Owner can be read. Only the first root node's Tag is checked; if the
    /// owner is not an IFormWithTreeView or the tag is not an IMonitorWithBasePath, the default
    /// path stays.
    /// </summary>
    void SaveBasePath()
    {
      var owner = Owner as IFormWithTreeView;
      if (owner != null)
      {
        var node = owner.GetTreeView().Nodes[0];
        var monitorWithBasePath = node.Tag as IMonitorWithBasePath;
        if (monitorWithBasePath != null)
        {
          _basePath = monitorWithBasePath.Folder;
        }
      }
    }

    /// <summary>
    /// Grows the form by 200 px through UpdateHeight; the 50 percent row split takes effect at the
    /// next UpdateControlVisibility call, which Load and the toggle both make.
    /// </summary>
    public void SetMultiLine()
    {
      templateTextBox.Multiline = true;
      resultTextBox.Multiline = true;
      UpdateHeight();
    }

    /// <summary>
    /// components owns the context menu and the preview timer, so disposing it releases both.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Table rows: 0 Template label, 1 template box with Insert, 2 test toggle, 3 Test Path label,
    /// 4 test path box with Browse, 5 Result label, 6 read-only result box.
    /// </summary>
    void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.label1 = new System.Windows.Forms.Label();
      this.templateTextBox = new System.Windows.Forms.TextBox();
      this.insertButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.menuVariable = new System.Windows.Forms.ToolStripMenuItem();
      this.now = new System.Windows.Forms.ToolStripMenuItem();
      this.utcnow = new System.Windows.Forms.ToolStripMenuItem();
      this.path = new System.Windows.Forms.ToolStripMenuItem();
      this.temp = new System.Windows.Forms.ToolStripMenuItem();
      this.base_path = new System.Windows.Forms.ToolStripMenuItem();
      this.relative_path = new System.Windows.Forms.ToolStripMenuItem();
      this.filterMenu = new System.Windows.Forms.ToolStripMenuItem();
      this.trim = new System.Windows.Forms.ToolStripMenuItem();
      this.lower = new System.Windows.Forms.ToolStripMenuItem();
      this.upper = new System.Windows.Forms.ToolStripMenuItem();
      this.fileName = new System.Windows.Forms.ToolStripMenuItem();
      this.filenamewithoutextension = new System.Windows.Forms.ToolStripMenuItem();
      this.extension = new System.Windows.Forms.ToolStripMenuItem();
      this.directory = new System.Windows.Forms.ToolStripMenuItem();
      this.dateformat = new System.Windows.Forms.ToolStripMenuItem();
      this.modified = new System.Windows.Forms.ToolStripMenuItem();
      this.created = new System.Windows.Forms.ToolStripMenuItem();
      this.browseForFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.browseForFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.testCheckBox = new System.Windows.Forms.CheckBox();
      this.testPathLabel = new System.Windows.Forms.Label();
      this.testPathTextBox = new System.Windows.Forms.TextBox();
      this.browseButton = new System.Windows.Forms.Button();
      this.resultTextBox = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.applyTemplateTimer = new System.Windows.Forms.Timer(this.components);
      this.attributesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStrip.SuspendLayout();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(54, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Template:";
      // 
      // templateTextBox
      // 
      this.templateTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.templateTextBox.Location = new System.Drawing.Point(3, 16);
      this.templateTextBox.Name = "templateTextBox";
      this.templateTextBox.Size = new System.Drawing.Size(717, 20);
      this.templateTextBox.TabIndex = 1;
      this.templateTextBox.TextChanged += new System.EventHandler(this.OnTemplateTextChanged);
      // 
      // insertButton
      // 
      this.insertButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.insertButton.Location = new System.Drawing.Point(726, 16);
      this.insertButton.Name = "insertButton";
      this.insertButton.Size = new System.Drawing.Size(75, 23);
      this.insertButton.TabIndex = 2;
      this.insertButton.Text = "Insert";
      this.insertButton.UseVisualStyleBackColor = true;
      this.insertButton.Click += new System.EventHandler(this.InsertButtonClick);
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(741, 89);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 3;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point(660, 89);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 4;
      this.okButton.Text = "OK";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuVariable,
            this.filterMenu,
            this.browseForFileToolStripMenuItem,
            this.browseForFolderToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      this.contextMenuStrip.Size = new System.Drawing.Size(177, 114);
      // 
      // menuVariable
      // 
      this.menuVariable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.menuVariable.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.now,
            this.utcnow,
            this.path,
            this.temp,
            this.base_path,
            this.relative_path,
            this.attributesToolStripMenuItem});
      this.menuVariable.Name = "menuVariable";
      this.menuVariable.Size = new System.Drawing.Size(176, 22);
      this.menuVariable.Text = "Variable";
      this.menuVariable.ToolTipText = "Insert a variable.";
      // 
      // now
      // 
      this.now.Name = "now";
      this.now.Size = new System.Drawing.Size(224, 22);
      this.now.Text = "Current date and time";
      this.now.ToolTipText = "Time the action runs.";
      this.now.Click += new System.EventHandler(this.OnVariableMenu);
      // 
      // utcnow
      // 
      this.utcnow.Name = "utcnow";
      this.utcnow.Size = new System.Drawing.Size(224, 22);
      this.utcnow.Text = "Current date and time (UTC)";
      this.utcnow.Click += new System.EventHandler(this.OnVariableMenu);
      // 
      // path
      // 
      this.path.Name = "path";
      this.path.Size = new System.Drawing.Size(224, 22);
      this.path.Text = "Path to file";
      this.path.ToolTipText = "Path to the original file.";
      this.path.Click += new System.EventHandler(this.OnVariableMenu);
      // 
      // temp
      // 
      this.temp.Name = "temp";
      this.temp.Size = new System.Drawing.Size(224, 22);
      this.temp.Text = "Path to temporary folder";
      this.temp.Click += new System.EventHandler(this.OnVariableMenu);
      // 
      // base_path
      // 
      this.base_path.Name = "base_path";
      this.base_path.Size = new System.Drawing.Size(224, 22);
      this.base_path.Text = "Path to monitored folder";
      this.base_path.Click += new System.EventHandler(this.OnVariableMenu);
      // 
      // relative_path
      // 
      this.relative_path.Name = "relative_path";
      this.relative_path.Size = new System.Drawing.Size(224, 22);
      this.relative_path.Text = "Relative path to file";
      this.relative_path.ToolTipText = "Path relative to monitored folder";
      this.relative_path.Click += new System.EventHandler(this.OnVariableMenu);
      // 
      // filterMenu
      // 
      this.filterMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.filterMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trim,
            this.lower,
            this.upper,
            this.fileName,
            this.filenamewithoutextension,
            this.extension,
            this.directory,
            this.dateformat,
            this.modified,
            this.created});
      this.filterMenu.Name = "filterMenu";
      this.filterMenu.Size = new System.Drawing.Size(176, 22);
      this.filterMenu.Text = "Filter";
      this.filterMenu.ToolTipText = "Insert a filter on a variable.";
      this.filterMenu.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // trim
      // 
      this.trim.Name = "trim";
      this.trim.Size = new System.Drawing.Size(222, 22);
      this.trim.Text = "Trim";
      this.trim.ToolTipText = "Trim leading and trailing whitespace from variable.";
      this.trim.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // lower
      // 
      this.lower.Name = "lower";
      this.lower.Size = new System.Drawing.Size(222, 22);
      this.lower.Text = "To lower case";
      this.lower.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // upper
      // 
      this.upper.Name = "upper";
      this.upper.Size = new System.Drawing.Size(222, 22);
      this.upper.Text = "To upper case";
      this.upper.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // fileName
      // 
      this.fileName.Name = "fileName";
      this.fileName.Size = new System.Drawing.Size(222, 22);
      this.fileName.Text = "File name";
      this.fileName.ToolTipText = "Extracts the file name from a path.";
      this.fileName.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // filenamewithoutextension
      // 
      this.filenamewithoutextension.Name = "filenamewithoutextension";
      this.filenamewithoutextension.Size = new System.Drawing.Size(222, 22);
      this.filenamewithoutextension.Text = "File name without extension";
      this.filenamewithoutextension.ToolTipText = "Extracts a file name without extension from a path.";
      this.filenamewithoutextension.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // extension
      // 
      this.extension.Name = "extension";
      this.extension.Size = new System.Drawing.Size(222, 22);
      this.extension.Text = "File extension";
      this.extension.ToolTipText = "Extracts a file extension from a path.";
      this.extension.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // directory
      // 
      this.directory.Name = "directory";
      this.directory.Size = new System.Drawing.Size(222, 22);
      this.directory.Text = "Directory";
      this.directory.ToolTipText = "Extract the directory from a path.";
      this.directory.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // dateformat
      // 
      this.dateformat.Name = "dateformat";
      this.dateformat.Size = new System.Drawing.Size(222, 22);
      this.dateformat.Text = "Date formatter";
      this.dateformat.ToolTipText = "Format a date time variable into text.";
      this.dateformat.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // modified
      // 
      this.modified.Name = "modified";
      this.modified.Size = new System.Drawing.Size(222, 22);
      this.modified.Text = "File modified date";
      this.modified.ToolTipText = "Get the last modified date from a file.";
      this.modified.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // created
      // 
      this.created.Name = "created";
      this.created.Size = new System.Drawing.Size(222, 22);
      this.created.Text = "File created date";
      this.created.ToolTipText = "Get the created date from a file.";
      this.created.Click += new System.EventHandler(this.OnFilterMenu);
      // 
      // browseForFileToolStripMenuItem
      // 
      this.browseForFileToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.browseForFileToolStripMenuItem.Name = "browseForFileToolStripMenuItem";
      this.browseForFileToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
      this.browseForFileToolStripMenuItem.Text = "Browse for file ...";
      this.browseForFileToolStripMenuItem.ToolTipText = "Replace text with the path to a file.";
      this.browseForFileToolStripMenuItem.Click += new System.EventHandler(this.OnBrowseForFile);
      // 
      // browseForFolderToolStripMenuItem
      // 
      this.browseForFolderToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.browseForFolderToolStripMenuItem.Name = "browseForFolderToolStripMenuItem";
      this.browseForFolderToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
      this.browseForFolderToolStripMenuItem.Text = "Browse for folder ...";
      this.browseForFolderToolStripMenuItem.ToolTipText = "Replace text with the path to a folder.";
      this.browseForFolderToolStripMenuItem.Click += new System.EventHandler(this.OnBrowseForFolder);
      // 
      // testCheckBox
      // 
      this.testCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
      this.testCheckBox.AutoSize = true;
      this.testCheckBox.FlatAppearance.BorderSize = 0;
      this.testCheckBox.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
      this.testCheckBox.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
      this.testCheckBox.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
      this.testCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.testCheckBox.Image = global::SDK.Properties.Resources.Show;
      this.testCheckBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.testCheckBox.Location = new System.Drawing.Point(0, 42);
      this.testCheckBox.Margin = new System.Windows.Forms.Padding(0);
      this.testCheckBox.Name = "testCheckBox";
      this.testCheckBox.Size = new System.Drawing.Size(108, 29);
      this.testCheckBox.TabIndex = 6;
      this.testCheckBox.Text = "Test Template";
      this.testCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.testCheckBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.testCheckBox.UseVisualStyleBackColor = true;
      this.testCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
      // 
      // testPathLabel
      // 
      this.testPathLabel.AutoSize = true;
      this.testPathLabel.Location = new System.Drawing.Point(3, 71);
      this.testPathLabel.Name = "testPathLabel";
      this.testPathLabel.Size = new System.Drawing.Size(56, 13);
      this.testPathLabel.TabIndex = 7;
      this.testPathLabel.Text = "Test Path:";
      // 
      // testPathTextBox
      // 
      this.testPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.testPathTextBox.Location = new System.Drawing.Point(3, 87);
      this.testPathTextBox.Name = "testPathTextBox";
      this.testPathTextBox.Size = new System.Drawing.Size(717, 20);
      this.testPathTextBox.TabIndex = 8;
      this.testPathTextBox.TextChanged += new System.EventHandler(this.OnPathTextChanged);
      // 
      // browseButton
      // 
      this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.browseButton.Location = new System.Drawing.Point(726, 87);
      this.browseButton.Name = "browseButton";
      this.browseButton.Size = new System.Drawing.Size(75, 23);
      this.browseButton.TabIndex = 9;
      this.browseButton.Text = "Browse";
      this.browseButton.UseVisualStyleBackColor = true;
      this.browseButton.Click += new System.EventHandler(this.OnBrowse);
      // 
      // resultTextBox
      // 
      this.resultTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.resultTextBox.Location = new System.Drawing.Point(3, 129);
      this.resultTextBox.Name = "resultTextBox";
      this.resultTextBox.ReadOnly = true;
      this.resultTextBox.Size = new System.Drawing.Size(717, 20);
      this.resultTextBox.TabIndex = 11;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(3, 113);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(40, 13);
      this.label3.TabIndex = 10;
      this.label3.Text = "Result:";
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.Controls.Add(this.resultTextBox, 0, 6);
      this.tableLayoutPanel.Controls.Add(this.label1, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.label3, 0, 5);
      this.tableLayoutPanel.Controls.Add(this.templateTextBox, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.browseButton, 1, 4);
      this.tableLayoutPanel.Controls.Add(this.insertButton, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.testCheckBox, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.testPathTextBox, 0, 4);
      this.tableLayoutPanel.Controls.Add(this.testPathLabel, 0, 3);
      this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 7;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.Size = new System.Drawing.Size(804, 71);
      this.tableLayoutPanel.TabIndex = 11;
      // 
      // applyTemplateTimer
      // 
      this.applyTemplateTimer.Interval = 1000;
      this.applyTemplateTimer.Tick += new System.EventHandler(this.OnApplyTemplateTimer);
      // 
      // attributesToolStripMenuItem
      // 
      this.attributesToolStripMenuItem.Name = "attributesToolStripMenuItem";
      this.attributesToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
      this.attributesToolStripMenuItem.Text = "File attributes";
      // 
      // TemplateEditor
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(828, 124);
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(16, 146);
      this.Name = "TemplateEditor";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Template Editor";
      this.Load += new System.EventHandler(this.OnLoad);
      this.contextMenuStrip.ResumeLayout(false);
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);

    }
  }
}
