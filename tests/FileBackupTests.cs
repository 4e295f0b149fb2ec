/*
 * Tests FileBackup.Backup and FileMutex in a fresh temporary folder: each backup test writes
 * app.log with a fixed last write time, then checks which names the old subfolder holds
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using qualelia.Logging.Utility;
using qualelia.Utility;
using Xunit;

namespace qualelia.Logging.Tests
{
   public class FileBackupTests : IDisposable
   {
      /// <summary>
      /// xUnit makes one instance per test, so each test gets its own folder, which Dispose
      /// deletes.
      /// </summary>
      private readonly string folder = Path.Combine(Path.GetTempPath(), "qualelia-tests-" + Guid.NewGuid().ToString("N"));

      public FileBackupTests()
      {
         Directory.CreateDirectory(folder);
      }

      public void Dispose()
      {
         Directory.Delete(folder, true);
      }

      private string WriteLog(int day)
      {
         string file = Path.Combine(folder, "app.log");
         File.WriteAllText(file, "day " + day);
         // Backup names come from this time: day 2 gives app_2021_03_02_14_05_09.log, or
         // app_20210302.log under the pattern yyyyMMdd.
         File.SetLastWriteTime(file, new DateTime(2021, 3, day, 14, 5, 9));
         return file;
      }

      private string[] Backups()
      {
         return Directory.GetFiles(Path.Combine(folder, "old")).Select(Path.GetFileName).OrderBy(name => name).ToArray();
      }

      [Fact]
      public void BackupMovesOrCopiesTheFileUnderItsLastWriteTime()
      {
         string backupPath = Path.Combine(folder, "old");
         FileBackup.Backup(WriteLog(1), backupPath, "app", 5);
         Assert.False(File.Exists(Path.Combine(folder, "app.log")));

         // With a name pattern and a final true, the test expects the log to stay in place and a
         // copy of its text to go to the backup.
         FileBackup.Backup(WriteLog(2), backupPath, "app", 5, 5, "yyyyMMdd", true);
         Assert.True(File.Exists(Path.Combine(folder, "app.log")));

         Assert.Equal(new[] { "app_2021_03_01_14_05_09.log", "app_20210302.log" }, Backups());
         Assert.Equal("day 2", File.ReadAllText(Path.Combine(backupPath, "app_20210302.log")));
      }

      [Fact]
      public void FullFolderZipsTheOldestAndTrimsTheZips()
      {
         string backupPath = Path.Combine(folder, "old");
         for (int day = 1; day <= 4; day++)
            FileBackup.Backup(WriteLog(day), backupPath, "app", 2, 1);

         // Of four backups, the two newest logs stay, day 2 sits in a zip and day 1 is gone.
         Assert.Equal(new[] { "app_2021_03_02_14_05_09.zip", "app_2021_03_03_14_05_09.log", "app_2021_03_04_14_05_09.log" }, Backups());
      }

      [Fact]
      public void FileMutexRefusesASecondHolderUntilReleased()
      {
         using (FileMutex first = new FileMutex(folder))
         using (FileMutex second = new FileMutex(folder))
         {
            Assert.True(first.TryAcquire());
            // Both instances are in one process, so the second is turned away by the set of held
            // paths before it reaches the file lock.
            Assert.False(second.TryAcquire());
            first.Dispose();
            // Dispose on the first freed the path, and the using block's later Dispose of it does
            // nothing.
            Assert.True(second.TryAcquire());
         }
      }
   }
}
