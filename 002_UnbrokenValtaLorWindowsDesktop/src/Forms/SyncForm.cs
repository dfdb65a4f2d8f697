/*
 * Sends the collection's game ids to a sync web endpoint and shows progress while it runs. When
 * the form is shown, it collects every ValtaLorDbId that has a value and then starts a thread. The
 * thread posts the ids ten at a time with the cloud authentication token and reads a JSON reply
 * with a Success flag. It updates the progress bar and all UI through Invoke. A failed request or
 * reply shows an error and closes the form. After the last batch, the user is offered the online
 * collection page. If Invoke throws, for example when the form can no longer take calls, the
 * thread tries to close the form and stops.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Forms;

using Unbroken.ValtaLor.Windows.Desktop.FormsControls;
using Unbroken.ValtaLor.Windows.Desktop.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms {
    public class SyncForm : Form {
        public SyncForm() {
            InitializeComponent();

            // One WebClient is created per form and used only by the sync thread.
            client = new WebClient();

            Icon = Icon.FromHandle(Resources.Sync.GetHicon());
        }

        private void SyncForm_Shown(object sender, EventArgs e) {
            // The id list is built on the UI thread before the thread starts, so later changes to
            // Games don't affect this run.
            List<int> ids = Root.DataManager.Games.Values
                .Where(g => g.ValtaLorDbId.HasValue)
                .Select(g => g.ValtaLorDbId.Value)
                .ToList();

            // The thread captures i and is the only code that changes it. With an empty list the
            // loop never runs and the success prompt appears at once.
            int i = 0;
            progressBar.Maximum = ids.Count;

            new Thread(delegate() {
                while (i < ids.Count) {
                    // A batch of ids 5, 7 and 9 builds "|5|7|9"; the next step drops the leading
                    // pipe to send "5|7|9".
                    string idRange = ids.Skip(i).Take(10).Aggregate(
                        string.Empty,
                        (current, id) => current + "|" + id
                    );

                    if (!string.IsNullOrEmpty(idRange) && (idRange.Length > 1)) {
                        idRange = idRange.Substring(1);
                    }

                    NameValueCollection values = new NameValueCollection {
                        {
                            "token",
                            Root.DataManager.Settings.CloudAuthenticationToken
                        },
                        { "ids", idRange }
                    };

                    try {
                        // UploadValues sends the collection as a form-encoded POST and blocks
                        // until the reply arrives, which is why this runs off the UI thread.
                        byte[] result = client.UploadValues(
                            new Uri("https://games-database.example/api/sync"),
                            values
                        );

                        // Only the Success member of the reply is read. A reply that deserializes
                        // to null or has Success false ends the sync.
                        DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(SyncResult));
                        using (MemoryStream stream = new MemoryStream(result)) {
                            SyncResult syncResult = ser.ReadObject(stream) as SyncResult;
                            if ((syncResult == null) || !syncResult.Success) {
                                // If showing the error fails, a bare Close is still tried so the
                                // thread ends either way.
                                try {
                                    Invoke(
                                        (MethodInvoker)delegate {
                                            MessageBoxHelper.ShowError(this, Strings.ErrorSyncing);
                                            Close();
                                        }
                                    );
                                } catch {
                                    try {
                                        Invoke((MethodInvoker)Close);
                                    } catch { }
                                    return;
                                }
                                return;
                            }
                        }
                    } catch {
                        // Any exception from the request or from reading the JSON lands here,
                        // shows a connection error and stops the thread.
                        try {
                            Invoke(
                                (MethodInvoker)delegate {
                                    MessageBoxHelper.ShowError(
                                        this,
                                        Strings.ErrorCouldNotConnectToValtaLorGamesDatabase
                                    );
                                    Close();
                                }
                            );
                        } catch { }
                        return;
                    }

                    try {
                        Invoke(
                            (MethodInvoker)delegate {
                                // i is the index where this batch started, so with 25 ids the bar
                                // shows 0, 10, then 20 before the final prompt. Because i is below
                                // Count, the value never exceeds Maximum.
                                progressBar.Value = i;
                            }
                        );
                    } catch {
                        try {
                            Invoke((MethodInvoker)Close);
                        } catch { }
                        return;
                    }

                    // The step must match Take(10) so each id is sent exactly once.
                    i += 10;
                }

                try {
                    Invoke(
                        (MethodInvoker)delegate {
                            // Yes opens the collection page with the token appended; on either
                            // answer the form then closes.
                            if (MessageBoxHelper.PromptYesNo(
                                this,
                                Strings.MessageSuccessfullySynced,
                                MessageBoxDefaultButton.Button1
                            ) == DialogResult.Yes) {
                                Root.OpenWebLink(
                                    "https://games-database.example/api/collection/"
                                        + Root.DataManager.Settings.CloudAuthenticationToken
                                );
                            }
                            Close();
                        }
                    );
                } catch { }
            }).Start();
        }

        /// <summary>
        /// Closing does not signal the sync thread. It keeps running until a batch fails, an Invoke
        /// throws or the loop ends.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e) {
            Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SyncForm));
            this.label = new System.Windows.Forms.Label();
            this.cancelButton = new Unbroken.ValtaLor.Windows.Desktop.FormsControls.CustomButton();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // SyncForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.label);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SyncForm";
            this.Shown += new System.EventHandler(this.SyncForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// DataContract maps the JSON member named Success onto this property; other members in the
        /// reply are not read.
        /// </summary>
        [DataContract]
        private class SyncResult {
            [DataMember]
            public bool Success { get; set; }
        }

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label;
        private CustomButton cancelButton;
        private System.Windows.Forms.ProgressBar progressBar;
        private readonly WebClient client;
    }
}
