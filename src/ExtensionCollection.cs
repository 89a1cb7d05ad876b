using System;

namespace DravoTec.NetIEClient
{
	using System.Collections;
	using System.ComponentModel;
	using System.Globalization;
	using System.Reflection;
	using System.Windows.Forms;

	using DravoTec.NetIEClient;
	using DravoTec.NetIEClient.Internal;

	using ObjFlags = DravoTec.NetIEClient.Internal.ObjFlags;
	using AmbientUtils = DravoTec.NetIEClient.Internal.AmbientUtils;
	using IAmbient = DravoTec.NetIEClient.Internal.IAmbient;





	/// <summary>
	///  Represents a collection of <see cref="IExtension"/>s.
	/// </summary>
	/// <remarks>
	///	<para>
	/// See the <see cref="DravoTec.NetIEClient.Extensions.Extension"/> documentation for a discussion of Extensions and how they can
	/// be customized and combined.</para>
	/// 	<para> There is an instance of ExtensionCollection in
	/// <see cref="DravoTec.NetIEClient.Chart"/> that holds all of
	/// Extensions in use for the chart currently. For specialized needs, one may be instantiated and
	/// used independently of the Chart.</para>
	/// </remarks>
	public sealed class ExtensionCollection : ICollection, Internal.IPersistable
	{
		private System.Collections.ArrayList[] mainLists;
		private Chart m_container;
		private Hashtable gpinfo;
		private EventHandler createObjectDelegate;

		/// <summary>
		/// Slot 0 is typeof(object), so every extension lands in list 0, the master list. The other
		/// slots are indexed by StepKind in InvokeMatchingMethods, so this order must match that
		/// enum.
		/// </summary>
		private static Type[] mains = new Type[] { typeof(object), typeof(IPaintX), typeof(IMouseX), typeof(IKeyboardX), typeof(IDataX) };

		#region Constructors ................

		/// <summary>
		/// <para>Constructs an empty instance of <see cref="DravoTec.NetIEClient.ExtensionCollection"/></para>
		/// </summary>
		public ExtensionCollection()
		{
			// Lists 1 and up are created only when an extension implementing that interface
			// arrives. List 0 is created here so MainList is never null.
			mainLists = new System.Collections.ArrayList[mains.Length];
			mainLists[0] = new ArrayList();
		}

		/// <summary>
		/// <para>Constructs an instance of <see cref="DravoTec.NetIEClient.ExtensionCollection"/></para>
		/// </summary>
		internal ExtensionCollection(Chart container) : this()
		{
			m_container = container;
		}

		#endregion



		#region Serialization ................

		void DravoTec.NetIEClient.Internal.IPersistable.Serialize(bool bIsSaving, IPersistBase persist)
		{
			int count = 0;
			int i;
			if(bIsSaving)
			{
				// Count is written first and the items go as Item0..ItemN-1. Loading reads Count
				// back and expects the same names, so both branches must keep this order.
				count = MainList.Count;
				persist.Serialize("Count", ref count, 0);
				i = 0;
				foreach(object obj in MainList)
				{
					persist.Serialize("Item" + i.ToString(persist.Culture), obj, null, ObjFlags.EditableContent);
					++i;
				}
			}
			else
			{
				persist.Serialize("Count", ref count, 0);
				for(i = 0; i < count; ++i)
				{
					object obj = persist.Serialize("Item" + i.ToString(persist.Culture), null, null, ObjFlags.EditableContent);
					RestoreExtension(obj);
				}
			}
		}

		#endregion



		#region private Registering ..

		/// <summary>
		/// Replaces registered items of the same type with the extension, or attaches it when none is found.
		/// </summary>
		private void RestoreExtension(object extension)
		{
			bool found = false;
			Type type;
			for (int i=0; i<mains.Length; ++i){
				type = mains[i];
				if (type.IsInstanceOfType(extension) && mainLists[i] != null){
					ArrayList list = mainLists[i];
					for (int j=0; j<list.Count; ++j){
						// An existing entry is replaced when the incoming extension is of that
						// entry's type or derived from it, so a restored object takes over its
						// default's slot.
						if (list[j] != null && list[j].GetType().IsInstanceOfType(extension)){
							list[j] = extension;
							found = true;
						}
					}
				}
			}

			// With no match, the extension is registered without a container, so Attach and
			// command initialisation are skipped here.
			if (!found)
				AttachExtension((IContainerX)null, extension);
		}

