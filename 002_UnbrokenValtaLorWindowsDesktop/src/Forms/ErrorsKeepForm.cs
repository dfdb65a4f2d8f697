/*
 * Asks the user whether to go on despite a list of errors, and reports the answer as
 * DialogResult.Yes or DialogResult.No. The designer gives both buttons DialogResult.Cancel, so the
 * click handlers set the real result. The control box is hidden, so the buttons or Escape close
 * the dialog.
 */
#nullable disable

using System.ComponentModel;
using System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms;

public partial class ErrorsKeepForm: Form {

    private IContainer components;
    private ListBox listBox;
    private FormsControls.CustomButton noButton;
    private Label questionLabel;
    private FormsControls.CustomButton yesButton;
    private Label titleLabel;

    public ErrorsKeepForm(string text, string question, string[] errors) {
        this.InitializeComponent();
        this.Icon = System.Drawing.Icon.FromHandle(Properties.Resources.Error.GetHicon());

        this.titleLabel.Text = text;
        this.questionLabel.Text = question;

        // Errors must not be null, or this loop throws. Only null or empty strings are skipped;
        // whitespace-only entries are kept.
        foreach (var error in errors) {
            if (!string.IsNullOrEmpty(error)) {
                this.listBox.Items.Add(error);
            }
        }

        // Resizes the list after the resource layout is applied, so its bottom ends a gap above
        // the Yes button; if GetDpiRatioValue(13) returns 13, a button top of 200 and a list top
        // of 50 give a height of 137.
        this.listBox.Height = this.yesButton.Top - this.listBox.Top - Rendering.GetDpiRatioValue(13);
    }

    private void YesButton_Click(object sender, System.EventArgs e) {
        // Setting Yes explicitly overrides the Cancel result the designer assigned to this button.
        this.DialogResult = DialogResult.Yes;
        this.Close();
    }

    private void NoButton_Click(object sender, System.EventArgs e) {
        // Escape clicks this button as the CancelButton, so it also returns No.
        this.DialogResult = DialogResult.No;
        this.Close();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (this.components != null)) {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }
}
