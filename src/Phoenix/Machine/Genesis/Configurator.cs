namespace Phoenix.Machine.Genesis
{
    /// <summary>
    /// Machine set-up: takes the key codes of each player's pad, 12 a player in the order the core
    /// reads them. Nothing reads them back.
    /// </summary>
    public class Configurator
    {
        public void SetPlayerKeys(int[] player1Keys, int[] player2Keys)
        {
        }
    }
}
