namespace IXLARIA
{
    /// <summary>
    /// The cloud contents that the cloud program shows.
    /// </summary>
    public static class TGFileServer
    {
        /// <summary>
        /// Closes the running cloud program, so that it reads its contents anew when it starts.
        /// </summary>
        public static void ConClose()
        {
            TGClient.Kill_clf();
        }
    }
}
