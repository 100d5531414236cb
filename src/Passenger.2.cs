/*
 * Lets the player ride as a passenger beside an AI driver in the game. Key presses board a nearby
 * occupied vehicle, send its driver to the map waypoint at a normal or fast pace, toggle a
 * drive-by mode, and let go of the driver. The constructor reads four keys from the script
 * settings and wires up Passenger_KeyDown and Passenger_Tick. Key handling sets the flags ModOn,
 * driving, DriveByOn and NextRouteFast. Each tick reads those flags, calls EndRoute when a route
 * is running but the waypoint is gone, and clears them once the player leaves the vehicle or dies.
 * EndRoute passes control to Routecont, which sets the driver cruising again.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using GTA.Math;

namespace Quaveria
{
    public partial class Passenger : Script
    {
        /// <summary>
        /// Each key falls back to its default (E, Space, Delete, F) when the KEYS section lacks
        /// that entry. Both handlers are subscribed here, so they run for as long as the script
        /// does.
        /// </summary>
        public Passenger()
        {
            EnterVehicle = Settings.GetValue<Keys>("KEYS", "EnterVehicle", Keys.E);
            DriveWP = Settings.GetValue<Keys>("KEYS", "DriveWP", Keys.Space);
            DriveBy = Settings.GetValue<Keys>("KEYS", "DriveBy", Keys.Delete);
            ExitVehicle = Settings.GetValue<Keys>("KEYS", "ExitVehicle", Keys.F);
            KeyDown += Passenger_KeyDown;
            Tick += Passenger_Tick;
        }
        private void Passenger_Tick(object sender, EventArgs e)
        {
            var playerPed = Game.Player.Character;
            // While ModOn is set, this hashed native is called with true on every tick. The
            // ExitVehicle key calls it once with false.
            if (ModOn == true) { Function.Call((Hash)0x1098355A16064BB3, true); }

            // The native returns 1 while a waypoint exists. WPactive copies that result first, so
            // the route check below sees this tick's state.
            int waypActive = Function.Call<int>(Hash.IS_WAYPOINT_ACTIVE);
            if (waypActive == 1) { WPactive = true; }
            else { WPactive = false; }

            // A running route whose waypoint has vanished counts as finished. EndRoute clears
            // driving, so this fires only once per route.
            if (ModOn == true && driving == true && WPactive == false) { EndRoute(); }

            // Leaving the vehicle or dying clears all four flags. After that, the other keys do
            // nothing until EnterVehicle starts the mode again.
            if (!playerPed.IsInVehicle()) { ModOn = false; driving = false; DriveByOn = false; NextRouteFast = false; }

            if (playerPed.IsDead) { ModOn = false; driving = false; DriveByOn = false; NextRouteFast = false; }
        }
        /// <summary>
        /// Only one branch runs per key press. The flags ModOn, driving, DriveByOn and NextRouteFast
        /// are the whole state shared between keys and ticks.
        /// </summary>
        private void Passenger_KeyDown(object sender, KeyEventArgs e)
        {
            // The enter key has two uses: it boards a nearby vehicle that has a driver, or, while
            // already riding, it shuffles seats and ends the mode.
            if (e.KeyCode == EnterVehicle)
            {
                Ped playerPed = Game.Player.Character;
                Vector3 position = playerPed.Position;
                // Only a vehicle within radius 5.0 of the player counts. If none is that close,
                // the null check returns before anything changes.
                Vehicle closestVeh = World.GetClosestVehicle(position, 5.0f);
                Vehicle curveh = playerPed.CurrentVehicle;
                if (closestVeh == null) { return; }
                // Seat index -1 selects the driver seat, so driver is whoever is driving the
                // closest vehicle.
                Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, closestVeh, -1);
                // Boarding needs three things: the vehicle exists, the player is not already in
                // it, and someone is driving it.
                if (closestVeh.Exists() && !playerPed.IsInVehicle(closestVeh) && driver.Exists())
                {
                    // Both peds' relationship groups are read, so the next two calls can set the
                    // relationship in both directions, player to driver and driver to player.
                    int playerGroup = Function.Call<int>((Hash)0x0D127585F77030AF, playerPed);
                    int driverGroup = Function.Call<int>((Hash)0x0D127585F77030AF, driver);
                    Function.Call((Hash)0x9F3480FE65DB31B5, driver, driverGroup);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 1, playerGroup, driverGroup);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 1, driverGroup, playerGroup);
                    // The driver gets an SMG with 5000 rounds and accuracy 100. The drive-by key
                    // repeats the same setup.
                    Function.Call(Hash.GIVE_DELAYED_WEAPON_TO_PED, driver, Function.Call<int>(Hash.GET_HASH_KEY, "WEAPON_SMG"), 5000, true);
                    Function.Call(Hash.SET_PED_ACCURACY, driver, 100);
                    Function.Call((Hash)0x7BF835BB9E2698C8, driver, 5000, 0);
                    Function.Call((Hash)0x7BF835BB9E2698C8, playerPed, 5000, 0);
                    Function.Call((Hash)0x6E8834B52EC20C77, driver, true);
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                    // The player is tasked into the passenger seat. The dragging flags on both
                    // peds are turned off, and the seat-switch branch turns them back on.
                    playerPed.Task.EnterVehicle(closestVeh, VehicleSeat.Passenger);
                    driver.CanBeDraggedOutOfVehicle = false;
                    driver.CanBeKnockedOffBike = false;
                    playerPed.CanBeDraggedOutOfVehicle = false;
                    Print("Enter Vehicle as Passenger", 7000);
                    ModOn = true;
                    // This 7000 ms pause matches the on-screen message, so the driver's name
                    // appears and the cruise starts only after the boarding task has had that time
                    // to run.
                    Wait(7000);
                    Print(closestVeh.DisplayName, 3000);
                    driver.BlockPermanentEvents = true;
                    // Cruising uses speed 15.0 and style 786603. The normal waypoint drive,
                    // drive-by off and Routecont all use the same pair.
                    driver.Task.CruiseWithVehicle(closestVeh, 15.0f, 786603);
                }
                else if (ModOn == true && curveh.Exists())
                {
                    // Shuffling seats reverses the boarding setup: the relationship is set to 255
                    // both ways, events are unblocked and dragging is allowed again. ModOn is
                    // cleared, but DriveByOn is left as it was.
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                    playerPed.Task.ShuffleToNextVehicleSeat(curveh);
                    int playerGroup = Function.Call<int>((Hash)0x0D127585F77030AF, playerPed);
                    int driverGroup = Function.Call<int>((Hash)0x0D127585F77030AF, driver);
                    driver.BlockPermanentEvents = false;
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 255, playerGroup, driverGroup);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 255, driverGroup, playerGroup);
                    driver.CanBeDraggedOutOfVehicle = true;
                    driver.CanBeKnockedOffBike = true;
                    playerPed.CanBeDraggedOutOfVehicle = true;
                    Print("Switch Seats", 5000);
                    ModOn = false;
                    driving = false;
                    NextRouteFast = false;
                }
            }
            else if (e.KeyCode == ExitVehicle)
            {
                // This key acts only while riding. Its false call matches the per-tick true call,
                // and all four flags are cleared.
                if (ModOn == true)
                {
                    Function.Call((Hash)0x1098355A16064BB3, false);
                    ModOn = false;
                    driving = false;
                    DriveByOn = false;
                    NextRouteFast = false;
                }
            }
            else if (e.KeyCode == DriveWP)
            {
                Ped playerPed = Game.Player.Character;
                Vehicle veh = playerPed.CurrentVehicle;
                // NextRouteFast works as a toggle: when false this press starts a normal-pace drive
                // and sets it true, so the next press takes the fast branch.
                if (ModOn == true && veh.Exists() && playerPed.IsInVehicle(veh) && Function.Call<int>(Hash.IS_WAYPOINT_ACTIVE) == 1 && NextRouteFast == false)
                {
                    // wpCoords comes from the first blip the iterator returns. The fast branch
                    // repeats this lookup instead of reusing a stored value.
                    int blipIterator = Function.Call<int>(Hash.GET_BLIP_INFO_ID_ITERATOR, true);
                    int blipIndex = Function.Call<int>(Hash.GET_FIRST_BLIP_INFO_ID, blipIterator);
                    Vector3 wpCoords = Function.Call<Vector3>(Hash.GET_BLIP_COORDS, blipIndex);
                    Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, veh, -1);
                    Function.Call((Hash)0x80E4A6EDDB0BE8D9);
                    // Only a driver who is still seated in this vehicle is sent. If there is none,
                    // the flags stay unchanged and a later press retries the same pace.
                    if (driver.Exists() && driver.IsInVehicle(veh))
                    {
                        // The arguments are target radius 20.0, speed 15.0, and the same style
                        // used for cruising.
                        driver.Task.DriveTo(veh, wpCoords, 20.0f, 15.0f, 786603);
                        Print("Drive To Waypoint", 4000);
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                        driving = true;
                        NextRouteFast = true;
                    }
                }
                else if (ModOn == true && veh.Exists() && playerPed.IsInVehicle(veh) && Function.Call<int>(Hash.IS_WAYPOINT_ACTIVE) == 1 && NextRouteFast == true)
                {
                    int blipIterator = Function.Call<int>(Hash.GET_BLIP_INFO_ID_ITERATOR, true);
                    int blipIndex = Function.Call<int>(Hash.GET_FIRST_BLIP_INFO_ID, blipIterator);
                    Vector3 wpCoords = Function.Call<Vector3>(Hash.GET_BLIP_COORDS, blipIndex);
                    Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, veh, -1);
                    if (driver.Exists() && driver.IsInVehicle(veh))
                    {
                        // The fast run uses speed 24 with driving-style flag 4 and resets
                        // NextRouteFast, so presses alternate between normal and fast pace.
                        driver.Task.DriveTo(veh, wpCoords, 20.0f, 24, 4);
                        Function.Call((Hash)0x1509C089ADC208BF, driver, true);
                        Function.Call((Hash)0x46F2193B3AD1D891, driver, true);
                        Function.Call((Hash)0xEB6FB9D48DDE23EC, driver, true);
                        // This DrivingStyle assignment comes after the DriveTo call and applies to
                        // the driver from that point on.
                        driver.DrivingStyle = DrivingStyle.AvoidTrafficExtremely;
                        Print("Drive To Waypoint (Fast)", 4000);
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                        driving = true;
                        NextRouteFast = false;
                    }
                }
            }
            else if (e.KeyCode == DriveBy)
            {
                // Drive-by needs the player to be in a vehicle. On foot, CurrentVehicle is null
                // and the handler returns.
                Ped playerPed = Game.Player.Character;
                Vehicle veh = playerPed.CurrentVehicle;
                if (veh == null) { return; }
                Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, veh, -1);
                // DriveByOn marks drive-by mode; each press flips it on or off.
                if (veh.Exists() && driver.IsInVehicle(veh) && ModOn == true && DriveByOn == false)
                {
                    // This is the same group, weapon and accuracy setup as boarding, but the
                    // relationship value is 4 in both directions.
                    int playerGroup = Function.Call<int>((Hash)0x0D127585F77030AF, playerPed);
                    int driverGroup = Function.Call<int>((Hash)0x0D127585F77030AF, driver);
                    Function.Call((Hash)0x9F3480FE65DB31B5, driver, driverGroup);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 4, playerGroup, driverGroup);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 4, driverGroup, playerGroup);
                    Function.Call(Hash.GIVE_DELAYED_WEAPON_TO_PED, driver, Function.Call<int>(Hash.GET_HASH_KEY, "WEAPON_SMG"), 5000, true);
                    Function.Call(Hash.SET_PED_ACCURACY, driver, 100);
                    Function.Call((Hash)0x7BF835BB9E2698C8, driver, 5000, 0);
                    Function.Call((Hash)0x7BF835BB9E2698C8, playerPed, 5000, 0);
                    Function.Call((Hash)0x6E8834B52EC20C77, driver, true);
                    driver.BlockPermanentEvents = true;
                    // Drive-by cruising uses speed 38 with style 13. The driver is made
                    // invincible, and the vehicle's tires cannot burst.
                    driver.Task.CruiseWithVehicle(veh, 38, 13);
                    driver.IsInvincible = true;
                    driver.CanBeKnockedOffBike = false;
                    driver.DrivingStyle = DrivingStyle.AvoidTrafficExtremely;
                    Function.Call((Hash)0x452419CBD838065B, driver, true);
                    Function.Call((Hash)0x1509C089ADC208BF, driver, true);
                    Function.Call((Hash)0x46F2193B3AD1D891, driver, true);
                    Function.Call((Hash)0xEB6FB9D48DDE23EC, driver, true);
                    veh.CanTiresBurst = false;
                    DriveByOn = true;
                    // Drive-by drops any waypoint route, so it clears driving and NextRouteFast.
                    driving = false;
                    NextRouteFast = false;
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                    Print("Drive By Enabled", 4000);
                }
                else if (veh.Exists() && driver.IsInVehicle(veh) && ModOn == true && DriveByOn == true)
                {
                    // Turning drive-by off sets the relationship to 3 both ways, goes back to the
                    // 15.0/786603 cruise, and undoes the invincibility and tire changes.
                    int playerGroup = Function.Call<int>((Hash)0x0D127585F77030AF, playerPed);
                    int driverGroup = Function.Call<int>((Hash)0x0D127585F77030AF, driver);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 3, playerGroup, driverGroup);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 3, driverGroup, playerGroup);
                    driver.Task.CruiseWithVehicle(veh, 15.0f, 786603);
                    driver.IsInvincible = false;
                    veh.CanTiresBurst = true;
                    DriveByOn = false;
                    driving = false;
                    NextRouteFast = false;
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                    Print("Drive By Disabled", 4000);
                }
            }
        }
        /// <summary>
        /// EndRoute acts only if the player's current vehicle still has its driver seated.
        /// Otherwise the flags stay set, and the tick calls it again.
        /// </summary>
        private void EndRoute()
        {
            Ped playerPed = Game.Player.Character;
            Vehicle curveh = playerPed.CurrentVehicle;
            Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, curveh, -1);
            if (driver.Exists() && curveh.Exists() && driver.IsInVehicle(curveh))
            {
                Print("Arrived At Destination", 4000);
                driving = false;
                DriveByOn = false;
                NextRouteFast = false;
                Routecont();
            }
        }
        /// <summary>
        /// Routecont prefers the driver of the player's current vehicle. If that driver is missing,
        /// it uses the closest vehicle within 5.0 and whoever is driving it. When neither fits, it
        /// does nothing.
        /// </summary>
        private void Routecont()
        {
            Ped playerPed = Game.Player.Character;
            Vector3 position = playerPed.Position;
            Vehicle curveh = playerPed.CurrentVehicle;
            Vehicle closestVeh = World.GetClosestVehicle(position, 5.0f);
            Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, curveh, -1);
            // If no vehicle is within range, closestVeh is null here, and the second branch only
            // matters when the first one fails.
            Ped closestDriver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, closestVeh, -1);
            if (driver.Exists() && curveh.Exists() && driver.IsInVehicle(curveh))
            {
                // The 5000 ms pause keeps the car stopped at the destination before the driver
                // sets off again.
                Wait(5000);
                // Clearing the tasks ends the finished DriveTo. The warp makes sure the ped is in
                // the driver seat before the new cruise task is given.
                driver.Task.ClearAll();
                driver.Task.WarpIntoVehicle(curveh, VehicleSeat.Driver);
                driver.Task.CruiseWithVehicle(curveh, 15.0f, 786603);
                driving = false;
                DriveByOn = false;
                NextRouteFast = false;
                Print("Driver Continue", 4000);
            }
            else if (closestDriver.Exists() && closestVeh.Exists() && closestDriver.IsInVehicle(closestVeh))
            {
                Wait(5000);
                closestDriver.Task.ClearAll();
                closestDriver.Task.WarpIntoVehicle(closestVeh, VehicleSeat.Driver);
                closestDriver.Task.CruiseWithVehicle(closestVeh, 15.0f, 786603);
                driving = false;
                DriveByOn = false;
                NextRouteFast = false;
                Print("Driver Continue", 4000);
            }
        }
        /// <summary>
        /// Shows text as an on-screen subtitle for time milliseconds, 2000 by default. The text is
        /// added as a player-name substring under the generic STRING label between the begin and
        /// end commands.
        /// </summary>
        private void Print(string text, int time = 2000)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_PRINT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_PRINT, time, 1);
        }
    }
}
