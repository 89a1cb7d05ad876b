#pragma warning disable 0168, 0414, 0219, CA1825

using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Globalization;

using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	#region Link class

	/// <summary>
	/// Represents a hyperlink associated with a graphical object or Tag.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Link : ILink, IPersistable
	{
		internal static class KeyPrefixes
		{
			internal const char CallbackCode = 'C';
			internal const char PostBackCode = 'P';
			internal const char AnchorCode = 'A';
			internal const char UrlCode = 'U';
			internal const char HyperlinkCode = 'H';
		}

		internal static class ClientCodes
		{
			internal const char CodeP = 'P';
			internal const char CodeX = 'X';
			internal const char CodeY = 'Y';
			internal const char CodeB = 'B';
			internal const char CodeT = 'T';
			internal const char CodeG = 'G';
			internal const char CodeS = 'S';
			internal const char CodeD = 'D';
			internal const char CodeLowerS = 's';
			internal const char CodeE = 'E';
			internal const char CodeLowerT = 't';
		}

		private enum LinkFlags
		{
			PostBack2 = 0x0001,
			HasMacros = 0x0002,
			Reload2 = 0x0004,
			PostBackSerialized = 0x0008,
			ForceCallback = 0x0010,
		}
		
		private string url;
		private LinkFlags flags;
		private IUIObject owner;
		private string target;
		private ILinkHost host;
		private string postBackUrl, onMouseOver;

		private string onMouseOut, onClick, onMouseDown, onMouseUp, onContextMenu;

		/// <summary>
		/// Creates an empty link.
		/// </summary>
		public Link()
		{ 
		}

		internal Link(IUIObject owner, ILinkHost host, bool postBack)
		{
			Init(owner, host);
			// PostBackSerialized records the construction-time PostBack so persistence can treat
			// it as the default.
			if(postBack) flags |= LinkFlags.PostBack2 | LinkFlags.PostBackSerialized;
		}

		/// <summary>
		/// <para>User code should never call this function.</para>
		/// </summary>
		/// <param name="owner">User code should never call this function.</param>
		/// <param name="host">User code should never call this function.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Init(IUIObject owner, ILinkHost host)
		{ Init(owner, host, false); }

		/// <summary>
		/// <para>User code should never call this function.</para>
		/// </summary>
		/// <param name="owner">User code should never call this function.</param>
		/// <param name="host">User code should never call this function.</param>
		/// <param name="forceCallback">User code should never call this function.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Init(IUIObject owner, ILinkHost host, bool forceCallback)
		{
			this.owner = owner;
			this.host = host;
			if(forceCallback)
				flags |= LinkFlags.ForceCallback;
			// Lets the new host learn about a Url or PostBackUrl set before binding.
			UpdateHasUrls();
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Url", ref url);
			persist.Serialize("Target", ref target);
			persist.Serialize("PostBackUrl", ref postBackUrl);
			persist.Serialize("OnMouseOver", ref onMouseOver);
			persist.Serialize("OnMouseOut", ref onMouseOut);
			persist.Serialize("OnClick", ref onClick);
			persist.Serialize("OnMouseDown", ref onMouseDown);
			persist.Serialize("OnMouseUp", ref onMouseUp);
			persist.Serialize("OnContextMenu", ref onContextMenu);
			if((persist.Flags & PersFlags.ControlContext) != 0)
			{
				uint bits = (uint)flags;
				bits = AdornmentPainter.SerializeFlag(persist, "Reload", bits, (uint)LinkFlags.Reload2, false, true);
				// The PostBack default written here is the construction-time value held in
				// PostBackSerialized, so loading with no stored value restores whatever the
				// creating owner chose.
				bits = AdornmentPainter.SerializeFlag(persist, "PostBack", bits, (uint)LinkFlags.PostBack2, (flags & LinkFlags.PostBackSerialized) != 0, true);
				flags = (LinkFlags)bits;
				// Loaded text fields bypass the property setters, so the macro flag must be
				// recomputed here or loaded handlers would never be expanded.
				UpdateMacroFlag();
				return;
			}
			// Outside a control context the whole flag set, including HasMacros and ForceCallback,
			// is stored as one enum with zero as default.
			flags = (LinkFlags)persist.Serialize((string)null, (Enum)flags, (Enum)(LinkFlags)0);
		}

		/// <summary>
		/// Converts the object to a string representation.
		/// </summary>
		/// <returns>A string representation of the object.</returns>
		public override string ToString()
		{
			return "Hyperlink";
		}

		string ILink.FinalUrl
		{
			get
			{
				if(!string.IsNullOrEmpty(url))
				{
					string finalUrl = url;
					// Without a host the raw Url is used as written.
					if(host != null)
						finalUrl = host.ResolveUrl(url);
					// Expansion happens after resolving, and only when HasMacros is set and both
					// owner and host are present.
					return ExpandUrlMacros(finalUrl);
				}
				if(!CanPostBack)
					return null;
				// Reached only when Url is empty and CanPostBack holds, so host and owner are
				// non-null here.
				string key = GetExtensionKey();
				// With a key "E,3,Sales" the argument becomes "C:E,3,Sales".
				string argument = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", KeyPrefixes.CallbackCode, key);
				// An empty PostBackUrl posts back to the same page; otherwise the argument is
				// carried to the cross-page address.
				if(string.IsNullOrEmpty(postBackUrl))
					return host.GetPostBackUrl(argument, (flags & LinkFlags.ForceCallback) != 0);
				return host.GetCrossPostUrl(postBackUrl, argument);
			}
		}

		internal string GetExtensionKey()
		{
			return BuildExtensionKey(owner, host);
		}

		bool ILink.IsEmpty
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// Url is tested against null, not empty, so an empty Url alone still makes the
				// link non-empty.
				return url == null && !CanPostBack && string.IsNullOrEmpty(onMouseOver) &&
					string.IsNullOrEmpty(this.onMouseOut) && string.IsNullOrEmpty(this.onClick) &&
					string.IsNullOrEmpty(this.onMouseDown) && string.IsNullOrEmpty(this.onMouseUp) &&
					string.IsNullOrEmpty(this.onContextMenu);
			}
		}

		internal static string BuildExtensionKey(IUIObject owner, ILinkHost host)
		{
			// A link with no owner yields an empty key.
			if(owner == null)
				return string.Empty;
			string retval = owner.GetString(UIString.Identity);
			object reference = owner.GetValue(UIValue.LinkReference);
			if(host != null && reference != null)
			{
				// With an index 3 and visible text "Sales" this gives "E,3,Sales"; without a host
				// or reference the key is the visible text alone.
				retval = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",
					ClientCodes.CodeE, host.GetExtensionIndex(reference), retval);
			}
			return retval;
		}
					
		/// <summary>
		/// A non-empty Url always wins over postback, so this reports postback only for links
		/// without a Url.
		/// </summary>
		bool ILink.PostBack { get { return string.IsNullOrEmpty(url) && PostBack; } }
		
		bool CanPostBack
		{
			// Postback needs both an owner and a host to build its key and address.
			get { return host != null && owner != null && PostBack; }
		}
		
		static bool ContainsMacro(string text)
		{ // Return true if a '%' is followed by a non-digit character
			if(text == null) return false;
			// The loop ends only by returning true on the first qualifying '%' or by breaking when
			// no further '%' is found.
			for(int i = 0; ;)
			{
				i = text.IndexOf('%', i);
				if(i < 0) break;
				// A '%' that is the last character or is followed by a digit is not a macro; for
				// "50%" or "%20" the scan moves past it and keeps looking.
				if(i >= text.Length - 1 || Char.IsDigit(text[i + 1]))
				{
					i++;
					continue;
				}
				return true;
			}
			return false;
		}
				
		void UpdateMacroFlag()
		{
			// Cleared first so removing the last macro from every field also drops the flag.
			flags &= ~LinkFlags.HasMacros;
			if(ContainsMacro(url))
				flags |= LinkFlags.HasMacros;
			if(
							ContainsMacro(onMouseOver) ||
							ContainsMacro(this.onMouseOut) ||
							ContainsMacro(this.onMouseDown) ||
							ContainsMacro(this.onMouseUp) ||
							ContainsMacro(this.onClick) ||
							ContainsMacro(this.onContextMenu)
							)
			{
				flags |= LinkFlags.HasMacros;
			}
		}

		void UpdateHasUrls()
		{ // Set HasUrls
			// Only ever sets HasUrls to true; clearing Url or PostBackUrl does not reset it.
			if(host != null && (url != null || postBackUrl != null))
				host.HasUrls = true;
		}

		internal Link Bind(IUIObject owner, ILinkHost host)
		{
			// A shallow copy keeps all text fields and flags, including HasMacros and
			// ForceCallback; only owner and host are replaced, and HasUrls on the new host is not
			// updated.
			var retval = (Link)this.MemberwiseClone();
			retval.owner = owner;
			retval.host = host;
			return retval;
		}

		internal string ExpandUrlMacros(string text)
		{
			return (flags & LinkFlags.HasMacros) != 0 && owner != null && host != null ?
				host.ExpandMacros(text, owner) : text;
		}

		internal static Link DeserializeLink(IPersistBase persist, object value)
		{
			return (Link)persist.Serialize("Link", value, "Link", (ObjFlags)0);
		}
		
		#region Properties

		/// <summary>
		/// Defines the URL of the target document.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(null)]
		[EldevexDescription("Link.Url")]
		public string Url
		{
			get { return url; }
			// Url can change both the macro flag and the host's HasUrls, so both are refreshed.
			set { url = value; UpdateMacroFlag(); UpdateHasUrls(); }
		}

		/// <summary>
		/// Defines the name of the target frame to load the URL into. Normally inherited from the object above.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(null)]
		[EldevexDescription("Link.Target")]
		public string Target
		{
			get { return target; }
			set { target = value; }
		}
	
		/// <summary>
		/// Forces document reload rather than allowing Internet Explorer to fetch it from the cache.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		[EldevexDescription("Link.Reload")]
		public bool Reload
		{
			get { return (flags & LinkFlags.Reload2) != 0; }
			set { if(value) flags |= LinkFlags.Reload2; else flags &= ~LinkFlags.Reload2; }
		}
	
		/// <summary>
		/// Allows clients to submit a request as though the submit control within a chart was pressed.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Link.PostBack")]
		public bool PostBack
		{
			get { return (flags & LinkFlags.PostBack2) != 0; }
			set { if(value) flags |= LinkFlags.PostBack2; else flags &= ~LinkFlags.PostBack2; }
		}

		/// <summary>
		/// The cross-post back URL.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(null)]
		[EldevexDescription("Link.Url")]
		public string PostBackUrl
		{
			get { return postBackUrl; }
			set { postBackUrl = value; UpdateHasUrls(); }
		}

		/// <summary>
		/// Associated JavaScript code.
		/// </summary>
		[Browsable(false)] // Cannot be edited from IDE
