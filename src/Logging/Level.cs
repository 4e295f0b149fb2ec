namespace qualelia.Logging
{
   /// <summary>
   /// The level of a log event.
   /// </summary>
   /// <remarks>A reference type, so that an event whose level is not set holds null.</remarks>
   public sealed class Level
   {
      /// <summary>
      /// Level of the events that help to debug.
      /// </summary>
      public static readonly Level Debug = new Level("Debug");

      /// <summary>
      /// Level of the events that inform.
      /// </summary>
      public static readonly Level Info = new Level("Info");

      /// <summary>
      /// Level of the events that tell of an error.
      /// </summary>
      public static readonly Level Exception = new Level("Exception");

      /// <summary>
      /// The name of the level.
      /// </summary>
      private string name;

      /// <summary>
      /// Create a new instance of the Level object.
      /// </summary>
      /// <param name="_name">The name of the level.</param>
      private Level(string _name)
      {
         name = _name;
      }

      /// <summary>
      /// Get the name of the level.
      /// </summary>
      /// <returns>The name of the level.</returns>
      public override string ToString()
      {
         return name;
      }
   }
}
