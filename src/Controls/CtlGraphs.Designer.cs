namespace PTAnalyzer.Controls
{
    partial class CtlGraphs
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.Pesgo1 = new Gigasoft.ProEssentials.Pesgo();
            this.Pe3do1 = new Gigasoft.ProEssentials.Pe3do();
            this.cbGraphType = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.cbBtnGraphType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.calProbDate = new DevExpress.XtraEditors.DateEdit();
            this.cbNumPlots = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.cbProbabilityType = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.spinProbability = new DevExpress.XtraEditors.SpinEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemGraphType = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3D = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2D = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.cbGraphType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbBtnGraphType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.calProbDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.calProbDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbNumPlots.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProbabilityType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinProbability.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemGraphType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3D)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2D)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // Pesgo1
            // 
            this.Pesgo1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Pesgo1.Location = new System.Drawing.Point(537, 26);
            this.Pesgo1.Margin = new System.Windows.Forms.Padding(0);
            this.Pesgo1.Name = "Pesgo1";
            this.Pesgo1.Size = new System.Drawing.Size(533, 350);
            this.Pesgo1.TabIndex = 3;
            this.Pesgo1.Text = "pesgo1";
            // 
            // Pe3do1
            // 
            this.Pe3do1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Pe3do1.Location = new System.Drawing.Point(2, 26);
            this.Pe3do1.Margin = new System.Windows.Forms.Padding(0);
            this.Pe3do1.Name = "Pe3do1";
            this.Pe3do1.Size = new System.Drawing.Size(531, 350);
            this.Pe3do1.TabIndex = 4;
            this.Pe3do1.Text = "pe3do1";
            // 
            // cbGraphType
            // 
            this.cbGraphType.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cbGraphType.Location = new System.Drawing.Point(477, 2);
            this.cbGraphType.MaximumSize = new System.Drawing.Size(100, 0);
            this.cbGraphType.MinimumSize = new System.Drawing.Size(100, 0);
            this.cbGraphType.Name = "cbGraphType";
            this.cbGraphType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbGraphType.Size = new System.Drawing.Size(100, 20);
            this.cbGraphType.StyleController = this.layoutControl1;
            this.cbGraphType.TabIndex = 5;
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.cbBtnGraphType);
            this.layoutControl1.Controls.Add(this.Pesgo1);
            this.layoutControl1.Controls.Add(this.Pe3do1);
            this.layoutControl1.Controls.Add(this.calProbDate);
            this.layoutControl1.Controls.Add(this.cbNumPlots);
            this.layoutControl1.Controls.Add(this.cbProbabilityType);
            this.layoutControl1.Controls.Add(this.cbGraphType);
            this.layoutControl1.Controls.Add(this.spinProbability);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(2412, 341, 599, 350);
            this.layoutControl1.OptionsView.UseDefaultDragAndDropRendering = false;
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(1072, 378);
            this.layoutControl1.TabIndex = 12;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // cbBtnGraphType
            // 
            this.cbBtnGraphType.EditValue = "2D";
            this.cbBtnGraphType.Location = new System.Drawing.Point(2, 2);
            this.cbBtnGraphType.Name = "cbBtnGraphType";
            this.cbBtnGraphType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbBtnGraphType.Properties.Items.AddRange(new object[] {
            "2D",
            "3D"});
            this.cbBtnGraphType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cbBtnGraphType.Size = new System.Drawing.Size(50, 20);
            this.cbBtnGraphType.StyleController = this.layoutControl1;
            this.cbBtnGraphType.TabIndex = 11;
            this.cbBtnGraphType.SelectedIndexChanged += new System.EventHandler(this.cbBtnGraphType_SelectedIndexChanged);
            // 
            // calProbDate
            // 
            this.calProbDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.calProbDate.EditValue = null;
            this.calProbDate.Location = new System.Drawing.Point(932, 2);
            this.calProbDate.Name = "calProbDate";
            this.calProbDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.TopLeft, global::PTAnalyzer.Properties.Resources.Calendar2, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.calProbDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.calProbDate.Size = new System.Drawing.Size(138, 20);
            this.calProbDate.StyleController = this.layoutControl1;
            this.calProbDate.TabIndex = 10;
            this.calProbDate.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.calProbDate_ButtonClick);
            // 
            // cbNumPlots
            // 
            this.cbNumPlots.Location = new System.Drawing.Point(56, 2);
            this.cbNumPlots.MaximumSize = new System.Drawing.Size(127, 0);
            this.cbNumPlots.MinimumSize = new System.Drawing.Size(127, 0);
            this.cbNumPlots.Name = "cbNumPlots";
            this.cbNumPlots.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbNumPlots.Size = new System.Drawing.Size(127, 20);
            this.cbNumPlots.StyleController = this.layoutControl1;
            this.cbNumPlots.TabIndex = 7;
            // 
            // cbProbabilityType
            // 
            this.cbProbabilityType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbProbabilityType.Location = new System.Drawing.Point(858, 2);
            this.cbProbabilityType.Name = "cbProbabilityType";
            this.cbProbabilityType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbProbabilityType.Size = new System.Drawing.Size(70, 20);
            this.cbProbabilityType.StyleController = this.layoutControl1;
            this.cbProbabilityType.TabIndex = 9;
            this.cbProbabilityType.SelectedValueChanged += new System.EventHandler(this.cbProbabilityType_SelectedValueChanged);
            // 
            // spinProbability
            // 
            this.spinProbability.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.spinProbability.EditValue = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.spinProbability.Location = new System.Drawing.Point(784, 2);
            this.spinProbability.Name = "spinProbability";
            this.spinProbability.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.spinProbability.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinProbability.Properties.DisplayFormat.FormatString = "0.0";
            this.spinProbability.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinProbability.Properties.EditFormat.FormatString = "0.0";
            this.spinProbability.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinProbability.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            this.spinProbability.Properties.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.spinProbability.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.spinProbability.Properties.MaxValue = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.spinProbability.Properties.MinValue = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.spinProbability.Size = new System.Drawing.Size(70, 20);
            this.spinProbability.StyleController = this.layoutControl1;
            this.spinProbability.TabIndex = 8;
            this.spinProbability.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinProbability_ButtonClick);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "Root";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItemGraphType,
            this.layoutControlItem4,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItem3D,
            this.layoutControlItem2D,
            this.emptySpaceItem1,
            this.emptySpaceItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(1072, 378);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.cbBtnGraphType;
            this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(54, 24);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(54, 24);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(54, 24);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.cbNumPlots;
            this.layoutControlItem2.CustomizationFormText = "layoutControlItem2";
            this.layoutControlItem2.Location = new System.Drawing.Point(54, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(131, 24);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItemGraphType
            // 
            this.layoutControlItemGraphType.Control = this.cbGraphType;
            this.layoutControlItemGraphType.CustomizationFormText = "layoutControlItem3";
            this.layoutControlItemGraphType.Location = new System.Drawing.Point(475, 0);
            this.layoutControlItemGraphType.Name = "layoutControlItemGraphType";
            this.layoutControlItemGraphType.Size = new System.Drawing.Size(104, 24);
            this.layoutControlItemGraphType.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemGraphType.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.spinProbability;
            this.layoutControlItem4.CustomizationFormText = "layoutControlItem4";
            this.layoutControlItem4.Location = new System.Drawing.Point(782, 0);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(74, 24);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(74, 24);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(74, 24);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.cbProbabilityType;
            this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
            this.layoutControlItem5.Location = new System.Drawing.Point(856, 0);
            this.layoutControlItem5.MaxSize = new System.Drawing.Size(74, 0);
            this.layoutControlItem5.MinSize = new System.Drawing.Size(74, 24);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(74, 24);
            this.layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.calProbDate;
            this.layoutControlItem6.CustomizationFormText = "layoutControlItem6";
            this.layoutControlItem6.Location = new System.Drawing.Point(930, 0);
            this.layoutControlItem6.MaxSize = new System.Drawing.Size(142, 0);
            this.layoutControlItem6.MinSize = new System.Drawing.Size(142, 24);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(142, 24);
            this.layoutControlItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem3D
            // 
            this.layoutControlItem3D.Control = this.Pe3do1;
            this.layoutControlItem3D.CustomizationFormText = "layoutControlItem3D";
            this.layoutControlItem3D.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem3D.Name = "layoutControlItem3D";
            this.layoutControlItem3D.Size = new System.Drawing.Size(535, 354);
            this.layoutControlItem3D.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3D.TextVisible = false;
            // 
            // layoutControlItem2D
            // 
            this.layoutControlItem2D.Control = this.Pesgo1;
            this.layoutControlItem2D.CustomizationFormText = "layoutControlItem2D";
            this.layoutControlItem2D.Location = new System.Drawing.Point(535, 24);
            this.layoutControlItem2D.Name = "layoutControlItem2D";
            this.layoutControlItem2D.Size = new System.Drawing.Size(537, 354);
            this.layoutControlItem2D.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2D.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new System.Drawing.Point(185, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(290, 24);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.CustomizationFormText = "emptySpaceItem2";
            this.emptySpaceItem2.Location = new System.Drawing.Point(579, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(203, 24);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // CtlGraphs
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.layoutControl1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtlGraphs";
            this.Size = new System.Drawing.Size(1072, 378);
            this.Resize += new System.EventHandler(this.CtlGraphs_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.cbGraphType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbBtnGraphType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.calProbDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.calProbDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbNumPlots.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProbabilityType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinProbability.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemGraphType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3D)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2D)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public Gigasoft.ProEssentials.Pesgo Pesgo1;
        public Gigasoft.ProEssentials.Pe3do Pe3do1;
        private DevExpress.XtraEditors.ImageComboBoxEdit cbGraphType;
        private DevExpress.XtraEditors.ImageComboBoxEdit cbNumPlots;
        private DevExpress.XtraEditors.SpinEdit spinProbability;
        private DevExpress.XtraEditors.ImageComboBoxEdit cbProbabilityType;
        private DevExpress.XtraEditors.DateEdit calProbDate;
        private DevExpress.XtraEditors.ComboBoxEdit cbBtnGraphType;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemGraphType;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3D;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2D;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
    }
}
