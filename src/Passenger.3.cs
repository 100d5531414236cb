/*
 * On the EnterVehicle key, the player boards the nearest vehicle within 12 units as passenger, or
 * shuffles to the next seat when already seated.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using System;
using System.Windows.Forms;

namespace Quaveria
{
    public partial class Passenger : Script
    {
        public Passenger()
        {
	    EnterVehicle = Keys.Decimal;
	    // Key presses reach Passenger_KeyDown only through this subscription.
	    KeyDown += new KeyEventHandler(Passenger_KeyDown);
        }

	private void Passenger_KeyDown(object sender, KeyEventArgs e)
        {
		if (e.KeyCode == EnterVehicle)
		{
			Ped myPed = Game.Player.Character;
	                Vector3 pos = myPed.Position;
        	        Vehicle closestVeh = World.GetClosestVehicle(pos, 12f);
			Vehicle currVeh = myPed.CurrentVehicle;

			if (!myPed.IsInVehicle())
			{	
				// With no vehicle in range, the key press does nothing.
				if (closestVeh == null) { return; }
        		        myPed.Task.EnterVehicle(closestVeh, VehicleSeat.Passenger);
				Print("Enter Vehicle as Passenger", 7000);
				// The pause lets the vehicle name follow the first message instead of replacing
				// it.
				Wait(7000);
				Print(closestVeh.DisplayName, 4000);
			}

			else
			{
				if (currVeh.Exists() && (myPed.IsInVehicle(currVeh)))
                        	{
                                	myPed.Task.ShuffleToNextVehicleSeat(currVeh);
                                	Print("Switch Seats", 5000);
                        	}
			}
		}
        }

	void Print(string text, int time = 2000)
	{
		// These three calls run in order: open a plain string entry, add the text, then draw it
		// for time.
		Function.Call(Hash._SET_TEXT_ENTRY_2, "STRING");
                Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, text);
                Function.Call(Hash._DRAW_SUBTITLE_TIMED, time, 1);
	}

    }
}
