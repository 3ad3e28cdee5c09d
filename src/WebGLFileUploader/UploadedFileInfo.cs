/*
 * Serializable record of one uploaded file: name, MIME type, size, timestamp, local path, and a
 * success flag with an error code.
 */
using System;

namespace WebGLFileUploader
{
    [Serializable]
    public class UploadedFileInfo
    {
        public string name = "";
        public string type = "";
        public int size;
        public int lastModified;
        public string filePath = "";
        public bool isSuccess;
        public int errorCode;
    }
}
