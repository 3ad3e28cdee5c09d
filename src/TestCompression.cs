using ICSharpCode.SharpZipLib.Zip;

using Logger = ArdityLib.Logger;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;

using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Core;

using ICSharpCode.SharpZipLib.Lzw;

/// <summary>
/// Start and Update are empty, so this behaviour does nothing when attached.
/// </summary>
public class TestCompression : MonoBehaviour
{
  // Start is called before the first frame update
  void Start()
  {
  }


  // Update is called once per frame
  void Update()
  {

  }
 


}