		/// <summary>
		/// Removes the extension from every list it is registered in.
		/// </summary>
		private void UnregisterExtension(object extension)
		{
			Type type;
			for (int i=0; i<mains.Length; ++i){
				type = mains[i];
				if (type.IsInstanceOfType(extension)){
					if (mainLists[i] != null)
						mainLists[i].Remove(extension);
				}
			}
		}

		/// <summary>
		/// Removes the gallery entries contributed by the extension.
		/// </summary>
		private void RemoveGalleryEntries(object extension)
		{
			// Only IGalleryType extensions own gallery keys. The slot entry and the chart's
			// sub-command for that key are removed together.
			IGalleryType gallery = extension as IGalleryType;
			if (gallery != null && gpinfo != null)
			{
				ArrayList keys = new ArrayList();
				foreach (DictionaryEntry de in gpinfo)
					if (((ExtensionSlot)de.Value).GalleryType == gallery)
						keys.Add(de.Key);
				foreach (int key in keys)
				{
					gpinfo.Remove(key);
					if (m_container != null)
						GalleryCommandHelper.RemoveGallerySubCommand(m_container, key);
				}
			}
		}

		#endregion



		#region iml - IEnumerable

		IEnumerator IEnumerable.GetEnumerator()
		{
			return MainList.GetEnumerator();
		}
#endregion


#region Attach/Detach . . .

		/// <summary>
		/// <para>Attaches and Registers an extension that has been added.</para>
		/// </summary>
		internal int InsertExtension(object ext)
		{
			return AttachExtension((IContainerX)m_container, ext);
		}




        internal void ClearEntries(bool bAlsoDetach)
        {
            // SetOwner(null) sets m_container to null. It is saved here and put back below so the
            // collection stays bound to its chart after clearing.
            Chart c = m_container;

            if (bAlsoDetach)
            {
                // Only one extension can be the chart's current gallery type, so stop after the
                // first one that restores the default.
                foreach (object e in MainList)
                    if (RestoreDefaultGallery(e, m_container))
                        break;

                SetOwner(null);
            }

            // Start at 1: the per-interface lists are dropped and rebuilt lazily. List 0 is only
            // cleared, because MainList must never be null.
            for (int i = 1; i < mainLists.Length; ++i)
            {
                if (mainLists[i] != null)
                {
                    mainLists[i].Clear();
                    mainLists[i] = null;
                }
            }

            mainLists[0].Clear();

            if (bAlsoDetach)
                m_container = c;
        }



		private static bool HasIRequiresNoDesignTimeSerialization(IExtensionX extension)
		{
			return ((extension.ExtensionInfo.Flags & ExtensionInfo.Flag.NoDesignTimeSerializeSeries) != 0);
		}


		private void MarkExtensionForCreation(IExtensionX x)
		{
			if (HasIRequiresNoDesignTimeSerialization(x))
				m_container.InternalFlag |= ImageFlags.Option17;
		}



		private void UpdateSerializeFlag()
		{
			if (m_container == null)
				return;

			// Clear the flag first, then set it again only if a remaining extension still carries
			// NoDesignTimeSerializeSeries. This way removing the last such extension drops it.
			m_container.InternalFlag &= ~ImageFlags.Option17;

			foreach (object e in MainList)
			{
				IExtensionX x = e as IExtensionX;
				if (x != null && HasIRequiresNoDesignTimeSerialization(x))
				{
					m_container.InternalFlag |= ImageFlags.Option17;
					return;
				}
			}
		}

		#endregion


