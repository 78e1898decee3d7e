/*
 * Writes a gzip copy of inFile to outFile, overwriting outFile if it exists; the nested usings
 * dispose the GZipStream first, which completes the gzip data before the files are closed.
 */
using System.IO;
using System.IO.Compression;

namespace ValidazioneDichRespInvCiv2017
{
    public static class GZipCompressor
    {
        public static void Compress(string inFile, string outFile)
        {
            using (FileStream input = File.OpenRead(inFile))
            using (FileStream output = File.Create(outFile))
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
            {
                input.CopyTo(gzip);
            }
        }
    }
}
