using System;
using System.Globalization;
using System.Threading;

namespace qualelia.Logging
{
   /// <summary>
   /// Per-thread logging context holding thread details, machine, user and application name, and
   /// named string properties; a mutable instance can be copied into an immutable snapshot.
   /// </summary>
   public abstract class Context
   {
		/// <summary>
		/// GUID for the context property.
		/// </summary>
		private static readonly string GUID = System.Guid.NewGuid().ToString().ToUpper().Substring(0, 16);

		/// <summary>
		/// Empty string array object.
		/// </summary>
		protected static string[] EMPTY_STRING_ARRAY = new string[0];

		/// <summary>
		/// File extensions to be removed from the application name.
		/// </summary>
		private static string[] FILE_EXTENSIONS = new string[] { ".asp", ".aspx", ".dll", ".exe" };

      /// <summary>
      /// The name of the current thread.
      /// </summary>
      protected string threadName;

      /// <summary>
      /// The ID of the current thread.
      /// </summary>
      protected int threadId;

      /// <summary>
      /// The priority of the current thread.
      /// </summary>
      protected ThreadPriority threadPriority;

      /// <summary>
      /// The culture of the current thread.
      /// </summary>
      protected CultureInfo culture;

      /// <summary>
      /// The UI-culture of the current thread.
      /// </summary>
      protected CultureInfo uiCulture;

      /// <summary>
      /// The system name
      /// </summary>
      protected string systemName;

      /// <summary>
      /// Default system name.
      /// </summary>
      protected static string defaultSystemName = Environment.MachineName;

		/// <summary>
		/// The application name
		/// </summary>
		protected string applicationName;

      /// <summary>
      /// The current application user name.
      /// </summary>
      protected string userName;

      /// <summary>
      /// Boolean value to detect if the current context is mutable or not.
      /// </summary>
      public abstract bool IsMutable
      {
         get;
      }

      private sealed class MutableContext :  Context
      {
         /// <summary>
         /// Hashtable to hold the properties and their names.
         /// </summary>
         private System.Collections.Hashtable properties;

         /// <summary>
         /// Array to hold all the property names.
         /// </summary>
         private string[] propertyNames;

         /// <summary>
         /// The total number of custom context properties.
         /// </summary>
         private int propertyCount;

         /// <summary>
         /// Boolean value to hold if the property names has changed.
         /// </summary>
         private bool arePropertyNamesChanged;

         /// <summary>
         /// Create a new instance of the MutableContext object.
         /// </summary>
         public MutableContext()
         {
            // The two initial capacities of 50 are matched; propertyNames grows to twice the count
            // when the count no longer fits.
            properties = new System.Collections.Hashtable(50, 0.5f);
            propertyNames = new String[50];
            propertyCount = 0;
            arePropertyNamesChanged = false;

            Thread thread = Thread.CurrentThread;
            threadName = thread.Name;
            // The thread's hash code serves as the id; it is taken when the context is created and
            // again on Refresh.
            threadId = thread.GetHashCode();
            culture = thread.CurrentCulture;
            uiCulture = thread.CurrentUICulture;
            threadPriority = thread.Priority;
            systemName = defaultSystemName;
            userName = Environment.UserName;
            // ApplicationName is null in some hosts, and then the domain's friendly name is used
            // with a known extension removed, so "MyApp.exe" becomes "MyApp".
            applicationName = System.AppDomain.CurrentDomain.SetupInformation.ApplicationName;
			if (applicationName == null)
			{
				applicationName = Thread.GetDomain().FriendlyName;
				string lowerCaseName = applicationName.ToLower();

				for (int i = 0; i < FILE_EXTENSIONS.Length; i++)
				{
					// The test is done on the lower-case copy so that ".EXE" is also removed,
					// while the name keeps its original case.
					if (lowerCaseName.EndsWith(FILE_EXTENSIONS[i]))
					{
						applicationName = applicationName.Substring(0, applicationName.Length - FILE_EXTENSIONS[i].Length);
						// Only the first matching extension is removed, so "a.dll.exe" becomes
						// "a.dll".
						break;
					}
				}
			}
         }


