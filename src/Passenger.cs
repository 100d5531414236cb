/*
 * Lets the player ride as a passenger in an AI-driven vehicle in GTA V through ScriptHookVDotNet.
 * A key press near an occupied vehicle makes its driver friendly and armed, puts the player in the
 * passenger seat and sets the driver cruising. Other keys send the driver to the map waypoint
 * (alternating normal and fast routes), toggle a drive-by mode, switch seats or leave the mode.
 * The tick handler watches the waypoint and the player: when an active route's waypoint disappears
 * it calls EndRoute, which hands off to Routecont to resume cruising, and leaving the vehicle or
 * dying clears every flag. The handlers share state only through the boolean fields.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Windows.Forms;

namespace Quaveria
{
	public class Passenger : Script
	{
		/// <summary>
		/// ModOn marks passenger mode, driving marks a waypoint route in progress, WPactive mirrors
		/// the waypoint each tick, DriveByOn marks drive-by mode, and NextRouteFast picks which
		/// route the next DriveWP press starts.
		/// </summary>
		bool ModOn;
		bool driving;
		bool WPactive;
		bool DriveByOn;
		bool NextRouteFast;

		public Passenger()
		{
			Tick += Passenger_Tick;
			KeyDown += KeyPress;

			// KeyPress compares keys against values held in Globals, so InitGlobals runs here
			// once, before any input is handled.
			Globals.InitGlobals();
		}

		void Passenger_Tick(object sender, EventArgs e)
		{
			Ped Player = Game.Player.Character;

			 // This native is called with true on every tick while in passenger mode; the
			 // ExitVehicle key calls it once with false.
			 if (ModOn && Player.IsInVehicle())
			{ Function.Call((Hash)0x1098355A16064BB3, true); }


			if (Function.Call<bool>(Hash.IS_WAYPOINT_ACTIVE))
			{
				WPactive = true;
			}

			else
			{
				WPactive = false;
			}


			// Fires when a route was started and the waypoint has since gone, such as on arrival
			// or when the player clears it. If EndRoute's driver check fails, driving stays true
			// and this runs again on the next tick.
			if (ModOn && driving && !WPactive)
			{EndRoute();}


			// Leaving the vehicle or dying drops every mode, so a later entry starts from a clean
			// state.
			if (!Player.IsInVehicle())
			{
				ModOn = false;
				driving = false;
				DriveByOn = false;
				NextRouteFast = false;
			}

			if (Player.IsDead)
			{
				ModOn = false;
				driving = false;
				DriveByOn = false;
				NextRouteFast = false;
			}
		}



		void KeyPress(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Globals.EnterVehicle)
			{
				Ped Player = Game.Player.Character;
				Vector3 PlayerPos = Player.Position;

				// Only a vehicle within 5 units qualifies; with none, the key press does nothing.
				Vehicle NCar = World.GetClosestVehicle(PlayerPos, 5f);
				Vehicle PlayerCur = Player.CurrentVehicle;
				if (NCar == null) { return; }
				Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, NCar, -1);

				// The hijack setup runs only for a vehicle that has a driver and that the player
				// is not already in; otherwise the key acts as a seat switch while in passenger
				// mode.
				if (NCar.Exists() && !Player.IsInVehicle(NCar) && driver.Exists())
				{
					int PlayerGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, Player);
					int DriverGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, driver);

					Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, driver, DriverGroup);

					// Relationship level 1 is set in both directions. Switch Seats later sets 255,
					// and drive-by uses 4 and then 3.
					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 1, PlayerGroup, DriverGroup);
					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 1, DriverGroup, PlayerGroup);

					// The driver gets an SMG with 5000 rounds and full accuracy.
					Function.Call(Hash.GIVE_DELAYED_WEAPON_TO_PED, driver, Function.Call<int>(Hash.GET_HASH_KEY, "WEAPON_SMG"), 5000, true);

					Function.Call(Hash.SET_PED_ACCURACY, driver, 100);
					Function.Call((Hash)0x7BF835BB9E2698C8, driver, 5000, 0);
					Function.Call((Hash)0x7BF835BB9E2698C8, Player, 5000, 0);
					Function.Call(Hash.SET_PLAYER_CAN_DO_DRIVE_BY, driver, true);

					Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);

					Player.Task.EnterVehicle(NCar, VehicleSeat.Passenger);

					driver.CanBeDraggedOutOfVehicle = false;
					driver.CanBeKnockedOffBike = false;

					Player.CanBeDraggedOutOfVehicle = false;

					Print("Enter Vehicle as Passenger", 7000);

					ModOn = true;

					// Pauses this script for 7 seconds, so the cruise task below is issued only
					// after the player has had time to board.
					Script.Wait(7000);

					Print(NCar.DisplayName, 3000);

					driver.BlockPermanentEvents = true;
					driver.Task.CruiseWithVehicle(NCar, 15, 786603);
				}

				else if (ModOn && PlayerCur.Exists())
				{
					Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);

					// Moves the player to the next seat and restores the defaults set on entry:
					// permanent events, relationship 255 and dragging out. It then turns passenger
					// mode off.
					Player.Task.ShuffleToNextVehicleSeat(PlayerCur);

					int PlayerGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, Player);
					int DriverGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, driver);

					driver.BlockPermanentEvents = false;

					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 255, PlayerGroup, DriverGroup);
					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 255, DriverGroup, PlayerGroup);

					driver.CanBeDraggedOutOfVehicle = true;
					driver.CanBeKnockedOffBike = true;
					Player.CanBeDraggedOutOfVehicle = true;

					Print("Switch Seats", 5000);

					ModOn = false;
					driving = false;
					NextRouteFast = false;
				}

			}

			else if (e.KeyCode == Globals.ExitVehicle)
			{
				Ped Player = Game.Player.Character;

				if (ModOn && Player.IsInVehicle())
				{
					Function.Call((Hash)0x1098355A16064BB3, false);

					ModOn = false;
					driving = false;
					DriveByOn = false;
					NextRouteFast = false;
				}
			}

			else if (e.KeyCode == Globals.DriveWP)
			{
				Ped Player = Game.Player.Character;
				Vehicle PlayerCur = Player.CurrentVehicle;

				// Each press alternates normal and fast routes via NextRouteFast, so the first press
				// is normal speed and the next is fast.
				if (ModOn && PlayerCur.Exists() && Player.IsInVehicle(PlayerCur) && Function.Call<bool>(Hash.IS_WAYPOINT_ACTIVE) && !NextRouteFast)
				{
					// The waypoint position comes from the first blip of the icon returned by this
					// native, read through GET_BLIP_COORDS.
					int WPicon = Function.Call<int>((Hash)0x186E5D252FA50E7D, true);
					int WPblip = Function.Call<int>(Hash.GET_FIRST_BLIP_INFO_ID, WPicon);
					Vector3 WPpos = Function.Call<Vector3>(Hash.GET_BLIP_COORDS, WPblip);

					Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, PlayerCur, -1);
					Function.Call((Hash)0x80E4A6EDDB0BE8D9);


					if (driver.Exists() && driver.IsInVehicle(PlayerCur))
					{

						// DriveTo takes radius 20 and speed 15 with style 786603. The fast branch
						// keeps radius 20 but uses speed 24, style 4, extra driver natives and
						// AvoidTrafficExtremely.
						driver.Task.DriveTo(PlayerCur, WPpos, 20, 15, 786603);
						Print("Drive To Waypoint", 4000);

						Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);

						// Setting driving arms the tick check that ends the route when the
						// waypoint vanishes. Without a driver in the seat neither flag changes, so
						// the next press tries the normal route again.
						driving = true;
						NextRouteFast = true;
					}
				}

				else if (ModOn && PlayerCur.Exists() && Player.IsInVehicle(PlayerCur) && Function.Call<bool>(Hash.IS_WAYPOINT_ACTIVE) && NextRouteFast)
				{
					int WPicon = Function.Call<int>((Hash)0x186E5D252FA50E7D, true);
					int WPblip = Function.Call<int>(Hash.GET_FIRST_BLIP_INFO_ID, WPicon);
					Vector3 WPpos = Function.Call<Vector3>(Hash.GET_BLIP_COORDS, WPblip);

					Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, PlayerCur, -1);

					if (driver.Exists() && driver.IsInVehicle(PlayerCur))
					{
						driver.Task.DriveTo(PlayerCur, WPpos, 20, 24, 4);
						Function.Call((Hash)0x1509C089ADC208BF, driver, true);
						Function.Call((Hash)0x46F2193B3AD1D891, driver, true);
						Function.Call(Hash.SET_PED_STEERS_AROUND_VEHICLES, driver, true);
						driver.DrivingStyle = DrivingStyle.AvoidTrafficExtremely;

						Print("Drive To Waypoint (Fast)", 4000);

						Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);

						driving = true;
						NextRouteFast = false;
					}
				}
			}

			else if (e.KeyCode == Globals.DriveBy)
			{
				Ped Player = Game.Player.Character;
				Vehicle PlayerCur = Player.CurrentVehicle;
				// Pressing this key outside a vehicle returns early.
				if (PlayerCur == null) { return; }
				Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, PlayerCur, -1);

				// Drive-by toggle; DriveByOn chooses between enabling and disabling, and both
				// branches require the player to be in passenger mode.
				if (PlayerCur.Exists() && driver.IsInVehicle(PlayerCur) && ModOn && !DriveByOn)
				{
					int PlayerGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, Player);
					int DriverGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, driver);

					Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, driver, DriverGroup);

					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 4, PlayerGroup, DriverGroup);
					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 4, DriverGroup, PlayerGroup);

					Function.Call(Hash.GIVE_DELAYED_WEAPON_TO_PED, driver, Function.Call<int>(Hash.GET_HASH_KEY, "WEAPON_SMG"), 5000, true);

					Function.Call(Hash.SET_PED_ACCURACY, driver, 100);
					Function.Call((Hash)0x7BF835BB9E2698C8, driver, 5000, 0);
					Function.Call((Hash)0x7BF835BB9E2698C8, Player, 5000, 0);
					Function.Call(Hash.SET_PLAYER_CAN_DO_DRIVE_BY, driver, true);

					driver.BlockPermanentEvents = true;
					// Drive-by makes the driver cruise at speed 38 with style 13, marks the driver
					// invincible and stops the tires from bursting.
					driver.Task.CruiseWithVehicle(PlayerCur, 38, 13);
					driver.IsInvincible = true;
					driver.CanBeKnockedOffBike = false;
					driver.DrivingStyle = DrivingStyle.AvoidTrafficExtremely;
					Function.Call((Hash)0x452419CBD838065B, driver, true);
					Function.Call((Hash)0x1509C089ADC208BF, driver, true);
					Function.Call((Hash)0x46F2193B3AD1D891, driver, true);
					Function.Call(Hash.SET_PED_STEERS_AROUND_VEHICLES, driver, true);

					PlayerCur.CanTiresBurst = false;

					DriveByOn = true;
					// Clearing driving keeps the tick handler from calling EndRoute during
					// drive-by.
					driving = false;
					NextRouteFast = false;

					Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);

					Print("Drive By Enabled", 4000);
				}

				else if (PlayerCur.Exists() && driver.IsInVehicle(PlayerCur) && ModOn && DriveByOn)
				{
					int PlayerGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, Player);
					int DriverGroup = Function.Call<int>(Hash.GET_PLAYER_GROUP, driver);

					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 3, PlayerGroup, DriverGroup);
					Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 3, DriverGroup, PlayerGroup);

					// Disabling restores cruising at speed 15 with style 786603, vulnerability and
					// burstable tires. Bike, driving-style and steering settings from enabling are
					// left as they are.
					driver.Task.CruiseWithVehicle(PlayerCur, 15, 786603);
					driver.IsInvincible = false;

					PlayerCur.CanTiresBurst = true;

					DriveByOn = false;
					driving = false;
					NextRouteFast = false;

					Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);

					Print("Drive By Disabled", 4000);
				}
			}
		}

		/// <summary>
		/// Called from the tick handler. It resets the flags and resumes cruising only if the
		/// current vehicle still has a driver in it.
		/// </summary>
		void EndRoute()
		{
			Ped Player = Game.Player.Character;
			Vehicle PlayerCur = Player.CurrentVehicle;

			Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, PlayerCur, -1);

			if (driver.Exists() && PlayerCur.Exists() && driver.IsInVehicle(PlayerCur))
			{
				Print("Arrived At Destination", 4000);

				driving = false;
				DriveByOn = false;
				NextRouteFast = false;

				Routecont();
			}
		}

		/// <summary>
		/// Resumes cruising after a route ends. It prefers the player's vehicle and otherwise falls
		/// back to the nearest vehicle within 5 units and its driver.
		/// </summary>
		void Routecont()
		{
			Ped Player = Game.Player.Character;
			Vector3 PlayerPos = Player.Position;
			Vehicle PlayerCur = Player.CurrentVehicle;

			Vehicle NCar = World.GetClosestVehicle(PlayerPos, 5f);
			Ped driver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, PlayerCur, -1);
			Ped ndriver = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, NCar, -1);

			if (driver.Exists() && PlayerCur.Exists() && driver.IsInVehicle(PlayerCur))
			{
				// Waits 5 seconds, then clears the driver's tasks and warps the driver into the
				// driver seat so the cruise task starts from a seated state.
				Script.Wait(5000);
				driver.Task.ClearAll();
				driver.Task.WarpIntoVehicle(PlayerCur, VehicleSeat.Driver);
				driver.Task.CruiseWithVehicle(PlayerCur, 15, 786603);
				driving = false;
				DriveByOn = false;
				NextRouteFast = false;

				Print("Driver Continue", 4000);
			}

			else if (ndriver.Exists() && NCar.Exists() && ndriver.IsInVehicle(NCar))
			{
				// Same 5-second wait and reseat sequence, applied to the nearby vehicle's driver.
				Script.Wait(5000);
				ndriver.Task.ClearAll();
				ndriver.Task.WarpIntoVehicle(NCar, VehicleSeat.Driver);
				ndriver.Task.CruiseWithVehicle(NCar, 15, 786603);

				driving = false;
				DriveByOn = false;
				NextRouteFast = false;

				Print("Driver Continue", 4000);
			}
		}

		/// <summary>
		/// Shows text on screen for time milliseconds, 2000 by default, through three native calls
		/// in sequence: the "STRING" format, then the text, then the duration.
		/// </summary>
		void Print(string text, int time = 2000)
		{
			Function.Call((Hash)0xB87A37EEB7FAA67D, "STRING");
			Function.Call((Hash)0x6C188BE134E074AA, text);
			Function.Call((Hash)0x9D77056A530643F6, time, 1);
		}
	}
}
