/*
 * Holds one file's bytes, name and global flag for upload.
 */
using UnityEngine;

public class UploadedFile : MonoBehaviour
{
    public byte[] modelData;
    public string fileName;
    public bool global;
}
