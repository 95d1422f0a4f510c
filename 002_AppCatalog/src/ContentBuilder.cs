/*
 * Serialises a session's document into the repository's history writer through one DocumentWriter2
 * and returns the repository's HistoryText. A second method appends a separator and a record's
 * table id to that text.
 */
using System.IO;

namespace App.Catalog
{


   internal class ContentBuilder
   {
      private DataSession _aModel;
      private IRepositorySession _aRepository;
      private DocumentWriter2 _aWriter;


      internal ContentBuilder(DataSession aModel, IRepositorySession aRepository)
      {
         _aModel = aModel;
         _aRepository = aRepository;
         // One writer is built per builder and reused for every serialisation call.
         _aWriter = new DocumentWriter2(aModel);
      }


      /// <summary>
      /// The history writer is disposed before HistoryText is read, so the returned text is taken
      /// after writing has finished.
      /// </summary>
      public string SerializeHistory()
      {
         using (TextWriter lWriter = _aRepository.OpenHistoryWriter())
         {
            _aWriter.WriteDocument(lWriter);
         }

         return _aRepository.HistoryText;
      }


      /// <summary>
      /// Serialises the whole history again on each call, then appends the string-table separator
      /// and the table id the writer holds for aSheet.
      /// </summary>
      public string SerializeHistoryFor(Record aSheet)
      {
         return SerializeHistory() + StringTable.Get(55406) + _aWriter.TableIdOf(aSheet);
      }
   }
}
