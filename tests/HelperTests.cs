/*
 * Pins the exact strings that DBManager's helpers return for sample inputs: reformatted dates,
 * whole-day differences, date comparisons that give 1 or 0, left-padded codes, and amounts read
 * out in Indian number groups.
 */
using System;
using DAL;
using Xunit;

namespace DAL.Tests
{
    // Jobs 9 to 12: the helpers that need no server. The strings are the ones the code gives.
    public class HelperTests
    {
        private readonly DBManager Db = new DBManager();

        [Theory]
        [InlineData("03/25/24", "2024-03-25")]
        [InlineData("03/05/2024", "2024-05-03")]
        [InlineData("03-25-2024", "2024-03-25")]
        public void DateConvert_SwapsOnlyWhenSecondFieldIsAMonth(string FormatDate, string Expected)
        {
            Assert.Equal(Expected, Db.DateConvert(FormatDate));
        }

        [Fact]
        public void OtherDateConversions()
        {
            Assert.Equal("13/05/2024", Db.DayAdd("12/05/24"));
            Assert.Equal("03/25/2024", Db.DateConvertMDY("25/03/2024"));
            Assert.Equal("03/25/2024", Db.DateConvertDMY("03-25-2024"));
            Assert.Equal("2024-03-25 10:30", Db.DateConvertMDYhhmm("2024-03-25T10:30"));
        }

        [Fact]
        public void DateDiff_CountsWholeDays()
        {
            // Hours are dropped. 1 March to 4 March 04:00 counts as 3 days, and 5 hours, with or
            // without 500 ms, within the same day counts as 0.
            Assert.Equal(3m, Db.DateDiff(new DateTime(2024, 3, 1), new DateTime(2024, 3, 4, 4, 0, 0)));
            Assert.Equal(0m, Db.DateDiff(new DateTime(2024, 3, 1), new DateTime(2024, 3, 1, 5, 0, 0)));
            Assert.Equal(0m, Db.DateDiff(new DateTime(2024, 3, 1), new DateTime(2024, 3, 1, 5, 0, 0, 500)));
        }

        [Fact]
        public void CompareDates_OneOnlyWhenStrictlyLater()
        {
            Assert.Equal(1, Db.CompareDate("2024-03-25", "2024-03-26"));
            Assert.Equal(0, Db.CompareDate("2024-03-25", "2024-03-25"));
            Assert.Equal(1, Db.CompareDateToD("2024-03-26", "2024-03-25"));
            Assert.Equal(0, Db.CompareDateToD("2024-03-25", "2024-03-26"));
        }

        [Theory]
        [InlineData("42", "00042")]
        [InlineData("123456", "123456")]
        [InlineData(null, "")]
        public void GenFixDegCode_PadsLeft(string PC, string Expected)
        {
            Assert.Equal(Expected, Db.GenFixDegCode(PC, 5, "0"));
        }

        [Theory]
        [InlineData("12345678", "one Crore twenty three Lacs forty five Thousands six Hundreds seventy eight only")]
        [InlineData("10.50", "ten  and fifty  Paises only")]
        [InlineData("10.5", "ten  and fifty  Paises only")]
        public void GetNoInWords_ReadsIndianGroups(string d, string Expected)
        {
            Assert.Equal(Expected, Db.GetNoInWords(d));
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(15, "fifteen")]
        [InlineData(245, "forty five")]
        public void GetDigitInWords_ReadsLastTwoDigits(int i, string Expected)
        {
            Assert.Equal(Expected, Db.GetDigitInWords(i));
        }
    }
}
