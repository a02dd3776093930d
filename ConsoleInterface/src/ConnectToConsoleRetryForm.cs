/*
 * Shows a dialog with an exclamation icon, a message, and Retry and Cancel buttons. Callers set
 * Message after construction, and it writes straight into the label. When the form is shown as a
 * dialog, each button closes it with its own DialogResult, Retry or Cancel, which the caller reads
 * back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ConsoleInterface
{
    public class ConnectToConsoleRetryForm : Form
    {
        #region Controller Variables
        private PictureBox mIcon;
        private Button mButtonCancel;
        private Button mButtonRetry;
        private Label mDisplayMessage;
        #endregion

        /// <summary>
        /// The property has only a setter, so the shown text cannot be read back through it.
        /// </summary>
        public string Message
        {
            set
            {
                // A null message is rejected, so the label always holds text.
                if (value == null) { throw new ArgumentNullException("Value"); }
                mDisplayMessage.Text = value;
            }
        }

        public ConnectToConsoleRetryForm()
        {
            // The flag is set only once construction has fully succeeded. If InitializeComponent
            // or the icon load throws, the finally block disposes the half-built form, and the
            // exception still propagates.
            bool Constructed = false;
            try
            {
                InitializeComponent();
                // The icon is set after InitializeComponent, because mIcon is null until that call
                // creates it.
                mIcon.Image = SystemIcons.Exclamation.ToBitmap();
                Constructed = true;
            }
            finally
            {
                if(!Constructed)
                {
                    Dispose(true);
                }
            }
        }

        #region Windows Generated
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The finally block makes sure the base form is still disposed even if disposing the
            // components throws.
            try
            {
                if( disposing )
                {
                    if( components != null )
                        components.Dispose();
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }
        /// <summary>
        /// Retry has TabIndex 0 and Cancel has 1, so Retry comes first in the tab order. The label
        /// is anchored on all four sides, so it resizes with the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.mIcon = new System.Windows.Forms.PictureBox();
            this.mButtonCancel = new System.Windows.Forms.Button();
            this.mButtonRetry = new System.Windows.Forms.Button();
            this.mDisplayMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.mIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // mIcon
            // 
            this.mIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.mIcon.Location = new System.Drawing.Point(12, 12);
            this.mIcon.Name = "mIcon";
            this.mIcon.Size = new System.Drawing.Size(32, 32);
            this.mIcon.TabIndex = 0;
            this.mIcon.TabStop = false;
            // 
            // mButtonCancel
            // 
            this.mButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mButtonCancel.Location = new System.Drawing.Point(293, 73);
            this.mButtonCancel.Name = "mButtonCancel";
            this.mButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.mButtonCancel.TabIndex = 1;
            this.mButtonCancel.Text = "&Cancel";
            this.mButtonCancel.UseVisualStyleBackColor = true;
            // 
            // mButtonRetry
            // 
            this.mButtonRetry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mButtonRetry.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.mButtonRetry.Location = new System.Drawing.Point(212, 73);
            this.mButtonRetry.Name = "mButtonRetry";
            this.mButtonRetry.Size = new System.Drawing.Size(75, 23);
            this.mButtonRetry.TabIndex = 0;
            this.mButtonRetry.Text = "&Retry";
            this.mButtonRetry.UseVisualStyleBackColor = true;
            // 
            // mDisplayMessage
            // 
            this.mDisplayMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mDisplayMessage.Location = new System.Drawing.Point(50, 12);
            this.mDisplayMessage.Name = "mDisplayMessage";
            this.mDisplayMessage.Size = new System.Drawing.Size(318, 58);
            this.mDisplayMessage.TabIndex = 2;
            this.mDisplayMessage.Text = "label1";
            // 
            // ConnectToConsoleRetryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 108);
            this.ControlBox = false;
            this.Controls.Add(this.mDisplayMessage);
            this.Controls.Add(this.mButtonRetry);
            this.Controls.Add(this.mButtonCancel);
            this.Controls.Add(this.mIcon);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectToConsoleRetryForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ConnectToConsoleRetryForm";
            ((System.ComponentModel.ISupportInitialize)(this.mIcon)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
