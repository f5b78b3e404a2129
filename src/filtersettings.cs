/// <summary>
/// What the host hands to the filter: the source image that it reads (SourceData, 24-bit B, G, R
/// pixels), where the filter writes (Data, the same layout) and the hue, saturation and value
/// parameters. ParamData holds hue 0..360, saturation 0..1000 and value 0..1000; 180 / 500 / 500
/// leaves the image as it is.
/// </summary>
public unsafe struct filtersettings {
	public int Width;
	public int Height;
	public System.IntPtr SourceData;
	public int SourceStride;
	public System.IntPtr Data;
	public int Stride;
	public fixed int ParamData[3];
}
