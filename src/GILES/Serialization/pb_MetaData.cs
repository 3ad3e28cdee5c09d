using System;

namespace GILES.Serialization
{
    /// <summary>
    /// What the editor keeps about a level object besides its components: where it came from and
    /// the component values changed in the inspector.
    /// </summary>
    [Serializable]
    public class pb_MetaData
    {
        public string assetType = "Instance";
        public pb_ComponentDiff componentDiff = new pb_ComponentDiff();
    }
}
