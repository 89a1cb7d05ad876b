/*
 * Turns an encoded license key into license fields and then into a runtime state. A key arrives
 * through the first constructor, SetKey or LoadFromStream. ParseLicenseData gets a base64 payload
 * from LicenseHelper and reads only the fields whose bits are set in the mask read from that
 * payload, then calls ResolveState to pick the message, the link restriction and the final
 * runtimeFlags from the dates. enabledFeatures records what the key holds and what has been
 * decided, while runtimeFlags ends at zero on success or holds a status value otherwise. A static
 * session flag and counter, shared by every instance, control how often CloneWithChecks marks a
 * license as validated.
 */
namespace DravoTec.NetIEClient.Internal
{
	using System;
	using System.IO;
	using System.Data;
	using System.Text;
	using System.Reflection;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;
	using System.Globalization;
	using System.Security;
	using System.Security.Cryptography;

	using DravoTec.NetIEClient;

	/// <summary>
	/// License object to validate and store protected products' licenses.
	/// </summary>
	internal sealed class RuntimeLicense : License, ILicense
	{
		#region Fields
		internal const string KeyText = "a1878e2052c08dce";  // Key
		private const int WarningDays = 6;  // Warning days
		/// <summary>
		/// ResolveState enforces the trial window only when every bit of this mask is present in
		/// enabledFeatures, and ParseLicenseData sets all of them for trial license files.
		/// </summary>
		private const LocaleOptions TrialFeatures = (LocaleOptions) 5;
		/// <summary>
		/// Set at the end of every complete parse and cleared first thing in ResolveState.
		/// </summary>
		private const LocaleOptions ExpiryPendingFlag = (LocaleOptions) 0x02000000;
		/// <summary>
		/// Set at the end of parsing; ResolveState clears it unless linkFlags keeps it for the
		/// current expired or unexpired state.
		/// </summary>
		private const LocaleOptions LinkRestrictedFlag = (LocaleOptions) 0x10000000;
		/// <summary>
		/// Static, so one session state covers all instances; ShouldCheckUsage reads it and resets
		/// it.
		/// </summary>
		private static bool sessionActive = false;
		private Type licensedType;  // DLL type
		private string licenseKey;  // License key
		private LocaleOptions enabledFeatures;  // Flags
		private LocaleOptions runtimeFlags;  // Runtime flags
		private DateTime startDate;  // License start date
		private int serialNumber;  // Serial number
		/// <summary>
		/// Starts at 30, then becomes the key's value, 0 when the key has none, or 60 for trial
		/// files; ILicense.Expired and DaysRemaining also measure from it.
		/// </summary>
		private int trialDays;  // Remaining days
		/// <summary>
		/// Zero or negative means IsExpired always returns false, and -1 also makes IsAllowedHost
		/// return false.
		/// </summary>
		private int expirationDays;  // Expiration days
		private char primaryCode;  // Station ID
		private char secondaryCode;  // Level
		private string message;
		/// <summary>
		/// Ascending keeps the link restriction while unexpired and Descending keeps it once
		/// expired.
		/// </summary>
		private SortOrder linkFlags;  // Link flags
		private string licenseMessage;
		private string expiredMessage;
		private string ownerText;
		private string extraData;
		private string reservedText;
		private static int usageCounter;
		private string callerToken;  // Caller product name
		private string callerAppToken;  // Caller executable name
		#endregion

		#region Constructors
		/// <summary>
		/// The chained constructor runs first, so flags are added to the default Option23 and
		/// parsing starts from the default codes.
		/// </summary>
		public RuntimeLicense(Type type, string key, bool force, LocaleOptions flags)
			: this(type)
		{
			this.licenseKey = key;

			if(flags != 0)
			{
				this.runtimeFlags |= flags;
			}

			this.ParseLicenseData(force, null);
		}

		/// <summary>
		/// These defaults stay in place whenever a parse returns early for a null or rejected key.
		/// </summary>
		public RuntimeLicense(Type type)
		{
			this.licensedType = type;
			this.runtimeFlags = LocaleOptions.Option23;

			this.trialDays = 30;
			this.primaryCode = 'T';  // Station ID
			this.secondaryCode = 'T';  // Level
			this.linkFlags = SortOrder.Custom;  // Link flags
		}
		#endregion

