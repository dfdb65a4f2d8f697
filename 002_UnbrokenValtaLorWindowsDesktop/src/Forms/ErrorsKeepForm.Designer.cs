#nullable disable

using System.ComponentModel;
using System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms;

partial class ErrorsKeepForm {

    private void InitializeComponent() {
        var resources = new ComponentResourceManager(typeof(ErrorsKeepForm));
        this.listBox = new ListBox();
        this.noButton = new FormsControls.CustomButton();
        this.questionLabel = new Label();
        this.yesButton = new FormsControls.CustomButton();
        this.titleLabel = new Label();
        this.SuspendLayout();
        // 
        // listBox
        // 
        resources.ApplyResources(this.listBox, "listBox");
        this.listBox.FormattingEnabled = true;
        this.listBox.Name = "listBox";
        // 
        // noButton
        // 
        resources.ApplyResources(this.noButton, "noButton");
        this.noButton.DialogResult = DialogResult.Cancel;
        this.noButton.Name = "noButton";
        this.noButton.UseVisualStyleBackColor = true;
        this.noButton.Click += this.NoButton_Click;
        // 
        // questionLabel
        // 
        resources.ApplyResources(this.questionLabel, "questionLabel");
        this.questionLabel.Name = "questionLabel";
        // 
        // yesButton
        // 
        resources.ApplyResources(this.yesButton, "yesButton");
        this.yesButton.DialogResult = DialogResult.Cancel;
        this.yesButton.Name = "yesButton";
        this.yesButton.UseVisualStyleBackColor = true;
        this.yesButton.Click += this.YesButton_Click;
        // 
        // titleLabel
        // 
        resources.ApplyResources(this.titleLabel, "titleLabel");
        this.titleLabel.Name = "titleLabel";
        // 
        // ErrorsKeepForm
        // 
        this.AcceptButton = this.yesButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.noButton;
        this.ControlBox = false;
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.yesButton);
        this.Controls.Add(this.questionLabel);
        this.Controls.Add(this.noButton);
        this.Controls.Add(this.listBox);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ErrorsKeepForm";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
