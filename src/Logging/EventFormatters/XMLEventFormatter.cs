using System.Globalization;
using System.Security;
using System.Text;

namespace qualelia.Logging.EventFormatters
{
   /// <summary>
   /// Formats an event as one XML element on one line.
   /// </summary>
   /// <remarks>What is null in the event is left out, and all text is escaped.</remarks>
   public class XMLEventFormatter : EventFormatter
   {
      /// <summary>
      /// Format the given event to one <c>event</c> element.
      /// </summary>
      /// <param name="_event">The event to be formatted.</param>
      /// <returns>The XML string of the event.</returns>
      public override string Format(Event _event)
      {
         StringBuilder sb = new StringBuilder("<event");
         AppendAttribute(sb, "timestamp", _event.Timestamp.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture));
         AppendAttribute(sb, "level", _event.Level);
         AppendAttribute(sb, "id", _event.ID);
         AppendAttribute(sb, "category", _event.Category);
         AppendAttribute(sb, "code", _event.Code);
         sb.Append('>');
         AppendElement(sb, "message", _event.Message);
         AppendElement(sb, "data", _event.Data);

         Context context = _event.Context;
         if (context != null)
         {
            sb.Append("<context");
            AppendAttribute(sb, "threadName", context.ThreadName);
            AppendAttribute(sb, "threadId", context.ThreadId);
            AppendAttribute(sb, "application", context.ApplicationName);
            AppendAttribute(sb, "system", context.SystemName);
            AppendAttribute(sb, "user", context.UserName);
            sb.Append('>');
            for (int i = 0; i < context.PropertyCount; i++)
            {
               sb.Append("<property");
               AppendAttribute(sb, "name", context.GetPropertyName(i));
               sb.Append('>').Append(Escape(context.GetProperty(i))).Append("</property>");
            }
            sb.Append("</context>");
         }
         return sb.Append("</event>").ToString();
      }

      /// <summary>
      /// Append an attribute unless its value is null.
      /// </summary>
      private static void AppendAttribute(StringBuilder _sb, string _name, object _value)
      {
         if (_value != null)
            _sb.Append(' ').Append(_name).Append("=\"").Append(Escape(_value.ToString())).Append('"');
      }

      /// <summary>
      /// Append an element holding the value's text unless the value is null.
      /// </summary>
      private static void AppendElement(StringBuilder _sb, string _name, object _value)
      {
         if (_value != null)
            _sb.Append('<').Append(_name).Append('>').Append(Escape(_value.ToString())).Append("</").Append(_name).Append('>');
      }

      /// <summary>
      /// Escape the XML markup characters, and the line breaks so that the event stays on one line.
      /// </summary>
      private static string Escape(string _text)
      {
         return SecurityElement.Escape(_text).Replace("\r", "&#xD;").Replace("\n", "&#xA;");
      }
   }
}
