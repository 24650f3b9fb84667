// Quick chat voices are heard in full only for the client's own player.
public static class ChatVoice
{
    public static int ClientEntryNumber { get; set; } = -1;

    public static bool IsOwn(int entryNumber) => entryNumber == ClientEntryNumber;
}
