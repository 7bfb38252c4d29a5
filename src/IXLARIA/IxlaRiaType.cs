namespace IXLARIA
{
    /// <summary>
    /// The command bytes of the TCP frames between the student client and the teacher.
    /// </summary>
    public static class IxlaRiaType
    {
        // student -> teacher
        public const byte HC_LOGIN = 1;
        public const byte HC_STATE = 2;
        public const byte HC_SENDCHATMSG = 3;

        // teacher -> student
        public const byte HC_CHATMSG = 11;
        public const byte HC_SCRLOCK = 12;
        public const byte HC_SCRUNLOCK = 13;
        public const byte HC_INETLOCK = 14;
        public const byte HC_INETUNLOCK = 15;
        public const byte HC_SEARCHLOCK = 16;
        public const byte HC_SEARCHUNLOCK = 17;
        public const byte HC_GETSTATE = 18;
    }
}
