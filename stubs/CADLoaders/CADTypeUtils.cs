// Stand-in for the CAD loader library (outside package): the format of a file by its extension.
namespace CADLoader
{
    public static class CADTypeUtils
    {
        /// <summary>
        /// Takes a file name or a bare extension, in any case.
        /// </summary>
        public static CADType FromFileExtension(string fileName)
        {
            switch (fileName.Substring(fileName.LastIndexOf('.') + 1).ToLowerInvariant())
            {
                case "stp":
                case "step":
                    return CADType.STEP;
                case "stl":
                    return CADType.STL;
                case "3dxml":
                    return CADType.ThreeDXML;
                default:
                    return CADType.Unknown;
            }
        }
    }
}
