namespace ScreenCaptureTool
{
    partial class PegImageBox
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
            this.panelEx1 = new ScreenCaptureTool.UserControls.PanelEx();
            this.pegImg = new System.Windows.Forms.PictureBox();
            this.pnl_LeftBorder = new System.Windows.Forms.Panel();
            this.pnl_TopBorder = new System.Windows.Forms.Panel();
            this.panelEx1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pegImg)).BeginInit();
            this.SuspendLayout();
            // 
            // panelEx1
            // 
            this.panelEx1.BorderColor = System.Drawing.Color.FromArgb(229, 229, 229);
            this.panelEx1.BorderSize = 1;
            this.panelEx1.Controls.Add(this.pegImg);
            this.panelEx1.Controls.Add(this.pnl_LeftBorder);
            this.panelEx1.Controls.Add(this.pnl_TopBorder);
            this.panelEx1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelEx1.Location = new System.Drawing.Point(0, 0);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(458, 306);
            this.panelEx1.TabIndex = 4;
            // 
            // pegImg
            // 
            this.pegImg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pegImg.Location = new System.Drawing.Point(10, 10);
            this.pegImg.Name = "pegImg";
            this.pegImg.Size = new System.Drawing.Size(448, 296);
            this.pegImg.TabIndex = 6;
            this.pegImg.TabStop = false;
            this.pegImg.DoubleClick += new System.EventHandler(this.pegImg_DoubleClick);
            this.pegImg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PegImg_MouseDown);
            this.pegImg.MouseEnter += new System.EventHandler(this.PegImg_MouseEnter);
            this.pegImg.MouseLeave += new System.EventHandler(this.PegImg_MouseLeave);
            this.pegImg.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PegImg_MouseMove);
            this.pegImg.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PegImg_MouseUp);
            // 
            // pnl_LeftBorder
            // 
            this.pnl_LeftBorder.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnl_LeftBorder.Location = new System.Drawing.Point(0, 10);
            this.pnl_LeftBorder.Name = "pnl_LeftBorder";
            this.pnl_LeftBorder.Size = new System.Drawing.Size(10, 296);
            this.pnl_LeftBorder.TabIndex = 5;
            // 
            // pnl_TopBorder
            // 
            this.pnl_TopBorder.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_TopBorder.Location = new System.Drawing.Point(0, 0);
            this.pnl_TopBorder.Name = "pnl_TopBorder";
            this.pnl_TopBorder.Size = new System.Drawing.Size(458, 10);
            this.pnl_TopBorder.TabIndex = 4;
            // 
            // PegImageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panelEx1);
            this.Name = "PegImageBox";
            this.Size = new System.Drawing.Size(458, 306);
            this.Load += new System.EventHandler(this.PegImageBox_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PegImageBox_KeyDown);
            this.panelEx1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pegImg)).EndInit();
            this.ResumeLayout(false);
        }

        private ScreenCaptureTool.UserControls.PanelEx panelEx1;
        private System.Windows.Forms.Panel pnl_LeftBorder;
        private System.Windows.Forms.Panel pnl_TopBorder;
        private System.Windows.Forms.PictureBox pegImg;
    }
}
