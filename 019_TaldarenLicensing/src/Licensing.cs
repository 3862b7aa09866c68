/*
 * Keeps a time-limited trial in the registry as one 34-byte value: 16 bytes of an MD5 hash
 * interleaved with 18 ASCII bytes of install date, last run date and day count.
 * CreateTrialInformation writes the first value. GetLicenseStatus decodes the value, rebuilds it
 * from the decoded fields and compares the two byte by byte, classifies the trial against today's
 * date, then stores today as the last run date. Its result is cached per instance, and
 * TrialDaysRemaining triggers that read.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Taldaren.BounceBack;

namespace Taldaren.Licensing
{
    public enum LicenseStatus
    {
		Activated,
		TrialValid,
		/// <summary>
		/// Shares TrialValid's value, so it compares equal to TrialValid.
		/// </summary>
		ThirtyDaysLeft = TrialValid,
		TrialExpired,
		TrialHacked,
		TrialDateRewinded,
		None
	}
    public class LicenseUtilities
    {
		/// <summary>
		/// 16 hash bytes plus 18 text bytes (8 + 8 + 2).
		/// </summary>
		const ushort m_encryptedSize = 34;
		const string m_trialPath = @"CLSID\{A4431D98-59D4-4c44-9090-27A2EB9E5B60}";
		const string m_trialKey = "ProgID";

		/// <summary>
		/// Once set, GetLicenseStatus returns the cached fields and never rereads, so a fresh
		/// instance is needed to see registry changes.
		/// </summary>
		bool m_licenseRead = false;
		int m_trialDaysRemaining = 0;
		LicenseStatus m_licStatus = LicenseStatus.None;

        public LicenseUtilities()
        {
        }

		#region Machine information
		/// <summary>
		/// Appends the first 21 bytes of the drive's binary value as decimal text (byte 255 gives
		/// "255") and a "0" for each byte past the end, so the result has 21 to 63 characters. It
		/// returns an empty string when the key or value is missing.
		/// </summary>
		public string GenerateMachineID(char ch)
		{
			string key = @"System\MountedDevices";
			string valueName = string.Format(@"\DosDevices\{0}:", ch);

			StringBuilder id = new StringBuilder(21);	
			TaldarenRegistry reg = new TaldarenRegistry();
			if (reg.Open(RegistryBaseKey.HKEY_LOCAL_MACHINE, key, false))
			{
				object value = reg.GetValue(valueName);
				if (value != null)
				{
					byte[] values = (byte[])value;
					for (int i = 0; i <= 20; i++)
					{
						if (i < values.Length)
							id.Append(values[i].ToString("D"));
						else
							id.Append("0");
					}
				}
			}
			reg.Close();
			return id.ToString();
		}

		#endregion
		#region Trial Information
		/// <summary>
		/// Returns false when a value already exists and overrideOldLicense is false, or when the
		/// write fails. Both dates start as today.
		/// </summary>
		public bool CreateTrialInformation(int trialDays, bool overrideOldLicense)
		{
			TaldarenRegistry reg = new TaldarenRegistry();
			bool br = reg.Open(RegistryBaseKey.HKEY_CLASSES_ROOT, m_trialPath, true);
			if (!br)
				br = reg.CreateSubKey(RegistryBaseKey.HKEY_CLASSES_ROOT, m_trialPath);
			if (br)
			{
				object value = reg.GetValue(m_trialKey);
				if (value == null || overrideOldLicense)
				{
					// Two-digit day, four-digit year, two-digit month, the layout StringToDate
					// parses.
					string today = DateTime.Today.ToString("ddyyyyMM");
					byte[] info = EncryptTrialInforamtion(today, today, trialDays);
					br = reg.SetValue(m_trialKey, info);
				}
				else
					br = false;
			}
			reg.Close();
			return br;
		}

		public LicenseStatus GetLicenseStatus()
		{
			if (!m_licenseRead)
			{
				m_licStatus = LicenseStatus.None;
				TaldarenRegistry reg = new TaldarenRegistry();
				// Opened writable because the last run date is rewritten below; a missing key
				// leaves None.
				bool br = reg.Open(RegistryBaseKey.HKEY_CLASSES_ROOT, m_trialPath, true);
				if (br)
				{
					object value = reg.GetValue(m_trialKey);
					if (value != null)
					{
						byte[] info = (byte[])value;
						if (info != null && info.Length == m_encryptedSize)
						{
							byte[] hash = new byte[16];
							string installedDate = string.Empty;
							string lastRunDate = string.Empty;
							int days = 0;
							DecryptTrialInformation(info, hash, ref installedDate, ref lastRunDate, ref days);
							// A changed byte breaks the hash match. A day count outside 1–99 is
							// re-encoded as 30, so it also fails the comparison.
							byte[] reEncryptedInfo = EncryptTrialInforamtion(installedDate, lastRunDate, days);
							if (ValidateTrialInfo(reEncryptedInfo, info))
							{
								DateTime dtInstalledDate = StringToDate(installedDate);
								DateTime dtLastRunDate = StringToDate(lastRunDate);
								DateTime dtExpireDate = dtInstalledDate.AddDays(days);
								// A last run date later than today means the clock went back; that
								// value is then not overwritten.
								if (DateTime.Today >= dtLastRunDate)
								{
									if (DateTime.Today < dtExpireDate)
									{
										m_licStatus = LicenseStatus.TrialValid;
										TimeSpan ts = dtExpireDate.Subtract(DateTime.Today);
										// Both dates are midnights, so this is a whole day count;
										// the trial is valid through the day before installed date
										// plus days.
										m_trialDaysRemaining = Convert.ToInt32(ts.TotalDays);
									}
									else
									{
										m_licStatus = LicenseStatus.TrialExpired;
										m_trialDaysRemaining = 0;
									}
								}
								else
								{
									m_licStatus = LicenseStatus.TrialDateRewinded;
									m_trialDaysRemaining = 0;
								}
								if (m_licStatus != LicenseStatus.TrialDateRewinded)
								{
									// Moving today into the value lets a later rewind of the clock
									// be detected.
									byte[] encryptedInfo = EncryptTrialInforamtion(installedDate, DateTime.Today.ToString("ddyyyyMM"), days);
									reg.SetValue(m_trialKey, encryptedInfo);
								}
							}
							else
								m_licStatus = LicenseStatus.TrialHacked;
						}
						else
							m_licStatus = LicenseStatus.TrialHacked;
					}
					reg.Close();
				}
				// Set even when nothing was read, so None is cached too.
				m_licenseRead = true;
			}
			return m_licStatus;
		}
		public int TrialDaysRemaining
		{
			get
			{
				if (!m_licenseRead)
					GetLicenseStatus();
				return m_trialDaysRemaining;
			}
		}

		/// <summary>
		/// Each date must be 8 characters so the text is 18 bytes. Hash bytes fill the even
		/// positions 0–30, the first 16 reversed text bytes fill the odd ones, and the last two
		/// text bytes go at 32 and 33.
		/// </summary>
		private byte[] EncryptTrialInforamtion(string installedDate, string lastRunDate, int trialDays)
		{
			if (trialDays < 1 || trialDays > 99)
				trialDays = 30;
			// Pads to two digits, e.g. 7 becomes "07".
			string days = trialDays < 10 ? "0" + trialDays.ToString("D") : trialDays.ToString("D");
			string dateStr = installedDate + lastRunDate + days;
			byte[] data = Encoding.ASCII.GetBytes(dateStr);
			Array.Reverse(data);
			MD5CryptoServiceProvider cryptService = new MD5CryptoServiceProvider();
			byte[] hash = cryptService.ComputeHash(data);
			byte[] dest = new byte[m_encryptedSize];
			for (short i = 0; i < 16; i++)
			{
				dest[i*2]   = hash[i];
				dest[i*2+1] = data[i];
			}
			dest[32] = data[16];
			dest[33] = data[17];

			return dest;
		}
		/// <summary>
		/// Inverse of EncryptTrialInforamtion: fills the caller's 16-byte hash buffer and reverses
		/// the text back; on a wrong length it returns false and leaves the refs untouched.
		/// </summary>
		private bool DecryptTrialInformation(byte[] encryptedInfo, byte[] hash, ref string installedDate, ref string lastRunDate, ref int trialDays)
		{
			bool br = false;
			if (encryptedInfo.Length == m_encryptedSize)
			{
				byte[] data = new byte[18];
				for (short i = 0; i < 16; i++)
				{
					hash[i] = encryptedInfo[i*2];
					data[i] = encryptedInfo[i*2+1];
				}
				data[16]   = encryptedInfo[32];
				data[17]   = encryptedInfo[33];
				Array.Reverse(data);

				installedDate = Encoding.ASCII.GetString(data, 0, 8);
				lastRunDate   = Encoding.ASCII.GetString(data, 8, 8);
				trialDays = Convert.ToInt32(Encoding.ASCII.GetString(data, 16, 2));
				br = true;
			}
			return br;
		}
		private bool ValidateTrialInfo(byte[] expectedValue, byte[] actualValue)
		{
			bool validated = false;
			int sz = expectedValue.Length;
			if (sz == actualValue.Length)
			{
				validated = true;
				for (int i = 0; i < sz; i++)
				{
					if (expectedValue[i] != actualValue[i])
					{
						validated = false;
						break;
					}
				}
			}

			return validated;
		}
		/// <summary>
		/// Parses ddyyyyMM; Convert and the DateTime constructor throw on non-digits or an
		/// impossible date.
		/// </summary>
		private DateTime StringToDate(string dateValue)
		{
			int day = Convert.ToInt32(dateValue.Substring(0, 2));
			int year = Convert.ToInt32(dateValue.Substring(2, 4));
			int month = Convert.ToInt32(dateValue.Substring(6, 2));
			DateTime dt = new DateTime(year, month, day);
			return dt;
		}
		#endregion

    }
}
