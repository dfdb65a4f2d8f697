using System.ComponentModel;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Desktop.FormsControls;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms
{
    partial class DosBoxConfigForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DosBoxConfigForm));
            this.mainTabControl = new TabControl();
            this.emulationTabPage = new TabPage();
            this.machineGroupBox = new GroupBox();
            this.memorySizeComboBox = new System.Windows.Forms.ComboBox();
            this.memorySizeLabel = new System.Windows.Forms.Label();
            this.machineTypeComboBox = new System.Windows.Forms.ComboBox();
            this.machineTypeLabel = new System.Windows.Forms.Label();
            this.cpuGroupBox = new System.Windows.Forms.GroupBox();
            this.cycleDecreaseComboBox = new System.Windows.Forms.ComboBox();
            this.cycleIncreaseComboBox = new System.Windows.Forms.ComboBox();
            this.cycleDecreaseLabel = new System.Windows.Forms.Label();
            this.cycleIncreaseLabel = new System.Windows.Forms.Label();
            this.cpuCyclesLabel = new System.Windows.Forms.Label();
            this.cpuCyclesComboBox = new System.Windows.Forms.ComboBox();
            this.cpuCoreComboBox = new System.Windows.Forms.ComboBox();
            this.cpuCoreLabel = new System.Windows.Forms.Label();
            this.videoTabPage = new System.Windows.Forms.TabPage();
            this.resolutionGroupBox = new System.Windows.Forms.GroupBox();
            this.windowedComboBox = new System.Windows.Forms.ComboBox();
            this.windowedLabel = new System.Windows.Forms.Label();
            this.fullscreenComboBox = new System.Windows.Forms.ComboBox();
            this.fullscreenLabel = new System.Windows.Forms.Label();
            this.renderingGroupBox = new System.Windows.Forms.GroupBox();
            this.scalerMethodComboBox = new System.Windows.Forms.ComboBox();
            this.scalerMethodLabel = new System.Windows.Forms.Label();
            this.frameSkipNumericUpDown = new NumericUpDown();
            this.frameSkipLabel = new System.Windows.Forms.Label();
            this.outputMethodComboBox = new System.Windows.Forms.ComboBox();
            this.outputMethodLabel = new System.Windows.Forms.Label();
            this.aspectCorrectionCheckBox = new System.Windows.Forms.CheckBox();
            this.fullscreenDoubleBufferingCheckBox = new System.Windows.Forms.CheckBox();
            this.startFullscreenCheckBox = new System.Windows.Forms.CheckBox();
            this.inputTabPage = new TabPage();
            this.inputTabControl = new TabControl();
            this.mouseKeyboardTabPage = new TabPage();
            this.keyboardGroupBox = new System.Windows.Forms.GroupBox();
            this.layoutComboBox = new System.Windows.Forms.ComboBox();
            this.layoutLabel = new System.Windows.Forms.Label();
            this.useScanCodesCheckBox = new System.Windows.Forms.CheckBox();
            this.mouseGroupBox = new System.Windows.Forms.GroupBox();
            this.sensitivityLabel = new System.Windows.Forms.Label();
            this.sensitivityNumericUpDown = new NumericUpDown();
            this.lockMouseCheckBox = new System.Windows.Forms.CheckBox();
            this.joystickTabPage = new TabPage();
            this.joystickGroupBox = new System.Windows.Forms.GroupBox();
            this.buttonWrappingCheckBox = new System.Windows.Forms.CheckBox();
            this.swapAxesCheckBox = new System.Windows.Forms.CheckBox();
            this.autofireCheckBox = new System.Windows.Forms.CheckBox();
            this.timedCheckBox = new System.Windows.Forms.CheckBox();
            this.joystickTypeComboBox = new System.Windows.Forms.ComboBox();
            this.joystickTypeLabel = new System.Windows.Forms.Label();
            this.audioTabPage = new TabPage();
            this.audioTabControl = new TabControl();
            this.mixerTabPage = new TabPage();
            this.prebufferComboBox = new System.Windows.Forms.ComboBox();
            this.prebufferLabel = new System.Windows.Forms.Label();
            this.blockSizeComboBox = new System.Windows.Forms.ComboBox();
            this.blockSizeLabel = new System.Windows.Forms.Label();
            this.sampleRateComboBox = new System.Windows.Forms.ComboBox();
            this.sampleRateLabel = new System.Windows.Forms.Label();
            this.muteAllSoundsCheckBox = new System.Windows.Forms.CheckBox();
            this.midiTabPage = new TabPage();
            this.midiConfigurationTextBox = new System.Windows.Forms.TextBox();
            this.midiConfigurationLabel = new System.Windows.Forms.Label();
            this.midiOutputDeviceComboBox = new System.Windows.Forms.ComboBox();
            this.midiOutputDeviceLabel = new System.Windows.Forms.Label();
            this.mpu401TypeComboBox = new System.Windows.Forms.ComboBox();
            this.mpu401TypeLabel = new System.Windows.Forms.Label();
            this.soundBlasterTabPage = new TabPage();
            this.oplProviderComboBox = new System.Windows.Forms.ComboBox();
            this.oplProviderLabel = new System.Windows.Forms.Label();
            this.dosBoxMixerCheckBox = new System.Windows.Forms.CheckBox();
            this.oplSampleRateComboBox = new System.Windows.Forms.ComboBox();
            this.oplSampleRateLabel = new System.Windows.Forms.Label();
            this.oplEmulationModeComboBox = new System.Windows.Forms.ComboBox();
            this.oplEmulationModeLabel = new System.Windows.Forms.Label();
            this.highDmaComboBox = new System.Windows.Forms.ComboBox();
            this.highDmaLabel = new System.Windows.Forms.Label();
            this.dmaComboBox = new System.Windows.Forms.ComboBox();
            this.dmaLabel = new System.Windows.Forms.Label();
            this.irqComboBox = new System.Windows.Forms.ComboBox();
            this.irqLabel = new System.Windows.Forms.Label();
            this.ioAddressComboBox = new System.Windows.Forms.ComboBox();
            this.ioAddressLabel = new System.Windows.Forms.Label();
            this.soundBlasterTypeComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gravisUltrasoundTabPage = new TabPage();
            this.ultrasoundFolderTextBox = new System.Windows.Forms.TextBox();
            this.ultrasoundFolderLabel = new System.Windows.Forms.Label();
            this.dma2ComboBox = new System.Windows.Forms.ComboBox();
            this.dma2Label = new System.Windows.Forms.Label();
            this.irq1ComboBox = new System.Windows.Forms.ComboBox();
            this.irq1Label = new System.Windows.Forms.Label();
            this.gusIOAddressComboBox = new System.Windows.Forms.ComboBox();
            this.gusIOAddressLabel = new System.Windows.Forms.Label();
            this.gusSampleRateComboBox = new System.Windows.Forms.ComboBox();
            this.gusSampleRateLabel = new System.Windows.Forms.Label();
            this.enableGravisUltrasoundCheckBox = new System.Windows.Forms.CheckBox();
            this.otherTabPage = new TabPage();
            this.enableDisneySoundSourceCheckBox = new System.Windows.Forms.CheckBox();
            this.tandySoundSystemGroupBox = new System.Windows.Forms.GroupBox();
            this.autoRadioButton = new System.Windows.Forms.RadioButton();
            this.onRadioButton = new System.Windows.Forms.RadioButton();
            this.offRadioButton = new System.Windows.Forms.RadioButton();
            this.tandySampleRateComboBox = new System.Windows.Forms.ComboBox();
            this.tandySampleRateLabel = new System.Windows.Forms.Label();
            this.pcSpeakerGroupBox = new System.Windows.Forms.GroupBox();
            this.pcSpeakerSampleRateComboBox = new System.Windows.Forms.ComboBox();
            this.pcSpeakerSampleRateLabel = new System.Windows.Forms.Label();
            this.enablePcSpeakerCheckBox = new System.Windows.Forms.CheckBox();
            this.systemTabPage = new TabPage();
            this.priorityGroupBox = new System.Windows.Forms.GroupBox();
            this.inactivePriorityComboBox = new System.Windows.Forms.ComboBox();
            this.activePriorityComboBox = new System.Windows.Forms.ComboBox();
            this.inactivePriorityLabel = new System.Windows.Forms.Label();
            this.activePriorityLabel = new System.Windows.Forms.Label();
            this.mapperFileBrowseButton = new Unbroken.ValtaLor.Windows.Desktop.FormsControls.CustomButton();
            this.capturesFolderBrowseButton = new Unbroken.ValtaLor.Windows.Desktop.FormsControls.CustomButton();
            this.capturesFolderTextBox = new System.Windows.Forms.TextBox();
            this.capturesFolderLabel = new System.Windows.Forms.Label();
            this.mapperFileTextBox = new System.Windows.Forms.TextBox();
            this.mapperFileLabel = new System.Windows.Forms.Label();
            this.dosTabPage = new TabPage();
            this.autoexecGroupBox = new System.Windows.Forms.GroupBox();
            this.autoexecTextBox = new System.Windows.Forms.TextBox();
            this.ramSupportGroupBox = new System.Windows.Forms.GroupBox();
            this.enableUmbCheckBox = new System.Windows.Forms.CheckBox();
            this.enableEmsCheckBox = new System.Windows.Forms.CheckBox();
            this.enableXmsCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new Unbroken.ValtaLor.Windows.Desktop.FormsControls.CustomButton();
            this.cancelButton = new Unbroken.ValtaLor.Windows.Desktop.FormsControls.CustomButton();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.mainTabControl.SuspendLayout();
            this.emulationTabPage.SuspendLayout();
            this.machineGroupBox.SuspendLayout();
            this.cpuGroupBox.SuspendLayout();
            this.videoTabPage.SuspendLayout();
            this.resolutionGroupBox.SuspendLayout();
            this.renderingGroupBox.SuspendLayout();
            this.frameSkipNumericUpDown.BeginInit();
            this.inputTabPage.SuspendLayout();
            this.inputTabControl.SuspendLayout();
            this.mouseKeyboardTabPage.SuspendLayout();
            this.keyboardGroupBox.SuspendLayout();
            this.mouseGroupBox.SuspendLayout();
            this.sensitivityNumericUpDown.BeginInit();
            this.joystickTabPage.SuspendLayout();
            this.joystickGroupBox.SuspendLayout();
            this.audioTabPage.SuspendLayout();
            this.audioTabControl.SuspendLayout();
            this.mixerTabPage.SuspendLayout();
            this.midiTabPage.SuspendLayout();
            this.soundBlasterTabPage.SuspendLayout();
            this.gravisUltrasoundTabPage.SuspendLayout();
            this.otherTabPage.SuspendLayout();
            this.tandySoundSystemGroupBox.SuspendLayout();
            this.pcSpeakerGroupBox.SuspendLayout();
            this.systemTabPage.SuspendLayout();
            this.priorityGroupBox.SuspendLayout();
            this.dosTabPage.SuspendLayout();
            this.autoexecGroupBox.SuspendLayout();
            this.ramSupportGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTabControl
            // 
            resources.ApplyResources(this.mainTabControl, "mainTabControl");
            this.mainTabControl.Controls.Add(this.emulationTabPage);
            this.mainTabControl.Controls.Add(this.videoTabPage);
            this.mainTabControl.Controls.Add(this.inputTabPage);
            this.mainTabControl.Controls.Add(this.audioTabPage);
            this.mainTabControl.Controls.Add(this.systemTabPage);
            this.mainTabControl.Controls.Add(this.dosTabPage);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedIndex = 0;
            this.mainTabControl.ClientSizeChanged += new System.EventHandler(this.mainTabControl_ClientSizeChanged);
            // 
            // emulationTabPage
            // 
            resources.ApplyResources(this.emulationTabPage, "emulationTabPage");
            this.emulationTabPage.Controls.Add(this.machineGroupBox);
            this.emulationTabPage.Controls.Add(this.cpuGroupBox);
            this.emulationTabPage.Name = "emulationTabPage";
            this.emulationTabPage.UseVisualStyleBackColor = true;
            // 
            // machineGroupBox
            // 
            resources.ApplyResources(this.machineGroupBox, "machineGroupBox");
            this.machineGroupBox.Controls.Add(this.memorySizeComboBox);
            this.machineGroupBox.Controls.Add(this.memorySizeLabel);
            this.machineGroupBox.Controls.Add(this.machineTypeComboBox);
            this.machineGroupBox.Controls.Add(this.machineTypeLabel);
            this.machineGroupBox.Name = "machineGroupBox";
            this.machineGroupBox.TabStop = false;
            // 
            // memorySizeComboBox
            // 
            resources.ApplyResources(this.memorySizeComboBox, "memorySizeComboBox");
            this.memorySizeComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.memorySizeComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.memorySizeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.memorySizeComboBox.FormattingEnabled = true;
            this.memorySizeComboBox.Name = "memorySizeComboBox";
            // 
            // memorySizeLabel
            // 
            resources.ApplyResources(this.memorySizeLabel, "memorySizeLabel");
            this.memorySizeLabel.Name = "memorySizeLabel";
            // 
            // machineTypeComboBox
            // 
            resources.ApplyResources(this.machineTypeComboBox, "machineTypeComboBox");
            this.machineTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.machineTypeComboBox.FormattingEnabled = true;
            this.machineTypeComboBox.Name = "machineTypeComboBox";
            // 
            // machineTypeLabel
            // 
            resources.ApplyResources(this.machineTypeLabel, "machineTypeLabel");
            this.machineTypeLabel.Name = "machineTypeLabel";
            // 
            // cpuGroupBox
            // 
            resources.ApplyResources(this.cpuGroupBox, "cpuGroupBox");
            this.cpuGroupBox.Controls.Add(this.cycleDecreaseComboBox);
            this.cpuGroupBox.Controls.Add(this.cycleIncreaseComboBox);
            this.cpuGroupBox.Controls.Add(this.cycleDecreaseLabel);
            this.cpuGroupBox.Controls.Add(this.cycleIncreaseLabel);
            this.cpuGroupBox.Controls.Add(this.cpuCyclesLabel);
            this.cpuGroupBox.Controls.Add(this.cpuCyclesComboBox);
            this.cpuGroupBox.Controls.Add(this.cpuCoreComboBox);
            this.cpuGroupBox.Controls.Add(this.cpuCoreLabel);
            this.cpuGroupBox.Name = "cpuGroupBox";
            this.cpuGroupBox.TabStop = false;
            // 
            // cycleDecreaseComboBox
            // 
            resources.ApplyResources(this.cycleDecreaseComboBox, "cycleDecreaseComboBox");
            this.cycleDecreaseComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.cycleDecreaseComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cycleDecreaseComboBox.FormattingEnabled = true;
            this.cycleDecreaseComboBox.Items.AddRange(new object[] {
            resources.GetString("cycleDecreaseComboBox.Items"),
            resources.GetString("cycleDecreaseComboBox.Items1"),
            resources.GetString("cycleDecreaseComboBox.Items2"),
            resources.GetString("cycleDecreaseComboBox.Items3"),
            resources.GetString("cycleDecreaseComboBox.Items4"),
            resources.GetString("cycleDecreaseComboBox.Items5"),
            resources.GetString("cycleDecreaseComboBox.Items6"),
            resources.GetString("cycleDecreaseComboBox.Items7"),
            resources.GetString("cycleDecreaseComboBox.Items8"),
            resources.GetString("cycleDecreaseComboBox.Items9"),
            resources.GetString("cycleDecreaseComboBox.Items10"),
            resources.GetString("cycleDecreaseComboBox.Items11"),
            resources.GetString("cycleDecreaseComboBox.Items12"),
            resources.GetString("cycleDecreaseComboBox.Items13"),
            resources.GetString("cycleDecreaseComboBox.Items14"),
            resources.GetString("cycleDecreaseComboBox.Items15"),
            resources.GetString("cycleDecreaseComboBox.Items16"),
            resources.GetString("cycleDecreaseComboBox.Items17"),
            resources.GetString("cycleDecreaseComboBox.Items18")});
            this.cycleDecreaseComboBox.Name = "cycleDecreaseComboBox";
            // 
            // cycleIncreaseComboBox
            // 
            resources.ApplyResources(this.cycleIncreaseComboBox, "cycleIncreaseComboBox");
            this.cycleIncreaseComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.cycleIncreaseComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cycleIncreaseComboBox.FormattingEnabled = true;
            this.cycleIncreaseComboBox.Items.AddRange(new object[] {
            resources.GetString("cycleIncreaseComboBox.Items"),
            resources.GetString("cycleIncreaseComboBox.Items1"),
            resources.GetString("cycleIncreaseComboBox.Items2"),
            resources.GetString("cycleIncreaseComboBox.Items3"),
            resources.GetString("cycleIncreaseComboBox.Items4"),
            resources.GetString("cycleIncreaseComboBox.Items5"),
            resources.GetString("cycleIncreaseComboBox.Items6"),
            resources.GetString("cycleIncreaseComboBox.Items7"),
            resources.GetString("cycleIncreaseComboBox.Items8"),
            resources.GetString("cycleIncreaseComboBox.Items9"),
            resources.GetString("cycleIncreaseComboBox.Items10"),
            resources.GetString("cycleIncreaseComboBox.Items11"),
            resources.GetString("cycleIncreaseComboBox.Items12"),
            resources.GetString("cycleIncreaseComboBox.Items13"),
            resources.GetString("cycleIncreaseComboBox.Items14"),
            resources.GetString("cycleIncreaseComboBox.Items15"),
            resources.GetString("cycleIncreaseComboBox.Items16"),
            resources.GetString("cycleIncreaseComboBox.Items17"),
            resources.GetString("cycleIncreaseComboBox.Items18")});
            this.cycleIncreaseComboBox.Name = "cycleIncreaseComboBox";
            // 
            // cycleDecreaseLabel
            // 
            resources.ApplyResources(this.cycleDecreaseLabel, "cycleDecreaseLabel");
            this.cycleDecreaseLabel.Name = "cycleDecreaseLabel";
            // 
            // cycleIncreaseLabel
            // 
            resources.ApplyResources(this.cycleIncreaseLabel, "cycleIncreaseLabel");
            this.cycleIncreaseLabel.Name = "cycleIncreaseLabel";
            // 
            // cpuCyclesLabel
            // 
            resources.ApplyResources(this.cpuCyclesLabel, "cpuCyclesLabel");
            this.cpuCyclesLabel.Name = "cpuCyclesLabel";
            // 
            // cpuCyclesComboBox
            // 
            resources.ApplyResources(this.cpuCyclesComboBox, "cpuCyclesComboBox");
            this.cpuCyclesComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.cpuCyclesComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cpuCyclesComboBox.FormattingEnabled = true;
            this.cpuCyclesComboBox.Items.AddRange(new object[] {
            resources.GetString("cpuCyclesComboBox.Items"),
            resources.GetString("cpuCyclesComboBox.Items1"),
            resources.GetString("cpuCyclesComboBox.Items2"),
            resources.GetString("cpuCyclesComboBox.Items3"),
            resources.GetString("cpuCyclesComboBox.Items4"),
            resources.GetString("cpuCyclesComboBox.Items5"),
            resources.GetString("cpuCyclesComboBox.Items6"),
            resources.GetString("cpuCyclesComboBox.Items7"),
            resources.GetString("cpuCyclesComboBox.Items8"),
            resources.GetString("cpuCyclesComboBox.Items9"),
            resources.GetString("cpuCyclesComboBox.Items10"),
            resources.GetString("cpuCyclesComboBox.Items11"),
            resources.GetString("cpuCyclesComboBox.Items12"),
            resources.GetString("cpuCyclesComboBox.Items13"),
            resources.GetString("cpuCyclesComboBox.Items14"),
            resources.GetString("cpuCyclesComboBox.Items15"),
            resources.GetString("cpuCyclesComboBox.Items16"),
            resources.GetString("cpuCyclesComboBox.Items17"),
            resources.GetString("cpuCyclesComboBox.Items18"),
            resources.GetString("cpuCyclesComboBox.Items19"),
            resources.GetString("cpuCyclesComboBox.Items20"),
            resources.GetString("cpuCyclesComboBox.Items21"),
            resources.GetString("cpuCyclesComboBox.Items22"),
            resources.GetString("cpuCyclesComboBox.Items23"),
            resources.GetString("cpuCyclesComboBox.Items24"),
            resources.GetString("cpuCyclesComboBox.Items25"),
            resources.GetString("cpuCyclesComboBox.Items26"),
            resources.GetString("cpuCyclesComboBox.Items27"),
            resources.GetString("cpuCyclesComboBox.Items28"),
            resources.GetString("cpuCyclesComboBox.Items29"),
            resources.GetString("cpuCyclesComboBox.Items30"),
            resources.GetString("cpuCyclesComboBox.Items31"),
            resources.GetString("cpuCyclesComboBox.Items32"),
            resources.GetString("cpuCyclesComboBox.Items33"),
            resources.GetString("cpuCyclesComboBox.Items34"),
            resources.GetString("cpuCyclesComboBox.Items35"),
            resources.GetString("cpuCyclesComboBox.Items36"),
            resources.GetString("cpuCyclesComboBox.Items37"),
            resources.GetString("cpuCyclesComboBox.Items38"),
            resources.GetString("cpuCyclesComboBox.Items39"),
            resources.GetString("cpuCyclesComboBox.Items40"),
            resources.GetString("cpuCyclesComboBox.Items41")});
            this.cpuCyclesComboBox.Name = "cpuCyclesComboBox";
            // 
            // cpuCoreComboBox
            // 
            resources.ApplyResources(this.cpuCoreComboBox, "cpuCoreComboBox");
            this.cpuCoreComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cpuCoreComboBox.FormattingEnabled = true;
            this.cpuCoreComboBox.Name = "cpuCoreComboBox";
            // 
            // cpuCoreLabel
            // 
            resources.ApplyResources(this.cpuCoreLabel, "cpuCoreLabel");
            this.cpuCoreLabel.Name = "cpuCoreLabel";
            // 
            // videoTabPage
            // 
            resources.ApplyResources(this.videoTabPage, "videoTabPage");
            this.videoTabPage.Controls.Add(this.resolutionGroupBox);
            this.videoTabPage.Controls.Add(this.renderingGroupBox);
            this.videoTabPage.Controls.Add(this.aspectCorrectionCheckBox);
            this.videoTabPage.Controls.Add(this.fullscreenDoubleBufferingCheckBox);
            this.videoTabPage.Controls.Add(this.startFullscreenCheckBox);
            this.videoTabPage.Name = "videoTabPage";
            this.videoTabPage.UseVisualStyleBackColor = true;
            // 
            // resolutionGroupBox
            // 
            resources.ApplyResources(this.resolutionGroupBox, "resolutionGroupBox");
            this.resolutionGroupBox.Controls.Add(this.windowedComboBox);
            this.resolutionGroupBox.Controls.Add(this.windowedLabel);
            this.resolutionGroupBox.Controls.Add(this.fullscreenComboBox);
            this.resolutionGroupBox.Controls.Add(this.fullscreenLabel);
            this.resolutionGroupBox.Name = "resolutionGroupBox";
            this.resolutionGroupBox.TabStop = false;
            // 
            // windowedComboBox
            // 
            resources.ApplyResources(this.windowedComboBox, "windowedComboBox");
            this.windowedComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.windowedComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.windowedComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.windowedComboBox.FormattingEnabled = true;
            this.windowedComboBox.Items.AddRange(new object[] {
            resources.GetString("windowedComboBox.Items")});
            this.windowedComboBox.Name = "windowedComboBox";
            // 
            // windowedLabel
            // 
            resources.ApplyResources(this.windowedLabel, "windowedLabel");
            this.windowedLabel.Name = "windowedLabel";
            // 
            // fullscreenComboBox
            // 
            resources.ApplyResources(this.fullscreenComboBox, "fullscreenComboBox");
            this.fullscreenComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.fullscreenComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.fullscreenComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.fullscreenComboBox.FormattingEnabled = true;
            this.fullscreenComboBox.Items.AddRange(new object[] {
            resources.GetString("fullscreenComboBox.Items")});
            this.fullscreenComboBox.Name = "fullscreenComboBox";
            // 
            // fullscreenLabel
            // 
            resources.ApplyResources(this.fullscreenLabel, "fullscreenLabel");
            this.fullscreenLabel.Name = "fullscreenLabel";
            // 
            // renderingGroupBox
            // 
            resources.ApplyResources(this.renderingGroupBox, "renderingGroupBox");
            this.renderingGroupBox.Controls.Add(this.scalerMethodComboBox);
            this.renderingGroupBox.Controls.Add(this.scalerMethodLabel);
            this.renderingGroupBox.Controls.Add(this.frameSkipNumericUpDown);
            this.renderingGroupBox.Controls.Add(this.frameSkipLabel);
            this.renderingGroupBox.Controls.Add(this.outputMethodComboBox);
            this.renderingGroupBox.Controls.Add(this.outputMethodLabel);
            this.renderingGroupBox.Name = "renderingGroupBox";
            this.renderingGroupBox.TabStop = false;
            // 
            // scalerMethodComboBox
            // 
            resources.ApplyResources(this.scalerMethodComboBox, "scalerMethodComboBox");
            this.scalerMethodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.scalerMethodComboBox.FormattingEnabled = true;
            this.scalerMethodComboBox.Items.AddRange(new object[] {
            resources.GetString("scalerMethodComboBox.Items"),
            resources.GetString("scalerMethodComboBox.Items1"),
            resources.GetString("scalerMethodComboBox.Items2"),
            resources.GetString("scalerMethodComboBox.Items3"),
            resources.GetString("scalerMethodComboBox.Items4"),
            resources.GetString("scalerMethodComboBox.Items5"),
            resources.GetString("scalerMethodComboBox.Items6"),
            resources.GetString("scalerMethodComboBox.Items7"),
            resources.GetString("scalerMethodComboBox.Items8"),
            resources.GetString("scalerMethodComboBox.Items9"),
            resources.GetString("scalerMethodComboBox.Items10"),
            resources.GetString("scalerMethodComboBox.Items11"),
            resources.GetString("scalerMethodComboBox.Items12")});
            this.scalerMethodComboBox.Name = "scalerMethodComboBox";
            // 
            // scalerMethodLabel
            // 
            resources.ApplyResources(this.scalerMethodLabel, "scalerMethodLabel");
            this.scalerMethodLabel.Name = "scalerMethodLabel";
            // 
            // frameSkipNumericUpDown
            // 
            resources.ApplyResources(this.frameSkipNumericUpDown, "frameSkipNumericUpDown");
            this.frameSkipNumericUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.frameSkipNumericUpDown.Name = "frameSkipNumericUpDown";
            // 
            // frameSkipLabel
            // 
            resources.ApplyResources(this.frameSkipLabel, "frameSkipLabel");
            this.frameSkipLabel.Name = "frameSkipLabel";
            // 
            // outputMethodComboBox
            // 
            resources.ApplyResources(this.outputMethodComboBox, "outputMethodComboBox");
            this.outputMethodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.outputMethodComboBox.FormattingEnabled = true;
            this.outputMethodComboBox.Items.AddRange(new object[] {
            resources.GetString("outputMethodComboBox.Items"),
            resources.GetString("outputMethodComboBox.Items1"),
            resources.GetString("outputMethodComboBox.Items2"),
            resources.GetString("outputMethodComboBox.Items3"),
            resources.GetString("outputMethodComboBox.Items4")});
            this.outputMethodComboBox.Name = "outputMethodComboBox";
            // 
            // outputMethodLabel
            // 
            resources.ApplyResources(this.outputMethodLabel, "outputMethodLabel");
            this.outputMethodLabel.Name = "outputMethodLabel";
            // 
            // aspectCorrectionCheckBox
            // 
            resources.ApplyResources(this.aspectCorrectionCheckBox, "aspectCorrectionCheckBox");
            this.aspectCorrectionCheckBox.Name = "aspectCorrectionCheckBox";
            this.aspectCorrectionCheckBox.UseVisualStyleBackColor = true;
            // 
            // fullscreenDoubleBufferingCheckBox
            // 
            resources.ApplyResources(this.fullscreenDoubleBufferingCheckBox, "fullscreenDoubleBufferingCheckBox");
            this.fullscreenDoubleBufferingCheckBox.Name = "fullscreenDoubleBufferingCheckBox";
            this.fullscreenDoubleBufferingCheckBox.UseVisualStyleBackColor = true;
            // 
            // startFullscreenCheckBox
            // 
            resources.ApplyResources(this.startFullscreenCheckBox, "startFullscreenCheckBox");
            this.startFullscreenCheckBox.Name = "startFullscreenCheckBox";
            this.startFullscreenCheckBox.UseVisualStyleBackColor = true;
            // 
            // inputTabPage
            // 
            resources.ApplyResources(this.inputTabPage, "inputTabPage");
            this.inputTabPage.Controls.Add(this.inputTabControl);
            this.inputTabPage.Name = "inputTabPage";
            this.inputTabPage.UseVisualStyleBackColor = true;
            // 
            // inputTabControl
            // 
            resources.ApplyResources(this.inputTabControl, "inputTabControl");
            this.inputTabControl.Controls.Add(this.mouseKeyboardTabPage);
            this.inputTabControl.Controls.Add(this.joystickTabPage);
            this.inputTabControl.Name = "inputTabControl";
            this.inputTabControl.SelectedIndex = 0;
            this.inputTabControl.ClientSizeChanged += new System.EventHandler(this.mainTabControl_ClientSizeChanged);
            // 
            // mouseKeyboardTabPage
            // 
            resources.ApplyResources(this.mouseKeyboardTabPage, "mouseKeyboardTabPage");
            this.mouseKeyboardTabPage.Controls.Add(this.keyboardGroupBox);
            this.mouseKeyboardTabPage.Controls.Add(this.mouseGroupBox);
            this.mouseKeyboardTabPage.Name = "mouseKeyboardTabPage";
            this.mouseKeyboardTabPage.UseVisualStyleBackColor = true;
            // 
            // keyboardGroupBox
            // 
            resources.ApplyResources(this.keyboardGroupBox, "keyboardGroupBox");
            this.keyboardGroupBox.Controls.Add(this.layoutComboBox);
            this.keyboardGroupBox.Controls.Add(this.layoutLabel);
            this.keyboardGroupBox.Controls.Add(this.useScanCodesCheckBox);
            this.keyboardGroupBox.Name = "keyboardGroupBox";
            this.keyboardGroupBox.TabStop = false;
            // 
            // layoutComboBox
            // 
            resources.ApplyResources(this.layoutComboBox, "layoutComboBox");
            this.layoutComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.layoutComboBox.FormattingEnabled = true;
            this.layoutComboBox.Name = "layoutComboBox";
            // 
            // layoutLabel
            // 
            resources.ApplyResources(this.layoutLabel, "layoutLabel");
            this.layoutLabel.Name = "layoutLabel";
            // 
            // useScanCodesCheckBox
            // 
            resources.ApplyResources(this.useScanCodesCheckBox, "useScanCodesCheckBox");
            this.useScanCodesCheckBox.Name = "useScanCodesCheckBox";
            this.useScanCodesCheckBox.UseVisualStyleBackColor = true;
            // 
            // mouseGroupBox
            // 
            resources.ApplyResources(this.mouseGroupBox, "mouseGroupBox");
            this.mouseGroupBox.Controls.Add(this.sensitivityLabel);
            this.mouseGroupBox.Controls.Add(this.sensitivityNumericUpDown);
            this.mouseGroupBox.Controls.Add(this.lockMouseCheckBox);
            this.mouseGroupBox.Name = "mouseGroupBox";
            this.mouseGroupBox.TabStop = false;
            // 
            // sensitivityLabel
            // 
            resources.ApplyResources(this.sensitivityLabel, "sensitivityLabel");
            this.sensitivityLabel.Name = "sensitivityLabel";
            // 
            // sensitivityNumericUpDown
            // 
            resources.ApplyResources(this.sensitivityNumericUpDown, "sensitivityNumericUpDown");
            this.sensitivityNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.sensitivityNumericUpDown.Name = "sensitivityNumericUpDown";
            this.sensitivityNumericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // lockMouseCheckBox
            // 
            resources.ApplyResources(this.lockMouseCheckBox, "lockMouseCheckBox");
            this.lockMouseCheckBox.Checked = true;
            this.lockMouseCheckBox.CheckState = CheckState.Checked;
            this.lockMouseCheckBox.Name = "lockMouseCheckBox";
            this.lockMouseCheckBox.UseVisualStyleBackColor = true;
            // 
            // joystickTabPage
            // 
            resources.ApplyResources(this.joystickTabPage, "joystickTabPage");
            this.joystickTabPage.Controls.Add(this.joystickGroupBox);
            this.joystickTabPage.Name = "joystickTabPage";
            this.joystickTabPage.UseVisualStyleBackColor = true;
            // 
            // joystickGroupBox
            // 
            resources.ApplyResources(this.joystickGroupBox, "joystickGroupBox");
            this.joystickGroupBox.Controls.Add(this.buttonWrappingCheckBox);
            this.joystickGroupBox.Controls.Add(this.swapAxesCheckBox);
            this.joystickGroupBox.Controls.Add(this.autofireCheckBox);
            this.joystickGroupBox.Controls.Add(this.timedCheckBox);
            this.joystickGroupBox.Controls.Add(this.joystickTypeComboBox);
            this.joystickGroupBox.Controls.Add(this.joystickTypeLabel);
            this.joystickGroupBox.Name = "joystickGroupBox";
            this.joystickGroupBox.TabStop = false;
            // 
            // buttonWrappingCheckBox
            // 
            resources.ApplyResources(this.buttonWrappingCheckBox, "buttonWrappingCheckBox");
            this.buttonWrappingCheckBox.Name = "buttonWrappingCheckBox";
            this.buttonWrappingCheckBox.UseVisualStyleBackColor = true;
            // 
            // swapAxesCheckBox
            // 
            resources.ApplyResources(this.swapAxesCheckBox, "swapAxesCheckBox");
            this.swapAxesCheckBox.Name = "swapAxesCheckBox";
            this.swapAxesCheckBox.UseVisualStyleBackColor = true;
            // 
            // autofireCheckBox
            // 
            resources.ApplyResources(this.autofireCheckBox, "autofireCheckBox");
            this.autofireCheckBox.Name = "autofireCheckBox";
            this.autofireCheckBox.UseVisualStyleBackColor = true;
            // 
            // timedCheckBox
            // 
            resources.ApplyResources(this.timedCheckBox, "timedCheckBox");
            this.timedCheckBox.Name = "timedCheckBox";
            this.timedCheckBox.UseVisualStyleBackColor = true;
            // 
            // joystickTypeComboBox
            // 
            resources.ApplyResources(this.joystickTypeComboBox, "joystickTypeComboBox");
            this.joystickTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.joystickTypeComboBox.FormattingEnabled = true;
            this.joystickTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("joystickTypeComboBox.Items"),
            resources.GetString("joystickTypeComboBox.Items1"),
            resources.GetString("joystickTypeComboBox.Items2"),
            resources.GetString("joystickTypeComboBox.Items3"),
            resources.GetString("joystickTypeComboBox.Items4"),
            resources.GetString("joystickTypeComboBox.Items5"),
            resources.GetString("joystickTypeComboBox.Items6")});
            this.joystickTypeComboBox.Name = "joystickTypeComboBox";
            // 
            // joystickTypeLabel
            // 
            resources.ApplyResources(this.joystickTypeLabel, "joystickTypeLabel");
            this.joystickTypeLabel.Name = "joystickTypeLabel";
            // 
            // audioTabPage
            // 
            resources.ApplyResources(this.audioTabPage, "audioTabPage");
            this.audioTabPage.Controls.Add(this.audioTabControl);
            this.audioTabPage.Name = "audioTabPage";
            this.audioTabPage.UseVisualStyleBackColor = true;
            // 
            // audioTabControl
            // 
            resources.ApplyResources(this.audioTabControl, "audioTabControl");
            this.audioTabControl.Controls.Add(this.mixerTabPage);
            this.audioTabControl.Controls.Add(this.midiTabPage);
            this.audioTabControl.Controls.Add(this.soundBlasterTabPage);
            this.audioTabControl.Controls.Add(this.gravisUltrasoundTabPage);
            this.audioTabControl.Controls.Add(this.otherTabPage);
            this.audioTabControl.Name = "audioTabControl";
            this.audioTabControl.SelectedIndex = 0;
            this.audioTabControl.ClientSizeChanged += new System.EventHandler(this.mainTabControl_ClientSizeChanged);
            // 
            // mixerTabPage
            // 
            resources.ApplyResources(this.mixerTabPage, "mixerTabPage");
            this.mixerTabPage.Controls.Add(this.prebufferComboBox);
            this.mixerTabPage.Controls.Add(this.prebufferLabel);
            this.mixerTabPage.Controls.Add(this.blockSizeComboBox);
            this.mixerTabPage.Controls.Add(this.blockSizeLabel);
            this.mixerTabPage.Controls.Add(this.sampleRateComboBox);
            this.mixerTabPage.Controls.Add(this.sampleRateLabel);
            this.mixerTabPage.Controls.Add(this.muteAllSoundsCheckBox);
            this.mixerTabPage.Name = "mixerTabPage";
            this.mixerTabPage.UseVisualStyleBackColor = true;
            // 
            // prebufferComboBox
            // 
            resources.ApplyResources(this.prebufferComboBox, "prebufferComboBox");
            this.prebufferComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.prebufferComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.prebufferComboBox.FormattingEnabled = true;
            this.prebufferComboBox.Items.AddRange(new object[] {
            resources.GetString("prebufferComboBox.Items"),
            resources.GetString("prebufferComboBox.Items1"),
            resources.GetString("prebufferComboBox.Items2"),
            resources.GetString("prebufferComboBox.Items3"),
            resources.GetString("prebufferComboBox.Items4"),
            resources.GetString("prebufferComboBox.Items5"),
            resources.GetString("prebufferComboBox.Items6"),
            resources.GetString("prebufferComboBox.Items7"),
            resources.GetString("prebufferComboBox.Items8"),
            resources.GetString("prebufferComboBox.Items9")});
            this.prebufferComboBox.Name = "prebufferComboBox";
            // 
            // prebufferLabel
            // 
            resources.ApplyResources(this.prebufferLabel, "prebufferLabel");
            this.prebufferLabel.Name = "prebufferLabel";
            // 
            // blockSizeComboBox
            // 
            resources.ApplyResources(this.blockSizeComboBox, "blockSizeComboBox");
            this.blockSizeComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            this.blockSizeComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.blockSizeComboBox.FormattingEnabled = true;
            this.blockSizeComboBox.Items.AddRange(new object[] {
            resources.GetString("blockSizeComboBox.Items"),
            resources.GetString("blockSizeComboBox.Items1"),
            resources.GetString("blockSizeComboBox.Items2"),
            resources.GetString("blockSizeComboBox.Items3"),
            resources.GetString("blockSizeComboBox.Items4"),
            resources.GetString("blockSizeComboBox.Items5"),
            resources.GetString("blockSizeComboBox.Items6")});
            this.blockSizeComboBox.Name = "blockSizeComboBox";
            // 
            // blockSizeLabel
            // 
            resources.ApplyResources(this.blockSizeLabel, "blockSizeLabel");
            this.blockSizeLabel.Name = "blockSizeLabel";
            // 
            // sampleRateComboBox
            // 
            resources.ApplyResources(this.sampleRateComboBox, "sampleRateComboBox");
            this.sampleRateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.sampleRateComboBox.FormattingEnabled = true;
            this.sampleRateComboBox.Items.AddRange(new object[] {
            resources.GetString("sampleRateComboBox.Items"),
            resources.GetString("sampleRateComboBox.Items1"),
            resources.GetString("sampleRateComboBox.Items2"),
            resources.GetString("sampleRateComboBox.Items3"),
            resources.GetString("sampleRateComboBox.Items4")});
            this.sampleRateComboBox.Name = "sampleRateComboBox";
            // 
            // sampleRateLabel
            // 
            resources.ApplyResources(this.sampleRateLabel, "sampleRateLabel");
            this.sampleRateLabel.Name = "sampleRateLabel";
            // 
            // muteAllSoundsCheckBox
            // 
            resources.ApplyResources(this.muteAllSoundsCheckBox, "muteAllSoundsCheckBox");
            this.muteAllSoundsCheckBox.Name = "muteAllSoundsCheckBox";
            this.muteAllSoundsCheckBox.UseVisualStyleBackColor = true;
            // 
            // midiTabPage
            // 
            resources.ApplyResources(this.midiTabPage, "midiTabPage");
            this.midiTabPage.Controls.Add(this.midiConfigurationTextBox);
            this.midiTabPage.Controls.Add(this.midiConfigurationLabel);
            this.midiTabPage.Controls.Add(this.midiOutputDeviceComboBox);
            this.midiTabPage.Controls.Add(this.midiOutputDeviceLabel);
            this.midiTabPage.Controls.Add(this.mpu401TypeComboBox);
            this.midiTabPage.Controls.Add(this.mpu401TypeLabel);
            this.midiTabPage.Name = "midiTabPage";
            this.midiTabPage.UseVisualStyleBackColor = true;
            // 
            // midiConfigurationTextBox
            // 
            resources.ApplyResources(this.midiConfigurationTextBox, "midiConfigurationTextBox");
            this.midiConfigurationTextBox.Name = "midiConfigurationTextBox";
            // 
            // midiConfigurationLabel
            // 
            resources.ApplyResources(this.midiConfigurationLabel, "midiConfigurationLabel");
            this.midiConfigurationLabel.Name = "midiConfigurationLabel";
            // 
            // midiOutputDeviceComboBox
            // 
            resources.ApplyResources(this.midiOutputDeviceComboBox, "midiOutputDeviceComboBox");
            this.midiOutputDeviceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.midiOutputDeviceComboBox.FormattingEnabled = true;
            this.midiOutputDeviceComboBox.Items.AddRange(new object[] {
            resources.GetString("midiOutputDeviceComboBox.Items"),
            resources.GetString("midiOutputDeviceComboBox.Items1"),
            resources.GetString("midiOutputDeviceComboBox.Items2"),
            resources.GetString("midiOutputDeviceComboBox.Items3"),
            resources.GetString("midiOutputDeviceComboBox.Items4"),
            resources.GetString("midiOutputDeviceComboBox.Items5")});
            this.midiOutputDeviceComboBox.Name = "midiOutputDeviceComboBox";
            // 
            // midiOutputDeviceLabel
            // 
            resources.ApplyResources(this.midiOutputDeviceLabel, "midiOutputDeviceLabel");
            this.midiOutputDeviceLabel.Name = "midiOutputDeviceLabel";
            // 
            // mpu401TypeComboBox
            // 
            resources.ApplyResources(this.mpu401TypeComboBox, "mpu401TypeComboBox");
            this.mpu401TypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mpu401TypeComboBox.FormattingEnabled = true;
            this.mpu401TypeComboBox.Items.AddRange(new object[] {
            resources.GetString("mpu401TypeComboBox.Items"),
            resources.GetString("mpu401TypeComboBox.Items1"),
            resources.GetString("mpu401TypeComboBox.Items2")});
            this.mpu401TypeComboBox.Name = "mpu401TypeComboBox";
            // 
            // mpu401TypeLabel
            // 
            resources.ApplyResources(this.mpu401TypeLabel, "mpu401TypeLabel");
            this.mpu401TypeLabel.Name = "mpu401TypeLabel";
            // 
            // soundBlasterTabPage
            // 
            resources.ApplyResources(this.soundBlasterTabPage, "soundBlasterTabPage");
            this.soundBlasterTabPage.Controls.Add(this.oplProviderComboBox);
            this.soundBlasterTabPage.Controls.Add(this.oplProviderLabel);
            this.soundBlasterTabPage.Controls.Add(this.dosBoxMixerCheckBox);
            this.soundBlasterTabPage.Controls.Add(this.oplSampleRateComboBox);
            this.soundBlasterTabPage.Controls.Add(this.oplSampleRateLabel);
            this.soundBlasterTabPage.Controls.Add(this.oplEmulationModeComboBox);
            this.soundBlasterTabPage.Controls.Add(this.oplEmulationModeLabel);
            this.soundBlasterTabPage.Controls.Add(this.highDmaComboBox);
            this.soundBlasterTabPage.Controls.Add(this.highDmaLabel);
            this.soundBlasterTabPage.Controls.Add(this.dmaComboBox);
            this.soundBlasterTabPage.Controls.Add(this.dmaLabel);
            this.soundBlasterTabPage.Controls.Add(this.irqComboBox);
            this.soundBlasterTabPage.Controls.Add(this.irqLabel);
            this.soundBlasterTabPage.Controls.Add(this.ioAddressComboBox);
            this.soundBlasterTabPage.Controls.Add(this.ioAddressLabel);
            this.soundBlasterTabPage.Controls.Add(this.soundBlasterTypeComboBox);
            this.soundBlasterTabPage.Controls.Add(this.label1);
            this.soundBlasterTabPage.Name = "soundBlasterTabPage";
            this.soundBlasterTabPage.UseVisualStyleBackColor = true;
            // 
            // oplProviderComboBox
            // 
            resources.ApplyResources(this.oplProviderComboBox, "oplProviderComboBox");
            this.oplProviderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.oplProviderComboBox.FormattingEnabled = true;
            this.oplProviderComboBox.Name = "oplProviderComboBox";
            // 
            // oplProviderLabel
            // 
            resources.ApplyResources(this.oplProviderLabel, "oplProviderLabel");
            this.oplProviderLabel.Name = "oplProviderLabel";
            // 
            // dosBoxMixerCheckBox
            // 
            resources.ApplyResources(this.dosBoxMixerCheckBox, "dosBoxMixerCheckBox");
            this.dosBoxMixerCheckBox.Name = "dosBoxMixerCheckBox";
            this.dosBoxMixerCheckBox.UseVisualStyleBackColor = true;
            // 
            // oplSampleRateComboBox
            // 
            resources.ApplyResources(this.oplSampleRateComboBox, "oplSampleRateComboBox");
            this.oplSampleRateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.oplSampleRateComboBox.FormattingEnabled = true;
            this.oplSampleRateComboBox.Items.AddRange(new object[] {
            resources.GetString("oplSampleRateComboBox.Items"),
            resources.GetString("oplSampleRateComboBox.Items1"),
            resources.GetString("oplSampleRateComboBox.Items2"),
            resources.GetString("oplSampleRateComboBox.Items3"),
            resources.GetString("oplSampleRateComboBox.Items4")});
            this.oplSampleRateComboBox.Name = "oplSampleRateComboBox";
            // 
            // oplSampleRateLabel
            // 
            resources.ApplyResources(this.oplSampleRateLabel, "oplSampleRateLabel");
            this.oplSampleRateLabel.Name = "oplSampleRateLabel";
            // 
            // oplEmulationModeComboBox
            // 
            resources.ApplyResources(this.oplEmulationModeComboBox, "oplEmulationModeComboBox");
            this.oplEmulationModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.oplEmulationModeComboBox.FormattingEnabled = true;
            this.oplEmulationModeComboBox.Items.AddRange(new object[] {
            resources.GetString("oplEmulationModeComboBox.Items"),
            resources.GetString("oplEmulationModeComboBox.Items1"),
            resources.GetString("oplEmulationModeComboBox.Items2"),
            resources.GetString("oplEmulationModeComboBox.Items3"),
            resources.GetString("oplEmulationModeComboBox.Items4")});
            this.oplEmulationModeComboBox.Name = "oplEmulationModeComboBox";
            // 
            // oplEmulationModeLabel
            // 
            resources.ApplyResources(this.oplEmulationModeLabel, "oplEmulationModeLabel");
            this.oplEmulationModeLabel.Name = "oplEmulationModeLabel";
            // 
            // highDmaComboBox
            // 
            resources.ApplyResources(this.highDmaComboBox, "highDmaComboBox");
            this.highDmaComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.highDmaComboBox.FormattingEnabled = true;
            this.highDmaComboBox.Items.AddRange(new object[] {
            resources.GetString("highDmaComboBox.Items"),
            resources.GetString("highDmaComboBox.Items1"),
            resources.GetString("highDmaComboBox.Items2")});
            this.highDmaComboBox.Name = "highDmaComboBox";
            // 
            // highDmaLabel
            // 
            resources.ApplyResources(this.highDmaLabel, "highDmaLabel");
            this.highDmaLabel.Name = "highDmaLabel";
            // 
            // dmaComboBox
            // 
            resources.ApplyResources(this.dmaComboBox, "dmaComboBox");
            this.dmaComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.dmaComboBox.FormattingEnabled = true;
            this.dmaComboBox.Items.AddRange(new object[] {
            resources.GetString("dmaComboBox.Items"),
            resources.GetString("dmaComboBox.Items1"),
            resources.GetString("dmaComboBox.Items2")});
            this.dmaComboBox.Name = "dmaComboBox";
            // 
            // dmaLabel
            // 
            resources.ApplyResources(this.dmaLabel, "dmaLabel");
            this.dmaLabel.Name = "dmaLabel";
            // 
            // irqComboBox
            // 
            resources.ApplyResources(this.irqComboBox, "irqComboBox");
            this.irqComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.irqComboBox.FormattingEnabled = true;
            this.irqComboBox.Items.AddRange(new object[] {
            resources.GetString("irqComboBox.Items"),
            resources.GetString("irqComboBox.Items1"),
            resources.GetString("irqComboBox.Items2"),
            resources.GetString("irqComboBox.Items3"),
            resources.GetString("irqComboBox.Items4")});
            this.irqComboBox.Name = "irqComboBox";
            // 
            // irqLabel
            // 
            resources.ApplyResources(this.irqLabel, "irqLabel");
            this.irqLabel.Name = "irqLabel";
            // 
            // ioAddressComboBox
            // 
            resources.ApplyResources(this.ioAddressComboBox, "ioAddressComboBox");
            this.ioAddressComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ioAddressComboBox.FormattingEnabled = true;
            this.ioAddressComboBox.Items.AddRange(new object[] {
            resources.GetString("ioAddressComboBox.Items"),
            resources.GetString("ioAddressComboBox.Items1"),
            resources.GetString("ioAddressComboBox.Items2"),
            resources.GetString("ioAddressComboBox.Items3"),
            resources.GetString("ioAddressComboBox.Items4")});
            this.ioAddressComboBox.Name = "ioAddressComboBox";
            // 
            // ioAddressLabel
            // 
            resources.ApplyResources(this.ioAddressLabel, "ioAddressLabel");
            this.ioAddressLabel.Name = "ioAddressLabel";
            // 
            // soundBlasterTypeComboBox
            // 
            resources.ApplyResources(this.soundBlasterTypeComboBox, "soundBlasterTypeComboBox");
            this.soundBlasterTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.soundBlasterTypeComboBox.FormattingEnabled = true;
            this.soundBlasterTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("soundBlasterTypeComboBox.Items"),
            resources.GetString("soundBlasterTypeComboBox.Items1"),
            resources.GetString("soundBlasterTypeComboBox.Items2"),
            resources.GetString("soundBlasterTypeComboBox.Items3"),
            resources.GetString("soundBlasterTypeComboBox.Items4"),
            resources.GetString("soundBlasterTypeComboBox.Items5")});
            this.soundBlasterTypeComboBox.Name = "soundBlasterTypeComboBox";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // gravisUltrasoundTabPage
            // 
            resources.ApplyResources(this.gravisUltrasoundTabPage, "gravisUltrasoundTabPage");
            this.gravisUltrasoundTabPage.Controls.Add(this.ultrasoundFolderTextBox);
            this.gravisUltrasoundTabPage.Controls.Add(this.ultrasoundFolderLabel);
            this.gravisUltrasoundTabPage.Controls.Add(this.dma2ComboBox);
            this.gravisUltrasoundTabPage.Controls.Add(this.dma2Label);
            this.gravisUltrasoundTabPage.Controls.Add(this.irq1ComboBox);
            this.gravisUltrasoundTabPage.Controls.Add(this.irq1Label);
            this.gravisUltrasoundTabPage.Controls.Add(this.gusIOAddressComboBox);
            this.gravisUltrasoundTabPage.Controls.Add(this.gusIOAddressLabel);
            this.gravisUltrasoundTabPage.Controls.Add(this.gusSampleRateComboBox);
            this.gravisUltrasoundTabPage.Controls.Add(this.gusSampleRateLabel);
            this.gravisUltrasoundTabPage.Controls.Add(this.enableGravisUltrasoundCheckBox);
            this.gravisUltrasoundTabPage.Name = "gravisUltrasoundTabPage";
            this.gravisUltrasoundTabPage.UseVisualStyleBackColor = true;
            // 
            // ultrasoundFolderTextBox
            // 
            resources.ApplyResources(this.ultrasoundFolderTextBox, "ultrasoundFolderTextBox");
            this.ultrasoundFolderTextBox.Name = "ultrasoundFolderTextBox";
            // 
            // ultrasoundFolderLabel
            // 
            resources.ApplyResources(this.ultrasoundFolderLabel, "ultrasoundFolderLabel");
            this.ultrasoundFolderLabel.Name = "ultrasoundFolderLabel";
            // 
            // dma2ComboBox
            // 
            resources.ApplyResources(this.dma2ComboBox, "dma2ComboBox");
            this.dma2ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.dma2ComboBox.FormattingEnabled = true;
            this.dma2ComboBox.Items.AddRange(new object[] {
            resources.GetString("dma2ComboBox.Items"),
            resources.GetString("dma2ComboBox.Items1"),
            resources.GetString("dma2ComboBox.Items2")});
            this.dma2ComboBox.Name = "dma2ComboBox";
            // 
            // dma2Label
            // 
            resources.ApplyResources(this.dma2Label, "dma2Label");
            this.dma2Label.Name = "dma2Label";
            // 
            // irq1ComboBox
            // 
            resources.ApplyResources(this.irq1ComboBox, "irq1ComboBox");
            this.irq1ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.irq1ComboBox.FormattingEnabled = true;
            this.irq1ComboBox.Items.AddRange(new object[] {
            resources.GetString("irq1ComboBox.Items"),
            resources.GetString("irq1ComboBox.Items1"),
            resources.GetString("irq1ComboBox.Items2"),
            resources.GetString("irq1ComboBox.Items3"),
            resources.GetString("irq1ComboBox.Items4")});
            this.irq1ComboBox.Name = "irq1ComboBox";
            // 
            // irq1Label
            // 
            resources.ApplyResources(this.irq1Label, "irq1Label");
            this.irq1Label.Name = "irq1Label";
            // 
            // gusIOAddressComboBox
            // 
            resources.ApplyResources(this.gusIOAddressComboBox, "gusIOAddressComboBox");
            this.gusIOAddressComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gusIOAddressComboBox.FormattingEnabled = true;
            this.gusIOAddressComboBox.Items.AddRange(new object[] {
            resources.GetString("gusIOAddressComboBox.Items"),
            resources.GetString("gusIOAddressComboBox.Items1"),
            resources.GetString("gusIOAddressComboBox.Items2"),
            resources.GetString("gusIOAddressComboBox.Items3"),
            resources.GetString("gusIOAddressComboBox.Items4")});
            this.gusIOAddressComboBox.Name = "gusIOAddressComboBox";
            // 
            // gusIOAddressLabel
            // 
            resources.ApplyResources(this.gusIOAddressLabel, "gusIOAddressLabel");
            this.gusIOAddressLabel.Name = "gusIOAddressLabel";
            // 
            // gusSampleRateComboBox
            // 
            resources.ApplyResources(this.gusSampleRateComboBox, "gusSampleRateComboBox");
            this.gusSampleRateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gusSampleRateComboBox.FormattingEnabled = true;
            this.gusSampleRateComboBox.Items.AddRange(new object[] {
            resources.GetString("gusSampleRateComboBox.Items"),
            resources.GetString("gusSampleRateComboBox.Items1"),
            resources.GetString("gusSampleRateComboBox.Items2"),
            resources.GetString("gusSampleRateComboBox.Items3"),
            resources.GetString("gusSampleRateComboBox.Items4")});
            this.gusSampleRateComboBox.Name = "gusSampleRateComboBox";
            // 
            // gusSampleRateLabel
            // 
            resources.ApplyResources(this.gusSampleRateLabel, "gusSampleRateLabel");
            this.gusSampleRateLabel.Name = "gusSampleRateLabel";
            // 
            // enableGravisUltrasoundCheckBox
            // 
            resources.ApplyResources(this.enableGravisUltrasoundCheckBox, "enableGravisUltrasoundCheckBox");
            this.enableGravisUltrasoundCheckBox.Name = "enableGravisUltrasoundCheckBox";
            this.enableGravisUltrasoundCheckBox.UseVisualStyleBackColor = true;
            // 
            // otherTabPage
            // 
            resources.ApplyResources(this.otherTabPage, "otherTabPage");
            this.otherTabPage.Controls.Add(this.enableDisneySoundSourceCheckBox);
            this.otherTabPage.Controls.Add(this.tandySoundSystemGroupBox);
            this.otherTabPage.Controls.Add(this.pcSpeakerGroupBox);
            this.otherTabPage.Name = "otherTabPage";
            this.otherTabPage.UseVisualStyleBackColor = true;
            // 
            // enableDisneySoundSourceCheckBox
            // 
            resources.ApplyResources(this.enableDisneySoundSourceCheckBox, "enableDisneySoundSourceCheckBox");
            this.enableDisneySoundSourceCheckBox.Name = "enableDisneySoundSourceCheckBox";
            this.enableDisneySoundSourceCheckBox.UseVisualStyleBackColor = true;
            // 
            // tandySoundSystemGroupBox
            // 
            resources.ApplyResources(this.tandySoundSystemGroupBox, "tandySoundSystemGroupBox");
            this.tandySoundSystemGroupBox.Controls.Add(this.autoRadioButton);
            this.tandySoundSystemGroupBox.Controls.Add(this.onRadioButton);
            this.tandySoundSystemGroupBox.Controls.Add(this.offRadioButton);
            this.tandySoundSystemGroupBox.Controls.Add(this.tandySampleRateComboBox);
            this.tandySoundSystemGroupBox.Controls.Add(this.tandySampleRateLabel);
            this.tandySoundSystemGroupBox.Name = "tandySoundSystemGroupBox";
            this.tandySoundSystemGroupBox.TabStop = false;
            // 
            // autoRadioButton
            // 
            resources.ApplyResources(this.autoRadioButton, "autoRadioButton");
            this.autoRadioButton.Checked = true;
            this.autoRadioButton.Name = "autoRadioButton";
            this.autoRadioButton.TabStop = true;
            this.autoRadioButton.Tag = "auto";
            this.autoRadioButton.UseVisualStyleBackColor = true;
            // 
            // onRadioButton
            // 
            resources.ApplyResources(this.onRadioButton, "onRadioButton");
            this.onRadioButton.Name = "onRadioButton";
            this.onRadioButton.Tag = "on";
            this.onRadioButton.UseVisualStyleBackColor = true;
            // 
            // offRadioButton
            // 
            resources.ApplyResources(this.offRadioButton, "offRadioButton");
            this.offRadioButton.Name = "offRadioButton";
            this.offRadioButton.Tag = "off";
            this.offRadioButton.UseVisualStyleBackColor = true;
            // 
            // tandySampleRateComboBox
            // 
            resources.ApplyResources(this.tandySampleRateComboBox, "tandySampleRateComboBox");
            this.tandySampleRateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.tandySampleRateComboBox.FormattingEnabled = true;
            this.tandySampleRateComboBox.Items.AddRange(new object[] {
            resources.GetString("tandySampleRateComboBox.Items"),
            resources.GetString("tandySampleRateComboBox.Items1"),
            resources.GetString("tandySampleRateComboBox.Items2"),
            resources.GetString("tandySampleRateComboBox.Items3"),
            resources.GetString("tandySampleRateComboBox.Items4")});
            this.tandySampleRateComboBox.Name = "tandySampleRateComboBox";
            // 
            // tandySampleRateLabel
            // 
            resources.ApplyResources(this.tandySampleRateLabel, "tandySampleRateLabel");
            this.tandySampleRateLabel.Name = "tandySampleRateLabel";
            // 
            // pcSpeakerGroupBox
            // 
            resources.ApplyResources(this.pcSpeakerGroupBox, "pcSpeakerGroupBox");
            this.pcSpeakerGroupBox.Controls.Add(this.pcSpeakerSampleRateComboBox);
            this.pcSpeakerGroupBox.Controls.Add(this.pcSpeakerSampleRateLabel);
            this.pcSpeakerGroupBox.Controls.Add(this.enablePcSpeakerCheckBox);
            this.pcSpeakerGroupBox.Name = "pcSpeakerGroupBox";
            this.pcSpeakerGroupBox.TabStop = false;
            // 
            // pcSpeakerSampleRateComboBox
            // 
            resources.ApplyResources(this.pcSpeakerSampleRateComboBox, "pcSpeakerSampleRateComboBox");
            this.pcSpeakerSampleRateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.pcSpeakerSampleRateComboBox.FormattingEnabled = true;
            this.pcSpeakerSampleRateComboBox.Items.AddRange(new object[] {
            resources.GetString("pcSpeakerSampleRateComboBox.Items"),
            resources.GetString("pcSpeakerSampleRateComboBox.Items1"),
            resources.GetString("pcSpeakerSampleRateComboBox.Items2"),
            resources.GetString("pcSpeakerSampleRateComboBox.Items3"),
            resources.GetString("pcSpeakerSampleRateComboBox.Items4")});
            this.pcSpeakerSampleRateComboBox.Name = "pcSpeakerSampleRateComboBox";
            // 
            // pcSpeakerSampleRateLabel
            // 
            resources.ApplyResources(this.pcSpeakerSampleRateLabel, "pcSpeakerSampleRateLabel");
            this.pcSpeakerSampleRateLabel.Name = "pcSpeakerSampleRateLabel";
            // 
            // enablePcSpeakerCheckBox
            // 
            resources.ApplyResources(this.enablePcSpeakerCheckBox, "enablePcSpeakerCheckBox");
            this.enablePcSpeakerCheckBox.Name = "enablePcSpeakerCheckBox";
            this.enablePcSpeakerCheckBox.UseVisualStyleBackColor = true;
            // 
            // systemTabPage
            // 
            resources.ApplyResources(this.systemTabPage, "systemTabPage");
            this.systemTabPage.Controls.Add(this.priorityGroupBox);
            this.systemTabPage.Controls.Add(this.mapperFileBrowseButton);
            this.systemTabPage.Controls.Add(this.capturesFolderBrowseButton);
            this.systemTabPage.Controls.Add(this.capturesFolderTextBox);
            this.systemTabPage.Controls.Add(this.capturesFolderLabel);
            this.systemTabPage.Controls.Add(this.mapperFileTextBox);
            this.systemTabPage.Controls.Add(this.mapperFileLabel);
            this.systemTabPage.Name = "systemTabPage";
            this.systemTabPage.UseVisualStyleBackColor = true;
            // 
            // priorityGroupBox
            // 
            resources.ApplyResources(this.priorityGroupBox, "priorityGroupBox");
            this.priorityGroupBox.Controls.Add(this.inactivePriorityComboBox);
            this.priorityGroupBox.Controls.Add(this.activePriorityComboBox);
            this.priorityGroupBox.Controls.Add(this.inactivePriorityLabel);
            this.priorityGroupBox.Controls.Add(this.activePriorityLabel);
            this.priorityGroupBox.Name = "priorityGroupBox";
            this.priorityGroupBox.TabStop = false;
            // 
            // inactivePriorityComboBox
            // 
            resources.ApplyResources(this.inactivePriorityComboBox, "inactivePriorityComboBox");
            this.inactivePriorityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.inactivePriorityComboBox.FormattingEnabled = true;
            this.inactivePriorityComboBox.Items.AddRange(new object[] {
            resources.GetString("inactivePriorityComboBox.Items"),
            resources.GetString("inactivePriorityComboBox.Items1"),
            resources.GetString("inactivePriorityComboBox.Items2"),
            resources.GetString("inactivePriorityComboBox.Items3"),
            resources.GetString("inactivePriorityComboBox.Items4"),
            resources.GetString("inactivePriorityComboBox.Items5")});
            this.inactivePriorityComboBox.Name = "inactivePriorityComboBox";
            // 
            // activePriorityComboBox
            // 
            resources.ApplyResources(this.activePriorityComboBox, "activePriorityComboBox");
            this.activePriorityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.activePriorityComboBox.FormattingEnabled = true;
            this.activePriorityComboBox.Items.AddRange(new object[] {
            resources.GetString("activePriorityComboBox.Items"),
            resources.GetString("activePriorityComboBox.Items1"),
            resources.GetString("activePriorityComboBox.Items2"),
            resources.GetString("activePriorityComboBox.Items3"),
            resources.GetString("activePriorityComboBox.Items4")});
            this.activePriorityComboBox.Name = "activePriorityComboBox";
            // 
            // inactivePriorityLabel
            // 
            resources.ApplyResources(this.inactivePriorityLabel, "inactivePriorityLabel");
            this.inactivePriorityLabel.Name = "inactivePriorityLabel";
            // 
            // activePriorityLabel
            // 
            resources.ApplyResources(this.activePriorityLabel, "activePriorityLabel");
            this.activePriorityLabel.Name = "activePriorityLabel";
            // 
            // mapperFileBrowseButton
            // 
            resources.ApplyResources(this.mapperFileBrowseButton, "mapperFileBrowseButton");
            this.mapperFileBrowseButton.Name = "mapperFileBrowseButton";
            this.mapperFileBrowseButton.UseVisualStyleBackColor = true;
            this.mapperFileBrowseButton.Click += new System.EventHandler(this.mapperFileBrowseButton_Click);
            // 
            // capturesFolderBrowseButton
            // 
            resources.ApplyResources(this.capturesFolderBrowseButton, "capturesFolderBrowseButton");
            this.capturesFolderBrowseButton.Name = "capturesFolderBrowseButton";
            this.capturesFolderBrowseButton.UseVisualStyleBackColor = true;
            this.capturesFolderBrowseButton.Click += new System.EventHandler(this.capturesFolderBrowseButton_Click);
            // 
            // capturesFolderTextBox
            // 
            resources.ApplyResources(this.capturesFolderTextBox, "capturesFolderTextBox");
            this.capturesFolderTextBox.Name = "capturesFolderTextBox";
            // 
            // capturesFolderLabel
            // 
            resources.ApplyResources(this.capturesFolderLabel, "capturesFolderLabel");
            this.capturesFolderLabel.Name = "capturesFolderLabel";
            // 
            // mapperFileTextBox
            // 
            resources.ApplyResources(this.mapperFileTextBox, "mapperFileTextBox");
            this.mapperFileTextBox.Name = "mapperFileTextBox";
            // 
            // mapperFileLabel
            // 
            resources.ApplyResources(this.mapperFileLabel, "mapperFileLabel");
            this.mapperFileLabel.Name = "mapperFileLabel";
            // 
            // dosTabPage
            // 
            resources.ApplyResources(this.dosTabPage, "dosTabPage");
            this.dosTabPage.Controls.Add(this.autoexecGroupBox);
            this.dosTabPage.Controls.Add(this.ramSupportGroupBox);
            this.dosTabPage.Name = "dosTabPage";
            this.dosTabPage.UseVisualStyleBackColor = true;
            // 
            // autoexecGroupBox
            // 
            resources.ApplyResources(this.autoexecGroupBox, "autoexecGroupBox");
            this.autoexecGroupBox.Controls.Add(this.autoexecTextBox);
            this.autoexecGroupBox.Name = "autoexecGroupBox";
            this.autoexecGroupBox.TabStop = false;
            // 
            // autoexecTextBox
            // 
            this.autoexecTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.autoexecTextBox, "autoexecTextBox");
            this.autoexecTextBox.Name = "autoexecTextBox";
            // 
            // ramSupportGroupBox
            // 
            resources.ApplyResources(this.ramSupportGroupBox, "ramSupportGroupBox");
            this.ramSupportGroupBox.Controls.Add(this.enableUmbCheckBox);
            this.ramSupportGroupBox.Controls.Add(this.enableEmsCheckBox);
            this.ramSupportGroupBox.Controls.Add(this.enableXmsCheckBox);
            this.ramSupportGroupBox.Name = "ramSupportGroupBox";
            this.ramSupportGroupBox.TabStop = false;
            // 
            // enableUmbCheckBox
            // 
            resources.ApplyResources(this.enableUmbCheckBox, "enableUmbCheckBox");
            this.enableUmbCheckBox.Name = "enableUmbCheckBox";
            this.enableUmbCheckBox.UseVisualStyleBackColor = true;
            // 
            // enableEmsCheckBox
            // 
            resources.ApplyResources(this.enableEmsCheckBox, "enableEmsCheckBox");
            this.enableEmsCheckBox.Name = "enableEmsCheckBox";
            this.enableEmsCheckBox.UseVisualStyleBackColor = true;
            // 
            // enableXmsCheckBox
            // 
            resources.ApplyResources(this.enableXmsCheckBox, "enableXmsCheckBox");
            this.enableXmsCheckBox.Name = "enableXmsCheckBox";
            this.enableXmsCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Image = Unbroken.ValtaLor.Windows.Desktop.Properties.Resources.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Image = Unbroken.ValtaLor.Windows.Desktop.Properties.Resources.Delete;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "exe";
            this.openFileDialog.DereferenceLinks = false;
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(this.folderBrowserDialog, "folderBrowserDialog");
            // 
            // DosBoxConfigForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.mainTabControl);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DosBoxConfigForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.mainTabControl.ResumeLayout(false);
            this.emulationTabPage.ResumeLayout(false);
            this.machineGroupBox.ResumeLayout(false);
            this.machineGroupBox.PerformLayout();
            this.cpuGroupBox.ResumeLayout(false);
            this.cpuGroupBox.PerformLayout();
            this.videoTabPage.ResumeLayout(false);
            this.videoTabPage.PerformLayout();
            this.resolutionGroupBox.ResumeLayout(false);
            this.resolutionGroupBox.PerformLayout();
            this.renderingGroupBox.ResumeLayout(false);
            this.renderingGroupBox.PerformLayout();
            this.frameSkipNumericUpDown.EndInit();
            this.inputTabPage.ResumeLayout(false);
            this.inputTabControl.ResumeLayout(false);
            this.mouseKeyboardTabPage.ResumeLayout(false);
            this.keyboardGroupBox.ResumeLayout(false);
            this.keyboardGroupBox.PerformLayout();
            this.mouseGroupBox.ResumeLayout(false);
            this.mouseGroupBox.PerformLayout();
            this.sensitivityNumericUpDown.EndInit();
            this.joystickTabPage.ResumeLayout(false);
            this.joystickGroupBox.ResumeLayout(false);
            this.joystickGroupBox.PerformLayout();
            this.audioTabPage.ResumeLayout(false);
            this.audioTabControl.ResumeLayout(false);
            this.mixerTabPage.ResumeLayout(false);
            this.mixerTabPage.PerformLayout();
            this.midiTabPage.ResumeLayout(false);
            this.midiTabPage.PerformLayout();
            this.soundBlasterTabPage.ResumeLayout(false);
            this.soundBlasterTabPage.PerformLayout();
            this.gravisUltrasoundTabPage.ResumeLayout(false);
            this.gravisUltrasoundTabPage.PerformLayout();
            this.otherTabPage.ResumeLayout(false);
            this.otherTabPage.PerformLayout();
            this.tandySoundSystemGroupBox.ResumeLayout(false);
            this.tandySoundSystemGroupBox.PerformLayout();
            this.pcSpeakerGroupBox.ResumeLayout(false);
            this.pcSpeakerGroupBox.PerformLayout();
            this.systemTabPage.ResumeLayout(false);
            this.systemTabPage.PerformLayout();
            this.priorityGroupBox.ResumeLayout(false);
            this.priorityGroupBox.PerformLayout();
            this.dosTabPage.ResumeLayout(false);
            this.autoexecGroupBox.ResumeLayout(false);
            this.autoexecGroupBox.PerformLayout();
            this.ramSupportGroupBox.ResumeLayout(false);
            this.ramSupportGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private TabControl mainTabControl;
        private TabPage emulationTabPage;
        private TabPage videoTabPage;
        private TabPage inputTabPage;
        private TabPage systemTabPage;
        private TabControl inputTabControl;
        private TabPage mouseKeyboardTabPage;
        private TabPage joystickTabPage;
        private TabPage audioTabPage;
        private TabControl audioTabControl;
        private TabPage mixerTabPage;
        private CheckBox muteAllSoundsCheckBox;
        private TabPage midiTabPage;
        private TabPage soundBlasterTabPage;
        private TabPage gravisUltrasoundTabPage;
        private TabPage otherTabPage;
        private GroupBox machineGroupBox;
        private ComboBox memorySizeComboBox;
        private Label memorySizeLabel;
        private ComboBox machineTypeComboBox;
        private Label machineTypeLabel;
        private GroupBox cpuGroupBox;
        private ComboBox cycleDecreaseComboBox;
        private ComboBox cycleIncreaseComboBox;
        private Label cycleDecreaseLabel;
        private Label cycleIncreaseLabel;
        private Label cpuCyclesLabel;
        private ComboBox cpuCyclesComboBox;
        private ComboBox cpuCoreComboBox;
        private Label cpuCoreLabel;
        private GroupBox resolutionGroupBox;
        private ComboBox windowedComboBox;
        private Label windowedLabel;
        private ComboBox fullscreenComboBox;
        private Label fullscreenLabel;
        private GroupBox renderingGroupBox;
        private ComboBox scalerMethodComboBox;
        private Label scalerMethodLabel;
        private NumericUpDown frameSkipNumericUpDown;
        private Label frameSkipLabel;
        private ComboBox outputMethodComboBox;
        private Label outputMethodLabel;
        private CheckBox aspectCorrectionCheckBox;
        private CheckBox fullscreenDoubleBufferingCheckBox;
        private CheckBox startFullscreenCheckBox;
        private GroupBox keyboardGroupBox;
        private ComboBox layoutComboBox;
        private Label layoutLabel;
        private CheckBox useScanCodesCheckBox;
        private GroupBox mouseGroupBox;
        private Label sensitivityLabel;
        private NumericUpDown sensitivityNumericUpDown;
        private CheckBox lockMouseCheckBox;
        private GroupBox joystickGroupBox;
        private CheckBox buttonWrappingCheckBox;
        private CheckBox swapAxesCheckBox;
        private CheckBox autofireCheckBox;
        private CheckBox timedCheckBox;
        private ComboBox joystickTypeComboBox;
        private Label joystickTypeLabel;
        private GroupBox priorityGroupBox;
        private ComboBox inactivePriorityComboBox;
        private ComboBox activePriorityComboBox;
        private Label inactivePriorityLabel;
        private Label activePriorityLabel;
        private OpenFileDialog openFileDialog;
        private FolderBrowserDialog folderBrowserDialog;
        private ComboBox soundBlasterTypeComboBox;
        private Label label1;
        private ComboBox ioAddressComboBox;
        private Label ioAddressLabel;
        private ComboBox irqComboBox;
        private Label irqLabel;
        private ComboBox dmaComboBox;
        private Label dmaLabel;
        private ComboBox highDmaComboBox;
        private Label highDmaLabel;
        private CheckBox dosBoxMixerCheckBox;
        private ComboBox oplSampleRateComboBox;
        private Label oplSampleRateLabel;
        private ComboBox oplEmulationModeComboBox;
        private Label oplEmulationModeLabel;
        private ComboBox oplProviderComboBox;
        private Label oplProviderLabel;
        private ComboBox gusSampleRateComboBox;
        private Label gusSampleRateLabel;
        private CheckBox enableGravisUltrasoundCheckBox;
        private ComboBox gusIOAddressComboBox;
        private Label gusIOAddressLabel;
        private ComboBox irq1ComboBox;
        private Label irq1Label;
        private ComboBox dma2ComboBox;
        private Label dma2Label;
        private TextBox ultrasoundFolderTextBox;
        private Label ultrasoundFolderLabel;
        private CheckBox enableDisneySoundSourceCheckBox;
        private GroupBox tandySoundSystemGroupBox;
        private RadioButton autoRadioButton;
        private RadioButton onRadioButton;
        private RadioButton offRadioButton;
        private ComboBox tandySampleRateComboBox;
        private Label tandySampleRateLabel;
        private GroupBox pcSpeakerGroupBox;
        private ComboBox pcSpeakerSampleRateComboBox;
        private Label pcSpeakerSampleRateLabel;
        private CheckBox enablePcSpeakerCheckBox;
        private CustomButton mapperFileBrowseButton;
        private CustomButton capturesFolderBrowseButton;
        private TextBox capturesFolderTextBox;
        private Label capturesFolderLabel;
        private TextBox mapperFileTextBox;
        private Label mapperFileLabel;
        private TabPage dosTabPage;
        private GroupBox autoexecGroupBox;
        private TextBox autoexecTextBox;
        private GroupBox ramSupportGroupBox;
        private CheckBox enableUmbCheckBox;
        private CheckBox enableEmsCheckBox;
        private CheckBox enableXmsCheckBox;
        private CustomButton okButton;
        private CustomButton cancelButton;
        private TextBox midiConfigurationTextBox;
        private Label midiConfigurationLabel;
        private ComboBox midiOutputDeviceComboBox;
        private Label midiOutputDeviceLabel;
        private ComboBox mpu401TypeComboBox;
        private Label mpu401TypeLabel;
        private ComboBox prebufferComboBox;
        private Label prebufferLabel;
        private ComboBox blockSizeComboBox;
        private Label blockSizeLabel;
        private ComboBox sampleRateComboBox;
        private Label sampleRateLabel;
    }
}
