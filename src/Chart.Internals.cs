/*
 * Internal plumbing of the Chart control: font replacement, lazy creation of the command handler
 * and commands, gallery changes, dockable bar and paint setup, layout refresh, style flags, series
 * lookups, resource loading, license setup, adornment host callbacks and the rebuild after
 * deserialization. Layout refresh runs only the steps whose bits are pending in
 * scaleInfo.m_pendingUpdates. The style setters keep styleFlags and scaleInfo.m_chartStyleMask
 * equal. After deserialization the chart rebinds its attributes, sets itself as ambient on its
 * sub-objects and reattaches adornments. Only then does it end serialization, sync state and
 * request a full repaint.
 */
namespace DravoTec.NetIEClient
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing;
  using System.Reflection;
  using System.Globalization;
  using System.Resources;

  using System.Windows.Forms;
  using System.Windows.Forms.Design;
  using System.Security.Permissions;
  using System.Runtime.Serialization;
  using System.Runtime.InteropServices;

  using DravoTec.NetIEClient.Adornments;
  using DravoTec.NetIEClient.Internal;

  /// <summary>
  /// 'DravoTec' chart control.
  /// </summary>
  public partial class Chart : Control, IContainerX, IDeserializationCallback, IFrameClient, IAdornmentHost, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IHitTestHandler
  {
    #region Internal members
    internal RuntimeLicense License { get { return License2; } }
    
    internal IFrame Frame { get { return frame; } }

    #region Frame retargeting
    internal void UpdateFont(System.Drawing.Font font_)
    {
      // The font held before this call is passed to AdornmentPainter.DisposeFont only when it differs from
      // the new one; the flag test passes whether the held font was set through this method.
      if( customFont != font_ )
        AdornmentPainter.DisposeFont(ref customFont, (internalFlags & ImageFlags.Option9) == 0);
      
      // Option9 in internalFlags records whether customFont holds a font given here; a null font
      // clears both the font and the flag.
      if( font_ == null )
      {
        customFont = null;
        internalFlags &= ~ImageFlags.Option9;
      }
      else
      {
        customFont = font_;
        internalFlags |= ImageFlags.Option9;
      }
      
      // The request asks for bounds, boundaries, axes, axis appearance and legend to be worked out
      // again, not only redrawn.
      this.RequestRepaint( RepaintFlags.Bounds | RepaintFlags.PrepareAxes | RepaintFlags.RecalculateBounds | RepaintFlags.RecalculateBoundaries | RepaintFlags.PrepareAxes | RepaintFlags.AxisAppearance | RepaintFlags.Legend );
    }
    
    /// <summary>
    /// A newly created handler is attached even when attach is false; an existing handler is
    /// attached again only when attach is true.
    /// </summary>
    internal void EnsureCommandHandler(System.Boolean attach)
    {
      if( commandHandler == null )
      {
        commandHandler = new ChartCommandHandler();
        attach = true;
      }
      
      if ( attach )
      {
        commandHandler.Attach(this);
      }
    }
    
    internal void EnsureCommands( System.Boolean initialize, System.Boolean attachHandler, System.Boolean skipExtensions )
    {
      // On first creation the commands are always initialized, with the handler attached, whatever the
      // callers asked for.
      if( commands == null )
      {
        commands = new CommandCollection();
        initialize = true;
        attachHandler = true;
      }
      
      if( initialize )
      {
        GalleryCommandHelper.InitializeIECommands( this, attachHandler, skipExtensions );
      }
    }
    
    internal void UpdateCommandStates( RepaintFlags flags )
    {
      // Does nothing until a handler exists; unlike OnCommand, it never creates one.
      if( commandHandler != null )
        commandHandler.UpdateCommandStates( flags );
    }

    internal  void OnCommand(System.Object sender, CommandsEventArgs ce)
    {
      // This makes sure commandHandler exists before it is used on the next line.
      EnsureCommandHandler( false );
      
      commandHandler.OnCommandEvent( sender, ce );
    }
#endregion

  
    internal void ApplyGalleryValue(int nSeriesIndex, int nValue)
    {
      // change of the gallery type
      Gallery glr;
      // The command ids Line through Gantt are a second numbering of gallery types, mapped onto
      // 1 through 20 (Line becomes 1, Gantt becomes 20). Every other value is cast to Gallery as
      // it is.
      if( nValue >= (int)CommandId.Line && nValue <= (int)CommandId.Gantt )
        glr = (Gallery) (nValue - (int)CommandId.Line + 1);
      else
        glr = (Gallery) nValue;
      
      SeriesAttributes sa = null;
      
      // -1 selects the global attributes and gives them no gallery here; any other index first
      // sets the gallery on that series. ApplyGallery then applies it.
      if( nSeriesIndex == -1 )
        sa = globalAttributes;
      else
      {
        sa = Series[ nSeriesIndex ];
        sa.Gallery = glr;
      }
      
      // When ApplyGallery returns true the method stops here, skipping the command state update
      // and the beep.
      if( globalAttributes.ApplyGallery( sa, glr, true ) )
        return;

      this.UpdateCommandStates( RepaintFlags.ResetAxes );

      try 
      {
        // A SecurityException from playing the beep is swallowed, so missing permission does not
        // undo or stop the gallery change.
        System.Media.SystemSounds.Beep.Play();
      } 
      catch( System.Security.SecurityException ) 
      {
        // Don't bother if there is no sufficient permission.  
      }
    }
    
    private void AddDockableBar(IDockableBar idb)
    {
      // The bar is added in the same design mode as the chart. Without the DoubleBuffer style it
      // is told to turn double buffering off, and PostAdd runs unless Option12 is set.
      frame.Add( idb, this.IsDesignMode );
      
      if( ( this.styleFlags & ChartStyles.DoubleBuffer ) == 0 )
        idb.BarEvent( BarEvent.SetDoubleBuffer, false );
      
      if( ( internalFlags & ImageFlags.Option12 ) == 0 )
        frame.PostAdd( idb );
    }

    internal SeriesPaintMark BeginPaintBar(PaintBar paintBar, IGraphicsEx gx)
    {
      // For a background pass, extensions' PaintBackground methods run first at Step1 with the
      // control rectangle, printing state and logical X/Y sizes. A requested border is widened to
      // a full border when the frame has one.
      if( ( paintBar & PaintBar.Background ) != 0 )
      {
        if( extensions != null )
          extensions.InvokeMatchingMethods( StepKind.Step1, IPaintXMethod.PaintBackground, new object[] { gx, (Rectangle)scaleInfo.m_rcControl, scaleInfo.IsPrinting, scaleInfo.m_nLogX, scaleInfo.m_nLogY } );

        if( ( paintBar & PaintBar.Border ) != 0 && frame.FullBorder )
          paintBar |= PaintBar.FullBorder;
      }

      SeriesPaintMark paintInfo = new SeriesPaintMark( this, false, true );
      paintInfo.m_wPaintBar = paintBar;
      paintInfo.m_gx = gx;
      // The mark is stored in activePaintInfo before the frame paints, so anything reading
      // activePaintInfo during PaintFrame sees this mark; the frame width it returns is not used.
      activePaintInfo = paintInfo;

      int frameWidth;
      paintInfo.PaintFrame( frame, out frameWidth );
      return paintInfo;
    }

    private void RefreshLayout(IGraphicsEx gx, bool bPrinting, ref System.Drawing.Rectangle rc)
    {
      // Nothing happens while frame.IgnoreLayout is above zero.
      if( frame.IgnoreLayout > 0 )
        return;

      bool bDispose = false;
      // Without graphics given, a temporary one is made and disposed at the end of this method.
      if( gx == null )
      {
        gx = AdornmentPainter.CreateGraphics( this );
        bDispose = true;
      }

      if( ( scaleInfo.m_pendingUpdates & RepaintFlags.Layout ) != 0 )
        this.UpdateLayout( gx, false );

      if( ( scaleInfo.m_pendingUpdates & RepaintFlags.Resize ) != 0 )
      {
        // An empty rc is filled with the client rectangle before RenderScale, so the caller's rc
        // comes back holding it.
        if( rc.IsEmpty )
          rc = this.GetClientRectangle();

        scaleInfo.RenderScale( gx, bPrinting, ref rc );
      }

      if( bDispose )
        ((IDisposable) gx).Dispose();
    }

    private void RefreshAll()
    {
      // The empty rectangle makes RefreshLayout use the client area, and the printing state comes
      // from scaleInfo.
      System.Drawing.Rectangle rc = System.Drawing.Rectangle.Empty;
      this.RefreshLayout( null, scaleInfo.IsPrinting, ref rc );
    }

    private void RefreshGraphics(IGraphicsEx gx, bool bPrinting)
    {
      System.Drawing.Rectangle rc = System.Drawing.Rectangle.Empty;
      this.RefreshLayout( gx, bPrinting, ref rc );
    }

    private void SetChartStyles(ChartStyles styles)
    {
      // Replaces all style flags at once, mirrored into the scale info like SetChartStyle does.
      styleFlags = styles;
      scaleInfo.m_chartStyleMask = styles;
    }

    /// <summary>
    /// The style mask in scaleInfo is kept equal to styleFlags after every change.
    /// </summary>
    private void SetChartStyle(ChartStyles style, bool bSet)
    {
      if( bSet )
        styleFlags |= style;
      else
        styleFlags &= ~style;

      scaleInfo.m_chartStyleMask = styleFlags;
    }

    internal bool HasChartStyle(ChartStyles style)
    {
      return ( styleFlags & style ) != 0;
    }

    internal bool IsChangeAllowed(AllowChanges change)
    {
      return ( allowChanges & change ) != 0;
    }

    internal SeriesAttributes GetSeriesAttributes(int nSeries)
    {
      // -1 means the global attributes. Otherwise a per-series entry is used when one exists, else
      // globalAttributes.SelectSeries supplies one.
      if( nSeries == -1 )
        return globalAttributes;

      SeriesAttributes sa = null;
      if( seriesAttributes != null )
        sa = seriesAttributes.GetItemAt( nSeries );

      if( sa == null )
        sa = globalAttributes.SelectSeries( nSeries );

      return sa;
    }

    internal void GetSeriesRange(int nSeries, out int nFirst, out int nCount)
    {
      // With per-series galleries, series are walked in groups whose size is the gallery's
      // NumSeriesPaint attribute when it is an int, else GetNumSeries. Example: groups of 2 and 3
      // with nSeries 3. The first group ends at 2, and the second starts at 2 with 3 series,
      // giving nFirst 2, nCount 3. Past the last group, nFirst stays -1 and nCount 1.
      if( globalAttributes.HasMultiFlag( MultiFlag.Gallery ) && this.HasMultiFlag() )
      {
        int nStart = 0;
        nCount = 1;
        nFirst = -1;

        while( nStart < scaleInfo.m_seriesCount )
        {
          SeriesAttributes series = Series[ nStart ];
          IGalleryType galleryType = series.GalleryType;
          int galleryIndex = series.GalleryIndex;
          object numSeries = galleryType.GetAttr( galleryIndex, GalleryAttribute.NumSeriesPaint, null, null );

          int nSeriesCount;
          if( numSeries is int )
            nSeriesCount = (int) numSeries;
          else
            nSeriesCount = galleryType.GetNumSeries( galleryIndex );

          if( nStart + nSeriesCount > nSeries )
          {
            nCount = nSeriesCount;
            nFirst = nStart;
            return;
          }

          nStart += nSeriesCount;
        }
        return;
      }

      // Otherwise series fall into fixed blocks of the paint count: with a count of 3, series 5
      // gives nFirst 3 (5 / 3 = 1, times 3).
      SeriesAttributes sa = globalAttributes;
      if( seriesAttributes != null )
        sa = seriesAttributes.GetItemAt( nSeries ) ?? globalAttributes;

      nCount = sa.GetPaintSeriesCount();
      if( nCount != 1 )
        nFirst = ( nSeries / nCount ) * nCount;
      else
        nFirst = nSeries;
    }

    // culture initialization functions
    internal static string GetResourceName(string partialName)
    {
      // Prefixes the partial name with the namespace of RenderOptions and a dot.
      return typeof(RenderOptions).Namespace + "." + partialName;
    }

    
    internal static ResourceManager CreateResourceManager(string baseName, System.Type assemblyType)
    {
      // Resources come from the assembly holding Chart; assemblyType is passed as the ResourceSet
      // type to use, where null means the default.
      return new System.Resources.ResourceManager( GetResourceName( baseName ), typeof(Chart).Assembly, assemblyType );
    }

    internal static string GetPersistName( string basename )
    {
      // The invariant culture keeps the name the same under every culture: "Legend" gives
      // "_Legend_pers".
      System.IFormatProvider invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
      
      string format = "_{0}_pers";
      
      return String.Format(invariantCulture, format, basename);
    }

    internal System.Globalization.CultureInfo CultureResource
    {
      get
      {
        // A culture set on the chart itself wins; when the ambient reports it comes from the
        // surroundings, the current thread culture is used.
        if( !cultureAmbient.IsFromAmbient )
          return cultureAmbient.Get( null );

        return System.Globalization.CultureInfo.CurrentCulture;
      }
    }

    internal ResourceSet LoadResourceSet( string basename, System.Type assemblyType )
    {
      ResourceManager manager = CreateResourceManager( basename, assemblyType );

      // Both flags let the manager create the set and fall back to parent cultures when no exact
      // match exists.
      return manager.GetResourceSet( CultureResource, true, true );
    }

    internal void EnsureStrings()
    {
      // The string table is loaded once and then cached in resourceSet.
      if( resourceSet == null )
        resourceSet = this.LoadResourceSet( "CfxStrings", null );
    }

    /// <summary>
    /// Any nonzero runtime flag counts as a license error.
    /// </summary>
    internal Boolean HasLicenseError { get { return License2.GetRuntimeFlags() != 0; } }

    internal Boolean IsSerializing { get { return ( internalFlags & ImageFlags.Serializing ) != 0; } }
    #endregion
    
    #region Control definition
    #region definition

    [EditorBrowsable( EditorBrowsableState.Never )]
    public static void SetLicenseString(string licenseString)
    {
      // A null string clears the cached license. A non-null string only takes effect when nothing
      // is cached yet, so an already cached license keeps its key.
      EnsureResourcesLoaded();
      if (licenseString == null)
        LicenseKeyProvider.CachedLicense = null;
      else
      {
        RuntimeLicense license = LicenseKeyProvider.CachedLicense;
        if (license == null)
        {
          license = new RuntimeLicense(typeof(Chart));
          license.SetKey(licenseString);
          LicenseKeyProvider.CachedLicense = license;
        }
      }
	}

    private static void ApplyLicense(RuntimeLicense license, string licenseName, LocaleOptions licenseType)
    {
	  // After setting the key and adding licenseType to the runtime flags, the rest runs only when
	  // the runtime is allowed and a session is active. Then it either clears the validated state,
	  // or ends the session when usage should be checked.
	  license.SetKey(licenseName);
	  license.SetRuntimeFlags(license.GetRuntimeFlags() | licenseType);

      if (!license.IsRuntimeAllowed())
        return;

      if (!RuntimeLicense.GetSessionActive())
        return;

      if (!license.ShouldCheckUsage())
        license.ClearValidated();
      else
        RuntimeLicense.SetSessionActive(false);
    }
    #endregion

    #region GetElementInfo
    System.Object IAdornmentHost.GetElementInfo(IGraphicsEx gx, AdornmentElement ae)
    {
      // Only the Title element yields info: the height of the title GetTitle finds. Every other
      // element, or no matching title, gives null.
      Title titl = ( ae == AdornmentElement.Title ) ? GetTitle(ae) : null;

      if (titl!=null)
          return titl.GetHeight(gx);
      return null;
    }
    #endregion

    #region SetElementInfo
    void IAdornmentHost.SetElementInfo(AdornmentElement ae, System.Object info)
    {
      if( ae == AdornmentElement.Background )
      {
        // Only Background is handled. A Color sets the ambient color directly, and any other value
        // is cast to ElementColor, so a value of another type fails the cast.
        if( info is System.Drawing.Color )
          ambientColor.Set( (System.Drawing.Color) info );
        else
          ambientColor.Element = (ElementColor) info;
      }
    }
    #endregion

    #region DrawElement
    void IAdornmentHost.DrawElement(IGraphicsEx gx, AdornmentElement ae, ref System.Drawing.Rectangle r)
    {
      Title titl = GetTitle(ae); 
      if( titl == null )
        return;

      // With graphics, the title is drawn now into r and marked Option2; without, it is only
      // marked Option6. Either way the frame is given it to show.
      if( gx != null )
      {
        SeriesPaintMark paintInfo = new SeriesPaintMark( gx );
        
        titl.DrawTitle(paintInfo, null, ref r, true, HighlightState.Normal);
        titl.Flags |= RenderFlags.Option2;
      }
      else
      {
        titl.Flags |= RenderFlags.Option6;
      }
      frame.AddObjectToShow( titl );
    }
    #endregion

    #region PaintBackground
    void IAdornmentHost.PaintBackground(ref PaintInfo pi, ref System.Drawing.Rectangle r, DockBorder db)
    {
      // Paints only once a frame exists, using the frame's background adornment and the control's
      // BackColor.
      if( frame != null )
        AdornmentPainter.PaintAdornment( ref pi, ref r, frame.Background, BackColor );
    }
    #endregion


    #region IAdornmentHost
    IFrameAmbient IAdornmentHost.FrameAmbient { get { return this; } }
    #endregion IAdornmentHost

    #region Title methods
    private Title GetTitle( AdornmentElement ae )
    {
      // Only AdornmentElement.Title maps to a title: the one docked at Top with Option3. With no
      // titles collection the result is null.
      if( titles == null )
        return null;
  
      DockArea da = DockArea.Top;

      switch( ae )
      {
      case AdornmentElement.Title: return titles.FindTitleByDock( da, RenderFlags.Option3 );
      }
      return null;
    }
    #endregion
    
    #region IDeserializationCallback
    void IDeserializationCallback.OnDeserialization(System.Object sender)
    {
      // globalAttributes is bound to this chart before the horizontal flag is recomputed from it.
      globalAttributes.BindChart( this );

      #region patches
      scaleInfo.m_bHorizontal = globalAttributes.ComputeHorizontal();
      #endregion

      ((IAmbient)this).ReloadLegendBox();
        
      #region Ambients
      // Each sub-object gets this chart as its ambient again, since the link is rebuilt here after
      // loading rather than read back.
      AmbientUtils.SetAmbient( titles, this );
      AmbientUtils.SetAmbient( dataValues, this );
      AmbientUtils.SetAmbient( seriesAttributes, this );
      AmbientUtils.SetAmbient( pointAttributes, this );
      AmbientUtils.SetAmbient( printer, this );
      AmbientUtils.SetAmbient( conditionalAttributes, this );
      AmbientUtils.SetAmbient( panes, this );
      AmbientUtils.SetAmbient( xAxes, this );
      AmbientUtils.SetAmbient( dataGrid, this );
      AmbientUtils.SetAmbient( legendBox, this );
      AmbientUtils.SetAmbient( highlightSettings, this );

      AmbientUtils.SetAmbient( primaryToolBar, this );
      AmbientUtils.SetAmbient( secondaryToolBar, this );

      #region weird serialization format used...
      AmbientUtils.SetAmbient( margins, this );
      AmbientUtils.SetAmbient( attributes3D, this );
      #endregion
      #endregion

      // The chart's own adornment and the frame's border and background get this chart as host;
      // AttachAdornment skips null.
      AttachAdornment( adornment );

      AttachAdornment( frame.Border );
      AttachAdornment( frame.Background );

      if( dataSourceSettings != null )
        dataSourceSettings.SetChart( this );

      // Data stored with a nonzero CompactedBy value is compacted again by that same value.
      if( dataValues.CompactedBy != 0 )
          dataValues.Compact( dataValues.CompactedBy );

      if( personalization != null )
        personalization.AttachChart( this );

      // EndSerialization runs only after all links are rebuilt, so the state sync and the full repaint
      // see a fully attached chart.
      EndSerialization();
      UpdateDoubleBuffer();
      SynchronizeState();

      // Conditional attributes are recalculated only after state is synced, then everything is
      // repainted.
      if( conditionalAttributes != null )
        conditionalAttributes.Recalculate();

      RequestRepaint( RepaintFlags.SINCE_v7x );
    }
    #endregion
    #endregion

    private void AttachAdornment( IAdornment adornment_ )
    {
      if( adornment_ != null )
        adornment_.Host = this;
    }

    void IPersistable.Serialize( bool bSave_, IPersistBase ibase_ )
    {
        // One method handles both saving and loading, told apart by bSave_.
        SerializeChart( bSave_, ibase_ );
    }
  }
}
