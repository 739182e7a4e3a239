// Stand-in for the Unity engine: networking (always the server; writers and readers over bytes), plain, for this mod's code to run.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking;

public static class NetworkServer
{
    public static bool active => true;
}

// Game objects travel as indices into the list of all the objects written, as network ids would.
public class NetworkWriter
{
    internal static readonly List<GameObject> objects = new();
    readonly MemoryStream stream = new();
    readonly BinaryWriter writer;

    public NetworkWriter() => writer = new BinaryWriter(stream);

    public void Write(bool value) => writer.Write(value);
    public void Write(byte value) => writer.Write(value);
    public void Write(int value) => writer.Write(value);

    public void Write(Vector3 value)
    {
        writer.Write(value.x);
        writer.Write(value.y);
        writer.Write(value.z);
    }

    public void Write(GameObject value)
    {
        if (value && !objects.Contains(value))
            objects.Add(value);
        writer.Write(value ? objects.IndexOf(value) : -1);
    }

    public byte[] ToArray() => stream.ToArray();
}

public class NetworkReader
{
    readonly BinaryReader reader;

    public NetworkReader(byte[] buffer) => reader = new BinaryReader(new MemoryStream(buffer));

    public bool ReadBoolean() => reader.ReadBoolean();
    public byte ReadByte() => reader.ReadByte();
    public int ReadInt32() => reader.ReadInt32();
    public Vector3 ReadVector3() => new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

    public GameObject ReadGameObject()
    {
        int index = reader.ReadInt32();
        return index >= 0 ? NetworkWriter.objects[index] : null;
    }
}
