// Stand-in for the Unity engine: form data for web requests. Fields only are sent url-encoded;
// with binary data the form is sent as multipart/form-data with a boundary fixed per form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mimeType)> m_Parts = new List<(string, byte[], string, string)>();
        readonly string m_Boundary = "----form" + Guid.NewGuid().ToString("N");
        bool m_ContainsFiles;

        public void AddField(string fieldName, string value) => m_Parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_ContainsFiles = true;
            m_Parts.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        /// <summary>A new copy each time, as the engine gives it: changing it changes nothing.</summary>
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void Write(string s)
                {
                    byte[] b = Encoding.UTF8.GetBytes(s);
                    ms.Write(b, 0, b.Length);
                }
                for (int i = 0; i < m_Parts.Count; i++)
                {
                    var p = m_Parts[i];
                    if (!m_ContainsFiles)
                    {
                        Write((i > 0 ? "&" : "") + Uri.EscapeDataString(p.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(p.data)));
                        continue;
                    }
                    Write("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + p.name + "\"");
                    Write(p.fileName != null
                        ? "; filename=\"" + p.fileName + "\"\r\nContent-Type: " + p.mimeType + "\r\n\r\n"
                        : "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    ms.Write(p.data, 0, p.data.Length);
                    Write("\r\n");
                }
                if (m_ContainsFiles)
                    Write("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
