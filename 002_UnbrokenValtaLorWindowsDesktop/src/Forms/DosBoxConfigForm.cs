/*
 * Loads a DOSBox-style INI configuration file into the form's tabbed controls when the form is
 * built, and writes the control values back through the same IniFile when OK is clicked. The
 * constructor creates the IniFile and calls LoadComboBoxes, which hands each control to a typed
 * loader with its section, key and default. SaveComboBoxes walks the same list with the matching
 * savers, then writes the autoexec text. Controls are found by name through nested Controls
 * collections, so the names and nesting set in InitializeComponent must match the strings used
 * here. The two browse handlers turn a chosen path into one relative to the ThirdParty\DOSBox
 * folder under NamingHelper.RootFolder before putting it in the text box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms
{
    public partial class DosBoxConfigForm : Form
    {
        #region Fields

        /// <summary>
        /// The one IniFile that every Load and Save helper reads from or writes to; it is set once
        /// in the constructor and shared for the life of the form.
        /// </summary>
        private readonly IniFile confFile;

        #endregion

        /// <summary>
        /// Opens the configuration file at confFilePath and fills every control from it before the
        /// form is shown.
        /// </summary>
        public DosBoxConfigForm(string confFilePath)
        {
            // Must run first: it creates the controls that LoadComboBoxes looks up by name, and it
            // fills some combo boxes with resource items that the loaders later clear.
            InitializeComponent();
            // Has to exist before LoadComboBoxes, because every loader reads through confFile.
            this.confFile = new IniFile(confFilePath);
            LoadComboBoxes();
            // Builds the window icon from the DosBox bitmap resource by way of a native icon
            // handle.
            this.Icon = Icon.FromHandle(Resources.DosBox.GetHicon());
            // Scales tab padding by the DPI ratio, and the int cast truncates; for example a ratio
            // of 1.5 gives (9, 4), since 3 × 1.5 = 4.5 becomes 4. All three tab controls share the
            // same Point value.
            mainTabControl.Padding = inputTabControl.Padding = audioTabControl.Padding = new Point((int) (6f*Rendering.DpiRatio), (int) (3f*Rendering.DpiRatio));
        }

        #region Private Methods

        /// <summary>
        /// Binds the dictionary to the combo box, with keys as stored values and dictionary values
        /// as display text, then selects from the file value. A known key is selected. An unknown
        /// value in an editable box is shown as raw text. An unknown value in a DropDownList box,
        /// or a missing or blank value, falls back to defItemKey. For example, cycles "12000" that
        /// is not a key shows as the text 12000, while machine "foo" selects "svga_s3".
        /// </summary>
        private void LoadComboBoxWithKeyValue(ComboBox comboBox, string section, string key, Dictionary<string, string> defItemsDictionary, string defItemKey)
        {
            // Removes the resource items added in InitializeComponent, so the box holds only the
            // dictionary entries once DataSource is set.
            comboBox.Items.Clear();
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";
            // Each bound item is a KeyValuePair, whose Key and Value properties are what
            // ValueMember and DisplayMember point at.
            comboBox.DataSource = new BindingSource(defItemsDictionary, null);

            string userValue = this.confFile.ReadValue(section, key);
            // Trims only non-null values so Trim never runs on null.
            if(!string.IsNullOrEmpty(userValue))
            {
                userValue = userValue.Trim();
            }
            // Checked again after trimming, so a whitespace-only value counts as missing and takes
            // the default.
            if(string.IsNullOrEmpty(userValue) == false)
            {
                // Goes in unless the box is list-only and the value is not a key. A list-only box
                // cannot show free text, so an unknown value there drops to the default below.
                if(!(comboBox.DropDownStyle == ComboBoxStyle.DropDownList && !defItemsDictionary.ContainsKey(userValue)))
                {
                    if(defItemsDictionary.ContainsKey(userValue))
                    {
                        // Selecting by SelectedValue matches against the dictionary key, not the
                        // display text.
                        comboBox.SelectedValue = userValue;
                        return;
                    }
                    else
                    {
                        // Clears the selection before setting Text, so the free text is not
                        // replaced by a bound item. SelectedValue then stays null, which is the
                        // signal SaveComboBox uses to write Text.
                        comboBox.SelectedIndex = -1;
                        comboBox.Text = userValue;
                        return;
                    }
                }
            }
            // Reached for missing, blank or list-incompatible values.
            comboBox.SelectedValue = defItemKey;
        }

        /// <summary>
        /// Writes the selected key for list-only boxes. For editable boxes it writes the key when a
        /// list entry is selected, otherwise the typed text, mirroring the free-text path in
        /// LoadComboBoxWithKeyValue. The list-only branch expects a selection to be present.
        /// </summary>
        private void SaveComboBox(ComboBox comboBox, string section, string key)
        {
            if(comboBox.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                this.confFile.WriteValue(section, key, comboBox.SelectedValue.ToString());
            }
            else
            {
                if(comboBox.SelectedValue != null)
                {
                    this.confFile.WriteValue(section, key, comboBox.SelectedValue.ToString());
                }
                else
                {
                    // No entry is selected, for example after the user typed 15000 into the cycles
                    // box, so the raw text is written as it stands, without trimming.
                    this.confFile.WriteValue(section, key, comboBox.Text);
                }
            }
        }

        /// <summary>
        /// Fills the active and inactive priority boxes from one "sdl"/"priority" value of the form
        /// "active,inactive". Each half is checked against its own dictionary, with "higher" and
        /// "normal" as fallbacks.
        /// </summary>
        private void LoadDualComboBoxesWithKeyValue()
        {
            ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).Items.Clear();
            ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).Items.Clear();
            ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).DisplayMember = ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).DisplayMember = "Value";
            ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).ValueMember = ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).ValueMember = "Key";
            ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).DataSource = new BindingSource(DosBox.ActivePriorities, null);
            ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).DataSource = new BindingSource(DosBox.InactivePriorities, null);

            // For example, "highest,pause" selects both halves when both are keys, while "lowest"
            // alone sets active to lowest (if it is a key) and inactive to "normal".
            string userValue = this.confFile.ReadValue("sdl", "priority");
            if(string.IsNullOrEmpty(userValue) == false)
            {
                // Splits on every comma, so a value with three parts such as "a,b,c" fails the
                // Length == 2 test below and the inactive box gets "normal".
                string[] values = userValue.Split(',');
                // Split always returns at least one element, so values[0] is present even when the
                // value has no comma.
                if(DosBox.ActivePriorities.ContainsKey(values[0].Trim()))
                {
                    ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).SelectedValue = values[0].Trim();
                }
                else
                {
                    ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).SelectedValue = "higher";
                }
                // The second part is used only when the value has exactly two parts and that part
                // is a known inactive key.
                if(values.Length == 2 && DosBox.InactivePriorities.ContainsKey(values[1].Trim()))
                {
                    ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).SelectedValue = values[1].Trim();
                }
                else
                {
                    ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).SelectedValue = "normal";
                }
                // Skips the defaults below, which apply only when the key is missing or empty.
                return;
            }
            ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).SelectedValue = "higher";
            ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).SelectedValue = "normal";
        }

        /// <summary>
        /// Writes the two selected keys joined by a comma, for example "higher,normal", which is
        /// the format LoadDualComboBoxesWithKeyValue splits. A null SelectedValue concatenates as
        /// an empty string.
        /// </summary>
        private void SaveDualComboBoxesWithKeyValue()
        {
            this.confFile.WriteValue("sdl", "priority", ((ComboBox)this.priorityGroupBox.Controls["activePriorityComboBox"]).SelectedValue + "," + ((ComboBox)this.priorityGroupBox.Controls["inactivePriorityComboBox"]).SelectedValue);
        }

        /// <summary>
        /// Sets the spinner from an integer in the file when it parses and falls within the
        /// control's Minimum..Maximum range. Otherwise it uses defaultValue. For example, frameskip
        /// "1500" is above the Maximum of 999 set in InitializeComponent, so it becomes 0.
        /// defaultValue is assigned without a range check, so it must lie inside the range.
        /// </summary>
        private void LoadNumericUpDown(NumericUpDown numericUpDown, string section, string key, int defaultValue)
        {
            string userValue = this.confFile.ReadValue(section, key);
            if(string.IsNullOrEmpty(userValue) == false)
            {
                int newNumericValue;
                if(int.TryParse(userValue.Trim(), out newNumericValue))
                {
                    // Checked first because assigning an out-of-range Value to a NumericUpDown
                    // throws ArgumentOutOfRangeException.
                    if(newNumericValue >= numericUpDown.Minimum && newNumericValue <= numericUpDown.Maximum)
                    {
                        numericUpDown.Value = newNumericValue;
                        return;
                    }
                }
                // Covers both a value that does not parse and a number out of range.
                numericUpDown.Value = defaultValue;
            }
            else
            {
                numericUpDown.Value = defaultValue;
            }
        }

        /// <summary>
        /// Invariant culture keeps the decimal free of locale formatting, so 100 is written as
        /// "100".
        /// </summary>
        private void SaveNumericUpDown(NumericUpDown numericUpDown, string section, string key)
        {
            this.confFile.WriteValue(section, key, numericUpDown.Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads a boolean through bool.TryParse, which accepts only "true" or "false" in any
        /// letter case. Values such as "1" or "yes" therefore fall back to defaultValue, as do
        /// missing and empty values.
        /// </summary>
        private void LoadCheckBox(CheckBox checkBox, string section, string key, bool defaultValue)
        {
            string userValue = this.confFile.ReadValue(section, key);
            if(string.IsNullOrEmpty(userValue) == false)
            {
                bool newBoolValue;
                if(!bool.TryParse(userValue.Trim(), out newBoolValue))
                {
                    checkBox.Checked = defaultValue;
                    return;
                }
                checkBox.Checked = newBoolValue;
                return;
            }
            checkBox.Checked = defaultValue;
        }

        /// <summary>
        /// Writes lowercase "true" or "false", which bool.TryParse reads back in LoadCheckBox.
        /// </summary>
        private void SaveCheckBox(CheckBox checkBox, string section, string key)
        {
            this.confFile.WriteValue(section, key, checkBox.Checked.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
        }

        /// <summary>
        /// Shows the trimmed file value, or defaultValue when the value is missing, empty or only
        /// whitespace. For example, a missing "sdl"/"mapperfile" shows "mapper-0.74.map".
        /// </summary>
        private void LoadTextBox(TextBox textBox, string section, string key, string defaultValue)
        {
            string userValue = this.confFile.ReadValue(section, key);
            if(string.IsNullOrEmpty(userValue) == false)
            {
                userValue = userValue.Trim();
            }
            if(string.IsNullOrEmpty(userValue))
            {
                userValue = defaultValue;
            }
            textBox.Text = userValue;
        }

        /// <summary>
        /// Trims before writing, so leading or trailing spaces typed by the user are not stored.
        /// </summary>
        private void SaveTextBox(TextBox textBox, string section, string key)
        {
            this.confFile.WriteValue(section, key, textBox.Text.Trim());
        }

        /// <summary>
        /// Checks the button whose Tag equals the trimmed file value, using an ordinal,
        /// case-sensitive comparison, and unchecks the rest. Only a missing or empty value uses
        /// defaultValue. A whitespace-only value trims to "", and an unknown value such as "yes"
        /// matches no Tag, so every button ends up unchecked.
        /// </summary>
        private void LoadRadioButtons(string section, string key, string defaultValue, params RadioButton[] radioButtons)
        {
            string userValue = this.confFile.ReadValue(section, key);
            if(string.IsNullOrEmpty(userValue) == false)
            {
                userValue = userValue.Trim();
            }
            else
            {
                userValue = defaultValue;
            }

            foreach(RadioButton radioButton in radioButtons)
            {
                // Every button is set explicitly, so the result does not depend on the automatic
                // unchecking of sibling radio buttons.
                radioButton.Checked = radioButton.Tag.ToString() == userValue;
            }
        }

        /// <summary>
        /// Writes the Tag of the first checked button in the order given. When none is checked,
        /// nothing is written and the key keeps whatever value the IniFile already held.
        /// </summary>
        private void SaveRadioButtons(string section, string key, params RadioButton[] radioButtons)
        {
            foreach(RadioButton radioButton in radioButtons)
            {
                if(radioButton.Checked)
                {
                    this.confFile.WriteValue(section, key, radioButton.Tag.ToString());
                    break;
                }
            }
        }
        /// <summary>
        /// Fills every control from confFile, one helper call per setting, with the default shown
        /// when the key is missing. Each control is reached through its parent chain by name, and
        /// the as cast gives null if a name or type does not match, so a renamed control breaks its
        /// line here. SaveComboBoxes must keep the same section and key for each control.
        /// </summary>
        private void LoadComboBoxes()
        {
            // The lookup path mirrors the nesting set up in InitializeComponent: emulationTabPage
            // contains machineGroupBox, which contains machineTypeComboBox.
            LoadComboBoxWithKeyValue(this.emulationTabPage.Controls["machineGroupBox"].Controls["machineTypeComboBox"] as ComboBox, "dosbox", "machine", DosBox.MachineTypes, "svga_s3");
            LoadComboBoxWithKeyValue(this.emulationTabPage.Controls["machineGroupBox"].Controls["memorySizeComboBox"] as ComboBox, "dosbox", "memsize", DosBox.MemorySizes, "16");
            LoadComboBoxWithKeyValue(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cpuCoreComboBox"] as ComboBox, "cpu", "core", DosBox.CpuCores, "auto");
            // cpuCyclesComboBox is editable, so a cycle count that is not a dictionary key is kept
            // as free text instead of being replaced by "auto".
            LoadComboBoxWithKeyValue(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cpuCyclesComboBox"] as ComboBox, "cpu", "cycles", DosBox.CpuCycles, "auto");
            LoadComboBoxWithKeyValue(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cycleIncreaseComboBox"] as ComboBox, "cpu", "cycleup", DosBox.CpuCycleChanges, "10");
            LoadComboBoxWithKeyValue(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cycleDecreaseComboBox"] as ComboBox, "cpu", "cycledown", DosBox.CpuCycleChanges, "10");
            LoadComboBoxWithKeyValue(this.videoTabPage.Controls["renderingGroupBox"].Controls["outputMethodComboBox"] as ComboBox, "sdl", "output", DosBox.OutputMethods, "surface");
            LoadComboBoxWithKeyValue(this.videoTabPage.Controls["renderingGroupBox"].Controls["scalerMethodComboBox"] as ComboBox, "render", "scaler", DosBox.ScalerMethods, "normal2x");
            LoadNumericUpDown(this.videoTabPage.Controls["renderingGroupBox"].Controls["frameSkipNumericUpDown"] as NumericUpDown, "render", "frameskip", 0);
            LoadComboBoxWithKeyValue(this.videoTabPage.Controls["resolutionGroupBox"].Controls["fullscreenComboBox"] as ComboBox, "sdl", "fullresolution", DosBox.FullscreenResolutions, "original");
            LoadComboBoxWithKeyValue(this.videoTabPage.Controls["resolutionGroupBox"].Controls["windowedComboBox"] as ComboBox, "sdl", "windowresolution", DosBox.WindowedResolutions, "original");
            LoadCheckBox(this.videoTabPage.Controls["startFullscreenCheckBox"] as CheckBox, "sdl", "fullscreen", false);
            LoadCheckBox(this.videoTabPage.Controls["fullscreenDoubleBufferingCheckBox"] as CheckBox, "sdl", "fulldouble", false);
            LoadCheckBox(this.videoTabPage.Controls["aspectCorrectionCheckBox"] as CheckBox, "render", "aspect", false);
            // Controls on the input and audio tabs sit four levels deep, inside a nested
            // TabControl and a tab page, and every level has to be named in the path.
            LoadNumericUpDown(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["mouseGroupBox"].Controls["sensitivityNumericUpDown"] as NumericUpDown, "sdl", "sensitivity", 100);
            LoadCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["mouseGroupBox"].Controls["lockMouseCheckBox"] as CheckBox, "sdl", "autolock", true);
            LoadComboBoxWithKeyValue(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["keyboardGroupBox"].Controls["layoutComboBox"] as ComboBox, "dos", "keyboardlayout", DosBox.KeyboardLayouts, "auto");
            LoadCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["keyboardGroupBox"].Controls["useScanCodesCheckBox"] as CheckBox, "sdl", "usescancodes", true);
            LoadComboBoxWithKeyValue(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["joystickTypeComboBox"] as ComboBox, "joystick", "joysticktype", DosBox.JoystickTypes, "auto");
            LoadCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["timedCheckBox"] as CheckBox, "joystick", "timed", true);
            LoadCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["autofireCheckBox"] as CheckBox, "joystick", "autofire", false);
            LoadCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["swapAxesCheckBox"] as CheckBox, "joystick", "swap34", false);
            LoadCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["buttonWrappingCheckBox"] as CheckBox, "joystick", "buttonwrap", false);
            LoadCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["muteAllSoundsCheckBox"] as CheckBox, "mixer", "nosound", false);
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["sampleRateComboBox"] as ComboBox, "mixer", "rate", DosBox.SampleRates, "44100");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["blockSizeComboBox"] as ComboBox, "mixer", "blocksize", DosBox.BlockSizes, "1024");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["prebufferComboBox"] as ComboBox, "mixer", "prebuffer", DosBox.Prebuffers, "20");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["midiTabPage"].Controls["midiOutputDeviceComboBox"] as ComboBox, "midi", "mididevice", DosBox.MidiDevices, "default");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["midiTabPage"].Controls["mpu401TypeComboBox"] as ComboBox, "midi", "mpu401", DosBox.Mpu401Types, "intelligent");
            LoadTextBox(this.audioTabPage.Controls["audioTabControl"].Controls["midiTabPage"].Controls["midiConfigurationTextBox"] as TextBox, "midi", "midiconfig", string.Empty);
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["soundBlasterTypeComboBox"] as ComboBox, "sblaster", "sbtype", DosBox.SoundBlasterTypes, "sb16");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["ioAddressComboBox"] as ComboBox, "sblaster", "sbbase", DosBox.IoAddresses, "220");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["irqComboBox"] as ComboBox, "sblaster", "irq", DosBox.Irqs, "7");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["dmaComboBox"] as ComboBox, "sblaster", "dma", DosBox.Dmas, "1");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["highDmaComboBox"] as ComboBox, "sblaster", "hdma", DosBox.HighDmas, "5");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["oplEmulationModeComboBox"] as ComboBox, "sblaster", "oplmode", DosBox.OplModes, "auto");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["oplProviderComboBox"] as ComboBox, "sblaster", "oplemu", DosBox.OplProviders, "default");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["oplSampleRateComboBox"] as ComboBox, "sblaster", "oplrate", DosBox.OplSampleRates, "44100");
            LoadCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["dosBoxMixerCheckBox"] as CheckBox, "sblaster", "sbmixer", true);
            LoadCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["enableGravisUltrasoundCheckBox"] as CheckBox, "gus", "gus", false);
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["gusSampleRateComboBox"] as ComboBox, "gus", "gusrate", DosBox.GravisSampleRates, "44100");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["gusIOAddressComboBox"] as ComboBox, "gus", "gusbase", DosBox.GravisIoAddresses, "240");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["irq1ComboBox"] as ComboBox, "gus", "gusirq", DosBox.GravisIrqs, "5");
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["dma2ComboBox"] as ComboBox, "gus", "gusdma", DosBox.GravisDmas, "3");
            LoadTextBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["ultrasoundFolderTextBox"] as TextBox, "gus", "ultradir", string.Empty);
            LoadCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["pcSpeakerGroupBox"].Controls["enablePcSpeakerCheckBox"] as CheckBox, "speaker", "pcspeaker", true);
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["pcSpeakerGroupBox"].Controls["pcSpeakerSampleRateComboBox"] as ComboBox, "speaker", "pcrate", DosBox.PcSpeakerSampleRates, "44100");
            // The radio buttons are passed as fields rather than looked up by name, and their Tags
            // ("auto", "on", "off") are the values matched.
            LoadRadioButtons("speaker", "tandy", "auto", autoRadioButton, onRadioButton, offRadioButton);
            LoadComboBoxWithKeyValue(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["tandySoundSystemGroupBox"].Controls["tandySampleRateComboBox"] as ComboBox, "speaker", "tandyrate", DosBox.TandySampleRates, "44100");
            LoadCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["enableDisneySoundSourceCheckBox"] as CheckBox, "speaker", "disney", true);
            LoadTextBox(this.systemTabPage.Controls["capturesFolderTextBox"] as TextBox, "dosbox", "captures", "capture");
            LoadTextBox(this.systemTabPage.Controls["mapperFileTextBox"] as TextBox, "sdl", "mapperfile", "mapper-0.74.map");
            // Priority is read separately because one INI key feeds two combo boxes.
            LoadDualComboBoxesWithKeyValue();
            LoadCheckBox(this.dosTabPage.Controls["ramSupportGroupBox"].Controls["enableXmsCheckBox"] as CheckBox, "dos", "xms", true);
            LoadCheckBox(this.dosTabPage.Controls["ramSupportGroupBox"].Controls["enableEmsCheckBox"] as CheckBox, "dos", "ems", true);
            LoadCheckBox(this.dosTabPage.Controls["ramSupportGroupBox"].Controls["enableUmbCheckBox"] as CheckBox, "dos", "umb", true);
            // The autoexec block is read through its own IniFile call and shown exactly as
            // returned, without trimming.
            this.dosTabPage.Controls["autoexecGroupBox"].Controls["autoexecTextBox"].Text = this.confFile.ReadAutoexec();
        }

        /// <summary>
        /// Mirrors LoadComboBoxes control for control with the same sections and keys, so a setting
        /// added to one method needs a matching line in the other. It finishes with the autoexec
        /// text.
        /// </summary>
        private void SaveComboBoxes()
        {
            SaveComboBox(this.emulationTabPage.Controls["machineGroupBox"].Controls["machineTypeComboBox"] as ComboBox, "dosbox", "machine");
            SaveComboBox(this.emulationTabPage.Controls["machineGroupBox"].Controls["memorySizeComboBox"] as ComboBox, "dosbox", "memsize");
            SaveComboBox(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cpuCoreComboBox"] as ComboBox, "cpu", "core");
            SaveComboBox(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cpuCyclesComboBox"] as ComboBox, "cpu", "cycles");
            SaveComboBox(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cycleIncreaseComboBox"] as ComboBox, "cpu", "cycleup");
            SaveComboBox(this.emulationTabPage.Controls["cpuGroupBox"].Controls["cycleDecreaseComboBox"] as ComboBox, "cpu", "cycledown");
            SaveComboBox(this.videoTabPage.Controls["renderingGroupBox"].Controls["outputMethodComboBox"] as ComboBox, "sdl", "output");
            SaveComboBox(this.videoTabPage.Controls["renderingGroupBox"].Controls["scalerMethodComboBox"] as ComboBox, "render", "scaler");
            SaveNumericUpDown(this.videoTabPage.Controls["renderingGroupBox"].Controls["frameSkipNumericUpDown"] as NumericUpDown, "render", "frameskip");
            SaveComboBox(this.videoTabPage.Controls["resolutionGroupBox"].Controls["fullscreenComboBox"] as ComboBox, "sdl", "fullresolution");
            SaveComboBox(this.videoTabPage.Controls["resolutionGroupBox"].Controls["windowedComboBox"] as ComboBox, "sdl", "windowresolution");
            SaveCheckBox(this.videoTabPage.Controls["startFullscreenCheckBox"] as CheckBox, "sdl", "fullscreen");
            SaveCheckBox(this.videoTabPage.Controls["fullscreenDoubleBufferingCheckBox"] as CheckBox, "sdl", "fulldouble");
            SaveCheckBox(this.videoTabPage.Controls["aspectCorrectionCheckBox"] as CheckBox, "render", "aspect");
            SaveNumericUpDown(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["mouseGroupBox"].Controls["sensitivityNumericUpDown"] as NumericUpDown, "sdl", "sensitivity");
            SaveCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["mouseGroupBox"].Controls["lockMouseCheckBox"] as CheckBox, "sdl", "autolock");
            SaveComboBox(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["keyboardGroupBox"].Controls["layoutComboBox"] as ComboBox, "dos", "keyboardlayout");
            SaveCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["mouseKeyboardTabPage"].Controls["keyboardGroupBox"].Controls["useScanCodesCheckBox"] as CheckBox, "sdl", "usescancodes");
            SaveComboBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["joystickTypeComboBox"] as ComboBox, "joystick", "joysticktype");
            SaveCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["timedCheckBox"] as CheckBox, "joystick", "timed");
            SaveCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["autofireCheckBox"] as CheckBox, "joystick", "autofire");
            SaveCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["swapAxesCheckBox"] as CheckBox, "joystick", "swap34");
            SaveCheckBox(this.inputTabPage.Controls["inputTabControl"].Controls["joystickTabPage"].Controls["joystickGroupBox"].Controls["buttonWrappingCheckBox"] as CheckBox, "joystick", "buttonwrap");
            SaveCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["muteAllSoundsCheckBox"] as CheckBox, "mixer", "nosound");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["sampleRateComboBox"] as ComboBox, "mixer", "rate");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["blockSizeComboBox"] as ComboBox, "mixer", "blocksize");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["mixerTabPage"].Controls["prebufferComboBox"] as ComboBox, "mixer", "prebuffer");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["midiTabPage"].Controls["midiOutputDeviceComboBox"] as ComboBox, "midi", "mididevice");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["midiTabPage"].Controls["mpu401TypeComboBox"] as ComboBox, "midi", "mpu401");
            SaveTextBox(this.audioTabPage.Controls["audioTabControl"].Controls["midiTabPage"].Controls["midiConfigurationTextBox"] as TextBox, "midi", "midiconfig");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["soundBlasterTypeComboBox"] as ComboBox, "sblaster", "sbtype");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["ioAddressComboBox"] as ComboBox, "sblaster", "sbbase");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["irqComboBox"] as ComboBox, "sblaster", "irq");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["dmaComboBox"] as ComboBox, "sblaster", "dma");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["highDmaComboBox"] as ComboBox, "sblaster", "hdma");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["oplEmulationModeComboBox"] as ComboBox, "sblaster", "oplmode");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["oplProviderComboBox"] as ComboBox, "sblaster", "oplemu");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["oplSampleRateComboBox"] as ComboBox, "sblaster", "oplrate");
            SaveCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["soundBlasterTabPage"].Controls["dosBoxMixerCheckBox"] as CheckBox, "sblaster", "sbmixer");
            SaveCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["enableGravisUltrasoundCheckBox"] as CheckBox, "gus", "gus");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["gusSampleRateComboBox"] as ComboBox, "gus", "gusrate");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["gusIOAddressComboBox"] as ComboBox, "gus", "gusbase");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["irq1ComboBox"] as ComboBox, "gus", "gusirq");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["dma2ComboBox"] as ComboBox, "gus", "gusdma");
            SaveTextBox(this.audioTabPage.Controls["audioTabControl"].Controls["gravisUltrasoundTabPage"].Controls["ultrasoundFolderTextBox"] as TextBox, "gus", "ultradir");
            SaveCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["pcSpeakerGroupBox"].Controls["enablePcSpeakerCheckBox"] as CheckBox, "speaker", "pcspeaker");
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["pcSpeakerGroupBox"].Controls["pcSpeakerSampleRateComboBox"] as ComboBox, "speaker", "pcrate");
            // Leaves the "tandy" key untouched if no radio button is checked, as SaveRadioButtons
            // writes nothing in that case.
            SaveRadioButtons("speaker", "tandy", autoRadioButton, onRadioButton, offRadioButton);
            SaveComboBox(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["tandySoundSystemGroupBox"].Controls["tandySampleRateComboBox"] as ComboBox, "speaker", "tandyrate");
            SaveCheckBox(this.audioTabPage.Controls["audioTabControl"].Controls["otherTabPage"].Controls["enableDisneySoundSourceCheckBox"] as CheckBox, "speaker", "disney");
            SaveTextBox(this.systemTabPage.Controls["capturesFolderTextBox"] as TextBox, "dosbox", "captures");
            SaveTextBox(this.systemTabPage.Controls["mapperFileTextBox"] as TextBox, "sdl", "mapperfile");
            // Writes both priority boxes as one comma-joined "sdl"/"priority" value.
            SaveDualComboBoxesWithKeyValue();
            SaveCheckBox(this.dosTabPage.Controls["ramSupportGroupBox"].Controls["enableXmsCheckBox"] as CheckBox, "dos", "xms");
            SaveCheckBox(this.dosTabPage.Controls["ramSupportGroupBox"].Controls["enableEmsCheckBox"] as CheckBox, "dos", "ems");
            SaveCheckBox(this.dosTabPage.Controls["ramSupportGroupBox"].Controls["enableUmbCheckBox"] as CheckBox, "dos", "umb");
            // Unlike the load path, the autoexec text is trimmed before it is written.
            this.confFile.WriteAutoexec(this.dosTabPage.Controls["autoexecGroupBox"].Controls["autoexecTextBox"].Text.Trim());
        }

        /// <summary>
        /// Runs for the OK button and for Enter, since okButton is the form's AcceptButton. It
        /// shows a wait cursor, pushes every control value into confFile and closes the form. The
        /// cursor is not reset because the form closes. Cancel uses the button's DialogResult and
        /// skips saving.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            SaveComboBoxes();
            Close();
        }

        /// <summary>
        /// Wired in InitializeComponent to the main, input and audio tab controls. It repaints the
        /// control whose client size changed, and does nothing if the sender is not a TabControl.
        /// </summary>
        private void mainTabControl_ClientSizeChanged(object sender, EventArgs e)
        {
            (sender as TabControl)?.Refresh();
        }

        /// <summary>
        /// Opens a folder picker for the captures folder, starting at the folder the text box
        /// points to if it exists, otherwise at the DOSBox folder, otherwise at the root folder.
        /// After OK, the chosen folder is stored relative to the DOSBox folder. Any exception is
        /// shown as an error message, and the cursor is reset in every case.
        /// </summary>
        private void capturesFolderBrowseButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // Relative entries are resolved against this folder, and chosen folders are made
                // relative to it. For example, with root C:\App it is C:\App\ThirdParty\DOSBox,
                // and "capture" resolves to C:\App\ThirdParty\DOSBox\capture.
                string dosBoxDirectoryPath = System.IO.Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox");
                string fullCapturesFolderPath = string.Empty;
                // A blank text box leaves fullCapturesFolderPath empty, which sends the code to
                // the fallback folders below.
                if(this.systemTabPage.Controls["capturesFolderTextBox"].Text.Trim().Length > 0)
                {
                    // A rooted path such as D:\caps is used as it is. Anything else goes through
                    // FileHelper.GetFullPath with the DOSBox folder as base.
                    if(System.IO.Path.IsPathRooted(this.systemTabPage.Controls["capturesFolderTextBox"].Text.Trim()))
                    {
                        fullCapturesFolderPath = this.systemTabPage.Controls["capturesFolderTextBox"].Text.Trim();
                    }
                    else
                    {
                        fullCapturesFolderPath = FileHelper.GetFullPath(this.systemTabPage.Controls["capturesFolderTextBox"].Text.Trim(), dosBoxDirectoryPath);
                    }
                }
                // The start folder is used only if it currently exists on disk.
                if(string.IsNullOrEmpty(fullCapturesFolderPath) == false && System.IO.Directory.Exists(fullCapturesFolderPath))
                {
                    this.folderBrowserDialog.SelectedPath = fullCapturesFolderPath;
                }
                else
                {
                    // Falls back to the root folder when the DOSBox folder is missing.
                    if(!System.IO.Directory.Exists(dosBoxDirectoryPath))
                    {
                        this.folderBrowserDialog.SelectedPath = NamingHelper.RootFolder;
                    }
                    else
                    {
                        this.folderBrowserDialog.SelectedPath = dosBoxDirectoryPath;
                    }
                }
                if(this.folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Stores the result of FileHelper.GetRelativePath against the DOSBox folder,
                    // the same base used to resolve relative entries above.
                    this.systemTabPage.Controls["capturesFolderTextBox"].Text = FileHelper.GetRelativePath(this.folderBrowserDialog.SelectedPath, dosBoxDirectoryPath);
                }
            }
            catch(Exception ex)
            {
                // The failure is reported through the localized ErrorCouldNotSelectFolder format,
                // with the exception message filled in.
                MessageBoxHelper.ShowError(this, string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotSelectFolder, ex.Message));
            }
            finally
            {
                // Runs on success, cancel and error alike, so the wait cursor never stays on.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens a file picker for the mapper file. It prefers the existing file itself, then its
        /// existing parent folder, then the DOSBox folder, then the root folder. After OK it stores
        /// the chosen file relative to the DOSBox folder. Errors are shown in a message box and the
        /// cursor is reset in every case.
        /// </summary>
        private void mapperFileBrowseButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The dialog's title, filter and extension are set on every call, replacing the
                // DefaultExt of "exe" set in InitializeComponent.
                this.openFileDialog.Title = Strings.LabelChooseMapperFile;
                this.openFileDialog.DefaultExt = ".map";
                this.openFileDialog.Filter = Strings.LabelMapperFileBrowseFilter;
                this.openFileDialog.FilterIndex = 0;
                string fullMapperFolderPath = string.Empty;
                string dosBoxDirectoryPath = System.IO.Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox");
                // fullMapperFolderPath holds a resolved file path, not a folder. It stays empty
                // when the text box is blank.
                if(this.systemTabPage.Controls["mapperFileTextBox"].Text.Trim().Length > 0)
                {
                    // Same resolution as the captures handler: rooted paths are kept, relative
                    // ones are resolved against the DOSBox folder.
                    if(System.IO.Path.IsPathRooted(this.systemTabPage.Controls["mapperFileTextBox"].Text.Trim()))
                    {
                        fullMapperFolderPath = this.systemTabPage.Controls["mapperFileTextBox"].Text.Trim();
                    }
                    else
                    {
                        fullMapperFolderPath = FileHelper.GetFullPath(this.systemTabPage.Controls["mapperFileTextBox"].Text.Trim(), dosBoxDirectoryPath);
                    }
                }
                if(string.IsNullOrEmpty(fullMapperFolderPath) == false && System.IO.File.Exists(fullMapperFolderPath))
                {
                    // Preselects the existing file and opens the dialog in its folder.
                    this.openFileDialog.FileName = fullMapperFolderPath;
                    this.openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(fullMapperFolderPath);
                }
                else
                {
                    // The file is missing but its folder exists, so the dialog opens there with no
                    // file name.
                    if(string.IsNullOrEmpty(fullMapperFolderPath) == false && System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fullMapperFolderPath)))
                    {
                        this.openFileDialog.FileName = string.Empty;
                        this.openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(fullMapperFolderPath);
                    }
                    else
                    {
                        // No usable path from the text box, so the dialog starts in the DOSBox
                        // folder if it exists.
                        if(System.IO.Directory.Exists(dosBoxDirectoryPath))
                        {
                            this.openFileDialog.FileName = string.Empty;
                            this.openFileDialog.InitialDirectory = dosBoxDirectoryPath;
                        }
                        else
                        {
                            // Last fallback when the DOSBox folder is also missing.
                            this.openFileDialog.FileName = string.Empty;
                            this.openFileDialog.InitialDirectory = NamingHelper.RootFolder;
                        }
                    }
                }
                if(this.openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Stores the chosen file relative to the DOSBox folder. For example,
                    // C:\App\ThirdParty\DOSBox\my.map would be passed to GetRelativePath with that
                    // folder as base.
                    this.systemTabPage.Controls["mapperFileTextBox"].Text = FileHelper.GetRelativePath(this.openFileDialog.FileName, dosBoxDirectoryPath);
                }
            }
            catch(Exception ex)
            {
                // Reports the failure through the localized ErrorCouldNotSelectMapperFile format
                // with the exception message.
                MessageBoxHelper.ShowError(this, string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotSelectMapperFile, ex.Message));
            }
            finally
            {
                // Resets the wait cursor whether the dialog succeeded, was cancelled or threw.
                this.Cursor = Cursors.Default;
            }
        }

        #endregion
    }
}
