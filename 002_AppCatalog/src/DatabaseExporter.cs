/*
 * Exports the whole session to one text file. It writes three header lines (two formatted versions
 * and the escaped description). It then writes table and field commands through a LineSink that
 * sends each command as a line to the same StreamWriter. Finally it writes escaped state lines for
 * the settings, each record's options, each visible filter set and each record that has a
 * document. Records are listed from ListRecords once per section, in five passes, so the file is
 * grouped by kind rather than by record. Each state string is built by a dedicated serialiser
 * writing into a StringBuilder.
 */
using System;
using System.IO;
using System.Text;

namespace App.Catalog
{


   internal class DatabaseExporter
   {
      private DataSession _aModel;


      public DatabaseExporter(DataSession aModel)
      {
         _aModel = aModel;
      }


      /// <summary>
      /// Each table command gets a fresh UpdateKey made from a new Guid and the current UTC time,
      /// so no two emitted changes share a key.
      /// </summary>
      public void WriteReport(string aModFileName, int aKitAppMinSw, int aProductMinSw)
      {
         using (StreamWriter lWriter = new StreamWriter(aModFileName))
         {
            // The two minimum-version arguments are formatted by TemplateSettings and written
            // first, ahead of the description line.
            lWriter.WriteLine(StringTable.Get(107527) + TemplateSettings.FormatVersion(aKitAppMinSw));
            lWriter.WriteLine(StringTable.Get(107551) + TemplateSettings.FormatVersion(aProductMinSw));
            lWriter.WriteLine(StringTable.Get(107575) + DataFormat.EscapeText(_aModel.Query.Description));

            LineSink lModWriter = new LineSink(lWriter);

            // The first pass creates and names every table and emits, for each field, a view
            // remove, the current value and the current sort value. This happens before any
            // relation or row line is written.
            foreach (IdentifiedName lProduct in _aModel.ListRecords())
            {
               Record lSheet = _aModel.GetRecord(lProduct.Id);
               lModWriter.WriteTableCreate(lSheet.Id);
               lModWriter.WriteTableName(lSheet.Id, new UpdateKey(System.Guid.NewGuid(), System.DateTime.UtcNow), lSheet.Name);

               foreach (FieldRecord lFieldDef in lSheet.GetFields(false))
               {
                  lModWriter.WriteViewRemove(lSheet.Id, lFieldDef.ItemId);
                  lModWriter.WriteFieldValue(lSheet.Id, lFieldDef.ItemId, new UpdateKey(System.Guid.NewGuid(), System.DateTime.UtcNow), lFieldDef.CurrentValue);
                  lModWriter.WriteFieldSortValue(lSheet.Id, lFieldDef.ItemId, new UpdateKey(System.Guid.NewGuid(), System.DateTime.UtcNow), lFieldDef.CurrentSortValue);
               }
            }

            // The second pass emits each field's relation (link type id and pairs), then the rows.
            foreach (IdentifiedName lProduct in _aModel.ListRecords())
            {
               Record lSheet = _aModel.GetRecord(lProduct.Id);

               foreach (FieldRecord lFieldDef in lSheet.GetFields(false))
               {
                  lModWriter.WriteRelation(lSheet.Id, lFieldDef.ItemId,
                        new UpdateKey(System.Guid.NewGuid(), System.DateTime.UtcNow), lFieldDef.CurrentLink.TypeId, lFieldDef.CurrentLink.Pairs);
               }

               // Only rows whose Flag is false are exported. Each exported row gets a remove
               // command, then one nested-set line per field carrying that field's latest stored
               // value.
               foreach (RecordEntry lRow in lSheet.Items)
               {
                  if (!lRow.Flag)
                  {
                     lModWriter.WriteItemRemove(lSheet.Id, lRow.Id2);

                     foreach (FieldRecord lFieldDef in lSheet.GetFields(false))
                     {
                        string aRowValue = lRow.Values[lFieldDef.ItemId].StoredValueLatest;
                        lModWriter.WriteNestedSet(lSheet.Id, lRow.Id2, lFieldDef.ItemId,
                              new UpdateKey(System.Guid.NewGuid(), System.DateTime.UtcNow), aRowValue);
                     }
                  }
               }
            }

            // The settings, options, filter-set and document payloads are escaped so each one fits
            // on a single line.
            lWriter.WriteLine(StringTable.Get(107585) + DataFormat.EscapeText(SettingsState));

            foreach (IdentifiedName lProduct in _aModel.ListRecords())
            {
               Record lSheet = _aModel.GetRecord(lProduct.Id);
               // Line layout is keyword, record Guid, separator, escaped options document.
               lWriter.WriteLine(StringTable.Get(107621) + DataFormat.FormatGuid(lSheet.Id) + StringTable.Get(107644) + DataFormat.EscapeText(RecordOptionsState(lSheet)));
            }


            foreach (IdentifiedName lProduct in _aModel.ListRecords())
            {
               Record lSheet = _aModel.GetRecord(lProduct.Id);

               // Filter sets are enumerated by id from the store and loaded through the record's
               // proxy. Hidden sets are skipped.
               foreach (Guid aGuid in _aModel.Store.ListViewIds(lSheet.Id))
               {
                  ViewFilterSet lCursor = lSheet.Proxy.LoadEntry(aGuid);

                  if (!lCursor.IsHidden)
                  {
                     // Line layout is keyword, record Guid, separator, filter-set Guid, separator,
                     // escaped filter-set document.
                     lWriter.WriteLine(StringTable.Get(107642) + DataFormat.FormatGuid(lSheet.Id) + StringTable.Get(107644) + DataFormat.FormatGuid(aGuid) + StringTable.Get(107644) + DataFormat.EscapeText(FilterSetState(lCursor)));
                  }
               }
            }

            foreach (IdentifiedName lProduct in _aModel.ListRecords())
            {
               Record lSheet = _aModel.GetRecord(lProduct.Id);

               // Records without a document produce no document line.
               if (lSheet.Proxy.HasDocument)
               {
                  lWriter.WriteLine(StringTable.Get(108427) + DataFormat.FormatGuid(lSheet.Id) + StringTable.Get(107644) + DataFormat.EscapeText(DocumentState(lSheet)));
               }
            }
         }
      }


