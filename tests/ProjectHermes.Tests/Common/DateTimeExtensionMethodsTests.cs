/*
 * Checks that the row-key form of a date-time drops the time of day and keeps the date as eight
 * sortable digits.
 */
using System;
using ProjectHermes.Common.ExtensionMethods;
using Xunit;

namespace ProjectHermes.Tests.Common
{
    public class DateTimeExtensionMethodsTests
    {
        [Fact]
        public void ToRowKeyFormat_KeepsOnlyTheDateAsSortableDigits()
        {
            Assert.Equal("20210305", new DateTime(2021, 3, 5, 23, 59, 59).ToRowKeyFormat());
        }
    }
}
