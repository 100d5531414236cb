using System;
using GTA;
using GTA.Native;
using System.Windows.Forms;
using GTA.Math;

namespace Quaveria
{
    public partial class Passenger : Script
    {
        public Passenger()
        {
            // EnterVehicle is set here, so the hotkey defaults to the numeric keypad decimal key.
            EnterVehicle = Keys.Decimal;

            KeyDown += Passenger_KeyDown;
        }

        /// <summary>
        /// Fires on every key press; only the configured key acts, and nothing happens when the
        /// player is already in a vehicle or no vehicle lies within 15m.
        /// </summary>
        private void Passenger_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == EnterVehicle)
            {
                Ped ped = Game.Player.Character;
                // Gets player's position
                Vector3 pos = ped.Position;

                // Searches a radius of 15m from the player's position for a vehicle.
                // The closest vehicle that has been found within that radius is returned.
                // Position is the point that the function assumes the centre of the search
                // is. The distance is a float value that represents the maximum length
                // between the position and a vehicle.
                Vehicle veh = World.GetClosestVehicle(pos, 15);

                // If the player is not within a vehicle, this function will make the player
                // ped enter a vehicle. Vehicle is the vehicle that the player ped will be
                // entering. Seat is an enum that represents the vehicle seat.
                if (!ped.IsInVehicle() && veh != null)
                {
                    ped.Task.EnterVehicle(veh, VehicleSeat.Passenger);
                    Print("Enter Vehicle as Passenger", 7000);
                }
            }
        }

        /// <summary>
        /// Time is in milliseconds; callers get 2 seconds unless they pass another value.
        /// </summary>
        private void Print(string text, int time = 2000)
        {
            const ulong SETUP_PRINT_ARGV = 0xB87A37EEB7FAA67D;
            const ulong END_PRINT_ARGV = 0x9D77056A530643F6;
            const ulong ADD_TEXT_COMPONENT_PRINT_ARGV = 0x6C188BE134E074AA;

            // The three native calls must run in this order: begin with the "STRING" format, add
            // the text, then end with the display time.
            Function.Call((Hash)SETUP_PRINT_ARGV, "STRING");
            Function.Call((Hash)ADD_TEXT_COMPONENT_PRINT_ARGV, text);
            Function.Call((Hash)END_PRINT_ARGV, time, true);
        }
    }
}
