using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Management;
using Microsoft.VisualBasic;

namespace STIM
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Tab pages join tabctrl in wizard order; updates_status sits hidden over updates_list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabUpdates = new System.Windows.Forms.TabPage();
            this.updates_title = new System.Windows.Forms.Label();
            this.updates_list = new System.Windows.Forms.ListView();
            this.updates_notice = new System.Windows.Forms.Label();
            this.updates_status = new System.Windows.Forms.Label();
            this.updateProduct = new System.Windows.Forms.ColumnHeader();
            this.updateInstalled = new System.Windows.Forms.ColumnHeader();
            this.updateAvailable = new System.Windows.Forms.ColumnHeader();
            this.updateTarget = new System.Windows.Forms.ColumnHeader();
            this.tabctrl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cmbEdition = new System.Windows.Forms.ComboBox();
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
            this.cmbVersion = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbProtocol = new System.Windows.Forms.ListBox();
            this.lblPDescription = new System.Windows.Forms.Label();
            this.linkPurchase = new System.Windows.Forms.LinkLabel();
            this.btnDeploy = new System.Windows.Forms.Button();
            this.btnDeploySub = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbHost = new System.Windows.Forms.ComboBox();
            this.lblHost = new System.Windows.Forms.Label();
            this.lblPVendorUrl = new System.Windows.Forms.LinkLabel();
            this.lblPVendorname = new System.Windows.Forms.Label();
            this.app_vendor = new System.Windows.Forms.Label();
            this.lblPBuild = new System.Windows.Forms.Label();
            this.lblPName = new System.Windows.Forms.Label();
            this.tvProducts = new System.Windows.Forms.TreeView();
            this.app_title = new System.Windows.Forms.TextBox();
            this.app_subtitle = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabProductEdition = new System.Windows.Forms.TabPage();
            this.panelProductEdition = new System.Windows.Forms.Panel();
            this.productedition_title = new System.Windows.Forms.Label();
            this.productedition_subtitle = new System.Windows.Forms.Label();
            this.productedition_label = new System.Windows.Forms.Label();
            this.lbProductEdition = new System.Windows.Forms.ListBox();
            this.imageProductEdition = new System.Windows.Forms.PictureBox();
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
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.saveDlg = new System.Windows.Forms.SaveFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel9 = new System.Windows.Forms.Panel();
            this.cmbLang = new System.Windows.Forms.ComboBox();
            this.btnForward = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.tabUpdates.SuspendLayout();
            this.tabctrl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image1)).BeginInit();
            this.tabPage8.SuspendLayout();
            this.panel8.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabProductEdition.SuspendLayout();
            this.panelProductEdition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageProductEdition)).BeginInit();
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
            this.panel9.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabctrl
            // 
            this.tabctrl.Controls.Add(this.tabPage1);
            this.tabctrl.Controls.Add(this.tabPage8);
            this.tabctrl.Controls.Add(this.tabPage7);
            this.tabctrl.Controls.Add(this.tabProductEdition);
            this.tabctrl.Controls.Add(this.tabPage3);
            this.tabctrl.Controls.Add(this.tabPage2);
            this.tabctrl.Controls.Add(this.tabPage4);
            this.tabctrl.Controls.Add(this.tabPage5);
            this.tabctrl.Controls.Add(this.tabPage6);
            this.tabctrl.Controls.Add(this.tabUpdates);
            this.tabctrl.Location = new System.Drawing.Point(-5, 2);
            this.tabctrl.Margin = new System.Windows.Forms.Padding(0);
            this.tabctrl.Name = "tabctrl";
            this.tabctrl.SelectedIndex = 0;
            this.tabctrl.Size = new System.Drawing.Size(627, 393);
            this.tabctrl.TabIndex = 0;
            this.tabctrl.TabStop = false;
            // 
            // tabUpdates
            // 
            this.tabUpdates.Location = new System.Drawing.Point(4, 22);
            this.tabUpdates.Size = new System.Drawing.Size(619, 367);
            this.tabUpdates.BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
            this.tabUpdates.Controls.Add(this.updates_title);
            this.tabUpdates.Controls.Add(this.updates_list);
            this.tabUpdates.Controls.Add(this.updates_notice);
            this.tabUpdates.Controls.Add(this.updates_status);
            this.tabUpdates.Name = "tabUpdates";
            this.tabUpdates.Text = "Updates";

            this.updates_title.AutoSize = false;
            this.updates_title.ForeColor = System.Drawing.Color.White;
            this.updates_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
            this.updates_title.Location = new System.Drawing.Point(20, 12);
            this.updates_title.Size = new System.Drawing.Size(570, 32);
            this.updates_title.Text = "Updates";

            this.updates_list.Location = new System.Drawing.Point(20, 50);
            this.updates_list.Size = new System.Drawing.Size(570, 210);
            this.updates_list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.updates_list.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.updates_list.ForeColor = System.Drawing.Color.White;
            this.updates_list.View = System.Windows.Forms.View.Details;
            this.updates_list.FullRowSelect = true;
            this.updates_list.ShowItemToolTips = true;
            this.updates_list.HideSelection = false;
            this.updates_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.updateProduct, this.updateInstalled, this.updateAvailable, this.updateTarget});

            this.updateProduct.Text = "Product";
            this.updateProduct.Width = 160;
            this.updateInstalled.Text = "Installed";
            this.updateInstalled.Width = 65;
            this.updateAvailable.Text = "Available";
            this.updateAvailable.Width = 65;
            this.updateTarget.Text = "Target";
            this.updateTarget.Width = 400;

            this.updates_notice.Location = new System.Drawing.Point(20, 274);
            this.updates_notice.Size = new System.Drawing.Size(570, 72);
            this.updates_notice.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.updates_notice.ForeColor = System.Drawing.Color.White;
            this.updates_notice.Text = "All running MetaTrader instances will close before installation and restart afterwards.";

            this.updates_status.Name = "updates_status";
            this.updates_status.Location = new System.Drawing.Point(20, 50);
            this.updates_status.Size = new System.Drawing.Size(570, 210);
            this.updates_status.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.updates_status.ForeColor = System.Drawing.Color.White;
            this.updates_status.Visible = false;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tabPage1.Controls.Add(this.panel2);
            this.tabPage1.Controls.Add(this.image1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(619, 367);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Welcome";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel2.Controls.Add(this.cmbEdition);
            this.panel2.Controls.Add(this.welcome_text);
            this.panel2.Controls.Add(this.welcome_visit);
            this.panel2.Controls.Add(this.welcome_title);
            this.panel2.Controls.Add(this.welcome_subtitle);
            this.panel2.Location = new System.Drawing.Point(160, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(463, 366);
            this.panel2.TabIndex = 5;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // cmbEdition
            // 
            this.cmbEdition.BackColor = System.Drawing.Color.FromArgb(65, 59, 65);
            this.cmbEdition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEdition.ForeColor = System.Drawing.Color.White;
            this.cmbEdition.FormattingEnabled = true;
            this.cmbEdition.Items.AddRange(new object[] {
            "Release versions",
            "Beta versions"});
            this.cmbEdition.Location = new System.Drawing.Point(26, 184);
            this.cmbEdition.Name = "cmbEdition";
            this.cmbEdition.Size = new System.Drawing.Size(119, 21);
            this.cmbEdition.TabIndex = 13;
            // 
            // welcome_text
            // 
            this.welcome_text.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.welcome_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.welcome_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.welcome_text.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.welcome_text.ForeColor = System.Drawing.Color.White;
            this.welcome_text.Location = new System.Drawing.Point(26, 151);
            this.welcome_text.Multiline = true;
            this.welcome_text.Name = "welcome_text";
            this.welcome_text.ReadOnly = true;
            this.welcome_text.Size = new System.Drawing.Size(399, 40);
            this.welcome_text.TabIndex = 5;
            this.welcome_text.TabStop = false;
            this.welcome_text.Text = "Intializing, please wait ... ";
            // 
            // welcome_visit
            // 
            this.welcome_visit.AutoSize = true;
            this.welcome_visit.LinkColor = System.Drawing.Color.DeepSkyBlue;
            this.welcome_visit.Location = new System.Drawing.Point(23, 325);
            this.welcome_visit.Name = "welcome_visit";
            this.welcome_visit.Size = new System.Drawing.Size(73, 13);
            this.welcome_visit.TabIndex = 4;
            this.welcome_visit.TabStop = true;
            this.welcome_visit.Text = "welcome_visit";
            this.welcome_visit.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.welcome_visit_LinkClicked);
            // 
            // welcome_title
            // 
            this.welcome_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.welcome_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.welcome_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.welcome_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.welcome_title.ForeColor = System.Drawing.Color.White;
            this.welcome_title.Location = new System.Drawing.Point(23, 38);
            this.welcome_title.Multiline = true;
            this.welcome_title.Name = "welcome_title";
            this.welcome_title.ReadOnly = true;
            this.welcome_title.Size = new System.Drawing.Size(392, 61);
            this.welcome_title.TabIndex = 3;
            this.welcome_title.TabStop = false;
            this.welcome_title.Text = "Welcome to MivaDor MT Installation and Update Manager";
            this.welcome_title.TextChanged += new System.EventHandler(this.welcome_title_TextChanged);
            // 
            // welcome_subtitle
            // 
            this.welcome_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.welcome_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.welcome_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.welcome_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.welcome_subtitle.ForeColor = System.Drawing.Color.White;
            this.welcome_subtitle.Location = new System.Drawing.Point(26, 105);
            this.welcome_subtitle.Multiline = true;
            this.welcome_subtitle.Name = "welcome_subtitle";
            this.welcome_subtitle.ReadOnly = true;
            this.welcome_subtitle.Size = new System.Drawing.Size(399, 40);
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
            this.image1.Name = "image1";
            this.image1.Size = new System.Drawing.Size(160, 367);
            this.image1.TabIndex = 4;
            this.image1.TabStop = false;
            this.image1.WaitOnLoad = true;
            // 
            // tabPage8
            // 
            this.tabPage8.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tabPage8.Controls.Add(this.panel8);
            this.tabPage8.Location = new System.Drawing.Point(4, 22);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Size = new System.Drawing.Size(619, 367);
            this.tabPage8.TabIndex = 7;
            this.tabPage8.Text = "Agreement #1";
            // 
            // panel8
            // 
            this.panel8.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel8.Controls.Add(this.lblCode);
            this.panel8.Controls.Add(this.tbCode);
            this.panel8.Controls.Add(this.mlicense_accept);
            this.panel8.Controls.Add(this.mlicense_rtf);
            this.panel8.Controls.Add(this.mlicense_title);
            this.panel8.Controls.Add(this.mlicense_subtitle);
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(623, 366);
            this.panel8.TabIndex = 8;
            // 
            // lblCode
            // 
            this.lblCode.AutoSize = true;
            this.lblCode.Location = new System.Drawing.Point(379, 341);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(54, 13);
            this.lblCode.TabIndex = 19;
            this.lblCode.Text = "Passcode";
            // 
            // tbCode
            // 
            this.tbCode.Location = new System.Drawing.Point(439, 338);
            this.tbCode.Name = "tbCode";
            this.tbCode.Size = new System.Drawing.Size(150, 20);
            this.tbCode.TabIndex = 18;
            // 
            // mlicense_accept
            // 
            this.mlicense_accept.AutoSize = true;
            this.mlicense_accept.Location = new System.Drawing.Point(17, 338);
            this.mlicense_accept.Name = "mlicense_accept";
            this.mlicense_accept.Size = new System.Drawing.Size(60, 17);
            this.mlicense_accept.TabIndex = 5;
            this.mlicense_accept.Text = "Accept";
            this.mlicense_accept.UseVisualStyleBackColor = true;
            // 
            // mlicense_rtf
            // 
            this.mlicense_rtf.BackColor = System.Drawing.Color.Black;
            this.mlicense_rtf.ForeColor = System.Drawing.Color.White;
            this.mlicense_rtf.Location = new System.Drawing.Point(16, 87);
            this.mlicense_rtf.Name = "mlicense_rtf";
            this.mlicense_rtf.ReadOnly = true;
            this.mlicense_rtf.Size = new System.Drawing.Size(573, 245);
            this.mlicense_rtf.TabIndex = 4;
            this.mlicense_rtf.TabStop = false;
            this.mlicense_rtf.Text = "";
            // 
            // mlicense_title
            // 
            this.mlicense_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.mlicense_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mlicense_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.mlicense_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mlicense_title.ForeColor = System.Drawing.Color.White;
            this.mlicense_title.Location = new System.Drawing.Point(17, 19);
            this.mlicense_title.Multiline = true;
            this.mlicense_title.Name = "mlicense_title";
            this.mlicense_title.ReadOnly = true;
            this.mlicense_title.Size = new System.Drawing.Size(549, 30);
            this.mlicense_title.TabIndex = 3;
            this.mlicense_title.TabStop = false;
            this.mlicense_title.Text = "EULA";
            // 
            // mlicense_subtitle
            // 
            this.mlicense_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.mlicense_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mlicense_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.mlicense_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mlicense_subtitle.ForeColor = System.Drawing.Color.White;
            this.mlicense_subtitle.Location = new System.Drawing.Point(22, 50);
            this.mlicense_subtitle.Multiline = true;
            this.mlicense_subtitle.Name = "mlicense_subtitle";
            this.mlicense_subtitle.ReadOnly = true;
            this.mlicense_subtitle.Size = new System.Drawing.Size(399, 32);
            this.mlicense_subtitle.TabIndex = 2;
            this.mlicense_subtitle.TabStop = false;
            this.mlicense_subtitle.Text = "See bewlo ...";
            // 
            // tabPage7
            // 
            this.tabPage7.BackColor = System.Drawing.Color.Silver;
            this.tabPage7.Controls.Add(this.panel1);
            this.tabPage7.Controls.Add(this.pictureBox1);
            this.tabPage7.Location = new System.Drawing.Point(4, 22);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage7.Size = new System.Drawing.Size(619, 367);
            this.tabPage7.TabIndex = 6;
            this.tabPage7.Text = "Application";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel1.Controls.Add(this.cmbVersion);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.lbProtocol);
            this.panel1.Controls.Add(this.lblPDescription);
            this.panel1.Controls.Add(this.linkPurchase);
            this.panel1.Controls.Add(this.btnDeploy);
            this.panel1.Controls.Add(this.btnDeploySub);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.cmbHost);
            this.panel1.Controls.Add(this.lblHost);
            this.panel1.Controls.Add(this.lblPVendorUrl);
            this.panel1.Controls.Add(this.lblPVendorname);
            this.panel1.Controls.Add(this.app_vendor);
            this.panel1.Controls.Add(this.lblPBuild);
            this.panel1.Controls.Add(this.lblPName);
            this.panel1.Controls.Add(this.tvProducts);
            this.panel1.Controls.Add(this.app_title);
            this.panel1.Controls.Add(this.app_subtitle);
            this.panel1.ForeColor = System.Drawing.Color.White;
            this.panel1.Location = new System.Drawing.Point(160, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(463, 370);
            this.panel1.TabIndex = 7;
            // 
            // cmbVersion
            // 
            this.cmbVersion.BackColor = System.Drawing.Color.Black;
            this.cmbVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVersion.ForeColor = System.Drawing.Color.White;
            this.cmbVersion.FormattingEnabled = true;
            this.cmbVersion.Location = new System.Drawing.Point(322, 128);
            this.cmbVersion.Name = "cmbVersion";
            this.cmbVersion.Size = new System.Drawing.Size(93, 21);
            this.cmbVersion.TabIndex = 20;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(266, 131);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(42, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Version";
            // 
            // lbProtocol
            // 
            this.lbProtocol.BackColor = System.Drawing.Color.Black;
            this.lbProtocol.ForeColor = System.Drawing.Color.White;
            this.lbProtocol.FormattingEnabled = true;
            this.lbProtocol.HorizontalScrollbar = true;
            this.lbProtocol.Location = new System.Drawing.Point(28, 161);
            this.lbProtocol.Name = "lbProtocol";
            this.lbProtocol.Size = new System.Drawing.Size(401, 134);
            this.lbProtocol.TabIndex = 17;
            this.lbProtocol.Visible = false;
            // 
            // lblPDescription
            // 
            this.lblPDescription.AutoSize = true;
            this.lblPDescription.Location = new System.Drawing.Point(269, 177);
            this.lblPDescription.Name = "lblPDescription";
            this.lblPDescription.Size = new System.Drawing.Size(77, 13);
            this.lblPDescription.TabIndex = 16;
            this.lblPDescription.Text = "lblPDescription";
            // 
            // linkPurchase
            // 
            this.linkPurchase.AutoSize = true;
            this.linkPurchase.LinkColor = System.Drawing.Color.DeepSkyBlue;
            this.linkPurchase.Location = new System.Drawing.Point(268, 214);
            this.linkPurchase.Name = "linkPurchase";
            this.linkPurchase.Size = new System.Drawing.Size(61, 13);
            this.linkPurchase.TabIndex = 15;
            this.linkPurchase.TabStop = true;
            this.linkPurchase.Text = "Purchase >";
            this.linkPurchase.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPurchase_LinkClicked);
            // 
            // btnDeploy
            // 
            this.btnDeploy.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.btnDeploy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDeploy.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeploy.ForeColor = System.Drawing.Color.White;
            this.btnDeploy.Location = new System.Drawing.Point(272, 311);
            this.btnDeploy.Name = "btnDeploy";
            this.btnDeploy.Size = new System.Drawing.Size(109, 23);
            this.btnDeploy.TabIndex = 14;
            this.btnDeploy.TabStop = false;
            this.btnDeploy.Text = "Deploy/Update ...";
            this.btnDeploy.UseVisualStyleBackColor = false;
            this.btnDeploy.Visible = false;
            this.btnDeploy.Click += new System.EventHandler(this.btnDeploy_Click);
            // 
            // btnDeploySub
            // 
            this.btnDeploySub.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.btnDeploySub.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDeploySub.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeploySub.ForeColor = System.Drawing.Color.White;
            this.btnDeploySub.Location = new System.Drawing.Point(380, 311);
            this.btnDeploySub.Name = "btnDeploySub";
            this.btnDeploySub.Size = new System.Drawing.Size(49, 23);
            this.btnDeploySub.TabIndex = 18;
            this.btnDeploySub.TabStop = false;
            this.btnDeploySub.Text = "+";
            this.btnDeploySub.UseVisualStyleBackColor = false;
            this.btnDeploySub.Visible = false;
            this.btnDeploySub.Click += new System.EventHandler(this.btnDeploySub_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label1.ForeColor = System.Drawing.Color.SteelBlue;
            this.label1.Location = new System.Drawing.Point(404, 199);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(25, 19);
            this.label1.TabIndex = 13;
            this.label1.Text = "ⓘ";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // cmbHost
            // 
            this.cmbHost.BackColor = System.Drawing.Color.Black;
            this.cmbHost.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHost.ForeColor = System.Drawing.Color.White;
            this.cmbHost.FormattingEnabled = true;
            this.cmbHost.Location = new System.Drawing.Point(113, 128);
            this.cmbHost.Name = "cmbHost";
            this.cmbHost.Size = new System.Drawing.Size(93, 21);
            this.cmbHost.TabIndex = 12;
            this.cmbHost.SelectedIndexChanged += new System.EventHandler(this.cmbHost_SelectedIndexChanged_1);
            // 
            // lblHost
            // 
            this.lblHost.AutoSize = true;
            this.lblHost.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.lblHost.ForeColor = System.Drawing.Color.White;
            this.lblHost.Location = new System.Drawing.Point(27, 131);
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new System.Drawing.Size(69, 13);
            this.lblHost.TabIndex = 11;
            this.lblHost.Text = "Host-platform";
            // 
            // lblPVendorUrl
            // 
            this.lblPVendorUrl.AutoSize = true;
            this.lblPVendorUrl.LinkColor = System.Drawing.Color.DeepSkyBlue;
            this.lblPVendorUrl.Location = new System.Drawing.Point(269, 271);
            this.lblPVendorUrl.Name = "lblPVendorUrl";
            this.lblPVendorUrl.Size = new System.Drawing.Size(55, 13);
            this.lblPVendorUrl.TabIndex = 10;
            this.lblPVendorUrl.TabStop = true;
            this.lblPVendorUrl.Text = "linkLabel1";
            this.lblPVendorUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblPVendorUrl_LinkClicked);
            // 
            // lblPVendorname
            // 
            this.lblPVendorname.AutoSize = true;
            this.lblPVendorname.Location = new System.Drawing.Point(268, 256);
            this.lblPVendorname.Name = "lblPVendorname";
            this.lblPVendorname.Size = new System.Drawing.Size(35, 13);
            this.lblPVendorname.TabIndex = 9;
            this.lblPVendorname.Text = "Name";
            // 
            // app_vendor
            // 
            this.app_vendor.AutoSize = true;
            this.app_vendor.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.app_vendor.Location = new System.Drawing.Point(267, 240);
            this.app_vendor.Name = "app_vendor";
            this.app_vendor.Size = new System.Drawing.Size(51, 13);
            this.app_vendor.TabIndex = 8;
            this.app_vendor.Text = "Vendor:";
            this.app_vendor.Click += new System.EventHandler(this.label4_Click);
            // 
            // lblPBuild
            // 
            this.lblPBuild.AutoSize = true;
            this.lblPBuild.Location = new System.Drawing.Point(269, 199);
            this.lblPBuild.Name = "lblPBuild";
            this.lblPBuild.Size = new System.Drawing.Size(47, 13);
            this.lblPBuild.TabIndex = 7;
            this.lblPBuild.Text = "lblPBuild";
            // 
            // lblPName
            // 
            this.lblPName.AutoSize = true;
            this.lblPName.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPName.Location = new System.Drawing.Point(268, 163);
            this.lblPName.Name = "lblPName";
            this.lblPName.Size = new System.Drawing.Size(60, 13);
            this.lblPName.TabIndex = 5;
            this.lblPName.Text = "lblPName";
            // 
            // tvProducts
            // 
            this.tvProducts.BackColor = System.Drawing.Color.Black;
            this.tvProducts.ForeColor = System.Drawing.Color.White;
            this.tvProducts.Location = new System.Drawing.Point(28, 161);
            this.tvProducts.Name = "tvProducts";
            this.tvProducts.Size = new System.Drawing.Size(235, 160);
            this.tvProducts.TabIndex = 4;
            this.tvProducts.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvProducts_AfterSelect);
            // 
            // app_title
            // 
            this.app_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.app_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.app_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.app_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.app_title.ForeColor = System.Drawing.Color.White;
            this.app_title.Location = new System.Drawing.Point(23, 38);
            this.app_title.Multiline = true;
            this.app_title.Name = "app_title";
            this.app_title.ReadOnly = true;
            this.app_title.Size = new System.Drawing.Size(392, 30);
            this.app_title.TabIndex = 3;
            this.app_title.TabStop = false;
            this.app_title.Text = "Select your Product";
            // 
            // app_subtitle
            // 
            this.app_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.app_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.app_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.app_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.app_subtitle.ForeColor = System.Drawing.Color.White;
            this.app_subtitle.Location = new System.Drawing.Point(26, 71);
            this.app_subtitle.Multiline = true;
            this.app_subtitle.Name = "app_subtitle";
            this.app_subtitle.ReadOnly = true;
            this.app_subtitle.Size = new System.Drawing.Size(399, 40);
            this.app_subtitle.TabIndex = 2;
            this.app_subtitle.TabStop = false;
            this.app_subtitle.Text = "This installer will guid you through the process of installing";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pictureBox1.ErrorImage = null;
            this.pictureBox1.Image = global::STIM.Properties.Resources.image1;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(160, 367);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.WaitOnLoad = true;
            // 
            // tabProductEdition
            // 
            this.tabProductEdition.BackColor = System.Drawing.Color.Silver;
            this.tabProductEdition.Controls.Add(this.panelProductEdition);
            this.tabProductEdition.Controls.Add(this.imageProductEdition);
            this.tabProductEdition.Location = new System.Drawing.Point(4, 22);
            this.tabProductEdition.Name = "tabProductEdition";
            this.tabProductEdition.Padding = new System.Windows.Forms.Padding(3);
            this.tabProductEdition.Size = new System.Drawing.Size(619, 367);
            this.tabProductEdition.TabIndex = 9;
            this.tabProductEdition.Text = "Select your edition";
            // 
            // panelProductEdition
            // 
            this.panelProductEdition.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panelProductEdition.Controls.Add(this.productedition_title);
            this.panelProductEdition.Controls.Add(this.productedition_subtitle);
            this.panelProductEdition.Controls.Add(this.productedition_label);
            this.panelProductEdition.Controls.Add(this.lbProductEdition);
            this.panelProductEdition.ForeColor = System.Drawing.Color.White;
            this.panelProductEdition.Location = new System.Drawing.Point(160, 0);
            this.panelProductEdition.Name = "panelProductEdition";
            this.panelProductEdition.Size = new System.Drawing.Size(463, 370);
            this.panelProductEdition.TabIndex = 0;
            // 
            // productedition_title
            // 
            this.productedition_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.productedition_title.Location = new System.Drawing.Point(23, 38);
            this.productedition_title.Name = "productedition_title";
            this.productedition_title.Size = new System.Drawing.Size(410, 36);
            this.productedition_title.TabIndex = 0;
            this.productedition_title.Text = "Select your edition";
            // 
            // productedition_subtitle
            // 
            this.productedition_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.productedition_subtitle.Location = new System.Drawing.Point(26, 78);
            this.productedition_subtitle.Name = "productedition_subtitle";
            this.productedition_subtitle.Size = new System.Drawing.Size(399, 55);
            this.productedition_subtitle.TabIndex = 1;
            this.productedition_subtitle.Text = "Please select the edition you want to install.";
            // 
            // productedition_label
            // 
            this.productedition_label.Location = new System.Drawing.Point(27, 131);
            this.productedition_label.Name = "productedition_label";
            this.productedition_label.Size = new System.Drawing.Size(399, 22);
            this.productedition_label.TabIndex = 2;
            this.productedition_label.Text = "Edition";
            // 
            // lbProductEdition
            // 
            this.lbProductEdition.BackColor = System.Drawing.Color.Black;
            this.lbProductEdition.ForeColor = System.Drawing.Color.White;
            this.lbProductEdition.FormattingEnabled = true;
            this.lbProductEdition.IntegralHeight = false;
            this.lbProductEdition.Location = new System.Drawing.Point(26, 155);
            this.lbProductEdition.Name = "lbProductEdition";
            this.lbProductEdition.Size = new System.Drawing.Size(389, 140);
            this.lbProductEdition.TabIndex = 3;
            // 
            // imageProductEdition
            // 
            this.imageProductEdition.BackColor = System.Drawing.Color.WhiteSmoke;
            this.imageProductEdition.ErrorImage = null;
            this.imageProductEdition.Image = global::STIM.Properties.Resources.image1;
            this.imageProductEdition.InitialImage = null;
            this.imageProductEdition.Location = new System.Drawing.Point(0, 0);
            this.imageProductEdition.Name = "imageProductEdition";
            this.imageProductEdition.Size = new System.Drawing.Size(160, 367);
            this.imageProductEdition.TabIndex = 1;
            this.imageProductEdition.TabStop = false;
            this.imageProductEdition.WaitOnLoad = true;
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.Color.Silver;
            this.tabPage3.Controls.Add(this.pictureBox2);
            this.tabPage3.Controls.Add(this.panel4);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(619, 367);
            this.tabPage3.TabIndex = 8;
            this.tabPage3.Text = "Close App";
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pictureBox2.ErrorImage = null;
            this.pictureBox2.Image = global::STIM.Properties.Resources.image1;
            this.pictureBox2.InitialImage = null;
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(160, 367);
            this.pictureBox2.TabIndex = 7;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.WaitOnLoad = true;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel4.Controls.Add(this.close_restart);
            this.panel4.Controls.Add(this.lbApps);
            this.panel4.Controls.Add(this.close_title);
            this.panel4.Controls.Add(this.close_subtitle);
            this.panel4.ForeColor = System.Drawing.Color.White;
            this.panel4.Location = new System.Drawing.Point(160, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(463, 370);
            this.panel4.TabIndex = 6;
            // 
            // close_restart
            // 
            this.close_restart.AutoSize = true;
            this.close_restart.BackColor = System.Drawing.Color.Silver;
            this.close_restart.Location = new System.Drawing.Point(26, 314);
            this.close_restart.Name = "close_restart";
            this.close_restart.Size = new System.Drawing.Size(179, 17);
            this.close_restart.TabIndex = 6;
            this.close_restart.Text = "Re-start instances when finished";
            this.close_restart.UseVisualStyleBackColor = false;
            this.close_restart.Visible = false;
            // 
            // lbApps
            // 
            this.lbApps.BackColor = System.Drawing.Color.Black;
            this.lbApps.ForeColor = System.Drawing.Color.White;
            this.lbApps.FormattingEnabled = true;
            this.lbApps.HorizontalScrollbar = true;
            this.lbApps.Location = new System.Drawing.Point(28, 149);
            this.lbApps.Name = "lbApps";
            this.lbApps.Size = new System.Drawing.Size(372, 134);
            this.lbApps.TabIndex = 5;
            // 
            // close_title
            // 
            this.close_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.close_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.close_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.close_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.close_title.ForeColor = System.Drawing.Color.White;
            this.close_title.Location = new System.Drawing.Point(23, 38);
            this.close_title.Multiline = true;
            this.close_title.Name = "close_title";
            this.close_title.ReadOnly = true;
            this.close_title.Size = new System.Drawing.Size(392, 27);
            this.close_title.TabIndex = 3;
            this.close_title.TabStop = false;
            this.close_title.Text = "Close MetaTrader";
            // 
            // close_subtitle
            // 
            this.close_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.close_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.close_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.close_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.close_subtitle.ForeColor = System.Drawing.Color.White;
            this.close_subtitle.Location = new System.Drawing.Point(26, 72);
            this.close_subtitle.Multiline = true;
            this.close_subtitle.Name = "close_subtitle";
            this.close_subtitle.ReadOnly = true;
            this.close_subtitle.Size = new System.Drawing.Size(399, 71);
            this.close_subtitle.TabIndex = 2;
            this.close_subtitle.TabStop = false;
            this.close_subtitle.Text = "The installer found one or more active MetaTrader instances. Please close them. ";
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.Silver;
            this.tabPage2.Controls.Add(this.panel3);
            this.tabPage2.Controls.Add(this.image2);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(619, 367);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Target";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel3.Controls.Add(this.btnAdd);
            this.panel3.Controls.Add(this.lbTargets);
            this.panel3.Controls.Add(this.target_text);
            this.panel3.Controls.Add(this.target_title);
            this.panel3.Controls.Add(this.target_subtitle);
            this.panel3.ForeColor = System.Drawing.Color.White;
            this.panel3.Location = new System.Drawing.Point(160, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(463, 370);
            this.panel3.TabIndex = 7;
            // 
            // btnAdd
            // 
            this.btnAdd.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdd.ForeColor = System.Drawing.Color.White;
            this.btnAdd.Location = new System.Drawing.Point(28, 319);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(150, 29);
            this.btnAdd.TabIndex = 6;
            this.btnAdd.TabStop = false;
            this.btnAdd.Text = "Add folder ...";
            this.btnAdd.UseVisualStyleBackColor = false;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lbTargets
            // 
            this.lbTargets.BackColor = System.Drawing.Color.Black;
            this.lbTargets.ForeColor = System.Drawing.Color.White;
            this.lbTargets.FormattingEnabled = true;
            this.lbTargets.HorizontalScrollbar = true;
            this.lbTargets.Location = new System.Drawing.Point(28, 159);
            this.lbTargets.Name = "lbTargets";
            this.lbTargets.Size = new System.Drawing.Size(401, 124);
            this.lbTargets.TabIndex = 5;
            // 
            // target_text
            // 
            this.target_text.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.target_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.target_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.target_text.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.target_text.ForeColor = System.Drawing.Color.White;
            this.target_text.Location = new System.Drawing.Point(25, 99);
            this.target_text.Multiline = true;
            this.target_text.Name = "target_text";
            this.target_text.ReadOnly = true;
            this.target_text.Size = new System.Drawing.Size(399, 50);
            this.target_text.TabIndex = 4;
            this.target_text.TabStop = false;
            this.target_text.Text = "This installer will guid you through the process of installing";
            // 
            // target_title
            // 
            this.target_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.target_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.target_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.target_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.target_title.ForeColor = System.Drawing.Color.White;
            this.target_title.Location = new System.Drawing.Point(23, 38);
            this.target_title.Multiline = true;
            this.target_title.Name = "target_title";
            this.target_title.ReadOnly = true;
            this.target_title.Size = new System.Drawing.Size(392, 30);
            this.target_title.TabIndex = 3;
            this.target_title.TabStop = false;
            this.target_title.Text = "Please select your destiantion";
            // 
            // target_subtitle
            // 
            this.target_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.target_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.target_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.target_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.target_subtitle.ForeColor = System.Drawing.Color.White;
            this.target_subtitle.Location = new System.Drawing.Point(25, 70);
            this.target_subtitle.Multiline = true;
            this.target_subtitle.Name = "target_subtitle";
            this.target_subtitle.ReadOnly = true;
            this.target_subtitle.Size = new System.Drawing.Size(399, 24);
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
            this.image2.Name = "image2";
            this.image2.Size = new System.Drawing.Size(160, 367);
            this.image2.TabIndex = 6;
            this.image2.TabStop = false;
            this.image2.WaitOnLoad = true;
            // 
            // tabPage4
            // 
            this.tabPage4.BackColor = System.Drawing.Color.Silver;
            this.tabPage4.Controls.Add(this.panel5);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(619, 367);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Agreement P";
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel5.Controls.Add(this.license_accept);
            this.panel5.Controls.Add(this.license_rtf);
            this.panel5.Controls.Add(this.license_title);
            this.panel5.Controls.Add(this.license_subtitle);
            this.panel5.ForeColor = System.Drawing.Color.White;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(623, 366);
            this.panel5.TabIndex = 7;
            // 
            // license_accept
            // 
            this.license_accept.AutoSize = true;
            this.license_accept.BackColor = System.Drawing.Color.Silver;
            this.license_accept.Location = new System.Drawing.Point(16, 338);
            this.license_accept.Name = "license_accept";
            this.license_accept.Size = new System.Drawing.Size(60, 17);
            this.license_accept.TabIndex = 5;
            this.license_accept.Text = "Accept";
            this.license_accept.UseVisualStyleBackColor = false;
            // 
            // license_rtf
            // 
            this.license_rtf.BackColor = System.Drawing.Color.Black;
            this.license_rtf.ForeColor = System.Drawing.Color.White;
            this.license_rtf.Location = new System.Drawing.Point(16, 87);
            this.license_rtf.Name = "license_rtf";
            this.license_rtf.ReadOnly = true;
            this.license_rtf.Size = new System.Drawing.Size(573, 245);
            this.license_rtf.TabIndex = 4;
            this.license_rtf.TabStop = false;
            this.license_rtf.Text = "";
            // 
            // license_title
            // 
            this.license_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.license_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.license_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.license_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.license_title.ForeColor = System.Drawing.Color.White;
            this.license_title.Location = new System.Drawing.Point(17, 19);
            this.license_title.Multiline = true;
            this.license_title.Name = "license_title";
            this.license_title.ReadOnly = true;
            this.license_title.Size = new System.Drawing.Size(549, 30);
            this.license_title.TabIndex = 3;
            this.license_title.TabStop = false;
            this.license_title.Text = "What´s new?";
            // 
            // license_subtitle
            // 
            this.license_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.license_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.license_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.license_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.license_subtitle.ForeColor = System.Drawing.Color.White;
            this.license_subtitle.Location = new System.Drawing.Point(22, 50);
            this.license_subtitle.Multiline = true;
            this.license_subtitle.Name = "license_subtitle";
            this.license_subtitle.ReadOnly = true;
            this.license_subtitle.Size = new System.Drawing.Size(399, 32);
            this.license_subtitle.TabIndex = 2;
            this.license_subtitle.TabStop = false;
            this.license_subtitle.Text = "See bewlo ...";
            // 
            // tabPage5
            // 
            this.tabPage5.BackColor = System.Drawing.Color.Silver;
            this.tabPage5.Controls.Add(this.panel6);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(619, 367);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Install";
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel6.Controls.Add(this.progressBar);
            this.panel6.Controls.Add(this.lbFiles);
            this.panel6.Controls.Add(this.install_text);
            this.panel6.Controls.Add(this.install_title);
            this.panel6.Controls.Add(this.install_subtitle);
            this.panel6.ForeColor = System.Drawing.Color.White;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(623, 366);
            this.panel6.TabIndex = 8;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(23, 108);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(563, 14);
            this.progressBar.TabIndex = 8;
            // 
            // lbFiles
            // 
            this.lbFiles.BackColor = System.Drawing.Color.Black;
            this.lbFiles.ForeColor = System.Drawing.Color.White;
            this.lbFiles.FormattingEnabled = true;
            this.lbFiles.HorizontalScrollbar = true;
            this.lbFiles.Location = new System.Drawing.Point(23, 134);
            this.lbFiles.Name = "lbFiles";
            this.lbFiles.Size = new System.Drawing.Size(563, 199);
            this.lbFiles.TabIndex = 7;
            // 
            // install_text
            // 
            this.install_text.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.install_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.install_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.install_text.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.install_text.ForeColor = System.Drawing.Color.White;
            this.install_text.Location = new System.Drawing.Point(23, 92);
            this.install_text.Multiline = true;
            this.install_text.Name = "install_text";
            this.install_text.ReadOnly = true;
            this.install_text.Size = new System.Drawing.Size(399, 32);
            this.install_text.TabIndex = 4;
            this.install_text.TabStop = false;
            this.install_text.Text = "This installer will guid you through the process of installing";
            // 
            // install_title
            // 
            this.install_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.install_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.install_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.install_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.install_title.ForeColor = System.Drawing.Color.White;
            this.install_title.Location = new System.Drawing.Point(18, 19);
            this.install_title.Multiline = true;
            this.install_title.Name = "install_title";
            this.install_title.ReadOnly = true;
            this.install_title.Size = new System.Drawing.Size(392, 30);
            this.install_title.TabIndex = 3;
            this.install_title.TabStop = false;
            this.install_title.Text = "Installation in progress";
            // 
            // install_subtitle
            // 
            this.install_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.install_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.install_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.install_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.install_subtitle.ForeColor = System.Drawing.Color.White;
            this.install_subtitle.Location = new System.Drawing.Point(23, 53);
            this.install_subtitle.Multiline = true;
            this.install_subtitle.Name = "install_subtitle";
            this.install_subtitle.ReadOnly = true;
            this.install_subtitle.Size = new System.Drawing.Size(399, 32);
            this.install_subtitle.TabIndex = 2;
            this.install_subtitle.TabStop = false;
            this.install_subtitle.Text = "This installer will guid you through the process of installing";
            this.install_subtitle.TextChanged += new System.EventHandler(this.install_subtitle_TextChanged);
            // 
            // tabPage6
            // 
            this.tabPage6.BackColor = System.Drawing.Color.Silver;
            this.tabPage6.Controls.Add(this.panel7);
            this.tabPage6.Controls.Add(this.image3);
            this.tabPage6.Location = new System.Drawing.Point(4, 22);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(619, 367);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = "Done";
            // 
            // panel7
            // 
            this.panel7.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.panel7.Controls.Add(this.done_text);
            this.panel7.Controls.Add(this.done_title);
            this.panel7.Controls.Add(this.done_subtitle);
            this.panel7.ForeColor = System.Drawing.Color.White;
            this.panel7.Location = new System.Drawing.Point(160, 0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(456, 366);
            this.panel7.TabIndex = 7;
            // 
            // done_text
            // 
            this.done_text.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.done_text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.done_text.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.done_text.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.done_text.ForeColor = System.Drawing.Color.White;
            this.done_text.Location = new System.Drawing.Point(24, 140);
            this.done_text.Multiline = true;
            this.done_text.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.done_text.Name = "done_text";
            this.done_text.ReadOnly = true;
            this.done_text.Size = new System.Drawing.Size(399, 166);
            this.done_text.TabIndex = 4;
            this.done_text.TabStop = false;
            this.done_text.Text = "This installer will guid you through the process of installing";
            // 
            // done_title
            // 
            this.done_title.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.done_title.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.done_title.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.done_title.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.done_title.ForeColor = System.Drawing.Color.White;
            this.done_title.Location = new System.Drawing.Point(23, 38);
            this.done_title.Multiline = true;
            this.done_title.Name = "done_title";
            this.done_title.ReadOnly = true;
            this.done_title.Size = new System.Drawing.Size(392, 30);
            this.done_title.TabIndex = 3;
            this.done_title.TabStop = false;
            this.done_title.Text = "done_title";
            // 
            // done_subtitle
            // 
            this.done_subtitle.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.done_subtitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.done_subtitle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.done_subtitle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.done_subtitle.ForeColor = System.Drawing.Color.White;
            this.done_subtitle.Location = new System.Drawing.Point(28, 73);
            this.done_subtitle.Multiline = true;
            this.done_subtitle.Name = "done_subtitle";
            this.done_subtitle.ReadOnly = true;
            this.done_subtitle.Size = new System.Drawing.Size(399, 40);
            this.done_subtitle.TabIndex = 2;
            this.done_subtitle.TabStop = false;
            this.done_subtitle.Text = "This installer will guid you through the process of installing";
            // 
            // image3
            // 
            this.image3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.image3.ErrorImage = null;
            this.image3.Image = global::STIM.Properties.Resources.image1;
            this.image3.InitialImage = null;
            this.image3.Location = new System.Drawing.Point(0, 0);
            this.image3.Name = "image3";
            this.image3.Size = new System.Drawing.Size(160, 370);
            this.image3.TabIndex = 6;
            this.image3.TabStop = false;
            this.image3.WaitOnLoad = true;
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
            // panel9
            // 
            this.panel9.BackColor = System.Drawing.Color.FromArgb(55, 59, 65);
            this.panel9.Controls.Add(this.cmbLang);
            this.panel9.Controls.Add(this.btnForward);
            this.panel9.Controls.Add(this.btnBack);
            this.panel9.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel9.Location = new System.Drawing.Point(0, 359);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(609, 48);
            this.panel9.TabIndex = 8;
            // 
            // cmbLang
            // 
            this.cmbLang.BackColor = System.Drawing.Color.Black;
            this.cmbLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLang.Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbLang.ForeColor = System.Drawing.Color.White;
            this.cmbLang.FormattingEnabled = true;
            this.cmbLang.Location = new System.Drawing.Point(15, 10);
            this.cmbLang.Name = "cmbLang";
            this.cmbLang.Size = new System.Drawing.Size(51, 20);
            this.cmbLang.TabIndex = 10;
            this.cmbLang.SelectedIndexChanged += new System.EventHandler(this.cmbLang_SelectedIndexChanged);
            // 
            // btnForward
            // 
            this.btnForward.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.btnForward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnForward.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnForward.ForeColor = System.Drawing.Color.White;
            this.btnForward.Location = new System.Drawing.Point(501, 10);
            this.btnForward.Name = "btnForward";
            this.btnForward.Size = new System.Drawing.Size(86, 29);
            this.btnForward.TabIndex = 9;
            this.btnForward.TabStop = false;
            this.btnForward.Text = ">>";
            this.btnForward.UseVisualStyleBackColor = false;
            this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBack.ForeColor = System.Drawing.Color.White;
            this.btnBack.Location = new System.Drawing.Point(402, 10);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(93, 29);
            this.btnBack.TabIndex = 8;
            this.btnBack.TabStop = false;
            this.btnBack.Text = "<<";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // frmMain
            // 
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(61, 59, 65);
            this.ClientSize = new System.Drawing.Size(609, 407);
            this.Controls.Add(this.panel9);
            this.Controls.Add(this.tabctrl);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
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
            this.tabProductEdition.ResumeLayout(false);
            this.panelProductEdition.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageProductEdition)).EndInit();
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
            this.panel9.ResumeLayout(false);
            this.tabUpdates.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
