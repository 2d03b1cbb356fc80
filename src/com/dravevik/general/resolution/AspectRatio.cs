namespace com.dravevik.general.resolution
{
	/// <summary>
	/// NONE is the default value and stands for a size not near any listed ratio.
	/// </summary>
	public enum AspectRatio
	{
		NONE,
		_16X9,
		_16X10,
		_4x3,
		_5x4
	}
}
