/*
 * Keeps a process-wide on/off flag for each identifier, grouped by type, in a static two-level
 * dictionary; any flag never set reads as false.
 */
using System;
using System.Collections.Generic;

namespace WatchfulMapsui.LayerBuilders;
public static class CalloutState
{
    private static readonly Dictionary<Type, Dictionary<string, bool>> State = new Dictionary<Type, Dictionary<string, bool>>();

    public static bool GetCalloutState(Type type, string identifier)
    {
        // Both levels must exist; a missing type or identifier yields false rather than throwing.
        if (State.TryGetValue(type, out var typeState) && typeState.TryGetValue(identifier, out var value))
        {
            return value;
        }
        return false;
    }

    public static void SetCalloutState(Type type, string identifier, bool value)
    {
        // Creates the inner dictionary and the entry on first use, so the indexer assignment below
        // cannot hit a missing key.
        if (!State.ContainsKey(type))
        {
            State.Add(type, new Dictionary<string, bool>());
        }
        if (!State[type].ContainsKey(identifier))
        {
            State[type].Add(identifier, false);
        }
        State[type][identifier] = value;
    }
}
