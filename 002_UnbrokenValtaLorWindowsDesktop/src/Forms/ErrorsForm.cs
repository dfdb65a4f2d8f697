/*
 * Shows a dialog listing error strings, with an optional message above them and a close button
 * that cancels it. The constructor must call InitializeComponent first, because the controls below
 * are created there.
 */
#nullable disable

using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms;

public partial class ErrorsForm: Form {

    private IContainer components;
    private ListBox listBox;
    private FormsControls.CustomButton closeButton;
    private Label messageLabel;

    public ErrorsForm(string text, IEnumerable<string> errors) {
        this.InitializeComponent();

        // Null or whitespace-only text leaves the label as the designer resources set it; only
        // real text replaces it and makes it visible.
        if (!string.IsNullOrWhiteSpace(text)) {
            this.messageLabel.Text = text;
            this.messageLabel.Visible = true;
        }
        this.Icon = System.Drawing.Icon.FromHandle(Properties.Resources.Error.GetHicon());

        // A null sequence just leaves the list empty; the message and icon are already set.
        if (errors == null) {
            return;
        }

        foreach (var error in errors) {
            // Null, empty and whitespace-only entries are skipped, so ["disk full", " ", null]
            // shows one line.
            if (!string.IsNullOrWhiteSpace(error)) {
                this.listBox.Items.Add(error);
            }
        }
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (this.components != null)) {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }
}