		internal void InitializeAllCommands(CommandCollection coll)
		{
			ICommandCollection cc=coll;
			// Initialising commands must not mark the collection dirty. The previous IgnoreDirty
			// value is restored rather than forced to false, so nested callers keep their setting.
			bool b = cc.IgnoreDirty;
			cc.IgnoreDirty = true;
			foreach (object x in MainList) {
				IExtensionX y = x as IExtensionX;
				if (y!=null)
					y.InitializeCommands(coll);
			}
			cc.IgnoreDirty = b;
		}


		private ArrayList MainList
		{
			get
			{
				return mainLists[0];
			}
		}


		#region Tools


		/// <summary>
		///  Gets the count of extensions in the collection.
		/// </summary>
		/// <remarks>
		///  This is the same property required by the <see cref="ICollection"/> interface.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Count
		{
			get
			{
				return MainList.Count;
			}
		}

		#endregion


		#region IList iml

		
		/// <summary>
		/// Adds extensions.
		/// </summary>
		/// <param name="obj">The Extension to add.</param>
		public void Add(object obj)
		{
			AttachExtension((IContainerX)m_container, obj);
		}





		/// <summary>
		/// Removes extensions.
		/// </summary>
		/// <param name="obj">The Extension to remove.</param>
		public void Remove(object obj)
		{
			UnregisterExtension(obj);
			// The chart is switched back to Lines before the extension is detached, so AllSeries
			// never keeps a gallery type whose extension is gone.
			RestoreDefaultGallery(obj, m_container);
			IExtensionX ext = obj as IExtensionX;
			if (ext != null)
			{
				ext.Attach(null);
				UpdateSerializeFlag();
			}

			RemoveGalleryEntries(obj);
		}

		

		/// <summary>
		/// Gets the extension at the specified index.
		/// </summary>
		public object this[int n]
		{
			get
			{
				ArrayList al = MainList;
				// An index at or past Count returns null instead of throwing.
				return (n < al.Count) ? al[n] : null;
			}
		}

		/// <summary>
		/// Finds an extension that is an instance of a particular type.
		/// </summary>
		/// <param name="type">The type of extension to look for.</param>
		/// <returns>The first extension that matches the type or null.</returns>
		public object Find(Type type)
		{
			object found;
			ArrayList memList = MainList;
			foreach (object tmp in memList)
				if (type.IsInstanceOfType(tmp))
				{
					found = tmp;
					return found;
				}

			return null;
		}


		/// <summary>
		/// Returns the first extension with a matching type name. Not the full type, just the type name.
		/// </summary>
		/// <remarks> For example, like "LabelsAxis", matches the type DravoTec.NetIEClient.LabelsAxis.</remarks>
		/// <param name="name">The type name to match.</param>
		/// <returns>The found extension or null if there isn't one.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object FindByName(string name)
		{
			object found;
			ArrayList memList = MainList;
			foreach (object tmp in memList)
				if (tmp.GetType().Name == name)
				{
					found = tmp;
					return found;
				}

			return null;
		}
	

		/// <summary>
		/// Returns the index of an item.
		/// </summary>
		public int IndexOf(object extension)
		{
			return MainList.IndexOf(extension);
		}



		/// <summary>
		/// Clears the collection
		/// </summary>
		public void Clear()
		{
			ClearEntries(true);
		}

		#endregion


		#region ICollection iml

		/// <summary>
		///  Implements ICollection
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			MainList.CopyTo(array, index);
		}

		/// <summary>
		///  Implements ICollection
		/// </summary>
		object ICollection.SyncRoot
		{
			get
			{
				return MainList.SyncRoot;
			}
		}

		/// <summary>
		///  Implements ICollection
		/// </summary>
		bool ICollection.IsSynchronized
		{
			get
			{
				return MainList.IsSynchronized;
			}
		}
		#endregion




		#region Tools


		internal IGalleryType FindGalleryType(int n, out int nGalTypes)
		{
			nGalTypes = 0;
			if (gpinfo != null)
			{
				ExtensionSlot gpi = (ExtensionSlot)gpinfo[n];
				if (gpi != null)
				{
					nGalTypes = gpi.Index;
					return gpi.GalleryType;
				}
			}
			return null;
		}



