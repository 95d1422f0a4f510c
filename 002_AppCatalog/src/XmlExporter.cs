namespace App.Catalog
{
	/// <summary>
	/// Writes the report of a record into a file in the export folder.
	/// </summary>
	internal class XmlExporter 
	{
		private const string TEMP_FOLDER = "temp";
		private string outputfilename;

		public XmlExporter()
		{
		}

		public void Export( Record s)
		{
			ExportWithProvider(s, RecordProcessor.Provider);
		}

		/// <summary>
		/// Writes the report of a record into a file
		/// </summary>
		/// <param name="s"></param>
		internal void ExportWithProvider( Record s, ILookupService cb)
		{
		    // The Id is formatted with a date pattern, so the file name is made from the record's
		    // timestamp and an export repeated within the same second reuses the same name.
		    string fileName = "ExportTemplate_" + s.Id.ToString("yyyy-MM-dd_HH-mm-ss") + ".csv";

		    // OutputFile is set before the file is written, so it already holds the path even if
		    // writing then fails.
		    OutputFile = AppEnvironment.Instance.DataFolder.GetFolderPath(ResourceStrings.Get(44068)) + fileName;

			using (System.IO.StreamWriter tw = AppEnvironment.Instance.DataFolder.CreateText(ResourceStrings.Get(44068), fileName))
			{
				using (System.Xml.XmlWriter xw = XmlElementWriter.CreateWriter(tw))
				{
					XmlElementWriter wc = new XmlElementWriter(xw);

					//Generate

					ReportBuilder sg = new ReportBuilder();
					sg.WriteReport(s, cb, wc);
					// Flush before Close so that buffered XML reaches the StreamWriter before that
					// writer is disposed.
					xw.Flush();

					// close streams/connections
					xw.Close();
				}
			}
		}

		public string OutputFile
		{
			get
			{
				return outputfilename;
			}
			private set
			{
				outputfilename = value;
			}
		}
	}
}
