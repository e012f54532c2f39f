/*
 * Holds the settings of one SimApi instance, shows them in a property grid through the
 * component-model attributes, and stores them as XML through XmlSerializer in a file named after
 * the instance. Load reads a file and returns null on any failure, and LoadOrCreate falls back to
 * a fresh default instance in that case. Save validates the server address and the concurrency
 * limit before writing. The password is held in clear in memory and passes through SimplerAES only
 * in the serialized EncryptedPassword element. The time zone is stored as a display name and is
 * looked up in ZoneList when a display name or zone id is needed.
 */
using System;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using MFCS4SimApi.Base;

namespace MFCS4SimApi.Adapter
{
	public class Configuration
	{
		/// <summary>
		/// Upper bound used by ValidateSettings and quoted in its error message.
		/// </summary>
		public const uint HighestAllowedMaxConcurrentRequests = 20;

		private string _name;

		/// <summary>
		/// XmlSerializer does not write this private field; it round-trips through the public
		/// MFCSServerTimeZone property instead.
		/// </summary>
		private string SelectedTimeZone;

		/// <summary>
		/// The setter turns a null or empty name into "Default", so Name is never empty and the
		/// configuration file path can always be built from it.
		/// </summary>
		[XmlIgnore]
		[Category("Instance")]
		[Description("The name of the SimApi instance.")]
		[ReadOnly(true)]
		[Browsable(false)]
		public string Name { get { return _name; } set { _name = FixName(value); } }

		/// <summary>
		/// Only the ServerAddress string goes to XML, and it is parsed back into this Uri on load.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public Uri ServerUri { get; set; }

		[Category("\tServer")]
		[Description("The MFCS 4 server address of the form http://server.domain.com:16669/. Change the default port 16669 if your MFCS server uses another port.")]
		[DisplayName("MFCS 4 Server Address")]
		public string ServerAddress { get { return ServerUri?.AbsoluteUri; } set { try { ServerUri = (value != null ? new Uri(value) : null); } catch (UriFormatException) { } } }

		/// <summary>
		/// When this is true, Connection.Create passes GetTimeZoneId() to the batch node; otherwise
		/// it passes an empty id.
		/// </summary>
		[Category("Pre MFCS 4.10.2 workaround")]
		[Description("Enables a workaround for servers that incorrectly interprets time points as local time and as a result fails to find batches at expected times when the 'Batches' nodes in the SimApi is used. Do not use enable this for MFCS servers version 4.10.2 and later.")]
		[DisplayName("Enable workaround")]
		public bool EnableMFCS49xServerWorkaround { get; set; }

		[Category("Pre MFCS 4.10.2 workaround")]
		[Description("The timezone is used by the SimApi to adjust time points before they are sent to the MFCS server to compensate for a bug in the server.")]
		[DisplayName("MFCS 4 server time zone")]
		[TypeConverter(typeof(TimeZoneNameConverter))]
		public string MFCSServerTimeZone
		{
			// Fills ZoneList on first use. A selection that is unset or matches no known zone
			// reads back as ZoneList's default zone name, and this is also what gets serialized.
			get
			{
				if (ZoneList.TimeZoneNames.Count == 0)
					ZoneList.InitZones();
				var currentZone = ZoneList.TimeZoneNames.Find(z => z.ZoneDisplayName == SelectedTimeZone);
				return string.IsNullOrEmpty(currentZone?.ZoneDisplayName) ? ZoneList.GetDefaultTimeZone() : currentZone.ZoneDisplayName;
			}
			set
			{
				SelectedTimeZone = value;
			}
		}

		/// <summary>
		/// Maps the selected display name to its zone id, and falls back to ZoneList's default id
		/// when no zone matches.
		/// </summary>
		public string GetTimeZoneId()
		{
			var currentZone = ZoneList.TimeZoneNames.Find(z => z.ZoneDisplayName == SelectedTimeZone);
			return string.IsNullOrEmpty(currentZone?.ZoneId) ? ZoneList.GetDefaultTimeZoneId() : currentZone.ZoneId;
		}

		[Browsable(false)]
		[Category("Server")]
		[Description("The user name for connecting to the Example database.")]
		[DisplayName("User name")]
		public string UserName { get; set; }

		[Browsable(false)]
		[XmlIgnore]
		[Category("Server")]
		[Description("The password to use when connecting to the Example database.")]
		[DisplayName("Password")]
		[PasswordPropertyText(true)]
		public string Password { get; set; }

		/// <summary>
		/// This is the only form of the password written to XML, because Password is XmlIgnore. The
		/// value is encrypted on every get and decrypted on each set during deserialization.
		/// </summary>
		[XmlElement(ElementName = "Password")]
		[Browsable(false)]
		public string EncryptedPassword
		{
			get
			{
				return EncryptPassword(Password);
			}
			set
			{
				Password = DecryptPassword(value);
			}
		}

