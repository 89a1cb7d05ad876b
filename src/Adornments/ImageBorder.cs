using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Adornments
{
	/// <summary>
	/// The chart's border. Unlike a SimpleBorder it is kept as it is in print and image output.
	/// </summary>
	public class ImageBorder : SimpleBorder
	{
		private ImageBorderType type;

		public ImageBorder() : this(ImageBorderType.Frame)
		{
		}

		public ImageBorder(ImageBorderType type)
		{
			this.type = type;
		}

		public ImageBorderType Type
		{
			get { return type; }
			set
			{
				type = value;
				OnChanged(true);
			}
		}

		internal override int LineWidth
		{
			get { return type == ImageBorderType.Off ? 0 : 1; }
		}

		internal override AdornmentFlags BorderFlags
		{
			get { return AdornmentFlags.Image; }
		}

		internal override void Serialize(IPersistBase persist)
		{
			base.Serialize(persist);
			type = (ImageBorderType)persist.Serialize("Type", type, ImageBorderType.Frame);
		}
	}
}
