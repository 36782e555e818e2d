// Stand-in for the shell's Sage.Configuration library: the data registry reads the key-value
// settings file {folder}/{name}.xml (<Section><Add Key=".." Value=".."/></Section> under its root);
// every scope reads the same file.
using System;
using System.IO;
using System.Xml;

namespace Sage.Configuration
{
    public enum DataScope { LocalMachine }

    public interface IKeyValueSet
    {
        string Key { get; }
        string Value { get; }
    }

    public interface IKeyedValues
    {
        IKeyValueSet[] GetAllKeyValueSets(string section);
        bool Contains(string section, string key);
        string GetValue(string section, string key);
    }

    public static class PathRegistrar
    {
        public static string ResolveUrl(string url)
        {
            return Environment.ExpandEnvironmentVariables(url);
        }
    }

    public static class DataRegistry
    {
        public static IKeyedValues CreateKeyedValueSet(DataScope scope, string folder, string name)
        {
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(folder, name + ".xml"));
            return new KeyedValues(document);
        }

        private class KeyValueSet : IKeyValueSet
        {
            public KeyValueSet(XmlElement element)
            {
                Key = element.GetAttribute("Key");
                Value = element.GetAttribute("Value");
            }

            public string Key { get; private set; }
            public string Value { get; private set; }
        }

        private class KeyedValues : IKeyedValues
        {
            private readonly XmlDocument _document;

            public KeyedValues(XmlDocument document)
            {
                _document = document;
            }

            public IKeyValueSet[] GetAllKeyValueSets(string section)
            {
                XmlNodeList nodes = _document.DocumentElement.SelectNodes(section + "/Add");
                IKeyValueSet[] sets = new IKeyValueSet[nodes.Count];
                for (int i = 0; i < sets.Length; i++)
                    sets[i] = new KeyValueSet((XmlElement)nodes[i]);
                return sets;
            }

            public bool Contains(string section, string key)
            {
                return Find(section, key) != null;
            }

            public string GetValue(string section, string key)
            {
                IKeyValueSet set = Find(section, key);
                if (set == null)
                    throw new ArgumentException(string.Format("No key '{0}' in section '{1}'.", key, section), "key");
                return set.Value;
            }

            private IKeyValueSet Find(string section, string key)
            {
                foreach (IKeyValueSet set in GetAllKeyValueSets(section))
                {
                    if (set.Key == key)
                        return set;
                }
                return null;
            }
        }
    }
}
