using System;
using System.Globalization;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Converter;
using Xunit;

namespace Tests.ScopeApi
{
    /// <summary>Type converters of the scope project's property grid.</summary>
    public class ConverterTests
    {
        [Fact]
        public void ATimeStampShownByTheConverterReadsBackAsTheSameTime()
        {
            var current = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var converter = new TimeStampConverter();
                long time = new DateTime(2024, 3, 5, 10, 15, 30).ToFileTime();
                string shown = (string)converter.ConvertTo(null, CultureInfo.CurrentCulture, time, typeof(string));
                Assert.Equal(time, converter.ConvertFrom(null, CultureInfo.CurrentCulture, shown));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = current;
            }
        }
    }
}
