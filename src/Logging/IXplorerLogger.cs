namespace qualelia.Logging
{
   /// <summary>
   /// A logger that also reports what it logs to a callback.
   /// </summary>
   public interface IXplorerLogger
   {
      /// <summary>
      /// Log a message and report it to the callback.
      /// </summary>
      void Log(IGarroVikCallback cb, bool bOverwrite, string msg);

      /// <summary>
      /// Log a formatted message and report it to the callback.
      /// </summary>
      void Log(IGarroVikCallback cb, bool bOverwrite, string msg, object obj1);

      /// <summary>
      /// Log a formatted message and report it to the callback.
      /// </summary>
      void Log(IGarroVikCallback cb, bool bOverwrite, string msg, object obj1, object obj2);

      /// <summary>
      /// Log a formatted message and report it to the callback.
      /// </summary>
      void Log(IGarroVikCallback cb, bool bOverwrite, string msg, params object[] args);

      /// <summary>
      /// Log an error and report it to the callback.
      /// </summary>
      void LogError(IGarroVikCallback cb, string msg);

      /// <summary>
      /// Log a formatted error and report it to the callback.
      /// </summary>
      void LogError(IGarroVikCallback cb, string msg, object obj1);

      /// <summary>
      /// Log a formatted error and report it to the callback.
      /// </summary>
      void LogError(IGarroVikCallback cb, string msg, object obj1, object obj2);

      /// <summary>
      /// Log a formatted error and report it to the callback.
      /// </summary>
      void LogError(IGarroVikCallback cb, string msg, params object[] args);
   }
}
