using Xunit;

public class SettingsFormTests {
	static readonly System.Reflection.BindingFlags Hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

	/// <summary>
	/// A 24-bit B, G, R image whose pixel (x, y) is x % 256, y % 256, 200; saturation 0 turns it
	/// into grey at 200.
	/// </summary>
	static byte[] MakeImage(int width, int height){
		var image = new byte[width * height * 3];
		for (int i = 0; i < width * height; i++){
			image[i * 3] = (byte)(i % width);
			image[i * 3 + 1] = (byte)(i / width);
			image[i * 3 + 2] = 200;
		}
		return image;
	}

	/// <summary>
	/// Calls a protected On… method by reflection, so the event fires as if from the control, with
	/// no real window or mouse.
	/// </summary>
	static void Raise(System.Windows.Forms.Control control, string on, System.EventArgs e){
		control.GetType().GetMethod(on, Hidden).Invoke(control, new object[] { e });
	}

	[Fact]
	public unsafe void PreviewShowsTheFilteredImageAndTheButtonsSetFilterCancelled(){
		var image = MakeImage(4, 3);
		var box = System.Drawing.Size.Empty;
		fixed (byte* s = image){
			var fs = FilterCoreTests.Settings(s, 4, 3, new[] { 180, 0, 500 });
			using (var form = new FilterTemplate.SettingsForm(&fs)){
				Assert.Equal(System.Drawing.Color.FromArgb(200, 200, 200).ToArgb(), form.PreviewBitmap.GetPixel(3, 2).ToArgb());
				var saturation = (System.Windows.Forms.ScrollBar)form.Controls["SaturationScrollBar"];
				saturation.Value = 500;
				// Setting Value raises no Scroll event, so OnScroll is raised by hand; the form
				// then writes the value back into fs.
				Raise(saturation, "OnScroll", new System.Windows.Forms.ScrollEventArgs(System.Windows.Forms.ScrollEventType.EndScroll, 500));
				Assert.Equal(500, fs.ParamData[1]);
				// Pixel (3, 2) is stored as B 3, G 2, R 200, and saturation 500 leaves it so.
				Assert.Equal(System.Drawing.Color.FromArgb(200, 2, 3).ToArgb(), form.PreviewBitmap.GetPixel(3, 2).ToArgb());
				// PerformClick does nothing on a control that cannot be selected, so the form is
				// shown first.
				form.Show();
				Assert.True(form.FilterCancelled);
				((System.Windows.Forms.Button)form.Controls["ButtonApply"]).PerformClick();
				Assert.False(form.FilterCancelled);
			}
			using (var form = new FilterTemplate.SettingsForm(&fs)){
				box = form.Controls["Preview"].ClientSize;
				form.Show();
				((System.Windows.Forms.Button)form.Controls["ButtonCancel"]).PerformClick();
				Assert.True(form.FilterCancelled);
			}
		}
		// An image one pixel smaller than the box, so its centring offset is 0, is shown whole.
		image = MakeImage(box.Width - 1, box.Height - 1);
		fixed (byte* s = image){
			var fs = FilterCoreTests.Settings(s, box.Width - 1, box.Height - 1, new[] { 180, 0, 500 });
			using (var form = new FilterTemplate.SettingsForm(&fs)){
				Assert.Equal(new System.Drawing.Rectangle(0, 0, box.Width - 1, box.Height - 1), form.DestinationRect);
				Assert.Equal(System.Drawing.Color.FromArgb(200, 200, 200).ToArgb(), form.PreviewBitmap.GetPixel(box.Width - 2, box.Height - 2).ToArgb());
			}
		}
	}

	[Fact]
	public unsafe void DraggingPansToTheLastColumnAndRowUnfiltered(){
		var image = MakeImage(400, 300);
		fixed (byte* s = image){
			var fs = FilterCoreTests.Settings(s, 400, 300, new[] { 180, 0, 500 });
			using (var form = new FilterTemplate.SettingsForm(&fs)){
				var preview = form.Controls["Preview"];
				var left = System.Windows.Forms.MouseButtons.Left;
				Raise(preview, "OnMouseDown", new System.Windows.Forms.MouseEventArgs(left, 1, 100, 100, 0));
				// A 600-pixel drag overshoots either edge; the view stops at the last column and
				// row.
				Raise(preview, "OnMouseMove", new System.Windows.Forms.MouseEventArgs(left, 0, -500, -500, 0));
				int width = form.DestinationRect.Width;
				int height = form.DestinationRect.Height;
				Assert.Equal(400 - width, form.SourceRect.X);
				Assert.Equal(300 - height, form.SourceRect.Y);
				// Source pixel (399, 299) is B 143, G 43, R 200, shown unfiltered while dragging.
				Assert.Equal(System.Drawing.Color.FromArgb(200, 299 % 256, 399 % 256).ToArgb(), form.PreviewBitmap.GetPixel(width - 1, height - 1).ToArgb());
				Raise(preview, "OnMouseUp", new System.Windows.Forms.MouseEventArgs(left, 1, -500, -500, 0));
				Assert.Equal(System.Drawing.Color.FromArgb(200, 200, 200).ToArgb(), form.PreviewBitmap.GetPixel(width - 1, height - 1).ToArgb());
			}
		}
	}
}
