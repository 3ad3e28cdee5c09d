/*
 * Singleton that wraps SharpZipLib. Compress writes one file into a single-entry archive with
 * ".zip" appended to its path. Decompress extracts an archive into the directory that holds it.
 * Two inspector buttons run both methods on a fixed sample file.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class Zipper : GILES.pb_MonoBehaviourSingleton<Zipper>
{
    public void Compress(string file)
    {
        try
        {
            using (ZipOutputStream s = new ZipOutputStream(File.Create(file + ".zip")))
            {

                // SharpZipLib levels run from 0 (store only) to 9 (smallest output).
                s.SetLevel(8);

                byte[] buffer = new byte[4096];

                // The entry is named by file name alone, so the archive holds no directory path
                // and extraction places the file next to the archive.
                ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                entry.DateTime = DateTime.Now;
                s.PutNextEntry(entry);

                using (FileStream fs = File.OpenRead(file))
                {
                    int sourceBytes;
                    // The file is copied in 4096-byte chunks. A 10000-byte file reads 4096, 4096,
                    // 1808 and then 0 bytes, and the final zero-length write ends the loop.
                    do
                    {
                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                        s.Write(buffer, 0, sourceBytes);
                    } while (sourceBytes > 0);
                }
                s.Finish();
                s.Close();
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, so the caller gets no sign that the archive was not
            // written.
            Debug.LogError(string.Format("Exception during processing {0}", ex));
        }
    }

    public void Decompress(string file)
    {
        FastZip fastZip = new FastZip();
        // A null filter extracts every entry.
        fastZip.ExtractZip(file, Path.GetDirectoryName(file), null);
    }

    [NaughtyAttributes.Button]
    void CompressTest()
    {
        Compress("E:\\Munka\\vrtanoda\\Assets\\StreamingAssets\\cube.fbx");
    }

    [NaughtyAttributes.Button]
    void DecompressTest()
    {
        Decompress("E:\\Munka\\vrtanoda\\Assets\\StreamingAssets\\cube.fbx.zip");
    }
}
