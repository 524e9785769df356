// Stand-in for the DwrUtility library (copies same-named properties), written from its callers in this project.
using System.Collections.Generic;
using System.Linq;

namespace DwrUtility
{
    internal static class MapperHelper
    {
        internal static List<TTo> Mapper<TFrom, TTo>(List<TFrom> list) where TTo : new()
        {
            var pairs = typeof(TFrom).GetProperties()
                .Select(from => (from, to: typeof(TTo).GetProperty(from.Name)))
                .Where(p => p.from.CanRead && p.to != null && p.to.CanWrite && p.to.PropertyType.IsAssignableFrom(p.from.PropertyType))
                .ToList();
            return list.Select(item =>
            {
                var copy = new TTo();
                foreach (var (from, to) in pairs) { to.SetValue(copy, from.GetValue(item)); }
                return copy;
            }).ToList();
        }
    }
}
