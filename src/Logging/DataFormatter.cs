using System;
using System.Text;
using System.Collections;
using qualelia.Logging.Common;
using qualelia.Logging.TypeFormatters;

namespace qualelia.Logging
{
   /// <summary>
   /// Base class of the data formatters.
   /// </summary>
   /// <remarks>This class will take a .NET type object and return a string representation of the object.</remarks>
   /// <seealso cref="qualelia.Logging.TypeFormatters.TypeFormatter">The formatter class for individual data type.</seealso>
   public abstract class DataFormatter
   {
      /// <summary>
      /// Maximum nesting levels that have to be formatted.
      /// </summary>
      private int maximumDepth = 20;

      private const String DEFAULT_TRUE_VALUE = "true";
      private const String DEFAULT_FALSE_VALUE = "false";

      /// <summary>
      /// The encoding to be used for the data format.
      /// </summary>
      private Encoding encoding = Encoding.UTF8;

      /// <summary>
      /// Array to hold all the TypeFormatters.
      /// This array is used for quick linear search if the number of TypeFormatters is low.
      /// </summary>
      private TypeFormatter[] typeFormatters = new TypeFormatter[100];

      /// <summary>
      /// Hash table to hold list of TypeFormatter objects identified by their data types.
      /// This hash table is faster when the number of TypeFormatters is large.
      /// </summary>
      private Hashtable typeFormattersMap = new Hashtable(100);

      /// <summary>
      /// The actual number of TypeFormatter objects in the typeFormatters array.
      /// </summary>
      private int typeFormatterCount;

      /// <summary>
      /// String representation of true value.
      /// </summary>
      protected string trueValue = DEFAULT_TRUE_VALUE;

      /// <summary>
      /// String representation of false value.
      /// </summary>
      protected string falseValue = DEFAULT_FALSE_VALUE;

      /// <summary>
      /// The format to convert the DateTime object to string.
      /// </summary>
      protected string dateTimeFormat = "";

      /// <summary>
      /// The format to convert the Decimal object to string.
      /// </summary>
      protected String decimalFormat;

      /// <summary>
      /// The format to convert the Double object to string.
      /// </summary>
      protected String doubleFormat;

      /// <summary>
      /// The format to convert the Float object to string.
      /// </summary>
      protected String floatFormat;

      /// <summary>
      /// The format to convert the Integer object to string.
      /// </summary>
      protected String integerFormat;

      /// <summary>
      /// The format to convert the Long object to string.
      /// </summary>
      protected String longFormat;

      /// <summary>
      /// Boolean value to detect if a Dictionary or Map should be sorted before formatting.
      /// </summary>
      protected bool isKeySortingEnabled;

      /// <summary>
      /// Boolean value to detect if a List should be sorted before formatting.
      /// </summary>
      protected bool isListSortingEnabled;

      /// <summary>
      /// Monitor to synchronize the data getters and setters.
      /// </summary>
      protected Object monitor = new Object();

      /// <summary>
      /// The String data type as an Object.
      /// </summary>
      protected static readonly Type STRING = Type.GetType("System.String");
      /// <summary>
      /// The Boolean data type as an Object.
      /// </summary>
      protected static readonly Type BOOLEAN = Type.GetType("System.Boolean");
      /// <summary>
      /// The Byte data type as an Object.
      /// </summary>
      protected static readonly Type BYTE = Type.GetType("System.Byte");
      /// <summary>
      /// The SByte data type as an Object.
      /// </summary>
      protected static readonly Type SBYTE = Type.GetType("System.SByte");
      /// <summary>
      /// The Int16 data type as an Object.
      /// </summary>
      protected static readonly Type INT16 = Type.GetType("System.Int16");
      /// <summary>
      /// The UInt16 data type as an Object.
      /// </summary>
      protected static readonly Type UINT16 = Type.GetType("System.UInt16");
      /// <summary>
      /// The Int32 data type as an Object.
      /// </summary>
      protected static readonly Type INT32 = Type.GetType("System.Int32");
      /// <summary>
      /// The UInt32 data type as an Object.
      /// </summary>
      protected static readonly Type UINT32 = Type.GetType("System.UInt32");
      /// <summary>
      /// The Int64 data type as an Object.
      /// </summary>
      protected static readonly Type INT64 = Type.GetType("System.Int64");
      /// <summary>
      /// The UInt64 data type as an Object.
      /// </summary>
      protected static readonly Type UINT64 = Type.GetType("System.UInt64");
      /// <summary>
      /// The Char data type as an Object.
      /// </summary>
      protected static readonly Type CHAR = Type.GetType("System.Char");
      /// <summary>
      /// The Double data type as an Object.
      /// </summary>
      protected static readonly Type DOUBLE = Type.GetType("System.Double");
      /// <summary>
      /// The Single data type as an Object.
      /// </summary>
      protected static readonly Type SINGLE = Type.GetType("System.Single");
      /// <summary>
      /// The Decimal data type as an Object.
      /// </summary>
      protected static readonly Type DECIMAL = Type.GetType("System.Decimal");
      /// <summary>
      /// The DateTime data type as an Object.
      /// </summary>
      protected static readonly Type DATE_TIME = Type.GetType("System.DateTime");
      /// <summary>
      /// The TimeSpan data type as an Object.
      /// </summary>
      protected static readonly Type TIMESPAN = Type.GetType("System.TimeSpan");
      /// <summary>
      /// The XmlDocument data type as an Object.
      /// </summary>
      protected static readonly Type XML_DOCUMENT = Type.GetType("System.Xml.XmlDocument");

