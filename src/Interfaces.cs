using System;
using System.Windows.Forms;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Internal;


namespace DravoTec.NetIEClient
{
    internal interface IRefreshable
    {
        void Refresh();        
    }    
}


namespace DravoTec.NetIEClient.Internal
{
    #region interface ICollectionEditable
    public interface ICollectionEditable
    {
        void EndEdit();
    }
    #endregion interface ICollectionEditable


    #region interface IAssignDataProvider
    /// <summary>
		/// This interface is implemented by objects that need a assign a data provider.
		/// </summary>
		public interface IAssignDataProvider
		{
			/// <summary>
        /// Object responsible for reading and writing the data in the series or series view data.
			/// </summary>
			IDataProvider DataProvider
			{
				// This property is set-only, so holders of the interface can assign a provider but
				// cannot read it back through this interface.
				set;
			}
    }
    #endregion interface IAssingDataProvider
}
