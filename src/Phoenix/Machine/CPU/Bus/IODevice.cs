namespace Phoenix.Machine.CPU.Bus
{
    /// <summary>
    /// The pad port of the bus.
    /// </summary>
    public class IODevice
    {
        /// <summary>
        /// The six action buttons of the pad, numbered as their bytes in a player's key buffer
        /// (0-5: A, B, C, X, Y, Z).
        /// </summary>
        public enum BUTTON
        {
            BUTTON_A = 0,
            BUTTON_B = 1,
            BUTTON_C = 2,
            BUTTON_X = 3,
            BUTTON_Y = 4,
            BUTTON_Z = 5
        }
    }
}
