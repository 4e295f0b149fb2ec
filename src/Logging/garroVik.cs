/*
 * Sends log calls from anywhere in the program to one shared Logger held in a static field. The
 * static constructor creates and opens that logger before first use, and the Logger setter can
 * replace it, closing the old one if it is open. Every static Log, LogFormat and DebugFormat
 * overload first checks that a logger is set and open, and skips the call otherwise. The instance
 * methods implementing IXplorerLogger write to the same shared logger and then also report the
 * message to an optional IGarroVikCallback. Errors go out at Exception level.
 */
using System;


namespace qualelia.Logging
{
	/// <summary>
	/// Instances hold no state of their own, so every instance and every static method share the
	/// one static logger.
	/// </summary>
	public class garroVik : IXplorerLogger
	{
		#region OBJECT

		//This object provides logging for other objects
		static Logger logger;		
		
		//static constructor is thread-safe
		static garroVik()
		{
			// Buffering is turned off and the logger is opened here because the static methods
			// skip a closed logger and would otherwise drop everything until someone opened it.
			logger = qualelia.Logging.Logger.CreateTraceLogger();
			logger.IsBufferingEnabled = false;
			logger.Open();
		}
		public static Logger Logger
		{
			get { return logger; }
			// Closes the previous logger only if it is open, then stores value without opening it,
			// so the caller must open a new logger or every static call skips it; assigning null
			// turns all logging off.
			set
			{
				if (logger != null)
					if (logger.IsOpen)
						logger.Close();
				logger = value;
			}
		}
				
		#endregion

