using System.Drawing;
using DravoTec.NetIEClient;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Combines a normal color and one from the ambient.
	/// </summary>
	public struct AmbientColor
	{
		/// <summary>
		/// An empty color means the value comes from the ambient element, so Set(Color.Empty)
		/// switches back to the ambient.
		/// </summary>
		Color color;
		ElementColor element;

		/// <summary>
		/// Creates a color that is taken from the given ambient element.
		/// </summary>
		public AmbientColor(ElementColor element)
		{
			this.element = element;
			this.color = Color.Empty;
		}

		public ElementColor Element
		{
			get
			{
				return element;
			}
			set
			{
				element = value;
			}
		}

		/// <summary>
		/// Indicates whether color is get from the ambient.
		/// </summary>
		public bool IsFromAmbient
		{
			get
			{
				return color.IsEmpty;
			}
		}

		/// <summary>
		/// Obtains the color.
		/// </summary>
		public Color Get(IAmbientDisplay ambient)
		{
			// An explicit color wins; with no ambient display, an unset color stays Color.Empty.
			if (!color.IsEmpty)			return color;
			if (ambient != null)		return ambient.GetElementColor(element);
			return Color.Empty;
		}

		/// <summary>
		/// Sets the color.
		/// </summary>
		public void Set(Color color)
		{
			this.color = color;
		}

		/// <summary>
		/// Comply with serialization.
		/// </summary>
		public void Serialize(string tagName, IPersistBase pers)
		{
			// Only the explicit color is written, not the element.
			pers.Serialize(tagName, ref color);
		}
	}
}
