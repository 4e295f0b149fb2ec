namespace qualelia.Logging
{
   /// <summary>
   /// Receives what garroVik logs through its callback methods.
   /// </summary>
   public interface IGarroVikCallback
   {
      /// <summary>
      /// Report a logged message.
      /// </summary>
      /// <param name="level">The level of the message.</param>
      /// <param name="message">The message.</param>
      /// <param name="bOverwrite">True if the message replaces the one reported before.</param>
      void Report(Level level, string message, bool bOverwrite);
   }
}