#pragma warning disable CA1003
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnMouseOver
		{
			get { return onMouseOver; }
			set { onMouseOver = value; UpdateMacroFlag(); }
		}

		[Browsable(false)] // Cannot be edited from IDE
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnMouseOut
		{
			get { return onMouseOut; }
			set { onMouseOut = value; UpdateMacroFlag(); }
		}

		[Browsable(false)] // Cannot be edited from IDE
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnClick
		{
			get { return onClick; }
			set { onClick = value; UpdateMacroFlag(); }
		}

		[Browsable(false)] // Cannot be edited from IDE
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnMouseDown
		{
			get { return onMouseDown; }
			set { onMouseDown = value; UpdateMacroFlag(); }
		}

		[Browsable(false)] // Cannot be edited from IDE
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnMouseUp
		{
			get { return onMouseUp; }
			set { onMouseUp = value; UpdateMacroFlag(); }
		}

		[Browsable(false)] // Cannot be edited from IDE
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnContextMenu
		{
			get { return onContextMenu; }
			set { onContextMenu = value; UpdateMacroFlag(); }
		}
#pragma warning restore CA1003
		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePostBack()
		{
			// Non-default only when the current PostBack differs from the value fixed at
			// construction, so a link created with postBack true persists an explicit false and
			// one created with false persists only true.
			return (flags & LinkFlags.PostBackSerialized) != 0 != PostBack;
		}
	}
	#endregion
}