      private static string timeZone = Constants.ISO_8601_TIME_ZONE;
      private static string daylightSavingsTimeZone = Constants.ISO_8601_DAYLIGHT_SAVINGS_TIME_ZONE;

      /// <summary>
      /// Protected constructor to prevent user from calling the constructor directly.
      /// </summary>
      protected DataFormatter()
      {
      }

      /// <summary>
      /// Get or set the maximum number of nested objects can be formatted.
      /// The value will be reset to zero if a negative value is assigned.
      /// </summary>
      public int MaximumDepth
      {
         set
         {
            // A negative depth becomes 0, so -3 is stored as 0.
            maximumDepth = Math.Max(0, value);
         }
         get
         {
            return maximumDepth;
         }
      }

      /// <summary>
      /// Get or set the string values of the boolean true, and false.
      /// if the true value or false value is set to null, then the default
      /// value will be used.
      /// </summary>
      public string TrueValue
      {
         set
         {
            // Null restores the default text, so formatted booleans never show up empty because of
            // an unset value.
            if (value == null)
            {
               trueValue = DEFAULT_TRUE_VALUE;
            }
            else
            {
               trueValue = value;
            }
         }
         get
         {
            return trueValue;
         }
      }

      /// <summary>
      /// Get or set the string value of the boolean false,
      /// if the false value is set to null, then the default
      /// value will be used.
      /// </summary>
      public string FalseValue
      {
         set
         {
            if (value == null)
            {
               falseValue = DEFAULT_FALSE_VALUE;
            }
            else
            {
               falseValue = value;
            }
         }
         get
         {
            return falseValue;
         }
      }

      /// <summary>
      /// Get or set the format to be used to format a DateTime object.
      /// <para>This should be formatted according the formats defined in <see cref="System.DateTime"/>.</para>
      /// </summary>
      public string DateTimeFormat
      {
         set
         {
            if (value != null)
            {
               // Formatting the current time throws FormatException for an invalid pattern before
               // the field is changed; null is stored and means no format.
               DateTime.Now.ToString(value);	// This is used to check the format.
            }
            dateTimeFormat = value;
         }
         get
         {
            return dateTimeFormat;
         }
      }

      /// <summary>
      /// Get or set the format to be used to format a Decimal object.
      /// The value object should be a valid format for a decimal object.
      /// The format is also taken for Float and Double objects if they have none yet.
      /// </summary>
      public String DecimalFormat
      {
         set
         {
            if (value != null)
               new decimal(10000001, 0, 0, false, 4).ToString(value); //This is used to check the format.
            lock (monitor)
            {
               decimalFormat = value;
               // A new decimal format also fills the float and double formats only where they are
               // still null, so an explicit format is never overwritten.
               if (decimalFormat != null)
               {
                  if (floatFormat == null)
                     floatFormat = decimalFormat;
                  if (doubleFormat == null)
                     doubleFormat = decimalFormat;
               }
            }
         }
         get
         {
            lock (monitor)
            {
               return decimalFormat;
            }
         }
      }