		internal int FindKeyOf(IGalleryType gt, out int nGalTypes)
		{
			nGalTypes = 0;
			if (gpinfo != null)
				foreach (DictionaryEntry de in gpinfo)
				{
					ExtensionSlot gpi = (ExtensionSlot)de.Value;
					if (gpi.GalleryType == gt)
					{
						nGalTypes = gpi.Index;
						int i = (int)de.Key;

						return i;
					}
				}
			return 29482;
		}

		internal void RegisterGalleryType(int i, IGalleryType x, int nGalTypes)
		{
			if (gpinfo == null)
				gpinfo = new Hashtable();

			gpinfo[i] = new ExtensionSlot(x, nGalTypes);
		}

		#endregion



		#region Composition

		/// <summary>
		/// Adds an extension, registers it in the lists of the interfaces it implements,
		/// and attaches it to the container.
		/// </summary>
		internal int AttachExtension(IContainerX container, object obj)
		{
			if (m_container != null)
				AmbientUtils.SetAmbient(obj, m_container);

			IGalleryType g = obj as IGalleryType;
			IExtensionX x = obj as IExtensionX;

			if (g != null)
			{
				// Re-adding a gallery type whose exact type is already present replaces it in
				// place. The position in list 0 is kept, and the gallery slots are repointed
				// instead of new ones being added.
				for (int i = 0; i < mainLists[0].Count; ++i)
				{
					object existing = mainLists[0][i];
					if (existing.GetType() == obj.GetType())
					{
						if (obj != existing)
						{
							mainLists[0][i] = obj;
							for (int k = 1; k < mainLists.Length; ++k)
							{
								if (mainLists[k] == null)
									continue;
								int idx = mainLists[k].IndexOf(existing);
								if (idx >= 0)
									mainLists[k][idx] = obj;
							}
							IExtensionX oldX = existing as IExtensionX;
							if (oldX != null)
								oldX.Attach(null);
							if (x != null && container != null)
							{
								x.Attach(container);
								MarkExtensionForCreation(x);
							}
						}

						if (gpinfo == null)
							return 0;

						int n;
						// FindKeyOf may find any of the slots; taking off its index gives the first key.
						int key = FindKeyOf(existing as IGalleryType, out n) - n;
						int extN = (int)g.GetAttr(0, GalleryAttribute.NumTypes, 0, null);
						// A gallery type owns NumTypes consecutive keys starting at key. For
						// example, key 40 with NumTypes 3 repoints slots 40, 41 and 42.
						for (int j = 0; j < extN; ++j)
						{
							ExtensionSlot slot = (ExtensionSlot)gpinfo[key + j];
							slot.GalleryType = g;
						}
						return key;
					}
				}

				// When the object is also an IExtensionX, the loop below adds it to list 0 through
				// typeof(object). Adding it here as well would list it twice.
				if (x == null)
					mainLists[0].Add(g);

				if (m_container != null)
					GalleryCommandHelper.AddGalleryCommands(m_container, g);
			}

			if (x != null)
			{
				GalleryCommandHelper.EnsureCommandUI();

				// Register in every list whose interface the extension implements
				for (int i = 0; i < mains.Length; ++i)
				{
					if (mains[i].IsInstanceOfType(x))
					{
						if (mainLists[i] == null)
							mainLists[i] = new ArrayList();
						mainLists[i].Add(x);
					}
				}

				if (container != null)
				{
					x.Attach(container);
					MarkExtensionForCreation(x);

					// Commands are initialised only when the chart keeps its own command
					// collection, and without marking it dirty.
					if (m_container.ShouldSerializeCommands())
					{
						ICommandCollection commands = m_container.Commands;
						bool b = commands.IgnoreDirty;
						commands.IgnoreDirty = true;
						x.InitializeCommands(m_container.Commands);
						commands.IgnoreDirty = b;
					}
				}
			}

			IAmbient ambient = m_container;
			if (ambient != null && ambient.DesignMode)
				TypeDescriptor.Refresh(m_container);

			return 0;
		}

		#endregion

