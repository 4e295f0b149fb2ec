using System;
using System.Collections.Generic;
using System.IO;

namespace qualelia.Logging.Utility
{
   /// <summary>
   /// A lock on a folder, shared by the threads and processes that use the folder, held through a
   /// lock file inside it.
   /// </summary>
   /// <remarks>The lock file's name has no underscore, so no backup pattern such as name_*.ext
   /// matches it.</remarks>
   public sealed class FileMutex : IDisposable
   {
      /// <summary>
      /// The lock files held by this process. A file lock does not shut out the process that
      /// holds it, so the instances of one process check this set first.
      /// </summary>
      private static readonly HashSet<string> heldPaths = new HashSet<string>();

      /// <summary>
      /// The full path of the lock file.
      /// </summary>
      private string path;

      /// <summary>
      /// The open lock file while this instance holds the lock, else null.
      /// </summary>
      private FileStream stream;

      /// <summary>
      /// Create a new instance of the FileMutex object for the given folder.
      /// </summary>
      /// <param name="folder">The folder to be locked.</param>
      public FileMutex(string folder)
      {
         path = Path.GetFullPath(Path.Combine(folder, "backup.lock"));
      }

      /// <summary>
      /// Try to take the lock without waiting.
      /// </summary>
      /// <returns>True if this instance holds the lock, false while another one holds it.</returns>
      public bool TryAcquire()
      {
         if (stream != null)
            return true;
         lock (heldPaths)
         {
            if (!heldPaths.Add(path))
               return false;
         }
         try
         {
            stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            // The byte range lock is what another process cannot take while it is held.
            stream.Lock(0, 1);
            return true;
         }
         catch (Exception)
         {
            if (stream != null)
               stream.Close();
            stream = null;
            lock (heldPaths)
            {
               heldPaths.Remove(path);
            }
            return false;
         }
      }

      /// <summary>
      /// Let the lock go.
      /// </summary>
      public void Dispose()
      {
         if (stream == null)
            return;
         stream.Close();
         stream = null;
         lock (heldPaths)
         {
            heldPaths.Remove(path);
         }
      }
   }
}
