// Stand-in for WebGLFileUploader (outside package): the browser's file upload and drop area. No
// browser runs here: the host (the start or a test) hands files already on disk to Upload, which
// raises onFileUploaded.
using System;
using System.IO;

namespace WebGLFileUploader
{
    public static class WebGLFileUploadManager
    {
        public static event Action<UploadedFileInfoV2[]> onFileUploaded;

        /// <summary>
        /// The page's upload button, drop area and log are not there, so these do nothing.
        /// </summary>
        public static void SetDebug(bool enable)
        {
        }

        public static void Show(bool isDropArea, bool isOverlay, int left, int top, int width, int height)
        {
        }

        public static void SetDescription(string text)
        {
        }

        public static void Dispose()
        {
        }

        /// <summary>
        /// The host's part: reports these files as uploaded. A missing file is reported as failed.
        /// </summary>
        public static void Upload(params string[] filePaths)
        {
            UploadedFileInfoV2[] files = new UploadedFileInfoV2[filePaths.Length];
            for (int i = 0; i < filePaths.Length; i++)
            {
                FileInfo info = new FileInfo(filePaths[i]);
                files[i] = new UploadedFileInfoV2
                {
                    name = info.Name,
                    filePath = info.FullName,
                    isSuccess = info.Exists,
                    errorCode = info.Exists ? 0 : 1,
                    size = info.Exists ? (int)info.Length : 0
                };
            }
            onFileUploaded?.Invoke(files);
        }
    }
}
