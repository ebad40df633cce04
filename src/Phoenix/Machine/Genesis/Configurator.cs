namespace Phoenix.Machine.Genesis
{
    /// <summary>
    /// Machine set-up: the key codes of each player's pad, 12 a player in the order the core
    /// reads them.
    /// </summary>
    public class Configurator
    {
        public int[] Player1Keys { get; private set; }
        public int[] Player2Keys { get; private set; }

        public void SetPlayerKeys(int[] player1Keys, int[] player2Keys)
        {
            Player1Keys = player1Keys;
            Player2Keys = player2Keys;
        }
    }
}
