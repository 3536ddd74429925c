namespace Browser.PrintControl
{
    partial class FrmPrintSetting
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.lblPrintName = new System.Windows.Forms.Label();
            this.cmbPrintName = new System.Windows.Forms.ComboBox();
            this.btnOpenPrinter = new System.Windows.Forms.Button();
            this.lblLeftMargin = new System.Windows.Forms.Label();
            this.txtLeftMargin = new System.Windows.Forms.TextBox();
            this.lblTopMargin = new System.Windows.Forms.Label();
            this.txtTopMargin = new System.Windows.Forms.TextBox();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnSaveAndPrint = new System.Windows.Forms.Button();
            this.lblTip = new System.Windows.Forms.Label();
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.pnlInvoiceImg = new System.Windows.Forms.Panel();
            this.pnlPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblPrintName
            // 
            this.lblPrintName.AutoSize = true;
            this.lblPrintName.Location = new System.Drawing.Point(12, 16);
            this.lblPrintName.Name = "lblPrintName";
            this.lblPrintName.Text = "打印机：";
            // 
            // cmbPrintName
            // 
            this.cmbPrintName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPrintName.Location = new System.Drawing.Point(70, 12);
            this.cmbPrintName.Name = "cmbPrintName";
            this.cmbPrintName.Size = new System.Drawing.Size(220, 20);
            // 
            // btnOpenPrinter
            // 
            this.btnOpenPrinter.Location = new System.Drawing.Point(296, 10);
            this.btnOpenPrinter.Name = "btnOpenPrinter";
            this.btnOpenPrinter.Size = new System.Drawing.Size(75, 25);
            this.btnOpenPrinter.Text = "打印机";
            // 
            // lblLeftMargin
            // 
            this.lblLeftMargin.AutoSize = true;
            this.lblLeftMargin.Location = new System.Drawing.Point(385, 16);
            this.lblLeftMargin.Name = "lblLeftMargin";
            this.lblLeftMargin.Text = "左边距(mm)：";
            // 
            // txtLeftMargin
            // 
            this.txtLeftMargin.Location = new System.Drawing.Point(470, 12);
            this.txtLeftMargin.Name = "txtLeftMargin";
            this.txtLeftMargin.Size = new System.Drawing.Size(50, 21);
            // 
            // lblTopMargin
            // 
            this.lblTopMargin.AutoSize = true;
            this.lblTopMargin.Location = new System.Drawing.Point(530, 16);
            this.lblTopMargin.Name = "lblTopMargin";
            this.lblTopMargin.Text = "上边距(mm)：";
            // 
            // txtTopMargin
            // 
            this.txtTopMargin.Location = new System.Drawing.Point(615, 12);
            this.txtTopMargin.Name = "txtTopMargin";
            this.txtTopMargin.Size = new System.Drawing.Size(50, 21);
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(690, 10);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(75, 25);
            this.btnPrint.Text = "打印";
            // 
            // btnSaveAndPrint
            // 
            this.btnSaveAndPrint.Location = new System.Drawing.Point(775, 10);
            this.btnSaveAndPrint.Name = "btnSaveAndPrint";
            this.btnSaveAndPrint.Size = new System.Drawing.Size(95, 25);
            this.btnSaveAndPrint.Text = "保存并打印";
            // 
            // lblTip
            // 
            this.lblTip.AutoSize = true;
            this.lblTip.ForeColor = System.Drawing.Color.Red;
            this.lblTip.Location = new System.Drawing.Point(12, 42);
            this.lblTip.Name = "lblTip";
            // 
            // pnlPreview
            // 
            this.pnlPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPreview.AutoScroll = true;
            this.pnlPreview.BackColor = System.Drawing.Color.DarkGray;
            this.pnlPreview.Controls.Add(this.pnlInvoiceImg);
            this.pnlPreview.Location = new System.Drawing.Point(12, 62);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(970, 590);
            // 
            // pnlInvoiceImg
            // 
            this.pnlInvoiceImg.BackColor = System.Drawing.Color.White;
            this.pnlInvoiceImg.Location = new System.Drawing.Point(10, 10);
            this.pnlInvoiceImg.Name = "pnlInvoiceImg";
            // 
            // FrmPrintSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(994, 664);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.lblTip);
            this.Controls.Add(this.btnSaveAndPrint);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.txtTopMargin);
            this.Controls.Add(this.lblTopMargin);
            this.Controls.Add(this.txtLeftMargin);
            this.Controls.Add(this.lblLeftMargin);
            this.Controls.Add(this.btnOpenPrinter);
            this.Controls.Add(this.cmbPrintName);
            this.Controls.Add(this.lblPrintName);
            this.Name = "FrmPrintSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "打印设置";
            this.pnlPreview.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblPrintName;
        private System.Windows.Forms.ComboBox cmbPrintName;
        private System.Windows.Forms.Button btnOpenPrinter;
        private System.Windows.Forms.Label lblLeftMargin;
        private System.Windows.Forms.TextBox txtLeftMargin;
        private System.Windows.Forms.Label lblTopMargin;
        private System.Windows.Forms.TextBox txtTopMargin;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnSaveAndPrint;
        private System.Windows.Forms.Label lblTip;
        private System.Windows.Forms.Panel pnlPreview;
        private System.Windows.Forms.Panel pnlInvoiceImg;
    }
}
