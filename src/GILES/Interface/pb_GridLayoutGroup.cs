using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// The asset browser's grid; its cell size places the entries' name badges.
    /// </summary>
    public class pb_GridLayoutGroup : GridLayoutGroup
    {
    }
}
