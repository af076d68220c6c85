/*
 * Tests small value helpers: the text, number, time and date validators, the shuffles, the
 * SimpleUtils conversions that map null and DBNull to a default, SimpleItem text, and the web
 * ListBarGroupCollection. The shuffle tests check that every result is a permutation of 0..n−1,
 * and over many runs that all orders of three items come up about equally often. The tests share
 * no state.
 */
using System;
using System.Linq;
using Xunit;

namespace SimpleControls.Tests
{
    public class ValueTests
    {
        [Fact]
        public void TextIsValidated()
        {
            // Surrounding spaces are accepted, as they are for IsInteger below, and a bracketed IP
            // literal counts as a domain.
            Assert.True(SimpleRegex.IsEmail(" john.doe@example.com "));
            Assert.True(SimpleRegex.IsEmail("a@[10.0.0.1]"));
            Assert.False(SimpleRegex.IsEmail("john@"));
            Assert.True(SimpleRegex.IsInteger(" -12 "));
            // One more than int.MaxValue fails IsInteger but passes IsLong, so the range is
            // checked and not only the digits.
            Assert.False(SimpleRegex.IsInteger("2147483648"));
            Assert.True(SimpleRegex.IsLong("2147483648"));
            Assert.True(SimpleRegex.IsDouble("+3.25"));
            Assert.False(SimpleRegex.IsDouble("."));
            Assert.True(SimpleRegex.IsCurrency("$1,234,567.89"));
            // After a comma each group must have three digits, so "12,34" fails.
            Assert.False(SimpleRegex.IsCurrency("12,34"));
            Assert.True(SimpleRegex.IsTimeHM("23:59"));
            Assert.False(SimpleRegex.IsTimeHM("24:00"));
            Assert.True(SimpleRegex.IsTimeHMS("00:00:59"));
            Assert.False(SimpleRegex.IsTimeHMS("00:60:00"));
            // Three-digit fields fail, so the whole text must match and not a part of it such as
            // "23:45".
            Assert.False(SimpleRegex.IsTimeHM("123:45"));
            Assert.False(SimpleRegex.IsTimeHMS("12:30:456"));
        }

        [Fact]
        public void DatesAreCheckedAgainstTheCalendar()
        {
            // Validity follows the calendar: 29 February passes in 2024 but fails in 2023.
            Assert.True(SimpleRegex.IsDateYMD("2024-02-29"));
            Assert.False(SimpleRegex.IsDateYMD("2023-02-29"));
            // Mixing '-' and '/' in one date fails.
            Assert.False(SimpleRegex.IsDateYMD("2020-01/05"));
            // Two-digit years are accepted as well; year 00 is treated as a leap year for 29
            // February and year 99 is not.
            Assert.True(SimpleRegex.IsDateYMD("00.02.29"));
            Assert.False(SimpleRegex.IsDateYMD("99.02.29"));
            Assert.True(SimpleRegex.IsDateYM("2024/12"));
            Assert.False(SimpleRegex.IsDateYM("2024/13"));
            Assert.True(SimpleRegex.IsDateTimeYMDHM("2024-01-31 12:30"));
            // Exactly one space may separate the date from the time.
            Assert.False(SimpleRegex.IsDateTimeYMDHM("2024-01-31  12:30"));
            Assert.True(SimpleRegex.IsDateTimeYMDHMS("2024-01-31 12:30:15"));
            Assert.False(SimpleRegex.IsDateTimeYMDHMS("2024-01-32 12:30:15"));
        }

        static bool IsPermutation(System.Collections.Generic.List<int> list, int size)
        {
            // After sorting, the list must equal 0..size−1, so each number appears exactly once.
            return list.OrderBy(i => i).SequenceEqual(Enumerable.Range(0, size));
        }

        [Fact]
        public void ShufflesArePermutations()
        {
            Assert.True(IsPermutation(SimpleShuffle.GetRandomShuffleList(50), 50));
            Assert.True(IsPermutation(SimpleShuffle.GetRNGCryptoShuffleList(50), 50));
            // The same seed gives the same order, and for these two seeds the orders differ.
            Assert.Equal(SimpleShuffle.GetRandomShuffleList(50, 3), SimpleShuffle.GetRandomShuffleList(50, 3));
            Assert.NotEqual(SimpleShuffle.GetRandomShuffleList(50, 3), SimpleShuffle.GetRandomShuffleList(50, 4));

            object[] items = { "a", "b", "c", "d", "e", "f", "g", "h" };
            object[] shuffled = SimpleShuffle.Shuffle(items);
            // The shuffled array must hold the same items, shown by comparing both sorted.
            Assert.Equal(items.OrderBy(o => o), shuffled.OrderBy(o => o));
            object[] one = { "x" };
            // A single-item array comes back as the same instance and not as a copy.
            Assert.Same(one, SimpleShuffle.Shuffle(one));
        }

