namespace cBrowser
{
    partial class frmMain
    {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.wbMain = new System.Windows.Forms.WebBrowser();
            this.tmLoad = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // wbMain
            // 
            this.wbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbMain.IsWebBrowserContextMenuEnabled = false;
            this.wbMain.Location = new System.Drawing.Point(0, 0);
            this.wbMain.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbMain.Name = "wbMain";
            this.wbMain.Size = new System.Drawing.Size(649, 566);
            this.wbMain.TabIndex = 0;
            this.wbMain.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.wbMain_Navigated);
            this.wbMain.NewWindow += new System.ComponentModel.CancelEventHandler(this.wbMain_NewWindow);
            this.wbMain.ContextMenuStripChanged += new System.EventHandler(this.wbMain_ContextMenuStripChanged);
            this.wbMain.LocationChanged += new System.EventHandler(this.wbMain_LocationChanged);
            // 
            // tmLoad
            // 
            this.tmLoad.Interval = 30000;
            this.tmLoad.Tick += new System.EventHandler(this.tmLoad_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(649, 566);
            this.Controls.Add(this.wbMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(657, 600);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(657, 600);
            this.Name = "frmMain";
            this.ShowInTaskbar = false;
            this.Text = "ARC+ News";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.WebBrowser wbMain;
        private System.Windows.Forms.Timer tmLoad;
    }
}