		#region Methods
		/// <summary>
		/// Skips header lines up to the first empty line and treats everything after it as the key,
		/// so "Header", "", "KEY" sets the key to "KEY".
		/// </summary>
		public void LoadFromStream(Stream stream)
		{
			StreamReader reader = new StreamReader(stream);
			string line;
			bool failed = true;

			try
			{
				do
				{
					line = reader.ReadLine();
				} while(line != null && line.Length != 0);

				// A null line means the stream ended before any blank separator, so the existing
				// key is kept; an exception while reading also leaves failed true.
				failed = (line == null);
			}
			catch
			{
			}

			if(!failed)
			{
				this.SetKey(reader.ReadToEnd());
			}

			// Closing the reader also closes the stream that was passed in.
			reader.Close();
		}

		public void SetKey(string key)
		{
			this.licenseKey = key;

			this.ParseLicenseData(false, null);
		}
		#endregion

		#region Overridden Properties
		public override string LicenseKey
		{
			get
			{
				return this.licenseKey;
			}
		}
		#endregion

		#region Overridden Methods
		public override void Dispose()
		{
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// With licenseData given, that text is verified against the key; otherwise the license
		/// file for licensedType is looked up. Every early return leaves the fields from before,
		/// except the three reset below.
		/// </summary>
		internal void ParseLicenseData(bool force, string licenseData)
		{
			string encoded;
			bool isTrial = false;
			byte[] data;
			MemoryStream stream;
			BinaryReader reader;
			LocaleOptions previousFeatures;
			string text;

			this.reservedText = null;
			this.callerToken = null;
			this.callerAppToken = null;
			// Set before any early return, so even a null or rejected key leaves these default
			// bits.
			this.enabledFeatures |= LocaleOptions.Option23;
			this.runtimeFlags |= LocaleOptions.Option24;

			if(this.licenseKey == null)
			{
				return;
			}

			if(licenseData != null)
			{
				if(!LicenseHelper.TryVerifyLicense(licenseData, this.licenseKey, out encoded, ref this.runtimeFlags))
				{
					return;
				}
			}
			else if(!LicenseHelper.TryGetLicenseFile(this.licensedType, this.licenseKey, out encoded, out isTrial, ref this.runtimeFlags))
			{
				return;
			}

			try
			{
				data = Convert.FromBase64String(encoded);
			}
			catch
			{
				return;
			}

			stream = new MemoryStream(data, false);
			reader = new BinaryReader(stream);

			// Reads must follow the payload layout exactly: each present bit consumes its value
			// even when it is discarded, so removing or reordering a read shifts every later
			// field.
			reader.ReadInt32();
			previousFeatures = this.enabledFeatures;
			// ORed in, so bits from earlier parses or from SetEnabledFeatures stay set.
			this.enabledFeatures |= (LocaleOptions) reader.ReadInt32();

			if((this.enabledFeatures & LocaleOptions.Option22) != 0)
			{
				reader.ReadDouble();
				reader.ReadInt32();
				reader.ReadString();

				// A count above 1 stops parsing with runtimeFlags exactly Option22 and never
				// reaches ResolveState.
				if(reader.ReadInt32() > 1)
				{
					this.runtimeFlags = LocaleOptions.Option22;

					return;
				}

				// Replaces the first mask read from the payload with a second one, keeping only
				// the bits that were present before this parse.
				this.enabledFeatures = previousFeatures | (LocaleOptions) reader.ReadInt32();
			}

			if((this.enabledFeatures & LocaleOptions.Option21) != 0)
			{
				// The payload supplies the runtime state directly, and no further fields are read.
				this.runtimeFlags = (LocaleOptions) reader.ReadInt32();

				return;
			}

			// date
			if((this.enabledFeatures & LocaleOptions.Option1) != 0)
			{
				this.startDate = DateConverter.ToDateTime(reader.ReadDouble());
			}

			// serial number
			if((this.enabledFeatures & LocaleOptions.Option2) != 0)
			{
				this.serialNumber = reader.ReadInt32();
			}

			// friendly days
			if((this.enabledFeatures & LocaleOptions.Option3) != 0)
			{
				this.trialDays = reader.ReadInt32();
			}
			else
			{
				// Without this field trialDays is 0, so ILicense.Trial reports false.
				this.trialDays = 0;
			}

			// Read only to move the reader past the value.
			if((this.enabledFeatures & LocaleOptions.Option4) != 0)
			{
				reader.ReadInt32();
			}

			if((this.enabledFeatures & LocaleOptions.Option5) != 0)
			{
				this.ownerText = reader.ReadString();
			}

			if((this.enabledFeatures & LocaleOptions.Option6) != 0)
			{
				reader.ReadString();
			}

			if((this.enabledFeatures & LocaleOptions.Option7) != 0)
			{
				this.extraData = reader.ReadString();
			}

			// Option10 is read before Option9, and Option18 and Option8 come after Option11,
			// because the order follows the payload and not the bit numbers.
			if((this.enabledFeatures & LocaleOptions.Option10) != 0)
			{
				reader.ReadInt32();
			}

			if((this.enabledFeatures & LocaleOptions.Option9) != 0)
			{
				text = reader.ReadString();

				// A null or empty string keeps the default 'T'.
				if(text != null && text.Length > 0)
				{
					this.primaryCode = text[0];
				}
			}

			if((this.enabledFeatures & LocaleOptions.Option11) != 0)
			{
				this.expirationDays = reader.ReadInt32();
			}
			else
			{
				this.expirationDays = 0;
			}

			if((this.enabledFeatures & LocaleOptions.Option18) != 0)
			{
				reader.ReadString();
				reader.ReadInt32();
			}

			if((this.enabledFeatures & LocaleOptions.Option8) != 0)
			{
				reader.ReadString();
			}

			if((this.enabledFeatures & LocaleOptions.Option13) != 0)
			{
				text = reader.ReadString();

				if(text != null && text.Length > 0)
				{
					this.secondaryCode = text[0];
				}
			}

			if((this.enabledFeatures & LocaleOptions.Option12) != 0)
			{
				this.reservedText = reader.ReadString();
			}

			if((this.enabledFeatures & LocaleOptions.Option14) != 0)
			{
				reader.ReadString();
			}

			if((this.enabledFeatures & LocaleOptions.Option15) != 0)
			{
				this.linkFlags = (SortOrder) reader.ReadInt32();
			}
			else
			{
				// With no link flags, ResolveState clears the link restriction in both the expired
				// and unexpired cases.
				this.linkFlags = SortOrder.None;
			}

			if((this.enabledFeatures & LocaleOptions.Option16) != 0)
			{
				this.licenseMessage = reader.ReadString();
			}

			if((this.enabledFeatures & LocaleOptions.Option17) != 0)
			{
				this.expiredMessage = reader.ReadString();
			}

			if(isTrial)
			{
				// A trial file overrides any day count in the key and turns on trial enforcement
				// from startDate.
				this.trialDays = 60;
				this.enabledFeatures |= TrialFeatures;
			}

			// Cleared here so that ResolveState alone decides the final state.
			this.runtimeFlags = 0;
			this.enabledFeatures |= ExpiryPendingFlag | LinkRestrictedFlag;

			reader.Close();
			stream.Close();

			// Both return null when the key carries no extra data.
			this.callerToken = this.GetExtraValue("caller");
			this.callerAppToken = this.GetExtraValue("callerApp");

			this.ResolveState();
		}

		internal void ResolveState()
		{
			bool expired;

			// Continues only when enabledFeatures already has Option24, which comes from the key's
			// mask, from SetEnabledFeatures or from an earlier successful run; otherwise both
			// pending flags stay set.
			if((this.enabledFeatures & LocaleOptions.Option24) == 0)
			{
				return;
			}

			this.enabledFeatures &= ~ExpiryPendingFlag;
			expired = this.IsExpired();

			if((this.enabledFeatures & LocaleOptions.Option16) != 0)
			{
				this.message = this.licenseMessage;
			}

			if(expired)
			{
				// Replaces any license message, and can be null when the key had no Option17
				// field.
				this.message = this.expiredMessage;

				if((this.linkFlags & SortOrder.Descending) == 0)
				{
					this.enabledFeatures &= ~LinkRestrictedFlag;
				}
			}
			else if((this.linkFlags & SortOrder.Ascending) == 0)
			{
				this.enabledFeatures &= ~LinkRestrictedFlag;
			}

			// For example, with trialDays 60 and now 61 days after startDate, runtimeFlags becomes
			// Option1 and Option24 is not set.
			if((this.enabledFeatures & TrialFeatures) == TrialFeatures && !this.IsWithinTrialPeriod(this.trialDays))
			{
				this.runtimeFlags = LocaleOptions.Option1;

				return;
			}

			// A license already marked by MarkValidated stops here with runtimeFlags Option27.
			if((this.enabledFeatures & LocaleOptions.Option27) != 0)
			{
				this.runtimeFlags = LocaleOptions.Option27;

				return;
			}

			this.enabledFeatures |= LocaleOptions.Option24;
			this.runtimeFlags = 0;
		}

		/// <summary>
		/// Both ends count as inside the window. A startDate in the future gives false, and so does
		/// an unread startDate, which is DateTime.MinValue, when days is positive.
		/// </summary>
		internal bool IsWithinTrialPeriod(int days)
		{
			DateTime y = DateTime.Now;

			return (y >= this.startDate && y <= this.startDate.AddDays(days));
		}

		internal bool IsExpired()
		{
			if(this.expirationDays <= 0)
			{
				return false;
			}
			else
			{
				return !this.IsWithinTrialPeriod(this.expirationDays);
			}
		}

		/// <summary>
		/// For "caller=abc;callerApp=def" and name "caller", x is 0 and y is 10, x moves to 7, and
		/// the result is "abc". A missing key gives null, an empty value gives "", and a missing
		/// ';' reads to the end.
		/// </summary>
		internal string GetExtraValue(string name)
		{
			int x;
			int y;

			if(this.extraData == null)
			{
				return null;
			}

			x = this.extraData.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}=", name));

			if(x == -1)
			{
				return null;
			}

			y = this.extraData.IndexOf(';', x);

			if(y == -1)
			{
				y = this.extraData.Length;
			}

			// '=' delimiter counts as 1 char
			x += name.Length + 1;

			return this.extraData.Substring(x, y - x);
		}
		#endregion

