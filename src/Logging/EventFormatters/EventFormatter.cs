namespace qualelia.Logging.EventFormatters
{
   /// <summary>
   /// Base class of the event formatters.
   /// </summary>
   /// <remarks>This class takes an event and returns its log string.</remarks>
   public abstract class EventFormatter
   {
      /// <summary>
      /// Format the given event to a string.
      /// </summary>
      /// <param name="_event">The event to be formatted.</param>
      /// <returns>The log string of the event.</returns>
      public abstract string Format(Event _event);
   }
}
