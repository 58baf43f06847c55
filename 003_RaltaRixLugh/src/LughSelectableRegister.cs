/*
 * One global, duplicate-free list of enabled selectables in registration order, exposed read-only
 * for navigation searches.
 */
using System.Collections.Generic;

namespace RaltaRix.Lugh;

public static class LughSelectableRegister
{
    private static readonly List<ILughSelectable> records = new();
    public static IReadOnlyList<ILughSelectable> all => records;

    public static void Add(ILughSelectable selectable) { records.AddUnique(selectable); }

    public static void Remove(ILughSelectable selectable) { records.Remove(selectable); }
}
