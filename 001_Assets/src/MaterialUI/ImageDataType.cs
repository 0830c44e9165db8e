namespace MaterialUI
{
	/// <summary>
	/// The type of image data
	/// </summary>
	public enum ImageDataType
	{
		/// <summary>
		/// Sprite is the default value, being the first member and so zero.
		/// </summary>
		Sprite,
		VectorImage
	}
}
