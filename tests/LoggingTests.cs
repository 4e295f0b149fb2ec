/*
 * Tests the logging path from the static garroVik calls and Logger's open, buffer and close rules
 * to the callback reports, the per-thread Context snapshot in each event and the one-line XML text
 * of Event. Output is caught by adding a StringWriter listener to Trace around a call, and tests
 * that replace garroVik's logger put it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using qualelia.Logging;
using Xunit;

// Trace.Listeners and garroVik.Logger are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace qualelia.Logging.Tests
{
   public class LoggingTests
   {
      /// <summary>
      /// Run the action and return the lines it wrote to the trace listeners.
      /// </summary>
      private static string[] TraceLines(Action _action)
      {
         StringWriter writer = new StringWriter();
         TextWriterTraceListener listener = new TextWriterTraceListener(writer);
         Trace.Listeners.Add(listener);
         try
         {
            _action();
         }
         finally
         {
            // Removed in finally so a failing action leaves no listener behind for the next test.
            Trace.Listeners.Remove(listener);
         }
         // Event text escapes its line breaks, so each entry is one event.
         return writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
      }

      /// <summary>
      /// Run the action with the given logger behind garroVik, then give garroVik back its own.
      /// </summary>
      private static void WithGarroVikLogger(Logger _logger, Action _action)
      {
         Logger original = garroVik.Logger;
         garroVik.Logger = _logger;
         try
         {
            _action();
         }
         finally
         {
            // Setting garroVik.Logger closes the logger it replaces, as a test below shows, so the
            // original is opened again before it goes back.
            original.Open();
            garroVik.Logger = original;
         }
      }

      private class RecordingCallback : IGarroVikCallback
      {
         public List<string> Reports = new List<string>();
         /// <summary>
         /// When set, Report throws after recording, to show that the caller swallows it.
         /// </summary>
         public bool Throws;

         public void Report(Level level, string message, bool bOverwrite)
         {
            Reports.Add(level + "|" + message + "|" + bOverwrite);
            if (Throws)
               throw new InvalidOperationException();
         }
      }

      [Fact]
      public void StaticCallsWriteOneXmlLineEachAtOnce()
      {
         string[] lines = TraceLines(() =>
         {
            garroVik.Log("hello", "startup");
            garroVik.Log(Level.Debug, "data", 42, "calc", "C7", "id1");
            garroVik.LogFormat(Level.Info, "{0} + {1}", 1, 2);
            garroVik.DebugFormat("debug {0}", "x");
            garroVik.Log(new InvalidOperationException("boom"));
         });

         // Five lines caught inside the action mean garroVik's own logger writes each event at
         // once rather than buffering until close.
         Assert.Equal(5, lines.Length);
         Assert.All(lines, line => Assert.StartsWith("<event ", line));
         Assert.Contains("level=\"Info\" category=\"startup\"><message>hello</message>", lines[0]);
         // Attributes come in the order timestamp, level, id, category, code, and null ones are
         // left out.
         Assert.Contains("level=\"Debug\" id=\"id1\" category=\"calc\" code=\"C7\"><message>data</message><data>42</data>", lines[1]);
         Assert.Contains("<message>1 + 2</message>", lines[2]);
         Assert.Contains("level=\"Debug\"><message>debug x</message>", lines[3]);
         // An exception that was never thrown has no stack trace, so its ToString is just type and
         // message.
         Assert.Contains("level=\"Exception\"><message>boom</message><data>System.InvalidOperationException: boom</data>", lines[4]);
      }

      [Fact]
      public void BufferingLoggerWritesInOrderAtCloseAndClosedLoggerWritesNothing()
      {
         Logger logger = Logger.CreateTraceLogger();
         Assert.False(logger.IsOpen);
         Assert.True(logger.IsBufferingEnabled);
         // A new logger is closed, so this event is dropped, not kept for later.
         string[] beforeOpen = TraceLines(() => logger.Log("dropped"));
         logger.Open();
         string[] whileOpen = TraceLines(() => { logger.Log("one"); logger.Log("two"); });
         string[] atClose = TraceLines(() => logger.Close());
         string[] afterClose = TraceLines(() => logger.Log("three"));

         Assert.Empty(beforeOpen);
         // While the logger is open with buffering on, nothing reaches the listeners until Close,
         // which writes the two in logged order.
         Assert.Empty(whileOpen);
         Assert.Equal(2, atClose.Length);
         Assert.Contains("<message>one</message>", atClose[0]);
         Assert.Contains("<message>two</message>", atClose[1]);
         Assert.False(logger.IsOpen);
         Assert.Empty(afterClose);
      }

      [Fact]
      public void SettingGarroVikLoggerClosesThePreviousAndNullSilences()
      {
         Logger first = Logger.CreateTraceLogger();
         first.Open();
         WithGarroVikLogger(first, () =>
         {
            string[] lines = TraceLines(() =>
            {
               garroVik.Log("kept");
               // Setting null closes the first logger and leaves garroVik nothing to write to.
               garroVik.Logger = null;
               garroVik.Log("silenced");
               // The pattern {0 would throw FormatException if formatted, so the test passing
               // shows that closed logging skips formatting.
               garroVik.DebugFormat("{0", "not formatted while closed");
            });

            Assert.False(first.IsOpen);
            Assert.Single(lines);
            Assert.Contains("<message>kept</message>", lines[0]);
         });
      }

      [Fact]
      public void CallbackGetsTextAndOverwriteFlagAndErrorsWithPrefix()
      {
         IXplorerLogger xplorer = new garroVik();
         RecordingCallback cb = new RecordingCallback();
         string[] lines = TraceLines(() =>
         {
            xplorer.Log(cb, true, "step {0} of {1}", 1, 2);
            xplorer.LogError(cb, "failed: {0}", "disk");
         });

         // Errors are reported at the Exception level with overwrite false; the callback gets the
         // bare text while the trace message gets the error prefix.
         Assert.Equal(new[] { "Info|step 1 of 2|True", "Exception|failed: disk|False" }, cb.Reports);
         Assert.Equal(2, lines.Length);
         Assert.Contains("level=\"Info\"><message>step 1 of 2</message>", lines[0]);
         Assert.Contains("level=\"Exception\"><message>**** ERROR **** : failed: disk</message>", lines[1]);
      }

      [Fact]
      public void ErrorsReachTheCallbackWhileClosedAndThrowingCallbackIsIgnored()
      {
         IXplorerLogger xplorer = new garroVik();
         RecordingCallback cb = new RecordingCallback();
         cb.Throws = true;
         WithGarroVikLogger(null, () =>
         {
            string[] lines = TraceLines(() =>
            {
               xplorer.LogError(cb, "while closed");
               xplorer.Log(cb, false, "info while closed");
            });

            Assert.Empty(lines);
            // Both reports arrive though no logger is set and each Report throws, so the callback
            // is reached whatever the logger's state and its exceptions do not escape.
            Assert.Equal(new[] { "Exception|while closed|False", "Info|info while closed|False" }, cb.Reports);
         });
      }

      [Fact]
      public void ContextIsPerThreadSortedAndCopiedIntoEachEvent()
      {
         Context context = Context.CurrentContext;
         context.ClearProperties();
         context.SetProperty("user", "ann");
         context.SetProperty("app", "shop");
         context.SetProperty("zone", "eu");
         context.RemoveProperty("zone");
         Context snapshot = context.Copy();
         context.SetProperty("user", "bob");

         // Names are kept sorted, so app comes before user and index 1 is user; zone was removed.
         Assert.Equal(new[] { "app", "user" }, context.PropertyNames);
         Assert.Equal("app", context.GetPropertyName(0));
         Assert.Equal("bob", context.GetProperty(1));
         Assert.Equal("ann", snapshot.GetProperty("user"));
         // The copy keeps ann after the live context changes, and it is read only.
         Assert.False(snapshot.IsMutable);

         Context other = null;
         Thread thread = new Thread(() => other = Context.CurrentContext);
         thread.Start();
         thread.Join();
         Assert.NotSame(context, other);
         // A new thread gets a context of its own with no properties.
         Assert.Empty(other.PropertyNames);

         Logger logger = Logger.CreateTraceLogger();
         logger.Open();
         // Log copies the context when called, so the buffered event keeps bob even though carl is
         // set before Close.
         logger.Log("with context");
         context.SetProperty("user", "carl");
         string[] lines = TraceLines(() => logger.Close());
         // Cleared so later tests on this thread start with no properties.
         context.ClearProperties();

         Assert.Contains("<property name=\"app\">shop</property><property name=\"user\">bob</property></context>", lines[0]);
      }

      [Fact]
      public void ClearPropertiesAfterManyUnreadPropertiesLeavesNone()
      {
         Context context = Context.CurrentContext;
         for (int i = 0; i < 60; i++)
            context.SetProperty("p" + i, "v");

         context.ClearProperties();

         Assert.Equal(0, context.PropertyCount);
         Assert.Empty(context.PropertyNames);
      }

      [Fact]
      public void EventToStringIsOneEscapedXmlElementWithoutNulls()
      {
         Event _event = new Event(new DateTime(2021, 3, 3, 14, 5, 9), Level.Info, "a < b & \"c\"\nnext", null, "cat", null);
         // The message is set once, so this second set is ignored, while Data can still be set.
         _event.Message = "ignored, the message is set once";
         _event.Data = "x>y";

         string text = _event.ToString();

         // Only the part of the timestamp before the offset is checked, as zzz writes the local
         // zone's offset.
         Assert.StartsWith("<event timestamp=\"2021-03-03T14:05:09.000", text);
         Assert.EndsWith("level=\"Info\" category=\"cat\"><message>a &lt; b &amp; &quot;c&quot;&#xA;next</message><data>x&gt;y</data></event>", text);
         Assert.Matches("^<event timestamp=\"[^\"]+\"></event>$", new Event().ToString());
      }
   }
}
