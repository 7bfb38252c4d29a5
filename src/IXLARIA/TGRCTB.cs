using System.Drawing;
using System.IO;

namespace IXLARIA
{
    /// <summary>
    /// Image helpers of the remote-control messages.
    /// </summary>
    public static class TGRCTB
    {
        /// <summary>
        /// The bitmap encoded in ba (any format that Image reads).
        /// </summary>
        public static Bitmap GetBitmap(byte[] ba)
        {
            using (MemoryStream ms = new MemoryStream(ba))
            {
                return new Bitmap(ms);
            }
        }
    }
}
