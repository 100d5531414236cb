// Stand-in of the game's scripting API (ScriptHookVDotNet v2): the world, a list of entities and the
// map's waypoint, held in memory.
using System.Collections.Generic;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public static class World
    {
        /// <summary>
        /// The kind of blip that marks the waypoint.
        /// </summary>
        internal const int WaypointSprite = 8;

        internal static readonly List<Entity> Entities = new List<Entity>();
        static int lastHandle;
        static int waypointBlip;

        /// <summary>
        /// Where the waypoint is, or null when the map has none.
        /// </summary>
        public static Vector3? Waypoint { get; private set; }

        public static Ped CreatePed(Vector3 position)
        {
            Ped ped = new Ped(++lastHandle) { Position = position };
            Entities.Add(ped);
            return ped;
        }

        public static Vehicle CreateVehicle(string displayName, Vector3 position)
        {
            Vehicle vehicle = new Vehicle(++lastHandle, displayName) { Position = position };
            Entities.Add(vehicle);
            return vehicle;
        }

        internal static Entity GetEntity(int handle)
        {
            return Entities.Find(e => e.Handle == handle);
        }

        /// <summary>
        /// The closest vehicle within radius, or null.
        /// </summary>
        public static Vehicle GetClosestVehicle(Vector3 position, float radius)
        {
            Vehicle closest = null;
            float best = radius;
            foreach (Entity entity in Entities)
            {
                Vehicle vehicle = entity as Vehicle;
                if (vehicle == null)
                {
                    continue;
                }
                float distance = vehicle.Position.DistanceTo(position);
                if (distance <= best)
                {
                    closest = vehicle;
                    best = distance;
                }
            }
            return closest;
        }

        public static void SetWaypoint(Vector3 position)
        {
            Waypoint = position;
            waypointBlip = ++lastHandle;
        }

        public static void RemoveWaypoint()
        {
            Waypoint = null;
        }

        /// <summary>
        /// The first blip of a kind: the waypoint's, or 0 when there is none.
        /// </summary>
        internal static int GetFirstBlip(int sprite)
        {
            return sprite == WaypointSprite && Waypoint.HasValue ? waypointBlip : 0;
        }

        internal static Vector3 GetBlipCoords(int blip)
        {
            return blip == waypointBlip && Waypoint.HasValue ? Waypoint.Value : default(Vector3);
        }

        /// <summary>
        /// Empties the world, the player, the waypoint, the recorded calls, the subtitles and the clock.
        /// </summary>
        public static void Reset()
        {
            Entities.Clear();
            Waypoint = null;
            Game.Player.Character = null;
            Game.GameTime = 0;
            Game.Subtitles.Clear();
            Function.Calls.Clear();
        }
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X;
        public float Y;
        public float Z;

        public float DistanceTo(Vector3 other)
        {
            float dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
            return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
        }
    }
}
