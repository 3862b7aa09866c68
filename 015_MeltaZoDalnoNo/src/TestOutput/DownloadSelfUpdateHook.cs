/*
 * Records one self-update download step as a test hook. Output creates the record and calls the
 * base Serialize, which writes a "DownloadSelfUpdateHook:" line holding the XML.
 * TestHook.Deserialize rebuilds the record from that name through the public setters. Validate
 * then checks it against an expected phase.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace MeltaZo.DalnoNo.TestOutput
{
	public class DownloadSelfUpdateHook : TestHook
	{
		public static void Output(bool beforeDownload,
			string packagePath,
			Uri sourceUri)
		{
			DownloadSelfUpdateHook hook = new DownloadSelfUpdateHook(beforeDownload,
				packagePath,
				sourceUri);
			// The line is written straight away, with nothing held for later.
			hook.Serialize();
		}
        /// <summary>
        /// Private field.
        /// </summary>
		private bool _beforeDownload;
        /// <summary>
        /// Private field.
        /// </summary>
		private string _packagePath;
        /// <summary>
        /// Private field.
        /// </summary>
		private string _sourceUri;

		[XmlAttribute]
		public bool BeforeDownload
		{
			get
			{
				return _beforeDownload;
			}
			set
			{
				_beforeDownload = value;
			}
		}
		[XmlAttribute]
		public string PackagePath
		{
			get
			{
				return _packagePath;
			}
			set
			{
				_packagePath = value;
			}
		}
		[XmlAttribute]
		public string SourceUri
		{
			get
			{
				return _sourceUri;
			}
			set
			{
				_sourceUri = value;
			}
		}

        /// <summary>
        /// For serialization
        /// </summary>
        public DownloadSelfUpdateHook() : base("DownloadSelfUpdateHook")
        {
        }
        
        public DownloadSelfUpdateHook(bool beforeDownload,
			string packagePath,
			Uri sourceUri)
			: this()
		{
			// Only sourceUri is checked, so packagePath may be null.
			if (sourceUri == null)
			{
				throw new ArgumentNullException("sourceUri");
			}
			_packagePath = packagePath;
			// Kept as a string so it serializes as an XML attribute.
			_sourceUri = sourceUri.ToString();
			_beforeDownload = beforeDownload;
		}

		internal bool Validate(bool beforeDownload)
		{
			// True only when the phase matches and the package file exists. A null or missing path
			// yields false.
			return ((_beforeDownload == beforeDownload) &&
				 File.Exists(_packagePath));
		}
	}
}
