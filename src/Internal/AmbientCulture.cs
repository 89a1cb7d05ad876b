/*
 * Holds an optional culture override and persists it by name. When no override is set, Get falls
 * back to the host's ambient culture, and without a host to the current culture. A null stored
 * culture is what marks "use the ambient".
 */
using System.Globalization;

namespace DravoTec.NetIEClient.Internal
{
	public struct AmbientCulture
	{
		#region Fields (1)

		CultureInfo culture;

		#endregion Fields 		

		#region Properties (1)

		public bool IsFromAmbient
		{
			get{
				return(culture==null);
			}
		}

		#endregion Properties 
		#region Methods (3)

		// Public Methods (3) 

		public CultureInfo Get(IAmbient ambient)
		{
			if(culture!=null)
				return culture;
			if(ambient!=null)
				return ambient.Culture;
			return CultureInfo.CurrentCulture;
		}

		public void Set(CultureInfo culture)
		{
			this.culture=culture;
		}

		public void Serialize(string tagName,bool saving,IPersistBase pers)
		{
			string	tmp=(culture!=null)?culture.Name:null;
			pers.Serialize(tagName,ref tmp);
			if(!saving)
			{
				// On load, a null name restores ambient fallback instead of building a
				// CultureInfo.
				if(tmp==null)
					culture=null;
				else
					culture=new CultureInfo(tmp);
			}
		}

		#endregion Methods 
	}
}