		/// <summary>
		/// Without forceCheck, only keys with Option20 reach the check on the assembly's CodeBase
		/// URI, whose IsLoopback value is the result.
		/// </summary>
		internal bool IsAllowedHost(bool forceCheck)
		{
			Assembly assembly;
			Uri location;

			if(this.expirationDays == -1)
			{
				return false;
			}

			if(!forceCheck && (this.enabledFeatures & LocaleOptions.Option20) == 0)
			{
				return true;
			}

			if((this.enabledFeatures & LocaleOptions.Option27) != 0)
			{
				return false;
			}

			assembly = this.GetType().Assembly;
			location = new Uri(assembly.CodeBase);

			return location.IsLoopback;
		}

		internal RuntimeLicense CloneLicense()
		{
			// A shallow copy that shares the string fields; the static session state is shared in
			// any case.
			return (RuntimeLicense) this.MemberwiseClone();
		}

		internal RuntimeLicense CloneWithChecks(bool clone, bool validate)
		{
			RuntimeLicense x;

			if(clone)
			{
				x = this.CloneLicense();
			}
			else
			{
				x = this;
			}

			// Because of short-circuiting, ShouldCheckUsage is called, and its counter advances,
			// only when validate is false.
			if(validate || this.ShouldCheckUsage())
			{
				x.MarkValidated();

				return x;
			}

			// Only runtimeFlags loses the bit; enabledFeatures keeps whatever it had.
			x.runtimeFlags &= ~LocaleOptions.Option27;

			return x;
		}