      /// <summary>
      /// Serialises the query's profile settings into a StringBuilder through a StringWriter. The
      /// string is taken inside the using block, after writing.
      /// </summary>
      private string SettingsState
      {
         get
         {
            StringBuilder lOutput = new StringBuilder();

            ProfileSettingsWriter lSerial = new ProfileSettingsWriter(_aModel.Query);

            using (StringWriter lKitdataWriter = new StringWriter(lOutput))
            {
               lSerial.WriteSettings(lKitdataWriter);
               return lOutput.ToString();
            }
         }
      }


      /// <summary>
      /// Serialises aSheet's options, read through an OptionsStore over the session store, into a
      /// string.
      /// </summary>
      private string RecordOptionsState(Record aSheet)
      {
         StringBuilder lOutput = new StringBuilder();

         using (StringWriter lWriter = new StringWriter(lOutput))
         {
            OptionsWriter lGroupWriter = new OptionsWriter(new OptionsStore(aSheet, _aModel.Store));
            lGroupWriter.WriteDocument(lWriter);
            return lOutput.ToString();
         }
      }


      /// <summary>
      /// Serialises one filter set into a string through EntityWriter.
      /// </summary>
      private string FilterSetState(ViewFilterSet aTableCursor)
      {
         StringBuilder lOutput = new StringBuilder();

         using (StringWriter lWriter = new StringWriter(lOutput))
         {
            EntityWriter lTableCursorWriter = new EntityWriter(aTableCursor);
            lTableCursorWriter.WriteDocument(lWriter);
            return lOutput.ToString();
         }
      }


      /// <summary>
      /// Loads the record's default document from its proxy and serialises it as project XML into a
      /// string.
      /// </summary>
      private string DocumentState(Record aSheet)
      {
         StringBuilder lOutput = new StringBuilder();

         using (StringWriter lWriter = new StringWriter(lOutput))
         {
            ProjectXmlWriter lDocumentWriter = new ProjectXmlWriter(aSheet.Proxy.LoadDefaultDocument());
            lDocumentWriter.WriteProject(lWriter);
            return lOutput.ToString();
         }
      }


      /// <summary>
      /// Adapts CommandWriterBase to the export file so each generated command becomes one line.
      /// The StreamWriter belongs to WriteReport.
      /// </summary>
      private class LineSink : CommandWriterBase
      {
         private StreamWriter _aWriter;


         public LineSink(StreamWriter aWriter)
         {
            _aWriter = aWriter;
         }


         protected override void WriteCommand(string aCommand)
         {
            _aWriter.WriteLine(aCommand);
         }
      }

   }
}
