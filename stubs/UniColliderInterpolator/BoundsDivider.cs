// Stand-in for UniColliderInterpolator (outside package): divides a bounds into a grid of cubic
// cells of a given edge length.
using UnityEngine;

namespace UniColliderInterpolator
{
    public static class BoundsDivider
    {
        /// <summary>
        /// Cells per axis: the size over the unit length, rounded up, at least one; the grid is
        /// centred on the bounds. gridPositions are the cell centres, indexed
        /// x * yCount * zCount + y * zCount + z.
        /// </summary>
        public static void Divide(Bounds bounds, float unitLength, out Vector3[] gridPositions, out int xCount, out int yCount, out int zCount)
        {
            xCount = Mathf.Max(1, Mathf.CeilToInt(bounds.size.x / unitLength));
            yCount = Mathf.Max(1, Mathf.CeilToInt(bounds.size.y / unitLength));
            zCount = Mathf.Max(1, Mathf.CeilToInt(bounds.size.z / unitLength));
            Vector3 first = bounds.center - new Vector3(xCount - 1, yCount - 1, zCount - 1) * (unitLength / 2f);
            gridPositions = new Vector3[xCount * yCount * zCount];
            int index = 0;
            for (int x = 0; x < xCount; x++)
            {
                for (int y = 0; y < yCount; y++)
                {
                    for (int z = 0; z < zCount; z++)
                    {
                        gridPositions[index++] = first + new Vector3(x, y, z) * unitLength;
                    }
                }
            }
        }
    }
}
