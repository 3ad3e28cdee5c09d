/*
 * Receives batches of files from the WebGL upload manager and turns each successful file into an
 * object or bundle in the prefab browser, chosen by file extension. Start waits one frame, finds
 * the parent object and the TriLib loader by name, shows the upload area and only then subscribes
 * OnFileUploaded. OnDestroy unsubscribes and disposes the manager. OnFileUploaded opens the
 * loading window, reads each file's bytes and builds an image, video, sound, help text, model or
 * asset bundle from them. After the loop, LateRebuild refreshes the inspector and closes the
 * loading window.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using NaughtyAttributes;
using TMPro;
using GILES;
using GILES.Interface;

namespace WebGLFileUploaderExample
{

	/// <summary>
	/// Puts the files uploaded through the web page into the asset browser, by file type.
	/// </summary>
	public class Texture2DToMatExample : MonoBehaviour
	{
		/// <summary>
		/// Browser that receives each created object or bundle, filed under a panel for its media
		/// kind.
		/// </summary>
		public pb_PrefabBrowser prefabBrowser;

		/// <summary>
		/// Both are looked up by name in Start after the first frame, and OnFileUploaded relies on
		/// both being set.
		/// </summary>
		RuntimeTriLibLoader triLibLoader;
		GameObject paretnObject;

		IEnumerator Start ()
		{
			yield return new WaitForEndOfFrame ();

			paretnObject = GameObject.Find("uploaded objects");
			triLibLoader = GameObject.Find("RuntimeTriLibLoader").GetComponent<RuntimeTriLibLoader>();

			WebGLFileUploader.WebGLFileUploadManager.SetDebug(false);

			// The two Show calls differ only in their first argument; the four -1 arguments are
			// the same on both paths.
			if (Application.isMobilePlatform)
			{
				WebGLFileUploader.WebGLFileUploadManager.Show(false, false, -1, -1, -1, -1);
				WebGLFileUploader.WebGLFileUploadManager.SetDescription("Select assets files");
			}
			else
			{
				WebGLFileUploader.WebGLFileUploadManager.Show(true, false, -1, -1, -1, -1);
				WebGLFileUploader.WebGLFileUploadManager.SetDescription("Drop assets files here");
			}

			// The handler is attached only after the lookups above, so uploads reach
			// OnFileUploaded only once both fields are set.
			WebGLFileUploader.WebGLFileUploadManager.onFileUploaded += OnFileUploaded;
		}

		private void OnDestroy ()
		{
			WebGLFileUploader.WebGLFileUploadManager.onFileUploaded -= OnFileUploaded;
			WebGLFileUploader.WebGLFileUploadManager.Dispose ();
		}

		/// <summary>
		/// Editor button that feeds one hand-built successful entry to OnFileUploaded, exercising
		/// the fbx model path without an upload; it reads a fixed local path.
		/// </summary>
		[Button]
		private void TestLoadModel(){
			WebGLFileUploader.UploadedFileInfoV2[] uploadedFiles = new WebGLFileUploader.UploadedFileInfoV2[1];
			uploadedFiles[0] = new WebGLFileUploader.UploadedFileInfoV2();

			uploadedFiles[0].errorCode = 0;
			uploadedFiles[0].filePath = "E:\\Users\\jdoe\\Documents\\3dsMax\\export\\AE86.fbx";
			uploadedFiles[0].isSuccess = true;
			uploadedFiles[0].name = "AE86.fbx";

			OnFileUploaded(uploadedFiles);
		}

		/// <summary>
		/// The loading window opened here is closed on the empty-batch path or by LateRebuild after
		/// the loop. Files whose isSuccess is false are only logged.
		/// </summary>
		void OnFileUploaded (WebGLFileUploader.UploadedFileInfoV2[] result)
		{
			LoadingManager.instance.SetLoading ();
			LoadingManager.instance.ShowWindow ();

			// An empty batch counts as a failed upload: a popup is shown and no file is processed.
			if (result.Length == 0) {
				Debug.Log ("File upload Error!");
				PopupManager.instance.ShowPopup ("File upload Error!", "The file failed to upload, please try again.");
				LoadingManager.instance.HideWindow (false);
				return;
			}
			Debug.Log ("File upload success! (result.Length: " + result.Length + ")");

			foreach (WebGLFileUploader.UploadedFileInfoV2 file in result) {

				if (file.isSuccess) {
					
					Debug.Log ("file.filePath: " + file.filePath + " exists:" + File.Exists (file.filePath));
					// The whole file is read into memory first; bundles and models load from these
					// bytes, while image, video and sound objects use the path instead.
					byte[] fileBytes = File.ReadAllBytes (file.filePath);
					// An empty file has no first byte to show.
					Debug.Log ("byteArray size: " + fileBytes.Length + " firstchar:" + (fileBytes.Length > 0 ? fileBytes[0].ToString () : ""));

					// The extension is the text after the last dot, lowercased, so "Car.Model.FBX"
					// gives "fbx". With no dot LastIndexOf returns -1 and the whole name is taken:
					// "scene" gives "scene".
					string uploadedFileType = file.name.Substring(file.name.LastIndexOf('.') + 1).ToLower();

					switch (uploadedFileType) {
						// These three extensions are accepted but create nothing.
						case "tag": break;
						case "qiz": break;
						case "json": break;
						case "assetbundle": 

							AssetBundle ab = AssetBundle.LoadFromMemory(fileBytes);
							prefabBrowser.AddBundle (ab);

						break;

						case "png":
						case "jpg":
						case "jpeg":
						case "bmp":

							// A RawImage on its own Canvas, sized 1 by 1; DownloadImage fills in
							// the texture later, so the object is registered before its picture
							// arrives.
							GameObject go = new GameObject (file.name);
							RawImage ri = go.AddComponent<RawImage> ();
							go.AddComponent<Canvas> ();
							go.GetComponent<RectTransform> ().sizeDelta = Vector2.one;

							StartCoroutine (DownloadImage (file.filePath, ri, go));

							TagCloud tc = go.AddComponent<TagCloud> ();
							// Each media case gives its TagCloud the upload path before calling
							// TryLoad.
							tc.filePath = file.filePath;
							tc.TryLoad ();
							
							// Registered under Pictures with a StreamingAssets path built from the
							// file name, not with the upload path.
							prefabBrowser.AddGameObject (go, pb_PrefabBrowser.LoadPanel.Pictures, Path.Combine (Application.streamingAssetsPath, "pictures", file.name), false);

							go.transform.parent = paretnObject.transform;

						break;

						case "mp4":

							// The player renders into a 512 by 512 RenderTexture shown through a
							// RawImage, looping and starting on awake.
							GameObject obj = new GameObject (file.name);
							var vp = obj.AddComponent<UnityEngine.Video.VideoPlayer> ();
							vp.url = file.filePath;
							vp.isLooping = true;
							vp.playOnAwake = true;

							RenderTexture tex = new RenderTexture (512, 512, 0);
							obj.AddComponent<Canvas> ();
							obj.AddComponent<RawImage> ().texture = tex;
							vp.renderMode = UnityEngine.Video.VideoRenderMode.RenderTexture;
							vp.targetTexture = tex; 

							TagCloud vtc = obj.AddComponent<TagCloud> ();
							vtc.filePath = file.filePath;
							vtc.TryLoad ();

							obj.GetComponent<RectTransform> ().sizeDelta = Vector2.one;

							// Registered under Videos with the upload path as its key.
							prefabBrowser.AddGameObject (obj, pb_PrefabBrowser.LoadPanel.Videos, vp.url, false);

							obj.transform.parent = paretnObject.transform;

						break;

						case "mp3":
						case "wav":

							GameObject soundGO = new GameObject (file.name);
							soundGO.layer = 9;

							soundGO.AddComponent<NAudioPlayer>().SetFilePath (file.filePath);

							TagCloud stc = soundGO.AddComponent<TagCloud> ();
							stc.filePath = file.filePath;
							stc.TryLoad ();


							prefabBrowser.AddGameObject (soundGO, pb_PrefabBrowser.LoadPanel.Sounds, file.filePath, false);

							soundGO.transform.parent = paretnObject.transform;

							break;

						// Model extensions, zip included, go to the TriLib loader with the bytes,
						// the name and the shared parent; this method creates no object for them.
						case "3d":
						case "3ds":
						case "3mf":
						case "ac":
						case "ac3d":
						case "acc":
						case "amf":
						case "amj":
						case "ase":
						case "ask":
						case "b3d":
						case "blend":
						case "bvh":
						case "cob":
						case "dae":
						case "dxf":
						case "enff":
						case "fbx":
						case "gltf":
						case "glb":
						case "ifc":
						case "irr":
						case "irrmesh":
						case "lwo":
						case "lws":
						case "lxo":
						case "md2":
						case "md3":
						case "md5":
						case "mdc":
						case "mdl":
						case "mesh":
						case "xml":
						case "mot":
						case "ms3d":
						case "ndo":
						case "nff":
						case "obj":
						case "off":
						case "ogex":
						case "ply":
						case "pmx":
						case "prj":
						case "q3o":
						case "q3s":
						case "raw":
						case "scn":
						case "sib":
						case "smd":
						case "stl":
						case "ter":
						case "uc":
						case "vta":
						case "x":
						case "x3d":
						case "xgl":
						case "zgl":
						case "zip":
							
							triLibLoader.LoadFromMemory(fileBytes,file.name,paretnObject, false, false);

						break;
						
						case "hlp":

							GameObject tgo = new GameObject (file.name);

							TextMeshPro tm = tgo.AddComponent<TextMeshPro> ();

							string text = File.ReadAllText (file.filePath);
							// The first eight colon-separated values are floats with a dot or a
							// comma: text RGBA, then background RGBA.
							Color c = new Color (text.Split (':') [0].StoF (), text.Split (':') [1].StoF (), text.Split (':') [2].StoF (), text.Split (':') [3].StoF ());
							Color cBG = new Color (text.Split (':') [4].StoF (), text.Split (':') [5].StoF (), text.Split (':') [6].StoF (), text.Split (':') [7].StoF ());
							tm.color = c;
							// Drops everything up to and including the first newline; with no
							// newline IndexOf gives -1, nothing is removed and the colour values
							// are shown as text too.
							tm.text = text.Remove (0, text.IndexOf ("\n") + 1);

							tm.autoSizeTextContainer = true;
							tm.extraPadding = true;

							Canvas canvas = tgo.AddComponent<Canvas> ();
							canvas.renderMode = RenderMode.WorldSpace;

							MeshRenderer meshRenderer = tgo.GetComponent<MeshRenderer> ();

							// The background is a UI Image child sized one frame later by
							// ResizeHelpBG, which also registers the help object and parents it.
							GameObject background = new GameObject ("BG");
							background.transform.SetParent (tgo.transform);
							StartCoroutine (ResizeHelpBG (meshRenderer, background, file.filePath));

							Graphic graphic = background.AddComponent<UnityEngine.UI.Image> ();
							graphic.material = GameObject.Find ("ReferenceHelpUI").GetComponent<ReferenceSaver> ().ReferenceV2 as Material;
							graphic.color = cBG;

							TagCloud htc = tgo.AddComponent<TagCloud> ();
							htc.filePath = file.filePath;
							htc.TryLoad ();

							// This 0.02 scale is the same factor ResizeHelpBG divides by to turn
							// world bounds into local size.
							tgo.transform.localScale = Vector3.one * 0.02f;

						break;

					default:

						// Only a dotless name equals its own "extension", so this test picks out
						// dotless names and loads them as asset bundles; any other unknown
						// extension gets an unsupported popup and the loop moves on.
						if (file.name.ToLower() == file.name.Substring(file.name.LastIndexOf('.') + 1).ToLower())
						{
							AssetBundle ab2 = AssetBundle.LoadFromMemory(fileBytes);
							
							prefabBrowser.AddBundle (ab2);
						} else {
							Debug.Log (file.name.Substring (file.name.LastIndexOf('.') + 1).ToLower()+" no cases to this file");
							PopupManager.instance.ShowPopup ("Unsupported file!", "The uploaded file is not supported! Try to use FBX!");
							continue;
						}

						break;
					}

				} else {
					Debug.Log ("file: "+file.name+" did not succeeded :(\r\n"+file);
				}
			}

			// Runs once per batch, after every file, including unsupported ones.
			StartCoroutine (LateRebuild());
		}

		/// <summary>
		/// Waits 0.11 s, then rebuilds the hierarchy inspector and closes the loading window; the
		/// image and help coroutines are not awaited.
		/// </summary>
		IEnumerator LateRebuild(){
			yield return new WaitForSeconds(0.11f);
			pb_Hierarchy.instance.RebuildInspector ();

			LoadingManager.instance.HideWindow (false);

		}

		/// <summary>
		/// Reads the text mesh's world bounds after the end of the frame. Dividing by the 0.02
		/// scale gives local units, plus a 5% margin: bounds of 2 by 0.5 give a size of 105 by
		/// 26.25.
		/// </summary>
		IEnumerator ResizeHelpBG(MeshRenderer mr, GameObject go, string filepath){
			yield return new WaitForEndOfFrame ();

			RectTransform rect = go.GetComponent<RectTransform> ();

			Debug.Log(rect.sizeDelta);
			Debug.Log(mr.bounds);

			rect.sizeDelta = new Vector2 (mr.bounds.size.x / 0.02f, mr.bounds.size.y / 0.02f) * 1.05f;

			prefabBrowser.AddGameObject (mr.gameObject, pb_PrefabBrowser.LoadPanel.Helps, filepath, false);

			mr.gameObject.transform.parent = paretnObject.transform;

		}

		/// <summary>
		/// Fetches the file as a texture through UnityWebRequest and disposes the request when the
		/// coroutine ends. On error it only logs and the RawImage keeps no texture; either way the
		/// object then goes to the browser with LoadPanel.None and an empty path.
		/// </summary>
		IEnumerator DownloadImage (string MediaUrl, RawImage ri, GameObject go)
		{	
			using var request = UnityEngine.Networking.UnityWebRequestTexture.GetTexture (MediaUrl);
			yield return request.SendWebRequest ();
			if (request.isNetworkError || request.isHttpError)
				Debug.Log (request.error);
			else
				ri.texture = ((UnityEngine.Networking.DownloadHandlerTexture)request.downloadHandler).texture;

			prefabBrowser.AddGameObject (go, pb_PrefabBrowser.LoadPanel.None, "", false);
			
		}


		/// <summary>
		/// Loads a bundle from a file path asynchronously and hands it to the callback once loading
		/// finishes.
		/// </summary>
		IEnumerator LoadBundle(string path, UnityEngine.Events.UnityAction<AssetBundle> callback)
		{
			Debug.Log(path);

			AssetBundleCreateRequest abR = AssetBundle.LoadFromFileAsync(path);

			yield return abR;

			(callback).Invoke(abR.assetBundle);
		}
	}
}
