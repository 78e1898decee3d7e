using System.IO;
using System.Text;

namespace ValidazioneDichRespInvCiv2017
{
    /// <summary>
    /// Incornicia un file tra i marcatori ASCII di testa e di coda del pacchetto di trasmissione.
    /// </summary>
    public static class HeadAndTailMaker
    {
        public static void AddHeaderTailFileStream(string inFile, string outFile, string head, string tail)
        {
            using (FileStream input = File.OpenRead(inFile))
            using (FileStream output = File.Create(outFile))
            {
                byte[] testa = Encoding.ASCII.GetBytes(head);
                byte[] coda = Encoding.ASCII.GetBytes(tail);
                output.Write(testa, 0, testa.Length);
                input.CopyTo(output);
                output.Write(coda, 0, coda.Length);
            }
        }
    }
}
