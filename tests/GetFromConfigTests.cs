/*
 * Tests GetFromConfig against its real config folder rather than a mock. The constructor creates
 * ConfigPath, noting the highest directory it had to create, and Dispose deletes config.xml,
 * links.txt and that directory. Most tests use a fresh object from the private constructor, so
 * parsed settings never carry between tests.
 */
using System;
using System.IO;
using System.Xml;
using Wellavio.Lib.Utils;
using Xunit;

// The tests share the singleton and the config folder, so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wellavio.Lib.Utils.Tests
{
    /// <summary>
    /// Tests of GetFromConfig; they write into ConfigPath and remove what they wrote
    /// </summary>
    public class GetFromConfigTests : IDisposable
    {
        /// <summary>
        /// Two appSettings entries and two linkButtons entries; the second button has no name
        /// attribute, which the favourites test expects to read as "".
        /// </summary>
        private const string Sample =
            @"<configuration>
                <appSettings>
                    <add key='StartUrl' value='localhost/start' />
                    <add key='IdleTimer' value='10' />
                </appSettings>
                <linkButtons>
                    <add name='Mail' key='mail' value='localhost/mail' />
                    <add key='news' value='localhost/news' />
                </linkButtons>
            </configuration>";

        private readonly string _folder;
        /// <summary>
        /// The highest ancestor that did not exist before this run, or null if ConfigPath already
        /// existed. With only A present and ConfigPath A/B/C, the loop stops at A/B, which Dispose
        /// then removes recursively.
        /// </summary>
        private readonly string _made;

        public GetFromConfigTests()
        {
            _folder = NewConfig().ConfigPath;
            var top = _folder;
            while (!Directory.Exists(Path.GetDirectoryName(top)))
                top = Path.GetDirectoryName(top);
            _made = Directory.Exists(top) ? null : top;
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // File.Delete is silent for a missing file, so tests that wrote neither file still
            // clean up without error.
            File.Delete(Path.Combine(_folder, "config.xml"));
            File.Delete(Path.Combine(_folder, "links.txt"));
            if (_made != null)
                Directory.Delete(_made, true);
        }

        /// <summary>
        /// A fresh object through the private constructor; only Instance's own test uses Instance
        /// </summary>
        private static GetFromConfig NewConfig()
        {
            // Passing true lets Activator call the non-public parameterless constructor.
            return (GetFromConfig)Activator.CreateInstance(typeof(GetFromConfig), true);
        }

        [Fact]
        public void Instance_ReadsConfigXmlFromConfigPath()
        {
            // The test relies on Instance being created only after this file exists.
            File.WriteAllText(Path.Combine(_folder, "config.xml"), Sample);

            var config = GetFromConfig.Instance;

            Assert.Same(config, GetFromConfig.Instance);
            Assert.Equal("localhost/start", config.GetValue("StartUrl"));
            // Two favourites, matching the two linkButtons entries in Sample.
            Assert.Equal(2, config.GetFavorites().Count);
        }

        [Fact]
        public void Constructor_WithoutConfigXml_UsesDefaults()
        {
            var config = NewConfig();

            // With no config.xml in the folder, the object falls back to these defaults.
            Assert.Equal("www.google.fr", config.GetValue("StartUrl"));
            Assert.Equal("45", config.GetValue("IdleTimer"));
            Assert.Empty(config.GetFavorites());
        }

        [Fact]
        public void Parse_ReplacesSettings()
        {
            var config = NewConfig();

            config.Parse(Sample);

            Assert.Equal("10", config.GetValue("IdleTimer"));
        }

        [Fact]
        public void Parse_WithDtd_ThrowsAndKeepsSettings()
        {
            var config = NewConfig();

            // A DTD with an entity declaration must be rejected, and IdleTimer must still hold its
            // default of "45".
            Assert.Throws<XmlException>(() => config.Parse(
                "<!DOCTYPE configuration [<!ENTITY url 'x'>]>" + Sample));
            Assert.Equal("45", config.GetValue("IdleTimer"));
        }

        [Fact]
        public void GetValue_GivesValueOrEmpty()
        {
            var config = NewConfig();
            config.Parse(Sample);

            Assert.Equal("localhost/start", config.GetValue("StartUrl"));
            Assert.Equal("", config.GetValue("Missing"));

            // Because Parse replaces the settings, StartUrl disappears, and an entry without a key
            // adds nothing that GetValue can find.
            config.Parse("<configuration><appSettings><add value='x' /></appSettings></configuration>");
            Assert.Equal("", config.GetValue("StartUrl"));
        }

        [Fact]
        public void GetFavorites_ListsNameKeyValueInOrder()
        {
            var config = NewConfig();
            config.Parse(Sample);

            var favorites = config.GetFavorites();

            Assert.Equal(Tuple.Create("Mail", "mail", "localhost/mail"), favorites[0]);
            Assert.Equal(Tuple.Create("", "news", "localhost/news"), favorites[1]);
        }

        [Fact]
        public void GetLinkList_ReadsLinesOrGivesNull()
        {
            // Null, not an empty array, when links.txt is absent.
            Assert.Null(GetFromConfig.GetLinkList("links.txt"));

            File.WriteAllLines(Path.Combine(_folder, "links.txt"), new[] { "localhost/a", "localhost/b" });

            Assert.Equal(new[] { "localhost/a", "localhost/b" }, GetFromConfig.GetLinkList("links.txt"));
        }
    }
}
