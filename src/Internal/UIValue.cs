namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The values an IUIObject gives through GetValue. Link (2) gives the ILink of the element;
	/// Chart.ApplyUiLink asks for it by number.
	/// </summary>
	public enum UIValue
	{
		Series = 0,
		Point = 1,
		Link = 2,
		BackColor,
		TextColor,
		Ink,
		LinkReference
	}
}
