/*
 * Static helpers for design-time use: cutting a segment out of a string, assigning a Chart
 * property to components through reflection with change notifications, and loading types from a
 * designer assembly that is cached after its first load.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace DravoTec.NetIEClient.Internal
{
	///
	/// <summary>
	///	Various utilities.
	/// </summary>
	///
	internal struct DesignerTypes
	{
		internal const double MaxDouble = 1.7976931348623157E+308; 
		private static Assembly designerAssembly; 

		/// <summary>
		/// Returns the text after prefix, up to the next separator or to the end. For example,
		/// "a=1;b=2" with prefix "b=" and ';' gives start 6, finds no ';' after it, and returns
		/// "2". A prefix that is not found gives an empty string; a null prefix starts at 0.
		/// </summary>
		internal static string ExtractSegment( string text, string prefix, char separator )
		{
			int start; 
			int end;
		    
			if ( prefix != null )
			{ 
			    start = text.IndexOf( prefix );
			    if ( start == -1 )
				return string.Empty;
			    start += prefix.Length;
			}
			else
			    start = 0;
		    
			end = text.IndexOf( separator, start );
			if ( end == -1 )
			    return text.Substring( start );
			else
			    return text.Substring( start, end - start );
		}

		/// <summary>
		/// The reflective Chart assignment is bracketed by OnComponentChanging and
		/// OnComponentChanged when the site supplies a change service. A component without a
		/// settable Chart is skipped silently, but its descriptor is still refreshed.
		/// </summary>
		internal static void NotifyComponentsChanged( IComponent[] components, object chart )
		{
			foreach( IComponent ic in components )
			{ 
				IComponentChangeService service = null;
				if ( ic.Site != null )
					service = (IComponentChangeService) ic.Site.GetService( typeof( IComponentChangeService ) ); 

				if ( service != null )	
					service.OnComponentChanging( ic, null ); 

				try 
				{ 
					ic.GetType().InvokeMember( "Chart", BindingFlags.SetProperty, null, ic, new object[] { chart } ); 
				} 
				catch (MissingMethodException)	{} 

				if ( service != null )
					service.OnComponentChanged( ic, null, null, null ); 

				System.ComponentModel.TypeDescriptor.Refresh( ic );
			} 
		} 

		/// <summary>
		/// The assembly is loaded once and kept in designerAssembly. A type that is not found, or
		/// any exception, yields null.
		/// </summary>
		public static Type LoadDesignerType( string name )
		{ 	
			try
			{
	    	    if ( designerAssembly == null )
	    	        designerAssembly = Assembly.Load( Chart.DesignerAssemblyName );
	    	    string s = "DravoTec.Designer." + name;
				Type t = designerAssembly.GetType( s );
	    	    return t;
			}
			catch( Exception )
			{
				return null;
			}
		}
	}
}
