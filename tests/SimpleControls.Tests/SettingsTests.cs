/*
 * Tests two settings stores: SimpleAppSettings keeps key/value pairs in the appSettings section of
 * a config file, and SimpleConfig keys values by section and name in an XML file. Each test works
 * on its own file in the TempFolder and proves persistence by opening a second instance on the
 * same path, so a value counts only once Save or AutoSave has written it. The tests also pin the
 * fallback rules of the typed getters and the splitting rules of the list getters.
 */
using System;
using System.IO;
using Xunit;

namespace SimpleControls.Tests
{
    public class SettingsTests : IDisposable
    {
        readonly TempFolder _temp = new TempFolder();

        public void Dispose() { _temp.Dispose(); }

        [Fact]
        public void AppSettingsAreKeptInTheFile()
        {
            string file = _temp.File("app.config");
            var settings = new SimpleAppSettings(file);
            settings.SetValue("name", "simple");
            settings.SetValue("count", "42");
            settings.SetValue("ratio", "0.5");
            settings.SetValue("on", "true");
            settings.SetValue("item1", "a");
            settings.SetValue("item2", "b");
            // With item3 absent, GetValues("item") must give only a and b, so the numbered
            // sequence ends at the first gap and item4 is never read.
            settings.SetValue("item4", "d");
            // Split on ';' this gives x, an empty part, a blank part and y; GetStrings must drop
            // the empty and blank parts and return x and y.
            settings.SetValue("list", "x;; ;y");
            settings.SetValue("path", "a|b");
            settings.Save();

            var read = new SimpleAppSettings(file);
            Assert.Equal("simple", read.GetString("name"));
            Assert.Equal(42, read.GetInt("count"));
            Assert.Equal(0.5, read.GetDouble("ratio"));
            Assert.True(read.GetBool("on"));
            Assert.Equal(new[] { "a", "b" }, read.GetValues("item"));
            Assert.Equal(new[] { "x", "y" }, read.GetStrings("list"));
            // The second argument replaces ';' as the separator.
            Assert.Equal(new[] { "a", "b" }, read.GetStrings("path", '|'));
        }

        [Fact]
        public void TypedGettersFallBackToTheirDefaults()
        {
            var settings = new SimpleAppSettings(_temp.File("none.config"));
            settings.SetValue("text", "abc");
            // "abc" is not a number, so GetInt returns the given default 7; the same text read by
            // GetBool falls back to its default true.
            Assert.Equal(7, settings.GetInt("text", 7));
            Assert.Equal(1.5, settings.GetDouble("missing", 1.5));
            Assert.True(settings.GetBool("text", true));
            Assert.Null(settings.GetValue("missing"));
            // A missing key gives null from GetValue and GetStrings, whereas GetValues of a
            // missing prefix gives an empty array.
            Assert.Null(settings.GetStrings("missing"));
            settings.SetValue("blank", " ; ");
            // A value made only of separators and spaces leaves no parts, which also gives null
            // rather than an empty array.
            Assert.Null(settings.GetStrings("blank"));
            Assert.Empty(settings.GetValues("missing"));
        }

        [Fact]
        public void NullValueRemovesAndAutoSaveWrites()
        {
            string file = _temp.File("auto.config");
            // With AutoSave each SetValue writes the file at once; no Save is called before the
            // fresh instance reads it.
            var settings = new SimpleAppSettings(file) { AutoSave = true };
            settings.SetValue("a", "1");
            Assert.Equal("1", new SimpleAppSettings(file).GetValue("a"));

            // A null value removes the key and reports true, and RemoveKey of a key that never
            // existed also reports true.
            Assert.True(settings.SetValue("a", null));
            Assert.Null(new SimpleAppSettings(file).GetValue("a"));
            Assert.True(settings.RemoveKey("never-there"));

            // Keys of other sections are not appSettings keys.
            string mixed = _temp.File("mixed.config");
            // The same key inside a different section must not be found, because only appSettings
            // is searched.
            File.WriteAllText(mixed, "<configuration><other><add key=\"a\" value=\"other\" /></other><appSettings /></configuration>");
            Assert.Null(new SimpleAppSettings(mixed).GetValue("a"));
        }

        [Fact]
        public void NamespacedConfigurationIsRead()
        {
            string file = _temp.File("ns.config");
            File.WriteAllText(file, "<configuration xmlns=\"urn:test\"><appSettings><add key=\"k\" value=\"v\" /></appSettings></configuration>");
            var settings = new SimpleAppSettings(file);
            Assert.Equal("v", settings.GetValue("k"));
            settings.SetValue("k2", "v2");
            settings.Save();
            Assert.Equal("v2", new SimpleAppSettings(file).GetValue("k2"));
            // This exact text has no xmlns attribute, so the new element must be created in the
            // root's default namespace; an element created with no namespace would be written with
            // xmlns="" and would not match.
            Assert.Contains("<add key=\"k2\" value=\"v2\" />", File.ReadAllText(file));
        }

        [Fact]
        public void FileWithoutAppSettingsIsRefused()
        {
            string file = _temp.File("bad.config");
            File.WriteAllText(file, "<configuration><other /></configuration>");
            // A configuration with no appSettings element fails at construction instead of on
            // first use.
            Assert.Throws<InvalidOperationException>(() => new SimpleAppSettings(file));
        }

        [Fact]
        public void SectionedKeysAreKeptInTheFile()
        {
            string file = _temp.File("sections.xml");
            var config = new SimpleConfig(file);
            // The three-argument SetValue names the section; the two-argument form on the next
            // line stores its key under the section "default".
            Assert.True(config.SetValue("db", "server", "localhost"));
            Assert.True(config.SetValue("plain", "v"));
            config.Save();

            var read = new SimpleConfig(file);
            Assert.Equal("localhost", read.GetValue("db", "server"));
            Assert.Equal("v", read.GetValue("default", "plain"));
            Assert.Null(read.GetValue("db", "missing"));
        }

        [Fact]
        public void SectionedKeysWithQuotesRemovalAndAutoSave()
        {
            string file = _temp.File("quotes.xml");
            var config = new SimpleConfig(file) { AutoSave = true };
            // Section and key both contain an apostrophe and double quotes, so lookups must still
            // match names that hold both quote kinds.
            string odd = "it's \"quoted\"";
            Assert.True(config.SetValue(odd, odd, "1"));
            // Setting the same key again replaces the value rather than adding a second entry; a
            // fresh instance reads "2".
            Assert.True(config.SetValue(odd, odd, "2"));
            Assert.Equal("2", new SimpleConfig(file).GetValue(odd, odd));

            Assert.True(config.SetValue(odd, odd, null));
            // The first null removes the entry and reports true; the second finds nothing and
            // reports false, unlike RemoveKey in SimpleAppSettings.
            Assert.False(config.SetValue(odd, odd, null));
            Assert.Null(config.GetValue(odd, odd));
        }

        [Fact]
        public void UnloadedConfigIsNotValid()
        {
            // Made without a file, the config is not valid: reads give null and SetValue reports
            // false instead of throwing.
            var config = new SimpleConfig();
            Assert.False(config.IsValid);
            Assert.Null(config.GetValue("k"));
            Assert.False(config.SetValue("k", "v"));
        }
    }
}
