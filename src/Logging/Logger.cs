using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace qualelia.Logging
{
   /// <summary>
   /// Turns log calls into events and writes them, one line each, to the process's trace
   /// listeners.
   /// </summary>
   /// <remarks>A new logger is closed and buffers its events until it is closed.</remarks>
   public class Logger
   {
      /// <summary>
      /// The level of the events logged without a level.
      /// </summary>
      private static readonly Level DEFAULT_LEVEL = Level.Info;

      /// <summary>
      /// The events kept while buffering, in the order they were logged.
      /// </summary>
      private List<Event> buffer = new List<Event>();

      /// <summary>
      /// Boolean value to detect if the events are kept until the logger is closed.
      /// </summary>
      private bool isBufferingEnabled = true;

      /// <summary>
      /// Boolean value to detect if the logger is open.
      /// </summary>
      private bool isOpen;

      /// <summary>
      /// Monitor to synchronize the writing of the events.
      /// </summary>
      private Object monitor = new Object();

      /// <summary>
      /// Private constructor; a logger is made by <see cref="CreateTraceLogger"/>.
      /// </summary>
      private Logger()
      {
      }

      /// <summary>
      /// Create a closed logger that writes to <see cref="System.Diagnostics.Trace"/>.
      /// </summary>
      /// <returns>The new logger.</returns>
      public static Logger CreateTraceLogger()
      {
         return new Logger();
      }

      /// <summary>
      /// Get or set if the events are kept and written when the logger is closed.
      /// </summary>
      public bool IsBufferingEnabled
      {
         set
         {
            isBufferingEnabled = value;
         }
         get
         {
            return isBufferingEnabled;
         }
      }

      /// <summary>
      /// Get if the logger is open.
      /// </summary>
      public bool IsOpen
      {
         get
         {
            return isOpen;
         }
      }

      /// <summary>
      /// Open the logger, so that it writes what is logged.
      /// </summary>
      public void Open()
      {
         lock (monitor)
         {
            isOpen = true;
         }
      }

      /// <summary>
      /// Write the kept events and close the logger; a closed logger writes nothing.
      /// </summary>
      public void Close()
      {
         lock (monitor)
         {
            foreach (Event _event in buffer)
               Trace.WriteLine(_event.ToString());
            buffer.Clear();
            Trace.Flush();
            isOpen = false;
         }
      }

      /// <summary>
      /// Log a formatted message at the given level.
      /// </summary>
      public void LogFormat(Level _level, string _message, object obj1)
      {
         Log(_level, String.Format(_message, obj1));
      }

      /// <summary>
      /// Log a formatted message at the given level.
      /// </summary>
      public void LogFormat(Level _level, string _message, object obj1, object obj2)
      {
         Log(_level, String.Format(_message, obj1, obj2));
      }

      /// <summary>
      /// Log a formatted message at the given level.
      /// </summary>
      public void LogFormat(Level _level, string _message, object obj1, object obj2, object obj3)
      {
         Log(_level, String.Format(_message, obj1, obj2, obj3));
      }

      /// <summary>
      /// Log a message at the default level.
      /// </summary>
      public void Log(string _message)
      {
         Log(DEFAULT_LEVEL, _message, null, null, null, null);
      }

      /// <summary>
      /// Log a message of a category at the default level.
      /// </summary>
      public void Log(string _message, string _category)
      {
         Log(DEFAULT_LEVEL, _message, null, _category, null, null);
      }

      /// <summary>
      /// Log a message at the given level.
      /// </summary>
      public void Log(Level _level, string _message)
      {
         Log(_level, _message, null, null, null, null);
      }

      /// <summary>
      /// Log a message of a category at the given level.
      /// </summary>
      public void Log(Level _level, string _message, string _category)
      {
         Log(_level, _message, null, _category, null, null);
      }

      /// <summary>
      /// Log a message with a category and code at the default level.
      /// </summary>
      public void Log(string _message, string _category, string _code)
      {
         Log(DEFAULT_LEVEL, _message, null, _category, _code, null);
      }

      /// <summary>
      /// Log a message with a category, code and id at the default level.
      /// </summary>
      public void Log(string _message, string _category, string _code, string _id)
      {
         Log(DEFAULT_LEVEL, _message, null, _category, _code, _id);
      }

      /// <summary>
      /// Log a message with a category and code at the given level.
      /// </summary>
      public void Log(Level _level, string _message, string _category, string _code)
      {
         Log(_level, _message, null, _category, _code, null);
      }

      /// <summary>
      /// Log a message with a category, code and id at the given level.
      /// </summary>
      public void Log(Level _level, string _message, string _category, string _code, string _id)
      {
         Log(_level, _message, null, _category, _code, _id);
      }

      /// <summary>
      /// Log a message and data at the default level.
      /// </summary>
      public void Log(string _message, object _data)
      {
         Log(DEFAULT_LEVEL, _message, _data, null, null, null);
      }

      /// <summary>
      /// Log a message and data of a category at the default level.
      /// </summary>
      public void Log(string _message, object _data, string _category)
      {
         Log(DEFAULT_LEVEL, _message, _data, _category, null, null);
      }

      /// <summary>
      /// Log a message and data at the given level.
      /// </summary>
      public void Log(Level _level, string _message, object _data)
      {
         Log(_level, _message, _data, null, null, null);
      }

      /// <summary>
      /// Log a message and data of a category at the given level.
      /// </summary>
      public void Log(Level _level, string _message, object _data, string _category)
      {
         Log(_level, _message, _data, _category, null, null);
      }

      /// <summary>
      /// Log a message and data with a category and code at the default level.
      /// </summary>
      public void Log(string _message, object _data, string _category, string _code)
      {
         Log(DEFAULT_LEVEL, _message, _data, _category, _code, null);
      }

      /// <summary>
      /// Log a message and data with a category, code and id at the default level.
      /// </summary>
      public void Log(string _message, object _data, string _category, string _code, string _id)
      {
         Log(DEFAULT_LEVEL, _message, _data, _category, _code, _id);
      }

      /// <summary>
      /// Log a message and data with a category and code at the given level.
      /// </summary>
      public void Log(Level _level, string _message, object _data, string _category, string _code)
      {
         Log(_level, _message, _data, _category, _code, null);
      }

      /// <summary>
      /// Log data at the default level.
      /// </summary>
      public void Log(object _data)
      {
         Log(DEFAULT_LEVEL, null, _data, null, null, null);
      }

      /// <summary>
      /// Log data of a category at the default level.
      /// </summary>
      public void Log(object _data, string _category)
      {
         Log(DEFAULT_LEVEL, null, _data, _category, null, null);
      }

      /// <summary>
      /// Log data at the given level.
      /// </summary>
      public void Log(Level _level, object _data)
      {
         Log(_level, null, _data, null, null, null);
      }

      /// <summary>
      /// Log data of a category at the given level.
      /// </summary>
      public void Log(Level _level, object _data, string _category)
      {
         Log(_level, null, _data, _category, null, null);
      }

      /// <summary>
      /// Log data with a category and code at the default level.
      /// </summary>
      public void Log(object _data, string _category, string _code)
      {
         Log(DEFAULT_LEVEL, null, _data, _category, _code, null);
      }

      /// <summary>
      /// Log data with a category, code and id at the default level.
      /// </summary>
      public void Log(object _data, string _category, string _code, string _id)
      {
         Log(DEFAULT_LEVEL, null, _data, _category, _code, _id);
      }

      /// <summary>
      /// Log data with a category and code at the given level.
      /// </summary>
      public void Log(Level _level, object _data, string _category, string _code)
      {
         Log(_level, null, _data, _category, _code, null);
      }

      /// <summary>
      /// Log data with a category, code and id at the given level.
      /// </summary>
      public void Log(Level _level, object _data, string _category, string _code, string _id)
      {
         Log(_level, null, _data, _category, _code, _id);
      }

      /// <summary>
      /// Log an exception at the Exception level, its message as message and itself as data.
      /// </summary>
      public void Log(Exception _exception)
      {
         Log(Level.Exception, _exception.Message, _exception, null, null, null);
      }

      /// <summary>
      /// Log an exception with an id at the Exception level, its message as message and itself as data.
      /// </summary>
      public void Log(Exception _exception, string _id)
      {
         Log(Level.Exception, _exception.Message, _exception, null, null, _id);
      }

      /// <summary>
      /// Log a message and data with a category, code and id at the given level, or at the default
      /// level when none is given. The event carries a snapshot of the calling thread's context.
      /// </summary>
      public void Log(Level _level, string _message, object _data, string _category, string _code, string _id)
      {
         Event _event = new Event(_level ?? DEFAULT_LEVEL, _message, _data, _category, _code, _id);
         _event.Context = Context.CurrentContext.Copy();
         lock (monitor)
         {
            if (!isOpen)
               return;
            if (isBufferingEnabled)
               buffer.Add(_event);
            else
            {
               Trace.WriteLine(_event.ToString());
               Trace.Flush();
            }
         }
      }
   }
}
