/*
 * Records an image's layout in an xml_node tree, and copies or filters rectangles of pixel buffers
 * described by filtersettings. CreateImageSetting rewrites a node's children with the image
 * geometry and data address as text. ClipImage copies a rectangle row by row from SourceData into
 * Data, three bytes per pixel, so the caller must set SourceData, SourceStride, Data and Stride
 * first. ImageFilter returns fixed identity values and passes FilterCore on to HsvFilter with null
 * as the last argument.
 */
namespace FilterSpace {
	public class nCoreProcessor : System.IDisposable {
		private unsafe filtersettings* fset;
		private int x;
		private int y;
		private int w;
		private int h;
		private System.Threading.Semaphore sync;
		private System.Threading.Semaphore upd;
		private System.Threading.Thread thread;
		
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing){
		}
		public void Dispose(){ Dispose(true); System.GC.SuppressFinalize(this); }
	}
	public class ImageFilterBase {
		/// <summary>
		/// Clears fs's children before adding, so repeated calls replace the previous description
		/// instead of adding to it. A null fs does nothing, and ChannelsBitAllocation is always
		/// written with an empty value.
		/// </summary>
		public static unsafe void CreateImageSetting(xml_node fs, string pin_name, int Width, int Height, int Stride, int Packed, int Interleaved, int ChannelCount, int PixelSize, byte* Data){
			if (fs != null 
			){
			    fs.children.Clear();
				fs.children.Add(new xml_node(fs, "PinName", "", pin_name));
			    fs.children.Add(new xml_node(fs, "Width", "", Width.ToString()));
			    fs.children.Add(new xml_node(fs, "Height", "", Height.ToString()));
			    fs.children.Add(new xml_node(fs, "Stride", "", Stride.ToString()));
			    fs.children.Add(new xml_node(fs, "Packed", "", Packed.ToString()));
			    fs.children.Add(new xml_node(fs, "Interleaved", "", Interleaved.ToString()));
			    fs.children.Add(new xml_node(fs, "ChannelCount", "", ChannelCount.ToString()));
			    fs.children.Add(new xml_node(fs, "PixelSize", "", PixelSize.ToString()));
			    // The address is written whole, as a 64-bit number.
			    fs.children.Add(new xml_node(fs, "Data", "", ((long)Data).ToString()));
			    fs.children.Add(new xml_node(fs, "ChannelsBitAllocation", "", ""));
			}
		}
		/// <summary>
		/// Copies the rectangle (x, y, w, h) of the source unchanged into Data from (0,0). Returns
		/// false and copies nothing when the rectangle does not lie inside the image.
		/// </summary>
		public static unsafe bool ClipImage(filtersettings* f, int x, int y, int w, int h){
			// Negative sizes are refused and the far edges must fit: with Width 200, x 150 and w
			// 50 pass because 200 is not above 200, while w 51 fails.
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > f->Width || y + h > f->Height) return false;
			int row = 0;
			if (0 < h){
				do {
					// Each pixel is three bytes, so the row starts x * 3 bytes in. For x 10 that
					// is 30 bytes past the start of source row y + row, and each source row is
					// SourceStride bytes long.
					byte* source = (byte*)f->SourceData + (y + row) * f->SourceStride + x * 3;
					// Output rows use Stride and begin at column 0, so the rectangle lands at the
					// top-left of Data.
					System.Buffer.MemoryCopy(source, (byte*)f->Data + row * f->Stride, w * 3, w * 3);
					row = row + 1;
				} while (row < h);
			}
			return true;
		}
	}

	public class ImageFilter : ImageFilterBase {
		public static int GetAPIVersion(){ return 1020000; }
		public static string GetFilterName(){ return "Hue / Saturation / Value"; }
		public static string GetFilterGroupName(){ return "Lineáris szűrők"; }
		public static int GetFilterVersion(){ return 1000000; }
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool CanLocalize(){ return true; }
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static unsafe bool FilterCore(filtersettings* f, int sx, int sy, int sw, int sh) {
			return HsvFilter.FilterCore(f, sx, sy, sw, sh, null);
		}
	}
}