		internal bool IsRuntimeAllowed()
		{
			return (runtimeFlags & LocaleOptions.Option27) != 0;
		}

		/// <summary>
		/// With no active session every call returns true without counting. During a session, calls
		/// 1 to 4 return false and the 5th returns true and ends the session.
		/// </summary>
		internal bool ShouldCheckUsage()
		{
			if(sessionActive == false)
			{
				return true;
			}

			usageCounter++;

			if(usageCounter % 5 != 0)
			{
				return false;
			}

			sessionActive = false;

			return true;
		}

		internal void MarkValidated()
		{
			this.enabledFeatures |= LocaleOptions.Option27;
			this.runtimeFlags |= LocaleOptions.Option27;
		}

		internal void ClearValidated()
		{
			this.enabledFeatures &= ~LocaleOptions.Option27;
			this.runtimeFlags &= ~LocaleOptions.Option27;
		}

		#region Properties
		internal LocaleOptions GetRuntimeFlags()
		{
			return this.runtimeFlags;
		}

		internal void SetRuntimeFlags(LocaleOptions flags)
		{
			this.runtimeFlags = flags;
		}

		internal LocaleOptions GetEnabledFeatures()
		{
			return this.enabledFeatures;
		}

		internal void SetEnabledFeatures(LocaleOptions flags)
		{
			this.enabledFeatures = flags;
		}

		internal static bool GetSessionActive()
		{
			return sessionActive;
		}

		internal static void SetSessionActive(bool value)
		{
			sessionActive = value;
		}

		/// <summary>
		/// After this, ParseLicenseData only sets its default bits and returns.
		/// </summary>
		internal void ClearLicenseKey()
		{
			this.licenseKey = null;
		}

		internal char GetPrimaryCode()
		{
			return this.primaryCode;
		}