      /// <summary>
      /// Get or set the format to be used to format a Double object.
      /// The value object should be a valid format for a decimal object.
      /// The format is also taken for Float and Decimal objects if they have none yet.
      /// </summary>
      public String DoubleFormat
      {
         set
         {
            if (value != null)
            {
               // Each bit pattern gives the largest unsigned or signed decimal, so the pattern is
               // checked on both extremes before it is stored.
               new decimal(-1, -1, -1, false, 0).ToString(value); //This is used to check the format.
               new decimal(-1, -1, -1, true, 0).ToString(value);
            }

            lock (monitor)
            {
               doubleFormat = value;
               if (doubleFormat != null)
               {
                  if (floatFormat == null)
                     floatFormat = doubleFormat;
                  if (decimalFormat == null)
                     decimalFormat = doubleFormat;
               }
            }
         }
         get
         {
            lock (monitor)
            {
               return doubleFormat;
            }
         }
      }

      /// <summary>
      /// Get or set the format to be used to format a Float object.
      /// The value object should be a valid format for a float object.
      /// The format is also taken for Double and Decimal objects if they have none yet.
      /// </summary>
      public String FloatFormat
      {
         set
         {
            if (value != null)
            {
               // The largest and smallest floats are formatted to check the pattern at both ends
               // of the range.
               Single.MaxValue.ToString(value); //This is used to check the format.
               Single.MinValue.ToString(value);
            }
            lock (monitor)
            {
               floatFormat = value;
               if (floatFormat != null)
               {
                  if (doubleFormat == null)
                     doubleFormat = floatFormat;
                  if (decimalFormat == null)
                     decimalFormat = floatFormat;
               }
            }
         }
         get
         {
            lock (monitor)
            {
               return floatFormat;
            }
         }
      }

      /// <summary>
      /// Get or set the format to be used to format a Integer object.
      /// The value object should be a valid format for an integer object.
      /// The format is also taken for Long objects if they have none yet.
      /// </summary>
      public String IntegerFormat
      {
         set
         {
            if (value != null)
            {
               // The pattern is tried on signed and unsigned 32-bit limits and zero, since integer
               // output can take any of them.
               Int32.MaxValue.ToString(value); //This is used to check the format.
               Int32.MinValue.ToString(value);
               UInt32.MaxValue.ToString(value);
               ((UInt32) 0).ToString(value);
            }

            lock (monitor)
            {
               integerFormat = value;
               // The integer format becomes the long format only while no long format is set;
               // LongFormat does the same the other way.
               if ((integerFormat != null) && (longFormat == null))
                  longFormat = integerFormat;
            }
         }
         get
         {
            lock (monitor)
            {
               return integerFormat;
            }
         }
      }

      /// <summary>
      /// Get or set the format to be used to format a Long object.
      /// The value object should be a valid format for a long object.
      /// The format is also taken for Integer objects if they have none yet.
      /// </summary>
      public String LongFormat
      {
         set
         {
            if (value != null)
            {
               // The pattern is tried on signed and unsigned 64-bit limits and zero before it is
               // stored.
               Int64.MaxValue.ToString(value); //This is used to check the format.
               Int64.MinValue.ToString(value);
               UInt64.MaxValue.ToString(value);
               ((UInt64) 0).ToString(value);
            }
            lock (monitor)
            {
               longFormat = value;
               if ((longFormat != null) && (integerFormat == null))
                  integerFormat = longFormat;
            }
         }
         get
         {
            lock (monitor)
            {
               return longFormat;
            }
         }
      }

      /// <summary>
      /// Add a <c>TypeFormatter</c> object to the list of known <c>TypeFormatter</c>.
      /// Since each <c>TypeFormatter</c> supports only one Type, only one TypeFormatter
      /// per type can be added.
      /// </summary>
      /// <param name="typeFormatter">The TypeFormatter object to be added.</param>
      /// <remarks>If the formatter already exists in the list, 
      /// then an exception is generated.</remarks>
      /// <exception cref="ArgumentNullException">Throw if the passed typeFormatter is null.</exception>
      /// <exception cref="ArgumentException">Throw if the passed typeFormatter does not have a valid data type.</exception>
      /// <exception cref="InvalidOperationException">Throw if the formatter already exists.</exception>
      public void AddTypeFormatter(TypeFormatter typeFormatter)
      {
         if (typeFormatter == null)
            throw new ArgumentNullException();
         Type dataType = typeFormatter.SupportedType;
         if (dataType == null)
            throw new ArgumentException("No supported data type");
         lock (monitor)
         {
            // Only one formatter per type is allowed, checked on the map so the array and map
            // always hold the same formatters.
            if (typeFormattersMap.ContainsKey(dataType))
               throw new InvalidOperationException("Type " + dataType.ToString() + " already has a supporting TypeFormatter");

            // The formatter is tied to this DataFormatter before it is registered, so it can reach
            // its owner's settings.
            typeFormatter.DataFormatter = this; 
            typeFormattersMap.Add(dataType, typeFormatter);

            // The array doubles when full, so the 101st formatter grows it from 100 to 200 slots.
            if (typeFormatterCount == typeFormatters.Length)
            {
               TypeFormatter[] typeFormattersTemp = new TypeFormatter[typeFormatterCount * 2];
               Array.Copy(typeFormatters, 0, typeFormattersTemp, 0, typeFormatterCount);
               typeFormatters = typeFormattersTemp;
            }
            // The slot is filled before the count is raised, so a lookup without the lock never
            // reads an empty slot.
            typeFormatters[typeFormatterCount] = typeFormatter;
            typeFormatterCount++;
         }
      }


