using System;
using System.Drawing;
using System.Globalization;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The persister an IPersistable object writes itself to or reads itself from. The same calls
	/// save and load; the name is used by the text formats only.
	/// </summary>
	public interface IPersistBase : IDisposable
	{
		bool		Start(object obj, string name, PersFlags flags);
		bool		Serialize(string name, ref bool value, bool defaultValue);
		bool		Serialize(string name, ref int value, int defaultValue);
		bool		Serialize(string name, ref short value, short defaultValue);
		bool		Serialize(string name, ref double value, double defaultValue);
		bool		Serialize(string name, ref float value, float defaultValue);
		bool		Serialize(string name, ref string value);
		bool		Serialize(string name, ref Color value);
		bool		Serialize(string name, ref Point value);
		bool		Serialize(string name, ref Font value);
		bool		Serialize(string name, ref Image value);
		Enum		Serialize(string name, Enum value, Enum defaultValue);
		object		Serialize(string name, object value, string typeName = null, ObjFlags flags = ObjFlags.None);
		bool		CanSerialize(string name);
		bool		OpenElement(string name);
		void		CloseElement();
		PersFlags	Flags { get; set; }
		FileContents	FileContents { get; set; }
		int			FileVersion { get; set; }
		CultureInfo	Culture { get; set; }
		EventHandler	CreateObjectDelegate { get; set; }
	}
}
