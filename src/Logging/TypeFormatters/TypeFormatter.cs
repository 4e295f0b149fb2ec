namespace qualelia.Logging.TypeFormatters
{
   /// <summary>
   /// Base class of the formatters of a single data type.
   /// </summary>
   /// <seealso cref="qualelia.Logging.DataFormatter">The data formatter that the type formatter is added to.</seealso>
   public abstract class TypeFormatter
   {
      /// <summary>
      /// Get the data type that this formatter formats.
      /// </summary>
      public abstract System.Type SupportedType
      {
         get;
      }

      /// <summary>
      /// Get or set the data formatter that this formatter belongs to.
      /// </summary>
      public DataFormatter DataFormatter
      {
         get;
         set;
      }
   }
}