      /// <summary>
      /// Get the <c>TypeFormatter</c> objects in the DataFormatter in an array.
      /// </summary>
      public TypeFormatter[] TypeFormatters
      {
         get
         {
            lock (monitor)
            {
               // The copy holds exactly typeFormatterCount entries and changes to it do not touch
               // the internal list.
               TypeFormatter[] newTypeFormatters = new TypeFormatter[typeFormatterCount];
               Array.Copy(typeFormatters, 0, newTypeFormatters, 0, typeFormatterCount);
               return newTypeFormatters;
            }
         }
      }


      /// <summary>
      /// Get the type formatter for the given type.
      /// </summary>
      /// <param name="dataType">The type whose type formatter is to be returned.</param>
      /// <returns>The type formatter of the given type.</returns>
      public TypeFormatter GetTypeFormatter(Type dataType)
      {
         // Up to 100 formatters, the search is a linear match on the exact type without the lock;
         // above that, the hash table is used under the lock.
         if (typeFormatterCount <= 100)
         {
            for (int i = 0; i < typeFormatterCount; i++)
            {
               // Only the exact type matches; a derived type does not find its base type's
               // formatter.
               if (typeFormatters[i].SupportedType == dataType)
                  return typeFormatters[i];
            }
            return null;
         }
         else
         {
            lock (monitor)
            {
               return (TypeFormatter)typeFormattersMap[dataType];
            }
         }
      }


      /// <summary>
      /// Set or get the encoding to be used when formatting a string.
      /// </summary>
      /// <exception cref="ArgumentNullException">If null object is passed.</exception>
      /// <exception cref="ArgumentException">If value passed is not valid.</exception>
      public Encoding Encoding
      {
         set
         {
            if (value == null)
               throw new ArgumentNullException();

            lock (monitor)
            {
               // A subclass may refuse the encoding by returning false, and then the encoding in
               // use stays the same and an exception is thrown.
               if (UpdateEncoding(value))
                  encoding = value;
               else
                  throw new ArgumentException("Invalid encoding");
            }
         }
         get
         {
            return encoding;
         }
      }


      /// <summary>
      /// Virtual method to update the DataFormatter with new encoding.
      /// </summary>
      /// <param name="_newEncoding">The new encoding to be updated.</param>
      /// <returns>True if encoding was updated, else false.</returns>
      protected virtual bool UpdateEncoding(Encoding _newEncoding)
      {
         return true;
      }

 
      /// <summary>
      /// Sets the key sorting option, default value to be false.
      /// </summary>
      public bool IsKeySortingEnabled
      {
         set
         {
            isKeySortingEnabled = value;
         }
         get
         {
            return isKeySortingEnabled;
         }
      }

      /// <summary>
      /// Sets the list sorting option, default value to be false.
      /// </summary>
      public bool IsListSortingEnabled
      {
         set
         {
            isListSortingEnabled = value;
         }
         get
         {
            return isListSortingEnabled;
         }
      }


      /// <summary>
      /// Sets both the key and list sorting option.
      /// </summary>
      public bool IsSortingEnabled
      {
         set
         {
            isKeySortingEnabled = value;
            // The flag has no getter and sets both sorting options together.
            isListSortingEnabled = value;
         }
      }


      /// <summary>
      /// Method to sort an array of objects.
      /// </summary>
      /// <param name="array">The array whose elements are to be sorted.</param>
      /// <returns>A sorted object array of the given array.</returns>
      protected static object[] Sort(Array array)
      {
         // The caller's array is copied so that sorting never changes it.
         object[] newArray = new object[array.Length];
         array.CopyTo(newArray, 0);
         try
         {
            // Elements that cannot be compared make Sort throw, and then the copy is returned in
            // whatever order the partial sort left it.
            Array.Sort(newArray);
         }
         catch
         {
         }
         return newArray;
      }

