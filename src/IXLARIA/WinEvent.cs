namespace IXLARIA
{
    /// <summary>
    /// The main form's window-event hook. No line of the program sets a hook, so Unhook, called
    /// when the program ends, has nothing to release.
    /// </summary>
    public class WinEvent
    {
        public void Unhook()
        {
        }
    }
}
