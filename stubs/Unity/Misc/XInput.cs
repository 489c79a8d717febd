// Stand-in for Unity (XInputDotNetPure plugin, gamepad rumble): this is the rumble device; SetVibration prints "Rumble <pad>: <left> <right>".
using System;
using System.Globalization;

namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public struct GamePadState
    {
    }

    public static class GamePad
    {
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            Console.WriteLine("Rumble " + playerIndex + ": " + leftMotor.ToString(CultureInfo.InvariantCulture) + " "
                              + rightMotor.ToString(CultureInfo.InvariantCulture));
        }
    }
}
