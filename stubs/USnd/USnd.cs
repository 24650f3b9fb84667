// Stand-in for the USnd sound library: only its error instance id is named by the files (UJKAudio keeps the labels and volumes).
namespace USnd
{
    public static class AudioDefine
    {
        public const int INSTANCE_ID_ERROR = -1;
    }
}
