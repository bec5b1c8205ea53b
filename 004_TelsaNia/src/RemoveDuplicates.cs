using System.Linq;

namespace TelsaNia {
    /// <summary>
    /// Drops repeated entries from an address list, keeping the first of each in order.
    /// </summary>
    internal static class RemoveDuplicates {
        public static string[] Distinct(string[] items) {
            return items.Distinct().ToArray();
        }
    }
}
