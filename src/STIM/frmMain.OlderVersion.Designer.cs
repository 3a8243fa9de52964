namespace STIM
{
    partial class frmMain
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabctrl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cmbVersions = new System.Windows.Forms.ComboBox();
            this.welcome_text = new System.Windows.Forms.TextBox();
            this.welcome_visit = new System.Windows.Forms.LinkLabel();
            this.welcome_title = new System.Windows.Forms.TextBox();
            this.welcome_subtitle = new System.Windows.Forms.TextBox();
            this.image1 = new System.Windows.Forms.PictureBox();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.panel8 = new System.Windows.Forms.Panel();
            this.lblCode = new System.Windows.Forms.Label();
            this.tbCode = new System.Windows.Forms.TextBox();
            this.mlicense_accept = new System.Windows.Forms.CheckBox();
            this.mlicense_rtf = new System.Windows.Forms.RichTextBox();
            this.mlicense_title = new System.Windows.Forms.TextBox();
            this.mlicense_subtitle = new System.Windows.Forms.TextBox();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbHost = new System.Windows.Forms.ComboBox();
            this.lblHost = new System.Windows.Forms.Label();
            this.lblPVendorUrl = new System.Windows.Forms.LinkLabel();
            this.lblPVendorname = new System.Windows.Forms.Label();
            this.app_vendor = new System.Windows.Forms.Label();
            this.lblPBuild = new System.Windows.Forms.Label();
            this.lblPName = new System.Windows.Forms.Label();
            this.lbProducts = new System.Windows.Forms.ListBox();
            this.app_title = new System.Windows.Forms.TextBox();
            this.app_subtitle = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.close_restart = new System.Windows.Forms.CheckBox();
            this.lbApps = new System.Windows.Forms.ListBox();
            this.close_title = new System.Windows.Forms.TextBox();
            this.close_subtitle = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lbTargets = new System.Windows.Forms.CheckedListBox();
            this.target_text = new System.Windows.Forms.TextBox();
            this.target_title = new System.Windows.Forms.TextBox();
            this.target_subtitle = new System.Windows.Forms.TextBox();
            this.image2 = new System.Windows.Forms.PictureBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.panel5 = new System.Windows.Forms.Panel();
            this.license_accept = new System.Windows.Forms.CheckBox();
            this.license_rtf = new System.Windows.Forms.RichTextBox();
            this.license_title = new System.Windows.Forms.TextBox();
            this.license_subtitle = new System.Windows.Forms.TextBox();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.panel6 = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lbFiles = new System.Windows.Forms.ListBox();
            this.install_text = new System.Windows.Forms.TextBox();
            this.install_title = new System.Windows.Forms.TextBox();
            this.install_subtitle = new System.Windows.Forms.TextBox();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.panel7 = new System.Windows.Forms.Panel();
            this.done_text = new System.Windows.Forms.TextBox();
            this.done_title = new System.Windows.Forms.TextBox();
            this.done_subtitle = new System.Windows.Forms.TextBox();
            this.image3 = new System.Windows.Forms.PictureBox();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnForward = new System.Windows.Forms.Button();
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.saveDlg = new System.Windows.Forms.SaveFileDialog();
            this.coverpanel = new System.Windows.Forms.Panel();
            this.cmbLang = new System.Windows.Forms.ComboBox();
            this.tabctrl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image1)).BeginInit();
            this.tabPage8.SuspendLayout();
            this.panel8.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panel4.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image2)).BeginInit();
            this.tabPage4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.panel6.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.panel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image3)).BeginInit();
            this.SuspendLayout();
            // 
            // tabctrl
            // 
            this.tabctrl.Controls.Add(this.tabPage1);
            this.tabctrl.Controls.Add(this.tabPage8);
            this.tabctrl.Controls.Add(this.tabPage7);
            this.tabctrl.Controls.Add(this.tabPage3);
            this.tabctrl.Controls.Add(this.tabPage2);
            this.tabctrl.Controls.Add(this.tabPage4);
            this.tabctrl.Controls.Add(this.tabPage5);
            this.tabctrl.Controls.Add(this.tabPage6);
            this.tabctrl.Location = new System.Drawing.Point(-10, 0);
            this.tabctrl.Margin = new System.Windows.Forms.Padding(0);
            this.tabctrl.Name = "tabctrl";
            this.tabctrl.SelectedIndex = 0;
            this.tabctrl.Size = new System.Drawing.Size(1536, 746);
            this.tabctrl.TabIndex = 0;
            this.tabctrl.TabStop = false;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panel2);
            this.tabPage1.Controls.Add(this.image1);
            this.tabPage1.Location = new System.Drawing.Point(4, 34);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(6);
            this.tabPage1.Size = new System.Drawing.Size(1528, 708);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Welcome";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.cmbVersions);
            this.panel2.Controls.Add(this.welcome_text);
            this.panel2.Controls.Add(this.welcome_visit);
            this.panel2.Controls.Add(this.welcome_title);
            this.panel2.Controls.Add(this.welcome_subtitle);
            this.panel2.Location = new System.Drawing.Point(320, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(6);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(952, 712);
            this.panel2.TabIndex = 5;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // cmbVersions
            // 
            this.cmbVersions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVersions.FormattingEnabled = true;
            this.cmbVersions.Items.AddRange(new object[] {
            "Release versions",
            "Beta versions"});
            this.cmbVersions.Location = new System.Drawing.Point(52, 354);
            this.cmbVersions.Margin = new System.Windows.Forms.Padding(6);
            this.cmbVersions.Name = "cmbVersions";
            this.cmbVersions.Size = new System.Drawing.Size(234, 33);
            this.cmbVersions.TabIndex = 13;
            this.cmbVersions.SelectedIndexChanged += new System.EventHandler(this.cmbVersions_SelectedIndexChanged);
            // 
            // welcome_text
            // 
            this.welcome_text.BackColor = System.Drawing.Color.White;
            this.welcome_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.welcome_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.welcome_text.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.welcome_text.Location = new System.Drawing.Point(52, 290);
            this.welcome_text.Margin = new System.Windows.Forms.Padding(6);
            this.welcome_text.Multiline = true;
            this.welcome_text.Name = "welcome_text";
            this.welcome_text.ReadOnly = true;
            this.welcome_text.Size = new System.Drawing.Size(798, 77);
            this.welcome_text.TabIndex = 5;
            this.welcome_text.TabStop = false;
            this.welcome_text.Text = "Intializing, please wait ... ";
            // 
            // welcome_visit
            // 
            this.welcome_visit.AutoSize = true;
            this.welcome_visit.Location = new System.Drawing.Point(46, 625);
            this.welcome_visit.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.welcome_visit.Name = "welcome_visit";
            this.welcome_visit.Size = new System.Drawing.Size(146, 25);
            this.welcome_visit.TabIndex = 4;
            this.welcome_visit.TabStop = true;
            this.welcome_visit.Text = "welcome_visit";
            this.welcome_visit.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.welcome_visit_LinkClicked);
            // 
            // welcome_title
            // 
            this.welcome_title.BackColor = System.Drawing.Color.White;
            this.welcome_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.welcome_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.welcome_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.welcome_title.Location = new System.Drawing.Point(46, 73);
            this.welcome_title.Margin = new System.Windows.Forms.Padding(6);
            this.welcome_title.Multiline = true;
            this.welcome_title.Name = "welcome_title";
            this.welcome_title.ReadOnly = true;
            this.welcome_title.Size = new System.Drawing.Size(784, 117);
            this.welcome_title.TabIndex = 3;
            this.welcome_title.TabStop = false;
            this.welcome_title.Text = "Welcome to MivaDor MT Installation and Update Manager";
            this.welcome_title.TextChanged += new System.EventHandler(this.welcome_title_TextChanged);
            // 
            // welcome_subtitle
            // 
            this.welcome_subtitle.BackColor = System.Drawing.Color.White;
            this.welcome_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.welcome_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.welcome_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.welcome_subtitle.Location = new System.Drawing.Point(52, 202);
            this.welcome_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.welcome_subtitle.Multiline = true;
            this.welcome_subtitle.Name = "welcome_subtitle";
            this.welcome_subtitle.ReadOnly = true;
            this.welcome_subtitle.Size = new System.Drawing.Size(798, 77);
            this.welcome_subtitle.TabIndex = 2;
            this.welcome_subtitle.TabStop = false;
            this.welcome_subtitle.Text = "This installer will guid you through the process of installing and/or updating of" +
    " any MivaDor product";
            // 
            // image1
            // 
            this.image1.ErrorImage = null;
            this.image1.Image = global::STIM.Properties.Resources.image1;
            this.image1.InitialImage = null;
            this.image1.Location = new System.Drawing.Point(0, 0);
            this.image1.Margin = new System.Windows.Forms.Padding(6);
            this.image1.Name = "image1";
            this.image1.Size = new System.Drawing.Size(320, 706);
            this.image1.TabIndex = 4;
            this.image1.TabStop = false;
            this.image1.WaitOnLoad = true;
            // 
            // tabPage8
            // 
            this.tabPage8.Controls.Add(this.panel8);
            this.tabPage8.Location = new System.Drawing.Point(4, 34);
            this.tabPage8.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Size = new System.Drawing.Size(1528, 708);
            this.tabPage8.TabIndex = 7;
            this.tabPage8.Text = "Agreement #1";
            this.tabPage8.UseVisualStyleBackColor = true;
            // 
            // panel8
            // 
            this.panel8.BackColor = System.Drawing.Color.White;
            this.panel8.Controls.Add(this.lblCode);
            this.panel8.Controls.Add(this.tbCode);
            this.panel8.Controls.Add(this.mlicense_accept);
            this.panel8.Controls.Add(this.mlicense_rtf);
            this.panel8.Controls.Add(this.mlicense_title);
            this.panel8.Controls.Add(this.mlicense_subtitle);
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Margin = new System.Windows.Forms.Padding(6);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(1296, 704);
            this.panel8.TabIndex = 8;
            // 
            // lblCode
            // 
            this.lblCode.AutoSize = true;
            this.lblCode.Location = new System.Drawing.Point(758, 656);
            this.lblCode.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(107, 25);
            this.lblCode.TabIndex = 19;
            this.lblCode.Text = "Passcode";
            // 
            // tbCode
            // 
            this.tbCode.Location = new System.Drawing.Point(878, 650);
            this.tbCode.Margin = new System.Windows.Forms.Padding(6);
            this.tbCode.Name = "tbCode";
            this.tbCode.Size = new System.Drawing.Size(296, 31);
            this.tbCode.TabIndex = 18;
            // 
            // mlicense_accept
            // 
            this.mlicense_accept.AutoSize = true;
            this.mlicense_accept.Location = new System.Drawing.Point(34, 650);
            this.mlicense_accept.Margin = new System.Windows.Forms.Padding(6);
            this.mlicense_accept.Name = "mlicense_accept";
            this.mlicense_accept.Size = new System.Drawing.Size(104, 29);
            this.mlicense_accept.TabIndex = 5;
            this.mlicense_accept.Text = "Accept";
            this.mlicense_accept.UseVisualStyleBackColor = true;
            // 
            // mlicense_rtf
            // 
            this.mlicense_rtf.Location = new System.Drawing.Point(32, 167);
            this.mlicense_rtf.Margin = new System.Windows.Forms.Padding(6);
            this.mlicense_rtf.Name = "mlicense_rtf";
            this.mlicense_rtf.ReadOnly = true;
            this.mlicense_rtf.Size = new System.Drawing.Size(1142, 467);
            this.mlicense_rtf.TabIndex = 4;
            this.mlicense_rtf.TabStop = false;
            this.mlicense_rtf.Text = "";
            // 
            // mlicense_title
            // 
            this.mlicense_title.BackColor = System.Drawing.Color.White;
            this.mlicense_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mlicense_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.mlicense_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mlicense_title.Location = new System.Drawing.Point(34, 37);
            this.mlicense_title.Margin = new System.Windows.Forms.Padding(6);
            this.mlicense_title.Multiline = true;
            this.mlicense_title.Name = "mlicense_title";
            this.mlicense_title.ReadOnly = true;
            this.mlicense_title.Size = new System.Drawing.Size(1098, 67);
            this.mlicense_title.TabIndex = 3;
            this.mlicense_title.TabStop = false;
            this.mlicense_title.Text = "EULA";
            // 
            // mlicense_subtitle
            // 
            this.mlicense_subtitle.BackColor = System.Drawing.Color.White;
            this.mlicense_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mlicense_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.mlicense_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mlicense_subtitle.Location = new System.Drawing.Point(44, 96);
            this.mlicense_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.mlicense_subtitle.Multiline = true;
            this.mlicense_subtitle.Name = "mlicense_subtitle";
            this.mlicense_subtitle.ReadOnly = true;
            this.mlicense_subtitle.Size = new System.Drawing.Size(798, 77);
            this.mlicense_subtitle.TabIndex = 2;
            this.mlicense_subtitle.TabStop = false;
            this.mlicense_subtitle.Text = "See bewlo ...";
            // 
            // tabPage7
            // 
            this.tabPage7.Controls.Add(this.panel1);
            this.tabPage7.Controls.Add(this.pictureBox1);
            this.tabPage7.Location = new System.Drawing.Point(4, 34);
            this.tabPage7.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Padding = new System.Windows.Forms.Padding(6);
            this.tabPage7.Size = new System.Drawing.Size(1528, 708);
            this.tabPage7.TabIndex = 6;
            this.tabPage7.Text = "Application";
            this.tabPage7.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.cmbHost);
            this.panel1.Controls.Add(this.lblHost);
            this.panel1.Controls.Add(this.lblPVendorUrl);
            this.panel1.Controls.Add(this.lblPVendorname);
            this.panel1.Controls.Add(this.app_vendor);
            this.panel1.Controls.Add(this.lblPBuild);
            this.panel1.Controls.Add(this.lblPName);
            this.panel1.Controls.Add(this.lbProducts);
            this.panel1.Controls.Add(this.app_title);
            this.panel1.Controls.Add(this.app_subtitle);
            this.panel1.Location = new System.Drawing.Point(320, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(952, 712);
            this.panel1.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Webdings", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.label1.ForeColor = System.Drawing.Color.SteelBlue;
            this.label1.Location = new System.Drawing.Point(620, 338);
            this.label1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 33);
            this.label1.TabIndex = 13;
            this.label1.Text = "i";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // cmbHost
            // 
            this.cmbHost.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHost.FormattingEnabled = true;
            this.cmbHost.Location = new System.Drawing.Point(226, 246);
            this.cmbHost.Margin = new System.Windows.Forms.Padding(6);
            this.cmbHost.Name = "cmbHost";
            this.cmbHost.Size = new System.Drawing.Size(234, 33);
            this.cmbHost.TabIndex = 12;
            this.cmbHost.SelectedIndexChanged += new System.EventHandler(this.cmbHost_SelectedIndexChanged_1);
            // 
            // lblHost
            // 
            this.lblHost.AutoSize = true;
            this.lblHost.Location = new System.Drawing.Point(54, 252);
            this.lblHost.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new System.Drawing.Size(140, 25);
            this.lblHost.TabIndex = 11;
            this.lblHost.Text = "Host-platform";
            // 
            // lblPVendorUrl
            // 
            this.lblPVendorUrl.AutoSize = true;
            this.lblPVendorUrl.Location = new System.Drawing.Point(500, 463);
            this.lblPVendorUrl.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblPVendorUrl.Name = "lblPVendorUrl";
            this.lblPVendorUrl.Size = new System.Drawing.Size(110, 25);
            this.lblPVendorUrl.TabIndex = 10;
            this.lblPVendorUrl.TabStop = true;
            this.lblPVendorUrl.Text = "linkLabel1";
            this.lblPVendorUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblPVendorUrl_LinkClicked);
            // 
            // lblPVendorname
            // 
            this.lblPVendorname.AutoSize = true;
            this.lblPVendorname.Location = new System.Drawing.Point(498, 431);
            this.lblPVendorname.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblPVendorname.Name = "lblPVendorname";
            this.lblPVendorname.Size = new System.Drawing.Size(68, 25);
            this.lblPVendorname.TabIndex = 9;
            this.lblPVendorname.Text = "Name";
            // 
            // app_vendor
            // 
            this.app_vendor.AutoSize = true;
            this.app_vendor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.app_vendor.Location = new System.Drawing.Point(496, 400);
            this.app_vendor.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.app_vendor.Name = "app_vendor";
            this.app_vendor.Size = new System.Drawing.Size(95, 26);
            this.app_vendor.TabIndex = 8;
            this.app_vendor.Text = "Vendor:";
            this.app_vendor.Click += new System.EventHandler(this.label4_Click);
            // 
            // lblPBuild
            // 
            this.lblPBuild.AutoSize = true;
            this.lblPBuild.Location = new System.Drawing.Point(498, 348);
            this.lblPBuild.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblPBuild.Name = "lblPBuild";
            this.lblPBuild.Size = new System.Drawing.Size(96, 25);
            this.lblPBuild.TabIndex = 7;
            this.lblPBuild.Text = "lblPBuild";
            // 
            // lblPName
            // 
            this.lblPName.AutoSize = true;
            this.lblPName.Location = new System.Drawing.Point(498, 313);
            this.lblPName.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblPName.Name = "lblPName";
            this.lblPName.Size = new System.Drawing.Size(104, 25);
            this.lblPName.TabIndex = 5;
            this.lblPName.Text = "lblPName";
            // 
            // lbProducts
            // 
            this.lbProducts.FormattingEnabled = true;
            this.lbProducts.ItemHeight = 25;
            this.lbProducts.Location = new System.Drawing.Point(56, 310);
            this.lbProducts.Margin = new System.Windows.Forms.Padding(6);
            this.lbProducts.Name = "lbProducts";
            this.lbProducts.Size = new System.Drawing.Size(404, 329);
            this.lbProducts.TabIndex = 4;
            this.lbProducts.SelectedIndexChanged += new System.EventHandler(this.lbProducts_SelectedIndexChanged);
            // 
            // app_title
            // 
            this.app_title.BackColor = System.Drawing.Color.White;
            this.app_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.app_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.app_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.app_title.Location = new System.Drawing.Point(46, 73);
            this.app_title.Margin = new System.Windows.Forms.Padding(6);
            this.app_title.Multiline = true;
            this.app_title.Name = "app_title";
            this.app_title.ReadOnly = true;
            this.app_title.Size = new System.Drawing.Size(784, 69);
            this.app_title.TabIndex = 3;
            this.app_title.TabStop = false;
            this.app_title.Text = "Select your Product";
            // 
            // app_subtitle
            // 
            this.app_subtitle.BackColor = System.Drawing.Color.White;
            this.app_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.app_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.app_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.app_subtitle.Location = new System.Drawing.Point(52, 137);
            this.app_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.app_subtitle.Multiline = true;
            this.app_subtitle.Name = "app_subtitle";
            this.app_subtitle.ReadOnly = true;
            this.app_subtitle.Size = new System.Drawing.Size(798, 77);
            this.app_subtitle.TabIndex = 2;
            this.app_subtitle.TabStop = false;
            this.app_subtitle.Text = "This installer will guid you through the process of installing";
            // 
            // pictureBox1
            // 
            this.pictureBox1.ErrorImage = null;
            this.pictureBox1.Image = global::STIM.Properties.Resources.image1;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(320, 706);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.WaitOnLoad = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.pictureBox2);
            this.tabPage3.Controls.Add(this.panel4);
            this.tabPage3.Location = new System.Drawing.Point(4, 34);
            this.tabPage3.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(1528, 708);
            this.tabPage3.TabIndex = 8;
            this.tabPage3.Text = "Close App";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // pictureBox2
            // 
            this.pictureBox2.ErrorImage = null;
            this.pictureBox2.Image = global::STIM.Properties.Resources.image1;
            this.pictureBox2.InitialImage = null;
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(6);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(320, 706);
            this.pictureBox2.TabIndex = 7;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.WaitOnLoad = true;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.Controls.Add(this.close_restart);
            this.panel4.Controls.Add(this.lbApps);
            this.panel4.Controls.Add(this.close_title);
            this.panel4.Controls.Add(this.close_subtitle);
            this.panel4.Location = new System.Drawing.Point(320, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(6);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(952, 712);
            this.panel4.TabIndex = 6;
            // 
            // close_restart
            // 
            this.close_restart.AutoSize = true;
            this.close_restart.Location = new System.Drawing.Point(52, 604);
            this.close_restart.Margin = new System.Windows.Forms.Padding(6);
            this.close_restart.Name = "close_restart";
            this.close_restart.Size = new System.Drawing.Size(350, 29);
            this.close_restart.TabIndex = 6;
            this.close_restart.Text = "Re-start instances when finished";
            this.close_restart.UseVisualStyleBackColor = true;
            // 
            // lbApps
            // 
            this.lbApps.FormattingEnabled = true;
            this.lbApps.ItemHeight = 25;
            this.lbApps.Location = new System.Drawing.Point(56, 287);
            this.lbApps.Margin = new System.Windows.Forms.Padding(6);
            this.lbApps.Name = "lbApps";
            this.lbApps.Size = new System.Drawing.Size(740, 279);
            this.lbApps.TabIndex = 5;
            // 
            // close_title
            // 
            this.close_title.BackColor = System.Drawing.Color.White;
            this.close_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.close_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.close_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.close_title.Location = new System.Drawing.Point(46, 73);
            this.close_title.Margin = new System.Windows.Forms.Padding(6);
            this.close_title.Multiline = true;
            this.close_title.Name = "close_title";
            this.close_title.ReadOnly = true;
            this.close_title.Size = new System.Drawing.Size(784, 52);
            this.close_title.TabIndex = 3;
            this.close_title.TabStop = false;
            this.close_title.Text = "MetaTrader will be closed";
            // 
            // close_subtitle
            // 
            this.close_subtitle.BackColor = System.Drawing.Color.White;
            this.close_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.close_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.close_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.close_subtitle.Location = new System.Drawing.Point(52, 138);
            this.close_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.close_subtitle.Multiline = true;
            this.close_subtitle.Name = "close_subtitle";
            this.close_subtitle.ReadOnly = true;
            this.close_subtitle.Size = new System.Drawing.Size(798, 137);
            this.close_subtitle.TabIndex = 2;
            this.close_subtitle.TabStop = false;
            this.close_subtitle.Text = "The installer found one or more active MetaTrader instances. Click next to close" +
    " them. ";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.panel3);
            this.tabPage2.Controls.Add(this.image2);
            this.tabPage2.Location = new System.Drawing.Point(4, 34);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(6);
            this.tabPage2.Size = new System.Drawing.Size(1528, 708);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Target";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.btnAdd);
            this.panel3.Controls.Add(this.lbTargets);
            this.panel3.Controls.Add(this.target_text);
            this.panel3.Controls.Add(this.target_title);
            this.panel3.Controls.Add(this.target_subtitle);
            this.panel3.Location = new System.Drawing.Point(320, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(6);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(924, 712);
            this.panel3.TabIndex = 7;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(56, 613);
            this.btnAdd.Margin = new System.Windows.Forms.Padding(6);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(186, 56);
            this.btnAdd.TabIndex = 6;
            this.btnAdd.TabStop = false;
            this.btnAdd.Text = "Add folder ...";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.button1_Click);
            // 
            // lbTargets
            // 
            this.lbTargets.FormattingEnabled = true;
            this.lbTargets.HorizontalScrollbar = true;
            this.lbTargets.Location = new System.Drawing.Point(56, 306);
            this.lbTargets.Margin = new System.Windows.Forms.Padding(6);
            this.lbTargets.Name = "lbTargets";
            this.lbTargets.Size = new System.Drawing.Size(798, 290);
            this.lbTargets.TabIndex = 5;
            // 
            // target_text
            // 
            this.target_text.BackColor = System.Drawing.Color.White;
            this.target_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.target_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.target_text.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.target_text.Location = new System.Drawing.Point(50, 190);
            this.target_text.Margin = new System.Windows.Forms.Padding(6);
            this.target_text.Multiline = true;
            this.target_text.Name = "target_text";
            this.target_text.ReadOnly = true;
            this.target_text.Size = new System.Drawing.Size(798, 133);
            this.target_text.TabIndex = 4;
            this.target_text.TabStop = false;
            this.target_text.Text = "This installer will guid you through the process of installing";
            // 
            // target_title
            // 
            this.target_title.BackColor = System.Drawing.Color.White;
            this.target_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.target_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.target_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.target_title.Location = new System.Drawing.Point(46, 73);
            this.target_title.Margin = new System.Windows.Forms.Padding(6);
            this.target_title.Multiline = true;
            this.target_title.Name = "target_title";
            this.target_title.ReadOnly = true;
            this.target_title.Size = new System.Drawing.Size(784, 58);
            this.target_title.TabIndex = 3;
            this.target_title.TabStop = false;
            this.target_title.Text = "Please select your destiantion";
            // 
            // target_subtitle
            // 
            this.target_subtitle.BackColor = System.Drawing.Color.White;
            this.target_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.target_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.target_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.target_subtitle.Location = new System.Drawing.Point(50, 135);
            this.target_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.target_subtitle.Multiline = true;
            this.target_subtitle.Name = "target_subtitle";
            this.target_subtitle.ReadOnly = true;
            this.target_subtitle.Size = new System.Drawing.Size(798, 77);
            this.target_subtitle.TabIndex = 2;
            this.target_subtitle.TabStop = false;
            this.target_subtitle.Text = "This installer will guid you through the process of installing";
            // 
            // image2
            // 
            this.image2.ErrorImage = null;
            this.image2.Image = global::STIM.Properties.Resources.image1;
            this.image2.InitialImage = null;
            this.image2.Location = new System.Drawing.Point(0, 0);
            this.image2.Margin = new System.Windows.Forms.Padding(6);
            this.image2.Name = "image2";
            this.image2.Size = new System.Drawing.Size(320, 706);
            this.image2.TabIndex = 6;
            this.image2.TabStop = false;
            this.image2.WaitOnLoad = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.panel5);
            this.tabPage4.Location = new System.Drawing.Point(4, 34);
            this.tabPage4.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(1528, 708);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Agreement P";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.White;
            this.panel5.Controls.Add(this.license_accept);
            this.panel5.Controls.Add(this.license_rtf);
            this.panel5.Controls.Add(this.license_title);
            this.panel5.Controls.Add(this.license_subtitle);
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Margin = new System.Windows.Forms.Padding(6);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(1296, 712);
            this.panel5.TabIndex = 7;
            // 
            // license_accept
            // 
            this.license_accept.AutoSize = true;
            this.license_accept.Location = new System.Drawing.Point(32, 650);
            this.license_accept.Margin = new System.Windows.Forms.Padding(6);
            this.license_accept.Name = "license_accept";
            this.license_accept.Size = new System.Drawing.Size(104, 29);
            this.license_accept.TabIndex = 5;
            this.license_accept.Text = "Accept";
            this.license_accept.UseVisualStyleBackColor = true;
            // 
            // license_rtf
            // 
            this.license_rtf.Location = new System.Drawing.Point(32, 167);
            this.license_rtf.Margin = new System.Windows.Forms.Padding(6);
            this.license_rtf.Name = "license_rtf";
            this.license_rtf.ReadOnly = true;
            this.license_rtf.Size = new System.Drawing.Size(1142, 467);
            this.license_rtf.TabIndex = 4;
            this.license_rtf.TabStop = false;
            this.license_rtf.Text = "";
            // 
            // license_title
            // 
            this.license_title.BackColor = System.Drawing.Color.White;
            this.license_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.license_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.license_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.license_title.Location = new System.Drawing.Point(34, 37);
            this.license_title.Margin = new System.Windows.Forms.Padding(6);
            this.license_title.Multiline = true;
            this.license_title.Name = "license_title";
            this.license_title.ReadOnly = true;
            this.license_title.Size = new System.Drawing.Size(1098, 67);
            this.license_title.TabIndex = 3;
            this.license_title.TabStop = false;
            this.license_title.Text = "What´s new?";
            // 
            // license_subtitle
            // 
            this.license_subtitle.BackColor = System.Drawing.Color.White;
            this.license_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.license_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.license_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.license_subtitle.Location = new System.Drawing.Point(44, 96);
            this.license_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.license_subtitle.Multiline = true;
            this.license_subtitle.Name = "license_subtitle";
            this.license_subtitle.ReadOnly = true;
            this.license_subtitle.Size = new System.Drawing.Size(798, 77);
            this.license_subtitle.TabIndex = 2;
            this.license_subtitle.TabStop = false;
            this.license_subtitle.Text = "See bewlo ...";
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.panel6);
            this.tabPage5.Location = new System.Drawing.Point(4, 34);
            this.tabPage5.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(1528, 708);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Install";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.White;
            this.panel6.Controls.Add(this.progressBar);
            this.panel6.Controls.Add(this.lbFiles);
            this.panel6.Controls.Add(this.install_text);
            this.panel6.Controls.Add(this.install_title);
            this.panel6.Controls.Add(this.install_subtitle);
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Margin = new System.Windows.Forms.Padding(6);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(1272, 712);
            this.panel6.TabIndex = 8;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(46, 208);
            this.progressBar.Margin = new System.Windows.Forms.Padding(6);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(1126, 27);
            this.progressBar.TabIndex = 8;
            // 
            // lbFiles
            // 
            this.lbFiles.FormattingEnabled = true;
            this.lbFiles.ItemHeight = 25;
            this.lbFiles.Location = new System.Drawing.Point(46, 258);
            this.lbFiles.Margin = new System.Windows.Forms.Padding(6);
            this.lbFiles.Name = "lbFiles";
            this.lbFiles.Size = new System.Drawing.Size(1122, 404);
            this.lbFiles.TabIndex = 7;
            // 
            // install_text
            // 
            this.install_text.BackColor = System.Drawing.Color.White;
            this.install_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.install_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.install_text.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.install_text.Location = new System.Drawing.Point(46, 154);
            this.install_text.Margin = new System.Windows.Forms.Padding(6);
            this.install_text.Multiline = true;
            this.install_text.Name = "install_text";
            this.install_text.ReadOnly = true;
            this.install_text.Size = new System.Drawing.Size(798, 133);
            this.install_text.TabIndex = 4;
            this.install_text.TabStop = false;
            this.install_text.Text = "This installer will guid you through the process of installing";
            // 
            // install_title
            // 
            this.install_title.BackColor = System.Drawing.Color.White;
            this.install_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.install_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.install_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.install_title.Location = new System.Drawing.Point(36, 37);
            this.install_title.Margin = new System.Windows.Forms.Padding(6);
            this.install_title.Multiline = true;
            this.install_title.Name = "install_title";
            this.install_title.ReadOnly = true;
            this.install_title.Size = new System.Drawing.Size(784, 58);
            this.install_title.TabIndex = 3;
            this.install_title.TabStop = false;
            this.install_title.Text = "Installation in progress";
            // 
            // install_subtitle
            // 
            this.install_subtitle.BackColor = System.Drawing.Color.White;
            this.install_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.install_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.install_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.install_subtitle.Location = new System.Drawing.Point(46, 102);
            this.install_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.install_subtitle.Multiline = true;
            this.install_subtitle.Name = "install_subtitle";
            this.install_subtitle.ReadOnly = true;
            this.install_subtitle.Size = new System.Drawing.Size(798, 77);
            this.install_subtitle.TabIndex = 2;
            this.install_subtitle.TabStop = false;
            this.install_subtitle.Text = "This installer will guid you through the process of installing";
            this.install_subtitle.TextChanged += new System.EventHandler(this.install_subtitle_TextChanged);
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.panel7);
            this.tabPage6.Controls.Add(this.image3);
            this.tabPage6.Location = new System.Drawing.Point(4, 34);
            this.tabPage6.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(1528, 708);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = "Done";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // panel7
            // 
            this.panel7.BackColor = System.Drawing.Color.White;
            this.panel7.Controls.Add(this.done_text);
            this.panel7.Controls.Add(this.done_title);
            this.panel7.Controls.Add(this.done_subtitle);
            this.panel7.Location = new System.Drawing.Point(320, 0);
            this.panel7.Margin = new System.Windows.Forms.Padding(6);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(924, 704);
            this.panel7.TabIndex = 7;
            // 
            // done_text
            // 
            this.done_text.BackColor = System.Drawing.Color.White;
            this.done_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.done_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.done_text.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.done_text.Location = new System.Drawing.Point(48, 269);
            this.done_text.Margin = new System.Windows.Forms.Padding(6);
            this.done_text.Multiline = true;
            this.done_text.Name = "done_text";
            this.done_text.ReadOnly = true;
            this.done_text.Size = new System.Drawing.Size(798, 319);
            this.done_text.TabIndex = 4;
            this.done_text.TabStop = false;
            this.done_text.Text = "This installer will guid you through the process of installing";
            // 
            // done_title
            // 
            this.done_title.BackColor = System.Drawing.Color.White;
            this.done_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.done_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.done_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.done_title.Location = new System.Drawing.Point(46, 73);
            this.done_title.Margin = new System.Windows.Forms.Padding(6);
            this.done_title.Multiline = true;
            this.done_title.Name = "done_title";
            this.done_title.ReadOnly = true;
            this.done_title.Size = new System.Drawing.Size(784, 71);
            this.done_title.TabIndex = 3;
            this.done_title.TabStop = false;
            this.done_title.Text = "done_title";
            // 
            // done_subtitle
            // 
            this.done_subtitle.BackColor = System.Drawing.Color.White;
            this.done_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.done_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.done_subtitle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.done_subtitle.Location = new System.Drawing.Point(56, 140);
            this.done_subtitle.Margin = new System.Windows.Forms.Padding(6);
            this.done_subtitle.Multiline = true;
            this.done_subtitle.Name = "done_subtitle";
            this.done_subtitle.ReadOnly = true;
            this.done_subtitle.Size = new System.Drawing.Size(798, 77);
            this.done_subtitle.TabIndex = 2;
            this.done_subtitle.TabStop = false;
            this.done_subtitle.Text = "This installer will guid you through the process of installing";
            // 
            // image3
            // 
            this.image3.ErrorImage = null;
            this.image3.Image = global::STIM.Properties.Resources.image1;
            this.image3.InitialImage = null;
            this.image3.Location = new System.Drawing.Point(0, 0);
            this.image3.Margin = new System.Windows.Forms.Padding(6);
            this.image3.Name = "image3";
            this.image3.Size = new System.Drawing.Size(320, 712);
            this.image3.TabIndex = 6;
            this.image3.TabStop = false;
            this.image3.WaitOnLoad = true;
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(806, 781);
            this.btnBack.Margin = new System.Windows.Forms.Padding(6);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(186, 56);
            this.btnBack.TabIndex = 1;
            this.btnBack.TabStop = false;
            this.btnBack.Text = "<<";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnForward
            // 
            this.btnForward.Location = new System.Drawing.Point(1004, 781);
            this.btnForward.Margin = new System.Windows.Forms.Padding(6);
            this.btnForward.Name = "btnForward";
            this.btnForward.Size = new System.Drawing.Size(172, 56);
            this.btnForward.TabIndex = 2;
            this.btnForward.TabStop = false;
            this.btnForward.Text = ">>";
            this.btnForward.UseVisualStyleBackColor = true;
            this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
            this.btnForward.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnForward_MouseClick);
            // 
            // openFileDlg
            // 
            this.openFileDlg.AddExtension = false;
            this.openFileDlg.CheckPathExists = false;
            this.openFileDlg.Title = "Select directory";
            // 
            // saveDlg
            // 
            this.saveDlg.AddExtension = false;
            // 
            // coverpanel
            // 
            this.coverpanel.Location = new System.Drawing.Point(-2, 737);
            this.coverpanel.Margin = new System.Windows.Forms.Padding(6);
            this.coverpanel.Name = "coverpanel";
            this.coverpanel.Size = new System.Drawing.Size(1246, 23);
            this.coverpanel.TabIndex = 3;
            // 
            // cmbLang
            // 
            this.cmbLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLang.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbLang.FormattingEnabled = true;
            this.cmbLang.Location = new System.Drawing.Point(32, 781);
            this.cmbLang.Margin = new System.Windows.Forms.Padding(6);
            this.cmbLang.Name = "cmbLang";
            this.cmbLang.Size = new System.Drawing.Size(98, 30);
            this.cmbLang.TabIndex = 7;
            this.cmbLang.SelectedIndexChanged += new System.EventHandler(this.cmbLang_SelectedIndexChanged);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1218, 823);
            this.Controls.Add(this.cmbLang);
            this.Controls.Add(this.coverpanel);
            this.Controls.Add(this.btnForward);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.tabctrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.tabctrl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image1)).EndInit();
            this.tabPage8.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            this.tabPage7.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image2)).EndInit();
            this.tabPage4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.tabPage6.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image3)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabctrl;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnForward;
        private System.Windows.Forms.PictureBox image1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox welcome_title;
        private System.Windows.Forms.TextBox welcome_subtitle;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.CheckedListBox lbTargets;
        private System.Windows.Forms.TextBox target_text;
        private System.Windows.Forms.TextBox target_title;
        private System.Windows.Forms.TextBox target_subtitle;
        private System.Windows.Forms.PictureBox image2;
        private System.Windows.Forms.OpenFileDialog openFileDlg;
        private System.Windows.Forms.SaveFileDialog saveDlg;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.RichTextBox license_rtf;
        private System.Windows.Forms.TextBox license_title;
        private System.Windows.Forms.TextBox license_subtitle;
        private System.Windows.Forms.CheckBox license_accept;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.ListBox lbFiles;
        private System.Windows.Forms.TextBox install_text;
        private System.Windows.Forms.TextBox install_title;
        private System.Windows.Forms.TextBox install_subtitle;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.TextBox done_text;
        private System.Windows.Forms.TextBox done_title;
        private System.Windows.Forms.TextBox done_subtitle;
        private System.Windows.Forms.PictureBox image3;
        private System.Windows.Forms.Panel coverpanel;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox app_title;
        private System.Windows.Forms.TextBox app_subtitle;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ComboBox cmbLang;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.CheckBox mlicense_accept;
        private System.Windows.Forms.RichTextBox mlicense_rtf;
        private System.Windows.Forms.TextBox mlicense_title;
        private System.Windows.Forms.TextBox mlicense_subtitle;
        private System.Windows.Forms.ListBox lbProducts;
        private System.Windows.Forms.Label app_vendor;
        private System.Windows.Forms.Label lblPBuild;
        private System.Windows.Forms.Label lblPName;
        private System.Windows.Forms.LinkLabel lblPVendorUrl;
        private System.Windows.Forms.Label lblPVendorname;
        private System.Windows.Forms.ComboBox cmbHost;
        private System.Windows.Forms.Label lblHost;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel welcome_visit;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.CheckBox close_restart;
        private System.Windows.Forms.ListBox lbApps;
        private System.Windows.Forms.TextBox close_title;
        private System.Windows.Forms.TextBox close_subtitle;
        private System.Windows.Forms.TextBox welcome_text;
        private System.Windows.Forms.ComboBox cmbVersions;
        private System.Windows.Forms.Label lblCode;
        private System.Windows.Forms.TextBox tbCode;
    }
}
