/*
 * Import step that runs only for a matching version pair. TryValidate requires the major version
 * to equal the step's exactly and the minor version to be at least the step's. Apply validates
 * first and throws UnlicensedException with the formatted message on failure. Otherwise it builds
 * the subclass's configuration reader and runs it against the session.
 */
namespace App.Catalog
{
   internal abstract class VersionedStepBase : ImportStepBase
   {
      protected abstract ConfigReaderBase CreateConfigStep();


      internal abstract int MajorVersion
      {
         get;
      }


      internal abstract int MinorVersion
      {
         get;
      }


      /// <summary>
      /// For a step at 3.2: 2.9 fails the first check, 4.0 fails the second, 3.1 fails the third,
      /// and 3.2 or 3.5 pass. The messages receive the step's pair and the given pair, and two of
      /// them also receive aMajorVersion again as a fifth argument.
      /// </summary>
      public override bool TryValidate(int aMajorVersion, int aMinorVersion, out string aMessage)
      {
         if (aMajorVersion < MajorVersion)
         {
            aMessage = string.Format(StringTable.Get(108389), MajorVersion, MinorVersion, aMajorVersion, aMinorVersion);
            return false;
         }

         if (aMajorVersion > MajorVersion)
         {
            aMessage = string.Format(StringTable.Get(108275), MajorVersion, MinorVersion, aMajorVersion, aMinorVersion, aMajorVersion);
            return false;
         }

         if (aMinorVersion < MinorVersion)
         {
            aMessage = string.Format(StringTable.Get(106886), MajorVersion, MinorVersion, aMajorVersion, aMinorVersion, aMajorVersion);
            return false;
         }

         aMessage = "";
         return true;
      }


      /// <summary>
      /// Validation happens before the reader is created, so a rejected version pair throws before
      /// any configuration line reaches the session.
      /// </summary>
      internal override void Apply(DataSession aModel, int aMajorVersion, int aMinorVersion)
      {
         string lMessage;

         if (!TryValidate(aMajorVersion, aMinorVersion, out lMessage))
         {
            throw new UnlicensedException(lMessage);
         }

         CreateConfigStep().Run(aModel);
      }
   }
}
