/*
 * Loads a chart colour palette from a binary .pal resource and answers colour lookups for series
 * and chart elements. GetPaletteBytes finds the bytes from a palette string that names a resource
 * and optionally an entry within it. LoadPaletteFile decodes 49 RGB colours followed by named
 * entries, each carrying 16 series indexes and 28 element codes. LoadPalette falls back to the
 * default palette when that fails. GetElementColor and GetSeriesColor index into the decoded
 * arrays, so they need a successful load or deserialization first.
 */
namespace DravoTec.NetIEClient.Internal
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Resources;
	using System.Globalization;
	using System.Text;
	using System.IO;

	public sealed class Palette : IPersistable
	{
		const short PAL_MAX_ELEM=16;
		const short PAL_MAX_PAL=49;

		public const string DefaultPaletteName="Default";

		private Color[] pal;
		private byte[] ndSer;
		private byte[] ndElem;

		private string name;
		private bool pUser;

		public Palette() 
		{
		}

		public Palette(string sName)
		{
			LoadPalette(sName);
		}


		public string Name
		{
			get{return name;}
		}

		public Color GetElementColor(ElementColor elem)
		{
			// Codes below 49 index the palette's own colours. Higher codes select a system colour,
			// with 248 and 249 collapsing to Control in flat style and any unlisted code giving
			// black.
			byte bElem=ndElem[(int)elem];
			if(bElem<PAL_MAX_PAL)
				return pal[bElem];

			switch(bElem)
			{
				case 255: // Transparent
					return Color.Transparent;

				case 248: // ControlLightLight
					if(AdornmentPainter.IsFlatStyle())
						return SystemColors.Control;
					return SystemColors.ControlLightLight;

				case 249: // ControlLight
					if(AdornmentPainter.IsFlatStyle())
						return SystemColors.Control;
					return SystemColors.ControlLight;

				case 244: // Highlight
					return SystemColors.Highlight;

				case 245: // ActiveCaptionText
					return SystemColors.ActiveCaptionText;

				case 254: // Background
					return SystemColors.Window;

				case 250: // ControlText
					return SystemColors.ControlText;

				case 247: // ControlDarkDark 
					return SystemColors.ControlDarkDark;

				case 243: // HighlightText
					return SystemColors.HighlightText;

				case 246: // ActiveCaption
					return SystemColors.ActiveCaption;

				case 253: // Button
					return SystemColors.Control;

				case 251: // WindowText
					return SystemColors.WindowText;

				case 252: // Border
					return SystemColors.ControlDark;

				case 242: // GradientButtonStart
					return AdornmentPainter.ApplyAlpha(32, SystemColors.Highlight);

				default:
					return Color.Black;
			}
		}

		public Color GetSeriesColor(int nSeries)
		{
			if(nSeries<0)
				return Color.Empty;
			// Series indexes wrap every 16, so series 17 uses ndSer[1], and the byte found there
			// indexes pal.
			return pal[ndSer[nSeries%PAL_MAX_ELEM]];
		}
		
		
		public Color[] Colors
		{
			get{return pal;}
		}

		/// <summary> 
		/// Load the palette data file
		/// </summary>
		private byte[] GetPaletteBytes(string _Palette, out string Entry)
		{
			// Text after the last '.' names the entry, so "Default.X" reads resource "Default.pal"
			// and entry "X". Without a dot, Entry stays null and the first entry is used.
			int	id = _Palette.LastIndexOf('.');

			string	PaletteName;
			if(id==-1)
			{
				Entry=null;
				PaletteName=_Palette;
			}
			else
			{
				PaletteName=_Palette.Substring(0,id);
				Entry=_Palette.Substring(id+1);
			}
			byte[] palBytes;

			PaletteName = PaletteName + ".pal";

			palBytes = (byte[])Chart.GetResourceObject(PaletteName,true);

			if(palBytes==null)
			{
				string[] names;
				ResourceSet resourceSet=null;
				try
				{
					// When the named resource is missing, the original string is read as
					// '|'-separated parts. Four parts give assembly, resource base name, resource
					// name and entry. Otherwise the first part is a resources file and the second
					// the resource, with an optional third part as the entry.
					names = _Palette.Split('|');

					if(names.Length>=2)
					{
						Assembly assembly;
						ResourceManager resmgr;

						if(names.Length==4)// a satellite resource
						{
							assembly = Assembly.Load(names[0]);
							resmgr = new ResourceManager(names[1], assembly);
							resourceSet = resmgr.GetResourceSet(CultureInfo.InvariantCulture, true, true);
							palBytes = (byte[])AdornmentPainter.LoadResource(resourceSet,names[2],true);

							Entry=names[3];
						}

						if(palBytes==null)// an embedded resource
						{
							if(names.Length>=3)
								Entry=names[2];
							else
								Entry=null;

							resourceSet=new ResourceSet(names[0]);
							palBytes = (byte[])AdornmentPainter.LoadResource(resourceSet,names[1],true);

							// Marks the palette as user-supplied, which makes Serialize store the
							// raw colour arrays instead of the name.
							pUser=true;
						}

						if(resourceSet!=null)
							resourceSet.Close();
					}
				}
				catch(FileNotFoundException){}
				catch(InvalidCastException){}
			}
			// A missing assembly or file, or a resource that is not a byte array, leaves the
			// result null so callers can fall back or return early.
			return(palBytes);
		}

		private void LoadPalette(string _Palette)
		{
			if(_Palette==null)
				_Palette=DefaultPaletteName;

			// If the requested palette cannot be loaded, the default one is loaded instead, and
			// name then ends up as the default.
			if(!LoadPaletteFile(_Palette))
				LoadPaletteFile(DefaultPaletteName);
		}

		/// <summary>
		/// For each slot in pos, reads the next entry name in file order and, unless the slot holds
		/// -1, stores "sName.entryName" at palettes[pos[slot]].
		/// </summary>
		public void GetSubPalettes(string sName,string[] palettes,int[] pos)
		{
			string	PaletteName;
			byte[] palbuff=GetPaletteBytes(sName,out PaletteName);
			if(palbuff==null)
				return;

			int pCount = palbuff.Length;

			/// Start after the colors
			int I = 3*PAL_MAX_PAL;

			StringBuilder sb = new StringBuilder(20);

			for(int curr=0;curr<pos.Length;curr++)
			{
				// Clear the StringBuilder
				sb.Length = 0;
				// Skips the byte that precedes each entry name.
				I++;

				// Skip Until "."
				while(I < pCount && palbuff[I] != '.')
				{
					sb.Append((char)palbuff[I++]);
				}
				
				if(pos[curr]!=-1)
					palettes[pos[curr]]=String.Format(CultureInfo.InvariantCulture,"{0}.{1}",sName,sb);

				// Skip the "." and the series and element tables
				I += 45;
			}
		}


		private static string GetPaletteString(string _PaletteName)
		{
			if(_PaletteName==null)
				return null;

			string [] names = _PaletteName.Split('|');
			// Only four-part names mentioning the DravoTec namespace are rewritten, and the
			// resource base name also gains a ".Client" suffix.
			if(names.Length==4 && _PaletteName.IndexOf("DravoTec.")>=0)
			{
				names[0]=SerializationHelpers.ReplaceDravoTecNamespace(names[0]);
				names[1]=SerializationHelpers.ReplaceDravoTecNamespace(names[1]);

				names[1]=names[1]+".Client";
				_PaletteName = String.Format(CultureInfo.InvariantCulture,"{0}|{1}|{2}|{3}",names);
			}
			
			return _PaletteName;
		}

		private bool LoadPaletteFile(string palettename)
		{
			// Set before loading so it is recorded even if loading fails; LoadPalette then
			// replaces it with the default name.
			this.name=palettename;

			string Entry;
			byte[] palbuff = GetPaletteBytes(palettename,out Entry);
			if(palbuff==null)
				return false;

			// Read the Palette
			pal = new Color[PAL_MAX_PAL];
			int I = 0;
			for(int i=0;i<PAL_MAX_PAL;i++)
			{
				// Colours come first, 3 bytes each in R, G, B order, so 49 colours occupy bytes 0
				// to 146.
				pal[i] = Color.FromArgb(palbuff[I],palbuff[I+1],palbuff[I+2]);
				I +=3;
			}

			int pCount = palbuff.Length;
			StringBuilder sb = new StringBuilder(20);

			// Search the entry that follows the colors
			while(true)
			{
				// Clear the StringBuilder
				sb.Length = 0;
				I++;
				if(I > pCount)
					return false;

				// The name ends at a "." that is not followed by a letter
				while(I < pCount)
				{
					// A '.' followed by a letter stays part of the name, so names may contain
					// dots. A '.' at the end of the buffer also ends the name.
					if(palbuff[I]=='.' && (I+1>=pCount || !char.IsLetter((char)palbuff[I+1])))
						break;
					sb.Append((char)palbuff[I++]);
				}
				I++;

				// The match ignores case, and with no entry requested the first entry is taken.
				if(Entry==null || String.Compare(sb.ToString(),Entry,true,CultureInfo.InvariantCulture)==0)
					break;

				// Skip the series and element tables
				I += 44;
			}

			// Each entry ends with 16 series bytes and then 28 element codes, the 44 bytes skipped
			// above for entries that do not match.
			ndSer = new byte[PAL_MAX_ELEM];
			for(int i=0;i<PAL_MAX_ELEM;i++)
				ndSer[i]=palbuff[I++];

			int Size = 28;

			// Get the elements' colors
			ndElem = new byte[Size];
			for(int i=0;i<Size;i++)
				ndElem[i]=palbuff[I++];

			return(true);
		}

		static internal bool IsCustomPalette(string name)
		{
			// The comparison is case-sensitive, so "default" counts as custom.
			return name!=DefaultPaletteName;
		}

		#region IPersistable Members

		void IPersistable.Serialize(bool writing, IPersistBase persist)
		{
			// The User flag is handled first because it decides which fields follow.
			persist.Serialize("User",ref pUser,false);
			if(!pUser)
			{
				persist.Serialize("Name",ref name);
				if(!writing)
				{
					// After reading, the stored name is adjusted and the palette is reloaded from
					// resources, since the raw arrays are not stored for these palettes.
					name = GetPaletteString(name);
					LoadPalette(name);
				}
				return;
			}

			pal = (Color[])persist.Serialize("Colors",pal,null,ObjFlags.Array);
			ndSer = (byte[])persist.Serialize("Series",ndSer,null,ObjFlags.Array);
			ndElem = (byte[])persist.Serialize("Elem",ndElem,null,ObjFlags.Array);
		}

		#endregion
	}
}
