// Stand-in for the game's modding API, which can't be had here. There are no peers: an invoked
// event reaches every handler registered under its name, as the other players' copies of the
// plug-in would receive it.
using System;
using System.Collections.Generic;
using SNetwork;

namespace GTFO.API
{
    public static class NetworkAPI
    {
        private static readonly Dictionary<string, List<Delegate>> handlers = new Dictionary<string, List<Delegate>>();

        public static void RegisterEvent<T>(string eventName, Action<ulong, T> onReceive)
        {
            if (!handlers.TryGetValue(eventName, out List<Delegate> list))
            {
                handlers[eventName] = list = new List<Delegate>();
            }
            list.Add(onReceive);
        }

        public static void InvokeEvent<T>(string eventName, T payload, SNet_ChannelType channelType)
        {
            if (handlers.TryGetValue(eventName, out List<Delegate> list))
            {
                foreach (Action<ulong, T> onReceive in list)
                {
                    onReceive(0, payload);
                }
            }
        }
    }
}