		internal char GetSecondaryCode()
		{
			return this.secondaryCode;
		}

		/// <summary>
		/// The key=value;… extra data of the key (caller, callerApp, DSU, DSN, extensions).
		/// </summary>
		internal string GetLicenseString()
		{
			return this.extraData;
		}

		/// <summary>
		/// The licence or expired message shown at the bottom of the chart, or null.
		/// </summary>
		internal string GetNagMessage()
		{
			return this.message;
		}
		#endregion

		#region ILicense support
		string ILicense.Extra
		{
			get
			{
				return this.extraData;
			}
		}

		bool ILicense.Trial
		{
			get
			{
				// Also true before any parse, because the constructor sets 30 days.
				return this.trialDays != 0;
			}
		}

		bool ILicense.Expired
		{
			get
			{
				// Measured against the trial days, not expirationDays.
				return !(this.IsWithinTrialPeriod(this.trialDays));
			}
		}

		string ILicense.Serial
		{
			get
			{
				return this.BuildSerial();
			}
		}

		string ILicense.Message
		{
			get
			{
				return this.message;
			}
		}

		int ILicense.DaysRemaining
		{
			get
			{
				DateTime x = (DateTime.Now);
				DateTime y = this.startDate.AddDays(this.trialDays);

				// Truncation toward zero means 10.5 days left gives 11, and half a day past the
				// end still gives 1.
				return (int) ((y - x).TotalDays) + 1;
			}
		}
		#endregion

		/// <summary>
		/// The owner text is followed by 12 characters: 6 pairs, each a digit of the zero-padded
		/// serial read left to right and a digit of the hash read from position 5 down to 0. For
		/// serial 42 the seed is 42*5967 = 250614, which is then multiplied by each owner byte up
		/// to the first zero byte. The uint wraps on overflow. If the hash string is longer than 6
		/// characters, only its first six are used. A blank licence has no owner text and no serial.
		/// </summary>
		internal string BuildSerial()
		{
			if(this.ownerText == null)
			{
				return string.Empty;
			}

			string ad = null;
			string af = null;
			int ag = 0;
			int ah = 0;
			CultureInfo x = CultureInfo.InvariantCulture;

			// A serial above 999999 has more than six digits, and the loop below uses only the
			// first six.
			string y = this.serialNumber.ToString(x).PadLeft(6, '0');
			uint z = (uint) (this.serialNumber * 13 * 27 * 17);

			ASCIIEncoding aa = new ASCIIEncoding();
			byte[] ab = aa.GetBytes(this.ownerText);
			int ac;

			for(ac = 0; ac < ab.Length; ac++)
			{
				if(ab[ac] == 0)
				{
					break;
				}

				z *= ab[ac];
			}

			ad = z.ToString(x).PadLeft(6, '0');
			af = this.ownerText;

			while(ag < 12)
			{
				string ai;
				int ae;
				string aj;

				ai = y.Substring(ah, 1);
				ae = af.Length;
				af = af.Insert(ae, ai);

				ag++;

				aj = ad.Substring(6 - ah - 1, 1);
				ae = af.Length;
				af = af.Insert(ae, aj);

				ag++;

				ah++;
			}

			return af;
		}

		/// <summary>
		/// A callerApp token takes precedence, and when it is set the caller token is not checked.
		/// Any mismatch adds Option41 to runtimeFlags, and a match or an absent token changes
		/// nothing.
		/// </summary>
		internal void ValidateCaller(Type type)
		{
			string x;
			string y;

			if(!AdornmentPainter.IsNullOrEmpty(this.callerAppToken))
			{
				x = LicenseHelper.GetPublicKeyTokenString(Assembly.GetEntryAssembly());

				if(this.callerAppToken != x)
				{
					this.runtimeFlags |= LocaleOptions.Option41;
				}

				return;
			}

			if(!AdornmentPainter.IsNullOrEmpty(this.callerToken))
			{
				y = LicenseHelper.GetCallerKeyToken(type, null);

				if(this.callerToken != y)
				{
					this.runtimeFlags |= LocaleOptions.Option41;
				}
			}
		}

		/// <summary>
		/// An empty expected value returns false without setting a flag, and only a mismatch adds
		/// Option41.
		/// </summary>
		private bool CompareCallerValue(string expected, string actual)
		{
			if(AdornmentPainter.IsNullOrEmpty(expected) == true)
			{
				return false;
			}
			else if(expected == actual)
			{
				return true;
			}
			else
			{
				this.runtimeFlags |= LocaleOptions.Option41;

				return false;
			}
		}
	}
}
