// Stand-in of the game's scripting API (ScriptHookVDotNet v2): not the game's library, only the members
// that this project calls, over a small world held in memory. No physics, no timing.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GTA
{
    /// <summary>
    /// A script: the host raises its Tick every frame and its KeyDown on every key press.
    /// </summary>
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Lets ms of game time pass at once; nothing else runs meanwhile.
        /// </summary>
        public static void Wait(int ms)
        {
            Game.GameTime += ms;
        }

        /// <summary>
        /// The host's part: one frame.
        /// </summary>
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The host's part: one key press.
        /// </summary>
        public void RaiseKeyDown(Keys key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public static class Game
    {
        public static Player Player { get; } = new Player();

        /// <summary>
        /// Game time in ms; only Script.Wait moves it.
        /// </summary>
        public static int GameTime { get; internal set; }

        /// <summary>
        /// Every subtitle shown, in order.
        /// </summary>
        public static List<string> Subtitles { get; } = new List<string>();

        /// <summary>
        /// The screen: a line on the console with the game time.
        /// </summary>
        internal static void Show(string text)
        {
            Console.WriteLine("[{0,6} ms] {1}", GameTime, text);
        }
    }

    public sealed class Player
    {
        public Ped Character { get; set; }
    }
}
