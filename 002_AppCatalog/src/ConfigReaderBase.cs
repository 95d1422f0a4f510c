/*
 * Reads line-based configuration text from a reader that a subclass supplies, splits each line
 * into arguments and acts on the first argument. Three header commands set the major version,
 * minor version and description outputs. Every other command is applied to a DataSession, but only
 * when one is passed in. Four of these commands unescape their content and write it to the
 * session's store. Any unrecognised command goes as a raw line to the inherited ExecuteCommand.
 * Without a session, reading stops at the first line that is not a header, so a header-only read
 * depends on the header lines coming first.
 */
using System;
using System.IO;

namespace App.Catalog
{


   internal abstract class ConfigReaderBase : CommandProcessorBase
   {
      /// <summary>
      /// Subclasses return the text source. The flag tells them whether a session will be applied.
      /// ReadConfig disposes the returned reader when it finishes or returns early.
      /// </summary>
      protected abstract TextReader OpenReader(bool aWithSession);


      /// <summary>
      /// Applies the whole configuration to aModel and discards the header values. A null aModel
      /// turns this into a header-only read that stops at the first other command.
      /// </summary>
      internal void Run(DataSession aModel)
      {
         int lMajorVersion, lMinorVersion;
         string lDescription;

         ReadConfig(out lMajorVersion, out lMinorVersion, out lDescription, aModel);
      }


      /// <summary>
      /// The defaults mark values the input never set. For example, a file with no minor-version
      /// line leaves aMinorVersion at int.MaxValue.
      /// </summary>
      internal void ReadConfig(out int aMajorVersion, out int aMinorVersion, out string aDescription, DataSession aModel = null)
      {
         aMajorVersion = int.MaxValue;
         aMinorVersion = int.MaxValue;
         aDescription = "";

         // Passed to OpenReader so the subclass knows whether the body of the file will be applied
         // or only the header read.
         bool lWithSession = aModel != null;

         using (TextReader lReader = OpenReader(lWithSession))
         {
            string lLine = lReader.ReadLine();

            // ReadLine returns null at the end of input, which ends the loop.
            while (lLine != null)
            {
               string[] lArguments = SplitArguments(lLine);
               string lCommand = FirstArgument(lArguments);

               // Header commands are accepted anywhere in the file. A later repeat of the same
               // command overwrites the earlier value.
               if (lCommand == StringTable.Get(108503))
               {
                  aMajorVersion = ReadMajorVersion(lArguments);
               }

               else if (lCommand == StringTable.Get(108512))
               {
                  aMinorVersion = ReadMinorVersion(lArguments);
               }

               else if (lCommand == StringTable.Get(108537))
               {
                  aDescription = ReadDescription(lArguments);
               }

               else
               {
                  // Without a session, the first line that is not a header ends the read. The
                  // early return still disposes the reader through the using block.
                  if (aModel == null)
                  {
                     return;
                  }

                  if (lCommand == StringTable.Get(108308))
                  {
                     ApplySettings(lArguments, aModel);
                  }

                  else if (lCommand == StringTable.Get(108329))
                  {
                     ApplyRecordOptions(lArguments, aModel);
                  }

                  else if (lCommand == StringTable.Get(108353))
                  {
                     ApplyFilterSet(lArguments, aModel);
                  }

                  else if (lCommand == StringTable.Get(108371))
                  {
                     ApplyDocument(lArguments, aModel);
                  }

                  else
                  {
                     // The full unsplit line is passed on, so the executor parses its own
                     // arguments.
                     ExecuteCommand(lLine, aModel, null);
                  }
               }

               lLine = lReader.ReadLine();
            }
         }
      }


      /// <summary>
      /// The argument count includes the command itself, so 2 means the command plus one version
      /// token.
      /// </summary>
      private int ReadMajorVersion(string[] aArguments)
      {
         CheckArgumentCount(aArguments, 2, StringTable.Get(108503));
         return TemplateSettings.ParseVersion(aArguments[1]);
      }


      private int ReadMinorVersion(string[] aArguments)
      {
         CheckArgumentCount(aArguments, 2, StringTable.Get(108512));
         return TemplateSettings.ParseVersion(aArguments[1]);
      }


      /// <summary>
      /// The description is stored escaped in the file and unescaped here.
      /// </summary>
      private string ReadDescription(string[] aArguments)
      {
         CheckArgumentCount(aArguments, 2, StringTable.Get(108537));
         return DataFormat.UnescapeText(aArguments[1]);
      }


      /// <summary>
      /// Expects exactly one escaped argument and writes its unescaped text through the store's
      /// settings writer.
      /// </summary>
      private void ApplySettings(string[] aArguments, DataSession aModel)
      {
         CheckArgumentCount(aArguments, 2, StringTable.Get(108308));
         string lContent = DataFormat.UnescapeText(aArguments[1]);

         using (TextWriter lWriter = aModel.Store.OpenSettingsWriter())
         {
            lWriter.Write(lContent);
            lWriter.Close();
         }
      }


      /// <summary>
      /// Line layout is command, record Guid, escaped content. The content goes to that record's
      /// options writer.
      /// </summary>
      private void ApplyRecordOptions(string[] aArguments, DataSession aModel)
      {
         CheckArgumentCount(aArguments, 3, StringTable.Get(108329));
         Guid lRecordGuid = DataFormat.ParseGuid(aArguments[1]);
         string lContent = DataFormat.UnescapeText(aArguments[2]);

         using (TextWriter lWriter = aModel.Store.OpenRecordOptionsWriter(lRecordGuid))
         {
            lWriter.Write(lContent);
            lWriter.Close();
         }
      }


      /// <summary>
      /// Line layout is command, record Guid, filter-set Guid, escaped content. The pair of Guids
      /// selects the writer the store opens.
      /// </summary>
      private void ApplyFilterSet(string[] aArguments, DataSession aModel)
      {
         CheckArgumentCount(aArguments, 4, StringTable.Get(108353));
         Guid lRecordGuid = DataFormat.ParseGuid(aArguments[1]);
         Guid lFilterGuid = DataFormat.ParseGuid(aArguments[2]);
         string lContent = DataFormat.UnescapeText(aArguments[3]);

         using (TextWriter lWriter = aModel.Store.OpenFilterSetWriter(lRecordGuid, lFilterGuid))
         {
            lWriter.Write(lContent);
            lWriter.Close();
         }
      }


      /// <summary>
      /// Line layout is command, record Guid, escaped content. The content is written as that
      /// record's document.
      /// </summary>
      private void ApplyDocument(string[] aArguments, DataSession aModel)
      {
         CheckArgumentCount(aArguments, 3, StringTable.Get(108371));
         Guid lRecordGuid = DataFormat.ParseGuid(aArguments[1]);
         string lContent = DataFormat.UnescapeText(aArguments[2]);

         using (TextWriter lWriter = aModel.Store.OpenDocumentWriter(lRecordGuid))
         {
            lWriter.Write(lContent);
            lWriter.Close();
         }
      }
   }
}