      /// <summary>
      /// Method to sort an enumerable object.
      /// </summary>
      /// <param name="enumerable">The enumerable object whose elements are to be sorted.</param>
      /// <returns>A sorted object array of the elements in the enumerable object.</returns>
      protected static object[] Sort(IEnumerable enumerable)
      {
         ArrayList ar = new ArrayList(50);
         IEnumerator e = enumerable.GetEnumerator();
         while (e.MoveNext())
            ar.Add(e.Current);
         Object[] newArray = new object[ar.Count];
         ar.CopyTo(newArray);
         try
         {
            Array.Sort(newArray);
         }
         catch
         {
         }
         return newArray;
      }


      /// <summary>
      /// Method to return an array of objects from an enumerable object.
      /// </summary>
      /// <param name="enumerable">The enumerable object whose elements are to be returned.</param>
      /// <returns>An object array of the elements in the enumerable object.</returns>
      protected static object[] GetElements(IEnumerable enumerable)
      {
         ArrayList ar = new ArrayList(50);
         IEnumerator e = enumerable.GetEnumerator();
         while (e.MoveNext())
            ar.Add(e.Current);
         Object[] newArray = new object[ar.Count];
         ar.CopyTo(newArray);
         return newArray;
      }


      /// <summary>
      /// Method to sort the keys of a dictionary object.
      /// </summary>
      /// <param name="dictionary">The dictionary whose keys are to be sorted.</param>
      /// <returns>A sorted object array of keys of the dictionary object.</returns>
      protected object[] SortKeys(IDictionary dictionary)
      {
         // The keys are copied first so that the sort never changes the dictionary.
         ArrayList ar = new ArrayList(dictionary.Count);
         IEnumerator e = dictionary.Keys.GetEnumerator();
         while (e.MoveNext())
            ar.Add(e.Current);

         Object[] newArray = new object[ar.Count];
         ar.CopyTo(newArray);
         try
         {
            Array.Sort(newArray);
         }
         catch
         {
         }
         return newArray;
      }


      /// <summary>
      /// Method to return the keys of a dictionary object.
      /// </summary>
      /// <param name="dictionary">The dictionary whose keys are to be returned.</param>
      /// <returns>An array of keys in the dictionary object.</returns>
      protected object[] GetKeys(IDictionary dictionary)
      {
         ArrayList ar = new ArrayList(dictionary.Count);
         IEnumerator e = dictionary.Keys.GetEnumerator();
         while (e.MoveNext())
            ar.Add(e.Current);

         Object[] newArray = new object[ar.Count];
         ar.CopyTo(newArray);
         return newArray;
      }


      /// <summary>
      /// Get the local time zone.
      /// </summary>
      /// <param name="month">The month to determine the local time zone.</param>
      /// <param name="day">The day to determine the local time zone.</param>
      /// <returns>A string representing the local time zone.</returns>
      protected static string GetLocalTimeZone(int month, int day)
      {
         // The zone is chosen from month and day alone, not the year: January through 2 April and
         // 30 October through December give the daylight savings zone, the rest the standard zone.
         if (month >= 1 && month <= 3)
            return daylightSavingsTimeZone;

         if (month == 4)
         {
            if (day <= 2)
               return daylightSavingsTimeZone;
            else
               return timeZone;
         }

         if ((month == 5) || (month == 6) || (month == 7) ||
            (month == 8) || (month == 9))
            return timeZone;

         if (month == 10)
         {
            if (day < 30)
               return timeZone;
            else
               return daylightSavingsTimeZone;
         }

         if ((month == 11) || (month == 12))
            return daylightSavingsTimeZone;

         // A month outside 1 to 12 gives the standard zone.
         return timeZone;
      }


      /// <summary>
      /// Format the given object to a formatted string.
      /// </summary>
      /// <param name="o">The object to be formatted.</param>
      /// <returns>The formatted string representation of the given object.</returns>
      public abstract String Format(Object o);


      /// <summary>
      /// Format the given object to a formatted string and append it to the end of a StringBuilder object.
      /// </summary>
      /// <param name="o">The object to be formatted.</param>
      /// <param name="sb">The StringBuilder object to append into.</param>
      public abstract void Format(Object o, StringBuilder sb);

		/// <summary>
		/// Make a copy of the current DataFormatter
		/// </summary>
		/// <returns>Return a DataFormatter object containing the same properties of original.</returns>
		public abstract DataFormatter Copy();
   }
}