        [Fact]
        public void EveryOrderIsEquallyLikely()
        {
            var seeded = new System.Collections.Generic.Dictionary<string, int>();
            var crypto = new System.Collections.Generic.Dictionary<string, int>();
            // 60000 shuffles of three items: the seeded version uses seeds 0 to 59999, while the
            // crypto version takes no seed.
            for (int seed = 0; seed < 60000; seed++)
            {
                string a = string.Join("", SimpleShuffle.GetRandomShuffleList(3, seed));
                string b = string.Join("", SimpleShuffle.GetRNGCryptoShuffleList(3));
                // Counts each order by its joined text, for example "021".
                seeded[a] = seeded.TryGetValue(a, out int n) ? n + 1 : 1;
                crypto[b] = crypto.TryGetValue(b, out int m) ? m + 1 : 1;
            }
            // Each of the 6 orders comes up 10000 times give or take about 1%; a biased shuffle
            // gives some 4/27 and others 5/27 of the time.
            Assert.Equal(6, seeded.Count);
            // The bounds 9400 to 10600 lie about 6.5 standard deviations (about 91) from 10000,
            // whereas 60000 × 4/27 ≈ 8889 and 60000 × 5/27 ≈ 11111 both fall outside.
            Assert.All(seeded.Values.Concat(crypto.Values), count => Assert.InRange(count, 9400, 10600));
        }

        enum Color { Red, Green }

        [Fact]
        public void NullAndDbNullBecomeTheDefault()
        {
            Assert.True(SimpleUtils.IsNull(DBNull.Value));
            // IfNull returns the default for null or DBNull; any other value is converted to the
            // default's type, so 5 with a string default gives "5".
            Assert.Equal("d", SimpleUtils.IfNull(DBNull.Value, "d"));
            Assert.Equal("5", SimpleUtils.IfNull(5, "d"));
            Assert.Equal(7, SimpleUtils.IfNull((object)null, 7));
            // Text that can't be converted gives the default 7, while "12" converts to 12.
            Assert.Equal(7, SimpleUtils.IfNull("abc", 7));
            Assert.Equal(12, SimpleUtils.IfNull("12", 7));
            Assert.Equal(12L, SimpleUtils.IfNull(12L, 0L));
            Assert.Equal(3u, SimpleUtils.IfNull("3", 0u));
            // Conversions cross integral types, decimal, double and string, for example 2.5m to
            // the double 2.5.
            Assert.Equal(3ul, SimpleUtils.IfNull(3L, 0ul));
            Assert.Equal(2.5, SimpleUtils.IfNull(2.5m, 0.0));
            Assert.Equal(2.5m, SimpleUtils.IfNull("2.5", 0m));
            // A DateTime survives its own ToString text in the current culture, and unparsable
            // text gives the default.
            Assert.Equal(new DateTime(2020, 1, 2), SimpleUtils.IfNull(new DateTime(2020, 1, 2).ToString(), DateTime.MinValue));
            Assert.Equal(DateTime.MinValue, SimpleUtils.IfNull("soon", DateTime.MinValue));
        }

        [Fact]
        public void BooleansAndEnumsAreParsed()
        {
            // Numeric text is read as zero or nonzero, so "2" is true and "0" is false, and "True"
            // parses by name.
            Assert.True(SimpleUtils.IfNull("2", false));
            Assert.False(SimpleUtils.IfNull("0", true));
            Assert.True(SimpleUtils.IfNull("True", false));
            Assert.True(SimpleUtils.IfNull(DBNull.Value, true));
            // Unlike the numeric cases, bad text for a bool throws FormatException instead of
            // returning the default.
            Assert.Throws<FormatException>(() => SimpleUtils.IfNull("maybe", false));

            // Enum names match without regard to case, the number 1 selects the second member, and
            // an unknown name gives the default.
            Assert.Equal(Color.Green, SimpleUtils.IfNull("green", typeof(Color), Color.Red));
            Assert.Equal(Color.Green, SimpleUtils.IfNull(1, typeof(Color), Color.Red));
            Assert.Equal(Color.Red, SimpleUtils.IfNull("blue", typeof(Color), Color.Red));
        }

        [Fact]
        public void ItemsShowTheirText()
        {
            var items = new[] { new SimpleItem("One", 1), new SimpleItem("Two"), new SimpleItem() };
            // ToString shows the item's text, and an item made without arguments shows an empty
            // string.
            Assert.Equal("One|Two|", string.Join("|", items.Select(i => i.ToString())));
            Assert.Equal(1, items[0].Value);
            // With no value given, Value falls back to the text.
            Assert.Equal("Two", items[1].Value);
        }

        [Fact]
        public void ListBarGroupsAreCollected()
        {
            var groups = new SimpleControls.Web.ListBarGroupCollection();
            var first = new SimpleControls.Web.ListBarGroup();
            var second = new SimpleControls.Web.ListBarGroup();
            // Add returns the new index 0, and Insert at 0 moves first to index 1.
            Assert.Equal(0, groups.Add(first));
            groups.Insert(0, second);
            Assert.Same(second, groups[0]);
            Assert.Equal(1, groups.IndexOf(first));
            groups.Remove(second);
            Assert.False(groups.Contains(second));
        }
    }
}
