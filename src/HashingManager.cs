/*
 * Builds SHA-256 identifiers for scene objects from their name, child count, local pose, first
 * child and parent, and stores each new one under a unique key. Keys made while pb_Scene reports
 * an environment load go into envHashes, all others into hashes. GetGOFromHash maps an identifier
 * back to an object through HashHolder components.
 */
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;
using GILES;
using UnityEngine;
using GLTFast;

public class HashingManager : pb_MonoBehaviourSingleton<HashingManager>
{
    /// <summary>
    /// Keys are hex hash strings and values are the source text; Hashtable.Add throws on a
    /// duplicate key, which drives the retry loop below.
    /// </summary>
    Hashtable hashes = new Hashtable();
    Hashtable envHashes = new Hashtable();

    public void ClearHashTable()
    {
        hashes.Clear();
        envHashes.Clear();
        // For the Dobot course type, this fixed key is re-added right after clearing.
        if (pb_MonoBehaviourSingleton<SavedUser>.instance.courseType == SavedUser.CourseType.Dobot)
            hashes.Add("DOBOTROBOT", "DOBOTROBOT");
    }

    public string GetHash4GameObject(GameObject go, bool doNotStore = false)
    {
        string PosAndNameAndRot = go.name;

        //this is needed because we use duplicate model names and youy cant find the go then ==> check all objects with %3 =0 usw
        PosAndNameAndRot += go.transform.childCount;
        // Every comma, including the element separators, becomes a dot, so a comma decimal
        // separator yields the same text.
        PosAndNameAndRot += go.transform.localRotation.ToString("F3").Replace(',', '.');
        PosAndNameAndRot += go.transform.localPosition.ToString("F3").Replace(',', '.');


        //childs name to avoid duplicate identifiers
        if (go.transform.childCount > 0)
            PosAndNameAndRot += this.GetHash4GameObject(go.transform.GetChild(0).gameObject, true);

        //parent name because of duplicates
        if (go.transform.parent != null)
            PosAndNameAndRot += go.transform.parent.name;

        //parent pos
        if (go.transform.parent != null)
            PosAndNameAndRot += go.transform.parent.localPosition.ToString("F3").Replace(',', '.');

        // A duplicate key throws and a "0" is appended: a second identical object is hashed from
        // "…0", a third from "…00". With doNotStore, as in the recursive child call, nothing is
        // stored and the loop ends at once.
        bool added = false;
        while (!added)
        {
            try
            {
                if (!doNotStore)
                {
                    if (pb_Scene.instance.IsLoadingEnvNow)
                    {
                        envHashes.Add(GetHashString(PosAndNameAndRot), PosAndNameAndRot);
                    }
                    else
                    {
                        hashes.Add(GetHashString(PosAndNameAndRot), PosAndNameAndRot);
                    }
                }
                added = true;
            }
            catch (Exception)
            {
                PosAndNameAndRot += "0";
            }
        }

        // Hashed from the final, possibly zero-extended text, so the result equals the stored key.
        return GetHashString(PosAndNameAndRot); //Get string from byte array
    }

    public static byte[] GetHash(string inputString)
    {
        using (HashAlgorithm algorithm = SHA256.Create())
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
    }

    public GameObject GetGOFromHash(string hash)
    {
        // Inactive objects are included. A match on oldLoadedHash wins and is copied into Hash;
        // otherwise the first Hash match whose name lacks "(Clone)" is returned, else null.
        HashHolder[] objects = GameObject.FindObjectsOfType<HashHolder>(true);
        foreach (HashHolder holder in objects)
        {
            if (holder.oldLoadedHash == hash)
            {
                holder.gameObject.GetComponent<HashHolder>().Hash = holder.oldLoadedHash;
                return holder.gameObject;
            }
        }

        foreach (HashHolder holder in objects)
        {
            if (holder.Hash == hash)
            {
                if (!holder.name.Contains("(Clone)"))
                    return holder.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Formats the 32 hash bytes as 64 uppercase hex characters.
    /// </summary>
    public static string GetHashString(string inputString)
    {
        StringBuilder sb = new StringBuilder();
        foreach (byte b in GetHash(inputString))
            sb.Append(b.ToString("X2"));

        return sb.ToString();
    }

    public void AddHash(string hash)
    {
        try
        {
            // An existing key makes Add throw, and the empty catch ignores the duplicate.
            hashes.Add(hash, hash);
        }
        catch (Exception)
        {
        }
    }
}
