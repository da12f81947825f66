namespace CaptureDevice
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Holds the current picture of a Remote capture; callers lock the holder while they use it.
	/// </summary>
	public class ImageHolder
	{
		private int width;
		private int height;
		private Bitmap image;

		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width=value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				height=value;
			}
		}

		public Bitmap Image
		{
			get
			{
				return image;
			}
			set
			{
				image=value;
			}
		}

		public void setInitialImage()
		{
			image=new Bitmap(width,height);
		}
	}
}