         /// <summary>
         /// Get the total number of properties.
         /// </summary>
         public override int PropertyCount
         {
            get
            {
               return propertyCount;
            }
         }

         /// <summary>
         /// Get the names of all the properties.
         /// </summary>
         public override string[] PropertyNames
         {
            get
            {
               System.Collections.IEnumerator e;
               int i;

               // The sorted name list is rebuilt only after properties were added or removed;
               // value updates keep it as it is.
               if (arePropertyNamesChanged)
               {
                  //reset the propertyNames array if it is not big enough.
                  if (propertyCount >= propertyNames.Length)
                     propertyNames = new string[propertyCount*2];
                  else
                     System.Array.Clear(propertyNames, 0, propertyNames.Length);

                  //fill up the array with the new data
                  if (propertyCount != 0)
                  {
                     e = properties.Keys.GetEnumerator();
                     i = 0;
                     while(e.MoveNext())
                        propertyNames[i++] = (String)e.Current;

                     // Only the first propertyCount entries are sorted, because the rest of the
                     // array is null.
                     Array.Sort(propertyNames, 0, propertyCount);
                  }
                  arePropertyNamesChanged = false;
               }
               

               //return an exact sized array
               if (propertyCount == 0)
                  return EMPTY_STRING_ARRAY;
               else
               {
                  // Callers get a copy of exactly propertyCount entries, so changing the returned
                  // array does not touch the cached list.
                  String[] newPropertyNames = new String[propertyCount];
                  Array.Copy(propertyNames, 0, newPropertyNames, 0, propertyCount);
                  return newPropertyNames;
               }
            }
         }


         /// <summary>
         /// Get the name of the property at given index.
         /// </summary>
         /// <param name="index">Index of the property.</param>
         /// <returns>Name of the property at given index.</returns>
         public override string GetPropertyName(int index)
         {
            // Index positions follow the sorted order of the names, not the order in which they
            // were added.
            if (index < 0 || index >= propertyCount)
               throw new IndexOutOfRangeException();

            if (arePropertyNamesChanged)
            {
               //reset the propertyNames array if it is not big enough.
               if (propertyCount >= propertyNames.Length)
                  propertyNames = new String[propertyCount*2];
               else
                  System.Array.Clear(propertyNames, 0, propertyNames.Length);

               //fill up the array with the new data
               if (propertyCount != 0)
               {
                  System.Collections.IEnumerator e = properties.Keys.GetEnumerator();
                  int i = 0;
                  while(e.MoveNext())
                     propertyNames[i++] = (String)e.Current;

                  Array.Sort(propertyNames, 0, propertyCount);
               }
               arePropertyNamesChanged = false;
            }

            return propertyNames[index];
         }
  

         /// <summary>
         /// Get the value of the property at the given index.
         /// </summary>
         /// <param name="index">Index of the property.</param>
         /// <returns>Value of the property at given index.</returns>
         public override string GetProperty(int index)
         {
            // A negative index is not checked here, and the array access below throws instead.
            if (index >= propertyCount)
               throw new IndexOutOfRangeException();
            
            if (arePropertyNamesChanged)
            {
               //reset the propertyNames array if it is not big enough.
               if (propertyCount >= propertyNames.Length)
                  propertyNames = new String[propertyCount*2];
               else
                  System.Array.Clear(propertyNames, 0, propertyNames.Length);

               //fill up the array with the new data
               if (propertyCount != 0)
               {
                  System.Collections.IEnumerator e = properties.Keys.GetEnumerator();
                  int i = 0;
                  while(e.MoveNext())
                     propertyNames[i++] = (String)e.Current;

                  Array.Sort(propertyNames, 0, propertyCount);
               }
               arePropertyNamesChanged = false;
            }

            // Looking up the value by the sorted name keeps the index order the same as in
            // GetPropertyName.
            return (String)properties[propertyNames[index]];
         }
  

