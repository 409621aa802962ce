using System;
using System.Drawing;
using System.Windows.Forms;

namespace galneTra.Prog
{
    public partial class FormProg01 : FormWithReturnCode
    {
        private void InitializeComponent()
        {
            this.labelProgTree = new System.Windows.Forms.Label();
            this.treeViewProg = new System.Windows.Forms.TreeView();
            this.labelParamDesc = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.paramNumeric = new System.Windows.Forms.NumericUpDown();
            this.paramCombo = new System.Windows.Forms.ComboBox();
            this.paramButton = new System.Windows.Forms.Button();
            this.paramString = new System.Windows.Forms.TextBox();
            this.pictureBoxParamDown_x10 = new System.Windows.Forms.PictureBox();
            this.pictureBoxParamUp_x10 = new System.Windows.Forms.PictureBox();
            this.pictureBoxGoBottom = new System.Windows.Forms.PictureBox();
            this.pictureBoxGoTop = new System.Windows.Forms.PictureBox();
            this.pictureBoxParamDown = new System.Windows.Forms.PictureBox();
            this.pictureBoxParamUp = new System.Windows.Forms.PictureBox();
            this.pictureBoxParamDown_x100 = new System.Windows.Forms.PictureBox();
            this.pictureBoxParamUp_x100 = new System.Windows.Forms.PictureBox();
            this.pictureBox_Cursor_Up = new System.Windows.Forms.PictureBox();
            this.pictureBox_Cursor_Down = new System.Windows.Forms.PictureBox();
            this.pictureBox_Cursor_Left = new System.Windows.Forms.PictureBox();
            this.pictureBox_Cursor_Right = new System.Windows.Forms.PictureBox();
            this.labelUnitaMisura = new System.Windows.Forms.Label();
            this.panelSpareUnoEDue = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.numericPrezzoSpare2 = new System.Windows.Forms.NumericUpDown();
            this.labelPrezzoSpare2 = new System.Windows.Forms.Label();
            this.labelNumericSpare2 = new System.Windows.Forms.Label();
            this.numericSpare2 = new System.Windows.Forms.NumericUpDown();
            this.numericPrezzoSpare1 = new System.Windows.Forms.NumericUpDown();
            this.labelPrezzoSpare1 = new System.Windows.Forms.Label();
            this.labelNumericSpare1 = new System.Windows.Forms.Label();
            this.numericSpare1 = new System.Windows.Forms.NumericUpDown();
            this.panelHHMMInizioFine = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.numericMMEnd = new CustomNumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.numericHHEnd = new CustomNumericUpDown();
            this.numericMMStart = new CustomNumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.numericHHStart = new CustomNumericUpDown();
            this.btnPCClose = new System.Windows.Forms.Button();
            this.btnPCRestart = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.paramNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamDown_x10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamUp_x10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGoBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGoTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamDown_x100)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamUp_x100)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Up)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Down)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Left)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Right)).BeginInit();
            this.panelSpareUnoEDue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericPrezzoSpare2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericSpare2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPrezzoSpare1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericSpare1)).BeginInit();
            this.panelHHMMInizioFine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericMMEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHHEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMMStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHHStart)).BeginInit();
            this.SuspendLayout();
            // 
            // labelProgTree
            // 
            this.labelProgTree.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelProgTree.Location = new System.Drawing.Point(35, 20);
            this.labelProgTree.Name = "labelProgTree";
            this.labelProgTree.Size = new System.Drawing.Size(768, 25);
            this.labelProgTree.TabIndex = 0;
            this.labelProgTree.Text = "labelProgTree";
            this.labelProgTree.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // treeViewProg
            // 
            this.treeViewProg.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewProg.Location = new System.Drawing.Point(19, 47);
            this.treeViewProg.Name = "treeViewProg";
            this.treeViewProg.Size = new System.Drawing.Size(784, 620);
            this.treeViewProg.TabIndex = 1;
            this.treeViewProg.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewProg_AfterSelect);
            this.treeViewProg.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormProg01_KeyDown);
            this.treeViewProg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewProg_MouseDown);
            // 
            // labelParamDesc
            // 
            this.labelParamDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelParamDesc.Location = new System.Drawing.Point(34, 672);
            this.labelParamDesc.Name = "labelParamDesc";
            this.labelParamDesc.Size = new System.Drawing.Size(740, 69);
            this.labelParamDesc.TabIndex = 2;
            this.labelParamDesc.Text = "labelParamDesc";
            this.labelParamDesc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(809, 315);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 3;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Visible = false;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // paramNumeric
            // 
            this.paramNumeric.Font = new System.Drawing.Font("Microsoft Sans Serif", 72F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.paramNumeric.Location = new System.Drawing.Point(155, 750);
            this.paramNumeric.Name = "paramNumeric";
            this.paramNumeric.Size = new System.Drawing.Size(350, 143);
            this.paramNumeric.TabIndex = 4;
            this.paramNumeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.paramNumeric.Visible = false;
            this.paramNumeric.ValueChanged += new System.EventHandler(this.paramNumeric_ValueChanged);
            // 
            // paramCombo
            // 
            this.paramCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.paramCombo.FormattingEnabled = true;
            this.paramCombo.Location = new System.Drawing.Point(89, 802);
            this.paramCombo.Name = "paramCombo";
            this.paramCombo.Size = new System.Drawing.Size(425, 47);
            this.paramCombo.TabIndex = 5;
            this.paramCombo.Visible = false;
            this.paramCombo.SelectedIndexChanged += new System.EventHandler(this.paramCombo_SelectedIndexChanged);
            // 
            // paramButton
            // 
            this.paramButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.paramButton.Location = new System.Drawing.Point(552, 761);
            this.paramButton.Name = "paramButton";
            this.paramButton.Size = new System.Drawing.Size(198, 80);
            this.paramButton.TabIndex = 6;
            this.paramButton.Text = "paramButton";
            this.paramButton.UseVisualStyleBackColor = true;
            this.paramButton.Visible = false;
            this.paramButton.Click += new System.EventHandler(this.paramButton_Click);
            // 
            // paramString
            // 
            this.paramString.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.paramString.Location = new System.Drawing.Point(89, 750);
            this.paramString.Name = "paramString";
            this.paramString.Size = new System.Drawing.Size(425, 49);
            this.paramString.TabIndex = 11;
            this.paramString.Visible = false;
            this.paramString.TextChanged += new System.EventHandler(this.paramString_TextChanged);
            // 
            // pictureBoxParamDown_x10
            // 
            this.pictureBoxParamDown_x10.Image = global::galneTra.Properties.Resources.nav_down_red_10;
            this.pictureBoxParamDown_x10.Location = new System.Drawing.Point(901, 449);
            this.pictureBoxParamDown_x10.Name = "pictureBoxParamDown_x10";
            this.pictureBoxParamDown_x10.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxParamDown_x10.TabIndex = 13;
            this.pictureBoxParamDown_x10.TabStop = false;
            this.pictureBoxParamDown_x10.Visible = false;
            this.pictureBoxParamDown_x10.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxParam_MouseDown);
            // 
            // pictureBoxParamUp_x10
            // 
            this.pictureBoxParamUp_x10.Image = global::galneTra.Properties.Resources.nav_up_blue_10;
            this.pictureBoxParamUp_x10.Location = new System.Drawing.Point(901, 354);
            this.pictureBoxParamUp_x10.Name = "pictureBoxParamUp_x10";
            this.pictureBoxParamUp_x10.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxParamUp_x10.TabIndex = 12;
            this.pictureBoxParamUp_x10.TabStop = false;
            this.pictureBoxParamUp_x10.Visible = false;
            this.pictureBoxParamUp_x10.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxParam_MouseDown);
            // 
            // pictureBoxGoBottom
            // 
            this.pictureBoxGoBottom.Image = global::galneTra.Properties.Resources.go_bottom;
            this.pictureBoxGoBottom.Location = new System.Drawing.Point(807, 603);
            this.pictureBoxGoBottom.Name = "pictureBoxGoBottom";
            this.pictureBoxGoBottom.Size = new System.Drawing.Size(64, 64);
            this.pictureBoxGoBottom.TabIndex = 10;
            this.pictureBoxGoBottom.TabStop = false;
            this.pictureBoxGoBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGoBottom_MouseDown);
            // 
            // pictureBoxGoTop
            // 
            this.pictureBoxGoTop.Image = global::galneTra.Properties.Resources.go_top;
            this.pictureBoxGoTop.Location = new System.Drawing.Point(807, 47);
            this.pictureBoxGoTop.Name = "pictureBoxGoTop";
            this.pictureBoxGoTop.Size = new System.Drawing.Size(64, 64);
            this.pictureBoxGoTop.TabIndex = 9;
            this.pictureBoxGoTop.TabStop = false;
            this.pictureBoxGoTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGoTop_MouseDown);
            // 
            // pictureBoxParamDown
            // 
            this.pictureBoxParamDown.Image = global::galneTra.Properties.Resources.nav_down_red;
            this.pictureBoxParamDown.Location = new System.Drawing.Point(894, 799);
            this.pictureBoxParamDown.Name = "pictureBoxParamDown";
            this.pictureBoxParamDown.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxParamDown.TabIndex = 8;
            this.pictureBoxParamDown.TabStop = false;
            this.pictureBoxParamDown.Visible = false;
            this.pictureBoxParamDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxParam_MouseDown);
            // 
            // pictureBoxParamUp
            // 
            this.pictureBoxParamUp.Image = global::galneTra.Properties.Resources.nav_up_blue;
            this.pictureBoxParamUp.Location = new System.Drawing.Point(894, 704);
            this.pictureBoxParamUp.Name = "pictureBoxParamUp";
            this.pictureBoxParamUp.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxParamUp.TabIndex = 7;
            this.pictureBoxParamUp.TabStop = false;
            this.pictureBoxParamUp.Visible = false;
            this.pictureBoxParamUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxParam_MouseDown);
            // 
            // pictureBoxParamDown_x100
            // 
            this.pictureBoxParamDown_x100.Image = global::galneTra.Properties.Resources.nav_down_red_100;
            this.pictureBoxParamDown_x100.Location = new System.Drawing.Point(804, 449);
            this.pictureBoxParamDown_x100.Name = "pictureBoxParamDown_x100";
            this.pictureBoxParamDown_x100.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxParamDown_x100.TabIndex = 15;
            this.pictureBoxParamDown_x100.TabStop = false;
            this.pictureBoxParamDown_x100.Visible = false;
            this.pictureBoxParamDown_x100.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxParam_MouseDown);
            // 
            // pictureBoxParamUp_x100
            // 
            this.pictureBoxParamUp_x100.Image = global::galneTra.Properties.Resources.nav_up_blue_100;
            this.pictureBoxParamUp_x100.Location = new System.Drawing.Point(804, 354);
            this.pictureBoxParamUp_x100.Name = "pictureBoxParamUp_x100";
            this.pictureBoxParamUp_x100.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxParamUp_x100.TabIndex = 14;
            this.pictureBoxParamUp_x100.TabStop = false;
            this.pictureBoxParamUp_x100.Visible = false;
            this.pictureBoxParamUp_x100.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxParam_MouseDown);
            // 
            // pictureBox_Cursor_Up
            // 
            this.pictureBox_Cursor_Up.Image = global::galneTra.Properties.Resources.Cursor_Up;
            this.pictureBox_Cursor_Up.Location = new System.Drawing.Point(866, 69);
            this.pictureBox_Cursor_Up.Name = "pictureBox_Cursor_Up";
            this.pictureBox_Cursor_Up.Size = new System.Drawing.Size(80, 80);
            this.pictureBox_Cursor_Up.TabIndex = 16;
            this.pictureBox_Cursor_Up.TabStop = false;
            this.pictureBox_Cursor_Up.Visible = false;
            this.pictureBox_Cursor_Up.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_Cursor_MouseDown);
            // 
            // pictureBox_Cursor_Down
            // 
            this.pictureBox_Cursor_Down.Image = global::galneTra.Properties.Resources.Cursor_Down;
            this.pictureBox_Cursor_Down.Location = new System.Drawing.Point(866, 235);
            this.pictureBox_Cursor_Down.Name = "pictureBox_Cursor_Down";
            this.pictureBox_Cursor_Down.Size = new System.Drawing.Size(80, 80);
            this.pictureBox_Cursor_Down.TabIndex = 17;
            this.pictureBox_Cursor_Down.TabStop = false;
            this.pictureBox_Cursor_Down.Visible = false;
            this.pictureBox_Cursor_Down.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_Cursor_MouseDown);
            // 
            // pictureBox_Cursor_Left
            // 
            this.pictureBox_Cursor_Left.Image = global::galneTra.Properties.Resources.Cursor_Left;
            this.pictureBox_Cursor_Left.Location = new System.Drawing.Point(820, 152);
            this.pictureBox_Cursor_Left.Name = "pictureBox_Cursor_Left";
            this.pictureBox_Cursor_Left.Size = new System.Drawing.Size(80, 80);
            this.pictureBox_Cursor_Left.TabIndex = 18;
            this.pictureBox_Cursor_Left.TabStop = false;
            this.pictureBox_Cursor_Left.Visible = false;
            this.pictureBox_Cursor_Left.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_Cursor_MouseDown);
            // 
            // pictureBox_Cursor_Right
            // 
            this.pictureBox_Cursor_Right.Image = global::galneTra.Properties.Resources.Cursor_Right;
            this.pictureBox_Cursor_Right.Location = new System.Drawing.Point(913, 152);
            this.pictureBox_Cursor_Right.Name = "pictureBox_Cursor_Right";
            this.pictureBox_Cursor_Right.Size = new System.Drawing.Size(80, 80);
            this.pictureBox_Cursor_Right.TabIndex = 19;
            this.pictureBox_Cursor_Right.TabStop = false;
            this.pictureBox_Cursor_Right.Visible = false;
            this.pictureBox_Cursor_Right.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_Cursor_MouseDown);
            // 
            // labelUnitaMisura
            // 
            this.labelUnitaMisura.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUnitaMisura.Location = new System.Drawing.Point(520, 750);
            this.labelUnitaMisura.Name = "labelUnitaMisura";
            this.labelUnitaMisura.Size = new System.Drawing.Size(150, 116);
            this.labelUnitaMisura.TabIndex = 21;
            this.labelUnitaMisura.Text = "labelUnitaMisura";
            this.labelUnitaMisura.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelSpareUnoEDue
            // 
            this.panelSpareUnoEDue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSpareUnoEDue.Controls.Add(this.label4);
            this.panelSpareUnoEDue.Controls.Add(this.label3);
            this.panelSpareUnoEDue.Controls.Add(this.label2);
            this.panelSpareUnoEDue.Controls.Add(this.label1);
            this.panelSpareUnoEDue.Controls.Add(this.numericPrezzoSpare2);
            this.panelSpareUnoEDue.Controls.Add(this.labelPrezzoSpare2);
            this.panelSpareUnoEDue.Controls.Add(this.labelNumericSpare2);
            this.panelSpareUnoEDue.Controls.Add(this.numericSpare2);
            this.panelSpareUnoEDue.Controls.Add(this.numericPrezzoSpare1);
            this.panelSpareUnoEDue.Controls.Add(this.labelPrezzoSpare1);
            this.panelSpareUnoEDue.Controls.Add(this.labelNumericSpare1);
            this.panelSpareUnoEDue.Controls.Add(this.numericSpare1);
            this.panelSpareUnoEDue.Location = new System.Drawing.Point(19, 69);
            this.panelSpareUnoEDue.Name = "panelSpareUnoEDue";
            this.panelSpareUnoEDue.Size = new System.Drawing.Size(784, 146);
            this.panelSpareUnoEDue.TabIndex = 22;
            this.panelSpareUnoEDue.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(582, 114);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(111, 17);
            this.label4.TabIndex = 11;
            this.label4.Text = "B15 +1    B16 -1";
            this.label4.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(411, 114);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(111, 17);
            this.label3.TabIndex = 10;
            this.label3.Text = "B13 +1    B14 -1";
            this.label3.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(165, 114);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 17);
            this.label2.TabIndex = 9;
            this.label2.Text = "B11 +1    B12 -1";
            this.label2.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(-3, 114);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "B9 +1    B10 -1";
            this.label1.Visible = false;
            // 
            // numericPrezzoSpare2
            // 
            this.numericPrezzoSpare2.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericPrezzoSpare2.Location = new System.Drawing.Point(585, 27);
            this.numericPrezzoSpare2.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.numericPrezzoSpare2.Name = "numericPrezzoSpare2";
            this.numericPrezzoSpare2.Size = new System.Drawing.Size(149, 98);
            this.numericPrezzoSpare2.TabIndex = 7;
            this.numericPrezzoSpare2.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numericPrezzoSpare2.ValueChanged += new System.EventHandler(this.numericPrezzoSpare2_ValueChanged);
            // 
            // labelPrezzoSpare2
            // 
            this.labelPrezzoSpare2.AutoSize = true;
            this.labelPrezzoSpare2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPrezzoSpare2.Location = new System.Drawing.Point(581, 4);
            this.labelPrezzoSpare2.Name = "labelPrezzoSpare2";
            this.labelPrezzoSpare2.Size = new System.Drawing.Size(73, 25);
            this.labelPrezzoSpare2.TabIndex = 6;
            this.labelPrezzoSpare2.Text = "Prezzo";
            // 
            // labelNumericSpare2
            // 
            this.labelNumericSpare2.AutoSize = true;
            this.labelNumericSpare2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNumericSpare2.Location = new System.Drawing.Point(410, 4);
            this.labelNumericSpare2.Name = "labelNumericSpare2";
            this.labelNumericSpare2.Size = new System.Drawing.Size(68, 25);
            this.labelNumericSpare2.TabIndex = 5;
            this.labelNumericSpare2.Text = "Snack";
            // 
            // numericSpare2
            // 
            this.numericSpare2.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericSpare2.Location = new System.Drawing.Point(414, 27);
            this.numericSpare2.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.numericSpare2.Name = "numericSpare2";
            this.numericSpare2.Size = new System.Drawing.Size(149, 98);
            this.numericSpare2.TabIndex = 4;
            this.numericSpare2.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numericSpare2.ValueChanged += new System.EventHandler(this.numericSpare2_ValueChanged);
            // 
            // numericPrezzoSpare1
            // 
            this.numericPrezzoSpare1.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericPrezzoSpare1.Location = new System.Drawing.Point(168, 27);
            this.numericPrezzoSpare1.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.numericPrezzoSpare1.Name = "numericPrezzoSpare1";
            this.numericPrezzoSpare1.Size = new System.Drawing.Size(149, 98);
            this.numericPrezzoSpare1.TabIndex = 3;
            this.numericPrezzoSpare1.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numericPrezzoSpare1.ValueChanged += new System.EventHandler(this.numericPrezzoSpare1_ValueChanged);
            // 
            // labelPrezzoSpare1
            // 
            this.labelPrezzoSpare1.AutoSize = true;
            this.labelPrezzoSpare1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPrezzoSpare1.Location = new System.Drawing.Point(164, 4);
            this.labelPrezzoSpare1.Name = "labelPrezzoSpare1";
            this.labelPrezzoSpare1.Size = new System.Drawing.Size(73, 25);
            this.labelPrezzoSpare1.TabIndex = 2;
            this.labelPrezzoSpare1.Text = "Prezzo";
            // 
            // labelNumericSpare1
            // 
            this.labelNumericSpare1.AutoSize = true;
            this.labelNumericSpare1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNumericSpare1.Location = new System.Drawing.Point(-7, 4);
            this.labelNumericSpare1.Name = "labelNumericSpare1";
            this.labelNumericSpare1.Size = new System.Drawing.Size(151, 25);
            this.labelNumericSpare1.TabIndex = 1;
            this.labelNumericSpare1.Text = "Selezione calda";
            // 
            // numericSpare1
            // 
            this.numericSpare1.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericSpare1.Location = new System.Drawing.Point(-3, 27);
            this.numericSpare1.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.numericSpare1.Name = "numericSpare1";
            this.numericSpare1.Size = new System.Drawing.Size(149, 98);
            this.numericSpare1.TabIndex = 0;
            this.numericSpare1.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numericSpare1.ValueChanged += new System.EventHandler(this.numericSpare1_ValueChanged);
            // 
            // panelHHMMInizioFine
            // 
            this.panelHHMMInizioFine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelHHMMInizioFine.Controls.Add(this.label5);
            this.panelHHMMInizioFine.Controls.Add(this.label6);
            this.panelHHMMInizioFine.Controls.Add(this.label7);
            this.panelHHMMInizioFine.Controls.Add(this.label8);
            this.panelHHMMInizioFine.Controls.Add(this.numericMMEnd);
            this.panelHHMMInizioFine.Controls.Add(this.label10);
            this.panelHHMMInizioFine.Controls.Add(this.numericHHEnd);
            this.panelHHMMInizioFine.Controls.Add(this.numericMMStart);
            this.panelHHMMInizioFine.Controls.Add(this.label12);
            this.panelHHMMInizioFine.Controls.Add(this.numericHHStart);
            this.panelHHMMInizioFine.Location = new System.Drawing.Point(19, 284);
            this.panelHHMMInizioFine.Name = "panelHHMMInizioFine";
            this.panelHHMMInizioFine.Size = new System.Drawing.Size(784, 146);
            this.panelHHMMInizioFine.TabIndex = 23;
            this.panelHHMMInizioFine.Visible = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(661, 114);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(111, 17);
            this.label5.TabIndex = 11;
            this.label5.Text = "B15 +1    B16 -1";
            this.label5.Visible = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(554, 114);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(111, 17);
            this.label6.TabIndex = 10;
            this.label6.Text = "B13 +1    B14 -1";
            this.label6.Visible = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(103, 114);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(111, 17);
            this.label7.TabIndex = 9;
            this.label7.Text = "B11 +1    B12 -1";
            this.label7.Visible = false;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(-3, 114);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(103, 17);
            this.label8.TabIndex = 8;
            this.label8.Text = "B9 +1    B10 -1";
            this.label8.Visible = false;
            // 
            // numericMMEnd
            // 
            this.numericMMEnd.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericMMEnd.Location = new System.Drawing.Point(664, 27);
            this.numericMMEnd.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericMMEnd.Name = "numericMMEnd";
            this.numericMMEnd.Size = new System.Drawing.Size(100, 98);
            this.numericMMEnd.TabIndex = 7;
            this.numericMMEnd.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.numericMMEnd.ValueChanged += new System.EventHandler(this.numericMMEnd_ValueChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(553, 4);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(120, 25);
            this.label10.TabIndex = 5;
            this.label10.Text = "End HH:MM";
            // 
            // numericHHEnd
            // 
            this.numericHHEnd.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericHHEnd.Location = new System.Drawing.Point(557, 27);
            this.numericHHEnd.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericHHEnd.Name = "numericHHEnd";
            this.numericHHEnd.Size = new System.Drawing.Size(100, 98);
            this.numericHHEnd.TabIndex = 4;
            this.numericHHEnd.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericHHEnd.ValueChanged += new System.EventHandler(this.numericHHEnd_ValueChanged);
            // 
            // numericMMStart
            // 
            this.numericMMStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericMMStart.Location = new System.Drawing.Point(106, 27);
            this.numericMMStart.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericMMStart.Name = "numericMMStart";
            this.numericMMStart.Size = new System.Drawing.Size(100, 98);
            this.numericMMStart.TabIndex = 3;
            this.numericMMStart.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericMMStart.ValueChanged += new System.EventHandler(this.numericMMStart_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(-7, 4);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(126, 25);
            this.label12.TabIndex = 1;
            this.label12.Text = "Start HH:MM";
            // 
            // numericHHStart
            // 
            this.numericHHStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericHHStart.Location = new System.Drawing.Point(-3, 27);
            this.numericHHStart.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericHHStart.Name = "numericHHStart";
            this.numericHHStart.Size = new System.Drawing.Size(100, 98);
            this.numericHHStart.TabIndex = 0;
            this.numericHHStart.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericHHStart.ValueChanged += new System.EventHandler(this.numericHHStart_ValueChanged);
            // 
            // btnPCClose
            // 
            this.btnPCClose.Enabled = false;
            this.btnPCClose.Location = new System.Drawing.Point(900, 2);
            this.btnPCClose.Name = "btnPCClose";
            this.btnPCClose.Size = new System.Drawing.Size(102, 34);
            this.btnPCClose.TabIndex = 36;
            this.btnPCClose.Text = "Close";
            this.btnPCClose.UseVisualStyleBackColor = true;
            this.btnPCClose.Visible = false;
            this.btnPCClose.Click += new System.EventHandler(this.btnPCClose_Click);
            // 
            // btnPCRestart
            // 
            this.btnPCRestart.Enabled = false;
            this.btnPCRestart.Location = new System.Drawing.Point(781, 2);
            this.btnPCRestart.Name = "btnPCRestart";
            this.btnPCRestart.Size = new System.Drawing.Size(102, 34);
            this.btnPCRestart.TabIndex = 35;
            this.btnPCRestart.Text = "Restart";
            this.btnPCRestart.UseVisualStyleBackColor = true;
            this.btnPCRestart.Visible = false;
            this.btnPCRestart.Click += new System.EventHandler(this.btnPCRestart_Click);
            // 
            // FormProg01
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1014, 900);
            this.ControlBox = false;
            this.Controls.Add(this.btnPCClose);
            this.Controls.Add(this.btnPCRestart);
            this.Controls.Add(this.panelHHMMInizioFine);
            this.Controls.Add(this.panelSpareUnoEDue);
            this.Controls.Add(this.pictureBox_Cursor_Right);
            this.Controls.Add(this.pictureBox_Cursor_Left);
            this.Controls.Add(this.pictureBox_Cursor_Down);
            this.Controls.Add(this.pictureBox_Cursor_Up);
            this.Controls.Add(this.pictureBoxParamDown_x100);
            this.Controls.Add(this.pictureBoxParamUp_x100);
            this.Controls.Add(this.pictureBoxParamDown_x10);
            this.Controls.Add(this.pictureBoxParamUp_x10);
            this.Controls.Add(this.paramString);
            this.Controls.Add(this.pictureBoxGoBottom);
            this.Controls.Add(this.pictureBoxGoTop);
            this.Controls.Add(this.pictureBoxParamDown);
            this.Controls.Add(this.pictureBoxParamUp);
            this.Controls.Add(this.paramButton);
            this.Controls.Add(this.paramCombo);
            this.Controls.Add(this.paramNumeric);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.labelParamDesc);
            this.Controls.Add(this.treeViewProg);
            this.Controls.Add(this.labelProgTree);
            this.Controls.Add(this.labelUnitaMisura);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProg01";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormProg01_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.paramNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamDown_x10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamUp_x10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGoBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGoTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamDown_x100)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxParamUp_x100)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Up)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Down)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Left)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Cursor_Right)).EndInit();
            this.panelSpareUnoEDue.ResumeLayout(false);
            this.panelSpareUnoEDue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericPrezzoSpare2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericSpare2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericPrezzoSpare1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericSpare1)).EndInit();
            this.panelHHMMInizioFine.ResumeLayout(false);
            this.panelHHMMInizioFine.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericMMEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHHEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMMStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHHStart)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
