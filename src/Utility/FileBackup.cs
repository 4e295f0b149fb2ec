/*
 * Moves or copies a file into a backup directory under a name stamped with the file's last write
 * time, and keeps that directory bounded by zipping the oldest archives and then deleting the
 * oldest zips. Each public Backup overload fills in defaults and passes on to the internal
 * eight-argument form. That form runs CleanupArchives, which in turn calls CleanupZips, and only
 * afterwards archives the new file. In inter-process mode the cleanup runs only if a FileMutex on
 * the backup directory is acquired, and files that another process holds open are skipped.
 * CleanupBackupsByAge is a separate pass that deletes archives older than a given span.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Text;
using qualelia.Logging;

namespace qualelia.Utility
{
   public class FileBackup
   {
      public static void Backup(string backupFile, string backupPath, string baseFileName, int maxBackups)
      {
         // When no zip limit is passed, maxZipBackups takes the value of maxBackups, and the
         // timestamp format defaults to yyyy_MM_dd_HH_mm_ss.
         Backup(backupFile, backupPath, baseFileName, maxBackups, maxBackups, "yyyy_MM_dd_HH_mm_ss", false);
      }
      public static void Backup(string backupFile, string backupPath, string baseFileName, int maxBackups, string dateFormat)
      {
         Backup(backupFile, backupPath, baseFileName, maxBackups, maxBackups, dateFormat, false);
      }
      public static void Backup(string backupFile, string backupPath, string baseFileName, int maxBackups, int maxZipBackups)
      {
         Backup(backupFile, backupPath, baseFileName, maxBackups, maxZipBackups, "yyyy_MM_dd_HH_mm_ss", false);
      }
      public static void Backup(string backupFile, string backupPath, string baseFileName, int maxBackups, int maxZipBackups, bool bCopy)
      {
         Backup(backupFile, backupPath, baseFileName, maxBackups, maxZipBackups, "yyyy_MM_dd_HH_mm_ss", bCopy);
      }
      public static void Backup(string backupFile, string backupPath, string baseFileName, int maxBackups, int maxZipBackups, string dateFormat)
      {
         Backup(backupFile, backupPath, baseFileName, maxBackups, maxZipBackups, dateFormat, false);
      }
      public static void Backup(string backupFile, string backupPath, string baseFileName, int maxBackups, int maxZipBackups, string dateFormat, bool bCopy)
      {
         Backup(backupFile, backupPath, baseFileName, maxBackups, maxZipBackups, dateFormat, bCopy, false);
      }

      /// <summary>
      /// Every exception is swallowed, so a missing source, an I/O error or a bad date format
      /// leaves the caller with no sign that nothing was archived.
      /// </summary>
      internal static void Backup(string backupFile, string backupPath, string baseFileName, int maxBackups, int maxZipBackups, string dateFormat, bool bCopy, bool bInterProcess)
      {
         try 
         {
            if (!File.Exists(backupFile))
               return;
            if (!Directory.Exists(backupPath))
               Directory.CreateDirectory(backupPath);
            string extension = System.IO.Path.GetExtension(backupFile);

            // If the mutex cannot be taken, cleanup is skipped for this call, but the file is
            // still archived below.
            if (bInterProcess)
            {
               using (Logging.Utility.FileMutex mutex = new qualelia.Logging.Utility.FileMutex(backupPath))
                  if (mutex.TryAcquire())
                     CleanupArchives(backupPath, baseFileName, maxBackups, maxZipBackups, extension, true);
            }
            else
               CleanupArchives(backupPath, baseFileName, maxBackups, maxZipBackups, extension, false);
 
            FileInfo fi = new FileInfo(backupFile);
            string baseName = System.IO.Path.GetFileNameWithoutExtension(backupFile);
            // For example, with the default format, app.log becomes app_<yyyy_MM_dd_HH_mm_ss of
            // its last write>.log in backupPath.
            string archiveFile = System.IO.Path.Combine(backupPath, baseName +
               "_" + fi.LastWriteTime.ToString(dateFormat) + extension);
            // File.Copy and File.Move both fail when the target exists, so an archive with the
            // same timestamp is replaced.
            if(File.Exists(archiveFile))
               File.Delete(archiveFile);

            if (bCopy)
               File.Copy(backupFile, archiveFile);
            else
               File.Move(backupFile, archiveFile);
         }
         catch (Exception)
         {
         }
      }

      internal static void CleanupArchives(string backupPath, string baseFileName, int maxBackups, int maxZipBackups, string extension, bool interProcess)
      {
         DirectoryInfo di = new DirectoryInfo(backupPath);
         // The archives are sorted oldest first, so the low indices are the ones that get
         // compressed.
         FileInfo[] fileInfo = di.GetFiles(baseFileName + "_*" + extension)
            .OrderBy(fi => fi.LastWriteTimeUtc).ToArray();
         if (fileInfo.Length >= maxBackups)
         {
            // One extra file is compressed to leave room for the archive that Backup is about to
            // add. For example, maxBackups 5 with 7 archives gives toBackup 3, which leaves 4
            // archives, and the new one brings the count to 5.
            int toBackup = fileInfo.Length - maxBackups + 1;
            for (int i = 0; i < toBackup; i++)
            {
                // A skipped file still uses up one of the toBackup slots, so fewer files than
                // counted may be compressed in this pass.
                if (interProcess && FileInUse(fileInfo[i]))
                    continue;
                string unzipped = Path.GetFileNameWithoutExtension(fileInfo[i].ToString());
                //for interprocess logging, estimated last write time gets added to filename
                string zipFile = unzipped;
                if (interProcess)
                {
                    // The UTC write time is appended unless the name already contains it, so that
                    // zips from different processes do not share a name.
                    string estimatedWriteTime = "_" + fileInfo[i].LastWriteTimeUtc.ToString("yyyy_MM_dd_HH_mm_ss");
                    if (!unzipped.Contains(estimatedWriteTime))
                        zipFile += estimatedWriteTime;
                }
                string filePath = Path.Combine(backupPath, zipFile + ".zip");
                        // Zip up the log file
                        bool zipCreated = false;
                        try
                        {
                            // Create mode fails if the zip already exists. In that case zipCreated
                            // stays false, so the existing zip is kept.
                            using (ZipArchive logFileZip = ZipFile.Open(filePath, ZipArchiveMode.Create, System.Text.Encoding.UTF8))
                            {
                               zipCreated = true;
                               //don't store the full path in the archive
                               logFileZip.CreateEntryFromFile(Path.Combine(backupPath, unzipped + extension), zipFile + extension);
                            }
                            // The zip takes the log's write time, so CleanupZips orders zips by
                            // the age of the log rather than by the time of compression.
                            File.SetLastWriteTimeUtc(filePath, fileInfo[i].LastWriteTimeUtc);
                            // The source is deleted only after the zip has been written and
                            // closed.
                            fileInfo[i].Delete();
                        }
                        catch (Exception)
                        {
                            // A zip this run created is removed again, so a later run can retry.
                            if (zipCreated)
                                File.Delete(filePath);
                        }
            }
            
            // Zips are trimmed only when the archive threshold above is reached.
            CleanupZips(backupPath, baseFileName, ".zip", maxZipBackups);
         }
      }

      /// <summary>
      /// Check if the file cannot be opened exclusively.
      /// </summary>
      private static bool FileInUse(FileInfo file)
      {
         try
         {
            // Opening with FileShare.None fails while any other handle is open, and a missing file
            // also fails, so both cases count as in use.
            using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
            {
               stream.Close();
            }
         }//The file is unavailable because it is:
         //Still being written to or being processed by another thread
         //Does not exist (has already been processed)
         catch (Exception)
         {
            return true;
         }
         return false;
      }

      private static void CleanupZips(string backupPath, string baseFileName, string extension, int maxBackups)
      {
         try
         {
            if (!System.IO.Directory.Exists(backupPath))
               return;
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(backupPath);
             FileInfo[] fileInfo = di.GetFiles(baseFileName + "_*" + extension)
            .OrderBy(fi => fi.LastWriteTimeUtc).ToArray();
             if (fileInfo.Length > maxBackups)
             {
                 // For example, 12 zips with a limit of 10 deletes the 2 oldest. A delete that
                 // fails is skipped without retrying the next file.
                 int toDelete = fileInfo.Length - maxBackups;
                 for (int i = 0; i < toDelete; i++)
                 {
                    try
                    {
                        fileInfo[i].Delete();
                    }
                    catch (Exception)
                    {
                    }
                 }
             }
         }
         catch (Exception)
         {
         }

        }

      internal static void CleanupBackupsByAge(string backupPath, string baseFileName, string extension, TimeSpan age)
      {
         try
         {
            if (!Directory.Exists(backupPath))
               return;
            DirectoryInfo di = new DirectoryInfo(backupPath);
            DateTime now = DateTime.UtcNow;
            // The age test uses UTC on both sides, so a change to or from daylight saving does not
            // shift the cutoff.
            foreach (FileInfo fi in di.GetFiles(baseFileName + "_*" + extension).Where(fi => now - fi.LastWriteTimeUtc > age))
            {
               try//avoid exception if old is still open
               {
                  fi.Delete();
               }
               catch (Exception)
               { }
            }
         }
         catch (Exception) { }
      }
   }
}
