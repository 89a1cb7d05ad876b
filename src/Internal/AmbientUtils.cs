/*
 * Passes an ambient to objects implementing IRequiresAmbient or IRequiresFrameAmbient; null and
 * other objects are skipped.
 */
namespace DravoTec.NetIEClient.Internal
{
	public sealed class AmbientUtils
	{
		private AmbientUtils(){}

		public static void SetAmbient(object obj,IAmbient ambient)
		{if(obj!=null)if(obj is IRequiresAmbient irequires)irequires.SetAmbient(ambient);}

		public static void SetFrameAmbient(object obj,IFrameAmbient ambient)
		{if(obj!=null)if(obj is IRequiresFrameAmbient irequires)irequires.SetAmbient(ambient);}
	}
}