		/// <summary>
		/// Null or empty input gives "", and so does any exception from SimplerAES, so a failed
		/// encryption writes an empty password element instead of stopping Save. Decryption follows
		/// the same rule, so a value that cannot be decrypted loads as an empty password.
		/// </summary>
		private static string EncryptPassword(string value)
		{
			try
			{
				return string.IsNullOrEmpty(value) ? "" : SimplerAES.Encrypt(value);
			}
			catch (Exception)
			{
				return "";
			}
		}

		private static string DecryptPassword(string value)
		{
			try
			{
				return string.IsNullOrEmpty(value) ? "" : SimplerAES.Decrypt(value);
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// XmlSerializer needs this parameterless constructor; the empty name becomes "Default"
		/// through the Name setter.
		/// </summary>
		public Configuration() : this("")
		{
		}

		/// <summary>
		/// Passed to the API client in Connection.Create; Save rejects values outside 1 to 20.
		/// </summary>
		[Category("\tServer")]
		[Description("The maximum number of requests made in parallel by the SimApi to obtain data from the MFCS4 server. Too high number can impact the performance of the MFCS server.")]
		[DisplayName("Maximum concurrent requests")]
		public uint MaxConcurrentRequests { get; set; } = 5;

		[Category("SimApi log settings")]
		[Description("Controls how much information is written to the log file (Debug, Information, Warning, Error, Critical). Debug is helpful for troubleshooting issues with the SimApi, but increases disk usage and can affect performance negatively. Information is recommended for production use.")]
		[DisplayName("Log Level")]
		public LogLevel LogLevel { get; set; } = LogLevel.Debug;

		[Category("SimApi log settings")]
		[Description("Controls the max size of the log file before creating a new file. 0 means infinite size.")]
		[DisplayName("Log Max Size (MB)")]
		public ulong LogMaxSize { get; set; } = 10;

		public Configuration(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Validation runs before the file is opened, so invalid settings throw and leave any
		/// existing file untouched. FileMode.Create truncates an existing file.
		/// </summary>
		public void Save()
		{
			ValidateSettings();

			var x = new XmlSerializer(typeof(Configuration));
			// The parameterless UTF8Encoding constructor writes no byte order mark.
			var utf8EncodingWithNoByteOrderMark = new UTF8Encoding();
			using (var fs = new FileStream(GetConfigurationFilePath(Name), FileMode.Create))
			using (var sw = new StreamWriter(fs, utf8EncodingWithNoByteOrderMark))
				x.Serialize(sw, this);
		}

		/// <summary>
		/// The file path uses FixName(name), so Load("") reads MFCS4SimApiDefault.xml. Any
		/// exception, such as a missing file or malformed XML, makes it return null.
		/// </summary>
		public static Configuration Load(string name)
		{
			try
			{
				var x = new XmlSerializer(typeof(Configuration));
				using (var fs = new FileStream(GetConfigurationFilePath(FixName(name)), FileMode.Open))
				using (var r = XmlReader.Create(fs))
				{
					var c = (Configuration)x.Deserialize(r);
					// Name is XmlIgnore, so it is restored here after deserialization; the setter
					// normalizes it again.
					c.Name = name;
					return c;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static Configuration LoadOrCreate(string name)
		{
			var configuration = Load(name);
			return configuration ?? new Configuration(name);
		}

		private static string FixName(string name) => string.IsNullOrEmpty(name) ? "Default" : name;

		/// <summary>
		/// For example, the name "Lab" gives the file MFCS4SimApiLab.xml in the folder chosen by
		/// Misc.GetFilePath.
		/// </summary>
		private static string GetConfigurationFilePath(string name) => Misc.GetFilePath($"MFCS4SimApi{name}.xml");

		public static string GetLogFilePath(string name) => Misc.GetLogFilePath(name);

		/// <summary>
		/// Leaves out the user name and password. Connection.Create writes this text to the log.
		/// </summary>
		public override string ToString()
		{
			var s = new StringBuilder();
			s.Append($"Name: {Name}\n");
			s.Append($"ServerAddress: {ServerAddress}\n");
			s.Append($"EnableMFCS49xServerWorkaround: {EnableMFCS49xServerWorkaround}\n");
			s.Append($"MFCSServerTimeZone: {MFCSServerTimeZone}\n");
			s.Append($"LogLevel: {LogLevel}\n");
			s.Append($"LogMaxSize: {LogMaxSize}\n");
			return s.ToString();
		}

		/// <summary>
		/// Collects every problem before throwing a single Exception that lists them one per line.
		/// For example, an ftp address together with 0 requests gives two lines.
		/// </summary>
		private void ValidateSettings()
		{
			var errors = new List<string>();
			if (ServerUri == null || (ServerUri.Scheme != "https" && ServerUri.Scheme != "http"))
			{
				errors.Add("You must specify a valid server address that starts with https or http. For example: http://server.example:5000/.");
			}
			if (MaxConcurrentRequests < 1 || MaxConcurrentRequests > HighestAllowedMaxConcurrentRequests)
			{
				errors.Add($"The number of concurrent requests must be between 1 and {HighestAllowedMaxConcurrentRequests}.");
			}
			if (errors.Count > 0)
			{
				throw new Exception("Errors were found in the configuration:\n\n" + string.Join("\n", errors) + "\n");
			}
		}
	}
}
