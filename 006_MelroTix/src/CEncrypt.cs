/*
 * Plain holders for encryption settings that are copied between instances through Copy methods.
 * CEncryption keeps a level, a type and client IDs. CEncryptionUser keeps one user's three
 * question numbers, answer and phrase lengths, encrypted data and a key. CEncryptionCustodian
 * keeps the same question data and encrypted data for two custodians, prefixed C1 and C2. Each
 * Copy copies the byte arrays into new ones, so a copy shares no buffer with its source.
 */
namespace MelroTix
{
	using System;
	using System.Windows.Forms;

	public class CEncryption
	{
		int nLevel;
		int nType;
		bool bInRegistry;
		public String pszLocalID;
		public String pszDatabaseID;


		/// <summary>
		/// Defaults: level 3, type 0, not in the registry.
		/// </summary>
		public CEncryption()
		{
			nLevel = 3;
			nType = 0;
			bInRegistry = false;
		}

		/// <summary>
		/// Copies only level, type and InRegistry; pszLocalID and pszDatabaseID keep their current
		/// values.
		/// </summary>
		public void Copy(CEncryption ToCopy)
		{
			nLevel = ToCopy.nLevel;
			nType = ToCopy.nType;
			bInRegistry = ToCopy.bInRegistry;
		}

		public int Level
		{
			get
			{
				return nLevel;
			}
			set
			{
				nLevel = value;
			}
		}

		public int Type
		{
			get
			{
				return nType;
			}
			set
			{
				nType = value;
			}
		}

		public bool InRegistry
		{
			// MarshalAs U1 makes the bool cross interop as a single byte, 1 for true and 0 for
			// false.
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			get
			{
				return bInRegistry;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			set
			{
				bInRegistry = value;
			}
		}
	}

	public class CEncryptionUser
	{
		int nQuestion1; 
		int nQuestion2;
		int nQuestion3;
		int nAnswer1Length; 
		int nAnswer2Length;
		int nAnswer3Length;
		int nPhraseLength;
		/// <summary>
		/// Both start as empty arrays rather than null, so Copy can read their Length on a fresh
		/// object.
		/// </summary>
		public byte [] EncryptedData;
		public byte [] Key;
		bool bInRegistry;

		public CEncryptionUser()
		{
			nQuestion1 = 0;
			nQuestion2 = 0;
			nQuestion3 = 0;
			nAnswer1Length = 0;
			nAnswer2Length = 0;
			nAnswer3Length = 0;
			nPhraseLength = 0;
			EncryptedData = new byte [0];
			Key =  new byte [0];
			bInRegistry = false;
		}

		/// <summary>
		/// Value fields are assigned directly; EncryptedData and Key are rebuilt at the source's
		/// length and filled with Array.Copy, so later changes to one object's arrays do not show
		/// in the other. ToCopy's arrays must not be null, since their Length is read.
		/// </summary>
		public void Copy(CEncryptionUser ToCopy)
		{
			nQuestion1 = ToCopy.nQuestion1;
			nQuestion2 = ToCopy.nQuestion2;
			nQuestion3 = ToCopy.nQuestion3;
			nAnswer1Length = ToCopy.nAnswer1Length;
			nAnswer2Length = ToCopy.nAnswer2Length;
			nAnswer3Length = ToCopy.nAnswer3Length;
			nPhraseLength = ToCopy.nPhraseLength;
			int nEncryptedData = ToCopy.EncryptedData.Length;
			EncryptedData = new Byte [nEncryptedData];
			// A zero-length source skips Array.Copy and leaves the new array empty.
			if(nEncryptedData > 0)
			{
				Array.Copy(ToCopy.EncryptedData, EncryptedData, nEncryptedData);
			}
			int nKey = ToCopy.Key.Length;
			Key = new Byte [nKey];
			if(nKey > 0)
			{
				Array.Copy(ToCopy.Key, Key, nKey);
			}
			bInRegistry = ToCopy.bInRegistry;
		}

		public int Question1
		{
			get
			{
				return nQuestion1;
			}
			set
			{
				nQuestion1 = value;
			}
		}

		public int Question2
		{
			get
			{
				return nQuestion2;
			}
			set
			{
				nQuestion2 = value;
			}
		}

		public int Question3
		{
			get
			{
				return nQuestion3;
			}
			set
			{
				nQuestion3 = value;
			}
		}

		public int Answer1Length
		{
			get
			{
				return nAnswer1Length;

			}
			set
			{
				nAnswer1Length = value;
			}
		}

		public int Answer2Length
		{
			get
			{
				return nAnswer2Length;
			}
			set
			{
				nAnswer2Length = value;
			}
		}

		public int Answer3Length
		{
			get
			{
				return nAnswer3Length;
			}
			set
			{
				nAnswer3Length = value;
			}
		}

		public int PhraseLength
		{
			get
			{
				return nPhraseLength;
			}
			set
			{
				nPhraseLength = value;
			}
		}

		public bool InRegistry
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			get
			{
				return bInRegistry;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			set
			{
				bInRegistry = value;
			}
		}
	}

	public class CEncryptionCustodian
	{
		/// <summary>
		/// One InRegistry flag covers both custodians; it is not kept per custodian.
		/// </summary>
		bool bInRegistry;