		internal bool InvokeMatchingMethods(StepKind topIdx, Enum what, params object[] parms)
		{
			int listIdx = (int)topIdx;
			if (mainLists[listIdx] != null)
				foreach(object x in mainLists[listIdx])
				{
					// The method is looked up by the enum value's name on the interface for that
					// list. It must return bool, because the result is cast. The first extension
					// that returns true stops the walk.
					MethodInfo m = mains[listIdx].GetMethod(what.ToString());
					if ((m != null) && (bool)m.Invoke(x, BindingFlags.Default, null, parms, CultureInfo.InvariantCulture))
						return true;
				}

			return false;
		}



        internal void SetOwner(Chart c)
        {
            if (c != null)
            {
                m_container = c;
                // Reserved command slots are reset before extensions initialise their commands
                // again.
                if (m_container.ShouldSerializeCommands())
                    ((ICommandCollection)m_container.Commands).ResetReserved();

                foreach (object o in MainList)
                {
                    IExtensionX x = o as IExtensionX;
                    if (x != null)
                    {
                        AmbientUtils.SetAmbient(o, c);
                        x.Attach(c);
                        MarkExtensionForCreation(x);
                    }
                }

                // Commands are initialised only after every extension is attached, so each one
                // sees the chart fully set up.
                if (m_container != null && m_container.ShouldSerializeCommands())
                    InitializeAllCommands(m_container.Commands);

                // Gallery commands are added last, once the extensions are attached to the new
                // chart.
                foreach (object e in MainList)
                {
                    IGalleryType gt = e as IGalleryType;
                    if (gt != null)
                        GalleryCommandHelper.AddGalleryCommands(c, gt);
                }
            }
            else
            {
                if (m_container != null && m_container.ShouldSerializeCommands())
                    ((ICommandCollection)m_container.Commands).ResetReserved();

                if (m_container != null && gpinfo != null)
                {
                    // Every gallery sub-command this collection registered is removed from the old
                    // chart. The table is then dropped, because its keys belong to that chart.
                    foreach (DictionaryEntry de in gpinfo)
                        GalleryCommandHelper.RemoveGallerySubCommand(m_container, (int)de.Key);
                    gpinfo = null;
                }

                // Extensions are detached in reverse order of addition.
                for (int i = MainList.Count - 1; i >= 0; --i)
                {
                    IExtensionX x = MainList[i] as IExtensionX;
                    if (x != null)
                        x.Attach(null);
                }

                UpdateSerializeFlag();
                m_container = null;
            }
        }



		private static bool RestoreDefaultGallery(object obj, Chart c)
		{
			IGalleryTypeEx x = obj as IGalleryTypeEx;
			if (x == null || c == null)
				return false;

			GlobalAttributes attrs = c.AllSeries;
			if (attrs.GalleryTypeEx == x)
			{
				Gallery g = Gallery.Lines;
				attrs.ApplyGalleryType(g, (int)g, attrs.GetGalleryType(g), null, false);
				return true;
			}
			return false;
		}


#region CreateObject



		internal void OnCreateSerializedObject(object sender, EventArgs e)
		{
            CreateSerializedObjectEventArgs co = (CreateSerializedObjectEventArgs)(object)e;
            foreach (object o in MainList)
            {
                // Only components are handed back, and the match is on the full type name string
                // rather than type identity. If none matches, creation passes on to the chained
                // delegate.
                if ((o is System.ComponentModel.IComponent) &&
                    (o.GetType().ToString() == co.Type.ToString()))
                {
                    co.Object = o;
                    return;
                }
            }

            if (createObjectDelegate != null)
                createObjectDelegate(sender, e);
		}


		internal EventHandler CreateObjectDelegate
		{
			get{ return createObjectDelegate; }
			set{ createObjectDelegate = value; }
		}
#endregion


		/// <summary>
		/// Maps a gallery key to the gallery type that owns it. Index is the count passed as
		/// nGalTypes when it was registered.
		/// </summary>
		internal sealed class ExtensionSlot
		{
			internal IGalleryType GalleryType;
			internal int Index;

			public ExtensionSlot(IGalleryType galleryType, int index)
			{
				this.GalleryType = galleryType;
				this.Index = index;
			}
		}
	}
}
