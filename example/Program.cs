// The start: does the game's script host's part for Passenger, over the stand-in in stubs/. Each line
// read is a key name, "waypoint X Y", "arrive" or "leave"; each is echoed and followed by one tick.
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Quaveria;

static class Program
{
    static void Main()
    {
        Directory.CreateDirectory("scripts");
        Game.Player.Character = World.CreatePed(new Vector3(0, 0, 0));
        Vehicle car = World.CreateVehicle("BLISTA", new Vector3(3, 0, 0));
        car.CreatePedOnSeat(VehicleSeat.Driver);
        Passenger script = new Passenger();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Keys key;
            if (words.Length == 3 && words[0] == "waypoint")
            {
                World.SetWaypoint(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0));
            }
            else if (line == "arrive" && World.Waypoint.HasValue)
            {
                // The game clears the waypoint when the car reaches it.
                car.Position = World.Waypoint.Value;
                World.RemoveWaypoint();
            }
            else if (line == "leave")
            {
                Game.Player.Character.Task.LeaveVehicle();
            }
            else if (Enum.TryParse(line, true, out key))
            {
                script.RaiseKeyDown(key);
            }
            else
            {
                Console.WriteLine("unknown line: " + line);
            }
            script.RaiseTick();
        }
    }
}
