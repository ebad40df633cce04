using System.IO;
using System.IO.Compression;

/// <summary>
/// Gzip for cloud saves: "x.sav" is packed to "x.sav.gz" beside it, and "x.sav.gz" is unpacked
/// back to "x.sav". The instance methods take filePathToWork so they can run as a ThreadStart.
/// </summary>
public class Compressor
{
    private const string EXTENSION = ".gz";

    public string filePathToWork;

    /// <summary>
    /// Packs filePathToWork to filePathToWork + ".gz", replacing an older one.
    /// </summary>
    public void DoCompress()
    {
        Compress(filePathToWork);
    }

    /// <summary>
    /// Unpacks filePathToWork ("x.sav.gz") to the path without its last extension ("x.sav"),
    /// replacing an older one.
    /// </summary>
    public void DoDecompress()
    {
        string target = Path.ChangeExtension(filePathToWork, null);
        using (FileStream input = File.OpenRead(filePathToWork))
        using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
        using (FileStream output = File.Create(target))
        {
            gzip.CopyTo(output);
        }
    }

    /// <summary>
    /// Packs the file to path + ".gz" and returns that path.
    /// </summary>
    public static string Compress(string path)
    {
        string target = path + EXTENSION;
        using (FileStream input = File.OpenRead(path))
        using (FileStream output = File.Create(target))
        using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
        {
            input.CopyTo(gzip);
        }
        return target;
    }
}
