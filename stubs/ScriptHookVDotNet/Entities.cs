// Stand-in of the game's scripting API (ScriptHookVDotNet v2): peds, vehicles and their tasks, kept as
// plain state.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public enum VehicleSeat
    {
        Driver = -1,
        Passenger = 0,
    }

    public enum DrivingStyle
    {
        Normal,
        AvoidTrafficExtremely,
    }

    public abstract class Entity
    {
        internal Entity(int handle)
        {
            Handle = handle;
        }

        public int Handle { get; }

        public virtual Vector3 Position { get; set; }

        /// <summary>
        /// True while the entity is in the world.
        /// </summary>
        public bool Exists()
        {
            return World.Entities.Contains(this);
        }
    }

    public sealed class Ped : Entity
    {
        internal Ped(int handle) : base(handle)
        {
            Task = new Tasks(this);
        }

        public Tasks Task { get; }

        /// <summary>
        /// The task the ped carries out now, with its arguments; null before the first one.
        /// </summary>
        public PedTask CurrentTask { get; internal set; }

        /// <summary>
        /// Null on foot.
        /// </summary>
        public Vehicle CurrentVehicle { get; private set; }

        public VehicleSeat SeatIndex { get; private set; }

        /// <summary>
        /// A seated ped stands where its vehicle stands.
        /// </summary>
        public override Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : base.Position; }
            set { base.Position = value; }
        }

        public bool IsDead { get; set; }
        public bool CanBeDraggedOutOfVehicle { get; set; } = true;
        public bool CanBeKnockedOffBike { get; set; } = true;
        public bool BlockPermanentEvents { get; set; }
        public bool IsInvincible { get; set; }
        public DrivingStyle DrivingStyle { get; set; }

        public bool IsInVehicle()
        {
            return CurrentVehicle != null;
        }

        public bool IsInVehicle(Vehicle vehicle)
        {
            return vehicle != null && CurrentVehicle == vehicle;
        }

        /// <summary>
        /// Seats the ped when the seat is free (or its own already).
        /// </summary>
        internal void Sit(Vehicle vehicle, VehicleSeat seat)
        {
            Ped occupant = vehicle.GetPedOnSeat(seat);
            if (occupant != null && occupant != this)
            {
                return;
            }
            Stand();
            vehicle.Seats[seat] = this;
            CurrentVehicle = vehicle;
            SeatIndex = seat;
        }

        internal void Stand()
        {
            if (CurrentVehicle != null)
            {
                base.Position = CurrentVehicle.Position;
                CurrentVehicle.Seats.Remove(SeatIndex);
                CurrentVehicle = null;
            }
        }

        public override string ToString()
        {
            return this == Game.Player.Character ? "player" : "ped " + Handle;
        }
    }

    public sealed class Vehicle : Entity
    {
        internal readonly Dictionary<VehicleSeat, Ped> Seats = new Dictionary<VehicleSeat, Ped>();

        internal Vehicle(int handle, string displayName) : base(handle)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
        public bool CanTiresBurst { get; set; } = true;

        /// <summary>
        /// The ped in a seat, or null when the seat is empty.
        /// </summary>
        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            Ped ped;
            return Seats.TryGetValue(seat, out ped) ? ped : null;
        }

        /// <summary>
        /// Lays out a scene: a new ped, seated.
        /// </summary>
        public Ped CreatePedOnSeat(VehicleSeat seat)
        {
            Ped ped = World.CreatePed(Position);
            ped.Sit(this, seat);
            return ped;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// A task given to a ped: its name and arguments.
    /// </summary>
    public sealed class PedTask
    {
        internal PedTask(string name, object[] arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public string Name { get; }
        public object[] Arguments { get; }

        public override string ToString()
        {
            return Name + "(" + string.Join(", ", Arguments.Select(a => a.ToString())) + ")";
        }
    }

    /// <summary>
    /// Tasks take effect at once: seating tasks seat the ped, the others become its current task.
    /// </summary>
    public sealed class Tasks
    {
        readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public void EnterVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            Start("EnterVehicle", vehicle, seat);
            ped.Sit(vehicle, seat);
        }

        public void WarpIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            Start("WarpIntoVehicle", vehicle, seat);
            ped.Sit(vehicle, seat);
        }

        /// <summary>
        /// Moves the ped to the driver's seat when that seat is free.
        /// </summary>
        public void ShuffleToNextVehicleSeat(Vehicle vehicle)
        {
            Start("ShuffleToNextVehicleSeat", vehicle);
            ped.Sit(vehicle, VehicleSeat.Driver);
        }

        public void LeaveVehicle()
        {
            Start("LeaveVehicle");
            ped.Stand();
        }

        public void CruiseWithVehicle(Vehicle vehicle, float speed, int drivingStyle)
        {
            Start("CruiseWithVehicle", vehicle, speed, drivingStyle);
        }

        public void DriveTo(Vehicle vehicle, Vector3 target, float radius, float speed, int drivingStyle)
        {
            Start("DriveTo", vehicle, target, radius, speed, drivingStyle);
        }

        public void ClearAll()
        {
            Start("ClearAll");
        }

        void Start(string name, params object[] arguments)
        {
            ped.CurrentTask = new PedTask(name, arguments);
            Game.Show(ped + ": " + ped.CurrentTask);
        }
    }
}
