/*
 * Tests the Filter inclusion switch and the DataFormatter base class: its number and date pattern
 * properties, its table of one type formatter per type, and lookups in that table while another
 * thread fills new formatters. Small private subclasses supply the abstract members these classes
 * need.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using qualelia.Logging;
using qualelia.Logging.TypeFormatters;
using Xunit;

namespace qualelia.Logging.Tests
{
   public class FormatterTests
   {
      private class LevelFilter : Filter
      {
         protected override bool Matches(Event _event)
         {
            // Level has a private constructor and no equality override, so == compares against the
            // shared Exception instance.
            return _event.Level == Level.Exception;
         }
      }

      /// <summary>
      /// Adds nothing of its own beyond the abstract members, so the base class's properties and
      /// type formatter table can be tested.
      /// </summary>
      private class PlainDataFormatter : DataFormatter
      {
         public override string Format(object o)
         {
            return o.ToString();
         }

         public override void Format(object o, StringBuilder sb)
         {
            sb.Append(o);
         }

         public override DataFormatter Copy()
         {
            return new PlainDataFormatter();
         }
      }

      private class AnyTypeFormatter : TypeFormatter
      {
         private readonly Type type;

         public AnyTypeFormatter(Type _type)
         {
            type = _type;
         }

         public override Type SupportedType
         {
            get { return type; }
         }
      }

      [Fact]
      public void InclusiveFilterAcceptsMatchesAndExclusiveTheRest()
      {
         Event error = new Event(Level.Exception, "e", null, null, null);
         Event info = new Event(Level.Info, "i", null, null, null);
         Filter filter = new LevelFilter();

         Assert.True(filter.Accepts(error));
         Assert.False(filter.Accepts(info));
         // Turning IsInclusive off turns the result of Matches around.
         filter.IsInclusive = false;
         Assert.False(filter.Accepts(error));
         Assert.True(filter.Accepts(info));
      }

      [Fact]
      public void NumberFormatsFillEachOtherWhereUnset()
      {
         DataFormatter formatter = new PlainDataFormatter();
         formatter.FloatFormat = "0.0";
         formatter.DecimalFormat = "0.00";
         // Only these three are set, and the test expects DoubleFormat to take the float pattern
         // and LongFormat the integer one.
         formatter.IntegerFormat = "D4";

         Assert.Equal("0.0", formatter.FloatFormat);
         Assert.Equal("0.0", formatter.DoubleFormat);
         Assert.Equal("0.00", formatter.DecimalFormat);
         Assert.Equal("D4", formatter.LongFormat);
      }

      [Fact]
      public void BadFormatPatternIsRefusedAndTheOldOneKept()
      {
         DataFormatter formatter = new PlainDataFormatter();
         formatter.DateTimeFormat = "yyyy";

         // Each bad pattern throws FormatException and leaves the property as it was: yyyy for the
         // date, null for the never set decimal.
         Assert.Throws<FormatException>(() => formatter.DateTimeFormat = "%");
         Assert.Throws<FormatException>(() => formatter.DecimalFormat = "X");
         Assert.Equal("yyyy", formatter.DateTimeFormat);
         Assert.Null(formatter.DecimalFormat);
      }

      [Fact]
      public void OneTypeFormatterPerType()
      {
         DataFormatter formatter = new PlainDataFormatter();
         AnyTypeFormatter first = new AnyTypeFormatter(typeof(int));
         formatter.AddTypeFormatter(first);

         // A second formatter for int is refused even though it is a different object; the first
         // stays registered and was given its DataFormatter back reference when added.
         Assert.Throws<InvalidOperationException>(() => formatter.AddTypeFormatter(new AnyTypeFormatter(typeof(int))));
         Assert.Same(first, formatter.GetTypeFormatter(typeof(int)));
         Assert.Null(formatter.GetTypeFormatter(typeof(long)));
         Assert.Same(formatter, first.DataFormatter);
         Assert.Single(formatter.TypeFormatters);
      }

      [Fact]
      public void LookupWhileAnotherThreadAddsFindsNoEmptySlot()
      {
         Type[] types = typeof(object).Assembly.GetTypes().Where(type => type.IsPublic).Take(100).ToArray();
         DataFormatter formatter = new PlainDataFormatter();
         Exception failure = null;
         bool done = false;
         Thread reader = new Thread(() =>
         {
            try
            {
               // Volatile reads let the reader see each new formatter and the stop flag; any
               // exception it hits is kept in failure for the main thread.
               while (!Volatile.Read(ref done))
                  Volatile.Read(ref formatter).GetTypeFormatter(typeof(Guid));
            }
            catch (Exception e)
            {
               failure = e;
            }
         });
         reader.Start();
         // Each round starts a fresh formatter and fills it with up to 100 types, so the table
         // grows while the reader looks up Guid; the loop ends early once the reader has failed.
         for (int round = 0; round < 2000 && failure == null; round++)
         {
            DataFormatter current = new PlainDataFormatter();
            Volatile.Write(ref formatter, current);
            foreach (Type type in types)
               current.AddTypeFormatter(new AnyTypeFormatter(type));
         }
         Volatile.Write(ref done, true);
         reader.Join();

         Assert.Null(failure);
      }
   }
}
