namespace MsLily {

    partial class MsLilySettings
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonSettingsApply;
        private System.Windows.Forms.Button buttonSettingsCancel;
        private System.Windows.Forms.Button buttonSettingsRevertToDefaults;
        private System.Windows.Forms.FontDialog fontDialogSettings;
        private System.Windows.Forms.ColorDialog colorDialogSettings;
        private System.Windows.Forms.OpenFileDialog openFileDialogSettings;
        private System.Windows.Forms.TabPage tabSettingsLog;
        private System.Windows.Forms.Button buttonClearError;
        private System.Windows.Forms.Button buttonResetRegistry;
        private System.Windows.Forms.Button buttonCleanUpDoc;
        private System.Windows.Forms.Button buttonShowVars;
        private System.Windows.Forms.Button buttonShowTags;
        private System.Windows.Forms.Button buttonCopyLog;
        private System.Windows.Forms.Button buttonClearLog;
        private System.Windows.Forms.Button buttonAnalyzeDoc;
        private System.Windows.Forms.Button buttonAnalyzePanels;
        private System.Windows.Forms.Label labelDebugLog;
        private System.Windows.Forms.TextBox textboxLog;
        private System.Windows.Forms.TabPage tabSettingsEditor;
        private System.Windows.Forms.NumericUpDown numericTabSize;
        private System.Windows.Forms.Label labelTabSize;
        private System.Windows.Forms.Label labelEditorOptions;
        private System.Windows.Forms.TextBox textboxEditorSampleText;
        private System.Windows.Forms.Label labelEditorSampleText;
        private System.Windows.Forms.Button buttonSettingsEditorBackgroundColor;
        private System.Windows.Forms.Button buttonSettingsEditorForegroundColor;
        private System.Windows.Forms.Button buttonSettingsEditorFont;
        private System.Windows.Forms.Label labelSettingsEditorFont;
        private System.Windows.Forms.Label labelDefaultStaffSize;
        private System.Windows.Forms.NumericUpDown numericDefaultStaffSize;
        private System.Windows.Forms.CheckBox checkboxVisibleOnStartup;
        private System.Windows.Forms.TabPage tabSettingsLilyPond;
        private System.Windows.Forms.CheckBox checkboxTransparentPNG;
        private System.Windows.Forms.Label labelLyLinks;
        private System.Windows.Forms.Label labelLinkLyLearn;
        private System.Windows.Forms.TextBox textboxLyLinkLearning;
        private System.Windows.Forms.TextBox textboxLyArgs;
        private System.Windows.Forms.TextBox textboxLyLinkReference;
        private System.Windows.Forms.TextBox textboxLyExe;
        private System.Windows.Forms.Label labelLinkLyRef;
        private System.Windows.Forms.Label labelSettingsLyExe;
        private System.Windows.Forms.Label labelLyArgs;
        private System.Windows.Forms.CheckBox checkboxVisibleDocLinks;
        private System.Windows.Forms.Button buttonSettingsFileBrowse;
        private System.Windows.Forms.NumericUpDown numericImageRes;
        private System.Windows.Forms.Label labelImageRes;
        private System.Windows.Forms.Label labelLyCmdLine;
        private System.Windows.Forms.TabControl tabControlSettings;
        private System.Windows.Forms.TabPage tabSettingsWrappers;
        private System.Windows.Forms.Label labelTemplateEditor;
        private System.Windows.Forms.TextBox textboxTemplateEditor;
        private System.Windows.Forms.ListBox listboxTemplates;
        private System.Windows.Forms.TabPage tabSettingsVariables;
        private System.Windows.Forms.Button buttonVariableRemove;
        private System.Windows.Forms.Button buttonVariableNew;
        private System.Windows.Forms.Label labelVariables;
        private System.Windows.Forms.ListBox listboxVariables;
        private System.Windows.Forms.TextBox textboxVariables;
        private System.Windows.Forms.CheckBox checkboxDefaultCrop;
        private System.Windows.Forms.CheckBox checkboxDefaultPageAttach;
        private System.Windows.Forms.Label labelDefaultWrapper;
        private System.Windows.Forms.CheckBox checkboxDefaultAdvTab;
        private System.Windows.Forms.CheckedListBox checkedListBoxLogLevels;
        private System.Windows.Forms.Button buttonSelWatchLog;
        private System.Windows.Forms.CheckBox checkboxDefaultVerticalAlign;
        private System.Windows.Forms.Label labelSnippetLibraryLocation;
        private System.Windows.Forms.TextBox textboxSnippetLibrary;
        private System.Windows.Forms.Button buttonSnippetLibraryFileBrowse;
        private System.Windows.Forms.Label labelSnippetEditorOptions;
        private System.Windows.Forms.Label labelUpgradeData;
        private System.Windows.Forms.Label labelData;
        private System.Windows.Forms.ListBox listboxUpgradeData;
        private System.Windows.Forms.ToolTip toolTipsSettings;
        private System.Windows.Forms.CheckBox checkboxSettingsToolTips;
        private System.Windows.Forms.ToolTip toolTipsButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonSettingsApply = new System.Windows.Forms.Button();
            this.buttonSettingsCancel = new System.Windows.Forms.Button();
            this.buttonSettingsRevertToDefaults = new System.Windows.Forms.Button();
            this.fontDialogSettings = new System.Windows.Forms.FontDialog();
            this.colorDialogSettings = new System.Windows.Forms.ColorDialog();
            this.openFileDialogSettings = new System.Windows.Forms.OpenFileDialog();
            this.tabSettingsLog = new System.Windows.Forms.TabPage();
            this.buttonSelWatchLog = new System.Windows.Forms.Button();
            this.checkedListBoxLogLevels = new System.Windows.Forms.CheckedListBox();
            this.buttonClearError = new System.Windows.Forms.Button();
            this.buttonResetRegistry = new System.Windows.Forms.Button();
            this.buttonCleanUpDoc = new System.Windows.Forms.Button();
            this.buttonShowVars = new System.Windows.Forms.Button();
            this.buttonShowTags = new System.Windows.Forms.Button();
            this.buttonCopyLog = new System.Windows.Forms.Button();
            this.buttonClearLog = new System.Windows.Forms.Button();
            this.buttonAnalyzeDoc = new System.Windows.Forms.Button();
            this.buttonAnalyzePanels = new System.Windows.Forms.Button();
            this.labelDebugLog = new System.Windows.Forms.Label();
            this.textboxLog = new System.Windows.Forms.TextBox();
            this.tabSettingsEditor = new System.Windows.Forms.TabPage();
            this.listboxUpgradeData = new System.Windows.Forms.ListBox();
            this.labelUpgradeData = new System.Windows.Forms.Label();
            this.labelData = new System.Windows.Forms.Label();
            this.labelSnippetLibraryLocation = new System.Windows.Forms.Label();
            this.textboxSnippetLibrary = new System.Windows.Forms.TextBox();
            this.buttonSnippetLibraryFileBrowse = new System.Windows.Forms.Button();
            this.labelSnippetEditorOptions = new System.Windows.Forms.Label();
            this.checkboxDefaultVerticalAlign = new System.Windows.Forms.CheckBox();
            this.checkboxDefaultAdvTab = new System.Windows.Forms.CheckBox();
            this.labelDefaultWrapper = new System.Windows.Forms.Label();
            this.checkboxDefaultPageAttach = new System.Windows.Forms.CheckBox();
            this.checkboxDefaultCrop = new System.Windows.Forms.CheckBox();
            this.numericTabSize = new System.Windows.Forms.NumericUpDown();
            this.labelTabSize = new System.Windows.Forms.Label();
            this.labelEditorOptions = new System.Windows.Forms.Label();
            this.textboxEditorSampleText = new System.Windows.Forms.TextBox();
            this.labelEditorSampleText = new System.Windows.Forms.Label();
            this.buttonSettingsEditorBackgroundColor = new System.Windows.Forms.Button();
            this.buttonSettingsEditorForegroundColor = new System.Windows.Forms.Button();
            this.buttonSettingsEditorFont = new System.Windows.Forms.Button();
            this.labelSettingsEditorFont = new System.Windows.Forms.Label();
            this.labelDefaultStaffSize = new System.Windows.Forms.Label();
            this.numericDefaultStaffSize = new System.Windows.Forms.NumericUpDown();
            this.checkboxVisibleOnStartup = new System.Windows.Forms.CheckBox();
            this.tabSettingsLilyPond = new System.Windows.Forms.TabPage();
            this.checkboxTransparentPNG = new System.Windows.Forms.CheckBox();
            this.labelLyLinks = new System.Windows.Forms.Label();
            this.labelLinkLyLearn = new System.Windows.Forms.Label();
            this.textboxLyLinkLearning = new System.Windows.Forms.TextBox();
            this.textboxLyArgs = new System.Windows.Forms.TextBox();
            this.textboxLyLinkReference = new System.Windows.Forms.TextBox();
            this.textboxLyExe = new System.Windows.Forms.TextBox();
            this.labelLinkLyRef = new System.Windows.Forms.Label();
            this.labelSettingsLyExe = new System.Windows.Forms.Label();
            this.labelLyArgs = new System.Windows.Forms.Label();
            this.checkboxVisibleDocLinks = new System.Windows.Forms.CheckBox();
            this.buttonSettingsFileBrowse = new System.Windows.Forms.Button();
            this.numericImageRes = new System.Windows.Forms.NumericUpDown();
            this.labelImageRes = new System.Windows.Forms.Label();
            this.labelLyCmdLine = new System.Windows.Forms.Label();
            this.tabControlSettings = new System.Windows.Forms.TabControl();
            this.tabSettingsWrappers = new System.Windows.Forms.TabPage();
            this.labelTemplateEditor = new System.Windows.Forms.Label();
            this.textboxTemplateEditor = new System.Windows.Forms.TextBox();
            this.listboxTemplates = new System.Windows.Forms.ListBox();
            this.tabSettingsVariables = new System.Windows.Forms.TabPage();
            this.buttonVariableRemove = new System.Windows.Forms.Button();
            this.buttonVariableNew = new System.Windows.Forms.Button();
            this.labelVariables = new System.Windows.Forms.Label();
            this.listboxVariables = new System.Windows.Forms.ListBox();
            this.textboxVariables = new System.Windows.Forms.TextBox();
            this.toolTipsSettings = new System.Windows.Forms.ToolTip(this.components);
            this.checkboxSettingsToolTips = new System.Windows.Forms.CheckBox();
            this.toolTipsButton = new System.Windows.Forms.ToolTip(this.components);
            this.tabSettingsLog.SuspendLayout();
            this.tabSettingsEditor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericTabSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericDefaultStaffSize)).BeginInit();
            this.tabSettingsLilyPond.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericImageRes)).BeginInit();
            this.tabControlSettings.SuspendLayout();
            this.tabSettingsWrappers.SuspendLayout();
            this.tabSettingsVariables.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSettingsApply
            // 
            this.buttonSettingsApply.Location = new System.Drawing.Point(6, 508);
            this.buttonSettingsApply.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSettingsApply.Name = "buttonSettingsApply";
            this.buttonSettingsApply.Size = new System.Drawing.Size(96, 29);
            this.buttonSettingsApply.TabIndex = 1;
            this.buttonSettingsApply.Text = "Apply";
            this.buttonSettingsApply.UseVisualStyleBackColor = true;
            this.buttonSettingsApply.Click += new System.EventHandler(this.buttonSettingsApply_Click);
            // 
            // buttonSettingsCancel
            // 
            this.buttonSettingsCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonSettingsCancel.Location = new System.Drawing.Point(117, 508);
            this.buttonSettingsCancel.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSettingsCancel.Name = "buttonSettingsCancel";
            this.buttonSettingsCancel.Size = new System.Drawing.Size(125, 29);
            this.buttonSettingsCancel.TabIndex = 2;
            this.buttonSettingsCancel.Text = "Cancel";
            this.buttonSettingsCancel.UseVisualStyleBackColor = true;
            this.buttonSettingsCancel.Click += new System.EventHandler(this.buttonSettingsCancel_Click);
            // 
            // buttonSettingsRevertToDefaults
            // 
            this.buttonSettingsRevertToDefaults.Location = new System.Drawing.Point(348, 508);
            this.buttonSettingsRevertToDefaults.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSettingsRevertToDefaults.Name = "buttonSettingsRevertToDefaults";
            this.buttonSettingsRevertToDefaults.Size = new System.Drawing.Size(116, 29);
            this.buttonSettingsRevertToDefaults.TabIndex = 3;
            this.buttonSettingsRevertToDefaults.Text = "Revert to Defaults";
            this.buttonSettingsRevertToDefaults.UseVisualStyleBackColor = true;
            // 
            // openFileDialogSettings
            // 
            this.openFileDialogSettings.FileName = "lilypond.exe";
            this.openFileDialogSettings.Title = "Find lilypond.exe";
            this.openFileDialogSettings.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialogSettings_FileOk);
            // 
            // tabSettingsLog
            // 
            this.tabSettingsLog.Controls.Add(this.buttonSelWatchLog);
            this.tabSettingsLog.Controls.Add(this.checkedListBoxLogLevels);
            this.tabSettingsLog.Controls.Add(this.buttonClearError);
            this.tabSettingsLog.Controls.Add(this.buttonResetRegistry);
            this.tabSettingsLog.Controls.Add(this.buttonCleanUpDoc);
            this.tabSettingsLog.Controls.Add(this.buttonShowVars);
            this.tabSettingsLog.Controls.Add(this.buttonShowTags);
            this.tabSettingsLog.Controls.Add(this.buttonCopyLog);
            this.tabSettingsLog.Controls.Add(this.buttonClearLog);
            this.tabSettingsLog.Controls.Add(this.buttonAnalyzeDoc);
            this.tabSettingsLog.Controls.Add(this.buttonAnalyzePanels);
            this.tabSettingsLog.Controls.Add(this.labelDebugLog);
            this.tabSettingsLog.Controls.Add(this.textboxLog);
            this.tabSettingsLog.Location = new System.Drawing.Point(4, 22);
            this.tabSettingsLog.Margin = new System.Windows.Forms.Padding(1);
            this.tabSettingsLog.Name = "tabSettingsLog";
            this.tabSettingsLog.Padding = new System.Windows.Forms.Padding(1);
            this.tabSettingsLog.Size = new System.Drawing.Size(541, 477);
            this.tabSettingsLog.TabIndex = 5;
            this.tabSettingsLog.Text = "Logs and Debug";
            this.tabSettingsLog.UseVisualStyleBackColor = true;
            // 
            // buttonSelWatchLog
            // 
            this.buttonSelWatchLog.Location = new System.Drawing.Point(332, 230);
            this.buttonSelWatchLog.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSelWatchLog.Name = "buttonSelWatchLog";
            this.buttonSelWatchLog.Size = new System.Drawing.Size(119, 25);
            this.buttonSelWatchLog.TabIndex = 16;
            this.buttonSelWatchLog.Text = "Sel Watch Log";
            this.buttonSelWatchLog.UseVisualStyleBackColor = true;
            this.buttonSelWatchLog.Click += new System.EventHandler(this.buttonSelWatchLog_Click);
            // 
            // checkedListBoxLogLevels
            // 
            this.checkedListBoxLogLevels.CheckOnClick = true;
            this.checkedListBoxLogLevels.FormattingEnabled = true;
            this.checkedListBoxLogLevels.Location = new System.Drawing.Point(136, 194);
            this.checkedListBoxLogLevels.Margin = new System.Windows.Forms.Padding(2);
            this.checkedListBoxLogLevels.Name = "checkedListBoxLogLevels";
            this.checkedListBoxLogLevels.ScrollAlwaysVisible = true;
            this.checkedListBoxLogLevels.Size = new System.Drawing.Size(174, 19);
            this.checkedListBoxLogLevels.TabIndex = 15;
            // 
            // buttonClearError
            // 
            this.buttonClearError.Location = new System.Drawing.Point(13, 194);
            this.buttonClearError.Margin = new System.Windows.Forms.Padding(1);
            this.buttonClearError.Name = "buttonClearError";
            this.buttonClearError.Size = new System.Drawing.Size(119, 25);
            this.buttonClearError.TabIndex = 14;
            this.buttonClearError.Text = "Clear Error Notice";
            this.buttonClearError.UseVisualStyleBackColor = true;
            this.buttonClearError.Click += new System.EventHandler(this.buttonClearError_Click);
            // 
            // buttonResetRegistry
            // 
            this.buttonResetRegistry.Location = new System.Drawing.Point(332, 203);
            this.buttonResetRegistry.Margin = new System.Windows.Forms.Padding(1);
            this.buttonResetRegistry.Name = "buttonResetRegistry";
            this.buttonResetRegistry.Size = new System.Drawing.Size(119, 25);
            this.buttonResetRegistry.TabIndex = 13;
            this.buttonResetRegistry.Text = "Reset Registry";
            this.buttonResetRegistry.UseVisualStyleBackColor = true;
            this.buttonResetRegistry.Click += new System.EventHandler(this.buttonResetRegistry_Click);
            // 
            // buttonCleanUpDoc
            // 
            this.buttonCleanUpDoc.Location = new System.Drawing.Point(332, 119);
            this.buttonCleanUpDoc.Margin = new System.Windows.Forms.Padding(1);
            this.buttonCleanUpDoc.Name = "buttonCleanUpDoc";
            this.buttonCleanUpDoc.Size = new System.Drawing.Size(119, 25);
            this.buttonCleanUpDoc.TabIndex = 12;
            this.buttonCleanUpDoc.Text = "Clean Up Doc";
            this.buttonCleanUpDoc.UseVisualStyleBackColor = true;
            this.buttonCleanUpDoc.Click += new System.EventHandler(this.buttonCleanUpDoc_Click);
            // 
            // buttonShowVars
            // 
            this.buttonShowVars.Location = new System.Drawing.Point(332, 91);
            this.buttonShowVars.Margin = new System.Windows.Forms.Padding(1);
            this.buttonShowVars.Name = "buttonShowVars";
            this.buttonShowVars.Size = new System.Drawing.Size(119, 25);
            this.buttonShowVars.TabIndex = 11;
            this.buttonShowVars.Text = "Show Vars";
            this.buttonShowVars.UseVisualStyleBackColor = true;
            this.buttonShowVars.Click += new System.EventHandler(this.buttonShowVars_Click);
            // 
            // buttonShowTags
            // 
            this.buttonShowTags.Location = new System.Drawing.Point(332, 63);
            this.buttonShowTags.Margin = new System.Windows.Forms.Padding(1);
            this.buttonShowTags.Name = "buttonShowTags";
            this.buttonShowTags.Size = new System.Drawing.Size(119, 25);
            this.buttonShowTags.TabIndex = 10;
            this.buttonShowTags.Text = "Show Tags";
            this.buttonShowTags.UseVisualStyleBackColor = true;
            this.buttonShowTags.Click += new System.EventHandler(this.buttonShowTags_Click);
            // 
            // buttonCopyLog
            // 
            this.buttonCopyLog.Location = new System.Drawing.Point(332, 147);
            this.buttonCopyLog.Margin = new System.Windows.Forms.Padding(1);
            this.buttonCopyLog.Name = "buttonCopyLog";
            this.buttonCopyLog.Size = new System.Drawing.Size(119, 25);
            this.buttonCopyLog.TabIndex = 9;
            this.buttonCopyLog.Text = "Copy Log";
            this.buttonCopyLog.UseVisualStyleBackColor = true;
            this.buttonCopyLog.Click += new System.EventHandler(this.buttonCopyLog_Click);
            // 
            // buttonClearLog
            // 
            this.buttonClearLog.Location = new System.Drawing.Point(332, 175);
            this.buttonClearLog.Margin = new System.Windows.Forms.Padding(1);
            this.buttonClearLog.Name = "buttonClearLog";
            this.buttonClearLog.Size = new System.Drawing.Size(119, 25);
            this.buttonClearLog.TabIndex = 8;
            this.buttonClearLog.Text = "Clear Log";
            this.buttonClearLog.UseVisualStyleBackColor = true;
            this.buttonClearLog.Click += new System.EventHandler(this.buttonClearLog_Click);
            // 
            // buttonAnalyzeDoc
            // 
            this.buttonAnalyzeDoc.Location = new System.Drawing.Point(332, 35);
            this.buttonAnalyzeDoc.Margin = new System.Windows.Forms.Padding(1);
            this.buttonAnalyzeDoc.Name = "buttonAnalyzeDoc";
            this.buttonAnalyzeDoc.Size = new System.Drawing.Size(119, 25);
            this.buttonAnalyzeDoc.TabIndex = 7;
            this.buttonAnalyzeDoc.Text = "Analyze Doc";
            this.buttonAnalyzeDoc.UseVisualStyleBackColor = true;
            this.buttonAnalyzeDoc.Click += new System.EventHandler(this.buttonAnalyzeDoc_Click);
            // 
            // buttonAnalyzePanels
            // 
            this.buttonAnalyzePanels.Location = new System.Drawing.Point(332, 6);
            this.buttonAnalyzePanels.Margin = new System.Windows.Forms.Padding(1);
            this.buttonAnalyzePanels.Name = "buttonAnalyzePanels";
            this.buttonAnalyzePanels.Size = new System.Drawing.Size(119, 25);
            this.buttonAnalyzePanels.TabIndex = 6;
            this.buttonAnalyzePanels.Text = "Analyze Panels";
            this.buttonAnalyzePanels.UseVisualStyleBackColor = true;
            this.buttonAnalyzePanels.Click += new System.EventHandler(this.buttonAnalyzePanels_Click);
            // 
            // labelDebugLog
            // 
            this.labelDebugLog.AutoSize = true;
            this.labelDebugLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDebugLog.Location = new System.Drawing.Point(10, 6);
            this.labelDebugLog.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelDebugLog.Name = "labelDebugLog";
            this.labelDebugLog.Size = new System.Drawing.Size(28, 13);
            this.labelDebugLog.TabIndex = 5;
            this.labelDebugLog.Text = "Log";
            // 
            // textboxLog
            // 
            this.textboxLog.Location = new System.Drawing.Point(13, 30);
            this.textboxLog.Margin = new System.Windows.Forms.Padding(1);
            this.textboxLog.Multiline = true;
            this.textboxLog.Name = "textboxLog";
            this.textboxLog.ReadOnly = true;
            this.textboxLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textboxLog.Size = new System.Drawing.Size(297, 157);
            this.textboxLog.TabIndex = 4;
            // 
            // tabSettingsEditor
            // 
            this.tabSettingsEditor.Controls.Add(this.listboxUpgradeData);
            this.tabSettingsEditor.Controls.Add(this.labelUpgradeData);
            this.tabSettingsEditor.Controls.Add(this.labelData);
            this.tabSettingsEditor.Controls.Add(this.labelSnippetLibraryLocation);
            this.tabSettingsEditor.Controls.Add(this.textboxSnippetLibrary);
            this.tabSettingsEditor.Controls.Add(this.buttonSnippetLibraryFileBrowse);
            this.tabSettingsEditor.Controls.Add(this.labelSnippetEditorOptions);
            this.tabSettingsEditor.Controls.Add(this.checkboxDefaultVerticalAlign);
            this.tabSettingsEditor.Controls.Add(this.checkboxDefaultAdvTab);
            this.tabSettingsEditor.Controls.Add(this.labelDefaultWrapper);
            this.tabSettingsEditor.Controls.Add(this.checkboxDefaultPageAttach);
            this.tabSettingsEditor.Controls.Add(this.checkboxDefaultCrop);
            this.tabSettingsEditor.Controls.Add(this.numericTabSize);
            this.tabSettingsEditor.Controls.Add(this.labelTabSize);
            this.tabSettingsEditor.Controls.Add(this.labelEditorOptions);
            this.tabSettingsEditor.Controls.Add(this.textboxEditorSampleText);
            this.tabSettingsEditor.Controls.Add(this.labelEditorSampleText);
            this.tabSettingsEditor.Controls.Add(this.buttonSettingsEditorBackgroundColor);
            this.tabSettingsEditor.Controls.Add(this.buttonSettingsEditorForegroundColor);
            this.tabSettingsEditor.Controls.Add(this.buttonSettingsEditorFont);
            this.tabSettingsEditor.Controls.Add(this.labelSettingsEditorFont);
            this.tabSettingsEditor.Controls.Add(this.labelDefaultStaffSize);
            this.tabSettingsEditor.Controls.Add(this.numericDefaultStaffSize);
            this.tabSettingsEditor.Controls.Add(this.checkboxVisibleOnStartup);
            this.tabSettingsEditor.Location = new System.Drawing.Point(4, 22);
            this.tabSettingsEditor.Margin = new System.Windows.Forms.Padding(1);
            this.tabSettingsEditor.Name = "tabSettingsEditor";
            this.tabSettingsEditor.Padding = new System.Windows.Forms.Padding(1);
            this.tabSettingsEditor.Size = new System.Drawing.Size(541, 477);
            this.tabSettingsEditor.TabIndex = 1;
            this.tabSettingsEditor.Text = "Editor";
            this.tabSettingsEditor.UseVisualStyleBackColor = true;
            // 
            // listboxUpgradeData
            // 
            this.listboxUpgradeData.FormattingEnabled = true;
            this.listboxUpgradeData.Items.AddRange(new object[] {
            "ask what to do",
            "never upgrade",
            "always upgrade"});
            this.listboxUpgradeData.Location = new System.Drawing.Point(245, 345);
            this.listboxUpgradeData.Name = "listboxUpgradeData";
            this.listboxUpgradeData.ScrollAlwaysVisible = true;
            this.listboxUpgradeData.Size = new System.Drawing.Size(122, 43);
            this.listboxUpgradeData.TabIndex = 29;
            // 
            // labelUpgradeData
            // 
            this.labelUpgradeData.AutoSize = true;
            this.labelUpgradeData.CausesValidation = false;
            this.labelUpgradeData.Enabled = false;
            this.labelUpgradeData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpgradeData.Location = new System.Drawing.Point(15, 345);
            this.labelUpgradeData.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelUpgradeData.Name = "labelUpgradeData";
            this.labelUpgradeData.Size = new System.Drawing.Size(231, 13);
            this.labelUpgradeData.TabIndex = 28;
            this.labelUpgradeData.Text = "Documents edited with an old version of MsLily:";
            // 
            // labelData
            // 
            this.labelData.AutoSize = true;
            this.labelData.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelData.Location = new System.Drawing.Point(11, 332);
            this.labelData.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelData.Name = "labelData";
            this.labelData.Size = new System.Drawing.Size(73, 13);
            this.labelData.TabIndex = 27;
            this.labelData.Text = "MsLily Data";
            // 
            // labelSnippetLibraryLocation
            // 
            this.labelSnippetLibraryLocation.AutoSize = true;
            this.labelSnippetLibraryLocation.Location = new System.Drawing.Point(7, 276);
            this.labelSnippetLibraryLocation.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelSnippetLibraryLocation.Name = "labelSnippetLibraryLocation";
            this.labelSnippetLibraryLocation.Padding = new System.Windows.Forms.Padding(1);
            this.labelSnippetLibraryLocation.Size = new System.Drawing.Size(123, 15);
            this.labelSnippetLibraryLocation.TabIndex = 26;
            this.labelSnippetLibraryLocation.Text = "Snippet Library Location";
            this.labelSnippetLibraryLocation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textboxSnippetLibrary
            // 
            this.textboxSnippetLibrary.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textboxSnippetLibrary.Location = new System.Drawing.Point(87, 296);
            this.textboxSnippetLibrary.Margin = new System.Windows.Forms.Padding(1);
            this.textboxSnippetLibrary.Name = "textboxSnippetLibrary";
            this.textboxSnippetLibrary.ReadOnly = true;
            this.textboxSnippetLibrary.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textboxSnippetLibrary.Size = new System.Drawing.Size(363, 19);
            this.textboxSnippetLibrary.TabIndex = 25;
            // 
            // buttonSnippetLibraryFileBrowse
            // 
            this.buttonSnippetLibraryFileBrowse.Location = new System.Drawing.Point(10, 292);
            this.buttonSnippetLibraryFileBrowse.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSnippetLibraryFileBrowse.Name = "buttonSnippetLibraryFileBrowse";
            this.buttonSnippetLibraryFileBrowse.Size = new System.Drawing.Size(72, 27);
            this.buttonSnippetLibraryFileBrowse.TabIndex = 24;
            this.buttonSnippetLibraryFileBrowse.Text = "Browse";
            this.buttonSnippetLibraryFileBrowse.UseVisualStyleBackColor = true;
            this.buttonSnippetLibraryFileBrowse.Click += new System.EventHandler(this.buttonFileBrowse_Click);
            // 
            // labelSnippetEditorOptions
            // 
            this.labelSnippetEditorOptions.AutoSize = true;
            this.labelSnippetEditorOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSnippetEditorOptions.Location = new System.Drawing.Point(6, 224);
            this.labelSnippetEditorOptions.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelSnippetEditorOptions.Name = "labelSnippetEditorOptions";
            this.labelSnippetEditorOptions.Size = new System.Drawing.Size(87, 13);
            this.labelSnippetEditorOptions.TabIndex = 23;
            this.labelSnippetEditorOptions.Text = "Snippet Editor";
            // 
            // checkboxDefaultVerticalAlign
            // 
            this.checkboxDefaultVerticalAlign.AutoSize = true;
            this.checkboxDefaultVerticalAlign.Location = new System.Drawing.Point(9, 206);
            this.checkboxDefaultVerticalAlign.Margin = new System.Windows.Forms.Padding(1);
            this.checkboxDefaultVerticalAlign.Name = "checkboxDefaultVerticalAlign";
            this.checkboxDefaultVerticalAlign.Size = new System.Drawing.Size(210, 17);
            this.checkboxDefaultVerticalAlign.TabIndex = 22;
            this.checkboxDefaultVerticalAlign.Text = "Enable Vertical Align Images on startup";
            this.checkboxDefaultVerticalAlign.UseVisualStyleBackColor = true;
            // 
            // checkboxDefaultAdvTab
            // 
            this.checkboxDefaultAdvTab.AutoSize = true;
            this.checkboxDefaultAdvTab.Location = new System.Drawing.Point(182, 123);
            this.checkboxDefaultAdvTab.Margin = new System.Windows.Forms.Padding(1);
            this.checkboxDefaultAdvTab.Name = "checkboxDefaultAdvTab";
            this.checkboxDefaultAdvTab.Size = new System.Drawing.Size(185, 17);
            this.checkboxDefaultAdvTab.TabIndex = 21;
            this.checkboxDefaultAdvTab.Text = "Show Advanced Editor on startup";
            this.checkboxDefaultAdvTab.UseVisualStyleBackColor = true;
            // 
            // labelDefaultWrapper
            // 
            this.labelDefaultWrapper.AutoSize = true;
            this.labelDefaultWrapper.Enabled = false;
            this.labelDefaultWrapper.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDefaultWrapper.Location = new System.Drawing.Point(7, 251);
            this.labelDefaultWrapper.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelDefaultWrapper.Name = "labelDefaultWrapper";
            this.labelDefaultWrapper.Size = new System.Drawing.Size(443, 13);
            this.labelDefaultWrapper.TabIndex = 20;
            this.labelDefaultWrapper.Text = "Set Wrapper (Advanced Tab content) for startup: use the Snippets Tab \"Default\" checkbox.";
            // 
            // checkboxDefaultPageAttach
            // 
            this.checkboxDefaultPageAttach.AutoSize = true;
            this.checkboxDefaultPageAttach.Location = new System.Drawing.Point(9, 187);
            this.checkboxDefaultPageAttach.Margin = new System.Windows.Forms.Padding(1);
            this.checkboxDefaultPageAttach.Name = "checkboxDefaultPageAttach";
            this.checkboxDefaultPageAttach.Size = new System.Drawing.Size(183, 17);
            this.checkboxDefaultPageAttach.TabIndex = 19;
            this.checkboxDefaultPageAttach.Text = "Enable Attach-to-Page on startup";
            this.checkboxDefaultPageAttach.UseVisualStyleBackColor = true;
            // 
            // checkboxDefaultCrop
            // 
            this.checkboxDefaultCrop.AutoSize = true;
            this.checkboxDefaultCrop.Location = new System.Drawing.Point(9, 169);
            this.checkboxDefaultCrop.Margin = new System.Windows.Forms.Padding(1);
            this.checkboxDefaultCrop.Name = "checkboxDefaultCrop";
            this.checkboxDefaultCrop.Size = new System.Drawing.Size(186, 17);
            this.checkboxDefaultCrop.TabIndex = 18;
            this.checkboxDefaultCrop.Text = "Enable Image Cropping on startup";
            this.checkboxDefaultCrop.UseVisualStyleBackColor = true;
            // 
            // numericTabSize
            // 
            this.numericTabSize.Location = new System.Drawing.Point(76, 149);
            this.numericTabSize.Margin = new System.Windows.Forms.Padding(1);
            this.numericTabSize.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.numericTabSize.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericTabSize.Name = "numericTabSize";
            this.numericTabSize.Size = new System.Drawing.Size(60, 20);
            this.numericTabSize.TabIndex = 17;
            this.numericTabSize.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            // 
            // labelTabSize
            // 
            this.labelTabSize.AutoSize = true;
            this.labelTabSize.Location = new System.Drawing.Point(7, 149);
            this.labelTabSize.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelTabSize.Name = "labelTabSize";
            this.labelTabSize.Padding = new System.Windows.Forms.Padding(1);
            this.labelTabSize.Size = new System.Drawing.Size(51, 15);
            this.labelTabSize.TabIndex = 16;
            this.labelTabSize.Text = "Tab Size";
            this.labelTabSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelEditorOptions
            // 
            this.labelEditorOptions.AutoSize = true;
            this.labelEditorOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelEditorOptions.Location = new System.Drawing.Point(7, 99);
            this.labelEditorOptions.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelEditorOptions.Name = "labelEditorOptions";
            this.labelEditorOptions.Size = new System.Drawing.Size(163, 13);
            this.labelEditorOptions.TabIndex = 15;
            this.labelEditorOptions.Text = "Editing and Startup Options";
            // 
            // textboxEditorSampleText
            // 
            this.textboxEditorSampleText.Location = new System.Drawing.Point(76, 78);
            this.textboxEditorSampleText.Margin = new System.Windows.Forms.Padding(1);
            this.textboxEditorSampleText.Name = "textboxEditorSampleText";
            this.textboxEditorSampleText.Size = new System.Drawing.Size(275, 20);
            this.textboxEditorSampleText.TabIndex = 11;
            // 
            // labelEditorSampleText
            // 
            this.labelEditorSampleText.AutoSize = true;
            this.labelEditorSampleText.Location = new System.Drawing.Point(3, 78);
            this.labelEditorSampleText.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelEditorSampleText.Name = "labelEditorSampleText";
            this.labelEditorSampleText.Size = new System.Drawing.Size(65, 13);
            this.labelEditorSampleText.TabIndex = 13;
            this.labelEditorSampleText.Text = "Sample text:";
            // 
            // buttonSettingsEditorBackgroundColor
            // 
            this.buttonSettingsEditorBackgroundColor.Location = new System.Drawing.Point(217, 45);
            this.buttonSettingsEditorBackgroundColor.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSettingsEditorBackgroundColor.Name = "buttonSettingsEditorBackgroundColor";
            this.buttonSettingsEditorBackgroundColor.Size = new System.Drawing.Size(130, 19);
            this.buttonSettingsEditorBackgroundColor.TabIndex = 14;
            this.buttonSettingsEditorBackgroundColor.Text = "Select Background Color";
            this.buttonSettingsEditorBackgroundColor.UseVisualStyleBackColor = true;
            this.buttonSettingsEditorBackgroundColor.Click += new System.EventHandler(this.buttonSettingsEditorBackgroundColor_Click);
            // 
            // buttonSettingsEditorForegroundColor
            // 
            this.buttonSettingsEditorForegroundColor.Location = new System.Drawing.Point(85, 45);
            this.buttonSettingsEditorForegroundColor.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSettingsEditorForegroundColor.Name = "buttonSettingsEditorForegroundColor";
            this.buttonSettingsEditorForegroundColor.Size = new System.Drawing.Size(128, 19);
            this.buttonSettingsEditorForegroundColor.TabIndex = 13;
            this.buttonSettingsEditorForegroundColor.Text = "Select Foreground Color";
            this.buttonSettingsEditorForegroundColor.UseVisualStyleBackColor = true;
            this.buttonSettingsEditorForegroundColor.Click += new System.EventHandler(this.buttonSettingsEditorForegroundColor_Click);
            // 
            // buttonSettingsEditorFont
            // 
            this.buttonSettingsEditorFont.Location = new System.Drawing.Point(5, 45);
            this.buttonSettingsEditorFont.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSettingsEditorFont.Name = "buttonSettingsEditorFont";
            this.buttonSettingsEditorFont.Size = new System.Drawing.Size(77, 19);
            this.buttonSettingsEditorFont.TabIndex = 8;
            this.buttonSettingsEditorFont.Text = "Select Font";
            this.buttonSettingsEditorFont.UseVisualStyleBackColor = true;
            this.buttonSettingsEditorFont.Click += new System.EventHandler(this.buttonSettingsEditorFont_Click);
            // 
            // labelSettingsEditorFont
            // 
            this.labelSettingsEditorFont.AutoSize = true;
            this.labelSettingsEditorFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSettingsEditorFont.Location = new System.Drawing.Point(7, 22);
            this.labelSettingsEditorFont.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelSettingsEditorFont.Name = "labelSettingsEditorFont";
            this.labelSettingsEditorFont.Size = new System.Drawing.Size(69, 13);
            this.labelSettingsEditorFont.TabIndex = 7;
            this.labelSettingsEditorFont.Text = "Editor Font";
            // 
            // labelDefaultStaffSize
            // 
            this.labelDefaultStaffSize.AutoSize = true;
            this.labelDefaultStaffSize.Location = new System.Drawing.Point(7, 123);
            this.labelDefaultStaffSize.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelDefaultStaffSize.Name = "labelDefaultStaffSize";
            this.labelDefaultStaffSize.Padding = new System.Windows.Forms.Padding(1);
            this.labelDefaultStaffSize.Size = new System.Drawing.Size(91, 15);
            this.labelDefaultStaffSize.TabIndex = 11;
            this.labelDefaultStaffSize.Text = "Default Staff Size";
            this.labelDefaultStaffSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericDefaultStaffSize
            // 
            this.numericDefaultStaffSize.Location = new System.Drawing.Point(101, 123);
            this.numericDefaultStaffSize.Margin = new System.Windows.Forms.Padding(1);
            this.numericDefaultStaffSize.Maximum = new decimal(new int[] {
            72,
            0,
            0,
            0});
            this.numericDefaultStaffSize.Minimum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numericDefaultStaffSize.Name = "numericDefaultStaffSize";
            this.numericDefaultStaffSize.Size = new System.Drawing.Size(60, 20);
            this.numericDefaultStaffSize.TabIndex = 12;
            this.numericDefaultStaffSize.Value = new decimal(new int[] {
            22,
            0,
            0,
            0});
            // 
            // checkboxVisibleOnStartup
            // 
            this.checkboxVisibleOnStartup.AutoSize = true;
            this.checkboxVisibleOnStartup.Location = new System.Drawing.Point(5, 1);
            this.checkboxVisibleOnStartup.Margin = new System.Windows.Forms.Padding(1);
            this.checkboxVisibleOnStartup.Name = "checkboxVisibleOnStartup";
            this.checkboxVisibleOnStartup.Size = new System.Drawing.Size(248, 17);
            this.checkboxVisibleOnStartup.TabIndex = 6;
            this.checkboxVisibleOnStartup.Text = "Open editor panel when each document opens";
            this.checkboxVisibleOnStartup.UseVisualStyleBackColor = true;
            // 
            // tabSettingsLilyPond
            // 
            this.tabSettingsLilyPond.Controls.Add(this.checkboxTransparentPNG);
            this.tabSettingsLilyPond.Controls.Add(this.labelLyLinks);
            this.tabSettingsLilyPond.Controls.Add(this.labelLinkLyLearn);
            this.tabSettingsLilyPond.Controls.Add(this.textboxLyLinkLearning);
            this.tabSettingsLilyPond.Controls.Add(this.textboxLyArgs);
            this.tabSettingsLilyPond.Controls.Add(this.textboxLyLinkReference);
            this.tabSettingsLilyPond.Controls.Add(this.textboxLyExe);
            this.tabSettingsLilyPond.Controls.Add(this.labelLinkLyRef);
            this.tabSettingsLilyPond.Controls.Add(this.labelSettingsLyExe);
            this.tabSettingsLilyPond.Controls.Add(this.labelLyArgs);
            this.tabSettingsLilyPond.Controls.Add(this.checkboxVisibleDocLinks);
            this.tabSettingsLilyPond.Controls.Add(this.buttonSettingsFileBrowse);
            this.tabSettingsLilyPond.Controls.Add(this.numericImageRes);
            this.tabSettingsLilyPond.Controls.Add(this.labelImageRes);
            this.tabSettingsLilyPond.Controls.Add(this.labelLyCmdLine);
            this.tabSettingsLilyPond.Location = new System.Drawing.Point(4, 22);
            this.tabSettingsLilyPond.Margin = new System.Windows.Forms.Padding(1);
            this.tabSettingsLilyPond.Name = "tabSettingsLilyPond";
            this.tabSettingsLilyPond.Padding = new System.Windows.Forms.Padding(1);
            this.tabSettingsLilyPond.Size = new System.Drawing.Size(541, 477);
            this.tabSettingsLilyPond.TabIndex = 0;
            this.tabSettingsLilyPond.Text = "LilyPond";
            this.tabSettingsLilyPond.UseVisualStyleBackColor = true;
            // 
            // checkboxTransparentPNG
            // 
            this.checkboxTransparentPNG.AutoSize = true;
            this.checkboxTransparentPNG.Location = new System.Drawing.Point(9, 78);
            this.checkboxTransparentPNG.Margin = new System.Windows.Forms.Padding(2);
            this.checkboxTransparentPNG.Name = "checkboxTransparentPNG";
            this.checkboxTransparentPNG.Size = new System.Drawing.Size(144, 17);
            this.checkboxTransparentPNG.TabIndex = 23;
            this.checkboxTransparentPNG.Text = "Output Transparent PNG";
            this.checkboxTransparentPNG.UseVisualStyleBackColor = true;
            // 
            // labelLyLinks
            // 
            this.labelLyLinks.AutoSize = true;
            this.labelLyLinks.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLyLinks.Location = new System.Drawing.Point(7, 155);
            this.labelLyLinks.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelLyLinks.Name = "labelLyLinks";
            this.labelLyLinks.Size = new System.Drawing.Size(89, 13);
            this.labelLyLinks.TabIndex = 22;
            this.labelLyLinks.Text = "LilyPond Links";
            // 
            // labelLinkLyLearn
            // 
            this.labelLinkLyLearn.AutoSize = true;
            this.labelLinkLyLearn.Location = new System.Drawing.Point(5, 191);
            this.labelLinkLyLearn.Margin = new System.Windows.Forms.Padding(1);
            this.labelLinkLyLearn.Name = "labelLinkLyLearn";
            this.labelLinkLyLearn.Size = new System.Drawing.Size(103, 13);
            this.labelLinkLyLearn.TabIndex = 19;
            this.labelLinkLyLearn.Text = "Link: Learn LilyPond";
            this.labelLinkLyLearn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textboxLyLinkLearning
            // 
            this.textboxLyLinkLearning.Location = new System.Drawing.Point(110, 191);
            this.textboxLyLinkLearning.Margin = new System.Windows.Forms.Padding(1);
            this.textboxLyLinkLearning.Name = "textboxLyLinkLearning";
            this.textboxLyLinkLearning.Size = new System.Drawing.Size(333, 20);
            this.textboxLyLinkLearning.TabIndex = 18;
            // 
            // textboxLyArgs
            // 
            this.textboxLyArgs.Location = new System.Drawing.Point(9, 112);
            this.textboxLyArgs.Margin = new System.Windows.Forms.Padding(1);
            this.textboxLyArgs.Multiline = true;
            this.textboxLyArgs.Name = "textboxLyArgs";
            this.textboxLyArgs.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textboxLyArgs.Size = new System.Drawing.Size(440, 36);
            this.textboxLyArgs.TabIndex = 6;
            // 
            // textboxLyLinkReference
            // 
            this.textboxLyLinkReference.Location = new System.Drawing.Point(132, 212);
            this.textboxLyLinkReference.Margin = new System.Windows.Forms.Padding(1);
            this.textboxLyLinkReference.Name = "textboxLyLinkReference";
            this.textboxLyLinkReference.Size = new System.Drawing.Size(311, 20);
            this.textboxLyLinkReference.TabIndex = 20;
            // 
            // textboxLyExe
            // 
            this.textboxLyExe.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textboxLyExe.Location = new System.Drawing.Point(82, 22);
            this.textboxLyExe.Margin = new System.Windows.Forms.Padding(1);
            this.textboxLyExe.Name = "textboxLyExe";
            this.textboxLyExe.ReadOnly = true;
            this.textboxLyExe.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textboxLyExe.Size = new System.Drawing.Size(363, 19);
            this.textboxLyExe.TabIndex = 7;
            // 
            // labelLinkLyRef
            // 
            this.labelLinkLyRef.AutoSize = true;
            this.labelLinkLyRef.Location = new System.Drawing.Point(5, 212);
            this.labelLinkLyRef.Margin = new System.Windows.Forms.Padding(1);
            this.labelLinkLyRef.Name = "labelLinkLyRef";
            this.labelLinkLyRef.Size = new System.Drawing.Size(126, 13);
            this.labelLinkLyRef.TabIndex = 21;
            this.labelLinkLyRef.Text = "Link: LilyPond Reference";
            this.labelLinkLyRef.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelSettingsLyExe
            // 
            this.labelSettingsLyExe.AutoSize = true;
            this.labelSettingsLyExe.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSettingsLyExe.Location = new System.Drawing.Point(2, 3);
            this.labelSettingsLyExe.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelSettingsLyExe.Name = "labelSettingsLyExe";
            this.labelSettingsLyExe.Size = new System.Drawing.Size(122, 13);
            this.labelSettingsLyExe.TabIndex = 0;
            this.labelSettingsLyExe.Text = "LilyPond Executable";
            this.labelSettingsLyExe.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelLyArgs
            // 
            this.labelLyArgs.AutoSize = true;
            this.labelLyArgs.Location = new System.Drawing.Point(7, 97);
            this.labelLyArgs.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelLyArgs.Name = "labelLyArgs";
            this.labelLyArgs.Size = new System.Drawing.Size(79, 13);
            this.labelLyArgs.TabIndex = 9;
            this.labelLyArgs.Text = "Other Switches";
            // 
            // checkboxVisibleDocLinks
            // 
            this.checkboxVisibleDocLinks.AutoSize = true;
            this.checkboxVisibleDocLinks.Location = new System.Drawing.Point(5, 170);
            this.checkboxVisibleDocLinks.Margin = new System.Windows.Forms.Padding(1);
            this.checkboxVisibleDocLinks.Name = "checkboxVisibleDocLinks";
            this.checkboxVisibleDocLinks.Size = new System.Drawing.Size(240, 17);
            this.checkboxVisibleDocLinks.TabIndex = 7;
            this.checkboxVisibleDocLinks.Text = "On panel, show links to online documentation";
            this.checkboxVisibleDocLinks.UseVisualStyleBackColor = true;
            // 
            // buttonSettingsFileBrowse
            // 
            this.buttonSettingsFileBrowse.Location = new System.Drawing.Point(7, 17);
            this.buttonSettingsFileBrowse.Margin = new System.Windows.Forms.Padding(1);
            this.buttonSettingsFileBrowse.Name = "buttonSettingsFileBrowse";
            this.buttonSettingsFileBrowse.Size = new System.Drawing.Size(72, 27);
            this.buttonSettingsFileBrowse.TabIndex = 6;
            this.buttonSettingsFileBrowse.Text = "Browse";
            this.buttonSettingsFileBrowse.UseVisualStyleBackColor = true;
            this.buttonSettingsFileBrowse.Click += new System.EventHandler(this.buttonFileBrowse_Click);
            // 
            // numericImageRes
            // 
            this.numericImageRes.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericImageRes.Location = new System.Drawing.Point(179, 77);
            this.numericImageRes.Margin = new System.Windows.Forms.Padding(1);
            this.numericImageRes.Maximum = new decimal(new int[] {
            1200,
            0,
            0,
            0});
            this.numericImageRes.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericImageRes.Name = "numericImageRes";
            this.numericImageRes.Size = new System.Drawing.Size(60, 20);
            this.numericImageRes.TabIndex = 5;
            this.numericImageRes.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericImageRes.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.numericImageRes.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // labelImageRes
            // 
            this.labelImageRes.AutoSize = true;
            this.labelImageRes.Location = new System.Drawing.Point(239, 77);
            this.labelImageRes.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelImageRes.Name = "labelImageRes";
            this.labelImageRes.Padding = new System.Windows.Forms.Padding(1);
            this.labelImageRes.Size = new System.Drawing.Size(114, 15);
            this.labelImageRes.TabIndex = 4;
            this.labelImageRes.Text = "Image Resolution (dpi)";
            this.labelImageRes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelLyCmdLine
            // 
            this.labelLyCmdLine.AutoSize = true;
            this.labelLyCmdLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLyCmdLine.Location = new System.Drawing.Point(7, 57);
            this.labelLyCmdLine.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelLyCmdLine.Name = "labelLyCmdLine";
            this.labelLyCmdLine.Size = new System.Drawing.Size(141, 13);
            this.labelLyCmdLine.TabIndex = 1;
            this.labelLyCmdLine.Text = "LilyPond Command Line";
            // 
            // tabControlSettings
            // 
            this.tabControlSettings.Controls.Add(this.tabSettingsLilyPond);
            this.tabControlSettings.Controls.Add(this.tabSettingsEditor);
            this.tabControlSettings.Controls.Add(this.tabSettingsWrappers);
            this.tabControlSettings.Controls.Add(this.tabSettingsVariables);
            this.tabControlSettings.Controls.Add(this.tabSettingsLog);
            this.tabControlSettings.Location = new System.Drawing.Point(2, 3);
            this.tabControlSettings.Margin = new System.Windows.Forms.Padding(1);
            this.tabControlSettings.Name = "tabControlSettings";
            this.tabControlSettings.SelectedIndex = 0;
            this.tabControlSettings.Size = new System.Drawing.Size(549, 503);
            this.tabControlSettings.TabIndex = 0;
            // 
            // tabSettingsWrappers
            // 
            this.tabSettingsWrappers.Controls.Add(this.labelTemplateEditor);
            this.tabSettingsWrappers.Controls.Add(this.textboxTemplateEditor);
            this.tabSettingsWrappers.Controls.Add(this.listboxTemplates);
            this.tabSettingsWrappers.Location = new System.Drawing.Point(4, 22);
            this.tabSettingsWrappers.Margin = new System.Windows.Forms.Padding(1);
            this.tabSettingsWrappers.Name = "tabSettingsWrappers";
            this.tabSettingsWrappers.Padding = new System.Windows.Forms.Padding(1);
            this.tabSettingsWrappers.Size = new System.Drawing.Size(541, 477);
            this.tabSettingsWrappers.TabIndex = 2;
            this.tabSettingsWrappers.Text = "Wrappers";
            this.tabSettingsWrappers.UseVisualStyleBackColor = true;
            // 
            // labelTemplateEditor
            // 
            this.labelTemplateEditor.AutoSize = true;
            this.labelTemplateEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTemplateEditor.Location = new System.Drawing.Point(9, 5);
            this.labelTemplateEditor.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelTemplateEditor.Name = "labelTemplateEditor";
            this.labelTemplateEditor.Size = new System.Drawing.Size(131, 13);
            this.labelTemplateEditor.TabIndex = 1;
            this.labelTemplateEditor.Text = "Code Editor Wrappers";
            // 
            // textboxTemplateEditor
            // 
            this.textboxTemplateEditor.AcceptsReturn = true;
            this.textboxTemplateEditor.AcceptsTab = true;
            this.textboxTemplateEditor.AllowDrop = true;
            this.textboxTemplateEditor.Location = new System.Drawing.Point(200, 19);
            this.textboxTemplateEditor.Margin = new System.Windows.Forms.Padding(1);
            this.textboxTemplateEditor.Multiline = true;
            this.textboxTemplateEditor.Name = "textboxTemplateEditor";
            this.textboxTemplateEditor.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textboxTemplateEditor.Size = new System.Drawing.Size(245, 201);
            this.textboxTemplateEditor.TabIndex = 3;
            // 
            // listboxTemplates
            // 
            this.listboxTemplates.FormattingEnabled = true;
            this.listboxTemplates.Items.AddRange(new object[] {
            "Simple Code",
            "Advanced Code (Simple Code Wrapper)"});
            this.listboxTemplates.Location = new System.Drawing.Point(3, 19);
            this.listboxTemplates.Margin = new System.Windows.Forms.Padding(1);
            this.listboxTemplates.Name = "listboxTemplates";
            this.listboxTemplates.ScrollAlwaysVisible = true;
            this.listboxTemplates.Size = new System.Drawing.Size(196, 56);
            this.listboxTemplates.TabIndex = 0;
            // 
            // tabSettingsVariables
            // 
            this.tabSettingsVariables.Controls.Add(this.buttonVariableRemove);
            this.tabSettingsVariables.Controls.Add(this.buttonVariableNew);
            this.tabSettingsVariables.Controls.Add(this.labelVariables);
            this.tabSettingsVariables.Controls.Add(this.listboxVariables);
            this.tabSettingsVariables.Controls.Add(this.textboxVariables);
            this.tabSettingsVariables.Location = new System.Drawing.Point(4, 22);
            this.tabSettingsVariables.Margin = new System.Windows.Forms.Padding(1);
            this.tabSettingsVariables.Name = "tabSettingsVariables";
            this.tabSettingsVariables.Padding = new System.Windows.Forms.Padding(1);
            this.tabSettingsVariables.Size = new System.Drawing.Size(541, 477);
            this.tabSettingsVariables.TabIndex = 4;
            this.tabSettingsVariables.Text = "Variables";
            this.tabSettingsVariables.UseVisualStyleBackColor = true;
            // 
            // buttonVariableRemove
            // 
            this.buttonVariableRemove.Location = new System.Drawing.Point(121, 174);
            this.buttonVariableRemove.Margin = new System.Windows.Forms.Padding(1);
            this.buttonVariableRemove.Name = "buttonVariableRemove";
            this.buttonVariableRemove.Size = new System.Drawing.Size(76, 29);
            this.buttonVariableRemove.TabIndex = 8;
            this.buttonVariableRemove.Text = "Remove";
            this.buttonVariableRemove.UseVisualStyleBackColor = true;
            // 
            // buttonVariableNew
            // 
            this.buttonVariableNew.Location = new System.Drawing.Point(4, 172);
            this.buttonVariableNew.Margin = new System.Windows.Forms.Padding(1);
            this.buttonVariableNew.Name = "buttonVariableNew";
            this.buttonVariableNew.Size = new System.Drawing.Size(76, 29);
            this.buttonVariableNew.TabIndex = 7;
            this.buttonVariableNew.Text = "New";
            this.buttonVariableNew.UseVisualStyleBackColor = true;
            // 
            // labelVariables
            // 
            this.labelVariables.AutoSize = true;
            this.labelVariables.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelVariables.Location = new System.Drawing.Point(1, 6);
            this.labelVariables.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelVariables.Name = "labelVariables";
            this.labelVariables.Size = new System.Drawing.Size(59, 13);
            this.labelVariables.TabIndex = 5;
            this.labelVariables.Text = "Variables";
            // 
            // listboxVariables
            // 
            this.listboxVariables.FormattingEnabled = true;
            this.listboxVariables.Items.AddRange(new object[] {
            "HideClef",
            "HideKeySignature",
            "HideTimeSignature",
            "HideBarLines"});
            this.listboxVariables.Location = new System.Drawing.Point(2, 23);
            this.listboxVariables.Margin = new System.Windows.Forms.Padding(1);
            this.listboxVariables.Name = "listboxVariables";
            this.listboxVariables.ScrollAlwaysVisible = true;
            this.listboxVariables.Size = new System.Drawing.Size(196, 147);
            this.listboxVariables.TabIndex = 4;
            this.listboxVariables.SelectedIndexChanged += new System.EventHandler(this.listBoxVariables_SelectedIndexChanged);
            // 
            // textboxVariables
            // 
            this.textboxVariables.AcceptsReturn = true;
            this.textboxVariables.AcceptsTab = true;
            this.textboxVariables.AllowDrop = true;
            this.textboxVariables.Location = new System.Drawing.Point(199, 5);
            this.textboxVariables.Margin = new System.Windows.Forms.Padding(1);
            this.textboxVariables.Multiline = true;
            this.textboxVariables.Name = "textboxVariables";
            this.textboxVariables.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textboxVariables.Size = new System.Drawing.Size(255, 217);
            this.textboxVariables.TabIndex = 6;
            // 
            // checkboxSettingsToolTips
            // 
            this.checkboxSettingsToolTips.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkboxSettingsToolTips.AutoSize = true;
            this.checkboxSettingsToolTips.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkboxSettingsToolTips.Cursor = System.Windows.Forms.Cursors.Help;
            this.checkboxSettingsToolTips.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkboxSettingsToolTips.Location = new System.Drawing.Point(521, 0);
            this.checkboxSettingsToolTips.Margin = new System.Windows.Forms.Padding(2);
            this.checkboxSettingsToolTips.Name = "checkboxSettingsToolTips";
            this.checkboxSettingsToolTips.Size = new System.Drawing.Size(24, 23);
            this.checkboxSettingsToolTips.TabIndex = 7;
            this.checkboxSettingsToolTips.Text = "?";
            this.checkboxSettingsToolTips.UseVisualStyleBackColor = true;
            this.checkboxSettingsToolTips.CheckedChanged += new System.EventHandler(this.checkboxSettingsToolTips_CheckedChanged);
            // 
            // MsLilySettings
            // 
            this.AcceptButton = this.buttonSettingsApply;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.buttonSettingsCancel;
            this.ClientSize = new System.Drawing.Size(796, 547);
            this.Controls.Add(this.checkboxSettingsToolTips);
            this.Controls.Add(this.buttonSettingsRevertToDefaults);
            this.Controls.Add(this.buttonSettingsCancel);
            this.Controls.Add(this.buttonSettingsApply);
            this.Controls.Add(this.tabControlSettings);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MsLilySettings";
            this.ShowInTaskbar = false;
            this.Text = "MsLily Settings";
            this.TopMost = true;
            this.tabSettingsLog.ResumeLayout(false);
            this.tabSettingsLog.PerformLayout();
            this.tabSettingsEditor.ResumeLayout(false);
            this.tabSettingsEditor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericTabSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericDefaultStaffSize)).EndInit();
            this.tabSettingsLilyPond.ResumeLayout(false);
            this.tabSettingsLilyPond.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericImageRes)).EndInit();
            this.tabControlSettings.ResumeLayout(false);
            this.tabSettingsWrappers.ResumeLayout(false);
            this.tabSettingsWrappers.PerformLayout();
            this.tabSettingsVariables.ResumeLayout(false);
            this.tabSettingsVariables.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
