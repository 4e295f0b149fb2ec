using System;
using System.Text;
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
            return _event.Level == Level.Exception;
         }
      }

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

      private class IntFormatter : TypeFormatter
      {
         public override Type SupportedType
         {
            get { return typeof(int); }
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

         Assert.Throws<FormatException>(() => formatter.DateTimeFormat = "%");
         Assert.Throws<FormatException>(() => formatter.DecimalFormat = "X");
         Assert.Equal("yyyy", formatter.DateTimeFormat);
         Assert.Null(formatter.DecimalFormat);
      }

      [Fact]
      public void OneTypeFormatterPerType()
      {
         DataFormatter formatter = new PlainDataFormatter();
         IntFormatter first = new IntFormatter();
         formatter.AddTypeFormatter(first);

         Assert.Throws<InvalidOperationException>(() => formatter.AddTypeFormatter(new IntFormatter()));
         Assert.Same(first, formatter.GetTypeFormatter(typeof(int)));
         Assert.Null(formatter.GetTypeFormatter(typeof(long)));
         Assert.Same(formatter, first.DataFormatter);
         Assert.Single(formatter.TypeFormatters);
      }
   }
}
