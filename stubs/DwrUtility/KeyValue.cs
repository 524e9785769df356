// Stand-in for the DwrUtility library (a text pair), written from its callers in this project.
namespace DwrUtility
{
    internal class KeyValue
    {
        internal KeyValue() { }

        internal KeyValue(string key, string value)
        {
            Key = key;
            Value = value;
        }

        internal string Key { get; set; }

        internal string Value { get; set; }
    }
}