		#region STATIC LOG FORMAT
		/// <summary>
		/// Level, format string and argument are passed through unchanged, and formatting is left
		/// to Logger.LogFormat.
		/// </summary>
		public static void LogFormat(Level _level, string _message, object obj1)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.LogFormat(_level, _message, obj1);
			}
		}
		public static void LogFormat(Level _level, string _message, object obj1, object obj2)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.LogFormat(_level, _message, obj1, obj2);
			}
		}
		public static void LogFormat(Level _level, string _message, object obj1, object obj2, object obj3)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.LogFormat(_level, _message, obj1, obj2, obj3);
			}
		}
		#endregion

		#region STATIC LOG METHODS
		/// <summary>
		/// This null-and-open check, repeated in each overload below, comes before the call so that
		/// a message sent with no usable logger is dropped instead of attempted.
		/// </summary>
		public static void Log(string _message)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message);
			}
		}

		public static void Log(string _message, string _category)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message, _category);
			}
		}


		public static void Log(Level _level, string _message)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message);
			}
		}

		public static void Log(Level _level, string _message, string _category)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message, _category);
			}
		}

		public static void Log(string _message, string _category, string _code)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message, _category, _code);
			}
		}

		public static void Log(string _message, string _category, string _code, string _id)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message, _category, _code, _id);
			}
		}

		public static void Log(Level _level, string _message, string _category, string _code)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message, _category, _code);
			}
		}

		public static void Log(Level _level, string _message, string _category, string _code, string _id)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message, _category, _code, _id);
			}
		}

		public static void Log(string _message, object _data)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message, _data);
			}
		}

		public static void Log(string _message, object _data, string _category)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message, _data, _category);
			}
		}

		public static void Log(Level _level, string _message, object _data)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message, _data);
			}
		}

		public static void Log(Level _level, string _message, object _data, string _category)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message, _data, _category);
			}
		}

		public static void Log(string _message, object _data, string _category, string _code)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message, _data, _category, _code);
			}
		}

		public static void Log(string _message, object _data, string _category, string _code, string _id)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_message, _data, _category, _code, _id);
			}
		}


		public static void Log(Level _level, string _message, object _data, string _category, string _code)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message, _data, _category, _code);
			}
		}

		public static void Log(Level _level, string _message, object _data, string _category, string _code, string _id)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _message, _data, _category, _code, _id);
			}
		}

		public static void Log(object _data)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_data);
			}
		}

		public static void Log(object _data, string _category)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_data, _category);
			}
		}

		public static void Log(Level _level, object _data)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _data);
			}
		}

		public static void Log(Level _level, object _data, string _category)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _data, _category);
			}
		}

		public static void Log(object _data, string _category, string _code)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_data, _category, _code);
			}
		}

		public static void Log(object _data, string _category, string _code, string _id)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_data, _category, _code, _id);
			}
		}

		public static void Log(Level _level, object _data, string _category, string _code)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _data, _category, _code);
			}
		}

		public static void Log(Level _level, object _data, string _category, string _code, string _id)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_level, _data, _category, _code, _id);
			}
		}
				
		public static void Log(Exception _exception)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_exception);
			}
		}

		public static void Log(Exception _exception, string _id)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(_exception, _id);
			}
		}
		/// <summary>
		/// Formats locally and logs the result at Debug level; because String.Format sits inside
		/// the guard, a format string with more placeholders than arguments throws only while the
		/// logger is open.
		/// </summary>
		public static void DebugFormat(string _message, Object obj1)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(Level.Debug, String.Format(_message, obj1));
			}
		}

		public static void DebugFormat(string _message, Object obj1, Object obj2)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(Level.Debug, String.Format(_message, obj1, obj2));
			}
		}

		public static void DebugFormat(string _message, Object obj1, Object obj2, Object obj3)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(Level.Debug, String.Format(_message, obj1, obj2, obj3));
			}
		}
		/// <summary>
		/// When no extra arguments are given the message is logged as given, so "{x}" is written
		/// literally rather than parsed as a placeholder.
		/// </summary>
		public static void DebugFormat(String _message, params object[] args)
		{
			if (logger != null && logger.IsOpen)
			{
				logger.Log(Level.Debug, args.Length != 0 ? String.Format(_message, args) : _message); //format can throw exception -> reason for this if
			}
		}
		#endregion

		#region Interface implementation callback
		/// <summary>
		/// Writes at the logger's default level, then forwards the same text and bOverwrite to the
		/// callback as Info.
		/// </summary>
		public void Log(IGarroVikCallback cb, bool bOverwrite, string msg)
		{
			garroVik.Log(msg);
			// With a null cb the message goes only to the logger.
			if (cb != null)
			{
				// Exceptions from Report are swallowed, so a failing callback cannot stop the
				// caller; the logger entry has already been written by this point.
				try
				{
					cb.Report(qualelia.Logging.Level.Info, msg, bOverwrite);
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// String.Format runs before the logger or cb is checked, so a malformed msg throws from
		/// this method even when neither would receive it.
		/// </summary>
		public void Log(IGarroVikCallback cb, bool bOverwrite, string msg, object obj1)
		{
			Log(cb, bOverwrite, String.Format(msg, obj1));
		}

		public void Log(IGarroVikCallback cb, bool bOverwrite, string msg, object obj1, object obj2)
		{
			Log(cb, bOverwrite, String.Format(msg, obj1, obj2));
		}

		/// <summary>
		/// Overload resolution sends the formatted string to the non-params LogError(cb, msg)
		/// rather than back into this method.
		/// </summary>
		public void LogError(IGarroVikCallback cb, string msg, params object[] args)
		{
			LogError(cb, String.Format(msg, args));
		}

		/// <summary>
		/// The formatted string binds to the three-argument string overload, not to this params
		/// overload again.
		/// </summary>
		public void Log(IGarroVikCallback cb, bool bOverwrite, string msg, params object[] args)
		{
			Log(cb, bOverwrite, String.Format(msg, args));
		}

		public void LogError(IGarroVikCallback cb, string msg)
		{
			if (logger != null && logger.IsOpen)
			{
				// The logger copy gets a fixed ERROR prefix and Exception level, while the
				// callback below receives the bare msg with bOverwrite set to false.
				logger.Log(Level.Exception, "**** ERROR **** : " + msg);
			}

			if (cb != null)
			{
				try
				{
					cb.Report(Level.Exception, msg, false);
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Formats first, then follows the same logger-then-callback path as the single-string
		/// LogError.
		/// </summary>
		public void LogError(IGarroVikCallback cb, string msg, object obj1)
		{
			LogError(cb, String.Format(msg, obj1));
		}
		public void LogError(IGarroVikCallback cb, string msg, object obj1, object obj2)
		{
			LogError(cb, String.Format(msg, obj1, obj2));
		}
		#endregion
	}
}
