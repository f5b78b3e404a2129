// Stands in for the image editor that loads this filter plug-in, and does the host's part and no
// more: it reads the filter's metadata, opens the settings dialog on an image, and runs the filter
// with the settings that the dialog leaves.
public class FilterHost {
	[System.STAThread]
	public static unsafe int Main(string[] args){
		if (args.Length < 2){
			System.Console.WriteLine("usage: FilterHost <input image> <output image>");
			return 2;
		}
		System.Console.WriteLine("Filter: " + FilterSpace.ImageFilter.GetFilterName());
		System.Console.WriteLine("Group: " + FilterSpace.ImageFilter.GetFilterGroupName());
		System.Console.WriteLine("API version: " + FilterSpace.ImageFilter.GetAPIVersion());
		System.Console.WriteLine("Filter version: " + FilterSpace.ImageFilter.GetFilterVersion());
		System.Console.WriteLine("Can localize: " + FilterSpace.ImageFilter.CanLocalize());
		using (var loaded = new System.Drawing.Bitmap(args[0])){
			var whole = new System.Drawing.Rectangle(0, 0, loaded.Width, loaded.Height);
			var format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
			using (var source = loaded.Clone(whole, format))
			using (var output = new System.Drawing.Bitmap(whole.Width, whole.Height, format)){
				var sourceData = source.LockBits(whole, System.Drawing.Imaging.ImageLockMode.ReadOnly, format);
				var fs = new filtersettings();
				fs.Width = whole.Width;
				fs.Height = whole.Height;
				fs.SourceData = sourceData.Scan0;
				fs.SourceStride = sourceData.Stride;
				fs.ParamData[0] = 180;
				fs.ParamData[1] = 500;
				fs.ParamData[2] = 500;
				using (var form = new FilterTemplate.SettingsForm(&fs)){
					form.ShowDialog();
					if (form.FilterCancelled){
						System.Console.WriteLine("Cancelled: nothing written.");
						return 1;
					}
				}
				var outputData = output.LockBits(whole, System.Drawing.Imaging.ImageLockMode.ReadWrite, format);
				fs.Data = outputData.Scan0;
				fs.Stride = outputData.Stride;
				FilterSpace.ImageFilter.FilterCore(&fs, 0, 0, fs.Width, fs.Height);
				using (var image = new xml_node(null, "Image", "", "")){
					FilterSpace.ImageFilterBase.CreateImageSetting(image, "Output", fs.Width, fs.Height, fs.Stride, 1, 1, 3, 3, (byte*)fs.Data);
					using (var sw = new System.IO.StreamWriter(args[1] + ".xml")){
						xml_parser.write_xmltree_into_file(sw, image, "");
					}
				}
				output.UnlockBits(outputData);
				source.UnlockBits(sourceData);
				output.Save(args[1], System.Drawing.Imaging.ImageFormat.Png);
				System.Console.WriteLine("Hue " + fs.ParamData[0] + ", saturation " + fs.ParamData[1] + ", value " + fs.ParamData[2] + ": written to " + args[1]);
				return 0;
			}
		}
	}
}
