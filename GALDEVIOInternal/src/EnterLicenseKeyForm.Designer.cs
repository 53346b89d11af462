namespace GALDEVIOInternal
{
    partial class EnterLicenseKeyForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnterLicenseKeyForm));
            this.lblMessage = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btnPasteKey = new System.Windows.Forms.Button();
            this.btnGetKey = new System.Windows.Forms.Button();
            this.btnBuyKey = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Location = new System.Drawing.Point(13, 14);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(386, 18);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "Thank you for trying Belrovel Project Analyzer";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(13, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Please enter a valid license key";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(15, 59);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(382, 20);
            this.textBox1.TabIndex = 2;
            // 
            // btnPasteKey
            // 
            this.btnPasteKey.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPasteKey.BackgroundImage")));
            this.btnPasteKey.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnPasteKey.Location = new System.Drawing.Point(15, 85);
            this.btnPasteKey.Name = "btnPasteKey";
            this.btnPasteKey.Size = new System.Drawing.Size(46, 23);
            this.btnPasteKey.TabIndex = 3;
            this.btnPasteKey.Text = "Paste";
            this.btnPasteKey.UseVisualStyleBackColor = true;
            this.btnPasteKey.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnGetKey
            // 
            this.btnGetKey.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnGetKey.BackgroundImage")));
            this.btnGetKey.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnGetKey.Location = new System.Drawing.Point(68, 85);
            this.btnGetKey.Name = "btnGetKey";
            this.btnGetKey.Size = new System.Drawing.Size(80, 23);
            this.btnGetKey.TabIndex = 4;
            this.btnGetKey.Text = "Get Trial Key";
            this.btnGetKey.UseVisualStyleBackColor = true;
            this.btnGetKey.Click += new System.EventHandler(this.btnGetKey_Click);
            // 
            // btnBuyKey
            // 
            this.btnBuyKey.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnBuyKey.BackgroundImage")));
            this.btnBuyKey.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnBuyKey.Location = new System.Drawing.Point(155, 85);
            this.btnBuyKey.Name = "btnBuyKey";
            this.btnBuyKey.Size = new System.Drawing.Size(111, 23);
            this.btnBuyKey.TabIndex = 4;
            this.btnBuyKey.Text = "Purchase Full Key";
            this.btnBuyKey.UseVisualStyleBackColor = true;
            this.btnBuyKey.Click += new System.EventHandler(this.btnBuyKey_Click);
            // 
            // btnOK
            // 
            this.btnOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOK.BackgroundImage")));
            this.btnOK.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(273, 85);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(57, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCancel.BackgroundImage")));
            this.btnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(337, 85);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(57, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // EnterLicenseKeyForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::GALDEVIOInternal.Properties.Resources.gradient_v_lightblue;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(411, 118);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnBuyKey);
            this.Controls.Add(this.btnGetKey);
            this.Controls.Add(this.btnPasteKey);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterLicenseKeyForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Belrovel Project Analyzer";
            this.Load += new System.EventHandler(this.EnterLicenseKeyForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btnPasteKey;
        private System.Windows.Forms.Button btnGetKey;
        private System.Windows.Forms.Button btnBuyKey;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