		/// <summary>
		/// First custodian: question numbers, answer and phrase lengths, and encrypted data; the C2
		/// fields below hold the same for the second.
		/// </summary>
		int nC1Question1;
		int nC1Question2;
		int nC1Question3;
		int nC1Answer1Length;
		int nC1Answer2Length;
		int nC1Answer3Length;
		int nC1PhraseLength;
		public byte[] C1EncryptedData;

		int nC2Question1;
		int nC2Question2;
		int nC2Question3;
		int nC2Answer1Length;
		int nC2Answer2Length;
		int nC2Answer3Length;
		int nC2PhraseLength;
		public byte []C2EncryptedData;

		public CEncryptionCustodian()
		{
			bInRegistry = false;
			nC1Question1 = 0;
			nC1Question2 = 0;
			nC1Question3 = 0;
			nC1Answer1Length = 0;
			nC1Answer2Length = 0;
			nC1Answer3Length = 0;
			nC1PhraseLength = 0;
			// Both data arrays start empty, never null, so Copy can read their Length.
			C1EncryptedData = new byte [0];
			nC2Question1 = 0;
			nC2Question2 = 0;
			nC2Question3 = 0;
			nC2Answer1Length = 0;
			nC2Answer2Length = 0;
			nC2Answer3Length = 0;
			nC2PhraseLength = 0;
			C2EncryptedData = new byte [0];
		}

		/// <summary>
		/// Copies InRegistry and both custodian blocks field by field; each data array goes into a
		/// new array of the source's length, so the copy owns its buffers.
		/// </summary>
		public void 	Copy(CEncryptionCustodian ToCopy)
		{
			bInRegistry = ToCopy.bInRegistry;
			nC1Question1 = ToCopy.nC1Question1;
			nC1Question2 = ToCopy.nC1Question2;
			nC1Question3 = ToCopy.nC1Question3;
			nC1Answer1Length = ToCopy.nC1Answer1Length;
			nC1Answer2Length = ToCopy.nC1Answer2Length;
			nC1Answer3Length = ToCopy.nC1Answer3Length;
			nC1PhraseLength = ToCopy.nC1PhraseLength;
			int nC1Encryption = ToCopy.C1EncryptedData.Length;
			C1EncryptedData = new Byte [nC1Encryption];
			if(nC1Encryption > 0)
			{
				Array.Copy(ToCopy.C1EncryptedData, C1EncryptedData, nC1Encryption);
			}
			nC2Question1 = ToCopy.nC2Question1;
			nC2Question2 = ToCopy.nC2Question2;
			nC2Question3 = ToCopy.nC2Question3;
			nC2Answer1Length = ToCopy.nC2Answer1Length;
			nC2Answer2Length = ToCopy.nC2Answer2Length;
			nC2Answer3Length = ToCopy.nC2Answer3Length;
			// Goes through the C2PhraseLength property, which stores straight into
			// nC2PhraseLength, so the result matches a direct field copy.
			C2PhraseLength = ToCopy.nC2PhraseLength;
			int nC2Encryption = ToCopy.C2EncryptedData.Length;
			C2EncryptedData = new Byte [nC2Encryption];
			if(nC2Encryption > 0)
			{
				Array.Copy(ToCopy.C2EncryptedData, C2EncryptedData, nC2Encryption);
			}
		}

		public bool InRegistry
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			get
			{
				return bInRegistry;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			set
			{
				bInRegistry = value;
			}
		}

		public int C1Question1
		{
			get
			{
				return nC1Question1;
			}
			set
			{
				nC1Question1 = value;
			}
		}

		public int C1Question2
		{
			get
			{
				return nC1Question2;
			}
			set
			{
				nC1Question2 = value;
			}
		}

		public int C1Question3
		{
			get
			{
				return nC1Question3;
			}
			set
			{
				nC1Question3 = value;
			}
		}

		public int C1Answer1Length
		{
			get
			{
				return nC1Answer1Length;
			}
			set
			{
				nC1Answer1Length = value;
			}
		}

		public int C1Answer2Length
		{
			get
			{
				return nC1Answer2Length;
			}
			set
			{
				nC1Answer2Length = value;
			}
		}

		public int C1Answer3Length
		{
			get
			{
				return nC1Answer3Length;
			}
			set
			{
				nC1Answer3Length = value;
			}
		}

		public int C1PhraseLength
		{
			get
			{
				return nC1PhraseLength;
			}
			set
			{
				nC1PhraseLength = value;
			}
		}

		public int C2Question1
		{
			get
			{
				return nC2Question1;
			}
			set
			{
				nC2Question1 = value;
			}
		}

		public int C2Question2
		{
			get
			{
				return nC2Question2;
			}
			set
			{
				nC2Question2 = value;
			}
		}

		public int C2Question3
		{
			get
			{
				return nC2Question3;
			}
			set
			{
				nC2Question3 = value;
			}
		}

		public int C2Answer1Length
		{
			get
			{
				return nC2Answer1Length;
			}
			set
			{
				nC2Answer1Length = value;
			}
		}

		public int C2Answer2Length
		{
			get
			{
				return nC2Answer2Length;
			}
			set
			{
				nC2Answer2Length = value;
			}
		}

		public int C2Answer3Length
		{
			get
			{
				return nC2Answer3Length;
			}
			set
			{
				nC2Answer3Length = value;
			}
		}

		public int C2PhraseLength
		{
			get
			{
				return nC2PhraseLength;
			}
			set
			{
				nC2PhraseLength = value;
			}
		}
	}
}
