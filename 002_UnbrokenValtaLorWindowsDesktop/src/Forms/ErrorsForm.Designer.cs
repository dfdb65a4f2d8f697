#nullable disable

using System.ComponentModel;
using System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms;

partial class ErrorsForm {

    private void InitializeComponent() {
        var resources = new ComponentResourceManager(typeof(ErrorsForm));
        this.listBox = new ListBox();
        this.closeButton = new FormsControls.CustomButton();
        this.messageLabel = new Label();
        this.SuspendLayout();
        // 
        // listBox
        // 
        resources.ApplyResources(this.listBox, "listBox");
        this.listBox.FormattingEnabled = true;
        this.listBox.Name = "listBox";
        // 
        // closeButton
        // 
        resources.ApplyResources(this.closeButton, "closeButton");
        this.closeButton.DialogResult = DialogResult.Cancel;
        this.closeButton.Name = "closeButton";
        this.closeButton.UseVisualStyleBackColor = true;
        // 
        // messageLabel
        // 
        resources.ApplyResources(this.messageLabel, "messageLabel");
        this.messageLabel.Name = "messageLabel";
        // 
        // this
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.closeButton;
        this.Controls.Add(this.messageLabel);
        this.Controls.Add(this.closeButton);
        this.Controls.Add(this.listBox);
        this.Name = "ErrorsForm";
        this.ResumeLayout(false);
    }
}
