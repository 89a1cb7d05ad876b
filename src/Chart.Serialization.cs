/*
 * Reads or writes the chart's whole state through one IPersistBase, with the saving flag choosing
 * the direction for every step. SerializeChart checks the stream header, brackets the work with
 * BeginSerialization/EndSerialization and a layout-suppression counter, and then takes each
 * section in a fixed order, gated by the FileContents bits. In reduced mode the version header,
 * license, string table and data are skipped, and styles and the palette use a shorter per-flag or
 * by-name form. The helper methods each handle one section and share the chart's fields with
 * SerializeChart. After a load, OnDeserialization runs and a reload repaint may be requested.
 */
using System;
using System.Runtime.Serialization;

using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    public partial class Chart
    {
        void SerializeChart(bool saving, IPersistBase persist)
        {
            // The current format version, written on save; on load it is replaced by the stored
            // _Build value, and in reduced mode it stays 8 because no header is read.
            int version = 8;
            bool reduced = (persist.Flags & PersFlags.Reduced) != 0;
            FileContents contents = 0;
            ImageFlags flags = 0;

            // A false return from Start means the stream does not begin with the expected CFX7
            // signature, so nothing is read or written.
            if (!persist.Start(scaleInfo, "CFX7", 0))
            {
                throw new System.FormatException(LookupString("InvalidFileFormat"));
            }

            SetEventsEnabled(saving);
            // The counter goes up by one here and down by one at the end or on the version error,
            // so the two must stay balanced on every exit.
            frame.IgnoreLayout += 1;
            BeginSerialization();
            // Reduced mode keeps the mask the caller set, while full mode overwrites it with the
            // value stored in the header.
            contents = (FileContents)persist.FileContents;

            if (!reduced)
            {
                persist.Serialize("_Build", ref version, version);
                // Streams newer than 8 are rejected, and the setup is undone first: layout
                // counter, end of serialization and disposing of persist.
                if (version > 8)
                {
                    frame.IgnoreLayout -= 1;
                    EndSerialization();
                    ((IDisposable)persist).Dispose();
                    throw new System.FormatException(LookupString("InvalidFileVersion"));
                }
                persist.Serialize("CodePage", ref codePage, 0);
                // With no name, the mask is written on save and read back on load, and the load
                // copies it into persist so later readers see the stored sections.
                contents = (FileContents)persist.Serialize(null, contents, contents);
                if (!saving)
                {
                    persist.FileContents = contents;
                }
                if (saving)
                {
                    // This clear-and-set must run before the write below, or stale Option5 bits
                    // would be stored.
                    internalFlags &= ~ImageFlags.Option5;
                    internalFlags |= ImageFlags.Option4;
                }
                // Before saving, the bits in Option5 are cleared and Option4 is set. After loading,
                // the stored Option5 bits are copied into persist.Flags. Only the low 16 bits come
                // from the stream; bits 16–30 of the current flags are kept. For example, a stored
                // 0x00AB with a current 0x00030000 gives 0x000300AB.
                flags = (ImageFlags)persist.Serialize("InternalFlags", internalFlags, internalFlags);
                if (!saving)
                {
                    persist.Flags |= (PersFlags)(flags & ImageFlags.Option5);
                    internalFlags = flags & (ImageFlags)0xffff | internalFlags & (ImageFlags)0x7fff0000;
                }
            }
            // On load, FileVersion holds the stored version, which later gates version-dependent
            // entries such as Zoom.
            persist.FileVersion = version;

            if ((contents & FileContents.License) != 0 && !reduced)
            {
                SerializeLicense(saving, persist);
            }

            if ((contents & FileContents.General) != 0)
            {
                // If no value is stored, the default is ViewportCoords, ExtendedCoords and
                // PointOffsets combined.
                smoothFlags = (SmoothFlags)persist.Serialize("Antialiasing", smoothFlags, (SmoothFlags)(SmoothFlags.ViewportCoords | SmoothFlags.ExtendedCoords | SmoothFlags.PointOffsets));
                templateFileContents = (FileContents)persist.Serialize("TemplateMask", templateFileContents, FileContents.Template);
                margins = (Margins)persist.Serialize("Margins", margins, "Margins", ObjFlags.Dependent);
                attributes3D = (Attributes3D)persist.Serialize("View3D", attributes3D, "Attributes3D");
                axesStyle = (AxesStyle)persist.Serialize("AxesStyle", axesStyle, AxesStyle.FlatFrame);
                SerializeStyles(saving, persist, reduced);
                persist.Serialize("ToolTipFormat", ref lastFileName);
                personalization = (PersonalizeAttributes)persist.Serialize("Personalize", personalization, "PersonalizeAttributes");
                if (!reduced)
                {
                    SerializeStringTable(saving, persist);
                }
                // Culture is read before persist.Culture is set from it, so this entry itself uses
                // the incoming culture.
                cultureAmbient.Serialize("Culture", saving, persist);
                // Values after this are read in the culture the file was written in.
                persist.Culture = Culture;
                highlightSettings = (HighlightAttributes)persist.Serialize("Highlight", highlightSettings, "HighlightAttributes", ObjFlags.CallbackNeeded);
            }

            if ((contents & FileContents.ColorsAndStyles) != 0)
            {
                ambientColor.Serialize("BackColor", persist);
                plotAreaColorAmbient.Serialize("PlotAreaColor", persist);
                foreColorAmbient.Serialize("ForeColor", persist);
                persist.Serialize("PageColor", ref pageColor);
                adornment = (IAdornment)persist.Serialize("InsideBackObject", adornment, null, ObjFlags.NoCreateInstance);
            }

            if ((contents & FileContents.Fonts) != 0)
            {
                persist.Serialize("Font", ref customFont);
            }

            // Data is not part of reduced streams.
            if ((contents & FileContents.Data) != 0 && !reduced)
            {
                dataValues = (DataValues)persist.Serialize("Data", dataValues, "DataValues");
                randomSource = (RandomData)persist.Serialize("RandomData", randomSource, "RandomData");
                // On load, the new values become the active data and any random source is bound to
                // them, before LoadData and before the series collection is synced.
                if (!saving)
                {
                    ActiveData = dataValues;
                    if (randomSource != null)
                    {
                        randomSource.Bind(dataValues);
                    }
                }
                scaleInfo.LoadData();
            }

            // Panes and X axes have no FileContents bit and are serialized on every call.
            panes = (PaneCollection)persist.Serialize("Panes", panes, "PaneCollection", ObjFlags.Core | ObjFlags.CallbackNeeded);
            xAxes = (AxisXCollection)persist.Serialize("AxesX", xAxes, "AxisXCollection", ObjFlags.Core | ObjFlags.CallbackNeeded);

            // Zoom is only present in streams of version 2 or later.
            if ((contents & FileContents.ScrollZoomInfo) != 0 && version >= 2)
            {
                persist.Serialize("Zoom", ref isInitialized, false);
            }

            conditionalAttributes = (ConditionalAttributesCollection)persist.Serialize("ConditionalAttributes", conditionalAttributes, "ConditionalAttributesCollection", ObjFlags.Core);

            // On a non-merging load, the global attributes are disposed and reset first, so the
            // AllSeries values are read onto fresh attributes instead of being layered over the
            // current ones.
            if (!saving && (persist.Flags & PersFlags.Merge) == 0)
            {
                AdornmentPainter.DisposeObject(globalAttributes);
                globalAttributes.InitializeAttributes(this);
            }
            globalAttributes = (GlobalAttributes)persist.Serialize("AllSeries", globalAttributes, "GlobalAttributes");

            if ((contents & FileContents.SeriesAttributes) != 0)
            {
                // A collection is created only when loading, when none exists and when the stream
                // can supply the entry, and it is first synced with the data loaded above.
                if (!saving && seriesAttributes == null && persist.CanSerialize("series"))
                {
                    seriesAttributes = new SeriesAttributesCollection(this);
                    seriesAttributes.SyncWithData(ActiveData);
                }
                seriesAttributes = (SeriesAttributesCollection)persist.Serialize("Series", seriesAttributes, "SeriesAttributesCollection", ObjFlags.Core);
            }

            if ((contents & FileContents.PerPointAttributes) != 0)
            {
                // When conditional attributes exist, the Points section is skipped on save and
                // point attributes are dropped on load; for example, a Count of 3 leaves
                // pointAttributes null after loading.
                if (conditionalAttributes != null && conditionalAttributes.Count != 0)
                {
                    if (!saving)
                    {
                        pointAttributes = null;
                    }
                }
                else
                {
                    // As with series, a point collection is created on load only if none exists
                    // and the stream has Points.
                    if (!saving && pointAttributes == null && persist.CanSerialize("Points"))
                    {
                        pointAttributes = new PointAttributesCollection(this);
                    }
                    pointAttributes = (PointAttributesCollection)persist.Serialize("Points", pointAttributes, "PointAttributesCollection", ObjFlags.Core);
                }
            }

            if ((contents & FileContents.Titles) != 0)
            {
                titles = (TitleCollection)persist.Serialize("Titles", titles, "TitleCollection", ObjFlags.Core);
            }

            if ((contents & FileContents.ColorsAndStyles) != 0)
            {
                SerializePalette(saving, persist, reduced);
            }

            if ((contents & FileContents.PrinterInfo) != 0)
            {
                printer = (Printer)persist.Serialize("Printer", printer, "Printer");
            }

            if ((contents & FileContents.Extensions) != 0)
            {
                // The ReuseExtensions bit decides whether extensions that already exist are kept
                // while loading.
                SerializeExtensions(saving, persist, (contents & FileContents.ReuseExtensions) != 0);
            }

            if ((contents & FileContents.DockableBars) != 0)
            {
                SerializeLayout(saving, persist, reduced);
            }

            if ((contents & FileContents.DataBind) != 0)
            {
                dataSourceSettings = (DataSourceSettings)persist.Serialize("DataSourceSettings", dataSourceSettings, "DataSourceSettings");
            }

            if ((contents & FileContents.Internet) != 0)
            {
                PersistProperties(persist, saving);
            }

            // Undoes the increment made before the sections were processed.
            frame.IgnoreLayout -= 1;
            ((IDisposable)persist).Dispose();

            // The save path ends here, while the load path never calls EndSerialization in this
            // method.
            if (saving)
            {
                EndSerialization();
                return;
            }

            ((IDeserializationCallback)this).OnDeserialization(null);
            // A reload repaint is requested after reduced loads and after any load without the
            // Scale bit.
            if (reduced || (contents & FileContents.Scale) == 0)
            {
                RequestRepaint(RepaintFlags.Reload);
            }
        }

        /// <summary>
        /// This flags serialization, deactivates the gallery type and detaches extensions from the
        /// chart. EndSerialization undoes the same steps in reverse order.
        /// </summary>
        void BeginSerialization()
        {
            internalFlags |= ImageFlags.Serializing;
            globalAttributes.ActivateGalleryType(false);
            if (extensions != null)
            {
                extensions.SetOwner(null);
            }
        }

        /// <summary>
        /// Called by SerializeChart after a save and before the version error is thrown.
        /// </summary>
        void EndSerialization()
        {
            internalFlags &= ~ImageFlags.Serializing;
            if (extensions != null)
            {
                extensions.SetOwner(this);
            }
            globalAttributes.ActivateGalleryType(true);
        }

        /// <summary>
        /// Both entries use empty names; on save they write the current License2 key and runtime
        /// flags, and on load the values read are passed to RestoreState.
        /// </summary>
        void SerializeLicense(bool saving, IPersistBase persist)
        {
            string key = License2.LicenseKey;
            persist.Serialize("", ref key);
            LocaleOptions options = License2.GetRuntimeFlags();
            options = (LocaleOptions)persist.Serialize("", options, default(LocaleOptions));
            if (!saving)
            {
                RestoreState(saving, persist, key, options);
            }
        }

        /// <summary>
        /// Full mode stores AllowChanges and ExtraStyle whole, and reduced mode stores only a few
        /// named bits, one entry each.
        /// </summary>
        void SerializeStyles(bool saving, IPersistBase persist, bool reduced)
        {
            // Starts from the current styles so that, in reduced mode, bits without their own
            // entry keep their values.
            ChartStyles styles = styleFlags;
            uint value;

            if (!reduced)
            {
                allowChanges = (AllowChanges)persist.Serialize("AllowChanges", allowChanges, AllowChanges.Default);
                styles = (ChartStyles)persist.Serialize("ExtraStyle", styleFlags, ChartStyles.Default);
            }
            else
            {
                value = (uint)allowChanges;
                // Each SerializeFlag call handles one bit mask of the value, for example 1 for
                // AllowDrag or 65536 for CrossHairs, and returns the updated value.
                value = AdornmentPainter.SerializeFlag(persist, "AllowDrag", value, 1, false, true);
                allowChanges = (AllowChanges)value;
                value = (uint)styles;
                value = AdornmentPainter.SerializeFlag(persist, "CrossHairs", value, 65536, false, true);
                value = AdornmentPainter.SerializeFlag(persist, "ContextMenus", value, 262144, true, true);
                value = AdornmentPainter.SerializeFlag(persist, "ToolTips", value, 131072, true, true);
                value = AdornmentPainter.SerializeFlag(persist, "Monochrome", value, 512, false, true);
                styles = (ChartStyles)value;
            }

            // Styles are applied through SetChartStyles only on load, while allowChanges has
            // already been assigned directly in both modes.
            if (!saving)
            {
                SetChartStyles(styles);
            }
        }

        void SerializeStringTable(bool saving, IPersistBase persist)
        {
            bool hasTable = messageTexts != null;
            // The presence flag comes first, and when it is false nothing more is read or written
            // for the table.
            persist.Serialize("StringTable", ref hasTable, false);
            if (!hasTable)
            {
                return;
            }

            if (saving)
            {
                string text;
                foreach (string key in messageTexts.Keys)
                {
                    text = key;
                    persist.Serialize("Key", ref text);
                    text = (string)messageTexts[key];
                    persist.Serialize("Value", ref text);
                }
                // An empty key after the last pair ends the list, because the reader stops at the
                // first null or empty key.
                text = String.Empty;
                persist.Serialize("Key", ref text);
            }
            else
            {
                string value = String.Empty;
                string key = String.Empty;
                while (true)
                {
                    // Each key that is not empty is followed by its value, and the pair is stored
                    // through SetMessageText.
                    persist.Serialize("Key", ref key);
                    if (key == null || key.Length == 0)
                    {
                        return;
                    }
                    persist.Serialize("Value", ref value);
                    SetMessageText(key, value);
                }
            }
        }

        void SerializePalette(bool saving, IPersistBase persist, bool reduced)
        {
            string name = null;

            // Reduced mode stores only the palette name, and a save skips the entry altogether
            // when the name is Default.
            if (reduced)
            {
                name = colorPalette.Name;
                if (!saving || name != "Default")
                {
                    persist.Serialize("Palette", ref name);
                    if (!saving)
                    {
                        // A missing name falls back to Default, so a Palette is always built.
                        if (name == null)
                        {
                            name = "Default";
                        }
                        colorPalette = new DravoTec.NetIEClient.Internal.Palette(name);
                    }
                }
            }
            else
            {
                // Full mode reads into a fresh Palette on load, so no earlier palette state
                // carries over.
                if (!saving)
                {
                    colorPalette = new DravoTec.NetIEClient.Internal.Palette();
                }
                colorPalette = (DravoTec.NetIEClient.Internal.Palette)persist.Serialize("Palette", colorPalette, null);
            }
        }

        void SerializeExtensions(bool saving, IPersistBase persist, bool reuse)
        {
            System.EventHandler previous = null;
            bool hooked = false;

            // Saving writes the collection and returns without touching the delegate.
            if (saving)
            {
                persist.Serialize("Extensions", extensions, "ExtensionCollection");
                return;
            }

            // When reusing, persist's object-creation delegate is sent to
            // extensions.OnCreateSerializedObject for this read, and the previous delegate is kept
            // on the collection and restored afterward.
            if (reuse && extensions != null)
            {
                previous = persist.CreateObjectDelegate;
                hooked = true;
                extensions.CreateObjectDelegate = previous;
                persist.CreateObjectDelegate = new EventHandler(extensions.OnCreateSerializedObject);
            }
            else
            {
                // Without reuse, the Extensions layout flag is applied before the collection is
                // read.
                ApplyChartFlags(LayoutFlags.Extensions);
            }

            extensions = (ExtensionCollection)persist.Serialize("Extensions", extensions, "ExtensionCollection");

            if (hooked)
            {
                persist.CreateObjectDelegate = previous;
            }
        }
    }
}
