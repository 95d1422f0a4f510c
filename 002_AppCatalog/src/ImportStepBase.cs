/*
 * Abstract import step with a name, code and description, applied to a session for a given version
 * pair. By default it accepts every version pair with an empty message. A static helper ensures a
 * field exists on a record and gives it an initial value, sort value and note-type link, each
 * stamped with a new Guid and the current UTC time.
 */
using System;

namespace App.Catalog
{


   internal abstract class ImportStepBase
   {
      public abstract string StepName
      {
         get;
      }


      public abstract string StepCode
      {
         get;
      }


      public abstract string StepDescription
      {
         get;
      }


      internal abstract void Apply(DataSession aModel, int aMajorVersion, int aMinorVersion);


      /// <summary>
      /// Returns true with an empty message for every input. Subclasses override it to restrict
      /// versions.
      /// </summary>
      public virtual bool TryValidate(int aMajorVersion, int aMinorVersion, out string aMessage)
      {
         aMessage = "";
         return true;
      }


      /// <summary>
      /// EnsureField returns the field for aFieldGuid, which then receives a value, a sort value
      /// and a NoteFieldType link, in that order.
      /// </summary>
      internal static FieldRecord AddRecord(Record aSheet, Guid aFieldGuid)
      {
         FieldRecord lField = aSheet.EnsureField(aFieldGuid);
         lField.AddValue(Guid.NewGuid(), DateTime.UtcNow, StringTable.Get(108444));
         lField.AddSortValue(Guid.NewGuid(), DateTime.UtcNow, StringTable.Get(108461));
         lField.AddLink(Guid.NewGuid(), DateTime.UtcNow, new NoteFieldType());
         return lField;
      }
   }
}
