/*
 * Holds one world snapshot as six typed arrays, each sized by its layout enum's EndOfField so the
 * enum members index its slots. CopyTo copies every slot into another snapshot.
 */
using UnityEngine;
using static NetworkingGameMasterDefines;

public class WorldSnapshotData
{
    public byte[] Bytes = new byte[(int)WorldSnapshotBytesLayout.EndOfField];
    public ushort[] Ushorts = new ushort[(int)WorldSnapshotUShortsLayout.EndOfField];
    public int[] Ints = new int[(int)WorldSnapshotIntsLayout.EndOfField];
    public ulong[] ULongs = new ulong[(int)WorldSnapshotULongsLayout.EndOfField];
    public float[] Floats = new float[(int)WorldSnapshotFloatsLayout.EndOfField];
    public Vector3[] Vec3s = new Vector3[(int)WorldSnapshotVectorsLayout.EndOfField];

    /// <summary>
    /// dst keeps its own arrays and receives the values element by element.
    /// </summary>
    public void CopyTo(WorldSnapshotData dst)
    {
        Bytes.CopyTo(dst.Bytes, 0);
        Ushorts.CopyTo(dst.Ushorts, 0);
        Ints.CopyTo(dst.Ints, 0);
        ULongs.CopyTo(dst.ULongs, 0);
        Floats.CopyTo(dst.Floats, 0);
        Vec3s.CopyTo(dst.Vec3s, 0);
    }
}
