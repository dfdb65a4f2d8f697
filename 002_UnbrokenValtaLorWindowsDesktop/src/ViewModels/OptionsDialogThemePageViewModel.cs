/*
 * Gives the options dialog a page where the user edits the dialog's five colors and its contrast
 * multiplier. The constructor loads working copies from Root.DataManager.Settings. Edits then come
 * from color pickers opened by clicking labels, from two preset commands, or from the contrast
 * binding. Each edit is pushed to App.UpdateDialogColors so the dialog restyles at once, but
 * nothing reaches the settings until Save copies the working values back and asks App to reapply
 * them from settings.
 */
using Caliburn.Micro;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using WF = System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsDialogThemePageViewModel : OptionsPageViewModelBase
    {
        /// <summary>
        /// Set once AttachView has finished its first pass, so later attaches return before adding
        /// a second PreviewMouseDown handler to the same labels.
        /// </summary>
        private bool _IsViewHooked;

        /// <summary>
        /// Working copies edited by this page; Save is the only code here that writes them back to
        /// settings.
        /// </summary>
        private Color m_AccentColor;
        private Color m_HightlightColor;
        private Color m_BackgroundColor;
        private Color m_BorderColor;
        private Color m_ForegroundColor;
        private Single m_ContrastMultiplier;

        /// <summary>
        /// Settings store colors in a type that ColorHelper.ConvertColor turns into WPF colors here
        /// and back again in Save.
        /// </summary>
        public OptionsDialogThemePageViewModel()
            : base(Strings.LabelDialogTheme)
        {
            m_AccentColor = ColorHelper.ConvertColor(Root.DataManager.Settings.DialogAccentColor);
            m_HightlightColor = ColorHelper.ConvertColor(Root.DataManager.Settings.DialogHighlightColor);
            m_BackgroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.DialogBackgroundColor);
            m_BorderColor = ColorHelper.ConvertColor(Root.DataManager.Settings.DialogBorderColor);
            m_ForegroundColor = ColorHelper.ConvertColor(Root.DataManager.Settings.DialogForegroundColor);
            m_ContrastMultiplier = Root.DataManager.Settings.DialogContrastMultiplier;
        }

        public String AccentColorLabel => Strings.LabelAccentColorColon;
        public String HighlightColorLabel => Strings.LabelHighlightColorColon;
        public String BackgroundColorLabel => Strings.LabelBackgroundColorColon;
        public String BorderColorLabel => Strings.LabelBorderColorColon;
        public String ForegroundColorLabel => Strings.LabelForegroundColorColon;
        public String ContrastLabel => Strings.LabelContrastColon;

        public String UseDefaultDarkThemeColorsLabel => Strings.LabelUseDefaultDarkThemeColors;
        public String UseDefaultLightThemeColorsLabel => Strings.LabelUseDefaultLightThemeColors;

        /// <summary>
        /// Each read builds a new brush from the current field, so a binding only updates when one
        /// of these names is raised, which the matching Color setter does.
        /// </summary>
        public SolidColorBrush AccentBrush => new SolidColorBrush(m_AccentColor);
        public SolidColorBrush HighlightBrush => new SolidColorBrush(m_HightlightColor);
        public SolidColorBrush BackgroundBrush => new SolidColorBrush(m_BackgroundColor);
        public SolidColorBrush BorderBrush => new SolidColorBrush(m_BorderColor);
        public SolidColorBrush ForegroundBrush => new SolidColorBrush(m_ForegroundColor);

        /// <summary>
        /// A new command is built on every read, and each one calls the matching preset method when
        /// it runs.
        /// </summary>
        public ActionCommand UseDefaultDarkThemeColorsCommand => new ActionCommand(() => this.UseDefaultDarkThemeColors());
        public ActionCommand UseDefaultLightThemeColorsCommand => new ActionCommand(() => this.UseDefaultLightThemeColors());

        public Color AccentColor
        {
            get { return m_AccentColor; }
            // Both the color and its brush are raised so that swatches bound to either refresh;
            // the dialog itself is restyled only by the UpdateDialogColors calls elsewhere. The
            // other four color setters follow the same pattern.
            set
            {
                m_AccentColor = value;
                this.NotifyOfPropertyChange(() => this.AccentColor);
                this.NotifyOfPropertyChange(() => this.AccentBrush);
            }
        }

        public Color HighlightColor
        {
            get { return m_HightlightColor; }
            set
            {
                m_HightlightColor = value;
                this.NotifyOfPropertyChange(() => this.HighlightColor);
                this.NotifyOfPropertyChange(() => this.HighlightBrush);
            }
        }

        public Color BackgroundColor
        {
            get { return m_BackgroundColor; }
            set
            {
                m_BackgroundColor = value;
                this.NotifyOfPropertyChange(() => this.BackgroundColor);
                this.NotifyOfPropertyChange(() => this.BackgroundBrush);
            }
        }

        public Color BorderColor
        {
            get { return m_BorderColor; }
            set
            {
                m_BorderColor = value;
                this.NotifyOfPropertyChange(() => this.BorderColor);
                this.NotifyOfPropertyChange(() => this.BorderBrush);
            }
        }

        public Color ForegroundColor
        {
            get { return m_ForegroundColor; }
            set
            {
                m_ForegroundColor = value;
                this.NotifyOfPropertyChange(() => this.ForegroundColor);
                this.NotifyOfPropertyChange(() => this.ForegroundBrush);
            }
        }

        public Single ContrastMultiplier
        {
            get { return m_ContrastMultiplier; }
            // Unlike the color setters, this setter restyles the dialog at once, using all six
            // current working values.
            set
            {
                m_ContrastMultiplier = value;
                this.NotifyOfPropertyChange(() => this.ContrastMultiplier);
                App.UpdateDialogColors(m_AccentColor, m_HightlightColor, m_BackgroundColor, m_BorderColor, m_ForegroundColor, m_ContrastMultiplier);
            }
        }

        /// <summary>
        /// The base attach runs first on every call, so the view is attached even when the hook
        /// step below is skipped.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            if (_IsViewHooked)
                return;

            // When this call returns false, the page is marked as hooked without any handlers, so
            // clicking the labels opens no color picker.
            if (!global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy())
            {
                _IsViewHooked = true;
                return;
            }

            // Every Label in the view's visual tree gets a handler, but only the five names in the
            // switch choose a color; any other label still reaches the update call after the
            // switch.
            foreach (var eachLabel in ViewModelBase.GetVisuals(this.View).OfType<Label>())
            {
                eachLabel.PreviewMouseDown += (s, e) => {
                    switch (eachLabel.Name)
                    {
                        case "SetAccent":
                            // The WPF color is turned into a System.Drawing color for the WinForms
                            // picker, and the result is turned back. Because PickColor returns its
                            // input on cancel, a cancel reassigns the same color.
                            this.AccentColor = ColorHelper.ConvertColor(
                                PickColor(
                                    ColorHelper.ConvertColor(this.AccentColor)));
                            break;

                        case "SetHighlight":
                            this.HighlightColor = ColorHelper.ConvertColor(
                                PickColor(
                                    ColorHelper.ConvertColor(this.HighlightColor)));
                            break;

                        case "SetBackground":
                            this.BackgroundColor = ColorHelper.ConvertColor(
                                PickColor(
                                    ColorHelper.ConvertColor(this.BackgroundColor)));
                            break;

                        case "SetBorder":
                            this.BorderColor = ColorHelper.ConvertColor(
                                PickColor(
                                    ColorHelper.ConvertColor(this.BorderColor)));
                            break;

                        case "SetForeground":
                            this.ForegroundColor = ColorHelper.ConvertColor(
                                PickColor(
                                    ColorHelper.ConvertColor(this.ForegroundColor)));
                            break;
                    }

                    // This single call after the switch restyles the dialog with the new color,
                    // because the color setters only raise change notifications.
                    App.UpdateDialogColors(m_AccentColor, m_HightlightColor, m_BackgroundColor, m_BorderColor, m_ForegroundColor, m_ContrastMultiplier);
                };
            }

            _IsViewHooked = true;
            return;
        }

        /// <summary>
        /// The dialog opens with the given color preselected and is disposed by the using block. OK
        /// returns the chosen color and any other result returns the input unchanged.
        /// </summary>
        static System.Drawing.Color PickColor(System.Drawing.Color color)
        {
            using (WF.ColorDialog cd = new WF.ColorDialog { AnyColor = true, FullOpen = true, Color = color })
                return cd.ShowDialog() == WF.DialogResult.OK ? cd.Color : color;
        }

        /// <summary>
        /// Converts each working color back to the settings type, then asks App to reapply the
        /// dialog colors from the saved settings.
        /// </summary>
        public override void Save()
        {
            Root.DataManager.Settings.DialogAccentColor = ColorHelper.ConvertColor(m_AccentColor);
            Root.DataManager.Settings.DialogHighlightColor = ColorHelper.ConvertColor(m_HightlightColor);
            Root.DataManager.Settings.DialogBackgroundColor = ColorHelper.ConvertColor(m_BackgroundColor);
            Root.DataManager.Settings.DialogBorderColor = ColorHelper.ConvertColor(m_BorderColor);
            Root.DataManager.Settings.DialogForegroundColor = ColorHelper.ConvertColor(m_ForegroundColor);
            Root.DataManager.Settings.DialogContrastMultiplier = m_ContrastMultiplier;
            App.UpdateDialogColorsFromSettings(true);
        }

        /// <summary>
        /// Every preset color is fully opaque (alpha 255). ContrastMultiplier is assigned last, so
        /// its setter's live update already sees all five new colors.
        /// </summary>
        void UseDefaultDarkThemeColors()
        {
            this.AccentColor = global::System.Windows.Media.Color.FromArgb(255, 65, 100, 148);
            this.HighlightColor = global::System.Windows.Media.Color.FromArgb(255, 76, 79, 98);
            this.BackgroundColor = global::System.Windows.Media.Color.FromArgb(255, 42, 43, 52);
            this.BorderColor = global::System.Windows.Media.Color.FromArgb(255, 42, 43, 52);
            this.ForegroundColor = global::System.Windows.Media.Color.FromArgb(255, 240, 240, 240);
            this.ContrastMultiplier = 1.0f;

            App.UpdateDialogColors(m_AccentColor, m_HightlightColor, m_BackgroundColor, m_BorderColor, m_ForegroundColor, m_ContrastMultiplier);
        }

        /// <summary>
        /// Uses the same order as the dark preset, but with a contrast of 0.15 instead of 1.0.
        /// </summary>
        void UseDefaultLightThemeColors()
        {
            this.AccentColor = global::System.Windows.Media.Color.FromArgb(255, 18, 116, 197);
            this.HighlightColor = global::System.Windows.Media.Color.FromArgb(255, 200, 217, 238);
            this.BackgroundColor = global::System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
            this.BorderColor = global::System.Windows.Media.Color.FromArgb(255, 230, 230, 230);
            this.ForegroundColor = global::System.Windows.Media.Color.FromArgb(255, 40, 40, 40);
            this.ContrastMultiplier = 0.15f;

            App.UpdateDialogColors(m_AccentColor, m_HightlightColor, m_BackgroundColor, m_BorderColor, m_ForegroundColor, m_ContrastMultiplier);
        }
    }
}
