namespace BrasaRio
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            pictureBox1 = new System.Windows.Forms.PictureBox();
            pictureBox2 = new System.Windows.Forms.PictureBox();
            pictureBox3 = new System.Windows.Forms.PictureBox();
            webView_announcement = new Microsoft.Web.WebView2.WinForms.WebView2();
            webView_event = new Microsoft.Web.WebView2.WinForms.WebView2();
            progressBar = new System.Windows.Forms.ProgressBar();
            imageList1 = new System.Windows.Forms.ImageList(components);
            pictureBox5 = new System.Windows.Forms.PictureBox();
            pictureBox6 = new System.Windows.Forms.PictureBox();
            textBox2 = new System.Windows.Forms.TextBox();
            textBox1 = new System.Windows.Forms.TextBox();
            errorlog = new System.Windows.Forms.RichTextBox();
            pictureBox7 = new System.Windows.Forms.PictureBox();
            pictureBox8 = new System.Windows.Forms.PictureBox();
            pictureBox9 = new System.Windows.Forms.PictureBox();
            pictureBox10 = new System.Windows.Forms.PictureBox();
            server_inactive = new System.Windows.Forms.PictureBox();
            server_active = new System.Windows.Forms.PictureBox();
            reso1_active = new System.Windows.Forms.PictureBox();
            reso1_inactive = new System.Windows.Forms.PictureBox();
            reso2_inactive = new System.Windows.Forms.PictureBox();
            reso2_active = new System.Windows.Forms.PictureBox();
            avatar2_inactive = new System.Windows.Forms.PictureBox();
            avatar1_inactive = new System.Windows.Forms.PictureBox();
            avatar2_active = new System.Windows.Forms.PictureBox();
            avatar1_active = new System.Windows.Forms.PictureBox();
            pictureBox4 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)webView_announcement).BeginInit();
            ((System.ComponentModel.ISupportInitialize)webView_event).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox5).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox6).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox7).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox8).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox9).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox10).BeginInit();
            ((System.ComponentModel.ISupportInitialize)server_inactive).BeginInit();
            ((System.ComponentModel.ISupportInitialize)server_active).BeginInit();
            ((System.ComponentModel.ISupportInitialize)reso1_active).BeginInit();
            ((System.ComponentModel.ISupportInitialize)reso1_inactive).BeginInit();
            ((System.ComponentModel.ISupportInitialize)reso2_inactive).BeginInit();
            ((System.ComponentModel.ISupportInitialize)reso2_active).BeginInit();
            ((System.ComponentModel.ISupportInitialize)avatar2_inactive).BeginInit();
            ((System.ComponentModel.ISupportInitialize)avatar1_inactive).BeginInit();
            ((System.ComponentModel.ISupportInitialize)avatar2_active).BeginInit();
            ((System.ComponentModel.ISupportInitialize)avatar1_active).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox4).BeginInit();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.ErrorImage = null;
            pictureBox1.Image = Properties.Resources.Launcher;
            pictureBox1.InitialImage = null;
            pictureBox1.Location = new System.Drawing.Point(-2, 3);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(797, 566);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            pictureBox1.Click += pictureBox1_Click;
            // 
            // pictureBox2
            // 
            pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox2.Image = Properties.Resources.CLOSE_BTN;
            pictureBox2.Location = new System.Drawing.Point(664, 99);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new System.Drawing.Size(72, 29);
            pictureBox2.TabIndex = 2;
            pictureBox2.TabStop = false;
            pictureBox2.Click += pictureBox2_Click;
            // 
            // pictureBox3
            // 
            pictureBox3.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox3.Image = Properties.Resources.START_BTN1;
            pictureBox3.Location = new System.Drawing.Point(587, 446);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new System.Drawing.Size(149, 50);
            pictureBox3.TabIndex = 3;
            pictureBox3.TabStop = false;
            pictureBox3.Visible = false;
            pictureBox3.Click += pictureBox3_Click;
            // 
            // webView_announcement
            // 
            webView_announcement.AllowExternalDrop = true;
            webView_announcement.BackColor = System.Drawing.Color.White;
            webView_announcement.CreationProperties = null;
            webView_announcement.DefaultBackgroundColor = System.Drawing.Color.White;
            webView_announcement.Location = new System.Drawing.Point(392, 189);
            webView_announcement.Name = "webView_announcement";
            webView_announcement.Size = new System.Drawing.Size(334, 234);
            webView_announcement.TabIndex = 4;
            webView_announcement.ZoomFactor = 1D;
            webView_announcement.Click += webView_Click;
            // 
            // webView_event
            // 
            webView_event.AllowExternalDrop = true;
            webView_event.BackColor = System.Drawing.Color.White;
            webView_event.CreationProperties = null;
            webView_event.DefaultBackgroundColor = System.Drawing.Color.White;
            webView_event.Location = new System.Drawing.Point(82, 189);
            webView_event.Name = "webView_event";
            webView_event.Size = new System.Drawing.Size(272, 82);
            webView_event.TabIndex = 5;
            webView_event.ZoomFactor = 1D;
            // 
            // progressBar
            // 
            progressBar.Location = new System.Drawing.Point(82, 483);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(338, 13);
            progressBar.TabIndex = 6;
            // 
            // imageList1
            // 
            imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            imageList1.ImageSize = new System.Drawing.Size(16, 16);
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pictureBox5
            // 
            pictureBox5.BackgroundImage = (System.Drawing.Image)resources.GetObject("pictureBox5.BackgroundImage");
            pictureBox5.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox5.Location = new System.Drawing.Point(587, 100);
            pictureBox5.Name = "pictureBox5";
            pictureBox5.Size = new System.Drawing.Size(68, 29);
            pictureBox5.TabIndex = 12;
            pictureBox5.TabStop = false;
            pictureBox5.Click += pictureBox5_Click;
            // 
            // pictureBox6
            // 
            pictureBox6.BackgroundImage = (System.Drawing.Image)resources.GetObject("pictureBox6.BackgroundImage");
            pictureBox6.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            pictureBox6.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox6.Location = new System.Drawing.Point(697, 137);
            pictureBox6.Name = "pictureBox6";
            pictureBox6.Size = new System.Drawing.Size(41, 41);
            pictureBox6.TabIndex = 13;
            pictureBox6.TabStop = false;
            pictureBox6.Click += pictureBox6_Click;
            // 
            // textBox2
            // 
            textBox2.BackColor = System.Drawing.Color.White;
            textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox2.ForeColor = System.Drawing.Color.Red;
            textBox2.Location = new System.Drawing.Point(376, 455);
            textBox2.Name = "textBox2";
            textBox2.ReadOnly = true;
            textBox2.Size = new System.Drawing.Size(57, 16);
            textBox2.TabIndex = 14;
            textBox2.Text = "1.00.00";
            // 
            // textBox1
            // 
            textBox1.BackColor = System.Drawing.Color.White;
            textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox1.ForeColor = System.Drawing.Color.Red;
            textBox1.Location = new System.Drawing.Point(179, 455);
            textBox1.Name = "textBox1";
            textBox1.ReadOnly = true;
            textBox1.Size = new System.Drawing.Size(80, 16);
            textBox1.TabIndex = 10;
            textBox1.Text = "1.00.00";
            // 
            // errorlog
            // 
            errorlog.BackColor = System.Drawing.Color.FromArgb(221, 243, 241);
            errorlog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            errorlog.ForeColor = System.Drawing.Color.Red;
            errorlog.Location = new System.Drawing.Point(82, 412);
            errorlog.Name = "errorlog";
            errorlog.ReadOnly = true;
            errorlog.Size = new System.Drawing.Size(272, 27);
            errorlog.TabIndex = 15;
            errorlog.Text = "You have the latest version.";
            // 
            // pictureBox7
            // 
            pictureBox7.BackgroundImage = (System.Drawing.Image)resources.GetObject("pictureBox7.BackgroundImage");
            pictureBox7.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            pictureBox7.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox7.Location = new System.Drawing.Point(13, 172);
            pictureBox7.Name = "pictureBox7";
            pictureBox7.Size = new System.Drawing.Size(56, 20);
            pictureBox7.TabIndex = 16;
            pictureBox7.TabStop = false;
            pictureBox7.Click += pictureBox7_Click;
            // 
            // pictureBox8
            // 
            pictureBox8.BackgroundImage = (System.Drawing.Image)resources.GetObject("pictureBox8.BackgroundImage");
            pictureBox8.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            pictureBox8.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox8.Location = new System.Drawing.Point(15, 204);
            pictureBox8.Name = "pictureBox8";
            pictureBox8.Size = new System.Drawing.Size(54, 20);
            pictureBox8.TabIndex = 17;
            pictureBox8.TabStop = false;
            pictureBox8.Click += pictureBox8_Click;
            // 
            // pictureBox9
            // 
            pictureBox9.BackgroundImage = (System.Drawing.Image)resources.GetObject("pictureBox9.BackgroundImage");
            pictureBox9.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            pictureBox9.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox9.Location = new System.Drawing.Point(15, 235);
            pictureBox9.Name = "pictureBox9";
            pictureBox9.Size = new System.Drawing.Size(54, 20);
            pictureBox9.TabIndex = 18;
            pictureBox9.TabStop = false;
            pictureBox9.Click += pictureBox9_Click;
            // 
            // pictureBox10
            // 
            pictureBox10.BackgroundImage = (System.Drawing.Image)resources.GetObject("pictureBox10.BackgroundImage");
            pictureBox10.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            pictureBox10.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox10.Location = new System.Drawing.Point(16, 266);
            pictureBox10.Name = "pictureBox10";
            pictureBox10.Size = new System.Drawing.Size(54, 20);
            pictureBox10.TabIndex = 19;
            pictureBox10.TabStop = false;
            pictureBox10.Click += pictureBox10_Click;
            // 
            // server_inactive
            // 
            server_inactive.BackgroundImage = (System.Drawing.Image)resources.GetObject("server_inactive.BackgroundImage");
            server_inactive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            server_inactive.Cursor = System.Windows.Forms.Cursors.Hand;
            server_inactive.Location = new System.Drawing.Point(105, 338);
            server_inactive.Name = "server_inactive";
            server_inactive.Size = new System.Drawing.Size(18, 18);
            server_inactive.TabIndex = 20;
            server_inactive.TabStop = false;
            server_inactive.Click += server_inactive_Click;
            // 
            // server_active
            // 
            server_active.BackgroundImage = (System.Drawing.Image)resources.GetObject("server_active.BackgroundImage");
            server_active.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            server_active.Cursor = System.Windows.Forms.Cursors.Hand;
            server_active.Location = new System.Drawing.Point(105, 338);
            server_active.Name = "server_active";
            server_active.Size = new System.Drawing.Size(18, 18);
            server_active.TabIndex = 21;
            server_active.TabStop = false;
            server_active.Click += server_active_Click;
            // 
            // reso1_active
            // 
            reso1_active.BackgroundImage = (System.Drawing.Image)resources.GetObject("reso1_active.BackgroundImage");
            reso1_active.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            reso1_active.Cursor = System.Windows.Forms.Cursors.Hand;
            reso1_active.Location = new System.Drawing.Point(447, 463);
            reso1_active.Name = "reso1_active";
            reso1_active.Size = new System.Drawing.Size(12, 12);
            reso1_active.TabIndex = 22;
            reso1_active.TabStop = false;
            // 
            // reso1_inactive
            // 
            reso1_inactive.BackgroundImage = (System.Drawing.Image)resources.GetObject("reso1_inactive.BackgroundImage");
            reso1_inactive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            reso1_inactive.Cursor = System.Windows.Forms.Cursors.Hand;
            reso1_inactive.Location = new System.Drawing.Point(447, 463);
            reso1_inactive.Name = "reso1_inactive";
            reso1_inactive.Size = new System.Drawing.Size(12, 12);
            reso1_inactive.TabIndex = 23;
            reso1_inactive.TabStop = false;
            reso1_inactive.Click += reso1_inactive_Click;
            // 
            // reso2_inactive
            // 
            reso2_inactive.BackgroundImage = (System.Drawing.Image)resources.GetObject("reso2_inactive.BackgroundImage");
            reso2_inactive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            reso2_inactive.Cursor = System.Windows.Forms.Cursors.Hand;
            reso2_inactive.Location = new System.Drawing.Point(447, 484);
            reso2_inactive.Name = "reso2_inactive";
            reso2_inactive.Size = new System.Drawing.Size(12, 12);
            reso2_inactive.TabIndex = 24;
            reso2_inactive.TabStop = false;
            reso2_inactive.Click += reso2_inactive_Click;
            // 
            // reso2_active
            // 
            reso2_active.BackgroundImage = (System.Drawing.Image)resources.GetObject("reso2_active.BackgroundImage");
            reso2_active.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            reso2_active.Cursor = System.Windows.Forms.Cursors.Hand;
            reso2_active.Location = new System.Drawing.Point(447, 484);
            reso2_active.Name = "reso2_active";
            reso2_active.Size = new System.Drawing.Size(12, 12);
            reso2_active.TabIndex = 25;
            reso2_active.TabStop = false;
            // 
            // avatar2_inactive
            // 
            avatar2_inactive.BackgroundImage = (System.Drawing.Image)resources.GetObject("avatar2_inactive.BackgroundImage");
            avatar2_inactive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            avatar2_inactive.Cursor = System.Windows.Forms.Cursors.Hand;
            avatar2_inactive.Location = new System.Drawing.Point(195, 507);
            avatar2_inactive.Name = "avatar2_inactive";
            avatar2_inactive.Size = new System.Drawing.Size(18, 18);
            avatar2_inactive.TabIndex = 26;
            avatar2_inactive.TabStop = false;
            avatar2_inactive.Click += avatar2_inactive_Click;
            // 
            // avatar1_inactive
            // 
            avatar1_inactive.BackgroundImage = (System.Drawing.Image)resources.GetObject("avatar1_inactive.BackgroundImage");
            avatar1_inactive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            avatar1_inactive.Cursor = System.Windows.Forms.Cursors.Hand;
            avatar1_inactive.Location = new System.Drawing.Point(72, 507);
            avatar1_inactive.Name = "avatar1_inactive";
            avatar1_inactive.Size = new System.Drawing.Size(18, 18);
            avatar1_inactive.TabIndex = 27;
            avatar1_inactive.TabStop = false;
            avatar1_inactive.Click += avatar1_inactive_Click;
            // 
            // avatar2_active
            // 
            avatar2_active.BackgroundImage = (System.Drawing.Image)resources.GetObject("avatar2_active.BackgroundImage");
            avatar2_active.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            avatar2_active.Cursor = System.Windows.Forms.Cursors.Hand;
            avatar2_active.Location = new System.Drawing.Point(195, 507);
            avatar2_active.Name = "avatar2_active";
            avatar2_active.Size = new System.Drawing.Size(18, 18);
            avatar2_active.TabIndex = 28;
            avatar2_active.TabStop = false;
            // 
            // avatar1_active
            // 
            avatar1_active.BackgroundImage = (System.Drawing.Image)resources.GetObject("avatar1_active.BackgroundImage");
            avatar1_active.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            avatar1_active.Cursor = System.Windows.Forms.Cursors.Hand;
            avatar1_active.Location = new System.Drawing.Point(72, 507);
            avatar1_active.Name = "avatar1_active";
            avatar1_active.Size = new System.Drawing.Size(18, 18);
            avatar1_active.TabIndex = 29;
            avatar1_active.TabStop = false;
            // 
            // pictureBox4
            // 
            pictureBox4.BackgroundImage = (System.Drawing.Image)resources.GetObject("pictureBox4.BackgroundImage");
            pictureBox4.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBox4.Location = new System.Drawing.Point(370, 475);
            pictureBox4.Name = "pictureBox4";
            pictureBox4.Size = new System.Drawing.Size(71, 29);
            pictureBox4.TabIndex = 30;
            pictureBox4.TabStop = false;
            pictureBox4.Click += pictureBox4_Click;
            // 
            // Form1
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Magenta;
            ClientSize = new System.Drawing.Size(793, 559);
            Controls.Add(pictureBox4);
            Controls.Add(avatar1_active);
            Controls.Add(avatar2_active);
            Controls.Add(avatar1_inactive);
            Controls.Add(avatar2_inactive);
            Controls.Add(reso1_active);
            Controls.Add(reso2_active);
            Controls.Add(reso2_inactive);
            Controls.Add(reso1_inactive);
            Controls.Add(server_active);
            Controls.Add(server_inactive);
            Controls.Add(pictureBox10);
            Controls.Add(pictureBox9);
            Controls.Add(pictureBox8);
            Controls.Add(pictureBox7);
            Controls.Add(errorlog);
            Controls.Add(textBox2);
            Controls.Add(pictureBox6);
            Controls.Add(pictureBox5);
            Controls.Add(textBox1);
            Controls.Add(progressBar);
            Controls.Add(webView_event);
            Controls.Add(webView_announcement);
            Controls.Add(pictureBox3);
            Controls.Add(pictureBox2);
            Controls.Add(pictureBox1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "Form1";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "GW Launcher";
            Load += Form1_Load;
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox3).EndInit();
            ((System.ComponentModel.ISupportInitialize)webView_announcement).EndInit();
            ((System.ComponentModel.ISupportInitialize)webView_event).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox5).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox6).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox7).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox8).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox9).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox10).EndInit();
            ((System.ComponentModel.ISupportInitialize)server_inactive).EndInit();
            ((System.ComponentModel.ISupportInitialize)server_active).EndInit();
            ((System.ComponentModel.ISupportInitialize)reso1_active).EndInit();
            ((System.ComponentModel.ISupportInitialize)reso1_inactive).EndInit();
            ((System.ComponentModel.ISupportInitialize)reso2_inactive).EndInit();
            ((System.ComponentModel.ISupportInitialize)reso2_active).EndInit();
            ((System.ComponentModel.ISupportInitialize)avatar2_inactive).EndInit();
            ((System.ComponentModel.ISupportInitialize)avatar1_inactive).EndInit();
            ((System.ComponentModel.ISupportInitialize)avatar2_active).EndInit();
            ((System.ComponentModel.ISupportInitialize)avatar1_active).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox4).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView_announcement;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView_event;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.PictureBox pictureBox6;
        public System.Windows.Forms.ProgressBar progressBar;
        public System.Windows.Forms.TextBox textBox2;
        public System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.RichTextBox errorlog;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.Windows.Forms.PictureBox pictureBox8;
        private System.Windows.Forms.PictureBox pictureBox9;
        private System.Windows.Forms.PictureBox pictureBox10;
        private System.Windows.Forms.PictureBox server_inactive;
        private System.Windows.Forms.PictureBox server_active;
        private System.Windows.Forms.PictureBox reso1_active;
        private System.Windows.Forms.PictureBox reso1_inactive;
        private System.Windows.Forms.PictureBox reso2_inactive;
        private System.Windows.Forms.PictureBox reso2_active;
        private System.Windows.Forms.PictureBox avatar2_inactive;
        private System.Windows.Forms.PictureBox avatar1_inactive;
        private System.Windows.Forms.PictureBox avatar2_active;
        private System.Windows.Forms.PictureBox avatar1_active;
        private System.Windows.Forms.PictureBox pictureBox4;
    }
}
