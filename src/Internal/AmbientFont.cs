using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	public struct AmbientFont : IDisposable
	{

		#region Fields (1)

		Font font;

		#endregion Fields 

		#region Properties (1)

		/// <summary>
		/// True when no font of its own is set, so Get falls through to the host or the shared
		/// default.
		/// </summary>
		public bool IsFromAmbient
		{
			get{
				return(font==null);
			}
		}

		#endregion Properties 

		#region Methods (4)

		// Public Methods (4) 

		public Font Get(IAmbientDisplay ambient)
		{
			// Order is own font, then the host's ambient font, then AdornmentPainter.CreateDefaultFont() when
			// there is no host.
			if(font!=null)
				return font;
			if(ambient!=null)
				return ambient.AmbientFont;
			return DravoTec.NetIEClient.AdornmentPainter.CreateDefaultFont();
		}

		public void Set(Font font)
		{
			// Setting the same instance again does nothing, so a font already held is not passed
			// to AdornmentPainter.DisposeFont and replaced by itself.
			if(this.font!=font)
			{
				DravoTec.NetIEClient.AdornmentPainter.DisposeFont(ref this.font,false);
				this.font=font;
			}
		}

		public void Serialize(string tagName,IPersistBase pers)
		{
			pers.Serialize(tagName,ref font);
		}

		public void Dispose()
		{
			DravoTec.NetIEClient.AdornmentPainter.DisposeFont(ref font,false);
		}
		#endregion Methods 
	}
}
