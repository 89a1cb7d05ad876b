/*
 * Event data whose properties are all publicly settable: inner HTML, an index, a sub-index and an
 * image name. A handler can write values back through this object.
 */
using System;

namespace DravoTec.NetIEClient.Internal
{
	public sealed class RenderItemCmdEventArgs : EventArgs
	{
		string innerHtml;
		int index;
		int subIndex;
		string name;

		public RenderItemCmdEventArgs()
		{
		}

		public string InnerHtml
		{
			get
			{
				return this.innerHtml;
			}
			set
			{
				this.innerHtml = value;
			}
		}

		public int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				this.index = value;
			}
		}	
	
		public int SubIndex
		{
			get
			{
				return this.subIndex;
			}
			set
			{
				this.subIndex = value;
			}
		}	

		/// <summary>
		/// Reads and writes the field called name.
		/// </summary>
		public string ImageName
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}	
	}
}
