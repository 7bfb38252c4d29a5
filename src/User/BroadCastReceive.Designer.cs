namespace User
{
    partial class BroadCastReceive
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView LV_BD;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button BTN_CLOSE;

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
            this.components = new System.ComponentModel.Container();
            this.LV_BD = new System.Windows.Forms.ListView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.BTN_CLOSE = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LV_BD
            // 
            this.LV_BD.HideSelection = false;
            this.LV_BD.Location = new System.Drawing.Point(15, 34);
            this.LV_BD.Name = "LV_BD";
            this.LV_BD.Size = new System.Drawing.Size(199, 162);
            this.LV_BD.TabIndex = 0;
            this.LV_BD.UseCompatibleStateImageBehavior = false;
            this.LV_BD.View = System.Windows.Forms.View.Details;
            this.LV_BD.DoubleClick += new System.EventHandler(this.LV_BD_DoubleClick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.LV_BD);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(230, 212);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "교실 정보";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // BTN_CLOSE
            // 
            this.BTN_CLOSE.Location = new System.Drawing.Point(81, 233);
            this.BTN_CLOSE.Name = "BTN_CLOSE";
            this.BTN_CLOSE.Size = new System.Drawing.Size(91, 32);
            this.BTN_CLOSE.TabIndex = 2;
            this.BTN_CLOSE.Text = "닫 기";
            this.BTN_CLOSE.UseVisualStyleBackColor = true;
            this.BTN_CLOSE.Click += new System.EventHandler(this.BTN_CLOSE_Click);
            // 
            // BroadCastReceive
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(253, 275);
            this.Controls.Add(this.BTN_CLOSE);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BroadCastReceive";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.BroadCastReceive_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
