/*
 * Turns an uploaded CAD file into meshes under the scene root. LoadUploadedModel parses the bytes
 * with the STP, STL or 3DXML parser picked from the file name's extension. A model with parts
 * becomes an UploadedModel object with one ModelPart child per part, each placed and rotated from
 * the part's own transform; a single-mesh model becomes one UploadedModel object. Both then get
 * the stage components on every object through SetupGameObject. Vertices pass through ToUnity, and
 * triangle lists are reversed to match the swapped axes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AForge.Math;
using BasicLoader;
using BasicLoader.Interface;
using CADLoader;
using GILES;
using STLLoader;
using ThreeDXMLLoader;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;


public class RuntimeCADLoader : MonoBehaviour
{
    /// <summary>
    /// Shared by every renderer this loader creates.
    /// </summary>
    public Material useMaterial;

    private CADLoader.CADLoader _loader;

    /// <summary>
    /// Scene root, set in Start. Until Start runs it is null, and uploaded objects land at the
    /// hierarchy root.
    /// </summary>
    Transform parent;

    // Start is called before the first frame update
    void Start()
    {
        parent = pb_Scene.instance.transform;
    }

    public void LoadUploadedModel(byte[] bytearray, string filename)
    {
        // A fresh loader with all three parsers is built for each upload.
        _loader = new CADLoader.CADLoader(new List<IParser>
        {
            STPLoader.ParserFactory.Create(),
            STLLoader.ParserFactory.Create(),
            ThreeDXMLLoader.ParserFactory.Create()
        });

        var streamLoader = LoaderFactory.CreateStreamLoader(new MemoryStream(bytearray));
        // The extension alone picks the parser, so the file name must end with the right one.
        var type = CADTypeUtils.FromFileExtension(filename);

        IModel model = _loader.Load(type, streamLoader);

        int triangleCount = 0;
        int vertexCount = 0;
        // Any exception while reading the counts is ignored, and then a count stays 0 and the model
        // counts as empty.
        try
        {
            // Counts are read before branching so the empty check below can use them.
            Debug.Log($"model.Triangles.Count: {model.Triangles.Count}");
            triangleCount = model.Triangles.Count;
            Debug.Log($"model.Vertices.Count: {model.Vertices.Count}");
            vertexCount = model.Vertices.Count;
            Debug.Log($"model.Parts.Count: {model.Parts.Count}");
            Debug.Log($"model.Facets.Count: {model.Facets.Count}");
        }
        catch (Exception)
        {

        }

        // Parts win over the top-level counts: a model with any part is built even if its own
        // triangle or vertex count is 0.
        if (model.Parts != null && model.Parts.Count > 0)
        {
            // multipart
            GameObject modelObject = new GameObject("UploadedModel");
            modelObject.transform.parent = parent;

            foreach (IPart part in model.Parts)
            {
                GameObject gameObject = Create("ModelPart");
                UpdateMesh(gameObject, part);

                gameObject.transform.parent = modelObject.transform;
            }
            SetupGameObject(modelObject);
            
        }
        else if (triangleCount == 0 || vertexCount == 0)
        {
            // Nothing is added to the scene in this case.
            PopupManager.instance.ShowPopup("Invalid model", "The model was empty, or not recognizable. Try to save models as ASCII.");
        }
        else
        {
            GameObject gameObject = Create("UploadedModel");
            UpdateMesh(gameObject, model);
            gameObject.transform.parent = parent;
            SetupGameObject(gameObject);
        }

        // The stream is closed only after the mesh data has been copied out.
        streamLoader.Close();
    }

    /// <summary>
    /// Adds the stage components to this object and, recursing, to every descendant.
    /// </summary>
    void SetupGameObject(GameObject go)
    {
        go.AddComponent<AutoStageItem>();
        go.AddComponent<Positioner>();
        go.AddComponent<JSONPositioner>();
        if (go.transform.childCount > 0)
            for (int i = 0; i < go.transform.childCount; i++)
            {
                SetupGameObject(go.transform.GetChild(i).gameObject);
            }
    }

    public GameObject Create(string name)
    {
        GameObject gameObject = new GameObject(name);

        MeshFilter meshFilter = gameObject.transform.GetComponent<MeshFilter>();

        // A new GameObject has neither component, so both are always added here.
        if (!gameObject.transform.GetComponent<MeshFilter>() || !gameObject.transform.GetComponent<MeshRenderer>())
        {
            //Add Mesh Component
            gameObject.transform.gameObject.AddComponent<MeshFilter>();
            gameObject.transform.gameObject.AddComponent<MeshRenderer>();
        }

        gameObject.transform.GetComponent<MeshRenderer>().material = useMaterial;

        // Each object gets its own mesh, which UpdateMesh fills later.
        Mesh mesh = new Mesh();

        gameObject.transform.GetComponent<MeshFilter>().mesh = mesh;
        return gameObject;
    }

    public static void UpdateMesh(GameObject gameObject, IModel model)
    {
        Mesh mesh = gameObject.transform.GetComponent<MeshFilter>().mesh;
        // 32-bit indices allow more than 65535 vertices per mesh, which the 16-bit default does
        // not.
        mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        mesh.vertices = model.Vertices.Select(v => ToUnity(v)).ToArray();
        // Reversed, as ToUnity flips handedness: each triangle's winding turns with the list.
        mesh.triangles = Enumerable.Reverse(model.Triangles).ToArray();
        // Normals come only from the new triangles.
        mesh.RecalculateNormals();
        gameObject.GetComponent<MeshFilter>().mesh = mesh;
    }

    public static void UpdateMesh(GameObject gameObject, IPart model)
    {
        Mesh mesh = gameObject.transform.GetComponent<MeshFilter>().mesh;
        mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        mesh.vertices = model.Vertices.Select(v => ToUnity(v)).ToArray();
        // Reversed, as ToUnity flips handedness: each triangle's winding turns with the list.
        mesh.triangles = Enumerable.Reverse(model.Triangles).ToArray();

        mesh.RecalculateNormals();

        gameObject.GetComponent<MeshFilter>().mesh = mesh;


        // Only position and rotation come from the part; its scale is left at 1.
        gameObject.transform.position = ToUnity(model.Position);
        float yaw, pitch, roll;
        model.Rotation.ExtractYawPitchRoll(out yaw, out pitch, out roll);

        // ExtractYawPitchRoll gives radians, while Quaternion.Euler takes degrees.
        yaw *= Mathf.Rad2Deg;
        pitch *= Mathf.Rad2Deg;
        roll *= Mathf.Rad2Deg;

        // The source turns by yaw about its Y, pitch about X, roll about Z; after the Y/Z swap in
        // ToUnity these are Unity's Z, X and Y, each turning the other way.
        gameObject.transform.rotation = Quaternion.Euler(0, 0, -yaw) * Quaternion.Euler(-pitch, 0, 0) * Quaternion.Euler(0, -roll, 0);
    }

    static Vector3 ToUnity(AForge.Math.Vector3 v3)
    {
        // Swaps Y and Z, so source (1, 2, 3) becomes Unity (1, 3, 2).
        return new Vector3(v3.X, v3.Z, v3.Y);
    }
}
