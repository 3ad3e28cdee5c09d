// Stand-in for WebGLFileUploader (outside package): one uploaded file, with the same fields as the
// project's UploadedFileInfo.
using System;

namespace WebGLFileUploader
{
    [Serializable]
    public class UploadedFileInfoV2 : UploadedFileInfo
    {
    }
}
