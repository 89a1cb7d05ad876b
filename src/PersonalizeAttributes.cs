/*
 * Holds personalization settings for a Chart: a key name, a word of option bits and an optional
 * in-memory snapshot of the chart. Save and Load either write or read the chart's binary template
 * in a per-user, per-domain isolated storage file named from the key, or, when Bit3 is set, open a
 * postback URL in the host instead. SetAsDefault exports the chart into the snapshot and
 * RestoreDefault imports it back and discards it, so CanRestore holds only between those calls.
 * These methods dereference the owner, so it must be set through the constructor or AttachChart
 * first.
 */
namespace DravoTec.NetIEClient
{
  using System;
  using System.ComponentModel;
  using DravoTec.NetIEClient.Internal;
  using System.IO;
  using System.IO.IsolatedStorage;
  using System.Globalization;

  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class PersonalizeAttributes :
    IPersistable,
    IDisposable
  {
    private const char cSavedPrefix = 'S';
    private const char cAutoPrefix = 'L';

    private Chart m_owner;
    private string m_key;
    private OptionFlags m_flags;
    /// <summary>
    /// Non-null only after SetAsDefault and until RestoreDefault, which is exactly what CanRestore
    /// reports.
    /// </summary>
    private Stream m_snapshot;
    /// <summary>
    /// In this class it is only read and written by Serialize and cleared by RestoreDefault.
    /// </summary>
    private string m_snapshotHash;

    public PersonalizeAttributes() {
      // Combined is also the default passed when the whole flag word is serialized, so a fresh
      // instance matches what full storage omits.
      m_flags = OptionFlags.Combined;
    }

    internal PersonalizeAttributes(Chart owner)
      : this() {
      m_owner = owner;
    }

    void IPersistable.Serialize(bool isStoring, IPersistBase storage) {
      storage.Serialize("Name", ref m_key);
      // Light storage writes each option as a named boolean whose default matches the property's
      // DefaultValue; Bit3 has no entry here, so it keeps whatever value it already has.
      if ((storage.Flags & PersFlags.LightStorage) != PersFlags.None) {
        SerializeFlag(storage, "AutoLoad", OptionFlags.Bit0, false);
        SerializeFlag(storage, "AutoSave", OptionFlags.Bit1, false);
        SerializeFlag(storage, "EnableRestore", OptionFlags.Bit2, true);
        SerializeFlag(storage, "Enabled", OptionFlags.Bit4, true);
      } else {
        // Full storage keeps the entire flag word, including Bit3, which has no public property.
        m_flags = (OptionFlags)storage.Serialize(null, m_flags, OptionFlags.Combined);
        storage.Serialize(null, ref m_snapshotHash);
      }
    }

    public void Dispose() {
      if (m_snapshot != null)
        m_snapshot.Close();
    }

    /// <summary>
    /// The current bit is passed in, so when storing it is written back unchanged; when loading,
    /// the stored value, or the default if absent, replaces it.
    /// </summary>
    private void SerializeFlag(IPersistBase storage, string name, OptionFlags flag, bool defaultValue) {
      bool value = (m_flags & flag) != 0;
      storage.Serialize(name, ref value, defaultValue);
      SetFlag(flag, value);
    }

    internal OptionFlags Flags {
      get {
        return m_flags;
      }

      set {
        m_flags = value;
      }
    }

    private void SetFlag(OptionFlags flag, bool value) {
      if (value)
        m_flags |= flag;
      else
        m_flags = m_flags & ~flag;
    }

    /// <summary>
    /// Example: key "/charts/sales" drops its single leading slash and becomes "charts.sales.chf";
    /// a null or empty key falls back to the owner's UniqueID.
    /// </summary>
    private string GetFileName() {
      string urlName;
      if (!String.IsNullOrEmpty(urlName = m_key)) {
        if (urlName[0] == '/')
          urlName = urlName.Substring(1);
      } else
        urlName = m_owner.UniqueID;
      urlName = urlName.Replace("/", ".");
      return urlName + ".chf";
    }

    internal void AttachChart(Chart owner) {
      m_owner = owner;
    }

    public override string ToString() {
      return "Personalization Attributes";
    }

    [
    EldevexDescription("PersonalizeAttributes.Name"),
    DefaultValue((string)null),
    NotifyParentProperty(true)
    ]
    public string Name {
      get {
        return m_key;
      }
      set {
        m_key = value;
      }
    }

    [
    EldevexDescription("PersonalizeAttributes.AutoLoad"),
    DefaultValue(false),
    NotifyParentProperty(true)
    ]
    public bool AutoLoad {
      get {
        return (m_flags & OptionFlags.Bit0) != 0;
      }
      set {
        SetFlag(OptionFlags.Bit0, value);
      }
    }

    [
    EldevexDescription("PersonalizeAttributes.AutoSave"),
    DefaultValue(false),
    NotifyParentProperty(true)
    ]
    public bool AutoSave {
      get {
        return (m_flags & OptionFlags.Bit1) != 0;
      }
      set {
        SetFlag(OptionFlags.Bit1, value);
      }
    }

    [
    EldevexDescription("PersonalizeAttributes.EnableRestore"),
    DefaultValue(true),
    NotifyParentProperty(true)
    ]
    public bool EnableRestore {
      get {
        return (m_flags & OptionFlags.Bit2) != 0;
      }
      set {
        SetFlag(OptionFlags.Bit2, value);
      }
    }

    [Browsable(false)]
    public bool CanRestore {
      get {
        return m_snapshot != null;
      }
    }

    [
    EldevexDescription("PersonalizeAttributes.Enabled"),
    DefaultValue(true),
    NotifyParentProperty(true)
    ]
    public bool Enabled {
      get {
        return (m_flags & OptionFlags.Bit4) != 0;
      }
      set {
        SetFlag(OptionFlags.Bit4, value);
      }
    }

    public void RestoreDefault() {
      if (!CanRestore)
        return;
      // Export left the position at the end, so the stream is rewound before it is imported.
      m_snapshot.Position = 0L;
      m_owner.Import(FileFormat.BinaryTemplate, m_snapshot);
      m_owner.ClearPendingFlag();
      // Closing and dropping the snapshot makes restore a one-shot operation until SetAsDefault is
      // called again.
      m_snapshot.Close();
      m_snapshot = null;
      m_snapshotHash = null;
    }

    public void SetAsDefault() {
      // An existing snapshot stream is rewound and reused rather than replaced.
      if (m_snapshot != null)
        m_snapshot.Position = 0L;
      else
        m_snapshot = new MemoryStream();
      m_owner.Export(FileFormat.BinaryTemplate, m_snapshot);
      m_owner.ClearPendingFlag();
      m_owner.RequestRepaint(RepaintFlags.Update);
    }

    public bool Save() {
      // With Bit3 clear, the chart goes to isolated storage; otherwise the request is handed to
      // the server through a postback.
      if ((m_flags & OptionFlags.Bit3) == 0) {
        IsolatedStorageFile store;
        try {
          // Without a store nothing can be written, so Save reports false.
          store = IsolatedStorageFile.GetUserStoreForDomain();
        } catch (IsolatedStorageException) {
          return false;
        }
        string urlName = GetFileName();
        try {
          // The old file is removed first because FileMode.CreateNew fails when the file already
          // exists; a delete failure, such as no file yet, is ignored.
          store.DeleteFile(urlName);
        } catch (IsolatedStorageException) {
        }
        bool retVal = true;
        try {
          using (Stream stream = new IsolatedStorageFileStream(urlName, FileMode.CreateNew, store)) {
            m_owner.Export(FileFormat.BinaryTemplate, stream);
          }
        } catch (IsolatedStorageException) {
          retVal = false;
        }
        store.Close();
        return retVal;
      } else {
        // The postback branch returns true as soon as the URL is opened; it does not wait for any
        // result.
        string event_target = GetPostBackAction(PersonalizeAction.Save);
        string url = m_owner.GetPostBackUrl(event_target, true);
        m_owner.OpenUrlInHost(url, null);
        return true;
      }
    }

    public bool Load() {
      if ((m_flags & OptionFlags.Bit3) == 0) {
        IsolatedStorageFile store;
        try {
          store = IsolatedStorageFile.GetUserStoreForDomain();
        } catch (IsolatedStorageException) {
          return false;
        }
        bool retVal = true;
        try {
          using (Stream stream = new IsolatedStorageFileStream(GetFileName(), FileMode.Open, store)) {
            // The flags are captured before Import and written back after it, so whatever the
            // import does to m_flags, the options in effect before Load remain.
            OptionFlags flags = m_flags;
            m_owner.Import(FileFormat.BinaryTemplate, stream);
            m_flags = flags;
            stream.Close();
          }
        } catch (IsolatedStorageException) {
          retVal = false;
        } catch (FileNotFoundException) {
          retVal = false;
        }
        store.Close();
        return retVal;
      } else {
        string event_target = GetPostBackAction(PersonalizeAction.Load);
        string url = m_owner.GetPostBackUrl(event_target, true);
        m_owner.OpenUrlInHost(url, null);
        return true;
      }
    }

    private static string GetPostBackAction(PersonalizeAction action) {
      switch (action) {
        case PersonalizeAction.Save:
          // Save produces "P:S" and Load produces "P:L"; any other action yields null.
          return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", 'P', cSavedPrefix);
        case PersonalizeAction.Load:
          return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", 'P', cAutoPrefix);
      }
      return null;
    }
  }
}
