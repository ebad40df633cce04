namespace Phoenix.Machine.Video
{
    /// <summary>
    /// Receives the machine's video output: a frame of 32-bit pixels of width x height.
    /// </summary>
    public interface IVideoOutputHandler
    {
        void Link(int[] buffer, int width, int height);
        void Reset();
        void Resize(int width, int height);
        void SetBuffer(int[] ibuffer, bool filtered);
    }
}
