namespace User
{
    partial class ChatForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox MBX;
        private System.Windows.Forms.Panel CINPUTPANEL;
        private System.Windows.Forms.Button BTN_SEND;
        private System.Windows.Forms.TextBox CINPUT;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.MBX = new System.Windows.Forms.RichTextBox();
            this.CINPUTPANEL = new System.Windows.Forms.Panel();
            this.CINPUT = new System.Windows.Forms.TextBox();
            this.BTN_SEND = new System.Windows.Forms.Button();
            this.CINPUTPANEL.SuspendLayout();
            this.SuspendLayout();
            // 
            // MBX
            // 
            this.MBX.Location = new System.Drawing.Point(2, 2);
            this.MBX.Margin = new System.Windows.Forms.Padding(10);
            this.MBX.Name = "MBX";
            this.MBX.Size = new System.Drawing.Size(162, 102);
            this.MBX.TabIndex = 0;
            this.MBX.Text = "";
            this.MBX.WordWrap = false;
            this.MBX.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MBX_KeyDown);
            this.MBX.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MBX_KeyPress);
            this.MBX.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MBX_KeyUp);
            // 
            // CINPUTPANEL
            // 
            this.CINPUTPANEL.BackColor = System.Drawing.Color.Gold;
            this.CINPUTPANEL.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.CINPUTPANEL.Controls.Add(this.CINPUT);
            this.CINPUTPANEL.ForeColor = System.Drawing.Color.White;
            this.CINPUTPANEL.Location = new System.Drawing.Point(2, 139);
            this.CINPUTPANEL.Name = "CINPUTPANEL";
            this.CINPUTPANEL.Size = new System.Drawing.Size(315, 25);
            this.CINPUTPANEL.TabIndex = 2;
            // 
            // CINPUT
            // 
            this.CINPUT.BackColor = System.Drawing.Color.Gold;
            this.CINPUT.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.CINPUT.Font = new System.Drawing.Font("돋움", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.CINPUT.ForeColor = System.Drawing.Color.Black;
            this.CINPUT.Location = new System.Drawing.Point(7, 3);
            this.CINPUT.Name = "CINPUT";
            this.CINPUT.Size = new System.Drawing.Size(217, 14);
            this.CINPUT.TabIndex = 3;
            this.CINPUT.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CINPUT_KeyDown);
            // 
            // BTN_SEND
            // 
            this.BTN_SEND.ForeColor = System.Drawing.SystemColors.WindowText;
            this.BTN_SEND.Location = new System.Drawing.Point(323, 142);
            this.BTN_SEND.Name = "BTN_SEND";
            this.BTN_SEND.Size = new System.Drawing.Size(61, 22);
            this.BTN_SEND.TabIndex = 2;
            this.BTN_SEND.Text = "보내기";
            this.BTN_SEND.UseVisualStyleBackColor = true;
            this.BTN_SEND.Click += new System.EventHandler(this.BTN_SEND_Click);
            // 
            // ChatForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(423, 165);
            this.Controls.Add(this.CINPUTPANEL);
            this.Controls.Add(this.BTN_SEND);
            this.Controls.Add(this.MBX);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChatForm";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChatForm_FormClosing);
            this.Load += new System.EventHandler(this.ChatForm_Load);
            this.Resize += new System.EventHandler(this.ChatForm_Resize);
            this.CINPUTPANEL.ResumeLayout(false);
            this.CINPUTPANEL.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
