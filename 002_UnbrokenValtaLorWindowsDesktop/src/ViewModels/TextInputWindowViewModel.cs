/*
 * Backs a modal text input dialog that holds a title, a message and the entered value. Cancelled
 * reports true unless OK was pressed, and the OK button is enabled only when the text is non-blank
 * or empty input is allowed. Attaching the view finds the OK button and the ValueBox text box by
 * name in the window's logical tree, then hooks text changes and the window's Closed event. The
 * constructor queues a step that saves and clears any mouse override cursor, and closing the
 * window queues its restore, so a busy cursor set elsewhere does not sit over the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
using Mouse = System.Windows.Input.Mouse;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{

    public class TextInputWindowViewModel : ViewModelBase
    {

        #region Private Fields

        //==================================================================================================================
        readonly string m_Title;
        readonly string m_Message;
        string m_Value;
        /// <summary>
        /// Starts true, so closing the window in any way other than OK, including from the title
        /// bar, counts as a cancel.
        /// </summary>
        bool m_Cancelled;
        readonly bool m_AllowEmptyInput;
        /// <summary>
        /// Null when the attached view is not a Window; then Ok_OnClick only clears Cancelled, and
        /// neither button closes anything.
        /// </summary>
        Window m_AppWindow;
        Button m_OkButton;
        /// <summary>
        /// The override cursor found when the dialog was created, put back after the window closes.
        /// </summary>
        Cursor m_SavedCursor;

        #endregion

        #region Public Properties

        //==================================================================================================================
        public string Title
        {
            get { return m_Title; }
        }

        public string Message
        {
            get { return m_Message; }
        }

        public string LabelOk
        {
            get { return Strings.LabelOk; }
        }

        public string LabelCancel
        {
            get { return Strings.LabelCancel; }
        }

        //==================================================================================================================
        public string Value
        {
            get { return m_Value; }
            // Raises no change notification; typing in the box updates it through OnValueChange.
            set { m_Value = value; }
        }

        //==================================================================================================================
        public bool Cancelled
        {
            get { return m_Cancelled; }
            private set { m_Cancelled = value; }
        }

        //==================================================================================================================
        public bool AllowEmptyValue
        {
            get { return m_AllowEmptyInput; }
        }

        #endregion

        #region Public Constructors

        //==================================================================================================================

        public TextInputWindowViewModel(string title, string message, String value = "", Boolean allowEmptyValue = false)
        {
            
            m_Title               = title;
            m_Message             = message;
            m_Value               = value;
            m_Cancelled           = true;
            m_AllowEmptyInput     = allowEmptyValue;

            // Queued through the dispatcher instead of run inside the constructor; it pairs with
            // the restore queued from AppWindow_Closed.
            Threading.Invoke(HandleDialogBodyFocusIssue, DispatcherPriority.Input);

        }//CtorTextInputWindowViewModel()

        #endregion

        #region Overrides and Event Handlers

        //==================================================================================================================
        public override void AttachView(object view, object context = null)
        {
            
            base.AttachView(view, context);
            m_AppWindow  = view as Window;

            if (m_AppWindow != null)
            {

                m_AppWindow.Closed += AppWindow_Closed;
                // Found by element name. If there is no such element or it is not a Button, the
                // result is null and the OK button is never enabled or disabled from here.
                var okButton = LogicalTreeHelper.FindLogicalNode(m_AppWindow, "Ok_OnClick") as Button;
                if (okButton != null)
                {
                    m_OkButton = okButton;
                    // Same rule as OnValueChange. Example: with allowEmptyValue false and an
                    // initial value of "  ", OK stays disabled until a non-blank character is
                    // typed.
                    m_OkButton.IsEnabled = AllowEmptyValue || !string.IsNullOrWhiteSpace(Value);
                }

                var valueBox = LogicalTreeHelper.FindLogicalNode(m_AppWindow, "ValueBox") as TextBox;
                if (valueBox != null)
                {
                    // Each edit updates Value and the OK state; focusing the box lets the user
                    // type at once.
                    valueBox.TextChanged  += OnValueChange;
                    valueBox.Focus();
                }

            }

        }//AttachView()

        //==================================================================================================================
        private void AppWindow_Closed(object sender, EventArgs e)
        {
            // Puts the saved cursor back through the dispatcher queue, the same way the
            // constructor cleared it.
            Threading.Invoke(ReleaseDialogBodyFocusIssue, DispatcherPriority.Input); 
        }//AppWindowClosed()

        #endregion

        #region Public methods, Commands
        // ------------------------------------------------------------------------------------------------ Public methods

        //==================================================================================================================
        public void Ok_OnClick()
        {
            // Cleared before Close, so Cancelled is already false when Closed handlers and any
            // code after the close run.
            Cancelled = false;
            m_AppWindow?.Close();
        }//Ok_OnClick()

        //==================================================================================================================
        public void Cancel_OnClick()
        {
            // Cancelled has stayed true since construction, so closing the window is all that is
            // needed.
            m_AppWindow?.Close();
        }//Cancel_OnClick()

        //==================================================================================================================
        public void OnValueChange(object sender, TextChangedEventArgs e)
        {
            // A null source or null text becomes an empty string, so Value is never null after an
            // edit.
            Value = (e.Source as TextBox)?.Text ?? string.Empty;
            if (m_OkButton != null)
                m_OkButton.IsEnabled = AllowEmptyValue || !string.IsNullOrWhiteSpace(Value);
        }//OnValueChange()

        #endregion

        #region Helper, Cursor
        // ------------------------------------------------------------------------------------------ Helper Methods, Cursor

        //==================================================================================================================
        void HandleDialogBodyFocusIssue()
        {
            m_SavedCursor                  = Mouse.OverrideCursor;
            // Clearing the override lets each element show its own cursor again, so the dialog
            // stays usable under a busy cursor.
            Mouse.OverrideCursor           = null;
        }//HandleDialogBodyFocusIssue()

        //==================================================================================================================
        void ReleaseDialogBodyFocusIssue()
        {
            Mouse.OverrideCursor = m_SavedCursor;
        }//ReleaseDialogBodyFocusIssue()

        #endregion

    }//TextInputWindowViewModel

}//Unbroken.ValtaLor.Windows.Desktop.ViewModels
