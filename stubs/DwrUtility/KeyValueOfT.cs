// Stand-in for the DwrUtility library (a typed pair), written from its callers in this project.
namespace DwrUtility
{
    internal class KeyValue<TKey, TValue>
    {
        internal TKey Key { get; set; }

        internal TValue Value { get; set; }
    }
}
