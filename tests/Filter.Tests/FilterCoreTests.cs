using Xunit;

public class FilterCoreTests {
	/// <summary>
	/// Settings on a 24-bit B, G, R source of the given size, with the given parameters.
	/// </summary>
	public static unsafe filtersettings Settings(byte* source, int width, int height, int[] param){
		var fs = new filtersettings();
		fs.Width = width;
		fs.Height = height;
		fs.SourceData = (System.IntPtr)source;
		fs.SourceStride = width * 3;
		for (int i = 0; i < 3; i++) fs.ParamData[i] = param[i];
		return fs;
	}

	/// <summary>
	/// Runs ImageFilter.FilterCore, or ClipImage when clip is set, on a 24-bit B, G, R source of
	/// the given width, and returns what it returned; data starts filled with 0xEE.
	/// </summary>
	public static unsafe bool Run(byte[] source, int width, int[] param, int sx, int sy, int sw, int sh, byte[] data, int stride, bool clip = false){
		for (int i = 0; i < data.Length; i++) data[i] = 0xEE;
		fixed (byte* s = source) fixed (byte* d = data){
			var fs = Settings(s, width, source.Length / (width * 3), param);
			fs.Data = (System.IntPtr)d;
			fs.Stride = stride;
			if (clip) return FilterSpace.ImageFilterBase.ClipImage(&fs, sx, sy, sw, sh);
			return FilterSpace.ImageFilter.FilterCore(&fs, sx, sy, sw, sh);
		}
	}

	static readonly byte[] Image = { 0, 0, 255,  0, 0, 0,  255, 255, 255,  40, 200, 100,  7, 130, 251,  128, 128, 128 };

	[Fact]
	public void NeutralParametersKeepEveryPixel(){
		var data = new byte[Image.Length];
		Assert.True(Run(Image, 3, new[] { 180, 500, 500 }, 0, 0, 3, 2, data, 9));
		Assert.Equal(Image, data);
	}

	[Theory]
	[InlineData(300, 500, 500, 0, 0, 255, 0, 255, 0)]      // hue +120: red turns green
	[InlineData(0, 500, 500, 0, 0, 255, 255, 255, 0)]      // hue -180 wraps round 360: red turns cyan
	[InlineData(180, 0, 500, 40, 200, 100, 200, 200, 200)] // saturation 0: grey at the pixel's value
	[InlineData(180, 500, 0, 40, 200, 100, 0, 0, 0)]       // value 0: black
	[InlineData(180, 500, 1000, 0, 0, 100, 0, 0, 200)]     // value doubled
	[InlineData(180, 1000, 1000, 50, 50, 200, 0, 0, 255)] // saturation and value capped at 1
	public void ParametersChangeThePixel(int hue, int saturation, int value, byte b, byte g, byte r, byte eb, byte eg, byte er){
		var data = new byte[3];
		Assert.True(Run(new[] { b, g, r }, 1, new[] { hue, saturation, value }, 0, 0, 1, 1, data, 3));
		Assert.Equal(new[] { eb, eg, er }, data);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SubRectangleLandsAtTheOriginAndNothingPastIt(bool clip){
		var source = new byte[4 * 3 * 3];
		for (int i = 0; i < source.Length; i++) source[i] = (byte)(i * 7);
		var data = new byte[3 * 12];
		// 180 / 0 / 500 turns every filtered pixel grey, so the clip's copy tells itself apart.
		Assert.True(Run(source, 4, new[] { 180, 0, 500 }, 1, 1, 2, 2, data, 12, clip));
		for (int row = 0; row < 3; row++){
			for (int i = 0; i < 12; i++){
				byte expected = 0xEE;
				if (row < 2 && i < 6){
					int at = (1 + row) * 12 + 3 + i;
					int max = System.Math.Max(source[at - i % 3], System.Math.Max(source[at - i % 3 + 1], source[at - i % 3 + 2]));
					expected = clip ? source[at] : (byte)max;
				}
				Assert.Equal(expected, data[row * 12 + i]);
			}
		}
	}

	[Theory]
	[InlineData(-1, 0, 2, 2)]
	[InlineData(0, -1, 2, 2)]
	[InlineData(3, 0, 2, 1)]
	[InlineData(0, 2, 1, 2)]
	[InlineData(0, 0, -1, 1)]
	public void RectangleOutsideTheImageWritesNothing(int x, int y, int w, int h){
		var data = new byte[Image.Length];
		foreach (bool clip in new[] { false, true }){
			Assert.False(Run(Image, 3, new[] { 180, 500, 500 }, x, y, w, h, data, 9, clip));
			Assert.All(data, d => Assert.Equal(0xEE, d));
		}
	}
}
