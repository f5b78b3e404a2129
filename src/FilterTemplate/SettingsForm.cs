// 
//  User Interface
// 
namespace FilterTemplate {
	/// <summary>
	/// Dialog that edits three values in the shared filtersettings ParamData and shows a preview
	/// that can be dragged across images larger than the preview box. FilterCancelled is cleared
	/// only by Apply, so closing the form any other way leaves it true.
	/// </summary>
	public class SettingsForm : System.Windows.Forms.Form {
	    public unsafe filtersettings* FilterSetting;
	    public bool FilterCancelled;
	    public System.Drawing.Bitmap PreviewBitmap;
	    public System.Drawing.Rectangle SourceRect;
	    public System.Drawing.Rectangle DestinationRect;
	    public int SWidth;
	    public int SHeight;
	    public int LastX;
	    public int LastY;
	    public bool MouseButtonDown;
	    private System.Windows.Forms.HScrollBar HueScrollBar;
	    private System.Windows.Forms.HScrollBar SaturationScrollBar;
	    private System.Windows.Forms.HScrollBar ValueScrollBar;
	    private System.Windows.Forms.Label label1;
	    private System.Windows.Forms.Label label2;
	    private System.Windows.Forms.Label HueLabel;
	    private System.Windows.Forms.Label SaturationLabel;
	    private System.Windows.Forms.Label ValueLabel;
	    private System.Windows.Forms.Label label3;
	    private System.Windows.Forms.Button ButtonApply;
	    private System.Windows.Forms.Button ButtonCancel;
	    private System.Windows.Forms.PictureBox Preview;
	    private System.ComponentModel.IContainer components;
		public unsafe SettingsForm(filtersettings* fs){
			// If any step below throws, the finally block disposes the half-built form before the
			// exception leaves the constructor.
			bool constructed = false;
			try {
			    InitializeComponent();
			    FilterSetting = fs;
				// Ranges are set before the values because setting a ScrollBar Value outside
				// Minimum..Maximum throws. A ParamData entry such as 400 for hue still throws and
				// ends construction.
				HueScrollBar.Minimum = 0;
				HueScrollBar.Maximum = 360;
				SaturationScrollBar.Minimum = 0;
				SaturationScrollBar.Maximum = 1000;
				ValueScrollBar.Minimum = 0;
				ValueScrollBar.Maximum = 1000;
			    HueScrollBar.Value = fs->ParamData[0];
			    SaturationScrollBar.Value = fs->ParamData[1];
			    ValueScrollBar.Value = fs->ParamData[2];
			    SWidth = fs->Width;
			    SHeight = fs->Height;
			    FilterCancelled = true;
			    int destWidth;
			    int destHeight;
			    PreviewBitmap = new System.Drawing.Bitmap(Preview.ClientSize.Width, Preview.ClientSize.Height);
			    int offsetX;
			    // The image is centred when it is narrower than the preview and cropped when it is
			    // wider. With a client width of 150, an image 100 wide gives offset 25 and width
			    // 100, while one 300 wide gives offset 0 and width 150. Heights follow the same
			    // rule.
			    if (SWidth < Preview.ClientSize.Width){
			        offsetX = (Preview.ClientSize.Width - SWidth) / 2;
			    }else{
			        offsetX = 0;
			    }
				DestinationRect.X = offsetX;
			    int offsetY;
			    if (SHeight < Preview.ClientSize.Height){
			        offsetY = (Preview.ClientSize.Height - SHeight) / 2;
			    }else{
			        offsetY = 0;
			    }
				DestinationRect.Y = offsetY;
			    if (SWidth < Preview.ClientSize.Width){
			        destWidth = SWidth;
			    }else{
			        destWidth = Preview.ClientSize.Width;
			    }
				DestinationRect.Width = destWidth;
			    if (SHeight < Preview.ClientSize.Height){
			        destHeight = SHeight;
			    }else{
			        destHeight = Preview.ClientSize.Height;
			    }
				DestinationRect.Height = destHeight;
				// The visible part of the image starts at its top-left corner and has the same
				// size as the drawn area.
				SourceRect.X = 0 ;
				SourceRect.Y = 0 ;
				SourceRect.Width = DestinationRect.Width;
				SourceRect.Height = DestinationRect.Height;
				MouseButtonDown = false;
				// Runs last because it writes the bars back into ParamData and renders the first
				// filtered preview, which needs PreviewBitmap and both rectangles in place.
				Scroll_Change(null, null);
				constructed = true;
				
			} finally {
			    if (!constructed) base.Dispose(true);
			}
		}
	    private void DisposeComponents(){
	        var container = components;
	        if (container!=null) container.Dispose();
	    }
	    protected void InitializeComponent()
	    {
	        this.Preview = new System.Windows.Forms.PictureBox();
	        this.ButtonApply = new System.Windows.Forms.Button();
	        this.ButtonCancel = new System.Windows.Forms.Button();
	        this.HueScrollBar = new System.Windows.Forms.HScrollBar();
	        this.SaturationScrollBar = new System.Windows.Forms.HScrollBar();
	        this.ValueScrollBar = new System.Windows.Forms.HScrollBar();
	        this.label1 = new System.Windows.Forms.Label();
	        this.label2 = new System.Windows.Forms.Label();
	        this.label3 = new System.Windows.Forms.Label();
	        this.HueLabel = new System.Windows.Forms.Label();
	        this.SaturationLabel = new System.Windows.Forms.Label();
	        this.ValueLabel = new System.Windows.Forms.Label();
	        ((System.ComponentModel.ISupportInitialize)(Preview)).BeginInit();
	        this.SuspendLayout();
	        this.Preview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
	        this.Preview.Cursor = System.Windows.Forms.Cursors.NoMove2D;
	        this.Preview.Location = new System.Drawing.Point(12, 12);
	        this.Preview.Name = "Preview";
	        this.Preview.Size = new System.Drawing.Size(154, 154);
	        this.Preview.TabIndex = 0;
	        this.Preview.TabStop = false;
	        this.Preview.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Preview_MouseDown);
	        this.Preview.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Preview_MouseMove);
	        this.Preview.Paint += new System.Windows.Forms.PaintEventHandler(this.Preview_OnPaint);
	        this.Preview.MouseUp += new System.Windows.Forms.MouseEventHandler(Preview_MouseUp);
	        this.ButtonApply.Location = new System.Drawing.Point(183, 143);
	        this.ButtonApply.Name = "ButtonApply";
	        this.ButtonApply.Size = new System.Drawing.Size(75, 23);
	        this.ButtonApply.TabIndex = 2;
	        this.ButtonApply.Text = "Apply";
	        this.ButtonApply.UseVisualStyleBackColor = true;
	        this.ButtonApply.Click += new System.EventHandler(ButtonApply_Click);
	        this.ButtonCancel.Location = new System.Drawing.Point(264, 143);
	        this.ButtonCancel.Name = "ButtonCancel";
	        this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
	        this.ButtonCancel.TabIndex = 3;
	        this.ButtonCancel.Text = "Cancel";
	        this.ButtonCancel.UseVisualStyleBackColor = true;
	        this.ButtonCancel.Click += new System.EventHandler(ButtonCancel_Click);
	        this.HueScrollBar.LargeChange = 1;
	        this.HueScrollBar.Location = new System.Drawing.Point(183, 26);
	        this.HueScrollBar.Maximum = 360;
	        this.HueScrollBar.Name = "HueScrollBar";
	        this.HueScrollBar.Size = new System.Drawing.Size(250, 17);
	        this.HueScrollBar.TabIndex = 7;
	        this.HueScrollBar.Value = 180;
			HueScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(Scroll_Change);
	        this.SaturationScrollBar.LargeChange = 1;
	        this.SaturationScrollBar.Location = new System.Drawing.Point(183, 67);
	        this.SaturationScrollBar.Maximum = 1000;
	        this.SaturationScrollBar.Name = "SaturationScrollBar";
	        this.SaturationScrollBar.Size = new System.Drawing.Size(250, 17);
	        this.SaturationScrollBar.TabIndex = 8;
	        this.SaturationScrollBar.Value = 500;
			SaturationScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(Scroll_Change);
	        this.ValueScrollBar.LargeChange = 1;
	        this.ValueScrollBar.Location = new System.Drawing.Point(183, 107);
	        this.ValueScrollBar.Maximum = 1000;
	        this.ValueScrollBar.Name = "ValueScrollBar";
	        this.ValueScrollBar.Size = new System.Drawing.Size(250, 17);
	        this.ValueScrollBar.TabIndex = 9;
	        this.ValueScrollBar.Value = 500;
			ValueScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(Scroll_Change);
	        this.label1.AutoSize = true;
	        this.label1.ForeColor = System.Drawing.Color.White;
	        this.label1.Location = new System.Drawing.Point(180, 12);
	        this.label1.Name = "label1";
	        this.label1.Size = new System.Drawing.Size(27, 13);
	        this.label1.TabIndex = 10;
	        this.label1.Text = "Hue";
	        this.label2.AutoSize = true;
	        this.label2.ForeColor = System.Drawing.Color.White;
	        this.label2.Location = new System.Drawing.Point(180, 52);
	        this.label2.Name = "label2";
	        this.label2.Size = new System.Drawing.Size(55, 13);
	        this.label2.TabIndex = 11;
	        this.label2.Text = "Saturation";
	        this.label3.AutoSize = true;
	        this.label3.ForeColor = System.Drawing.Color.White;
	        this.label3.Location = new System.Drawing.Point(180, 92);
	        this.label3.Name = "label3";
	        this.label3.Size = new System.Drawing.Size(34, 13);
	        this.label3.TabIndex = 12;
	        this.label3.Text = "Value";
	        this.HueLabel.AutoSize = true;
	        this.HueLabel.ForeColor = System.Drawing.Color.White;
	        this.HueLabel.Location = new System.Drawing.Point(436, 30);
	        this.HueLabel.Name = "HueLabel";
	        this.HueLabel.Size = new System.Drawing.Size(21, 13);
	        this.HueLabel.TabIndex = 13;
	        this.HueLabel.Text = "0%";
	        this.SaturationLabel.AutoSize = true;
	        this.SaturationLabel.ForeColor = System.Drawing.Color.White;
	        this.SaturationLabel.Location = new System.Drawing.Point(436, 71);
	        this.SaturationLabel.Name = "SaturationLabel";
	        this.SaturationLabel.Size = new System.Drawing.Size(21, 13);
	        this.SaturationLabel.TabIndex = 14;
	        this.SaturationLabel.Text = "0%";
	        this.ValueLabel.AutoSize = true;
	        this.ValueLabel.ForeColor = System.Drawing.Color.White;
	        this.ValueLabel.Location = new System.Drawing.Point(436, 111);
	        this.ValueLabel.Name = "ValueLabel";
	        this.ValueLabel.Size = new System.Drawing.Size(21, 13);
	        this.ValueLabel.TabIndex = 15;
	        this.ValueLabel.Text = "0%";
	        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	        this.BackColor = System.Drawing.Color.SteelBlue;
	        this.ClientSize = new System.Drawing.Size(552, 178);
	        this.Controls.Add(this.ValueLabel);
	        this.Controls.Add(this.SaturationLabel);
	        this.Controls.Add(this.HueLabel);
	        this.Controls.Add(this.label3);
	        this.Controls.Add(this.label2);
	        this.Controls.Add(this.label1);
	        this.Controls.Add(this.ValueScrollBar);
	        this.Controls.Add(this.SaturationScrollBar);
	        this.Controls.Add(this.HueScrollBar);
	        this.Controls.Add(this.ButtonCancel);
	        this.Controls.Add(this.ButtonApply);
	        this.Controls.Add(this.Preview);
	        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
	        this.MaximizeBox = false;
	        this.MinimizeBox = false;
	        this.Name = "SettingsForm";
	        this.ShowIcon = false;
	        this.ShowInTaskbar = false;
	        this.Text = "Hue / Saturation / Value - Adjust";
	        this.Load += new System.EventHandler(SettingsForm_Load);
	        ((System.ComponentModel.ISupportInitialize)(Preview)).EndInit();
	        this.ResumeLayout(false);
	        this.PerformLayout();

	    }
		/// <summary>
		/// Points FilterSetting's Data and Stride at the locked preview bitmap, so the filter or
		/// the plain copy writes straight into its pixels. Scan0 is usable only until UnlockBits.
		/// With applyfilter false, the crop is shown unfiltered.
		/// </summary>
		public unsafe void RefreshPreview([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool applyfilter){
		    var lockRect = new System.Drawing.Rectangle(0, 0, PreviewBitmap.Width, PreviewBitmap.Height);
		    var bitmapData = PreviewBitmap.LockBits(lockRect, 
		    	System.Drawing.Imaging.ImageLockMode.ReadWrite, 
		    	System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		    FilterSetting->Stride = bitmapData.Stride;
		    FilterSetting->Data = bitmapData.Scan0;
			if (applyfilter){
				HsvFilter.FilterCore(FilterSetting, SourceRect.X, SourceRect.Y, SourceRect.Width, SourceRect.Height, null);
			}else{
				FilterSpace.ImageFilterBase.ClipImage(FilterSetting, SourceRect.X, SourceRect.Y, SourceRect.Width, SourceRect.Height);
			}
		    PreviewBitmap.UnlockBits(bitmapData);
		    this.Refresh();
		}
	    private void ButtonApply_Click(object sender, System.EventArgs e){
			FilterCancelled = false;
			Close();
	    }
	    private void ButtonCancel_Click(object sender, System.EventArgs e){
			Close();
	    }
	    private void Preview_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e){
			if (e.Button == System.Windows.Forms.MouseButtons.Left){
				MouseButtonDown = true;
				LastX = e.X;
				LastY = e.Y;
				// An unfiltered crop is shown while dragging, and the filtered view returns on
				// release.
				RefreshPreview(false);
			}
	    }
	    private void Preview_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e){
			if(!MouseButtonDown){
			    return;
			}
			// Panning happens only on an axis where the image is at least as large as the preview,
			// since a centred image has a non-zero offset. Moving the mouse 5 pixels right shifts
			// SourceRect.X 5 pixels left, so the image follows the cursor.
			if (DestinationRect.X == 0){
				SourceRect.X = SourceRect.X - e.X + LastX;
				if (SourceRect.X < 0 ){
					SourceRect.X = 0;
				}
			    // The top end of the clamp is SWidth - Width. For example, SWidth 300 and Width 150
			    // let X range from 0 to 150.
			    if (SourceRect.X >= SWidth - DestinationRect.Width){
			        SourceRect.X = SWidth - DestinationRect.Width;
			    }
			}
			if (DestinationRect.Y == 0){
				SourceRect.Y = (SourceRect.Y - e.Y) + LastY;
				if (SourceRect.Y < 0){
					SourceRect.Y = 0;
				}
			    if (SourceRect.Y >= SHeight - DestinationRect.Height){
			        SourceRect.Y = SHeight - DestinationRect.Height;
			    }
			}
			RefreshPreview(false);
			// Stored after redrawing so the next move is measured from this position.
			LastX = e.X;
			LastY = e.Y;
	    }
		private void Preview_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e){
			if (e.Button == System.Windows.Forms.MouseButtons.Left){
				MouseButtonDown = false;
			}
			// Releasing the left button ends the drag and shows the filtered result. A release of
			// another button also refreshes when no drag is active.
			if (!MouseButtonDown){
				RefreshPreview(true);
			}
	    }
	    private void Preview_OnPaint(object sender, System.Windows.Forms.PaintEventArgs e){
	        var graphics = e.Graphics;
		    // Only the top-left DestinationRect-sized part of the bitmap holds pixels, since both
		    // copy paths write from (0,0).
		    var previewArea = new System.Drawing.Rectangle(0, 0, DestinationRect.Width, DestinationRect.Height);
		    graphics.DrawImage(PreviewBitmap, DestinationRect, previewArea, System.Drawing.GraphicsUnit.Pixel);
	    }
	    private void SettingsForm_Load(object sender, System.EventArgs e){
	    }
	    private unsafe void Scroll_Change(object sender, System.Windows.Forms.ScrollEventArgs e){
	        // All three values are written whichever bar moved, and the labels show the raw bar
	        // values.
	        FilterSetting->ParamData[0] = HueScrollBar.Value;
	        FilterSetting->ParamData[1] = SaturationScrollBar.Value;
	        FilterSetting->ParamData[2] = ValueScrollBar.Value;
			HueLabel.Text = HueScrollBar.Value.ToString();
		    SaturationLabel.Text = SaturationScrollBar.Value.ToString();
		    ValueLabel.Text = ValueScrollBar.Value.ToString();
		    RefreshPreview(true);
		}
	    /// <summary>
	    /// When disposing, the bitmap and components are freed, and the base form is disposed in
	    /// the finally block so that it runs even after the return or an exception.
	    /// </summary>
	    protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing){
	    	if (disposing){
	    		try {
	    			if (PreviewBitmap!=null) PreviewBitmap.Dispose();
	    			DisposeComponents();
	    			return;
	    		} finally {
	    			base.Dispose(true);
	    		}
	    	}
	    	base.Dispose(false);
	    }
    }
}
