/*
 * Builds, opens and deletes DataSessions, each backed by a repository session from the abstract
 * CreateSession. Creating and opening both dispose a partly built session and rethrow when a later
 * step fails. Creating a session can also run an import step with version numbers.
 */
using System;

namespace App.Catalog
{


   internal abstract class DocumentFactoryBase
   {
      internal abstract IRepositorySession CreateSession();


      /// <summary>
      /// Gives the new session a fresh Guid and runs the optional step before the parent is
      /// assigned. If the step throws, the session is disposed and the original exception is
      /// rethrown unchanged by the bare throw.
      /// </summary>
      public DataSession CreateDocument(ImportStepBase aStep, IActivatable aParent, int aMajorVersion, int aMinorVersion)
      {
         DataSession lSession = null;

         try
         {
            IRepositorySession lRepository = CreateSession();
            lSession = new DataSession(Guid.NewGuid(), lRepository);

            if (aStep != null)
            {
               aStep.Apply(lSession, aMajorVersion, aMinorVersion);
            }

            lSession.ParentSession = aParent;
            return lSession;
         }

         catch (Exception)
         {
            if (lSession != null)
            {
               lSession.Dispose();
            }

            throw;
         }
      }


      /// <summary>
      /// Uses a short-lived repository session, disposed by the using block, to send
      /// WriteDatabaseSelect for the session's id. The DataSession passed in is not disposed here.
      /// </summary>
      public void DeleteDocument(DataSession aSession)
      {
         using (IRepositorySession lRepository = CreateSession())
         {
            lRepository.WriteDatabaseSelect(aSession.SessionId);
         }
      }


      /// <summary>
      /// An empty Guid is rejected before any repository session is created.
      /// </summary>
      public DataSession OpenDocument(Guid aSessionId, IActivatable aParent)
      {
         if (aSessionId == Guid.Empty)
         {
            throw new ApplicationException(StringTable.Get(117127));
         }

         DataSession lSession = null;

         try
         {
            IRepositorySession lRepository = CreateSession();
            lSession = new DataSession(aSessionId, lRepository);
            lSession.ParentSession = aParent;
            return lSession;
         }

         catch (Exception)
         {
            if (lSession != null)
            {
               lSession.Dispose();
            }

            throw;
         }
      }


      /// <summary>
      /// No step, no parent and versions 0.0, so no version check runs.
      /// </summary>
      public DataSession NewDocument()
      {
         return CreateDocument(null, null, 0, 0);
      }
   }
}
