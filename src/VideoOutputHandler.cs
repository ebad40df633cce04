/*
 * Copies a frame of 32-bit pixels into a byte buffer padded to power-of-two dimensions, then
 * uploads it to a Texture2D. Link adopts an external pixel array and Resize allocates its own; one
 * of them must run before UpdateTexture.
 */
using UnityEngine;

using Phoenix.Machine.Video;

public class VideoOutputHandler : IVideoOutputHandler
{
    public const int TEXTURE_PIXEL_SIZE = 4;
    private int _WIDTH;
    private int _HEIGHT;
    /// <summary>
    /// Holds one int per pixel. After Link it is the caller's array itself, so the caller's later
    /// writes appear in the next upload.
    /// </summary>
    private int[] _IMG;
    private byte[] _BUFFER;


    public VideoOutputHandler() { }

    public int WIDTH
    {
        get { return _WIDTH; }
    }
    public int HEIGHT
    {
        get { return _HEIGHT; }
    }
    public int[] DATA
    {
        get { return _IMG; }
    }

    public byte[] BUFFER
    {
        get { return _BUFFER; }
    }

    public void Link(int[] buffer, int width, int height)
    {
        _WIDTH  = width;
        _HEIGHT = height;
        _IMG    = buffer;
        // Example: 320 by 240 pads to 512 by 256, giving 512 * 4 * 256 = 524288 bytes.
        _BUFFER = new byte[this.nextPowerOfTwo(width) * TEXTURE_PIXEL_SIZE * this.nextPowerOfTwo(height)];
    }
    public void Reset()
    {
        return;
    }
    public void Resize(int width, int height)
    {
        _WIDTH  = width;
        _HEIGHT = height;
        _IMG    = new int[_WIDTH * _HEIGHT];
        _BUFFER = new byte[this.nextPowerOfTwo(width) * TEXTURE_PIXEL_SIZE * this.nextPowerOfTwo(height)];
    }
    public void SetBuffer(int[] ibuffer, bool filtered)
    {
        return;
    }
    public void UpdateTexture(Texture2D curTexture)
    {
        int _textureWidth	= curTexture.width;
        int _textureHeight	= curTexture.height;
        // Rows are placed at the end of the texture. A 256-high texture with HEIGHT 240 gives 16,
        // so frame row 0 lands at byte 16 * textureWidth * 4.
        int _startPos		= _textureHeight - _HEIGHT;

        for (int i = 0; i < HEIGHT; ++i)
        {
            // BlockCopy counts bytes and an int is 4 bytes, so TEXTURE_PIXEL_SIZE serves as both
            // the source int size and the 4-byte destination texel size.
            System.Buffer.BlockCopy(_IMG, i * WIDTH * TEXTURE_PIXEL_SIZE, _BUFFER,
                                    (i + _startPos) * _textureWidth * TEXTURE_PIXEL_SIZE, WIDTH * TEXTURE_PIXEL_SIZE); // this copy the data into the texture from buffer to a specific line							
        }
        curTexture.LoadRawTextureData(_BUFFER);
        curTexture.Apply();
    }

    private int nextPowerOfTwo(int value)
    {
        // Example: 240 becomes 256, and 256 stays 256.
        return Mathf.IsPowerOfTwo(value) ? value : Mathf.NextPowerOfTwo(value);
    }

}
