/*
 * Converts a GameObject to a byte array and back through in-memory streams, with
 * BinaryReaderWriterUnityExt doing the actual writing and reading, so both directions must use its
 * matching format.
 */
using System.IO;
using UnityEngine;

public static class GameObjectSerializer
{
    public static byte[] SerializeGameObject(GameObject go, bool recursive = false)
    {
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        BinaryReaderWriterUnityExt.WriteGameObject(writer, go, recursive);
        return stream.ToArray();
    }

    public static GameObject DeserializeGameObject(byte[] array, Transform wrapper = null)
    {
        using var stream = new MemoryStream(array);
        using var reader = new BinaryReader(stream);
        // The optional wrapper is passed unchanged to the reader helper.
        return BinaryReaderWriterUnityExt.ReadGameObject(reader, wrapper);
    }
}
