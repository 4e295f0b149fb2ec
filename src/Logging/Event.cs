using System;
using qualelia.Logging.Common;
using qualelia.Logging.EventFormatters;

namespace qualelia.Logging
{
   /// <summary>
   /// A single log event.
   /// </summary>
   /// <remarks>This class abstracts all the information carried in a event.</remarks>
   /// <seealso cref="qualelia.Logging.EventFormatters.EventFormatter">The class that returns the log string of this object.</seealso>
   public sealed class Event
   {
		/// <summary>
		/// The event context
		/// </summary>
		private Context context;

		/// <summary>
		/// The event id.
		/// </summary>
		private string id;

		/// <summary>
		/// The level of the event.
		/// </summary>
		private Level level;

		/// <summary>
		/// The timestamp of the event.
		/// </summary>
		private DateTime timestamp;

		/// <summary>
		/// The message of the event.
		/// </summary>
		private string message;

		/// <summary>
		/// The custom data object of the event.
		/// </summary>
		private object data;

		/// <summary>
		/// The category class of the event.
		/// </summary>
		private string category;

		/// <summary>
		/// The error code of the event.
		/// </summary>
		private string code;

		/// <summary>
		/// The static Formatter object to format the event.
		/// </summary>
		private static EventFormatter eventFormatter = new XMLEventFormatter();

		/// <summary>
		/// Methods to get or set the context of the event.
		/// </summary>
		public Context Context
		{
			get
			{
				return context;
			}
			set
			{
				// The first non-null value stays; later assignments are ignored without an error.
				if (context == null)
					context = value;
			}
		}

		/// <summary>
		/// Methods to get or set the event id.
		/// </summary>
		public string ID
		{
			get
			{
				return id;
			}
			set
			{
				if (id == null)
					id = value;
			}
		}

		/// <summary>
		/// Methods to get or set the level of the event.
		/// </summary>
		public Level Level
		{
			get
			{
				return level;
			}
			set
			{
				// Level is a reference type here, and once it is set it cannot be replaced.
				if (level == null)
					level = value;
			}
		}

		/// <summary>
		/// Method to get the timestamp of the event.
		/// </summary>
		public DateTime Timestamp
		{
			get
			{
				return timestamp;
			}
		}

		/// <summary>
		/// Methods to get or set the message of the event.
		/// </summary>
		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				if (message == null)
					message = value;
			}
		}

		/// <summary>
		/// Methods to get or set the custom data object of the event.
		/// </summary>
		public object Data
		{
			get
			{
				return data;
			}
			set
			{
				// Data set to null can be set again later, because only a null field accepts a
				// value.
				if (data == null)
					data = value;
			}
		}

		/// <summary>
		/// Methods to get or set the category class of the event.
		/// </summary>
		public string Category
		{
			get
			{
				return category;
			}
			set
			{
				if (category == null)
					category = value;
			}
		}

		/// <summary>
		/// Methods to get or set the error code of the event.
		/// </summary>
		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				if (code == null)
					code = value;
			}
		}

      /// <summary>
      /// Create a new instance of the Event object.
      /// Timestamp of an event object created by this constructor is set to the current date and time.
      /// </summary>
      public Event()
      {
         // The timestamp is local time and has no public setter, so it stays as set at
         // construction.
         timestamp = DateTime.Now;
      }


      /// <summary>
      /// Create a new instance of the Event object using the supplied timestamp.
      /// </summary>
      /// <param name="_timestamp">The timestamp to be used for the event.</param>
      public Event(DateTime _timestamp)
      {
         timestamp = _timestamp;
      }


      /// <summary>
      /// Create a new instance of the Event object using the supplied level,
      /// message, custom data object, category and code.
      /// Timestamp of an event object created by this constructor is set to the current date and time.
      /// </summary>
      /// <param name="_level">The level to be used for the event.</param>
      /// <param name="_message">The message to be used for the event.</param>
      /// <param name="_data">The data object to be used for the event.</param>
      /// <param name="_category">The event category to be used for the event.</param>
      /// <param name="_code">The error code to be used for the event.</param>
      public Event(
         Level _level,
         string _message,
         object _data,
         string _category,
         string _code)
      {
         timestamp = DateTime.Now;
         level = _level;
         message = _message;
         data = _data;
         category = _category;
         code = _code;

         // Context and id are left null so that they can still be set once through their
         // properties.
         context = null;
         id = null;
      }


      /// <summary>
      /// Create a new instance of the Event object using the supplied timestamp
      /// level, message, custom data object, category and code.
      /// </summary>
      /// <param name="_level">The level to be used for the event.</param>
      /// <param name="_message">The message to be used for the event.</param>
      /// <param name="_data">The data object to be used for the event.</param>
      /// <param name="_category">The event category to be used for the event.</param>
      /// <param name="_code">The error code to be used for the event.</param>
      /// <param name="_timestamp">The timestamp to be used for the event.</param>
      public Event(
         DateTime _timestamp,
         Level _level,
         string _message,
         object _data,
         string _category,
         string _code)
      {
         timestamp = _timestamp;
         level = _level;
         message = _message;
         data = _data;
         category = _category;
         code = _code;

         context = null;
         id = null;
      }

      
      /// <summary>
      /// Create a new instance of the Event object using the supplied id
      /// level, message, custom data object, category and code.
      /// Timestamp of an event object created by this constructor is set to the current date and time.
      /// </summary>
      /// <param name="_level">The level to be used for the event.</param>
      /// <param name="_message">The message to be used for the event.</param>
      /// <param name="_data">The data object to be used for the event.</param>
      /// <param name="_category">The event category to be used for the event.</param>
      /// <param name="_code">The error code to be used for the event.</param>
      /// <param name="_id">The event id to be used for the event.</param>
      public Event(
         Level _level,
         string _message,
         object _data,
         string _category,
         string _code,
         string _id)
      {
         timestamp = DateTime.Now;
         level = _level;
         message = _message;
         data = _data;
         category = _category;
         code = _code;
         id = _id;

         // Only the context stays open for one later assignment.
         context = null;
      }


      /// <summary>
      /// Create a new instance of the Event object using the supplied 
      /// timestamp, level, message, custom data object, category and code.
      /// </summary>
      /// <param name="_level">The level to be used for the event.</param>
      /// <param name="_message">The message to be used for the event.</param>
      /// <param name="_data">The data object to be used for the event.</param>
      /// <param name="_category">The event category to be used for the event.</param>
      /// <param name="_code">The error code to be used for the event.</param>
      /// <param name="_id">The event id to be used for the event.</param>
      /// <param name="_timestamp">The timestamp to be used for the event.</param>
      public Event(
         DateTime _timestamp,
         Level _level,
         string _message,
         object _data,
         string _category,
         string _code,
         string _id)
      {
         timestamp = _timestamp;
         level = _level;
         message = _message;
         data = _data;
         category = _category;
         code = _code;
         id = _id;

         context = null;
      }

      /// <summary>
      /// Get the string representation of the Event object.
      /// </summary>
      /// <returns>A string representation of the Event.</returns>
      public override string ToString()
      {
         // The text comes from the shared formatter, so it reflects the fields at the moment of
         // the call.
         return eventFormatter.Format(this);
      }
   }
}
