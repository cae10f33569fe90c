/*
 * Loads an XML configuration from config.xml in a shared application-data folder, or from a
 * built-in default when that file is absent, and answers lookups against it. A single lazily
 * created instance holds the parsed document. Parse can replace that document later, and GetValue
 * and GetFavorites read whichever document is current. GetLinkList is static and reads a plain
 * text file from the same folder, independent of the document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Wellavio.Lib.Utils
{
    /// <summary>
    /// Class to manipulate a config '*.xml' file 
    /// </summary>
    public class GetFromConfig
    {
        private GetFromConfig()
        {
            // ConfigPath is an instance field initializer, so it has already run when this
            // constructor body starts.
            var path = Path.Combine(ConfigPath, "config.xml");
            if (File.Exists(path))
            {
                using (var reader = XmlReader.Create(path, SafeSettings))
                    _doc = XElement.Load(reader);
            }
            else
            {
                // With this default, GetValue returns these values, and GetFavorites returns an
                // empty list because linkButtons has no children.
                _doc = XElement.Parse(
                    @"<?xml version='1.0' encoding='utf-8'?>
                    <configuration>
                        <appSettings>
                        <add key='FavIconUrl' value='' />
                        <add key='Title' value='' />
                        <add key='StartUrl' value='www.google.fr' />
                        <add key='IsUrlEditable' value='true' />
                        <add key='IsClosable' value='true' />
                        <add key='IdleTimer' value='45' />
                        </appSettings>
                        <linkButtons />
                    </configuration>");
            }
        }
        /// <summary>
        /// Get an instance of this singleton class 
        /// </summary>
        public static GetFromConfig Instance
        {
            get
            {
                // The lock ensures concurrent first accesses create only one instance, but every
                // later access still takes the lock.
                lock (Lock)
                {
                    return _instance ?? (_instance = new GetFromConfig());
                }
            }
        }
        /// <summary>
        /// Parse a content and create an XElement 
        /// </summary>
        /// <param name="content">Content to be xparsed</param>
        public void Parse(string content)
        {
            // The whole document is replaced. If content is malformed or contains a DTD, Load
            // throws and _doc keeps its previous value.
            using (var reader = XmlReader.Create(new StringReader(content), SafeSettings))
                _doc = XElement.Load(reader);
        }
        /// <summary>
        /// Get the value for a given property 
        /// </summary>
        /// <param name="key">Property name</param>
        /// <returns>Value of the property</returns>
        public string GetValue(string key)
        {
            try
            {
                // Descendants() includes nested elements at any depth, and the first element whose
                // key matches wins. A missing entry or missing value attribute yields an empty
                // string, and so does any exception, such as one raised by an element without a
                // key attribute.
                return _doc?.Descendants("appSettings").Descendants().FirstOrDefault(x => x.Attribute("key").Value == key)?.Attribute("value")
                    ?.Value ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        ///  Read all lines in a given file 
        /// </summary>
        /// <param name="fileName">Filename path</param>
        /// <returns>List of lines</returns>
        public static List<string> GetLinkList(string fileName)
        {
            // The method returns null rather than an empty list when the file does not exist.
            List<string> list = null;
            // The static method cannot use the instance field ConfigPath, so it builds the same
            // folder path again.
            var path = Path.Combine(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Bellabex",
                "Wellavio",
                "BrowserConfig"), fileName);
            if (File.Exists(path))
            {
                list = new List<string>();
                string line;
                // Lines are kept exactly as read, including empty ones.
                using (StreamReader file = new StreamReader(path))
                    while ((line = file.ReadLine()) != null)
                    {
                        list.Add(line);
                    }
            }

            return list;
        }
        /// <summary>
        /// Retrieves the favorite urls from the linkButtons section 
        /// </summary>
        /// <returns>List of tuples representing the urls information</returns>
        public List<Tuple<string, string, string>> GetFavorites()
        {
            var list = new List<Tuple<string, string, string>>();
            
            if (_doc == null)
                return list;
            
            // The count covers every descendant of linkButtons, including nested ones. Each must
            // carry key and value attributes, while name is optional.
            var count = _doc.Descendants("linkButtons").Descendants().Count(); 
            for (var i = 0; i < count; i++)
            {
                var key = _doc.Descendants("linkButtons").Descendants().ElementAt(i).Attribute("key").Value;
                var value = _doc.Descendants("linkButtons").Descendants().ElementAt(i).Attribute("value").Value;
                var attr = _doc.Descendants("linkButtons").Descendants().ElementAt(i).Attribute("name");
                string name = "";
                if (attr != null)
                    name = attr.Value;

                // The tuple order is (name, key, value). For example, <add key='a' value='b'/>
                // gives ("", "a", "b").
                list.Add(new Tuple<string, string, string>(name, key, value));
            }
            return list;
        }
        
        /// <summary>
        /// Path of the config folder of the browser 
        /// </summary>
        public string ConfigPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Bellabex",
                "Wellavio",
                "BrowserConfig");
        
        #region variables
        
        private XElement _doc;
        private static GetFromConfig _instance = null;
        
        private static readonly object Lock = new object();

        /// <summary>
        /// DTDs cause an exception instead of being processed, no external resources are resolved,
        /// and whitespace-only text nodes are dropped.
        /// </summary>
        private static readonly XmlReaderSettings SafeSettings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            IgnoreWhitespace = true
        };

        #endregion
        
    }
}