         /// <summary>
         /// Get the value of the named property.
         /// </summary>
         /// <param name="propertyName">Name of the property whose value is to be returned.</param>
         /// <returns>The value of the named property.</returns>
         public override string GetProperty(string propertyName)
         {
            if (propertyName == null)
               return null;
            else
               return (String)properties[propertyName];
         }


         /// <summary>
         /// Refresh the Context properties.
         /// </summary>
         public override void Refresh()
         {
            Thread thread = Thread.CurrentThread;
            threadName = thread.Name;
            threadId = thread.GetHashCode();
            culture = thread.CurrentCulture;
            uiCulture = thread.CurrentUICulture;
            threadPriority = thread.Priority;

            // Refresh reads the thread details again but fills application, machine and user only
            // where they are still null, so values set through the properties are kept.
            if (applicationName == null)
            {
               applicationName = Thread.GetDomain().FriendlyName;
               
               // Unlike the constructor, this path checks for a null friendly name before removing
               // the extension.
               if (applicationName != null)
				{
					string lowerCaseName = applicationName.ToLower();

					for (int i = 0; i < FILE_EXTENSIONS.Length; i++)
					{
						if (lowerCaseName.EndsWith(FILE_EXTENSIONS[i]))
						{
							applicationName = applicationName.Substring(0, applicationName.Length - FILE_EXTENSIONS[i].Length);
							break;
						}
					}
				}
            }

            if (systemName == null)
               systemName = Environment.MachineName;

            if (userName == null)
               userName = Environment.UserName;
         }


         /// <summary>
         /// Clear all the property in a Context.
         /// </summary>
         public override void ClearProperties()
         {
            properties.Clear();
            // The whole array is cleared, since the count may exceed its length while the names
            // were not read since they grew.
            System.Array.Clear(propertyNames, 0, propertyNames.Length);
            propertyCount = 0;
            arePropertyNamesChanged = false;
         }


         /// <summary>
         /// Remove the named property.
         /// </summary>
         /// <param name="propertyName">Name of the property to be removed.</param>
         public override void RemoveProperty(string propertyName)
         {
            if (propertyName == null)
               return;

            if (properties.ContainsKey(propertyName))
            {
               properties.Remove(propertyName);
               // The count is changed only when the key existed, so removing a missing name twice
               // does not drive it below the real size.
               propertyCount--;
               arePropertyNamesChanged = true;
            }
         }


         /// <summary>
         /// Give a value to and set the named property.
         /// </summary>
         /// <param name="propertyName">Name of the property to be set.</param>
         /// <param name="propertyValue">Value of the property to be set.</param>
         public override void SetProperty(string propertyName, string propertyValue)
         {
            if (propertyName == null)
               throw new ArgumentNullException();

            // A null value removes the property, so a property is never stored with a null value.
            if (propertyValue == null)
               RemoveProperty(propertyName);
            else
            {
                // Only a new name invalidates the sorted list; replacing the value of an existing
                // name keeps it.
                if (!properties.ContainsKey(propertyName))
                {
                    arePropertyNamesChanged = true;
                    propertyCount++;
                }
               properties[propertyName] = propertyValue;
            }
         }

         /// <summary>
         /// Make a copy of the current Context.
         /// </summary>
         /// <returns>A copy of the current Context.</returns>
         public override Context Copy()
         {
            // The snapshot copies the names and values at this moment; later changes to this
            // context do not reach it.
            return new ImmutableContext(this);
         }

         /// <summary>
         /// A MutableContext is always mutable.
         /// </summary>
         public override bool IsMutable
         {
            get
            {
               return true;
            }
         }
      }


      /// <summary>
      /// Read-only snapshot of a context; its setters, Refresh and clearing do nothing instead of
      /// throwing.
      /// </summary>
      private sealed class ImmutableContext :  Context
      {
         /// <summary>
         /// Array to hold all the property names.
         /// </summary>
         private string[] propertyNames;

