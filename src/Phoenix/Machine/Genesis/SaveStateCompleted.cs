namespace Phoenix.Machine.Genesis
{
    /// <summary>
    /// Called when a save-state write ends; status is true when the state was written.
    /// </summary>
    public delegate void SaveStateCompleted(bool status);
}
