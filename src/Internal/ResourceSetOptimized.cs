using System.IO;
using System.Resources;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The set that Chart.LoadResourceSet reads a dialog layout resource into; ResourceManager
	/// creates it through its stream or reader constructor.
	/// </summary>
	internal sealed class ResourceSetOptimized : ResourceSet
	{
		public ResourceSetOptimized(Stream stream) : base(stream)
		{
		}

		// Taken when the file names a reader type other than the runtime's own (Mono).
		public ResourceSetOptimized(IResourceReader reader) : base(reader)
		{
		}
	}
}