         /// <summary>
         /// Array to hold all the property values.
         /// </summary>
         private string[] propertyValues;

         /// <summary>
         /// Create a new instance of the ImmutableContext object.
         /// </summary>
         /// <param name="context">A MutableContext object from which to get the Context parameters.</param>
         public ImmutableContext(MutableContext context)
         {
            threadName = context.threadName;
            threadId = context.threadId;
            culture = context.culture;
            uiCulture = context.uiCulture;
            threadPriority = context.threadPriority;
            applicationName = context.applicationName;
            systemName = context.systemName;
            userName = context.userName;

            // PropertyNames returns a fresh sorted array, so the snapshot keeps the same index
            // order as the source.
            propertyNames = context.PropertyNames;
            if (propertyNames.Length == 0)
               propertyValues = EMPTY_STRING_ARRAY;
            else
            {
               propertyValues = new String[propertyNames.Length];
               for (int i = 0; i < propertyValues.Length; i++)
                  propertyValues[i] = context.GetProperty(propertyNames[i]);
            }
         }


         /// <summary>
         /// Get the total number of properties.
         /// </summary>
         public override int PropertyCount
         {
            get
            {
               return propertyNames.Length;
            }
         }


         /// <summary>
         /// Get the names of all the properties.
         /// </summary>
         public override string[] PropertyNames
         {
            get
            {
               int totalCount = (propertyNames.Length);
               if (totalCount == 0)
                  return EMPTY_STRING_ARRAY;
               else
               {
                  String[] newPropertyNames = new String[totalCount];
                  Array.Copy(propertyNames, 0, newPropertyNames, 0, totalCount);
                  return newPropertyNames;
               }
            }
         }


         /// <summary>
         /// Get the name of the property at given index.
         /// </summary>
         /// <param name="index">Index of the property.</param>
         /// <returns>Name of the property at given index.</returns>
         public override string GetPropertyName(int index)
         {
            // An index outside the range throws the array's IndexOutOfRangeException, matching the
            // mutable context.
            return propertyNames[index];
         }
  

         /// <summary>
         /// Get the value of the property at the given index.
         /// </summary>
         /// <param name="index">Index of the property.</param>
         /// <returns>Value of the property at given index.</returns>
         public override string GetProperty(int index)
         {
            return propertyValues[index];
         }
  

         /// <summary>
         /// Get the value of the named property.
         /// </summary>
         /// <param name="propertyName">Name of the property whose value is to be returned.</param>
         /// <returns>The value of the named property.</returns>
         public override string GetProperty(string propertyName)
         {
            for (int i = 0; i < propertyNames.Length; i++)
            {
               // A null name finds nothing and returns null, because stored names are never null.
               if (propertyNames[i].Equals(propertyName))
                  return propertyValues[i];
            }
            return null;
         }
    

         /// <summary>
         /// Refresh the Context properties.
         /// </summary>
         public override void Refresh()
         {
         }


         /// <summary>
         /// Clear all the property in a Context.
         /// </summary>
         public override void ClearProperties()
         {
         }


         /// <summary>
         /// Remove the named property.
         /// </summary>
         /// <param name="propertyName">Name of the property to be removed.</param>
         public override void RemoveProperty(string propertyName)
         {
         }


         /// <summary>
         /// Give a value to and set the named property.
         /// </summary>
         /// <param name="propertyName">Name of the property to be set.</param>
         /// <param name="propertyValue">Value of the property to be set.</param>
         public override void SetProperty(string propertyName, string propertyValue)
         {   
         }


         /// <summary>
         /// Make a copy of the current Context.
         /// </summary>
         /// <returns>A copy of the current Context.</returns>
         public override Context Copy()
         {
            // A snapshot cannot change, so it is shared instead of being copied again.
            return this;
         }

         /// <summary>
         /// An ImmutableContext is never mutable.
         /// </summary>
         public override bool IsMutable
         {
            get
            {
               return false;
            }
         }
      }


