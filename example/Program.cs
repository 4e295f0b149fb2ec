using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using qualelia.Logging;
using qualelia.Utility;

namespace qualelia.Logging.Example
{
   /// <summary>
   /// Shows the library in use: static logging with a context, logging with a callback, and
   /// backing up a log file.
   /// </summary>
   public class Program
   {
      /// <summary>
      /// A callback that prints what it is told.
      /// </summary>
      private class ConsoleCallback : IGarroVikCallback
      {
         public void Report(Level level, string message, bool bOverwrite)
         {
            Console.WriteLine("callback: " + level + ": " + message + " (overwrite: " + bOverwrite + ")");
         }
      }

      public static void Main()
      {
         // garroVik writes its events to the trace listeners; this one shows them on the console.
         Trace.Listeners.Add(new ConsoleTraceListener());
         Context.CurrentContext.SetProperty("session", "example-1");

         garroVik.Log("Example started", "startup");
         garroVik.Log(Level.Debug, 12.5m, "orders", "C100", "order-7");
         garroVik.LogFormat(Level.Info, "{0} items in {1} ms", 3, 17);
         try
         {
            throw new InvalidOperationException("Example failure");
         }
         catch (Exception e)
         {
            garroVik.Log(e);
         }

         IXplorerLogger xplorer = new garroVik();
         IGarroVikCallback callback = new ConsoleCallback();
         xplorer.Log(callback, true, "Step {0} of {1}", 1, 2);
         xplorer.LogError(callback, "Could not open {0}", "missing.cfg");

         string folder = Path.Combine(Path.GetTempPath(), "qualelia-example");
         if (Directory.Exists(folder))
            Directory.Delete(folder, true);
         Directory.CreateDirectory(folder);
         string logFile = Path.Combine(folder, "app.log");
         string backupFolder = Path.Combine(folder, "backup");
         for (int day = 1; day <= 4; day++)
         {
            File.WriteAllText(logFile, "log of day " + day);
            // The backup is named after the file's last write time.
            File.SetLastWriteTime(logFile, new DateTime(2026, 1, day, 8, 0, 0));
            FileBackup.Backup(logFile, backupFolder, "app", 2, 1);
         }
         Console.WriteLine("backup folder " + backupFolder + ":");
         foreach (string name in Directory.GetFiles(backupFolder).Select(Path.GetFileName).OrderBy(name => name))
            Console.WriteLine("  " + name);
      }
   }
}
