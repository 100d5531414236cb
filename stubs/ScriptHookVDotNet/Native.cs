// Stand-in of the game's scripting API (ScriptHookVDotNet v2): native calls. Every call is recorded;
// the few that the script reads are answered from the world, the rest are only recorded.
using System;
using System.Collections.Generic;

namespace GTA.Native
{
    /// <summary>
    /// The natives by name. The numbers of the named ones are this stand-in's own; the ones that the
    /// script calls by number carry that number.
    /// </summary>
    public enum Hash : ulong
    {
        IS_WAYPOINT_ACTIVE = 1,
        GET_PED_IN_VEHICLE_SEAT,
        GET_PLAYER_GROUP,
        SET_PED_AS_GROUP_MEMBER,
        SET_RELATIONSHIP_BETWEEN_GROUPS,
        GIVE_DELAYED_WEAPON_TO_PED,
        GET_HASH_KEY,
        SET_PED_ACCURACY,
        SET_PLAYER_CAN_DO_DRIVE_BY,
        PLAY_SOUND_FRONTEND,
        GET_FIRST_BLIP_INFO_ID,
        GET_BLIP_COORDS,
        SET_PED_STEERS_AROUND_VEHICLES,
        GET_BLIP_INFO_ID_ITERATOR = 0x186E5D252FA50E7D,
        BEGIN_TEXT_COMMAND_PRINT = 0xB87A37EEB7FAA67D,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 0x6C188BE134E074AA,
        END_TEXT_COMMAND_PRINT = 0x9D77056A530643F6,
    }

    /// <summary>
    /// An argument of a native: a number, a bool, a string, or an entity passed by its handle.
    /// </summary>
    public sealed class InputArgument
    {
        internal readonly object Value;

        InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(int value) { return new InputArgument(value); }
        public static implicit operator InputArgument(bool value) { return new InputArgument(value); }
        public static implicit operator InputArgument(string value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Entity value) { return new InputArgument(value.Handle); }
    }

    /// <summary>
    /// One recorded native call: entities stand in Arguments as their handles.
    /// </summary>
    public sealed class NativeCall
    {
        internal NativeCall(Hash hash, object[] arguments)
        {
            Hash = hash;
            Arguments = arguments;
        }

        public Hash Hash { get; }
        public object[] Arguments { get; }
    }

    public static class Function
    {
        /// <summary>
        /// Every native call, in order.
        /// </summary>
        public static List<NativeCall> Calls { get; } = new List<NativeCall>();

        static string text;

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Call<object>(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object[] values = Array.ConvertAll(arguments, a => a.Value);
            Calls.Add(new NativeCall(hash, values));
            object answer = Answer(hash, values);
            return answer == null ? default(T) : (T)answer;
        }

        static object Answer(Hash hash, object[] values)
        {
            switch (hash)
            {
                case Hash.IS_WAYPOINT_ACTIVE:
                    return World.Waypoint.HasValue;
                case Hash.GET_PED_IN_VEHICLE_SEAT:
                    Vehicle vehicle = World.GetEntity((int)values[0]) as Vehicle;
                    // An empty seat gives a ped that is not in the world.
                    return vehicle?.GetPedOnSeat((VehicleSeat)(int)values[1]) ?? new Ped(0);
                case Hash.GET_PLAYER_GROUP:
                    // Each ped leads a group of its own, numbered by its handle.
                    return (int)values[0];
                case Hash.GET_HASH_KEY:
                    return HashName((string)values[0]);
                case Hash.GET_BLIP_INFO_ID_ITERATOR:
                    return World.WaypointSprite;
                case Hash.GET_FIRST_BLIP_INFO_ID:
                    return World.GetFirstBlip((int)values[0]);
                case Hash.GET_BLIP_COORDS:
                    return World.GetBlipCoords((int)values[0]);
                case Hash.BEGIN_TEXT_COMMAND_PRINT:
                    text = "";
                    break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    text += (string)values[0];
                    break;
                case Hash.END_TEXT_COMMAND_PRINT:
                    Game.Subtitles.Add(text);
                    Game.Show("subtitle: " + text);
                    break;
            }
            return null;
        }

        /// <summary>
        /// A name's hash as the game makes it: one-at-a-time over the lower-case name.
        /// </summary>
        static int HashName(string name)
        {
            uint hash = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }
    }
}
