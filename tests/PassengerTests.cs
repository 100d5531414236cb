/*
 * Tests the Passenger script against the in-memory GTA world by asserting on the state it leaves:
 * seats, the driver's current task, the native calls it records (counted by Sent) and the
 * subtitles list. World.Reset clears the calls and subtitles, so every count and index starts from
 * zero in each test. Passenger reads and writes scripts/Passenger.ini relative to the current
 * directory, so each test makes the script only after the constructor has switched folders.
 * Dispose restores the folder and deletes the temporary one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using Xunit;

// The stand-in's world is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quaveria.Tests
{
    /// <summary>
    /// Each test runs in a fresh folder holding scripts/, with the player on foot and a car with a
    /// driver 3 units away, and does the host's part as the example does: a key press, then a tick.
    /// </summary>
    public class PassengerTests : IDisposable
    {
        /// <summary>
        /// Hash has no member with this value, so it is cast from its number; Sent compares it like
        /// any named native.
        /// </summary>
        const Hash Radio = (Hash)0x1098355A16064BB3;

        /// <summary>
        /// Field initializers run before the constructor body, so this captures the folder before
        /// it is changed.
        /// </summary>
        readonly string previousFolder = Environment.CurrentDirectory;
        /// <summary>
        /// A random name under the temp path means scripts/Passenger.ini is absent when each test
        /// begins.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly Ped player;
        readonly Vehicle car;
        readonly Ped driver;
        readonly Vector3 waypoint = new Vector3(100, 200, 0);
        /// <summary>
        /// Tests create the script themselves, so a test can write an ini file before the script's
        /// constructor reads it.
        /// </summary>
        Passenger script;

        public PassengerTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "scripts"));
            Environment.CurrentDirectory = folder;
            // The world, clock, subtitles and call list are static and would otherwise carry over
            // from the previous test.
            World.Reset();
            // World.Reset does not reset the handle counter, so handles grow from test to test;
            // assertions therefore use player.Handle and driver.Handle rather than fixed numbers.
            player = Game.Player.Character = World.CreatePed(new Vector3(0, 0, 0));
            car = World.CreateVehicle("BLISTA", new Vector3(3, 0, 0));
            // The driver takes VehicleSeat.Driver, leaving VehicleSeat.Passenger free for the
            // player.
            driver = car.CreatePedOnSeat(VehicleSeat.Driver);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousFolder;
            // The recursive delete also removes the ini written by the test or the script.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The key event comes first, then one frame, so anything the script does on its tick has
        /// run before the asserts.
        /// </summary>
        void Press(Keys key)
        {
            script.RaiseKeyDown(key);
            script.RaiseTick();
        }

        void Board()
        {
            script = new Passenger();
            // This relies on the default enter key E, so it works only while no ini file rebinds
            // it.
            Press(Keys.E);
        }

        static int Sent(Hash hash, params object[] arguments)
        {
            // Each argument is compared with object.Equals in order, so entities must be given as
            // their handles, since InputArgument records an Entity as its Handle.
            return Function.Calls.Count(call => call.Hash == hash && call.Arguments.SequenceEqual(arguments));
        }

        [Fact]
        public void WritesTheDefaultKeysWhenMissingAndReadsThemBack()
        {
            script = new Passenger();
            Assert.True(File.Exists("scripts/Passenger.ini"));
            // Clearing one binding before the second construction shows that the values come from
            // reading the file again.
            Globals.EnterVehicle = Keys.None;
            script = new Passenger();
            Assert.Equal(new[] { Keys.E, Keys.Space, Keys.Delete, Keys.F },
                new[] { Globals.EnterVehicle, Globals.DriveWP, Globals.DriveBy, Globals.ExitVehicle });
        }

        [Fact]
        public void AUsersFileBindsAnotherKey()
        {
            File.WriteAllText("scripts/Passenger.ini", ".Keys\r\nEnterVehicle = G\r\nDriveWP = Space\r\nDriveBy = Delete\r\nExitVehicle = F");
            script = new Passenger();
            // E is no longer bound, so nothing boards until G is pressed.
            Press(Keys.E);
            Assert.False(player.IsInVehicle());
            Press(Keys.G);
            Assert.True(player.IsInVehicle(car));
        }

        [Fact]
        public void SetupFile_ReadsSectionsAndEntriesAndSkipsComments()
        {
            // Traced: the first line is skipped even though it holds '='; "B" belongs to section
            // Other; "#DriveWP = C" is skipped, so Keys/DriveWP stays Space; the padded line trims
            // to EnterVehicle = G; ExitVehicle is never defined.
            string text = "# EnterVehicle = A\r\n.Other\r\nEnterVehicle = B\r\n.Keys\r\n#DriveWP = C\r\nEnterVehicle   =  G \r\nDriveWP = Space";
            Structs.SetupFile file = new Structs.SetupFile(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            Assert.Equal(Keys.G, file.GetEntryByName("Keys", "EnterVehicle").KeyValue);
            Assert.Equal(Keys.B, file.GetEntryByName("Other", "EnterVehicle").KeyValue);
            Assert.Equal(Keys.Space, file.GetEntryByName("Keys", "DriveWP").KeyValue);
            Assert.Null(file.GetEntryByName("Keys", "ExitVehicle"));
        }

        [Fact]
        public void BoardsADrivenCarAsPassenger()
        {
            Board();
            Assert.True(player.IsInVehicle(car));
            Assert.Equal(VehicleSeat.Passenger, player.SeatIndex);
            // GET_PLAYER_GROUP answers with a ped's own handle, so the group ids sent here equal
            // the two peds' handles.
            Assert.Equal(1, Sent(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 1, player.Handle, driver.Handle));
            Assert.Equal(1, Sent(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 1, driver.Handle, player.Handle));
            Assert.Contains(Function.Calls, call => call.Hash == Hash.GIVE_DELAYED_WEAPON_TO_PED && call.Arguments[0].Equals(driver.Handle));
            Assert.Equal(VehicleSeat.Driver, driver.SeatIndex);
            Assert.False(driver.CanBeDraggedOutOfVehicle);
            Assert.True(driver.BlockPermanentEvents);
            // Each END_TEXT_COMMAND_PRINT adds one subtitle: first the mode, then a text equal to
            // the car's DisplayName.
            Assert.Equal(new[] { "Enter Vehicle as Passenger", "BLISTA" }, Game.Subtitles);
            Assert.Equal("CruiseWithVehicle", driver.CurrentTask.Name);
            Assert.Equal(new object[] { car, 15f, 786603 }, driver.CurrentTask.Arguments);
            // The boarding tick and this one each record a Radio call with true, which makes two.
            script.RaiseTick();
            Assert.Equal(2, Sent(Radio, true));
        }

        [Fact]
        public void Boarding_NeedsACarInReachWithADriver()
        {
            script = new Passenger();
            // At 6 units no boarding happens; the second attempt at 3 units fails only because the
            // car has no driver.
            car.Position = new Vector3(6, 0, 0);
            Press(Keys.E);
            car.Position = new Vector3(3, 0, 0);
            driver.Task.LeaveVehicle();
            Press(Keys.E);
            Assert.False(player.IsInVehicle());
            Assert.Empty(Game.Subtitles);
        }

        [Fact]
        public void TakesTheWheel()
        {
            Board();
            World.SetWaypoint(waypoint);
            // With a waypoint set, pressing the enter key again while seated asks to move to the
            // driver's seat instead of boarding.
            Press(Keys.E);
            Assert.Equal("ShuffleToNextVehicleSeat", player.CurrentTask.Name);
            Assert.Equal(1, Sent(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 255, player.Handle, driver.Handle));
            Assert.Equal(1, Sent(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 255, driver.Handle, player.Handle));
            Assert.True(driver.CanBeDraggedOutOfVehicle);
            Assert.True(player.CanBeDraggedOutOfVehicle);
            Assert.Equal("Switch Seats", Game.Subtitles.Last());
            Press(Keys.Space);
            // The drive key adds no subtitle once the seats are switched.
            Assert.Equal("Switch Seats", Game.Subtitles.Last());
        }

        [Fact]
        public void DrivesToTheWaypointThenFast()
        {
            Board();
            World.SetWaypoint(waypoint);
            Press(Keys.Space);
            Assert.Equal(new object[] { car, waypoint, 20f, 15f, 786603 }, driver.CurrentTask.Arguments);
            Assert.Equal("Drive To Waypoint", Game.Subtitles.Last());
            Press(Keys.Space);
            // The second press moves to speed 24 and style 4, keeping radius 20 and the same
            // target.
            Assert.Equal(new object[] { car, waypoint, 20f, 24f, 4 }, driver.CurrentTask.Arguments);
            Assert.Equal(DrivingStyle.AvoidTrafficExtremely, driver.DrivingStyle);
            Assert.Equal("Drive To Waypoint (Fast)", Game.Subtitles.Last());
        }

        [Fact]
        public void DriveWaypoint_NeedsAWaypointAndAlternatesPace()
        {
            Board();
            // With no waypoint, IS_WAYPOINT_ACTIVE answers false and the driver stays on
            // CruiseWithVehicle.
            Press(Keys.Space);
            Assert.Equal("CruiseWithVehicle", driver.CurrentTask.Name);
            World.SetWaypoint(waypoint);
            Press(Keys.Space);
            Press(Keys.Space);
            Press(Keys.Space);
            // Skip(2) passes the two boarding subtitles; three presses alternate normal, fast,
            // normal, so index 3 (the speed) is 15 again.
            Assert.Equal(new[] { "Drive To Waypoint", "Drive To Waypoint (Fast)", "Drive To Waypoint" }, Game.Subtitles.Skip(2));
            Assert.Equal(15f, driver.CurrentTask.Arguments[3]);
        }

        [Fact]
        public void ArrivesAndCruisesOn()
        {
            Board();
            World.SetWaypoint(waypoint);
            Press(Keys.Space);
            // This repeats the example's "arrive" step: the car moves onto the waypoint and the
            // waypoint is cleared.
            car.Position = waypoint;
            World.RemoveWaypoint();
            int before = Game.GameTime;
            script.RaiseTick();
            // Script.Wait is the only thing that moves GameTime, so this tick waited 5000 ms in
            // all.
            Assert.Equal(5000, Game.GameTime - before);
            Assert.Equal(new[] { "Arrived At Destination", "Driver Continue" }, Game.Subtitles.Skip(3));
            Assert.Equal(VehicleSeat.Driver, driver.SeatIndex);
            Assert.Equal(new object[] { car, 15f, 786603 }, driver.CurrentTask.Arguments);
            script.RaiseTick();
            // Arrival is reported once: 2 boarding + 1 drive + 2 arrival subtitles make 5, and the
            // extra tick adds none.
            Assert.Equal(5, Game.Subtitles.Count);
        }

        [Fact]
        public void SwitchesDriveByOnAndOff()
        {
            Board();
            Press(Keys.Delete);
            Assert.Equal(1, Sent(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 4, player.Handle, driver.Handle));
            // One weapon was given while boarding and this is the second, which comes with
            // drive-by.
            Assert.Equal(2, Function.Calls.Count(call => call.Hash == Hash.GIVE_DELAYED_WEAPON_TO_PED && call.Arguments[0].Equals(driver.Handle)));
            Assert.True(driver.IsInvincible);
            Assert.Equal(new object[] { car, 38f, 13 }, driver.CurrentTask.Arguments);
            Assert.False(car.CanTiresBurst);
            Assert.Equal("Drive By Enabled", Game.Subtitles.Last());
            Press(Keys.Delete);
            Assert.Equal(1, Sent(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 3, driver.Handle, player.Handle));
            Assert.Equal(new object[] { car, 15f, 786603 }, driver.CurrentTask.Arguments);
            Assert.False(driver.IsInvincible);
            Assert.True(car.CanTiresBurst);
            Assert.Equal("Drive By Disabled", Game.Subtitles.Last());
        }

        [Fact]
        public void DriveBy_OnFootDoesNothingAndEndsARoute()
        {
            script = new Passenger();
            // On foot, the drive-by key shows nothing.
            Press(Keys.Delete);
            Assert.Empty(Game.Subtitles);
            Press(Keys.E);
            World.SetWaypoint(waypoint);
            Press(Keys.Space);
            Press(Keys.Delete);
            World.RemoveWaypoint();
            // Drive-by was switched on while driving to the waypoint, so clearing the waypoint on
            // this tick brings no arrival subtitles.
            script.RaiseTick();
            Assert.Equal("Drive By Enabled", Game.Subtitles.Last());
        }

        [Fact]
        public void ExitKeyLeavesPassengerMode()
        {
            Board();
            World.SetWaypoint(waypoint);
            Press(Keys.F);
            Press(Keys.F);
            // Across both presses of the exit key, Radio is sent with false only once.
            Assert.Equal(1, Sent(Radio, false));
            Press(Keys.Space);
            Press(Keys.Delete);
            // After exiting, the drive and drive-by keys add nothing, so the last subtitle is
            // still the car name from boarding.
            Assert.Equal("BLISTA", Game.Subtitles.Last());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LeavingTheCarOrDying_DropsEveryModeFlag(bool dies)
        {
            Board();
            World.SetWaypoint(waypoint);
            if (dies)
            {
                player.IsDead = true;
            }
            else
            {
                player.Task.LeaveVehicle();
            }
            // This single tick has to notice the death or the empty seat.
            script.RaiseTick();
            player.IsDead = false;
            // Warping back in bypasses the script's boarding, so the drive and drive-by keys find
            // no mode set and add no subtitle.
            player.Task.WarpIntoVehicle(car, VehicleSeat.Passenger);
            Press(Keys.Space);
            Press(Keys.Delete);
            Assert.Equal("BLISTA", Game.Subtitles.Last());
        }
    }
}