      /// <summary>
      /// Get the context of the current thread, creating it on first use.
      /// </summary>
      public static Context CurrentContext
      {
		   get
		   {
			   // Thread-local storage gives each thread its own context, created on first access
			   // and kept for the thread's lifetime.
			   LocalDataStoreSlot dataSlot = Thread.GetNamedDataSlot(GUID);
			   Context context = (Context) Thread.GetData(dataSlot);
			   if (context == null)
			   {
				   context = new MutableContext();
				   Thread.SetData(dataSlot, context);
			   }
			   return context;
		   }
      }

      /// <summary>
      /// Get or set the application name.
      /// </summary>
      public string ApplicationName
      {
         set
         {
            applicationName = value;
         }
         get
         {
            return applicationName;
         }
      }


      /// <summary>
      /// Get or set the system  name.
      /// </summary>
      public string SystemName
      {
         set
         {
            systemName = value;
         }
         get
         {
            return systemName;
         }
      }


      /// <summary>
      /// Get or set the application user name.
      /// </summary>
      public string UserName
      {
         set
         {
            userName = value;
         }
         get
         {
            return userName;
         }
      }


      /// <summary>
      /// Set the custom context property with the given name to the given value.
      /// </summary>
      /// <param name="propertyName">Name of the property whose value is to be set.</param>
      /// <param name="propertyValue">Value to be set.</param>
      public abstract void SetProperty(String propertyName, String propertyValue);


      /// <summary>
      /// Remove the given property from the context properties
      /// </summary>
      /// <param name="propertyName">Name of the property to be removed.</param>
      public abstract void RemoveProperty(String propertyName);


      /// <summary>
      /// Remove all the custom context properties.
      /// </summary>
      public abstract void ClearProperties();


      /// <summary>
      /// Get the name of the context property at the given position.
      /// </summary>
      /// <param name="index">The position whose context property is to be returned.</param>
      /// <returns>The context property at the given position.</returns>
      public abstract String GetPropertyName(int index);


      /// <summary>
      /// Get the value of the context property at the given position.
      /// </summary>
      /// <param name="index">The position whose context property is to be returned.</param>
      /// <returns>The context property at the given position.</returns>
      public abstract String GetProperty(int index);


      /// <summary>
      /// Get the value of the context property with the given name.
      /// </summary>
      /// <param name="propertyName">Name of the context property whose value is to be returned.</param>
      /// <returns>The value of the context property with the given name.</returns>
      public abstract String GetProperty(String propertyName);


      /// <summary>
      /// Get all the context property names.
      /// </summary>
      public abstract String[] PropertyNames
      {
         get;
      }


      /// <summary>
      /// Get the total number of properties.
      /// </summary>
      public abstract int PropertyCount
      {
         get;
      }


      /// <summary>
      /// Refresh the current Context with new informations.
      /// </summary>
      public abstract void Refresh();


      /// <summary>
      /// Make a copy of the current Context.
      /// </summary>
      /// <returns>A copy of the current Context.</returns>
      public abstract Context Copy();


      /// <summary>
      /// Get the name of the current thread.
      /// </summary>
      public string ThreadName
      {
         get
         {
            return threadName;
         }
      }


      /// <summary>
      /// Get the ID of the current thread.
      /// </summary>
      public int ThreadId
      {
         get
         {
            return threadId;
         }
      }

      /// <summary>
      /// Get the culture of the current thread.
      /// </summary>
      public CultureInfo Culture
      {
         get
         {
            return culture;
         }
      }


      /// <summary>
      /// Get the UI-culture of the current thread.
      /// </summary>
      public CultureInfo UICulture
      {
         get
         {
            return uiCulture;
         }
      }


      /// <summary>
      /// Get the priority of the current thread.
      /// </summary>
      public ThreadPriority ThreadPriority
      {
         get
         {
            return threadPriority;
         }
      }
   }
}
