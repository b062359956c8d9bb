using System;
using UnityEngine;

namespace briraTix.Host
{
    /// <summary>
    /// The Unity host's part: loads the "Dalnodex" scene and plays it on the host's screen and input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Runtime.LoadScene(DalnodexScene.Build);
            PlayerConsole.Run(Console.In, Console.Out);
        }
    }
}
